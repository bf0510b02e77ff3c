/*
 * Reads the content entries of one screen from a stage XML file into the fields inherited from
 * ContentObjectBase, one object element per call. GetFromXml walks NextScreen, stage, contents and
 * the screen whose id matches, then leaves a private navigator on that screen's first child; each
 * MoveToNext fills the fields from the next object element and advances, so one instance serves as
 * a cursor and its fields are overwritten each time. Search is separate and static: it scans a
 * stage file for a background image or an object uri equal to a given name.
 */
using System.Xml;
using System.Xml.XPath;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// XmlDocumentから登録されているコンテンツ情報を読みこみます。
	/// </summary>
	public class ContentObject : ContentObjectBase
	{
        /// <summary>
        /// ファイル名
        /// </summary>
		public string fileName;

		// 以下はstage.xml読みこみ用
		private XPathNavigator nav;
		/// <summary>
		/// Set only when GetFromXml reaches the target screen; it turns false once the navigator
		/// passes the last sibling, after which MoveToNext returns false at once.
		/// </summary>
		private bool nextFlag;

		/// <summary>
		/// インスタンスを作成する
		/// </summary>
		public ContentObject()
		{
		}

		/// <summary>
		/// 保存される値（クリップボードから取り出したものなど）から作ります。
		/// </summary>
		public ContentObject(ContentObjectBase src)
		{
			// Only the base values are copied; the navigator and nextFlag stay unset, so this
			// instance cannot iterate until GetFromXml is called.
			src.CopyBaseTo(this);
		}

		/// <summary>
		/// Stage.xmlを読みこみます。
		/// </summary>
		/// <param name="fileName">読みこむファイルのファイル名</param>
		/// <param name="screenID">ウインドウの識別子</param>
		/// <returns>読みこみに成功したらtrue、失敗したらfalseを返します。</returns>
		public bool GetFromXml(string fileName, string screenID)
		{
            // ファイルがないなら
			if (!System.IO.File.Exists(fileName))
				return false;

            // ファイル名を格納
			this.fileName = fileName;

			bool found = false;
			XmlDocument xmldoc = new XmlDocument();
			// Load sits outside any try, so a file that exists but is not valid XML raises an
			// exception to the caller instead of returning false.
			xmldoc.Load(fileName);

			nav = xmldoc.CreateNavigator();
			// The first child of the document node may be a declaration or comment, hence the
			// search by name across siblings.
			nav.MoveToFirstChild();

            // root要素を見つける（<NextScreen>)
			do
			{
				if (nav.Name == "NextScreen")
				{
					found = true;
					break;
				}
			} while (nav.MoveToNext());

            // もしルート要素がないならfalse（失敗したしたので無かったことにする）
			if (!found)
				return false;

			found = false;
			nav.MoveToFirstChild();

            // stage要素を見つける(<stage>)
			do
			{
				if (nav.Name == "stage")
				{
					found = true;
					break;
				}
			} while (nav.MoveToNext());

            // stage要素がないならfalse（失敗したしたので無かったことにする）
			if (!found)
				return false;

			found = false;
			nav.MoveToFirstChild();

            // contents要素を見つける（<contents>）
			do
			{
				if (nav.Name == "contents")
				{
					found = true;
					break;
				}
			} while (nav.MoveToNext());

            // contents要素がないならfalse（失敗したしたので無かったことにする）
			if (!found)
				return false;

			found = false;
			nav.MoveToFirstChild();

            // 対象Screen要素を見つける
			do
			{
				// Both the element name and an exact, case-sensitive id must match; the first
				// matching screen wins.
				if (nav.Name == "screen" && nav.GetAttribute("id", "") == screenID)
				{
					this.screenID = screenID;
					found = true;
					break;
				}
			} while (nav.MoveToNext());

            // 対象Screen要素がないならfalse（失敗したしたので無かったことにする）
            if (!found)
				return false;

            // オブジェクト要素へ移動
			nav.MoveToFirstChild();
			// nextFlag is set even when the screen has no children; then MoveToFirstChild above
			// leaves the navigator on the screen element itself, and MoveToNext starts its scan
			// from there.
			this.nextFlag = true;

			return true;
		}

		/// <summary>
        /// 次のオブジェクトへ移動する
		/// </summary>
		public bool MoveToNext()
		{
            // もしnextFlagがtrueじゃないなら探しているものが無かったと思われるのでfalseを返す
			if (!this.nextFlag)
				return false;

			bool found = false;

			string _transInTime = null;
			string _transOutTime = null;
			string _showTime = null;
			string _offsetX = null;
			string _offsetY = null;

			// The do-while tests the current node before moving, so the node left by GetFromXml or
			// by the previous call is examined first; nodes not named object are skipped.
			do
			{
                // オブジェクト要素以外だったら、次のオブジェクトへ
				if (nav.Name == "object")
				{
					uri = nav.GetAttribute("uri", "");
					mediaType = nav.GetAttribute("type", "");
					transInType = nav.GetAttribute("transInType", "");
					transOutType = nav.GetAttribute("transOutType", "");
					_transInTime = nav.GetAttribute("transInTime", "");
					_transOutTime = nav.GetAttribute("transOutTime", "");
					_showTime = nav.GetAttribute("showTime", "");
					_offsetX = nav.GetAttribute("offsetX", "");
					_offsetY = nav.GetAttribute("offsetY", "");
					
					// A missing attribute reads as an empty string and gets the default; non-empty
					// text that is not a number makes Parse throw out of this method, and Parse
					// uses the current culture.
					transInTime = _transInTime == "" ? 0.0 : double.Parse(_transInTime);
					transOutTime = _transOutTime == "" ? 0.0 : double.Parse(_transOutTime);
					// showTime defaults to 5.0, while both transition times default to 0.0.
					showTime = _showTime == "" ? 5.0 : double.Parse(_showTime);
					// detectPlaying is true unless the attribute equals "false" ignoring case, so
					// a missing attribute gives true.
					detectPlaying = 0 == string.Compare(nav.GetAttribute("detectPlaying", ""), "false", true) ? false : true;
					offsetX = _offsetX == "" ? 0 : int.Parse(_offsetX);
					offsetY = _offsetY == "" ? 0 : int.Parse(_offsetY);
					string _wait = nav.GetAttribute("wait", "");
					// Defaults when absent: wait 17 and step 2.
					wait = _wait == "" ? 17 : int.Parse(_wait);
					string _step = nav.GetAttribute("step", "");
					step = _step == "" ? 2 : int.Parse(_step);
					fontname = nav.GetAttribute("fontname", "");
					// An empty or missing font name is replaced by the default face.
					fontname = fontname == "" ? "MS UI Gothic" : fontname;
					string _fontsize = nav.GetAttribute("fontsize", "");
					fontsize = _fontsize == "" ? 32 : float.Parse(_fontsize);
					string _fgcolor = nav.GetAttribute("fgcolor", "");
					fgcolor = _fgcolor == "" ? "#FFFFFF" : _fgcolor;
					string _bgcolor = nav.GetAttribute("bgcolor", "");
					bgcolor = _bgcolor == "" ? "#000000" : _bgcolor;
					// These three flags need exactly lowercase "true"; "True" gives false, unlike
					// the case-insensitive checks for detectPlaying and antialias.
					bold = nav.GetAttribute("bold", "") == "true" ? true : false;
					italic = nav.GetAttribute("italic", "") == "true" ? true : false;
					transparent = nav.GetAttribute("transparent", "") == "true" ? true : false;
					// Same rule as detectPlaying: only "false" in any case turns antialiasing off.
					antialias = 0 == string.Compare(nav.GetAttribute("antialias", ""), "false", true) ? false : true;

					string direction = nav.GetAttribute("playingDirection", "");
					// Unknown non-empty text also ends as Undefined through GetDirection.
					if (!string.IsNullOrEmpty(direction))
					{
						this.playingDirection = Direction.GetDirection(direction);
					}
					else
					{
						this.playingDirection = Direction.Directions.Undefined;
					}

					// SaveStage が書く残りの属性。無いときは既定値に戻す（このオブジェクトは使い回される）。
					preload = 0 == string.Compare(nav.GetAttribute("Preload", ""), "true", true);
					// Attribute names are matched with exact case, so Preload, ZoomFactor and
					// WaitAuto must be written with capitals, unlike the other attributes; a
					// missing ZoomFactor gives 1.0.
					string _zoomFactor = nav.GetAttribute("ZoomFactor", "");
					zoomFactor = _zoomFactor == "" ? 1.0 : double.Parse(_zoomFactor);
					waitAuto = 0 == string.Compare(nav.GetAttribute("WaitAuto", ""), "true", true);
					string _playingDuration = nav.GetAttribute("playingDuration", "");
					playingDuration = _playingDuration == "" ? 0.0 : double.Parse(_playingDuration);
					string _left = nav.GetAttribute("left", "");
					left = _left == "" ? 0 : int.Parse(_left);
					string _top = nav.GetAttribute("top", "");
					top = _top == "" ? 0 : int.Parse(_top);
					// Cleared for each object so a previous object's parameters are not kept; it
					// stays null when the object has no Param child.
					parameters = null;
					// A clone is used so scanning the children does not move nav off the object
					// element.
					XPathNavigator p = nav.Clone();
					if (p.MoveToFirstChild())
					{
						do
						{
							if (p.Name == "Param")
							{
								if (parameters == null)
									parameters = new MediaParameters();
								// Each Param child adds one entry from its Name and Value
								// attributes; a missing attribute gives an empty string.
								parameters.Add(new Parameter(p.GetAttribute("Name", ""), p.GetAttribute("Value", "")));
							}
						} while (p.MoveToNext());
					}


					found = true;

                    // 次の要素へ行く
					nextFlag = nav.MoveToNext();
					// Advancing before leaving makes the next call start on the following sibling;
					// when there is none, nextFlag turns false and later calls return false
					// without reading.
					break;
				}
			} while (nav.MoveToNext());

			// If the scan runs out without finding an object, found stays false while nextFlag
			// keeps its value.
			return found;
		}


        /// <summary>
        /// ファイルの場所とファイル名を受けとり
        /// そのファイルの、ファイル名のオブジェクトが使われているかどうかを
        /// 探します。
        /// </summary>
        /// <param name="stageFile">ファイルの場所</param>
        /// <param name="objectName">ファイル名</param>
        /// <returns></returns>
        public static bool Search(string stageFile, string objectName)
        {
            // ファイルがないなら
            if (!System.IO.File.Exists(stageFile))
            {
                return false;
            }

            // ナビゲータ
            XPathNavigator nav;

            // 文字列
            string tmp;

            // 最初の要素を移動
            XmlDocument xmlData = new XmlDocument();
            try
            {
                // Everything up to the first screen is inside the try: a missing stage element
                // leaves node null, CreateNavigator then throws, and the catch returns false.
                xmlData.Load(stageFile);
                
                //背景Screen要素
                XmlNode node = xmlData.SelectSingleNode("/NextScreen/stage");
                nav = node.CreateNavigator();
                // The background image counts as a use when its name equals objectName exactly.
                if (nav.GetAttribute("bgimage", "") == objectName)
                {
                    return true;    // 見つかった！
                }
                
                // Screen要素
                node = xmlData.SelectSingleNode("/NextScreen/stage/contents/screen");
                // SelectSingleNode returns the first screen only; the loop below reaches the
                // others through sibling moves.
                nav = node.CreateNavigator();

            }
            catch
            {
                return false;
            }


            // Walks each screen under contents and then its object children; other children are
            // skipped.
            do
            {
                if (nav.LocalName == "screen")
                {
                    if (nav.MoveToFirstChild())
                    {
                        do
                        {
                            if (nav.LocalName == "object")
                            {
                                try
                                {
                                    tmp = nav.GetAttribute("uri", "");
                                }
                                catch
                                {
                                    // continue inside a do-while jumps to the loop condition, so
                                    // the scan still moves on to the next sibling.
                                    continue;
                                }
                                if (tmp == objectName)
                                {
                                    return true;    // 見つかった！
                                }
                            }
                        } while (nav.MoveToNext());
                        // Returning to the screen element lets the outer loop continue with the
                        // next screen.
                        nav.MoveToParent();
                    }
                }
            } while (nav.MoveToNext());

            // No screen under contents had a matching object, and the background image did not
            // match.
            return false;
        }
	}
}
