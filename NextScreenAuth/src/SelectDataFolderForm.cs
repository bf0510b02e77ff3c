using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// データフォルダの一覧（datafolderlist.cfg）から使うデータフォルダを選ぶフォーム
	/// </summary>
	public class SelectDataFolderForm : Form
	{
		private ListBox listBox_Folders;
		private Button button_Add;
		private Button button_Edit;
		private Button button_Delete;
		private Button button_OK;
		private Button button_Cancel;

		private Config appConfig;
		private DataFolderList dataFolderList;

		/// <summary>
		/// 選んだフォルダを保存する設定
		/// </summary>
		public Config AppConfig
		{
			get { return appConfig; }
			set { appConfig = value; }
		}

		public SelectDataFolderForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.listBox_Folders = new ListBox();
			this.button_Add = new Button();
			this.button_Edit = new Button();
			this.button_Delete = new Button();
			this.button_OK = new Button();
			this.button_Cancel = new Button();
			this.SuspendLayout();
			this.listBox_Folders.ItemHeight = 12;
			this.listBox_Folders.Location = new Point(12, 12);
			this.listBox_Folders.Name = "listBox_Folders";
			this.listBox_Folders.Size = new Size(330, 160);
			this.listBox_Folders.TabIndex = 0;
			this.button_Add.Location = new Point(350, 12);
			this.button_Add.Name = "button_Add";
			this.button_Add.Size = new Size(75, 23);
			this.button_Add.TabIndex = 1;
			this.button_Add.Text = "追加...";
			this.button_Add.Click += new EventHandler(this.button_Add_Click);
			this.button_Edit.Location = new Point(350, 41);
			this.button_Edit.Name = "button_Edit";
			this.button_Edit.Size = new Size(75, 23);
			this.button_Edit.TabIndex = 2;
			this.button_Edit.Text = "変更...";
			this.button_Edit.Click += new EventHandler(this.button_Edit_Click);
			this.button_Delete.Location = new Point(350, 70);
			this.button_Delete.Name = "button_Delete";
			this.button_Delete.Size = new Size(75, 23);
			this.button_Delete.TabIndex = 3;
			this.button_Delete.Text = "削除";
			this.button_Delete.Click += new EventHandler(this.button_Delete_Click);
			this.button_OK.Location = new Point(269, 182);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new Size(75, 23);
			this.button_OK.TabIndex = 4;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new EventHandler(this.button_OK_Click);
			this.button_Cancel.DialogResult = DialogResult.Cancel;
			this.button_Cancel.Location = new Point(350, 182);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new Size(75, 23);
			this.button_Cancel.TabIndex = 5;
			this.button_Cancel.Text = "キャンセル";
			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new Size(437, 217);
			this.Controls.Add(this.listBox_Folders);
			this.Controls.Add(this.button_Add);
			this.Controls.Add(this.button_Edit);
			this.Controls.Add(this.button_Delete);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Cancel);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "SelectDataFolderForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "データフォルダの選択";
			this.Load += new EventHandler(this.SelectDataFolderForm_Load);
			this.ResumeLayout(false);
		}

		private void SelectDataFolderForm_Load( object sender, EventArgs e )
		{
			dataFolderList = new DataFolderList();
			dataFolderList.Read();
			ShowFolders();
		}

		private void ShowFolders()
		{
			listBox_Folders.Items.Clear();
			foreach( DataFolderList.FolderItem item in dataFolderList.Items )
			{
				listBox_Folders.Items.Add( item.Name + "  (" + item.Path + ")" );
			}
			listBox_Folders.SelectedIndex = dataFolderList.GetSelectedIndex();
		}

		// EditDataFolderForm は選択中の項目を変更し、選択がなければ追加する
		private void EditFolder( int index )
		{
			dataFolderList.ClearAllSelected();
			if( index >= 0 )
			{
				dataFolderList.SetSelected( index );
			}
			EditDataFolderForm form = new EditDataFolderForm();
			form.DataFolderList = dataFolderList;
			form.ShowDialog( this );
			dataFolderList = new DataFolderList();
			dataFolderList.Read();
			ShowFolders();
		}

		private void button_Add_Click( object sender, EventArgs e )
		{
			EditFolder( -1 );
		}

		private void button_Edit_Click( object sender, EventArgs e )
		{
			if( listBox_Folders.SelectedIndex >= 0 )
			{
				EditFolder( listBox_Folders.SelectedIndex );
			}
		}

		private void button_Delete_Click( object sender, EventArgs e )
		{
			int index = listBox_Folders.SelectedIndex;
			if( index < 0 )
			{
				return;
			}
			dataFolderList.Items.RemoveAt( index );
			dataFolderList.Write();
			ShowFolders();
		}

		private void button_OK_Click( object sender, EventArgs e )
		{
			int index = listBox_Folders.SelectedIndex;
			if( index < 0 || appConfig == null )
			{
				return;
			}
			dataFolderList.ClearAllSelected();
			dataFolderList.SetSelected( index );
			dataFolderList.Write();
			appConfig.DataDir = dataFolderList.Items[index].Path;
			appConfig.SaveConfigFile();
			appConfig.CheckDataDir( true );
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
