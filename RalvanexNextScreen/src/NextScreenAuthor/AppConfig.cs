/*
 * Loads Application.xml from the executable's folder, takes the data folder from the dir attribute
 * of NextScreen/data, and makes sure that each media subfolder exists inside it. The constructor
 * supplies the subfolder names, and GetConfig then reads the file, resolves dataDir and creates
 * whatever folders are missing. Every failure shows an error message box and returns false instead
 * of throwing, so the caller only needs to check the returned flag.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// Application.xmlを読み込みます
	/// </summary>
	public class AppConfig
	{

        // データフォルダのパス
		public string dataDir;
        // ムービーフォルダのパス
		public string movieDir;
        // イメージフォルダのパス
		public string imageDir;
        // フラッシュフォルダのパス
		public string flashDir;
        // テロップフォルダのパス
		public string telopDir;
        // webフォルダのパス
		public string webDir;
        // チャンネルフォルダのパス
		public string channelDir;
        // ステージフォルダのパス
		public string stageDir;

        /// <summary>
        /// 各フォルダ名を英語にしておく
        /// </summary>
        public AppConfig()
        {
            // These names are relative to dataDir; dataDir itself stays null until GetConfig reads
            // it.
            this.movieDir = "movie";
            this.imageDir = "image";
            this.flashDir = "flash";
            this.telopDir = "telop";
            this.webDir = "web";
            this.stageDir = "stage";
            this.channelDir = "channel";
        }

        /// <summary>
        /// xmlファイルから初期設定ファイルを読み込み、
        /// パスを設定しにいく。
        /// </summary>
        /// <returns>読み込みに成功した場合にはtrue、失敗した場合にはfalseを返します。</returns>
        public bool GetConfig()
        {
            bool found = false;

            //実行ファイルのフォルダ
            string path = Application.StartupPath;

            //Application.xml読み込み
            XmlDocument xmldata = new XmlDocument();
            try
            {
                // The path is built by plain concatenation; a missing file and malformed XML both
                // land in the catch below.
                xmldata.Load(path + "\\Application.xml");
            }
            catch
            {
                MessageBox.Show("初期設定ファイルを読めません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            XPathNavigator nav = xmldata.CreateNavigator();
            // From the document node, the first child may be an XML declaration or comment rather
            // than the root element, so the loop below checks each sibling by name.
            nav.MoveToFirstChild();

            // root要素を見つける（<NextScreen>）
            do
            {
                if (nav.Name == "NextScreen")
                {
                    found = true;
                    break;
                }
            } while (nav.MoveToNext());

            // root要素が無いならfalse
            if (!found)
            {
                MessageBox.Show("初期設定ファイルが不正です。(001)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            found = false;
            // Only the direct children of NextScreen are searched for data.
            nav.MoveToFirstChild();
            
            // data要素を見つける（<data>）
            do
            {
                if (nav.Name == "data")
                {
                    found = true;
                    break;
                }
            } while (nav.MoveToNext());

            // data要素が無いならfalse
            if (!found)
            {
                MessageBox.Show("初期設定ファイルが不正です。(002)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // GetAttribute returns an empty string when dir is absent, and Directory.Exists of an
            // empty string is false, so that case falls through to the fallback below.
            dataDir = nav.GetAttribute("dir", "");

            // データフォルダがなかったら、
            // 実行ファイルとおんなじとこにある「data」というフォルダを探して
            // dataDirにそいつを突っ込む。
            if (!Directory.Exists(dataDir))
            {
                // For example, if dir names a folder that does not exist but a data folder sits
                // next to the executable, dataDir becomes that folder and loading continues.
                if (Directory.Exists(Application.StartupPath + "\\data"))
                {
                    dataDir = Application.StartupPath + "\\data";
                }
                else
                {
                    MessageBox.Show("データフォルダが存在しません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            // データフォルダが存在するなら、データフォルダの中にある
            // 各フォルダの有無をチェックし、無かったら作る。
            try
            {
                // Each subfolder is created only if missing; if one creation throws, folders
                // created before it stay in place.
                if (!Directory.Exists(dataDir + "\\" + movieDir))
                    Directory.CreateDirectory(dataDir + "\\" + movieDir);
                if (!Directory.Exists(dataDir + "\\" + imageDir))
                    Directory.CreateDirectory(dataDir + "\\" + imageDir);
                if (!Directory.Exists(dataDir + "\\" + flashDir))
                    Directory.CreateDirectory(dataDir + "\\" + flashDir);
                if (!Directory.Exists(dataDir + "\\" + telopDir))
                    Directory.CreateDirectory(dataDir + "\\" + telopDir);
                if (!Directory.Exists(dataDir + "\\" + webDir))
                    Directory.CreateDirectory(dataDir + "\\" + webDir);
                if (!Directory.Exists(dataDir + "\\" + channelDir))
                    Directory.CreateDirectory(dataDir + "\\" + channelDir);
                if (!Directory.Exists(dataDir + "\\" + stageDir))
                    Directory.CreateDirectory(dataDir + "\\" + stageDir);
            }
            catch
            {
                // A failure while creating any subfolder ends with this message and a false
                // result.
                this.ShowError();
                return false;
            }

            return true;
        }

        /// <summary>
        /// データフォルダの構成が間違っていますというエラーメッセージを表示させる。
        /// </summary>
        /// <returns></returns>
		private bool ShowError()
		{
			// Always returns false.
			MessageBox.Show("データフォルダの構成が間違っています。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}
	}
}
