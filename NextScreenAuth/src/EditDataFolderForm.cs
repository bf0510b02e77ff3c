/*
 * A dialog that adds a named data folder to a DataFolderList or edits one, and the caller must set
 * that list before the form loads. On Load, the list's selected index picks the mode. An index of
 * 0 or more loads that item into the text boxes, while -1 fills in a free default name and an
 * empty path. OK checks the input, writes the name and path into the list's items, then calls
 * Write, and the form closes only if both steps succeed. Cancel closes without touching the list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// データフォルダーを追加する機能を提供するフォームを表します。
	/// </summary>
	public class EditDataFolderForm : Form
	{
		private IContainer components;
		private Label label1;
		private TextBox textBox_Name;
		private Label label2;
		private TextBox textBox_Path;
		private PictureBox pictureBox1;
		private Button button_OK;
		private Button button_Cancel;
		private FolderBrowserDialog folderBrowserDialog1;
		/// <summary>
		/// This list is shared with the caller. The form reads its selection and changes its items
		/// in place, so the caller sees the edits once the form closes.
		/// </summary>
		private DataFolderList dataFolderList;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The picture box works as the browse button. Load is hooked here, so InitForm runs only
		/// after the caller has been able to set DataFolderList.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EditDataFolderForm));
			this.label1 = new Label();
			this.textBox_Name = new TextBox();
			this.label2 = new Label();
			this.textBox_Path = new TextBox();
			this.pictureBox1 = new PictureBox();
			this.button_OK = new Button();
			this.button_Cancel = new Button();
			this.folderBrowserDialog1 = new FolderBrowserDialog();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			this.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new Size(29, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "名前";
			this.textBox_Name.Location = new Point(14, 24);
			this.textBox_Name.Name = "textBox_Name";
			this.textBox_Name.Size = new Size(374, 19);
			this.textBox_Name.TabIndex = 1;
			this.label2.AutoSize = true;
			this.label2.Location = new Point(12, 56);
			this.label2.Name = "label2";
			this.label2.Size = new Size(69, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "フォルダのパス";
			this.textBox_Path.Location = new Point(14, 71);
			this.textBox_Path.Name = "textBox_Path";
			this.textBox_Path.Size = new Size(374, 19);
			this.textBox_Path.TabIndex = 3;
			this.pictureBox1.Cursor = Cursors.Hand;
			this.pictureBox1.Image = (Image) resources.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new Point(395, 71);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(19, 18);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new EventHandler(this.pictureBox1_Click);
			this.button_OK.Location = new Point(258, 116);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new Size(75, 23);
			this.button_OK.TabIndex = 5;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new EventHandler(this.button_OK_Click);
			this.button_Cancel.Location = new Point(339, 116);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new Size(75, 23);
			this.button_Cancel.TabIndex = 6;
			this.button_Cancel.Text = "キャンセル";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new EventHandler(this.button_Cancel_Click);
			this.AutoScaleDimensions = new SizeF(6f, 12f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(426, 151);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.textBox_Path);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox_Name);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "EditDataFolderForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "データフォルダの追加";
			this.Load += new EventHandler(this.EditDataFolderForm_Load);
			((ISupportInitialize)this.pictureBox1).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// データフォルダーを追加する機能を提供する
		/// <see cref="Ralvanex.NextScreen.DataFolderList"/> を取得または設定します。
		/// </summary>
		public DataFolderList DataFolderList
		{
			get
			{
				return this.dataFolderList;
			}
			set
			{
				this.dataFolderList = value;
			}
		}

		/// <summary>
		/// EditDataFolderFormクラスの新しいインスタンスを初期化します。
		/// </summary>
		public EditDataFolderForm()
		{
			InitializeComponent();
		}

		#region 各イベントのハンドラ

		private void pictureBox1_Click(object sender, EventArgs e)
		{
			this.folderBrowserDialog1.Description = "データフォルダを選択してください。";
			// The browser starts at the typed folder only when that folder exists. Otherwise the
			// dialog keeps whatever path it last had.
			if (Directory.Exists(this.textBox_Path.Text))
			{
				this.folderBrowserDialog1.SelectedPath = this.textBox_Path.Text;
			}
			DialogResult dialogResult = this.folderBrowserDialog1.ShowDialog(this);
			// Cancelling the browser leaves the typed path unchanged.
			if (dialogResult == DialogResult.OK)
			{
				this.textBox_Path.Text = this.folderBrowserDialog1.SelectedPath;
			}
		}

		private void button_Cancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void button_OK_Click(object sender, EventArgs e)
		{
			// On any failure the form stays open with the entered values, so the user can correct
			// them and press OK again.
			bool success = SaveData();
			if (success)
				Close();
			return;
		}

		#endregion

		/// <summary>
		/// 追加したデータフォルダーを保存します。
		/// </summary>
		private bool SaveData()
		{
			// Returns false without writing when validation fails or is cancelled. A write failure
			// shows an error and keeps the form open.
			bool result = CheckInputData();
			if (!result)
				return false; // cancel

			try
			{
				// Items were already changed in memory by CheckInputData. If this write fails, the
				// list keeps those changes even though the form stays open.
				DataFolderList.Write();
			}
			catch
			{
				string message = "データの保存に失敗しました。";
				string title = Application.ProductName;
				MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 追加するデータフォルダーの妥当性を確認します。
		/// </summary>
		/// <returns>操作をキャンセルした場合は false、それ以外は true。</returns>
		private bool CheckInputData()
		{
			string name = textBox_Name.Text;
			string path = textBox_Path.Text;
			// This is an exact comparison, so a name made only of spaces passes this check.
			if (name == string.Empty)
			{
				string message;
				string title;
				message = "名前を入力してください。\r\n";
				title = Application.ProductName;
				MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}
			if (path == string.Empty)
			{
				string message;
				string title;
				message = "フォルダのパスを入力または選択してください。\r\n";
				title = Application.ProductName;
				MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}

			// A selected index of -1 means a new folder is being added. The index is passed on so
			// the entry being edited is not flagged as a duplicate of itself.
			int index = DataFolderList.GetSelectedIndex();
			int nameIndex = DataFolderList.GetIndexMatchName(name, index);
			if (nameIndex >= 0)
			{
				string message;
				string title;
				message = string.Format("\"{0}\"は他で使用されています。名前を変更してください。\r\n", name);
				title = Application.ProductName;
				MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}

			int pathIndex = DataFolderList.GetIndexMatchPath(path, index);
			if (pathIndex >= 0)
			{
				string message;
				string title;
				message = string.Format("\"{0}\"は他で使用されています。\r\n\r\nフォルダのパスを変更してください。\r\n", path);
				title = Application.ProductName;
				MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}

			try
			{
				// A path with invalid characters can make this constructor throw. That case lands
				// in the catch below and is reported as a failed folder creation.
				DirectoryInfo dir = new DirectoryInfo(path);
				if (!dir.Exists)
				{
					string message;
					string title;
					message = string.Format("フォルダ\r\n\"{0}\"\r\nは存在しません。\r\n\r\n作成しますか？\r\n", path);
					title = Application.ProductName;
					DialogResult result = MessageBox.Show(this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					// A missing folder is created only if the user answers Yes. A creation failure
					// is caught below and reported.
					if (result == DialogResult.Yes)
						dir.Create();
					else
					{
						message = "存在するフォルダを入力または選んでください。";
						title = Application.ProductName;
						MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						return false;
					}
				}
			}
			catch
			{
				string message;
				string title;
				message = "フォルダの作成に失敗しました。";
				title = Application.ProductName;
				MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}
			// When editing, the existing item is updated in place. When adding, every other item
			// is deselected so the new item is the only selected one.
			if (index >= 0)
			{
				DataFolderList.Items[index].Name = name;
				DataFolderList.Items[index].Path = path;
			}
			else
			{
				DataFolderList.ClearAllSelected();
				// The new item is created already selected, so after a successful save the list's
				// selected index points at it.
				DataFolderList.FolderItem newItem = new DataFolderList.FolderItem();
				newItem.Name = name;
				newItem.Path = path;
				newItem.Selected = true;
				DataFolderList.Items.Add(newItem);
			}
			return true;
		}

		private void EditDataFolderForm_Load(object sender, EventArgs e)
		{
			InitForm();
		}

		/// <summary>
		/// フォームを初期化します。
		/// </summary>
		private void InitForm()
		{
			// Without a DataFolderList the form closes at once, since every later step reads from
			// it.
			if (DataFolderList == null)
			{
				// Closing here ends the dialog before it is shown, so nothing is read or written.
				Close();
				return;
			}
			// The same index rule is used again in SetObjectValueToControl and CheckInputData, so
			// the title, the prefilled values and the save path always agree on whether this is an
			// add or an edit.
			int index = DataFolderList.GetSelectedIndex();
			if (index >= 0)
				Text = "データフォルダの変更";
			else
				Text = "データフォルダの追加";
			SetObjectValueToControl();
		}

		/// <summary>
		/// コントロールに値を与えます。
		/// </summary>
		private void SetObjectValueToControl()
		{
			int index = DataFolderList.GetSelectedIndex();
			if (index < 0)
			{
				string name = "名称未設定";
				// Adds the first free number suffix. Example: if the base name and name1 are both
				// taken, the result is name2.
				if (DataFolderList.GetIndexMatchName(name) >= 0)
				{
					for (int cnt = 1; cnt < int.MaxValue; cnt++)
					{
						if (DataFolderList.GetIndexMatchName(name + cnt) < 0)
						{
							name += cnt;
							break;
						}
					}
				}
				textBox_Name.Text = name;
				textBox_Path.Text = string.Empty;
			}
			else
			{
				// Editing starts from the stored values. A name left unchanged passes the
				// duplicate check because the item's own index is excluded there.
				DataFolderList.FolderItem item = DataFolderList.Items[index];
				textBox_Name.Text = item.Name;
				textBox_Path.Text = item.Path;
			}
		}
	}
}
