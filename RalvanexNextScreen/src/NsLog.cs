/*
 * Appends timestamped, typed lines to one log file and rotates the file once per calendar day.
 * Before each line, Write checks whether the daily step has run today. If not, MoveLogFile renames
 * the current file to the _000 copy, shifts older numbered copies up by one, deletes copies beyond
 * logTerm and starts an empty file. DeleteOldLog instead trims lines older than logTerm days
 * inside the current file and also counts as the daily step. Write and DeleteOldLog share one
 * lock, and MoveLogFile takes no lock of its own.
 */
using System;
using System.IO;
using System.Text;

namespace Ralvanex.NextScreen
{
    /// <summary>
    /// Nextscreenログクラス
    /// </summary>
    public class NsLog
    {
        #region 定数

        /// <summary>
        /// 標準のログファイル名
        /// </summary>
        public const string DefaultLogFileName = "NextScreenLog.txt";

        #endregion

        #region 変数・列挙体宣言

        private string logFile = "";            //ログファイル名
        private string errorMessage = "";       //エラーメッセージ

        /// <summary>
        /// ログの種類
        /// </summary>
        public enum Types
        {
            /// <summary>
            /// エラー
            /// </summary>
            Error,
            /// <summary>
            /// 情報
            /// </summary>
            Information,
            /// <summary>
            /// 注意
            /// </summary>
            Notice,
            /// <summary>
            /// 警告
            /// </summary>
            Warring,
            /// <summary>
            /// イベント
            /// </summary>
            Event,
            /// <summary>
            /// 通常
            /// </summary>
            Normal,
            /// <summary>
            /// 警報
            /// </summary>
            Alert
        }

        #endregion

        #region readonly変数

        /// <summary>
        /// ログファイルのファイル名①
        /// </summary>
        public string LogFile
        {
            get { return this.logFile; }
        }

        /// <summary>
        /// 処理エラー内容
        /// </summary>
        public string ErrorMessage
        {
            get { return this.errorMessage; }
        }

        /// <summary>
        /// ログファイル永続数③
        /// </summary>
        public int LogTerm
        {
            get { return this.logTerm; }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ①
        /// ログファイルのファイル名、ログファイル永続数を、引数で受け取る
        /// </summary>
        /// <param name="logFile">ログファイルのファイル名</param>
        /// <param name="logTerm">ログファイル永続数</param>
        public NsLog(string logFile, int logTerm)
        {
            // 存在しないフォルダの確認
            string logdir = Path.GetDirectoryName(logFile);
            // フォルダのチェック（ファイル名だけのときは作業フォルダに置く）
            if (logdir != "" && !Directory.Exists(logdir))
            {
                // A file sitting at the folder path is deleted so the folder can be created in its
                // place.
                if (File.Exists(logdir))
                {
                    File.Delete(logdir);
                }
                Directory.CreateDirectory(logdir);
            }

            // ログファイル存在チェック
            if (!File.Exists(logFile))
            {
                // The stream from File.Create is closed at once so the file is not held open.
                File.Create(logFile).Close();
            }

            this.logFile = logFile;
            this.logTerm = logTerm;

            // 動作初期化は最終更新時間より古く
            this.lastDailyProcDateTime = new DateTime(1970, 1, 1, 0, 0, 0);
        }

        #endregion

        #region メソッド

        /// <summary>
        /// ログを残す
        /// </summary>
        /// <param name="type">Nextscreenログの種類</param>
        /// <param name="message">ログファイルに残すメッセージ</param>
        public void Write(NsLog.Types type, string message)
        {
            // Any failure, including one during rotation, is swallowed, so Write never throws to
            // its caller.
            try
            {
                // 多重防止
                lock (this.lockObject)
                {
                    // 日時変更処理
                    if (!this.IsDoneDailyProc())
                    {
                        MoveLogFile();
                    }

                    // ファイル書き込み
                    DateTime dt = DateTime.Now;
                    // The "u" format gives yyyy-MM-dd HH:mm:ssZ from local time without converting
                    // it; dropping the trailing Z leaves the date as the first space-separated
                    // token, which DeleteOldLog parses.
                    string dtStr = dt.ToString("u");
                    string logMessage = string.Format("{0} {1}: {2}", 
                                                        dtStr.Substring(0, (dtStr.Length - 1)), 
                                                        GetStringFromTypes(type),
                                                        message);

                    //ファイル保存
                    StreamWriter sw = null;
                    try
                    {
                        //ファイル追加
                        sw = new StreamWriter(this.logFile, true, Encoding.UTF8);
                        sw.WriteLine(logMessage);
                        sw.Flush();
                    }
                    catch (Exception e)
                    {
                        // Failures while appending are kept only in errorMessage.
                        this.errorMessage = e.Message;
                    }
                    finally
                    {
                        if (sw != null)
                            sw.Close();
                    }
                }

            }
            catch
            {
                // 何もしない
            }
        }

        /// <summary>
        /// Compares calendar days only, so any earlier run on the same day counts as done.
        /// </summary>
        private bool IsDoneDailyProc()
        {
            DateTime dtNow = DateTime.Now;
            DateTime dtTodayStart = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0);
            DateTime dtDailyProc = new DateTime(
                this.lastDailyProcDateTime.Year, this.lastDailyProcDateTime.Month, this.lastDailyProcDateTime.Day, 0, 0, 0);
            if (dtTodayStart.CompareTo(dtDailyProc) == 0)
            {
                return true;
            }
            return false;
        }

