/*
 * Checks license keys for one NextScreenApp value against a table of product keys and a table of
 * trial keys, and keeps the accepted main key together with additional keys in the keys list,
 * where index 0 is the main key. The constructor builds the folder and file paths and fills both
 * tables through SetValidateKeys. For Editor it also creates a nested Viewer instance in exKey,
 * which checks the additional keys. GetUserKey loads keys from the XML key file, CheckKey and
 * CheckAddKey validate keys the user enters, and CreateUserKeyFile writes the list back. Trial
 * keys run for a limited time: WriteToRegistry stores a start date under the current user, and
 * IsValidTerm and GetRemnantsOfDays measure 30 days from it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Ralvanex.NextScreen
{
    /// <summary>
    /// ライセンスキー管理クラス(当面移植 NSCommon.NsLib　からのまま)
    /// </summary>
    public class LicenseKey
    {
        /// <summary>
        /// ライセンスキー長
        /// </summary>
        public const int Length = 29;

        #region フィールド

        private string baseDir;
        private string keyFilePath;
        /// <summary>
        /// Result of the last storing AuthKey call; each such call overwrites it, so a failed check
        /// clears an earlier success.
        /// </summary>
        private bool auth;
        /// <summary>
        /// Result of the last storing AuthTrialKey call, set the same way as auth.
        /// </summary>
        private bool trial;
        private bool isExpiration;
        private string key;
        /// <summary>
        /// Maps each accepted product key to its grade; the lookup is an exact, case-sensitive
        /// match. Only Editor and Viewer fill this table and trialKeys; for other apps both stay
        /// null.
        /// </summary>
        private Dictionary<string, NextScreenDefine.Grades> validKeys;
        private Dictionary<string, NextScreenDefine.Grades> trialKeys;
        private LicenseKey.NextScreenApp nsApp;
        private string appDir;
        private string errorMessage;
        /// <summary>
        /// Instance for the app whose keys count as additional keys here. It is replaced whenever a
        /// different app is asked for.
        /// </summary>
        private LicenseKey exKey;
        /// <summary>
        /// Grade of the last key found in either table; a failed lookup leaves it unchanged.
        /// </summary>
        private NextScreenDefine.Grades grade;
        /// <summary>
        /// Entry 0 is the main key and the rest are additional keys. CreateUserKeyFile and
        /// GetUserKey keep this order through the file.
        /// </summary>
        private List<string> keys = new List<string>();

        #endregion

        /// <summary>
        /// 認証成功か
        /// </summary>
        public bool Auth
        {
            get { return auth; }
        }

        /// <summary>
        /// 試用版の認証成功か
        /// </summary>
        public bool Trial
        {
            get { return trial; }
        }

        /// <summary>
        /// ライセンスキー
        /// </summary>
        public string Key
        {
            get { return key; }
        }

        /// <summary>
        /// 追加したライセンスキー郡
        /// </summary>
        public List<string> Keys 
        { 
            get { return keys; }
            set { keys = value; }
        }

        /// <summary>
        /// マスク処理したライセンスキー
        /// </summary>
        public string MaskKey
        {
            // For a null key this gives an empty string, because GetMaskKey returns empty for null
            // or empty input.
            get { return LicenseKey.GetMaskKey(key); }
        }

        /// <summary>
        /// エラ－メッセージ
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
        }

        /// <summary>
        /// ライセンスキーが取得されているNextScreenの種類
        /// </summary>
        public LicenseKey.NextScreenApp NsApp
        {
            get { return nsApp; }
        }

        /// <summary>
        /// Exのキーが登録されている数
        /// </summary>
        public int ExKeyAmount
        {
            // Counts the nested instance's own list, not this instance's keys.
            get { return ((exKey != null) ? exKey.keys.Count : 0); }
        }

        /// <summary>
        /// ライセンスキーが登録されている数
        /// </summary>
        public int KeyAmount
        {
            get { return ((keys != null) ? keys.Count : 0); }
        }

        /// <summary>
        /// NextScreenの種類
        /// </summary>
        public NextScreenDefine.Grades Grade
        {
            get { return grade; }
        }

        /// <summary>
        /// NexrScreenのアプリケーション名列挙体
        /// </summary>
        public enum NextScreenApp
        {
            /// <summary>
            /// NextScreen エディット
            /// </summary>
            Editor,
            /// <summary>
            /// NextScreen 再生管理
            /// </summary>
            Viewer,
            /// <summary>
            /// NextScreen 再生管理サーバー
            /// </summary>
            Server,
            /// <summary>
            /// NextScreen 緊急速報エディット
            /// </summary>
            EmgTelop,
            /// <summary>
            /// NextScreen Express
            /// </summary>
            Express,
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LicenseKey(NextScreenApp app)
        {
            this.nsApp = app;

            // ファイルパス取得
            baseDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Uses the enum name as the last folder, e.g.
            // CommonApplicationData\Ralvanex\NextScreen\Editor.
            appDir = baseDir + "\\Ralvanex\\NextScreen\\" + this.nsApp;
            keyFilePath = appDir + "\\UserKey.x";

            // The nested Viewer instance does not build one of its own, because its app is not
            // Editor, so construction stops after one level.
            if (app == NextScreenApp.Editor)
            {
                this.exKey = new LicenseKey(NextScreenApp.Viewer);
            }

            // キーリスト取得
            SetValidateKeys();
        }

        #region キー確認・登録関連

        /// <summary>
        /// 製品版のキーを登録された有効なキーかどうか確認しないで設定する。
        /// </summary>
        /// <returns>取得に成功したかどうか</returns>
        public bool GetUserKey()
        {
            bool exist;

            // XML
            XmlDocument doc = new XmlDocument();

            // Any load failure, such as a missing file or malformed XML, returns false and leaves
            // keys and key unchanged.
            try
            {
                // ファイル読込
                doc.Load(this.keyFilePath);
            }
            catch
            {
                return false;
            }

            // The navigator starts at the root; the following scan walks the top-level siblings
            // until it finds the NextScreen element.
            XPathNavigator nav = doc.CreateNavigator();

            // Navigat document content
            nav.MoveToFirstChild();
            // find "NextScreen"
            exist = false;
            do
            {
                if (nav.Name == "NextScreen")
                {
                    exist = true;
                    break;
                }
            } while (nav.MoveToNext());
            // error process
            if (!exist)
            {
                return false;
            }

            // Navigat NextScreen content
            nav.MoveToFirstChild();
            // find "key"
            exist = false;
            // Appends every key child in document order, using its text value. The list is not
            // cleared first, so a second call adds the same entries again.
            do
            {
                if (nav.Name == "key")
                {
                    this.keys.Add(nav.Value);
                    exist = true;
                }
            } while (nav.MoveToNext());
            if (!exist)
            {
                return false;
            }

            // ライセンスキーに書き込む
            this.key = this.keys[0];

            return true;
        }

        /// <summary>
        /// 製品版のキーが正常なキーかどうか判定する。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool AuthKey(string key)
        {
            // Stores the result and, for Editor, prunes the additional keys.
            return this.AuthKey(key, true, true);
        }

        /// <summary>
        /// 製品版のキーが正常なキーかどうか判定する。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool AuthKey(string key, bool addAuth, bool isStored)
        {
            bool ret = false;

            // キーチェック
            if (this.validKeys.ContainsKey(key))
            {
                // 認証成功
                ret = true;
                // The grade is taken even when isStored is false, so a check-only call still
                // changes Grade.
                this.validKeys.TryGetValue(key, out this.grade);
            }

            if (nsApp == NextScreenApp.Editor)
            {
                // Only Editor instances prune, and they always check additional keys against
                // Viewer tables.
                if (addAuth)
                {
                    // 入力したキーに登録済以外の追加キーがあったら、削除する。
                    this.ExceptUnAuthAdditionalKeys(NextScreenApp.Viewer);
                }
            }

            // ライセンスキーに書き込む
            if (isStored)
            {
                // The stored key is replaced only on success, but auth is replaced either way.
                this.auth = ret;
                if (ret)
                {
                    this.key = key;
                }
            }
            return ret;
        }

        /// <summary>
        /// 入力したキーに登録済以外の追加キーがあったら、削除する。
        /// </summary>
        private void ExceptUnAuthAdditionalKeys(NextScreenApp app)
        {
            // 追加キー数が1以下の場合
            if (this.keys.Count < 2)
            {
                return;
            }

            // 登録キークラスの取得
            if (this.exKey == null ||
                this.exKey.nsApp != app)
            {
                this.exKey = new LicenseKey(app);
            }

            // キーを除外する。
            List<string> delkeys = new List<string>();
            // Starts at 1 so the main key is never checked against the other app's tables or
            // removed.
            for (int i = 1; i < this.keys.Count; i++)
            {
                // This call uses the storing overload, so it also changes the nested instance's
                // auth, key and grade.
                if (!this.exKey.AuthKey(this.keys[i]))
                {
                    delkeys.Add(this.keys[i]);
                }
            }
            foreach (string s in delkeys)
            {
                // List.Remove drops only the first match. A key listed twice is added to delkeys
                // twice, so both copies go.
                this.keys.Remove(s);
            }

            // 二重に登録されているキーがあったら、登録数を減らす。
            {
                // Keeps the first occurrence of each key in order, e.g. [A, B, A, C] becomes [A,
                // B, C]; the comparison is case-sensitive.
                List<string> delkeys2 = new List<string>();
                foreach (string k in this.keys)
                {
                    bool find = false;
                    foreach (string k2 in delkeys2)
                    {
                        if (k == k2)
                        {
                            find = true;
                            break;
                        }
                    }
                    if (!find)
                    {
                        delkeys2.Add(k);
                    }
                }
                // This replaces the list object, so a list obtained earlier from Keys no longer
                // tracks this instance.
                this.keys = delkeys2;
            }
        }

        private void SetKeyGroupIndex()
        {
        }

        /// <summary>
        /// 試用版のキーが正常なキーかどうか判定する。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool AuthTrialKey(string key)
        {
            // Stores the result in trial and key.
            return this.AuthTrialKey(key, true);
        }

        /// <summary>
        /// 試用版のキーが正常なキーかどうか判定する。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool AuthTrialKey(string key, bool isStored)
        {
            bool ret = false;

            // キーチェック
            if (this.trialKeys.ContainsKey(key))
            {
                // 認証成功
                ret = true;
                // Trial lookups also set Grade, e.g. one of the two Editor trial keys gives
                // MultiChannel.
                this.trialKeys.TryGetValue(key, out this.grade);
            }

            // ライセンスキーに書き込む
            if (isStored)
            {
                // A failed trial check clears trial, but it leaves auth as it was.
                this.trial = ret;
                if (ret)
                {
                    this.key = key;
                }
            }
            return ret;
        }

        /// <summary>
        /// ユーザーキーファイルを作成する。
        /// </summary>
        /// <returns></returns>
        public bool CreateUserKeyFile(string key)
        {
            // ユーザーフォルダの作成
            try
            {
                // Folder creation and the attribute change share one handler, so either failure
                // sets errorMessage and returns false before any writing starts.
                if (!System.IO.Directory.Exists(this.appDir))
                {
                    System.IO.Directory.CreateDirectory(this.appDir);
                }
                if (System.IO.File.Exists(keyFilePath))
                {
                    // ファイルが存在していたら、読み取り専用を外す
                    FileAttributes fa = System.IO.File.GetAttributes(keyFilePath);
                    // The bit is only flipped after checking that it is set, so the XOR always
                    // clears it and never sets it.
                    if ((fa & FileAttributes.ReadOnly) > 0)
                    {
                        System.IO.File.SetAttributes(keyFilePath, fa ^ FileAttributes.ReadOnly);
                    }
                }
            }
            catch (Exception e)
            {
                this.errorMessage = e.Message;
                return false;
            }

            // ライセンスファイル作成
            try
            {
                // XML
                XmlTextWriter writer = new XmlTextWriter(this.keyFilePath, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;

                // Writes an XML declaration with standalone="yes".
                writer.WriteStartDocument(true);
                writer.WriteStartElement("NextScreen");
                // The given key is written first, so GetUserKey reads it back as keys[0].
                writer.WriteElementString("key", key);

                // 追加キーを保存する。
                foreach (string k in this.keys)
                {
                    // Skips list entries equal to the main key, ignoring case, so the main key is
                    // not written twice even if it is also in keys.
                    if (string.Compare(k, key, true) != 0)
                    {
                        writer.WriteElementString("key", k);
                    }
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();

                writer.Flush();
                writer.Close();
            }
            catch (Exception e)
            {
                this.errorMessage = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// ライアンスキー情報をレジストリに記録する
        /// </summary>
        public bool WriteToRegistry()
        {
            string subKeyName = string.Empty;

            // Only Editor and Viewer have a registry location; other apps return false without
            // setting errorMessage.
            switch (this.nsApp)
            {
                case NextScreenApp.Editor:
                    subKeyName = "SOFTWARE\\Ralvanex\\NextScreen\\Editor\\Init";
                    break;
                case NextScreenApp.Viewer:
                    subKeyName = "SOFTWARE\\Ralvanex\\NextScreen\\Viewer\\Init";
                    break;
                default:
                    return false;
            }

            try
            {
                // Stores today's date as yyyy-MM-dd. Each character becomes one byte and the bytes
                // are Base64 encoded, e.g. 10 characters give 10 bytes and 16 Base64 characters.
                // ReadFromRegistry reverses this.
                DateTime dt = DateTime.Now;
                string dtStr = dt.ToString("yyyy-MM-dd");
                char[] chars = dtStr.ToCharArray();
                byte[] bytes = new byte[chars.Length];
                for (int i = 0; i < chars.Length; i++)
                {
                    bytes[i] = System.Convert.ToByte(chars[i]);
                }
                string output = System.Convert.ToBase64String(bytes);

                // 設定
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                    subKeyName);
                // Each call overwrites the value, so calling it again restarts the trial period
                // from today.
                key.SetValue("iKey", output);
            }
            catch (Exception re)
            {
                this.errorMessage = re.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// ライアンスキー情報をレジストリから取得する。
        /// </summary>
        public string ReadFromRegistry()
        {
            string subKeyName = string.Empty;

            // Uses the same two registry paths as WriteToRegistry; other apps get an empty string.
            switch (this.nsApp)
            {
                case NextScreenApp.Editor:
                    subKeyName = "SOFTWARE\\Ralvanex\\NextScreen\\Editor\\Init";
                    break;
                case NextScreenApp.Viewer:
                    subKeyName = "SOFTWARE\\Ralvanex\\NextScreen\\Viewer\\Init";
                    break;
                default:
                    return string.Empty;
            }

            string output = string.Empty;

            try
            {
                // 設定
                Microsoft.Win32.RegistryKey key =
                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKeyName);
                object o = key.GetValue("iKey");

                byte[] inputs = System.Convert.FromBase64String(o.ToString());
                output = string.Empty;
                for (int i = 0; i < inputs.Length; i++)
                {
                    output += System.Convert.ToChar(inputs[i]);
                }
            }
            catch (Exception re)
            {
                this.errorMessage = re.Message;
                return string.Empty;
            }

            return output;
        }

        /// <summary>
        /// 有効期限内か確認する。
        /// </summary>
        /// <param name="dateStr"></param>
        /// <returns></returns>
        public bool IsValidTerm(string dateStr)
        {
            // dateStr must split on '-' into at least three numeric parts; any parts after the
            // third are ignored.
            string[] strs = dateStr.Split(new char[] { '-' });
            int year, mon, day;
            if (!int.TryParse(strs[0], out year))
            {
                return false;
            }
            if (!int.TryParse(strs[1], out mon))
            {
                return false;
            }
            if (!int.TryParse(strs[2], out day))
            {
                return false;
            }

            DateTime dt;
            DateTime dtNow;
            try
            {
                // An impossible date such as month 13 throws in the DateTime constructor, and the
                // handler returns false.
                dt = new DateTime(year, mon, day);
                // Measured from midnight of the stored day. A date stored on day D at any hour
                // passes through the whole of day D+29 and fails from the start of day D+30.
                dt = dt.AddDays(30);
            }
            catch
            {
                return false;
            }
            dtNow = DateTime.Now;

            bool ret = dt.CompareTo(dtNow) > 0;

            return ret;
        }

        /// <summary>
        /// 期限の残日数を取得する。
        /// </summary>
        /// <param name="dateStr"></param>
        /// <returns></returns>
        public int GetRemnantsOfDays(string dateStr)
        {
            // Uses the same parsing as IsValidTerm, but returns -1 instead of false.
            string[] strs = dateStr.Split(new char[] { '-' });
            int year, mon, day;
            if (!int.TryParse(strs[0], out year))
            {
                return -1;
            }
            if (!int.TryParse(strs[1], out mon))
            {
                return -1;
            }
            if (!int.TryParse(strs[2], out day))
            {
                return -1;
            }

            DateTime dt;
            DateTime dtNow;
            try
            {
                dt = new DateTime(year, mon, day);
                dt = dt.AddDays(30);
            }
            catch
            {
                return -1;
            }
            dtNow = DateTime.Now;

            // TimeSpan.Days truncates toward zero. At noon on day D+20 this gives 9 days 12 hours,
            // returned as 9. Half a day past the limit gives 0, and -1 only appears after a full
            // day.
            TimeSpan ts = dt - dtNow;

            return ts.Days;
        }

        #endregion

        #region キーの種類別

        /// <summary>
        /// 正常なキー判定リストをセットする
        /// </summary>
        protected virtual void SetValidateKeys()
        {
            // Apps other than Editor and Viewer match no case, so both tables stay null.
            switch (nsApp)
            {
                case NextScreenApp.Editor:
                    this.SetAuthorKeys();
                    break;
                case NextScreenApp.Viewer:
                    this.SetViewerKeys();
                    break;
            }
        }

        /// <summary>
        /// 正常なキー判定リストをセットする(Author)
        /// </summary>
        private void SetAuthorKeys()
        {
            // トライアルライセンス
            this.trialKeys = new Dictionary<string, NextScreenDefine.Grades>();
            // The two Editor trial keys map to different grades, so the key entered decides the
            // trial grade.
            this.trialKeys["NSETR-37U7F-37U7F-37U7F-37U7F"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSETR-47U7F-47U7F-47U7F-47U7F"] = NextScreenDefine.Grades.MultiChannel;

            // 製品ライセンス
            AuthorKeys.GetKeys(out this.validKeys);
        }

        /// <summary>
        /// 正常なキー判定リストをセットする(Viewer)
        /// </summary>
        private void SetViewerKeys()
        {
            // トライアルライセンス
            this.trialKeys = new Dictionary<string, NextScreenDefine.Grades>();
            // Every Viewer trial key maps to Standard.
            this.trialKeys["NSVTR-39U40-39U40-39U40-39U40"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U41-39U41-39U41-39U41"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U42-39U42-39U42-39U42"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U43-39U43-39U43-39U43"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U44-39U44-39U44-39U44"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U45-39U45-39U45-39U45"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U46-39U46-39U46-39U46"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U47-39U47-39U47-39U47"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U48-39U48-39U48-39U48"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U49-39U49-39U49-39U49"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U4A-39U4A-39U4A-39U4A"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U4B-39U4B-39U4B-39U4B"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U4C-39U4C-39U4C-39U4C"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U4D-39U4D-39U4D-39U4D"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U4E-39U4E-39U4E-39U4E"] = NextScreenDefine.Grades.Standard;
            this.trialKeys["NSVTR-39U4F-39U4F-39U4F-39U4F"] = NextScreenDefine.Grades.Standard;

            // 製品ライセンス
            ViewerKeys.GetKeys(out this.validKeys);

        }

        #endregion

        #region Static関数

        /// <summary>
        /// マスクキー取得
        /// </summary>
        /// <param name="keyString">キー</param>
        /// <returns>マスクしたキー</returns>
        public static string GetMaskKey(string keyString)
        {
            string output = string.Empty;

            // Null or empty input gives an empty string, not null.
            if (string.IsNullOrEmpty(keyString))
            {
                return output;
            }

            string[] keys = keyString.Split(new char[] { '-' });
            // Input with fewer than five dash-separated groups gives an empty string.
            if (keys.Length < 5)
            {
                return output;
            }

            // Keeps the first and fifth groups and hides the middle three, e.g.
            // ABCDE-FGHIJ-KLMNO-PQRST-UVWXY becomes ABCDE-*****-*****-*****-UVWXY; any groups
            // after the fifth are dropped.
            output = string.Format("{0}-*****-*****-*****-{1}", keys[0], keys[4]);

            return output;
        }

        #endregion

        #region ライセンスキー判定・管理関連メソッド

        /// <summary>
        /// キーのチェック
        /// </summary>
        /// <param name="keyString">キー</param>
        /// <param name="isUpdate">ライセンス保存するか</param>
        /// <returns>認証</returns>
        public bool CheckKey(string keyString, bool isUpdate)
        {
            errorMessage = string.Empty;

            bool ret = false;
            // The trial table is checked first. With isUpdate true, trial and key are stored here
            // before the date check, so an expired trial key leaves Trial true while this method
            // returns false.
            if (this.AuthTrialKey(keyString, isUpdate))
            {
                // 試用版の確認
                string checkDate = this.ReadFromRegistry();
                // With no stored start date the key is accepted; this method does not write the
                // date itself.
                if (string.IsNullOrEmpty(checkDate))
                {
                    ret = true;
                }
                else
                {
                    ret = this.IsValidTerm(checkDate);
                }
                if (!ret)
                {
                    errorMessage = "このライセンスキーは有効期限切れです。";
                }
            }
            else
            {
                // 製品版の確認
                ret = this.AuthKey(keyString, false, isUpdate);
                if (!ret)
                {
                    errorMessage = "このライセンスキーは正しくありません。";
                }
            }
            return ret;
        }

        /// <summary>
        /// 追加ライセンスキーのチェック
        /// </summary>
        /// <param name="keyString">キー</param>
        /// <param name="app">追加キーのアプリケーション</param>
        /// <param name="isAdd">ライセンス追加するか</param>
        /// <returns>認証</returns>
        public bool CheckAddKey(string keyString, NextScreenApp app, bool isAdd)
        {
            errorMessage = string.Empty;

            // 登録キークラスの取得
            if (this.exKey == null ||
                this.exKey.nsApp != app)
            {
                this.exKey = new LicenseKey(app);
            }

            // 認証
            bool ret = false;
            // Trial keys of the other app count as additional keys only while this instance holds
            // a trial. That check also stores trial and key on exKey.
            if (this.Trial)
            {
                ret = this.exKey.AuthTrialKey(keyString);
            }
            // A product key is checked without storing or pruning; the short-circuit skips it once
            // the trial check has passed.
            ret = ret || this.exKey.AuthKey(keyString, false, false);
            if (!ret)
            {
                errorMessage = "このライセンスキーは正しくありません。";
                return false;
            }

            // 重複した追加ライセンスチェック
            foreach (string k in this.keys)
            {
                if (k == keyString)
                {
                    // 重複していた時
                    errorMessage = "このライセンスキーは登録済です。";
                    return false;
                }
            }

            // 追加
            if (isAdd)
            {
                this.keys.Add(keyString);
            }

            // キーのインデックスを設定
            this.SetKeyGroupIndex();

            return true;
        }

        /// <summary>
        /// 追加キー削除
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool RemoveAddedKey(int index)
        {
            // 範囲外
            if (index < 0)
            {
                // index counts additional keys only: index i removes keys[i + 1]. With the main
                // key plus three additional keys, indexes 0 to 2 are valid and 3 fails the next
                // check.
                return false;
            }

            // 追加キーがなかったら終了する
            if (this.keys.Count < 2)
            {
                return false;
            }

            if (index > this.keys.Count - 2)
            {
                return false;
            }

            // 要素IDに変換
            // index == 0 のときの 主ライセンス＋無印Exライセンスは削除不可
            int literalIndex = index + 1;

            try
            {
                this.keys.RemoveAt(literalIndex);
            }
            catch
            {
                return false;
            }

            // キーのインデックスを設定
            this.SetKeyGroupIndex();

            return true;
        }

        /// <summary>
        /// 登録されている主ライセンスキーを削除
        /// </summary>
        public void RemoveMainKey()
        {
            // 登録されている可能性のある試用版キーの削除
            foreach (string k in this.trialKeys.Keys)
            {
                this.keys.Remove(k);
            }

            // 登録されている可能性のある製品版キーの削除
            foreach (string k in this.validKeys.Keys)
            {
                this.keys.Remove(k);
            }
        }

        #endregion
    }
}
