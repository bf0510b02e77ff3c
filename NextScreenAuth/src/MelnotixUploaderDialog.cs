/*
 * Hosts an external FdUploadManager.exe while showing nothing itself: the form is borderless and
 * fully transparent, and it takes its owner's bounds. When shown, it picks upload or assign mode
 * from UploaderType and launches the process with that mode and with its own window handle in hex.
 * The process's Exited event closes the dialog, so the dialog lives exactly as long as the tool.
 * If the executable is missing, an error box appears and the dialog closes at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    public partial class MelnotixUploaderDialog : Form
    {
        /// <summary>
        /// Upload takes the upload branch, and both other members take the assign branch, where
        /// only AssignOlny produces "assignonly". The two aliases share their values, so they
        /// behave exactly like Assign and AssignOlny.
        /// </summary>
        public enum UploaderTypes
        {
            Upload, 
            Assign, 
            AssignOlny,
            // チャネルの設定（-scdmode）：アップロード先の割り当て
            MelnotixUploader = Assign,
            // オールインワン構成（Viewerと同じPC）：割り当てのみ
            MelnotixAllInOneUploader = AssignOlny
        }

        private UploaderTypes _uploaderType = UploaderTypes.Upload;

        public UploaderTypes UploaderType
        {
            get
            {
                return this._uploaderType;
            }
            set
            {
                this._uploaderType = value;
            }
        }

        public MelnotixUploaderDialog()
        {
            InitializeComponent();
            // Set to 0 so the dialog never becomes visible.
            Opacity = 0;
        }

        private void MelnotixUploaderDialog_Shown(object sender, EventArgs e)
        {
            // Owner must be set before showing, or this throws a NullReferenceException.
            Bounds = Owner.Bounds;

            if (_uploaderType == UploaderTypes.Upload)
                ShowUploader();
            else
                ShowAssgin();
        }

        private void ShowAssgin()
        {
            string path = GetFdUploadManagerPath();

            if (string.IsNullOrEmpty(path))
            {
                // 見えないダイアログが残らないよう閉じる
                Close();
                return;
            }

            string hexHandle = GetWindowHandleHexString(Handle);

            string asgSub = _uploaderType == UploaderTypes.AssignOlny ? "assignonly" : "assign";
            string args = string.Format("-im {0} -wh {1}", asgSub, hexHandle);
            ProcessStartInfo info = new ProcessStartInfo(path, args);
            Process proc = new Process();
            proc.StartInfo = info;
            // Exited is raised on this form's UI thread, so proc_Exited can call Close directly.
            proc.SynchronizingObject = this;
            proc.EnableRaisingEvents = true;
            proc.Exited += proc_Exited;

            if (!proc.Start())
            {
                MessageBox.Show(this, "不明なエラーが発生したため、アップロード機能を利用することができません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        internal string GetFdUploadManagerPath()
        {
            string path = Application.StartupPath;
            // Resolved relative to the directory of the running executable, not the current
            // directory.
            path = Path.Combine(path, @"Melnotix\x86\FdUploadManager.exe");

            if (File.Exists(path))
                return path;

            MessageBox.Show(this, "この機能を利用するためのモジュール（プログラム）が見つかりません。\nNextScreenを修復または再インストールする必要があります。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // An empty string tells both callers to close the dialog without launching anything.
            return string.Empty;
        }

        private void ShowUploader()
        {
            string path = GetFdUploadManagerPath();

            if (string.IsNullOrEmpty(path))
            {
                // 見えないダイアログが残らないよう閉じる
                Close();
                return;
            }

            string hexHandle = GetWindowHandleHexString(Handle);

            string args = string.Format("-im upload -wh {0}", hexHandle);
            ProcessStartInfo info = new ProcessStartInfo(path, args);
            Process proc = new Process();
            proc.StartInfo = info;
            proc.SynchronizingObject = this;
            proc.EnableRaisingEvents = true;
            proc.Exited += proc_Exited;

            if (!proc.Start())
            {
                MessageBox.Show(this, "不明なエラーが発生したため、アップロード機能を利用することができません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        void proc_Exited(object sender, EventArgs e)
        {
            Close();
        }

        private string GetWindowHandleHexString(IntPtr hwnd)
        {
            // Uppercase hex with a 0x prefix, e.g. a handle of 6699 gives "0x1A2B".
            return string.Format("0x{0}", hwnd.ToString("X"));
        }
    }
}
