/*
 * Shows a preview of a media URI when the form loads. With the external-player flag off, the
 * embedded Windows Media Player control plays the URI stretched to fit, and the window title gets
 * the file name. With the flag on, a command line is built from the form's bounds and the
 * web-offset settings, the player executable next to the application is started, and the form
 * closes itself. An empty URI or any exception during loading closes the form, and an exception
 * first shows an error box. timer_Tick and FdPlayer_Exited share _playerHandle and _timer to keep
 * the player window in front and to close the form when the player exits.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ralvanex.Utilites;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    public class MoviePreview : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Docked to fill the client area; Load uses it only when _melnotixPlayer is false.
        /// </summary>
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Restores the player control's state from the form's resources and wires Load to
        /// MoviePreview_Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoviePreview));
            this.axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).BeginInit();
            this.SuspendLayout();
            // 
            // axWindowsMediaPlayer1
            // 
            this.axWindowsMediaPlayer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWindowsMediaPlayer1.Enabled = true;
            this.axWindowsMediaPlayer1.Location = new System.Drawing.Point(0, 0);
            this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
            this.axWindowsMediaPlayer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWindowsMediaPlayer1.OcxState")));
            this.axWindowsMediaPlayer1.Size = new System.Drawing.Size(624, 443);
            this.axWindowsMediaPlayer1.TabIndex = 0;
            // 
            // MoviePreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 443);
            this.Controls.Add(this.axWindowsMediaPlayer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "MoviePreview";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "動画のプレビュー";
            this.Load += new System.EventHandler(this.MoviePreview_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).EndInit();
            this.ResumeLayout(false);
        }

        //-----------------------------------------------------
        // フォーカス制御のためにプロセス起動を使用する。
        // 起動に使用するファイル・プロセス・引数を保持する
        //-----------------------------------------------------
        private string _defaultWindowTitle = string.Empty;
        /// <summary>
        /// MoviePreview_Load closes the form at once when this is null or empty.
        /// </summary>
        private string _uri = string.Empty;
        private bool _melnotixPlayer = false;
        /// <summary>
        /// Zero makes timer_Tick skip refocusing; FdPlayer_Exited resets it to zero.
        /// </summary>
        private IntPtr _playerHandle = IntPtr.Zero;
        private Process _playerProcess = null;
        private Timer _timer  = null;
        /// <summary>
        /// Passed unchanged to the player as -offsetX and -offsetY.
        /// </summary>
        private int _offsetX = 0;
        private int _offsetY = 0;
        /// <summary>
        /// When true, _womX, _womY, _womW and _womH replace the form's bounds on the command line.
        /// </summary>
        private bool _webOffsetMode = false;
        private int _womX = 0;
        private int _womY = 0;
        private int _womW = 0;
        private int _womH = 0;
        private bool _usePlatformPlayer = true;
        private double _zoomFactor = 1.0d;

        #region プロパティ定義

        public string Uri
        {
            get { return _uri; }
            // Drives the embedded control even in external-player mode; a null or empty value is
            // only stored.
            set
            {
                _uri = value;
                if (!string.IsNullOrEmpty(_uri))
                {
                    this.axWindowsMediaPlayer1.Ctlcontrols.stop();
                    this.axWindowsMediaPlayer1.URL = _uri;
                    this.axWindowsMediaPlayer1.Ctlcontrols.play();
                }
            }
        }
        #endregion

        /// <summary>
        /// Without a URI the form closes on load unless Uri is set before it is shown.
        /// </summary>
        public MoviePreview()
        {
            InitializeComponent();
            _defaultWindowTitle = this.Text;
        }
        public MoviePreview(bool melnotixPlayer)
        {
            _melnotixPlayer = melnotixPlayer;
            InitializeComponent();
            _defaultWindowTitle = this.Text;
        }
        public MoviePreview(string uri, bool melnotixPlayer, bool usePlatformPlayer)
        {
            _uri = uri;
            _melnotixPlayer = melnotixPlayer;
            InitializeComponent();
            _defaultWindowTitle = this.Text;
            _usePlatformPlayer = usePlatformPlayer;
        }
        /// <summary>
        /// Takes every setting placed on the external player's command line.
        /// </summary>
        public MoviePreview(string uri, bool melnotixPlayer,
                            bool webOffsetMode, int offsetX, int offsetY, int womX, int womY, int womW, int womH,
                            bool usePlatformPlayer, double zoomFactor)
        {
            _uri = uri;
            _melnotixPlayer = melnotixPlayer;
            InitializeComponent();
            _defaultWindowTitle = this.Text;
            _webOffsetMode = webOffsetMode;
            _offsetX = offsetX;
            _offsetY = offsetY;
            _womX = womX;
            _womY = womY;
            _womW = womW;
            _womH = womH;
            _usePlatformPlayer = usePlatformPlayer;
            _zoomFactor = zoomFactor;
        }

        private void MoviePreview_Load(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(_uri))
                {
                    this.Close();
                    return;
                }

                if (!_melnotixPlayer)
                {
                    axWindowsMediaPlayer1.stretchToFit = true;
                    this.axWindowsMediaPlayer1.URL = _uri;
                    this.axWindowsMediaPlayer1.Ctlcontrols.play();

                    // For "C:\clips\a.mp4" the title becomes the default title, " - " and "a.mp4".
                    string fileName = System.IO.Path.GetFileName(_uri);
                    this.Text = string.Format("{0} - {1}", _defaultWindowTitle, fileName);
                }
                else
                {
                    // Resolves to <StartupPath>\Melnotix\x86\FdMediaPlayerStd.exe.
                    string prg = @"FdMediaPlayerStd.exe";
                    prg = System.IO.Path.Combine("x86", prg);
                    prg = System.IO.Path.Combine("Melnotix", prg);
                    prg = System.IO.Path.Combine(Application.StartupPath, prg);

                    // Starts from the form's own screen position and outer size, which
                    // CenterParent has already set.
                    int x = this.Left;
                    int y = this.Top;
                    int w = this.Width;
                    int h = this.Height;

                    bool hideControl = false;
                    bool hideToken = true;
                    bool showBrowser = false;

                    string mt = NsExtension.GetMediaType(_uri);
                    string ext = Path.GetExtension(Uri);

                    // Web content is detected by media type "web" or by a .url or .website
                    // extension in any case; a 640x480 form then asks for 740x580 with controls
                    // hidden and a browser shown.
                    if (mt == "web" || string.Compare(ext, ".url", true) == 0 || string.Compare(ext, ".website", true) == 0)
                    {
                        w += 100;
                        h += 100;
                        hideControl = true;
                        hideToken = false;
                        showBrowser = true;
                    }

                    // Runs after the web check, so its bounds and flags replace the web values
                    // entirely.
                    if (_webOffsetMode)
                    {
                        x = _womX;
                        y = _womY;
                        w = _womW;
                        h = _womH;
                        hideControl = true;
                        hideToken = true;
                        showBrowser = false;
                    }

                    // Booleans are lowercased to "true" or "false", and the URI is quoted so paths
                    // with spaces stay one argument.
                    string args = string.Format("-f \"{0}\" -tm true -x {1} -y {2} -w {3} -h {4} -hc {5} -ha {6} -sb {7} -offsetX {8} -offsetY {9} -pp {10} -zf {11}",
                                                 _uri, x, y, w, h, hideControl.ToString().ToLower(), hideToken.ToString().ToLower(), showBrowser.ToString().ToLower(), 
                                                 _offsetX, _offsetY, _usePlatformPlayer.ToString().ToLower(), _zoomFactor);

                    var psi = new ProcessStartInfo(prg, args);
                    // Disposing the Process object releases only its handle; the player keeps
                    // running after the form closes.
                    using (var p = Process.Start(psi))
                    {
                        // Blocks the UI thread until the player's message loop is idle; a player
                        // without one throws here, and the catch block reports it.
                        p.WaitForInputIdle();
                    }

                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Uses the product name as the caption, then closes so no empty preview window
                // remains.
                MessageBox.Show(this, string.Format("プレビューを表示できませんでした。{0}{1}", Environment.NewLine, ex.Message), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        #region フォーカスイベントハンドラ

        //-----------------------------
        // 表示した他のプロセスのメインハンドラを保有し、
        // 再びフォーカスオブジェクトになった場合は、静止した状態から再生する
        //-----------------------------
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_timer == null) return;

                // The timer is stopped during the check so that a slow focus change cannot overlap
                // the next tick.
                this._timer.Stop();
                if (_playerHandle != IntPtr.Zero)
                {
                    IntPtr foreHandle = WinUser.GetForegroundWindow();
                    if (_playerHandle != foreHandle)
                    {
                        HandleRef href = new HandleRef(this, foreHandle);
                        IntPtr ptr = WinUser.GetWindowLongPtr(href, (int)WinUser.GWL.GWL_HWNDPARENT);
                        // Refocusing is skipped when the foreground window is owned by the player,
                        // so the player's own dialogs keep focus.
                        if (_playerHandle != ptr)
                            WinUser.SetForegroundWindow(_playerHandle);
                    }
                }
                this._timer.Start();
            }
            catch { }
        }
        #endregion

        #region プロセス関係

        private delegate void FdPlayerProcessExitedDelegate(object sender, EventArgs e);

        //-----------------------------
        // プレーヤープロセスが終了したらタイマーを止めて本プロセスを終了する
        //-----------------------------
        private void FdPlayer_Exited(object sender, EventArgs e)
        {
            // Process exit events can arrive on a thread other than the UI thread, so the call is
            // re-run on the form's thread before any control is touched.
            if (this.InvokeRequired)
            {
                this.Invoke(new FdPlayerProcessExitedDelegate(this.FdPlayer_Exited), sender, e);
                return;
            }

            // Clearing the handle stops any later tick from pulling the exited player forward.
            _playerHandle = IntPtr.Zero;

            if (this._timer != null)
            {
                this._timer.Stop();
                this._timer.Enabled = false;
            }

            this.Opacity = 0.1;
            this.Close();
        }
        #endregion

    }
}
