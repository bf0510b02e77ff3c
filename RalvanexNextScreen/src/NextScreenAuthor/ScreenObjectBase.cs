/*
 * Holds a screen's saved settings, plus copies of its events and contents for the clipboard, and
 * converts its enums to and from saved strings. CopyBaseTo copies the value fields and rebuilds
 * all three lists with cloned items, so the copy shares no list or list item with the source.
 * CopyBaseObject uses it to produce a plain ScreenObjectBase. Each parser matches names ignoring
 * case, and falls back to the first member of its enum when the text does not parse, including
 * null.
 */
using System;
using System.Collections.Generic;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// スクリーンの保存される値です。コピー／貼り付けではこの型のままクリップボードに置きます。
	/// 表示用の値（拡大率など）は ScreenObject が持ちます。
	/// </summary>
	[Serializable]
	public class ScreenObjectBase
	{
		/// <summary>
		/// 描画方式（テロップスクリーン）
		/// </summary>
		public enum GraphicsTypes
		{
			WindowsGDI,
			DirectX,
			Flash,
		}

		/// <summary>
		/// 再生に使うプレーヤー（マルチメディアスクリーン）
		/// </summary>
		public enum PlayerTypes
		{
			Disable,
			WMP,
			SFAX,
			TIE,
			/// <summary>
			/// Has the same value, 2, as SFAX, so parsing "ActiveX" yields SFAX, and comparing
			/// against either name is the same test.
			/// </summary>
			ActiveX = SFAX,
		}

		/// <summary>
		/// コンテンツ終了時の動作
		/// </summary>
		public enum ContentBehaviors
		{
			Stop,
			Loop,
		}

		/// <summary>
		/// 位置
		/// </summary>
		protected int x;
		protected int y;

		/// <summary>
		/// サイズ
		/// </summary>
		protected int width;
		protected int height;

		/// <summary>
		/// 重なり
		/// </summary>
		protected int z;

		/// <summary>
		/// 文字色
		/// </summary>
		protected string foreColor;

		/// <summary>
		/// 背景色
		/// </summary>
		protected string backColor;

		/// <summary>
		/// スクリーンの種類
		/// </summary>
		public string screenType;

		/// <summary>
		/// スクリーンの拡張種類（TVスクリーンは "FdTvScreen"）
		/// </summary>
		public string screenSubType;

		/// <summary>
		/// スクリーンの識別子
		/// </summary>
		public string screenID;

		/// <summary>
		/// スクリーンの名前
		/// </summary>
		public string name;

		/// <summary>
		///  スクリーンの更新不可フラグ(更新できない場合はtrue)
		/// </summary>
		public bool lockScreen;

		/// <summary>
		/// "Key:Value;" 形式のパラメーター
		/// </summary>
		public string parameters;

		public GraphicsTypes graphicsType = GraphicsTypes.WindowsGDI;
		public PlayerTypes moviePlayer = PlayerTypes.Disable;
		public PlayerTypes flashPlayer = PlayerTypes.Disable;
		public PlayerTypes webBrowser = PlayerTypes.Disable;

		public ContentBehaviors contentFinishedBehavior = ContentBehaviors.Stop;

		/// <summary>
		/// 送信するイベント
		/// </summary>
		public List<ScreenEvent> raiseEventList = new List<ScreenEvent>();

		/// <summary>
		/// 受信するイベント（ScreenID は送信元）
		/// </summary>
		public List<ScreenEvent> waitEventList = new List<ScreenEvent>();

		/// <summary>
		/// コピー時のコンテンツ（貼り付けで使う）
		/// </summary>
		public List<ContentObjectBase> contents = new List<ContentObjectBase>();

		/// <summary>
		/// 保存される値を渡されたオブジェクトへ複製します。イベントとコンテンツは複製します。
		/// </summary>
		protected internal void CopyBaseTo(ScreenObjectBase dest)
		{
			// Protected fields are copied directly here, so a derived type's extra fields are not
			// part of this copy.
			dest.x = this.x;
			dest.y = this.y;
			dest.width = this.width;
			dest.height = this.height;
			dest.z = this.z;
			dest.foreColor = this.foreColor;
			dest.backColor = this.backColor;
			dest.screenType = this.screenType;
			dest.screenSubType = this.screenSubType;
			dest.screenID = this.screenID;
			dest.name = this.name;
			dest.lockScreen = this.lockScreen;
			dest.parameters = this.parameters;
			dest.graphicsType = this.graphicsType;
			dest.moviePlayer = this.moviePlayer;
			dest.flashPlayer = this.flashPlayer;
			dest.webBrowser = this.webBrowser;
			dest.contentFinishedBehavior = this.contentFinishedBehavior;
			// Fresh lists instead of the source's own, so adding or removing events on the copy
			// leaves the source untouched.
			dest.raiseEventList = new List<ScreenEvent>();
			foreach (ScreenEvent ev in this.raiseEventList)
				dest.raiseEventList.Add(ev.Clone());
			dest.waitEventList = new List<ScreenEvent>();
			foreach (ScreenEvent ev in this.waitEventList)
				dest.waitEventList.Add(ev.Clone());
			dest.contents = new List<ContentObjectBase>();
			foreach (ContentObjectBase c in this.contents)
				dest.contents.Add(c.CopyBaseObject());
		}

		/// <summary>
		/// ScreenObjectBase 型そのものの複製を返します（クリップボード用）。
		/// </summary>
		public ScreenObjectBase CopyBaseObject()
		{
			// Always the base type, even when called on a derived object, so only the fields
			// declared here go to the clipboard.
			ScreenObjectBase b = new ScreenObjectBase();
			this.CopyBaseTo(b);
			return b;
		}

		public static string GetGraphicsTypeString(GraphicsTypes t)
		{
			return t.ToString();
		}

		public static GraphicsTypes GetGraphicsType(string s)
		{
			GraphicsTypes t;
			// For example, "directx" gives DirectX; null or unknown text gives WindowsGDI.
			return Enum.TryParse(s, true, out t) ? t : GraphicsTypes.WindowsGDI;
		}

		public static string GetPlayerTypeString(PlayerTypes t)
		{
			// ActiveX は SFAX の別名なので、保存文字列は SFAX に揃えます。
			return t == PlayerTypes.SFAX ? "SFAX" : t.ToString();
		}

		public static PlayerTypes GetPlayerType(string s)
		{
			PlayerTypes t;
			// For example, "activex" parses to the SFAX value; unparsable text gives Disable.
			return Enum.TryParse(s, true, out t) ? t : PlayerTypes.Disable;
		}

		public static string ContentBehaviorToString(ContentBehaviors b)
		{
			return b.ToString();
		}

		public static ContentBehaviors GetContentBehavior(string s)
		{
			ContentBehaviors b;
			// Unparsable or null text gives Stop.
			return Enum.TryParse(s, true, out b) ? b : ContentBehaviors.Stop;
		}
	}
}
