/*
 * Lets the user replace the main license key and edit the added Viewer keys of a LicenseKey object
 * supplied by the caller, then writes them through CreateUserKeyFile. The constructor shows the
 * stored key masked, plus the LicenseKey's error text when the caller reports that key as invalid.
 * Add and Remove act on licenseKey directly. OK checks a typed main key on a separate LicenseKey
 * before saving. Nothing shown restores licenseKey when the dialog is cancelled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// ライセンスキーの入力ダイアログ。受け付けたキーはキーファイルに保存する。
	/// </summary>
	public class InputLicenseKeyForm : Form
	{
		private Label label_explanation;
		private Label label_current;
		private Label label_key;
		private TextBox textBox_Key;
		private GroupBox groupBox_added;
		private ListBox listBox_AddedKeys;
		private TextBox textBox_AddKey;
		private Button button_Add;
		private Button button_Remove;
		private Label label_Message;
		private Button button_OK;
		private Button button_Cancel;

		private LicenseKey licenseKey;
		/// <summary>
		/// Whether the stored key was valid when the dialog opened; OK with an empty main-key box
		/// is accepted only when this is true.
		/// </summary>
		private bool currentValid;

		/// <param name="lk">保存されているキーを読み込んだ LicenseKey</param>
		/// <param name="currentValid">保存されているキーが有効か</param>
		public InputLicenseKeyForm( LicenseKey lk, bool currentValid )
		{
			InitializeComponent();
			this.licenseKey = lk;
			this.currentValid = currentValid;
			if( string.IsNullOrEmpty( lk.Key ) )
			{
				label_current.Text = "登録済のキー：なし";
			}
			else
			{
				label_current.Text = "登録済のキー：" + lk.MaskKey;
				// 保存されているキーが使えない理由（期限切れなど）を表示する
				if( !currentValid )
				{
					label_Message.Text = lk.ErrorMessage;
				}
			}
			ShowAddedKeys();
		}

		private void InitializeComponent()
		{
			this.label_explanation = new Label();
			this.label_current = new Label();
			this.label_key = new Label();
			this.textBox_Key = new TextBox();
			this.groupBox_added = new GroupBox();
			this.listBox_AddedKeys = new ListBox();
			this.textBox_AddKey = new TextBox();
			this.button_Add = new Button();
			this.button_Remove = new Button();
			this.label_Message = new Label();
			this.button_OK = new Button();
			this.button_Cancel = new Button();
			this.groupBox_added.SuspendLayout();
			this.SuspendLayout();
			// 
			// label_explanation
			// 
			this.label_explanation.Location = new Point(12, 12);
			this.label_explanation.Name = "label_explanation";
			this.label_explanation.Size = new Size(380, 16);
			this.label_explanation.Text = "ライセンスキーを入力してください。";
			// 
			// label_current
			// 
			this.label_current.Location = new Point(12, 36);
			this.label_current.Name = "label_current";
			this.label_current.Size = new Size(380, 16);
			// 
			// label_key
			// 
			this.label_key.Location = new Point(12, 63);
			this.label_key.Name = "label_key";
			this.label_key.Size = new Size(90, 16);
			this.label_key.Text = "ライセンスキー";
			// 
			// textBox_Key
			// 
			this.textBox_Key.CharacterCasing = CharacterCasing.Upper;
			this.textBox_Key.Location = new Point(108, 60);
			this.textBox_Key.MaxLength = LicenseKey.Length;
			this.textBox_Key.Name = "textBox_Key";
			this.textBox_Key.Size = new Size(284, 19);
			this.textBox_Key.TabIndex = 0;
			// 
			// groupBox_added
			// 
			this.groupBox_added.Controls.Add(this.listBox_AddedKeys);
			this.groupBox_added.Controls.Add(this.textBox_AddKey);
			this.groupBox_added.Controls.Add(this.button_Add);
			this.groupBox_added.Controls.Add(this.button_Remove);
			this.groupBox_added.Location = new Point(12, 92);
			this.groupBox_added.Name = "groupBox_added";
			this.groupBox_added.Size = new Size(380, 132);
			this.groupBox_added.Text = "追加ライセンスキー（Viewer）";
			// 
			// listBox_AddedKeys
			// 
			this.listBox_AddedKeys.ItemHeight = 12;
			this.listBox_AddedKeys.Location = new Point(10, 20);
			this.listBox_AddedKeys.Name = "listBox_AddedKeys";
			this.listBox_AddedKeys.Size = new Size(276, 76);
			this.listBox_AddedKeys.TabIndex = 1;
			// 
			// textBox_AddKey
			// 
			this.textBox_AddKey.CharacterCasing = CharacterCasing.Upper;
			this.textBox_AddKey.Location = new Point(10, 102);
			this.textBox_AddKey.MaxLength = LicenseKey.Length;
			this.textBox_AddKey.Name = "textBox_AddKey";
			this.textBox_AddKey.Size = new Size(276, 19);
			this.textBox_AddKey.TabIndex = 2;
			// 
			// button_Add
			// 
			this.button_Add.Location = new Point(294, 100);
			this.button_Add.Name = "button_Add";
			this.button_Add.Size = new Size(75, 23);
			this.button_Add.TabIndex = 3;
			this.button_Add.Text = "追加";
			this.button_Add.Click += new EventHandler(this.button_Add_Click);
			// 
			// button_Remove
			// 
			this.button_Remove.Location = new Point(294, 20);
			this.button_Remove.Name = "button_Remove";
			this.button_Remove.Size = new Size(75, 23);
			this.button_Remove.TabIndex = 4;
			this.button_Remove.Text = "削除";
			this.button_Remove.Click += new EventHandler(this.button_Remove_Click);
			// 
			// label_Message
			// 
			this.label_Message.ForeColor = Color.Red;
			this.label_Message.Location = new Point(12, 232);
			this.label_Message.Name = "label_Message";
			this.label_Message.Size = new Size(380, 16);
			// 
			// button_OK
			// 
			this.button_OK.Location = new Point(236, 256);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new Size(75, 23);
			this.button_OK.TabIndex = 5;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.DialogResult = DialogResult.Cancel;
			this.button_Cancel.Location = new Point(317, 256);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new Size(75, 23);
			this.button_Cancel.TabIndex = 6;
			this.button_Cancel.Text = "キャンセル";
			// 
			// InputLicenseKeyForm
			// 
			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new Size(404, 291);
			this.Controls.Add(this.label_explanation);
			this.Controls.Add(this.label_current);
			this.Controls.Add(this.label_key);
			this.Controls.Add(this.textBox_Key);
			this.Controls.Add(this.groupBox_added);
			this.Controls.Add(this.label_Message);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Cancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputLicenseKeyForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "ライセンスキーの入力";
			this.groupBox_added.ResumeLayout(false);
			this.groupBox_added.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// 追加キー（先頭の主キー以外）をマスクして一覧に表示する
		/// </summary>
		private void ShowAddedKeys()
		{
			listBox_AddedKeys.Items.Clear();
			// Starts at 1 because Keys[0] is the main key, so list box row n corresponds to Keys[n
			// + 1]; the selected row index is what button_Remove_Click passes on.
			for( int i = 1; i < licenseKey.Keys.Count; i++ )
			{
				listBox_AddedKeys.Items.Add( LicenseKey.GetMaskKey( licenseKey.Keys[i] ) );
			}
		}

		private void button_Add_Click( object sender, EventArgs e )
		{
			string key = textBox_AddKey.Text.Trim();
			if( !licenseKey.CheckAddKey( key, LicenseKey.NextScreenApp.Viewer, true ) )
			{
				label_Message.Text = licenseKey.ErrorMessage;
				return;
			}
			label_Message.Text = string.Empty;
			textBox_AddKey.Text = string.Empty;
			ShowAddedKeys();
		}

		private void button_Remove_Click( object sender, EventArgs e )
		{
			// SelectedIndex is -1 when nothing is selected; the list is redrawn only when
			// RemoveAddedKey reports success.
			if( licenseKey.RemoveAddedKey( listBox_AddedKeys.SelectedIndex ) )
			{
				ShowAddedKeys();
			}
		}

		private void button_OK_Click( object sender, EventArgs e )
		{
			string key = textBox_Key.Text.Trim();
			// An empty box keeps the stored key, e.g. a valid stored key plus one new added key
			// saves the same main key with the longer list.
			if( key.Length == 0 )
			{
				// 主キーはそのままで、追加キーの変更だけを保存する
				if( !currentValid )
				{
					label_Message.Text = "ライセンスキーを入力してください。";
					return;
				}
				key = licenseKey.Key;
			}
			else
			{
				// The check runs on a new LicenseKey for the same NsApp, so a rejected key does
				// not touch licenseKey or its ErrorMessage.
				LicenseKey check = new LicenseKey( licenseKey.NsApp );
				if( !check.CheckKey( key, true ) )
				{
					label_Message.Text = check.ErrorMessage;
					return;
				}
			}
			// 主キーを入れ替えて保存する
			if( licenseKey.Keys.Count > 0 && licenseKey.Keys[0] == licenseKey.Key )
			{
				licenseKey.Keys.RemoveAt( 0 );
			}
			licenseKey.RemoveMainKey();
			// CreateUserKeyFile は key を先頭に書き、残りのキーを追加キーとして続ける
			if( !licenseKey.CreateUserKeyFile( key ) )
			{
				label_Message.Text = licenseKey.ErrorMessage;
				return;
			}
			// Reached only after the key file is written; every failure above returns with the
			// dialog open and the reason in label_Message.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
