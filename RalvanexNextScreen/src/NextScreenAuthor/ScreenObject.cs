/*
 * Holds one screen rectangle of a stage layout, read from a stage XML file, plus a zoom-scaled
 * copy of its position and size used for hit testing. GetFromXml places a private navigator on the
 * first child of NextScreen/stage/layout; each MoveToNext fills the inherited fields from the next
 * screen element and then loads that screen's end behaviour and events from
 * NextScreen/stage/event. The X, Y, Width, Height and Rait setters keep the scaled values equal to
 * the stored values times rait, while the V setters divide back the other way.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// ScreenObject の概要の説明です。
	/// </summary>
	public class ScreenObject : ScreenObjectBase
	{
		/// <summary>
		/// 拡大率が考慮された値(ユーザーの可視範囲がx=0, y=0, width=1.0, height-1.0のとき(i.e. 等倍))
		/// </summary>
		private int vX;
		/// <summary>
		/// Like vX, these are the stored values multiplied by rait and truncated.
		/// </summary>
		private int vY;
		private int vWidth;
		private int vHeight;

		// 現在の拡大率
		private double rait = 1.0;

		/// <summary>
		/// ドレッジフラグ(ユーザーがフォーカスした？)
		/// </summary>
		public bool doDrag = false;

		/// <summary>
		/// 選択されているか否かのフラグです。
		/// 選択されていることは移動を可能とします。
		/// </summary>
		public bool selected = false;

		// 以下はstage.xml読みこみ用
		private XPathNavigator nav;
		private bool nextFlag;

		public ScreenObject()
		{
			// The colours set here stay unless MoveToNext or a copy overwrites them.
			this.rait = 1.0;
			this.selected = false;
			this.doDrag = false;
			this.backColor = "#000000";
			this.foreColor = "#FFFFFF";
		}

		/// <summary>
		/// 保存される値（クリップボードから取り出したものなど）からスクリーンを作ります。拡大率は 1.0 です。
		/// </summary>
		public ScreenObject(ScreenObjectBase src) : this()
		{
			src.CopyBaseTo(this);
			// Setting Rait to its current value of 1.0 recomputes the scaled fields from the
			// copied position and size; without it they would stay 0 and InRect would match
			// nothing.
			this.Rait = this.rait;
		}

		/// <summary>
		/// 渡されたファイルを読み込みます
		/// </summary>
		/// <param name="fileName"></param>
		public void GetFromXml(string fileName)
		{
			bool found = false;
			XmlDocument xmldoc = new XmlDocument();
			// Load is unguarded, so a missing or malformed file throws; a missing element below
			// returns silently and leaves nextFlag false, so MoveToNext then returns false.
			xmldoc.Load(fileName);
			nav = xmldoc.CreateNavigator();

			nav.MoveToFirstChild();
			do
			{
                // Root要素を見つける(NextScreen)
				if (nav.Name == "NextScreen")
				{
					found = true;
					break;
				}
			} while (nav.MoveToNext());

			if (!found)
				return;

			found = false;
			nav.MoveToFirstChild();
			do
			{
                // Stage要素を見つける(Stage)
				if(nav.Name == "stage")
				{
					found = true;
					break;
				}
			} while (nav.MoveToNext());

			if (!found)
				return;

			found = false;
			nav.MoveToFirstChild();
			do
			{
                // Layout要素を見つける(layout)
				if (nav.Name == "layout")
				{
					found = true;
					break;
				}
			} while (nav.MoveToNext());

			if (!found)
				return;

			// Layout要素へ移動
			nav.MoveToFirstChild();
			// nextFlag is set only after root, stage and layout have all been found.
			this.nextFlag = true;
		}

		/// <summary>
		/// 次のscreen要素へ移動
		/// </summary>
		/// <returns></returns>
		public bool MoveToNext()
		{
            // フラグが立ってないなら
			if (!this.nextFlag)
				return false;

			bool found = false;
			do
			{
                // screen要素以外だったら次のscreenへ
                if (nav.Name == "screen")
                {
                    // int.Parse gets an empty string when a position or size attribute is missing
                    // and throws FormatException out of MoveToNext.
                    this.x = int.Parse(nav.GetAttribute("x-position", ""));
                    this.y = int.Parse(nav.GetAttribute("y-position", ""));
                    this.screenID = nav.GetAttribute("id", "");
                    this.screenType = nav.GetAttribute("type", "");
                    this.z = int.Parse(nav.GetAttribute("z-index", ""));
                    this.width = int.Parse(nav.GetAttribute("width", ""));
                    this.height = int.Parse(nav.GetAttribute("height", ""));
                    this.name = nav.GetAttribute("name", "");
                    // The attribute is bkcolor; when it is missing, the empty string overwrites
                    // the constructor's default, and foreColor is not read here.
                    this.backColor = nav.GetAttribute("bkcolor", "");
                    // Only "true", in any case, locks the screen.
                    this.lockScreen = 0 == string.Compare(nav.GetAttribute("lockScreen", ""), "true", true) ? true : false;
                    // 拡張スクリーン（type="Extended"）は subType で判別し、TVスクリーンは "tv" として扱う
                    this.screenSubType = nav.GetAttribute("subType", "");
                    // The type comparison ignores case but the subType must match exactly.
                    if (string.Compare(this.screenType, "Extended", true) == 0 && this.screenSubType == "FdTvScreen")
                        this.screenType = "tv";
                    this.graphicsType = GetGraphicsType(nav.GetAttribute("GraphicsType", ""));
                    this.moviePlayer = GetPlayerType(nav.GetAttribute("MoviePlayer", ""));
                    this.flashPlayer = GetPlayerType(nav.GetAttribute("FlashPlayer", ""));
                    this.webBrowser = GetPlayerType(nav.GetAttribute("WebBrowser", ""));
                    this.parameters = nav.GetAttribute("Params", "");
                    // This must come after screenID is assigned, because ReadEvents picks entries
                    // by that id.
                    this.ReadEvents();

                    found = true;
                    this.nextFlag = nav.MoveToNext();
                    break;
                }
			} while (nav.MoveToNext());

			return found;
		}

		/// <summary>
		/// 指定された座標がX、Y、幅、高さで区切られた範囲内ならば
		/// trueを返す
		/// </summary>
		/// <param name="mouseX">X座標</param>
		/// <param name="mouseY">Y座標</param>
		/// <returns></returns>
		public bool InRect(int mouseX, int mouseY)
		{
            // 渡された座標内ならtrueを返す
			if (this.vX <= mouseX && mouseX < vX + vWidth && this.vY <= mouseY && mouseY < vY + vHeight)
				return true;
            // 範囲外ならfalse
			return false;
		}

		/// <summary>
		/// 浅いコピーを作成して返します。
		/// </summary>
		/// <returns></returns>
		public ScreenObject ShallowCopy()
		{
			// Copies the navigator reference and nextFlag too, so the copy and the original share
			// one read position in the XML. Event lists are cloned, so the copy can be compared
			// with the original later.
			ScreenObject sobj = new ScreenObject();
			this.CopyBaseTo(sobj);
			sobj.doDrag = this.doDrag;
			sobj.nav = this.nav;
			sobj.nextFlag = this.nextFlag;
			sobj.rait = this.rait;
			sobj.selected = this.selected;
			sobj.vHeight = this.vHeight;
			sobj.vWidth = this.vWidth;
			sobj.vX = this.vX;
			sobj.vY = this.vY;
			return sobj;
		}

		#region イベント

		/// <summary>
		/// 読み込み中のステージファイルの &lt;event&gt; から、このスクリーンの終了時動作と送受信イベントを読み込みます。
		/// </summary>
		private void ReadEvents()
		{
			// Reset first so a screen with no entry gets Stop and empty lists, and nothing carries
			// over from the screen read before on this reused instance.
			this.contentFinishedBehavior = ContentBehaviors.Stop;
			this.raiseEventList = new List<ScreenEvent>();
			this.waitEventList = new List<ScreenEvent>();
			// A clone moved to the root leaves nav where MoveToNext needs it.
			XPathNavigator root = this.nav.Clone();
			root.MoveToRoot();
			// Every entry with this id is used: a later onFinished overrides an earlier one and
			// all their events are appended.
			XPathNodeIterator it = root.Select("/NextScreen/stage/event/screen");
			while (it.MoveNext())
			{
				XPathNavigator n = it.Current.Clone();
				if (n.GetAttribute("id", "") != this.screenID)
					continue;
				this.contentFinishedBehavior = GetContentBehavior(n.GetAttribute("onFinished", ""));
				// An entry without children sets the end behaviour but adds no events.
				if (!n.MoveToFirstChild())
					continue;
				do
				{
					ScreenEvent ev = ScreenEvent.ReadFromXML(n);
					// A null result is skipped; continue in this do-while still runs the
					// MoveToNext condition.
					if (ev == null)
						continue;
					// An event without a screen id goes to the raise list; one with an id is a
					// wait event keyed by its sender.
					if (string.IsNullOrEmpty(ev.ScreenID))
						this.raiseEventList.Add(ev);
					else
						this.waitEventList.Add(ev);
				} while (n.MoveToNext());
			}
		}

		/// <summary>
		/// 指定された種類の送信イベント
		/// </summary>
		public List<ScreenEvent> getRaiseEvent(ScreenEvent.EventTypes eventType)
		{
			// FindAll returns a new list, empty when no event of that type exists.
			return this.raiseEventList.FindAll(ev => ev.EventType == eventType);
		}

		/// <summary>
		/// 指定された送信元からの受信イベント
		/// </summary>
		public List<ScreenEvent> getWaitEvent(string senderId)
		{
			return this.waitEventList.FindAll(ev => ev.ScreenID == senderId);
		}

		/// <summary>
		/// 送信元IDを付けた複製を受信イベントに加えます。同じ種類・送信元のものがあれば加えません。
		/// </summary>
		public void InsertWaitEvent(ScreenEvent ev, string senderId)
		{
			// Working on a clone leaves the caller's event unchanged; the duplicate test uses
			// IsMatch on the copy that already carries the sender id.
			ScreenEvent w = ev.Clone();
			w.ScreenID = senderId;
			if (this.waitEventList.Exists(x => x.IsMatch(w)))
				return;
			this.waitEventList.Add(w);
		}

		public void RemoveWaitEvent(ScreenEvent ev, string senderId)
		{
			// Removes every wait event from that sender with the same type and direction, whatever
			// its other fields hold.
			this.waitEventList.RemoveAll(x => x.ScreenID == senderId && x.EventType == ev.EventType && x.Direction == ev.Direction);
		}

		public void RemoveWaitEvent(List<ScreenEvent> evs, string senderId)
		{
			foreach (ScreenEvent ev in evs)
				this.RemoveWaitEvent(ev, senderId);
		}

		/// <summary>
		/// 送受信イベントが順に同じなら true
		/// </summary>
		public bool IsMatchScreenEvent(ScreenObject other)
		{
			// The comparison is positional, so the same events in a different order give false.
			return IsMatchList(this.raiseEventList, other.raiseEventList) && IsMatchList(this.waitEventList, other.waitEventList);
		}

		private static bool IsMatchList(List<ScreenEvent> a, List<ScreenEvent> b)
		{
			// Lists of different lengths can never match, and the check also keeps the index loop
			// inside b.
			if (a.Count != b.Count)
				return false;
			for (int i = 0; i < a.Count; i++)
			{
				if (!a[i].IsMatch(b[i]))
					return false;
			}
			return true;
		}

		#endregion

		#region 拡大率を考慮した値の設定

		/// <summary>
		/// 拡大率の設定
		/// 拡大率が変更されると同時に拡大率が考慮された座標も計算される
		/// </summary>
		public double Rait
		{
			set
			{
				this.rait = value;
				// The casts truncate toward zero: x=15 with rait 0.5 gives vX=7.
				this.vX = (int)(this.x * this.rait);
				this.vY = (int)(this.y * this.rait);
				this.vWidth = (int)(this.width * this.rait);
				this.vHeight = (int)(this.height * this.rait);
			}

			get
			{
				return this.rait;
			}
		}

		/// <summary>
		/// X座標
		/// </summary>
		public int X
		{
			set
			{
				this.x = value;
				this.vX = (int)(this.x * this.rait);
			}
			get
			{
				return this.x;
			}
		}

		/// <summary>
		/// Y座標
		/// </summary>
		public int Y
		{
			set
			{
				this.y = value;
				this.vY = (int)(this.y * this.rait);
			}
			get
			{
				return this.y;
			}
		}

		/// <summary>
		/// Z座標
		/// </summary>
		public int Z
		{
			set
			{
				// Z has no scaled twin, since InRect uses only the plane.
				this.z = value;
			}
			get
			{
				return this.z;
			}
		}

		/// <summary>
		/// 領域の幅
		/// </summary>
		public int Width
		{
			set
			{
				this.width = value;
				this.vWidth = (int)(this.width * this.rait);
			}
			get
			{
				return this.width;
			}
		}

		/// <summary>
		/// 領域の高さ
		/// </summary>
		public int Height
		{
			set
			{
				this.height = value;
				this.vHeight = (int)(this.height * this.rait);
			}
			get
			{
				return this.height;
			}
		}

		/// <summary>
		/// 拡大率が適用されたX座標
		/// </summary>
		public int VX
		{
			set
			{
				this.vX = value;
				// Dividing back can lose a pixel: x=15 at rait 0.5 gives vX=7, and setting VX to 7
				// stores x=14; a zero or negative vX stores x=0 while vX keeps the value given.
				this.x = this.vX <= 0 ? 0 : (int)(this.vX / this.rait);
			}
			get
			{
				return this.vX;
			}
		}

		/// <summary>
		/// 拡大率が適用されたY座標
		/// </summary>
		public int VY
		{
			set
			{
				this.vY = value;
				this.y = this.vY <= 0 ? 0 : (int)(this.vY / this.rait);
			}
			get
			{
				return this.vY;
			}
		}

		/// <summary>
		/// 拡大率が適用された領域幅
		/// </summary>
		public int VWidth
		{
			set
			{
				this.vWidth = value;
				// Same inverse rule as VX: VWidth 25 at rait 0.5 stores width 50, and values of 0
				// or less store 0.
				this.width = this.vWidth <= 0 ? 0 : (int)(this.vWidth / this.rait);
			}
			get
			{
				return this.vWidth;
			}
		}

		/// <summary>
		/// 拡大率が適用された領域高さ
		/// </summary>
		public int VHeight
		{
			set
			{
				this.vHeight = value;
				this.height = this.vHeight <= 0 ? 0 : (int)(this.vHeight / this.rait);
			}
			get
			{
				return this.vHeight;
			}
		}
		#endregion

		/// <summary>
		/// 背景色
		/// </summary>
		public string BackColor
		{
			get
			{
				return this.backColor;
			}
			set
			{
				this.backColor = value;
			}
		}

		/// <summary>
		/// 文字色
		/// </summary>
		public string ForeColor
		{
			get
			{
				return this.foreColor;
			}
			set
			{
				this.foreColor = value;
			}
		}
	}
}
