/*
 * Lists the channels numbered from 1, preselects the one being moved and, after the dialog closes
 * with OK, returns the chosen list position through DestinationIndex. The OK button and
 * double-click work only when a row other than the first is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// チャネル（タブ）の移動先を選ぶダイアログ。先頭のチャネルの位置には移動できない。
	/// </summary>
	public class MoveChannelDialog : Form
	{
		private Label label_Message;
		private ListBox listBox_Channels;
		private Button button_OK;
		private Button button_Cancel;

		public MoveChannelDialog(object[] channels, int fromIndex)
		{
			InitializeComponent();
			for(int i = 0; i < channels.Length; i++)
			{
				listBox_Channels.Items.Add(string.Format("{0}. {1}", i + 1, channels[i]));
			}
			// Setting SelectedIndex raises SelectedIndexChanged, so the OK button already has the
			// right state when the dialog opens. With fromIndex 0 it starts disabled.
			listBox_Channels.SelectedIndex = fromIndex;
			this.label_Message.Text = string.Format("\"{0}\" の移動先を選択してください。", channels[fromIndex]);
		}

		/// <summary>
		/// 選ばれた移動先の位置
		/// </summary>
		public int DestinationIndex
		{
			get { return listBox_Channels.SelectedIndex; }
		}

		private void listBox_Channels_SelectedIndexChanged(object sender, EventArgs e)
		{
			// 先頭のチャネルの位置は選べない
			button_OK.Enabled = listBox_Channels.SelectedIndex > 0;
		}

		private void listBox_Channels_DoubleClick(object sender, EventArgs e)
		{
			if(button_OK.Enabled)
			{
				DialogResult = DialogResult.OK;
			}
		}

		private void InitializeComponent()
		{
			this.label_Message = new Label();
			this.listBox_Channels = new ListBox();
			this.button_OK = new Button();
			this.button_Cancel = new Button();
			this.SuspendLayout();

			this.label_Message.Location = new Point(12, 9);
			this.label_Message.Name = "label_Message";
			this.label_Message.Size = new Size(260, 30);

			this.listBox_Channels.Location = new Point(12, 42);
			this.listBox_Channels.Name = "listBox_Channels";
			this.listBox_Channels.Size = new Size(260, 160);
			this.listBox_Channels.SelectedIndexChanged += new EventHandler(this.listBox_Channels_SelectedIndexChanged);
			this.listBox_Channels.DoubleClick += new EventHandler(this.listBox_Channels_DoubleClick);

			this.button_OK.DialogResult = DialogResult.OK;
			this.button_OK.Location = new Point(116, 212);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new Size(75, 23);
			this.button_OK.Text = "移動";

			this.button_Cancel.DialogResult = DialogResult.Cancel;
			this.button_Cancel.Location = new Point(197, 212);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new Size(75, 23);
			this.button_Cancel.Text = "キャンセル";

			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new Size(284, 245);
			this.Controls.Add(this.label_Message);
			this.Controls.Add(this.listBox_Channels);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Cancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MoveChannelDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "チャネルの移動";
			this.ResumeLayout(false);
		}
	}
}
