/*
 * A fixed tool window whose four buttons forward to the owning NsAuthor form to add multimedia,
 * telop or TV screens and to preview the stage. The owner must be set before the form loads, since
 * every handler goes through Owner. A user close only hides the window after saving its position,
 * while other close reasons let it close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// ステージ編集のツールウィンドウです。ボタンから NsAuthor のスクリーン追加とプレビューを呼びます。
	/// </summary>
	public class ToolPalet : System.Windows.Forms.Form
	{
		private System.Drawing.Size defaultSize;
		/// <summary>
		/// InitializeComponent 直後のサイズ
		/// </summary>
		public new System.Drawing.Size DefaultSize
		{
			get { return defaultSize; }
		}

		private System.Windows.Forms.Button button_multi;
		private System.Windows.Forms.Button button_telop;
		private System.Windows.Forms.Button button_tv;
		private System.Windows.Forms.Button button_preview;

		public ToolPalet()
		{
			InitializeComponent();
			// Captured right after InitializeComponent, so DefaultSize reports the designed size,
			// including the tool-window frame.
			this.defaultSize = this.Size;
		}

		#region フォームの部品
		private void InitializeComponent()
		{
			this.button_multi = new System.Windows.Forms.Button();
			this.button_telop = new System.Windows.Forms.Button();
			this.button_tv = new System.Windows.Forms.Button();
			this.button_preview = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.SetButton(this.button_multi, "マルチメディアスクリーン", 4);
			this.button_multi.Click += new System.EventHandler(this.button_multi_Click);
			this.SetButton(this.button_telop, "テロップスクリーン", 32);
			this.button_telop.Click += new System.EventHandler(this.button_telop_Click);
			this.SetButton(this.button_tv, "TVスクリーン", 60);
			this.button_tv.Click += new System.EventHandler(this.button_tv_Click);
			this.SetButton(this.button_preview, "プレビュー", 88);
			this.button_preview.Click += new System.EventHandler(this.button_preview_Click);
			// 
			// ToolPalet
			// 
			this.ClientSize = new System.Drawing.Size(170, 116);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.button_multi, this.button_telop, this.button_tv, this.button_preview });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ToolPalet";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ツール";
			this.Load += new System.EventHandler(this.ToolPalet_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ToolPalet_FormClosing);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Buttons sit at x=4, are 162×24, and the callers place them 28 pixels apart from y=4.
		/// </summary>
		private void SetButton(Button b, string text, int y)
		{
			b.Location = new System.Drawing.Point(4, y);
			b.Size = new System.Drawing.Size(162, 24);
			b.Text = text;
			b.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		}
		#endregion

		private NsAuthor Ns
		{
			// Owner is cast directly, so a missing owner gives null and an owner of another type
			// throws InvalidCastException.
			get { return (NsAuthor)this.Owner; }
		}

		private void ToolPalet_Load(object sender, EventArgs e)
		{
			// TVスクリーンはライセンスとTVプログラムが許すときだけ
			this.button_tv.Enabled = this.Ns.TvScreenEnabled;
		}

		private void button_multi_Click(object sender, EventArgs e)
		{
			this.Ns.AddMultimediaScreen();
		}

		private void button_telop_Click(object sender, EventArgs e)
		{
			this.Ns.AddTelopScreen();
		}

		private void button_tv_Click(object sender, EventArgs e)
		{
			this.Ns.AddTvScreen();
		}

		private void button_preview_Click(object sender, EventArgs e)
		{
			this.Ns.PreviewStage(sender, e);
		}

		//エディタの必要なウインドウなので非表示にする。再度表示するにはウィンドウメニューを使用する
		private void ToolPalet_FormClosing(object sender, FormClosingEventArgs e)
		{
			// 終了（Application.Exit など）のときは止めない
			if (e.CloseReason != CloseReason.UserClosing)
				return;
			// Cancelling keeps the form object alive, and the Window menu check is cleared to
			// match its hidden state.
			this.Ns.SaveCurrentWindowPosAndSizeOnEditStage();
			e.Cancel = true;
			this.Ns.menuItem_ToolWindow.Checked = false;
			this.Visible = false;
		}
	}
}
