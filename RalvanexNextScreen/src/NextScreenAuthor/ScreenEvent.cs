/*
 * Describes an event that a screen raises or waits for, and stores it as a raise or wait XML
 * element. WriteToXML chooses the element from whether ScreenID is empty, and ReadFromXML reverses
 * this. So a raise reads back with an empty ScreenID, and a wait keeps its screen attribute. Clone
 * gives the independent copies that ScreenObjectBase uses when it copies its event lists.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// スクリーン間で送受信するイベントです。
	/// 送信側（raise）では ScreenID は空、受信側（wait）では送信元スクリーンのIDを持ちます。
	/// </summary>
	[Serializable]
	public class ScreenEvent
	{
		/// <summary>
		/// イベントの種類
		/// </summary>
		public enum EventTypes
		{
			/// <summary>
			/// コンテンツ開始時
			/// </summary>
			ContentStarted,
			/// <summary>
			/// コンテンツ終了時
			/// </summary>
			ContentFinished,
		}

		/// <summary>
		/// イベントの届く範囲
		/// </summary>
		public enum Directions
		{
			/// <summary>
			/// 同じステージ内
			/// </summary>
			TheSame,
		}

		public EventTypes EventType { get; set; }

		public Directions Direction { get; set; }

		/// <summary>
		/// 送信元スクリーンのID（受信イベントのみ）
		/// </summary>
		public string ScreenID { get; set; }

		public ScreenEvent()
		{
			this.EventType = EventTypes.ContentStarted;
			this.Direction = Directions.TheSame;
			this.ScreenID = string.Empty;
		}

		public ScreenEvent Clone()
		{
			ScreenEvent ev = new ScreenEvent();
			ev.EventType = this.EventType;
			ev.Direction = this.Direction;
			ev.ScreenID = this.ScreenID;
			return ev;
		}

		/// <summary>
		/// 種類・範囲・送信元が同じなら true
		/// </summary>
		public bool IsMatch(ScreenEvent other)
		{
			if (other == null)
				return false;
			// Null and empty ScreenID count as equal.
			return this.EventType == other.EventType && this.Direction == other.Direction
				&& (this.ScreenID ?? "") == (other.ScreenID ?? "");
		}

		/// <summary>
		/// 送信イベントは &lt;raise&gt;、受信イベントは送信元を付けて &lt;wait&gt; として書き出します。
		/// </summary>
		public void WriteToXML(XmlWriter w)
		{
			bool wait = !string.IsNullOrEmpty(this.ScreenID);
			w.WriteStartElement(wait ? "wait" : "raise");
			// Enum names are written as text, e.g. type="ContentFinished" direction="TheSame".
			// ReadFromXML parses those same names.
			w.WriteAttributeString("type", this.EventType.ToString());
			w.WriteAttributeString("direction", this.Direction.ToString());
			if (wait)
			{
				w.WriteAttributeString("screen", this.ScreenID);
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// WriteToXML が書いた要素を読み込みます。raise/wait 以外や不明な種類は null を返します。
		/// </summary>
		public static ScreenEvent ReadFromXML(XPathNavigator nav)
		{
			// The navigator must be positioned on the element itself, not on its parent.
			if (nav.Name != "raise" && nav.Name != "wait")
				return null;
			ScreenEvent ev = new ScreenEvent();
			EventTypes t;
			// A missing type attribute comes back as an empty string, which fails to parse, so the
			// element is rejected.
			if (!Enum.TryParse(nav.GetAttribute("type", ""), out t))
				return null;
			ev.EventType = t;
			Directions d;
			// An unparsable or missing direction keeps the TheSame default instead of rejecting
			// the element.
			if (Enum.TryParse(nav.GetAttribute("direction", ""), out d))
				ev.Direction = d;
			if (nav.Name == "wait")
				ev.ScreenID = nav.GetAttribute("screen", "");
			return ev;
		}
	}
}
