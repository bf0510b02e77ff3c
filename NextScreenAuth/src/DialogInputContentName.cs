/*
 * Base dialog for naming a new library file. A subclass supplies the kind label, data subfolder,
 * extension and default name, and implements OpenEditor. OK validates the name, adds the extension
 * and rejects a name already present in the configured data folder. It then hides itself, calls
 * OpenEditor with the path relative to the data folder, and closes.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// ライブラリに新しいコンテンツ（テロップ、Web）の名前を入力させるダイアログの共通部分です。
	/// 名前を確かめたあと、派生クラスがエディタを開きます。Owner は NsAuthor でなければなりません。
	/// </summary>
	public abstract class DialogInputContentName : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel_explanation;
		private System.Windows.Forms.Label label_explanation;
		private System.Windows.Forms.GroupBox groupBox_line;
		private System.Windows.Forms.Label label_name;
		private System.Windows.Forms.TextBox textBox_name;
		private System.Windows.Forms.Label label_notice;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_cancel;

		/// <summary>
		/// 「テロップ」「Web」など、メッセージに使う種類の名前
		/// </summary>
		private string kind;

		/// <summary>
		/// データフォルダ内のフォルダ名（telop, web）
		/// </summary>
		private string folder;

		/// <summary>
		/// 付加する拡張子（.txt, .html）
		/// </summary>
		private string extension;

		protected DialogInputContentName(string kind, string folder, string extension, string defaultName)
		{
			this.kind = kind;
			this.folder = folder;
			this.extension = extension;
			InitializeComponent();
			// Captions are filled in after InitializeComponent because the controls exist only
			// from then on.
			this.label_explanation.Text = "新しい" + kind + "を作ります。";
			this.label_name.Text = kind + "名";
			this.textBox_name.Text = defaultName;
			this.Text = "新規" + kind;
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.panel_explanation = new System.Windows.Forms.Panel();
			this.label_explanation = new System.Windows.Forms.Label();
			this.groupBox_line = new System.Windows.Forms.GroupBox();
			this.label_name = new System.Windows.Forms.Label();
			this.textBox_name = new System.Windows.Forms.TextBox();
			this.label_notice = new System.Windows.Forms.Label();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_cancel = new System.Windows.Forms.Button();
			this.panel_explanation.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_explanation
			// 
			this.panel_explanation.BackColor = System.Drawing.SystemColors.Window;
			this.panel_explanation.Controls.Add(this.label_explanation);
			this.panel_explanation.Location = new System.Drawing.Point(0, 0);
			this.panel_explanation.Name = "panel_explanation";
			this.panel_explanation.Size = new System.Drawing.Size(362, 26);
			this.panel_explanation.TabIndex = 6;
			// 
			// label_explanation
			// 
			this.label_explanation.Location = new System.Drawing.Point(8, 8);
			this.label_explanation.Name = "label_explanation";
			this.label_explanation.Size = new System.Drawing.Size(264, 16);
			this.label_explanation.TabIndex = 0;
			// 
			// groupBox_line
			// 
			this.groupBox_line.Location = new System.Drawing.Point(-1, 32);
			this.groupBox_line.Name = "groupBox_line";
			this.groupBox_line.Size = new System.Drawing.Size(362, 2);
			this.groupBox_line.TabIndex = 7;
			this.groupBox_line.TabStop = false;
			// 
			// label_name
			// 
			this.label_name.Location = new System.Drawing.Point(8, 44);
			this.label_name.Name = "label_name";
			this.label_name.Size = new System.Drawing.Size(56, 16);
			this.label_name.TabIndex = 12;
			// 
			// textBox_name
			// 
			this.textBox_name.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.textBox_name.Location = new System.Drawing.Point(64, 40);
			this.textBox_name.MaxLength = 250;
			this.textBox_name.Name = "textBox_name";
			this.textBox_name.Size = new System.Drawing.Size(288, 19);
			this.textBox_name.TabIndex = 8;
			this.textBox_name.WordWrap = false;
			// 
			// label_notice
			// 
			this.label_notice.Location = new System.Drawing.Point(64, 64);
			this.label_notice.Name = "label_notice";
			this.label_notice.Size = new System.Drawing.Size(192, 16);
			this.label_notice.TabIndex = 9;
			this.label_notice.Text = "※英数字のみ使用できます。";
			// 
			// button_OK
			// 
			this.button_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_OK.Location = new System.Drawing.Point(96, 96);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 10;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_cancel
			// 
			this.button_cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_cancel.Location = new System.Drawing.Point(184, 96);
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.Size = new System.Drawing.Size(75, 23);
			this.button_cancel.TabIndex = 11;
			this.button_cancel.Text = "キャンセル";
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// DialogInputContentName
			// 
			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_cancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(360, 127);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.label_notice);
			this.Controls.Add(this.textBox_name);
			this.Controls.Add(this.label_name);
			this.Controls.Add(this.groupBox_line);
			this.Controls.Add(this.panel_explanation);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogInputContentName";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.panel_explanation.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// 新しいファイルを開くエディタを表示します。relativePath はデータフォルダからの相対パスです。
		/// </summary>
		protected abstract void OpenEditor(NsAuthor owner, string relativePath);

		/// <summary>
		/// ＯＫボタンのクリック
		/// </summary>
		private void button_OK_Click(object sender, System.EventArgs e)
		{
			string name = textBox_name.Text;
			// 空の名前と無効な文字のチェック
			if(DialogInputStageName.HasInvalidChar(name, kind))
			{
				textBox_name.SelectAll();
				return;
			}
			// 拡張子を付加
			if(!name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
			{
				name = name + extension;
			}

			AppConfig appConfig = new AppConfig();
			appConfig.GetConfig();
			// The data folder is read fresh from AppConfig; on a clash the dialog stays open so
			// another name can be tried.
			if(File.Exists(appConfig.dataDir + "\\" + folder + "\\" + name))
			{
				MessageBox.Show(name + "はすでに存在しています。別の名前を指定してください。");
				return;
			}

			// エディタはこのダイアログを閉じてから使えるよう、隠してから開く
			NsAuthor owner = (NsAuthor)this.Owner;
			this.Hide();
			OpenEditor(owner, folder + "\\" + name);
			this.Close();
		}

		/// <summary>
		/// 「キャンセル」ボタンのクリック
		/// </summary>
		private void button_cancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
