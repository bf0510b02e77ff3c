/*
 * Plain two-button dialog: the first button and Enter return DialogResult.OK, the second button
 * and Escape return Cancel, and the caller acts on the result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// 起動時に、サムネールのないコンテンツがあるときに作成するかを尋ねる。
	/// OK で作成、Cancel で作成せず次回から尋ねない（NsAuthor が設定を保存する）。
	/// </summary>
	public class AskCreateThumbsForm : Form
	{
		private Label label_message;
		private Button button_OK;
		private Button button_cancel;

		public AskCreateThumbsForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label_message = new Label();
			this.button_OK = new Button();
			this.button_cancel = new Button();
			this.SuspendLayout();
			//
			// label_message
			//
			this.label_message.Location = new Point(16, 16);
			this.label_message.Size = new Size(368, 72);
			this.label_message.Name = "label_message";
			this.label_message.Text = "サムネールが作成されていないコンテンツがあります。\nサムネールを作成しますか？\n\n「作成しない」を選ぶと、次回からこの確認は表示されません。";
			//
			// button_OK
			//
			this.button_OK.DialogResult = DialogResult.OK;
			this.button_OK.Location = new Point(184, 100);
			this.button_OK.Size = new Size(96, 24);
			this.button_OK.Name = "button_OK";
			this.button_OK.Text = "作成する";
			//
			// button_cancel
			//
			this.button_cancel.DialogResult = DialogResult.Cancel;
			this.button_cancel.Location = new Point(288, 100);
			this.button_cancel.Size = new Size(96, 24);
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.Text = "作成しない";
			//
			// AskCreateThumbsForm
			//
			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_cancel;
			this.ClientSize = new Size(400, 138);
			this.Controls.Add(this.label_message);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_cancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AskCreateThumbsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "サムネールの作成";
			this.ResumeLayout(false);
		}
	}
}
