/*
 * Holds the text and style of a telop, filled with defaults or from a telop XML file. GetFromFile
 * uses defaults, plus the body of a .txt or extensionless file, when the file is missing or is
 * text; otherwise it walks NextScreen/telopinfo, reads wait and step, and leaves a navigator on
 * telopinfo's first child. Each MoveToNext then reads the style attributes and text of the next
 * text element into the same fields, so later elements overwrite earlier ones.
 */
using System.Xml.XPath;
using System.Xml;
using System.IO;



namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// テロップ情報の格納クラスです。
	/// </summary>
	public class TelopObject
	{
		/// <summary>
		/// フォントサイズ
		/// </summary>
		public float fontsize;

        /// <summary>
        /// テロップ文字列
        /// </summary>
		public string text;

        /// <summary>
        /// テロップ文字（前景）色
        /// </summary>
		public string fgcolor;

        /// <summary>
        /// テロップ文字（背景）色
        /// </summary>
		public string bgcolor;
		public bool transparent;
		public string image;

        /// <summary>
        /// 1文字描画する間隔[ミリ秒]
        /// </summary>
		public int wait;

        /// <summary>
        /// 一度に描画する幅[ピクセル]。
        /// </summary>
		public int step;

        /// <summary>
        /// 文字スタイル
        /// </summary>
		public string fontname;

        /// <summary>
        /// 文字スタイル用フラグ
        /// </summary>
		public bool bold = false;

        /// <summary>
        /// 文字スタイル用フラグ
        /// </summary>
		public bool italic = false;

        /// <summary>
        /// アンチエイリアスフラグ
        /// </summary>
		public bool antialias = true;

        /// <summary>
        /// テロップファイル名
        /// </summary>
		public string fileName;

		// 以下はtelop.xml読みこみ用
		private XPathNavigator nav;
		/// <summary>
		/// Set only by a successful GetFromFile on an XML file; cleared when the last text element
		/// has been read.
		/// </summary>
		private bool nextFlag;
        
        /// <summary>
        /// 通常テロップフラグ
        /// </summary>        
		public bool textOnlyFlag = false;

		/// <summary>
		/// テロップの動作方向
		/// </summary>
		public Direction.Directions playingDirections;

        /// <summary>
        /// 描画間隔の自動調整(1/60秒)
        /// </summary>
		public bool waitAuto;

        /// <summary>
        /// 静止テロップの表示時間[秒] (-1は無制限)
        /// </summary>
		public double playingDuration;

        /// <summary>
        /// 文字の位置
        /// </summary>
		public int left;
		public int top;
        
        /// <summary>
        /// インスタンスを作成します。
        /// </summary>
        public TelopObject()
		{
			// Constructor defaults: text is not transparent and antialiasing is on.
			this.transparent = false;
			this.textOnlyFlag = false;
			this.antialias = true;
		}

        /// <summary>
        /// ファイル名と状況により、描画する文字やテロップ用の設定情報を取得します。
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>成功したらtrue、失敗したらfalseを返します。</returns>
        public bool GetFromFile(string fileName)
        {
            // XMLファイルであるかのチェック
			string ext = System.IO.Path.GetExtension(fileName);

			// ファイルがない、テキストファイル、拡張子なしの
			// いずれかの条件を満たす場合にはデフォルトのテロップ設定を生成
			if (!File.Exists(fileName ) || string.Compare(ext, ".txt", true) == 0 || ext == string.Empty)
			{
				// This branch also handles a missing file: a missing "a.xml" gets the placeholder
				// text, while a missing "a.txt" tries to read it and falls into the catch.
				string def;

				// テロップテキストファイルのときは本文を読み込む
				if (string.Compare(ext, ".txt", true) == 0 || ext == string.Empty)
				{
					StreamReader sr = null;
					try
					{
                        // テキストファイルからテキストを読み取る
						sr = new StreamReader(fileName);
						// The whole file becomes the telop text as a single string, line breaks
						// included.
						def = sr.ReadToEnd();
					}
					catch
					{
                        // 例外（失敗）なら、テキストを直接代入
						def = "文字を入力してください。";
					}
					finally
					{
						// If opening the file threw, sr is null, and the exception from Close is
						// swallowed by the empty catch.
						try
						{
							sr.Close();
						}
						catch
						{
						}
					}
				}
                else
                {
                    // 読み込めない場合だけ
                    def = "文字を入力してください。";
                }

                // テロップ情報をデフォルトに設定
				this.fontsize = 32;
				// These defaults set wait 20 and step 3; fileName, image, transparent and
				// playingDirections keep whatever values they had.
				this.fontname = "MS UI Gothic";
				this.text = def;
				this.fgcolor = "#FFFFFF";
				this.bgcolor = "#000000";
				this.wait = 20;
				this.step = 3;
				this.bold = false;
				this.italic = false;
				this.antialias = true;
				// Success is reported even when only the placeholder text could be used.
				return true;
			}

            // ファイル名、存在が確認できているので
            // ファイル名をオブジェクトへ格納
			this.fileName = fileName;

            // 指定されたファイルを読み込む
			bool found = false;
			XmlDocument xmldoc = new XmlDocument();
			try
			{
				// A file that cannot be parsed as XML gives false, unlike the missing-file case
				// above.
				xmldoc.Load(fileName);
			}
			catch
			{
				// XMLとして読めないなら失敗
				return false;
			}

            // Navigatorインスタンスを作成
			nav = xmldoc.CreateNavigator();
			nav.MoveToFirstChild();

            // NextScreenを検索
			do
			{
                // Root要素を見つける
                if (nav.Name == "NextScreen")
				{
					found = true;
					break;
				}
			} while (nav.MoveToNext());

            // NextScreenがなかったら失敗
			if (!found)
				return false;

            // TelopInfoを検索
			found = false;
			// Only direct children of NextScreen are searched for telopinfo.
			nav.MoveToFirstChild();
			do
			{
                // telopinfo要素を見つける(DrawWaitとStepがある)
                if (nav.Name == "telopinfo")
				{
					try
					{
						// Both attributes are required; if wait parses and step fails, wait
						// already holds the new value, and with textOnlyFlag set the error is
						// ignored and reading continues.
						wait = int.Parse(nav.GetAttribute("wait", ""));
						step = int.Parse(nav.GetAttribute("step", ""));
					}
					catch
					{
                        // 通常テロップテキストでないなら失敗
						if (!this.textOnlyFlag)
							return false;
					}
					found = true;
					break;
				}
			} while (nav.MoveToNext());

            // telopinfoがなかったら失敗
			if (!found)
				return false;

            //line要素へ移動
			nav.MoveToFirstChild();
			// nextFlag is set only when NextScreen and telopinfo were both found.
			this.nextFlag = true;
			return true;
		}

        /// <summary>
        /// 次の要素へ移動する
        /// 引数とかはない
        /// </summary>
        /// <returns>成功すればtrue、見つからなかったり最後なら(もちろん例外の場合も)falseを返す</returns>
        public bool MoveToNext()
        {
            // そもそもの構成が不十分なのならfalseを返す
			if (!this.nextFlag)
				return false;

			bool found = false;
			do
			{
                // text要素以外だったら、次のtextへ
				if (nav.Name == "text")
				{
					try
					{
						// An empty font name falls back to the default face.
						fontname = nav.GetAttribute("fontname", "");
						if (string.IsNullOrEmpty(fontname))
							this.fontname = "MS UI Gothic";

						// fontsize is required; if Parse throws, the attributes after it keep
						// their previous values, and the method returns false unless textOnlyFlag
						// is set.
						fontsize = float.Parse(nav.GetAttribute("fontsize", ""));
						fgcolor = nav.GetAttribute("fgcolor", "");
						bgcolor = nav.GetAttribute("bgcolor", "");
						bold = nav.GetAttribute("bold", "") == "true" ? true : false;
						italic = nav.GetAttribute("italic", "") == "true" ? true : false;
						transparent = nav.GetAttribute("transparent", "") == "true" ? true : false;
						image = nav.GetAttribute("image", "");
						// Antialiasing stays on unless the attribute is "false" in any case.
						antialias = 0 == string.Compare(nav.GetAttribute("antialias", ""), "false", true) ? false : true;

						string dir = nav.GetAttribute("playingDirection", "");
						// When the attribute is absent, playingDirections keeps its previous value
						// instead of being reset.
						if (!string.IsNullOrEmpty(dir))
						{
							this.playingDirections = Direction.GetDirection(dir);
						}
					}
					catch
					{
                        // 通常テロップテキストでないなら失敗
						if (!this.textOnlyFlag)
							return false;
					}

                    // テキストを読み込む
					text = nav.Value;

                    // 本文を読み込めたのでfoundをtrueに
					found = true;
                    
                    // 次の要素を探す
					nextFlag = nav.MoveToNext();
					// The text taken from nav.Value is the element's text content, descendants
					// included; advancing afterwards makes the next call start on the following
					// sibling, and nextFlag turns false after the last one.
					break;
				}
			} while (nav.MoveToNext());

			// False when no text element remained.
			return found;
		}
	}
}
