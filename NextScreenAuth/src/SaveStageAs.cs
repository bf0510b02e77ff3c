/*
 * Asks for a stage file name, checks its characters and adds an .xml extension. It then passes the
 * name to the owning NsAuthor's SaveStage and closes only if that returns true. The owner must be
 * set before the form loads, because loading fills the box with the owner's currentStageFile and
 * changePosition centres the form on it.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// 「別名で保存」のウィンドウです。Owner は NsAuthor で、名前を確かめてから NsAuthor.SaveStage(名前) を呼びます。
	/// 同名のファイルがあるときの上書き確認は SaveStage が行います。
	/// </summary>
	public class SaveStageAs : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_name;
		private System.Windows.Forms.TextBox textBox_name;
		private System.Windows.Forms.Label label_notice;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_cancel;

		public SaveStageAs()
		{
			InitializeComponent();
		}

		#region フォームの部品
		private void InitializeComponent()
		{
			this.label_name = new System.Windows.Forms.Label();
			this.textBox_name = new System.Windows.Forms.TextBox();
			this.label_notice = new System.Windows.Forms.Label();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_name
			// 
			this.label_name.Location = new System.Drawing.Point(8, 12);
			this.label_name.Name = "label_name";
			this.label_name.Size = new System.Drawing.Size(56, 16);
			this.label_name.Text = "ステージ名";
			// 
			// textBox_name
			// 
			this.textBox_name.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.textBox_name.Location = new System.Drawing.Point(64, 8);
			this.textBox_name.MaxLength = 250;
			this.textBox_name.Name = "textBox_name";
			this.textBox_name.Size = new System.Drawing.Size(288, 19);
			// 
			// label_notice
			// 
			this.label_notice.Location = new System.Drawing.Point(64, 32);
			this.label_notice.Name = "label_notice";
			this.label_notice.Size = new System.Drawing.Size(288, 16);
			this.label_notice.Text = "※英数字と _- のみ使用できます。";
			// 
			// button_OK
			// 
			this.button_OK.Location = new System.Drawing.Point(96, 56);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.Text = "保存";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_cancel
			// 
			this.button_cancel.Location = new System.Drawing.Point(184, 56);
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.Size = new System.Drawing.Size(75, 23);
			this.button_cancel.Text = "キャンセル";
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// SaveStageAs
			// 
			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_cancel;
			this.ClientSize = new System.Drawing.Size(360, 88);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label_name, this.textBox_name, this.label_notice, this.button_OK, this.button_cancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveStageAs";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "別名で保存";
			this.Load += new System.EventHandler(this.SaveStageAs_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private NsAuthor Ns
		{
			get { return (NsAuthor)this.Owner; }
		}

		/// <summary>
		/// メインウィンドウの中央に置きます。
		/// </summary>
		public void changePosition()
		{
			Form owner = this.Owner;
			if (owner == null)
				return;
			// Example: an owner at Left 100 and Width 1000, with this form 376 wide, gives Left
			// 100 + 312 = 412. Integer division drops any half pixel.
			this.Location = new Point(owner.Left + (owner.Width - this.Width) / 2, owner.Top + (owner.Height - this.Height) / 2);
		}

		private void SaveStageAs_Load(object sender, EventArgs e)
		{
			this.textBox_name.Text = this.Ns.currentStageFile;
			this.textBox_name.SelectAll();
		}

		/// <summary>
		/// 入力された名前を新しいステージ名に整えます。使えない名前なら null を返します。
		/// </summary>
		private static string MakeStageName(string name)
		{
			// Letters, digits, dot, underscore and hyphen are accepted. Any other character, or an
			// empty box, gives null.
			if (string.IsNullOrEmpty(name) || Regex.IsMatch(name, "[^a-zA-Z0-9\\._-]"))
				return null;
			// Example: "news" becomes "news.xml", while "News.XML" is returned as typed.
			if (!Regex.IsMatch(name, "\\.xml$", RegexOptions.IgnoreCase))
				name = name + ".xml";
			return name;
		}

		private void button_OK_Click(object sender, EventArgs e)
		{
			string stageName = MakeStageName(this.textBox_name.Text);
			if (stageName == null)
			{
				MessageBox.Show(this, "ステージ名に使用できる文字は英数字と _- のみです。", "入力エラー", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				this.textBox_name.SelectAll();
				return;
			}
			// 上書き確認・空のスクリーンの確認・タイトルの変更は SaveStage が行う
			if (this.Ns.SaveStage(stageName))
			{
				this.Close();
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