        public void MoveLogFile()
        {
            FileInfo fi = new FileInfo(this.logFile);

            // 前回ログの書き込み日時
            DateTime dtLastWrite = fi.LastWriteTime;

            // 今回処理日時
            DateTime dtNow = DateTime.Now;

            // A file last written today is left in place. Only the run day is recorded, so a file
            // first written today is not rotated until tomorrow.
            if ((new DateTime(
                dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0)).CompareTo(
                        new DateTime(
                            dtLastWrite.Year, dtLastWrite.Month, dtLastWrite.Day, 0, 0, 0)) == 0)
            {
                // 前回ログの書き込み日時が今日のときは処理しない
                this.lastDailyProcDateTime = dtNow;

                return;
            }

            // ログファイルを番号付きファイルに退避する
            DirectoryInfo di = fi.Directory;
            string nameNoExt = Path.GetFileNameWithoutExtension(fi.FullName);
            string extension = fi.Extension;

            // Matches numbered copies such as NextScreenLog_001.txt next to the log.
            FileInfo[] fis = di.GetFiles(nameNoExt + "_*" + extension);

            // 番号順に揃えるソート
            for (int i = 0; i < fis.Length - 1; i++)
            {
                for (int j = 0; j < fis.Length - 1 - i; j++)
                {
                    if (fis[j].Name.CompareTo(fis[j + 1].Name) > 0)
                    {
                        FileInfo temp = fis[j];
                        fis[j] = fis[j + 1];
                        fis[j + 1] = temp;
                    }
                }
            }

            // Walks from the highest position down so each rename goes to a slot already emptied.
            // With logTerm 3, positions 3 and above are deleted and positions 0 to 2 become _001
            // to _003. After the current file becomes _000, logTerm + 1 copies remain. Gaps in the
            // numbering close up, because positions come from sort order.
            for (int j = fis.Length - 1; j >= 0; j--)
            {
                // 退避ファイルをログ数を超えて保存しない
                if (j >= this.logTerm)
                {
                    try
                    {
                        fis[j].Delete();
                    }
                    catch
                    {
                        //何もしない。
                    }
                    continue;
                }

                // 退避ファイルの名称を1つ後にする
                string movePath = nameNoExt + "_" + string.Format("{0:000}", j + 1) + extension;
                try
                {
                    string moveFullPath = di.FullName + @"\" + movePath;
                    // 移動先のファイルが存在する場合は、上書きできないため、先に削除する。
                    if (File.Exists(moveFullPath))
                    {
                        // FileInfo.MoveTo does not overwrite, so any file already at the target is
                        // removed first.
                        File.Delete(moveFullPath);
                    }
                    fis[j].MoveTo(moveFullPath);
                }
                catch
                {
                    //何もしない。
                }
            }

            // 1番に今回ログ処理する
            string moveLastPath = di.FullName + @"\" + nameNoExt + "_" + "000" + extension;
            try
            {
                // 移動先のファイルが存在する場合は、上書きできないため、先に削除する。
                if (File.Exists(moveLastPath))
                {
                    File.Delete(moveLastPath);
                }
                // After MoveTo, fi refers to the _000 copy, not the log path.
                fi.MoveTo(moveLastPath);
                fi.Refresh();

                // ログファイルを作成
                StreamWriter logsw = new StreamWriter(this.logFile);
                logsw.Write("");
                logsw.Flush();
                logsw.Close();
            }
            catch
            {
                // 何もしない
            }

            // 日時の保存
            this.lastDailyProcDateTime = dtNow;
        }

