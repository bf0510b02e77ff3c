/*
 * Previews a web page clipped to a screen's size, with the browser shifted by an offset inside a
 * panel of the same size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// Webコンテンツのページを、スクリーンの大きさで表示するプレビュー画面です。
	/// offset は表示位置のオフセット（負の値でページを左・上へずらす）です。
	/// </summary>
	public class WebPreview : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel_Screen;
		private System.Windows.Forms.WebBrowser webBrowser1;

		public WebPreview(string uri, Size size, Point offset)
		{
			InitializeComponent();
			this.Text = "Webのプレビュー - " + uri;
			this.panel_Screen.Size = size;
			this.ClientSize = size;
			// ブラウザをオフセットの分だけずらし、スクリーンの枠で切り取る
			this.webBrowser1.Location = offset;
			// The size grows by a negative offset, so the browser still reaches the panel's far
			// edges. For example, 640×480 with offset (−100,−50) gives a 740×530 browser at
			// (−100,−50).
			this.webBrowser1.Size = new Size(size.Width - offset.X, size.Height - offset.Y);
			this.webBrowser1.Navigate(uri);
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.panel_Screen = new System.Windows.Forms.Panel();
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.panel_Screen.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Screen
			// 
			this.panel_Screen.BackColor = System.Drawing.Color.White;
			this.panel_Screen.Controls.Add(this.webBrowser1);
			this.panel_Screen.Location = new System.Drawing.Point(0, 0);
			this.panel_Screen.Name = "panel_Screen";
			this.panel_Screen.TabIndex = 0;
			// 
			// webBrowser1
			// 
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.ScrollBarsEnabled = false;
			this.webBrowser1.ScriptErrorsSuppressed = true;
			this.webBrowser1.TabIndex = 0;
			// 
			// WebPreview
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.Controls.Add(this.panel_Screen);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WebPreview";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.panel_Screen.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
