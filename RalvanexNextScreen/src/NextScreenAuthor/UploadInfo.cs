/*
 * Reads upload destinations from the upload section of Application.xml in the executable's folder,
 * one destination element per MoveToNext call, into this instance's properties. GetFromXml must
 * run first: it places the navigator on the first child of NextScreen/upload and sets nextFlag. A
 * missing file counts as success but leaves nextFlag false, so MoveToNext then returns false at
 * once. Each call overwrites the properties, so the values of one destination must be used before
 * the next call.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    /// <summary>
    /// アップロード先サーバーの情報を管理するクラスです。
    /// </summary>
    public class UploadInfo
    {

        // 名称
        private string name;
        
        // アドレス
        private string address;

        // ユーザ名
        private string user;
        
        // パス
        private string password;

        // アップロード先ディレクトリ
        private string dir;
        
        // ポート
        private string port;

        // 旧方式（.NET Remoting）でViewerへ通知するか
        private bool useOldUpload;


        // 以下はApplication.xml読みこみ用
        private bool nextFlag;
        /// <summary>
        /// Cursor shared by GetFromXml and MoveToNext; it stays null when the file is missing.
        /// </summary>
        private XPathNavigator nav;


		// setters and getters
        public string Name { get { return name; } set { name = value; } }
        public string Address { get { return address; } set { address = value; } }
        public string User { get { return user; } set { user = value; } }
        public string Password { get { return password; } set { password = value; } }
        public string Dir { get { return dir; } set { dir = value; } }
        public string Port { get { return port; } set { port = value; } }
        public bool UseOldUpload { get { return useOldUpload; } set { useOldUpload = value; } }

        public UploadInfo()
        {
            // Port starts empty, the same value MoveToNext restores for a destination without a
            // port.
            this.port = "";
            this.nextFlag = false;
        }

        /// <summary>
        /// Application.xmlを読み込み、アップロード情報を取得する。
        /// 取得できたらtrueを返す。
        /// 取得できなかったらfalseを返す。
        /// </summary>
        /// <returns></returns>
        public bool GetFromXml()
        {
            // xmlファイルへのパス
            string app = Application.StartupPath + "\\Application.xml";

            // なかったら成功したことにして終了
            if (!File.Exists(app))
            {
                // With no file there is nothing to read, and the true result is paired with
                // nextFlag false.
                return true;
            }


            // ここまで到達したということは
            // xmlがあったということなので
            // それを読み込む。
            bool found = false;
            XmlDocument xmldoc = new XmlDocument();
            // Load is unguarded, so an unreadable file throws rather than returning false.
            xmldoc.Load(app);

            nav = xmldoc.CreateNavigator();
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

            //  見つからなかったら失敗
            if (!found)
                return false;

            found = false;
            nav.MoveToFirstChild();

            //upload
            do
            {
                if (nav.Name == "upload")
                {
                    found = true;
                    break;
                }
            } while (nav.MoveToNext());

            if (!found)
                return false;
            nav.MoveToFirstChild();
            // nextFlag is set only once the upload element has been found.
            nextFlag = true;

            return true;
        }

        /// <summary>
        /// 次のdestination要素へ行く。見つからないならfalseを返す。
        /// </summary>
        /// <returns></returns>
        public bool MoveToNext()
        {
            if (!nextFlag)
                return false;

            bool found = false;

            do
            {
                // destination要素以外だったら無視して次へ
                if (nav.Name == "destination")
                {
                    name = nav.GetAttribute("name", "");
                    // 省略できる要素は、前のdestinationの値を残さず既定値に戻す
                    port = "";
                    useOldUpload = false;
                    nav.MoveToFirstChild();

                    // Bit flags for the four required children: address 8, dir 4, user 2, password
                    // 1; only 15 means all four were seen, e.g. address and user alone give 10.
                    int flag = 0;
                    do
                    {
                        // Required fields are not cleared between destinations, so a missing child
                        // keeps the previous destination's value. That destination reports false
                        // only because its flag is incomplete.
                        if (nav.Name == "address")
                        {
                            // A repeated child overwrites the earlier value and sets the same bit
                            // again.
                            address = nav.Value; flag |= 0x8;
                        }
                        else if (nav.Name == "dir")
                        {
                            dir = nav.Value; flag |= 0x4;
                        }
                        else if (nav.Name == "user")
                        {
                            user = nav.Value; flag |= 0x2;
                        }
                        else if (nav.Name == "password")
                        {
                            password = nav.Value; flag |= 0x1;
                        }
                        else if (nav.Name == "port")
                        {
                            // port and useoldupload are optional and set no bit.
                            port = nav.Value;
                        }
                        else if (nav.Name == "useoldupload")
                        {
                            // Only exact lowercase "true" enables the old upload method.
                            useOldUpload = (nav.Value == "true");
                        }
                    } while (nav.MoveToNext());

                    if (flag == 15)
                        found = true;

                    // Returning to the destination and stepping to its sibling places the next
                    // call correctly; nextFlag turns false after the last element.
                    nav.MoveToParent();
                    nextFlag = nav.MoveToNext();
                    break;
                }
            } while (nav.MoveToNext());
            // An incomplete destination returns false even when later destinations exist, so a
            // caller looping while this is true stops there.
            return found;
        }
    }
}