        /// <summary>
        /// 古いログを消す
        /// </summary>
        public bool DeleteOldLog()
        {
            this.errorMessage = "";

            // 処理開始時の日時取得
            DateTime dtNow = DateTime.Now;
            // Midnight today, used as the fixed reference for every line.
            DateTime dtToday = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0);

            // 多重防止（Write と同じロックで、読み込みから書き戻しまでの間の追記を失わない）
            lock (this.lockObject)
            {
                // ログファイル読み込み
                StreamReader ssr = null;
                string tempLogMessage = "";
                string strLine = "";
                try
                {
                    ssr = new StreamReader(this.logFile, System.Text.Encoding.UTF8);

                    while ((strLine = ssr.ReadLine()) != null)
                    {

                        string[] parts = strLine.Split(new char[] { ' ' });
                        DateTime dtTemp;
                        // Lines whose first token is not a date are dropped, including extra lines
                        // of a multi-line message.
                        if (DateTime.TryParse(parts[0], out dtTemp))
                        {
                            // Keeps a line while today is no later than its date plus logTerm
                            // days. With logTerm 7, a line from day D survives through day D+7 and
                            // is removed on day D+8.
                            if (dtToday.CompareTo(dtTemp.AddDays(this.logTerm)) <= 0)
                            {
                                tempLogMessage += strLine + "\r\n";
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.errorMessage = ex.Message;
                    // A read failure returns before writing, so the file is left untouched.
                    return false;
                }
                finally
                {
                    if (ssr != null)
                    {
                        ssr.Close();
                    }
                }

                // ログファイル書き込み
                StreamWriter sw = null;
                try
                {
                    // Rewrites the whole file with only the kept lines.
                    sw = new StreamWriter(this.logFile, false, System.Text.Encoding.UTF8);

                    sw.Write(tempLogMessage);
                    sw.Flush();
                }
                catch (Exception e)
                {
                    this.errorMessage = e.Message;
                    return false;
                }
                finally
                {
                    if (sw != null)
                    {
                        sw.Close();
                    }
                }

                // 正常終了時の処理
                this.lastDailyProcDateTime = dtNow;

                return true;
            }
        }

        /// <summary>
        /// Gives the label written into each line; a value outside the enum gives an empty label.
        /// </summary>
        private string GetStringFromTypes(NsLog.Types type)
        {
            string ret = "";
            switch (type)
            {
                case Types.Error: ret = "エラー"; break;
                case Types.Warring: ret = "警告"; break;
                case Types.Information: ret = "情報"; break;
                case Types.Notice: ret = "注意"; break;
                case Types.Event: ret = "イベント"; break;
                case Types.Normal: ret = "通常"; break;
                case Types.Alert: ret = "警報"; break;
            }
            return ret;
        }

        #endregion

        #region メンバー

        /// <summary>
        /// Shared by Write and DeleteOldLog so a trim cannot lose lines appended between its read
        /// and its rewrite.
        /// </summary>
        private object lockObject = new object();

        // Log情報
        private int logTerm;

        // ログ記録最終処理日時
        private DateTime lastDailyProcDateTime;

        #endregion
    }
}
