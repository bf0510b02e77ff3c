/*
 * Dialog for editing each channel's upload destinations. On Load it reads ChannelConfig and lists
 * the channels; picking a channel fills the checked list, and picking a destination copies its
 * fields into the boxes. Typing and checking write straight into the in-memory UploadInfo objects.
 * Nothing reaches the file until OK validates every channel and calls WriteToXml.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// チャネルの設定：チャネルごとのアップロード先を編集し、ChannelConfig に保存する。
	/// </summary>
	public class ChannelConfigForm : Form
	{
		private Label label_Channel;
		private ListBox listBox_Channel;
		private Label label_Destination;
		private CheckedListBox checkedListBox_Destination;
		private Button button_AddDestination;
		private Button button_DeleteDestination;
		private GroupBox groupBox_Destination;
		private Label label_Name;
		private TextBox textBox_Name;
		private Label label_Address;
		private TextBox textBox_Address;
		private Label label_Dir;
		private TextBox textBox_Dir;
		private Label label_User;
		private TextBox textBox_User;
		private Label label_Password;
		private TextBox textBox_Password;
		private Label label_Port;
		private TextBox textBox_Port;
		private CheckBox checkBox_UseOldUpload;
		private Button button_OK;
		private Button button_Cancel;

		private ArrayList allChannels;
		private ChannelConfig channelConfig;
		/// <summary>
		/// True while code fills or rewrites controls, so the TextChanged, CheckedChanged and
		/// ItemCheck handlers don't copy half-filled values back into the model.
		/// </summary>
		private bool loading;

		public ChannelConfigForm(string channelDirPath, ArrayList allChannels, Config config)
		{
			InitializeComponent();
			this.allChannels = allChannels;
			this.channelConfig = new ChannelConfig(channelDirPath, allChannels, config);
		}

		private int MaxDestination
		{
			get
			{
				NsAuthor main = this.Owner as NsAuthor;
				// With no NsAuthor owner the cap is 1. Load passes this value to ReadFromXml, so
				// the owner in effect at Load also limits how many destinations are read from the
				// file.
				return main != null ? main.maxDestination : 1;
			}
		}

		private ChannelConfig.ChannelDestinaion CurrentChannel
		{
			get
			{
				int index = this.listBox_Channel.SelectedIndex;
				if (index < 0)
				{
					return null;
				}
				// The list box items were added in allChannels order, so the selected index maps
				// straight onto allChannels.
				return this.channelConfig.GetDestinationsByChannelId(((ChannelInfo)this.allChannels[index]).channelId);
			}
		}

		private Config.UploadInfo CurrentDestination
		{
			get
			{
				ChannelConfig.ChannelDestinaion ch = CurrentChannel;
				int index = this.checkedListBox_Destination.SelectedIndex;
				if (ch == null || index < 0 || index >= ch.Destination.Count)
				{
					return null;
				}
				return ch.Destination[index];
			}
		}

		private void ChannelConfigForm_Load(object sender, EventArgs e)
		{
			this.channelConfig.ReadFromXml(this.MaxDestination);
			foreach (ChannelInfo c in this.allChannels)
			{
				this.listBox_Channel.Items.Add(c.channelName);
			}
			if (this.listBox_Channel.Items.Count > 0)
			{
				this.listBox_Channel.SelectedIndex = 0;
			}
		}

		private void listBox_Channel_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Rebuilding the list runs with loading set, so any handler triggered by the added
			// items doesn't write back into the model.
			this.loading = true;
			this.checkedListBox_Destination.Items.Clear();
			ChannelConfig.ChannelDestinaion ch = CurrentChannel;
			if (ch != null)
			{
				foreach (Config.UploadInfo up in ch.Destination)
				{
					this.checkedListBox_Destination.Items.Add(up.DestinationName, up.Selected);
				}
			}
			this.loading = false;
			// Selecting the first item already leads to ShowDestination through
			// SelectedIndexChanged. The explicit call below also covers an empty list, clearing
			// and disabling the fields.
			if (this.checkedListBox_Destination.Items.Count > 0)
			{
				this.checkedListBox_Destination.SelectedIndex = 0;
			}
			ShowDestination();
		}

		private void checkedListBox_Destination_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowDestination();
		}

		private void checkedListBox_Destination_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			ChannelConfig.ChannelDestinaion ch = CurrentChannel;
			if (this.loading || ch == null || e.Index >= ch.Destination.Count)
			{
				return;
			}
			// ItemCheck fires before the check changes, so the new state is taken from e.NewValue
			// rather than from the control.
			ch.Destination[e.Index].Selected = e.NewValue == CheckState.Checked;
		}

		private void ShowDestination()
		{
			Config.UploadInfo up = CurrentDestination;
			// Setting each box raises Destination_Changed; loading stops it from copying partly
			// updated fields into the destination.
			this.loading = true;
			this.groupBox_Destination.Enabled = up != null;
			this.button_DeleteDestination.Enabled = up != null;
			this.textBox_Name.Text = up == null ? "" : up.DestinationName;
			this.textBox_Address.Text = up == null ? "" : up.Address;
			this.textBox_Dir.Text = up == null ? "" : up.Dir;
			this.textBox_User.Text = up == null ? "" : up.User;
			this.textBox_Password.Text = up == null ? "" : up.Password;
			this.textBox_Port.Text = up == null ? "" : up.Port;
			this.checkBox_UseOldUpload.Checked = up != null && up.UseOldUpload;
			this.loading = false;
		}

		private void Destination_Changed(object sender, EventArgs e)
		{
			Config.UploadInfo up = CurrentDestination;
			if (this.loading || up == null)
			{
				return;
			}
			// Every change copies all fields, so one box changing saves the whole form state; Port
			// is kept as text and not validated here.
			up.DestinationName = this.textBox_Name.Text;
			up.Address = this.textBox_Address.Text;
			up.Dir = this.textBox_Dir.Text;
			up.User = this.textBox_User.Text;
			up.Password = this.textBox_Password.Text;
			up.Port = this.textBox_Port.Text;
			up.UseOldUpload = this.checkBox_UseOldUpload.Checked;
			int index = this.checkedListBox_Destination.SelectedIndex;
			// Only a rename touches the list item; loading stays true around the replace and
			// re-check so ItemCheck doesn't run.
			if ((string)this.checkedListBox_Destination.Items[index] != up.DestinationName)
			{
				this.loading = true;
				this.checkedListBox_Destination.Items[index] = up.DestinationName;
				// Mono では項目を置き換えるとチェックが外れるので、付け直す
				this.checkedListBox_Destination.SetItemChecked(index, up.Selected);
				this.loading = false;
			}
		}

		private void button_AddDestination_Click(object sender, EventArgs e)
		{
			ChannelConfig.ChannelDestinaion ch = CurrentChannel;
			if (ch == null)
			{
				return;
			}
			if (ch.Destination.Count >= this.MaxDestination)
			{
				string message = string.Format("アップロード先は1つのチャネルにつき {0} か所までです。", this.MaxDestination);
				MessageBox.Show(this, message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			Config.UploadInfo up = new Config.UploadInfo();
			up.DestinationId = Guid.NewGuid().ToString("N");
			// Default names are numbered from count + 1 upward until one is free. With two
			// destinations named with 1 and 3, n starts at 3, which is taken, so the new one gets
			// 4.
			int n = ch.Destination.Count + 1;
			while (ch.GetDestinationByName("アップロード先" + n.ToString()) != null)
			{
				n++;
			}
			up.DestinationName = "アップロード先" + n.ToString();
			up.Selected = true;
			ch.Destination.Add(up);
			this.loading = true;
			this.checkedListBox_Destination.Items.Add(up.DestinationName, true);
			this.loading = false;
			this.checkedListBox_Destination.SelectedIndex = this.checkedListBox_Destination.Items.Count - 1;
			this.textBox_Name.Focus();
		}

		private void button_DeleteDestination_Click(object sender, EventArgs e)
		{
			ChannelConfig.ChannelDestinaion ch = CurrentChannel;
			Config.UploadInfo up = CurrentDestination;
			if (ch == null || up == null)
			{
				return;
			}
			int index = this.checkedListBox_Destination.SelectedIndex;
			ch.Destination.Remove(up);
			this.loading = true;
			this.checkedListBox_Destination.Items.RemoveAt(index);
			this.loading = false;
			if (this.checkedListBox_Destination.Items.Count > 0)
			{
				// Selection moves to the item that took the removed one's place, or to the new
				// last item. Deleting index 2 of 3 gives min(2, 1), which selects index 1.
				this.checkedListBox_Destination.SelectedIndex = Math.Min(index, this.checkedListBox_Destination.Items.Count - 1);
			}
			ShowDestination();
		}

		private void button_OK_Click(object sender, EventArgs e)
		{
			// アップロード先は名前で探されるので、名前は空にできず、チャネルの中で重ならないこと
			for (int i = 0; i < this.allChannels.Count; i++)
			{
				// Validation walks every listed channel, not only the shown one. On the first
				// problem it selects that channel and destination so the user sees the entry
				// concerned.
				ChannelConfig.ChannelDestinaion ch = this.channelConfig.GetDestinationsByChannelId(((ChannelInfo)this.allChannels[i]).channelId);
				if (ch == null)
				{
					continue;
				}
				foreach (Config.UploadInfo up in ch.Destination)
				{
					string message = null;
					// A destination needs a non-blank name and at least one of address or share
					// name.
					if (up.DestinationName.Trim() == "" || (up.Address.Trim() == "" && up.Dir.Trim() == ""))
					{
						message = "アップロード先の名前とアドレス（または共有名）を入力してください。";
					}
					else if (ch.GetDestinationByName(up.DestinationName) != up)
					{
						message = string.Format("\"{0}\" という名前のアップロード先が重なっています。", up.DestinationName);
					}
					if (message != null)
					{
						this.listBox_Channel.SelectedIndex = i;
						this.checkedListBox_Destination.SelectedIndex = ch.Destination.IndexOf(up);
						MessageBox.Show(this, message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
				}
				// A channel is saved as selected when at least one of its destinations is checked.
				// Leftover entries of removed channels are not revisited here and are written as
				// read.
				ch.Selected = ch.Destination.Exists(x => x.Selected);
			}
			if (!this.channelConfig.WriteToXml())
			{
				MessageBox.Show(this, "チャネルの設定を保存できませんでした。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void AddField(Label label, Control box, string text, int y)
		{
			label.Location = new Point(10, y + 3);
			label.Size = new Size(80, 16);
			label.Text = text;
			box.Location = new Point(95, y);
			box.Size = new Size(180, 19);
			box.TextChanged += new EventHandler(this.Destination_Changed);
			this.groupBox_Destination.Controls.Add(label);
			this.groupBox_Destination.Controls.Add(box);
		}

		private void InitializeComponent()
		{
			this.label_Channel = new Label();
			this.listBox_Channel = new ListBox();
			this.label_Destination = new Label();
			this.checkedListBox_Destination = new CheckedListBox();
			this.button_AddDestination = new Button();
			this.button_DeleteDestination = new Button();
			this.groupBox_Destination = new GroupBox();
			this.label_Name = new Label();
			this.textBox_Name = new TextBox();
			this.label_Address = new Label();
			this.textBox_Address = new TextBox();
			this.label_Dir = new Label();
			this.textBox_Dir = new TextBox();
			this.label_User = new Label();
			this.textBox_User = new TextBox();
			this.label_Password = new Label();
			this.textBox_Password = new TextBox();
			this.label_Port = new Label();
			this.textBox_Port = new TextBox();
			this.checkBox_UseOldUpload = new CheckBox();
			this.button_OK = new Button();
			this.button_Cancel = new Button();
			this.SuspendLayout();

			this.label_Channel.Location = new Point(12, 9);
			this.label_Channel.Size = new Size(140, 16);
			this.label_Channel.Text = "チャネル";

			this.listBox_Channel.Location = new Point(12, 28);
			this.listBox_Channel.Name = "listBox_Channel";
			this.listBox_Channel.Size = new Size(140, 280);
			this.listBox_Channel.SelectedIndexChanged += new EventHandler(this.listBox_Channel_SelectedIndexChanged);

			this.label_Destination.Location = new Point(165, 9);
			this.label_Destination.Size = new Size(200, 16);
			this.label_Destination.Text = "アップロード先（チェック：アップロードする）";

			this.checkedListBox_Destination.Location = new Point(165, 28);
			this.checkedListBox_Destination.Name = "checkedListBox_Destination";
			this.checkedListBox_Destination.Size = new Size(200, 100);
			this.checkedListBox_Destination.SelectedIndexChanged += new EventHandler(this.checkedListBox_Destination_SelectedIndexChanged);
			this.checkedListBox_Destination.ItemCheck += new ItemCheckEventHandler(this.checkedListBox_Destination_ItemCheck);

			this.button_AddDestination.Location = new Point(375, 28);
			this.button_AddDestination.Name = "button_AddDestination";
			this.button_AddDestination.Size = new Size(75, 23);
			this.button_AddDestination.Text = "追加(&A)";
			this.button_AddDestination.Click += new EventHandler(this.button_AddDestination_Click);

			this.button_DeleteDestination.Location = new Point(375, 57);
			this.button_DeleteDestination.Name = "button_DeleteDestination";
			this.button_DeleteDestination.Size = new Size(75, 23);
			this.button_DeleteDestination.Text = "削除(&D)";
			this.button_DeleteDestination.Click += new EventHandler(this.button_DeleteDestination_Click);

			this.groupBox_Destination.Location = new Point(165, 135);
			this.groupBox_Destination.Name = "groupBox_Destination";
			this.groupBox_Destination.Size = new Size(290, 195);
			this.groupBox_Destination.Text = "アップロード先の設定";
			this.textBox_Name.Name = "textBox_Name";
			this.textBox_Address.Name = "textBox_Address";
			this.textBox_Dir.Name = "textBox_Dir";
			this.textBox_User.Name = "textBox_User";
			this.textBox_Password.Name = "textBox_Password";
			this.textBox_Password.PasswordChar = '*';
			this.textBox_Port.Name = "textBox_Port";
			AddField(this.label_Name, this.textBox_Name, "名前", 20);
			AddField(this.label_Address, this.textBox_Address, "アドレス", 45);
			AddField(this.label_Dir, this.textBox_Dir, "共有名", 70);
			AddField(this.label_User, this.textBox_User, "ユーザー", 95);
			AddField(this.label_Password, this.textBox_Password, "パスワード", 120);
			AddField(this.label_Port, this.textBox_Port, "ポート", 145);
			this.checkBox_UseOldUpload.Location = new Point(95, 168);
			this.checkBox_UseOldUpload.Size = new Size(180, 20);
			this.checkBox_UseOldUpload.Text = "旧タイプ";
			this.checkBox_UseOldUpload.CheckedChanged += new EventHandler(this.Destination_Changed);
			this.groupBox_Destination.Controls.Add(this.checkBox_UseOldUpload);

			this.button_OK.Location = new Point(299, 340);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new Size(75, 23);
			this.button_OK.Text = "OK";
			this.button_OK.Click += new EventHandler(this.button_OK_Click);

			this.button_Cancel.DialogResult = DialogResult.Cancel;
			this.button_Cancel.Location = new Point(380, 340);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new Size(75, 23);
			this.button_Cancel.Text = "キャンセル";

			this.CancelButton = this.button_Cancel;
			this.ClientSize = new Size(467, 375);
			this.Controls.Add(this.label_Channel);
			this.Controls.Add(this.listBox_Channel);
			this.Controls.Add(this.label_Destination);
			this.Controls.Add(this.checkedListBox_Destination);
			this.Controls.Add(this.button_AddDestination);
			this.Controls.Add(this.button_DeleteDestination);
			this.Controls.Add(this.groupBox_Destination);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Cancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChannelConfigForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "チャネルの設定";
			this.Load += new EventHandler(this.ChannelConfigForm_Load);
			this.ResumeLayout(false);
		}
	}
}
