/*
 * Edits a telop text file named by fileName, relative to the data folder from AppConfig. Load
 * reads the file as UTF-8 if it exists. OK writes the text back as UTF-8 and selects the file in
 * the owner's library tree. Every close clears the owner's edPlainTextFlag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// テキスト形式（.txt）のテロップを編集して保存する画面です。
	/// fileName はデータフォルダからの相対パスで、Owner は NsAuthor でなければなりません。
	/// </summary>
	public class EditPlainText : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel_Header;
		private System.Windows.Forms.Label label_Header;
		private System.Windows.Forms.TextBox textBox_Text;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;

		/// <summary>
		/// 編集するテロップファイル（データフォルダからの相対パス）
		/// </summary>
		public string fileName;

		public EditPlainText()
		{
			InitializeComponent();
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.panel_Header = new System.Windows.Forms.Panel();
			this.label_Header = new System.Windows.Forms.Label();
			this.textBox_Text = new System.Windows.Forms.TextBox();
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
			this.panel_Header.Size = new System.Drawing.Size(480, 24);
			this.panel_Header.TabIndex = 3;
			// 
			// label_Header
			// 
			this.label_Header.Location = new System.Drawing.Point(8, 8);
			this.label_Header.Name = "label_Header";
			this.label_Header.Size = new System.Drawing.Size(400, 16);
			this.label_Header.TabIndex = 0;
			this.label_Header.Text = "テロップに表示する文字を入力してください。";
			// 
			// textBox_Text
			// 
			this.textBox_Text.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_Text.Location = new System.Drawing.Point(8, 32);
			this.textBox_Text.Multiline = true;
			this.textBox_Text.Name = "textBox_Text";
			this.textBox_Text.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox_Text.Size = new System.Drawing.Size(464, 176);
			this.textBox_Text.TabIndex = 0;
			// 
			// button_OK
			// 
			this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_OK.Location = new System.Drawing.Point(316, 216);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 1;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_Cancel.Location = new System.Drawing.Point(397, 216);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 2;
			this.button_Cancel.Text = "キャンセル";
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// EditPlainText
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(480, 247);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.textBox_Text);
			this.Controls.Add(this.panel_Header);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.Name = "EditPlainText";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "テロップの編集";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EditPlainText_Closing);
			this.Load += new System.EventHandler(this.EditPlainText_Load);
			this.panel_Header.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// テロップファイルのフルパス
		/// </summary>
		private string FullPath
		{
			// Read on every access, so load and save each use the data folder configured at that
			// moment.
			get
			{
				AppConfig appConfig = new AppConfig();
				appConfig.GetConfig();
				return appConfig.dataDir + "\\" + fileName;
			}
		}

		private void EditPlainText_Load(object sender, System.EventArgs e)
		{
			this.Text = "テロップの編集 - " + fileName;
			// 新規のときはファイルがまだないので空のまま
			string path = FullPath;
			if(File.Exists(path))
			{
				this.textBox_Text.Text = File.ReadAllText(path, Encoding.UTF8);
			}
			// Places the caret after the last character instead of selecting the loaded text.
			this.textBox_Text.Select(this.textBox_Text.TextLength, 0);
		}

		private void button_OK_Click(object sender, System.EventArgs e)
		{
			try
			{
				File.WriteAllText(FullPath, this.textBox_Text.Text, Encoding.UTF8);
			}
			catch(Exception ex)
			{
				// On a failed write the editor stays open, so the typed text is not lost.
				MessageBox.Show(this, "保存できませんでした。\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// 保存したファイルをライブラリに表示する
			LibraryWindow library = ((NsAuthor)this.Owner).lwh;
			if(library != null)
			{
				library.SelectTreeNodeAtPath(fileName);
			}
			this.Close();
		}

		private void button_Cancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void EditPlainText_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			((NsAuthor)this.Owner).edPlainTextFlag = false;
		}
	}
}
