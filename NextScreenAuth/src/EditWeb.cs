using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// Webコンテンツ（.html）のURLを編集して保存する画面です。
	/// Webコンテンツは、URLを表示する iframe をひとつ持つ html ファイルです。
	/// fileName はデータフォルダからの相対パスで、Owner は NsAuthor でなければなりません。
	/// </summary>
	public class EditWeb : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel_Header;
		private System.Windows.Forms.Label label_Header;
		private System.Windows.Forms.Label label_URL;
		private System.Windows.Forms.TextBox textBox_URL;
		private System.Windows.Forms.Button button_Preview;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;

		/// <summary>
		/// 編集するWebコンテンツのファイル（データフォルダからの相対パス）
		/// </summary>
		public string fileName;

		public EditWeb()
		{
			InitializeComponent();
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.panel_Header = new System.Windows.Forms.Panel();
			this.label_Header = new System.Windows.Forms.Label();
			this.label_URL = new System.Windows.Forms.Label();
			this.textBox_URL = new System.Windows.Forms.TextBox();
			this.button_Preview = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.panel_Header.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Header
			// 
			this.panel_Header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel_Header.BackColor = System.Drawing.Color.White;
			this.panel_Header.Controls.Add(this.label_Header);
			this.panel_Header.Location = new System.Drawing.Point(0, 0);
			this.panel_Header.Name = "panel_Header";
			this.panel_Header.Size = new System.Drawing.Size(408, 24);
			this.panel_Header.TabIndex = 5;
			// 
			// label_Header
			// 
			this.label_Header.Location = new System.Drawing.Point(8, 8);
			this.label_Header.Name = "label_Header";
			this.label_Header.Size = new System.Drawing.Size(392, 16);
			this.label_Header.TabIndex = 0;
			this.label_Header.Text = "表示するWebページのURLを入力してください。";
			// 
			// label_URL
			// 
			this.label_URL.Location = new System.Drawing.Point(8, 36);
			this.label_URL.Name = "label_URL";
			this.label_URL.Size = new System.Drawing.Size(32, 16);
			this.label_URL.TabIndex = 6;
			this.label_URL.Text = "URL";
			// 
			// textBox_URL
			// 
			this.textBox_URL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_URL.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.textBox_URL.Location = new System.Drawing.Point(40, 32);
			this.textBox_URL.Name = "textBox_URL";
			this.textBox_URL.Size = new System.Drawing.Size(360, 19);
			this.textBox_URL.TabIndex = 0;
			// 
			// button_Preview
			// 
			this.button_Preview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Preview.Location = new System.Drawing.Point(304, 58);
			this.button_Preview.Name = "button_Preview";
			this.button_Preview.Size = new System.Drawing.Size(96, 23);
			this.button_Preview.TabIndex = 1;
			this.button_Preview.Text = "プレビュー....";
			this.button_Preview.Click += new System.EventHandler(this.button_Preview_Click);
			// 
			// button_OK
			// 
			this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_OK.Location = new System.Drawing.Point(244, 96);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 2;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_Cancel.Location = new System.Drawing.Point(325, 96);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 3;
			this.button_Cancel.Text = "キャンセル";
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// EditWeb
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(408, 127);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Preview);
			this.Controls.Add(this.textBox_URL);
			this.Controls.Add(this.label_URL);
			this.Controls.Add(this.panel_Header);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditWeb";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Webの編集";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EditWeb_Closing);
			this.Load += new System.EventHandler(this.EditWeb_Load);
			this.panel_Header.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Webコンテンツのフルパス
		/// </summary>
		private string FullPath
		{
			get
			{
				AppConfig appConfig = new AppConfig();
				appConfig.GetConfig();
				// The data folder is re-read on each access and joined with a backslash.
				return appConfig.dataDir + "\\" + fileName;
			}
		}

		private void EditWeb_Load(object sender, System.EventArgs e)
		{
			// 新規のときはファイルがまだない
			string path = FullPath;
			if(File.Exists(path))
			{
				// The URL is read from the iframe's src, which only works because CreateHtml
				// writes src first.
				this.textBox_URL.Text = Utilities.GetUriFromInnerFrame(path);
			}
			else
			{
				this.textBox_URL.Text = "http://";
			}
		}

		/// <summary>
		/// URLを iframe に入れた html を作ります。iframe の src は最初の属性でなければならず
		/// （Utilities.GetUriFromInnerFrame）、マーカーのコメントと height="100%" は
		/// WebTransition が置き換えます。
		/// </summary>
		private static string CreateHtml(string url)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<html>\r\n<head>\r\n");
			sb.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\">\r\n");
			sb.Append("<!--  web transition area -->\r\n");
			sb.Append("</head>\r\n");
			sb.Append("<body style=\"margin:0;overflow:hidden\">\r\n");
			// Double quotes become %22 so they cannot end the src attribute early; a"b is written
			// as a%22b. Other characters are written unchanged.
			sb.Append("<iframe src=\"" + url.Replace("\"", "%22") + "\" width=\"100%\" height=\"100%\" frameborder=\"0\" scrolling=\"no\"></iframe>\r\n");
			sb.Append("</body>\r\n</html>\r\n");
			return sb.ToString();
		}

		private void button_OK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The whole file is replaced with a fresh page, encoded as UTF-8 to match the meta
				// charset.
				File.WriteAllText(FullPath, CreateHtml(this.textBox_URL.Text.Trim()), Encoding.UTF8);
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "保存できませんでした。\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// 保存したファイルをライブラリに表示する
			LibraryWindow library = ((NsAuthor)this.Owner).lwh;
			// When lwh is null, selection is skipped and the form still closes.
			if(library != null)
			{
				// The library is addressed by the path relative to the data folder, not by
				// FullPath.
				library.SelectTreeNodeAtPath(fileName);
			}
			this.Close();
		}

		private void button_Preview_Click(object sender, System.EventArgs e)
		{
			string url = this.textBox_URL.Text.Trim();
			NsAuthor owner = (NsAuthor)this.Owner;
			// With the new multi-screen setting, the trimmed URL goes to the media player and
			// WebPreview is not used.
			if(owner.Config.BasicSpec.UseNewMultiScreen)
			{
				owner.LaunchFdMediaPlayer(owner.CreateWebTemporaryUrlFile(url), NsAuthor.FdMediaPlayerModes.Web, this);
				return;
			}
			try
			{
				WebPreview wp = new WebPreview(url, new Size(640, 480), Point.Empty);
				wp.ShowDialog(this);
			}
			catch
			{
				MessageBox.Show("Internet Explorerの起動に失敗しました。\n\n適切にインストールされているか確認してください。",
					"ブラウザーの起動失敗",
					MessageBoxButtons.OK,
					MessageBoxIcon.Hand);
			}
		}

		private void button_Cancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Runs for every way the form closes, so the owner's flag is always cleared.
		/// </summary>
		private void EditWeb_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			((NsAuthor)this.Owner).edwebFlag = false;
		}
	}
}
