/*
 * Lets the user edit the data folder and the basic settings held by a Config object. Load reads
 * every value from a fresh Config into the controls. OK copies them back, saves the file, checks
 * the data folder and hands the Config to the owning NsAuthor. While the window is open, the
 * owner's UseWindowFlag.Config is true. FormClosed clears that flag and the owner's
 * WindowHnd.Config, and reopens the startup menu when SourceType says the window came from there.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// 設定ウィンドウ。データフォルダと基本仕様を編集し、Application.xml に保存する。
	/// </summary>
	public class ConfigWindow : Form
	{
		private Label label_DataDir;
		private TextBox textBox_DataDir;
		private Button button_Browse;
		private GroupBox groupBox_BasicSpec;
		private CheckBox checkBox_CheckThumbnail;
		private CheckBox checkBox_UseThumbnail;
		private CheckBox checkBox_UseNewMultiScreen;
		private CheckBox checkBox_UsePlatformPlayer;
		private CheckBox checkBox_OpenGLMultiScreen;
		private CheckBox checkBox_OpenGLTelopScreen;
		private Label label_RemovingDuration;
		private NumericUpDown numericUpDown_RemovingDuration;
		private Label label_UploadWait;
		private NumericUpDown numericUpDown_UploadWait;
		private Button button_OK;
		private Button button_Cancel;
		private FolderBrowserDialog folderBrowserDialog1;

		/// <summary>
		/// Created in Load and kept until OK, so the values saved are the loaded ones plus the
		/// user's edits.
		/// </summary>
		private Config config;
		private Type sourceType;

		/// <summary>
		/// このウィンドウを開いたフォームの型（スタートアップメニューから開いたときは閉じたあとにメニューに戻る）
		/// </summary>
		public Type SourceType
		{
			get { return sourceType; }
			set { sourceType = value; }
		}

		public ConfigWindow()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label_DataDir = new Label();
			this.textBox_DataDir = new TextBox();
			this.button_Browse = new Button();
			this.groupBox_BasicSpec = new GroupBox();
			this.checkBox_CheckThumbnail = new CheckBox();
			this.checkBox_UseThumbnail = new CheckBox();
			this.checkBox_UseNewMultiScreen = new CheckBox();
			this.checkBox_UsePlatformPlayer = new CheckBox();
			this.checkBox_OpenGLMultiScreen = new CheckBox();
			this.checkBox_OpenGLTelopScreen = new CheckBox();
			this.label_RemovingDuration = new Label();
			this.numericUpDown_RemovingDuration = new NumericUpDown();
			this.label_UploadWait = new Label();
			this.numericUpDown_UploadWait = new NumericUpDown();
			this.button_OK = new Button();
			this.button_Cancel = new Button();
			this.folderBrowserDialog1 = new FolderBrowserDialog();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_RemovingDuration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_UploadWait)).BeginInit();
			this.groupBox_BasicSpec.SuspendLayout();
			this.SuspendLayout();
			// 
			// label_DataDir
			// 
			this.label_DataDir.Location = new Point(12, 12);
			this.label_DataDir.Name = "label_DataDir";
			this.label_DataDir.Size = new Size(200, 16);
			this.label_DataDir.Text = "データフォルダ";
			// 
			// textBox_DataDir
			// 
			this.textBox_DataDir.Location = new Point(14, 30);
			this.textBox_DataDir.Name = "textBox_DataDir";
			this.textBox_DataDir.Size = new Size(330, 19);
			this.textBox_DataDir.TabIndex = 0;
			// 
			// button_Browse
			// 
			this.button_Browse.Location = new Point(350, 28);
			this.button_Browse.Name = "button_Browse";
			this.button_Browse.Size = new Size(60, 23);
			this.button_Browse.TabIndex = 1;
			this.button_Browse.Text = "参照...";
			this.button_Browse.Click += new EventHandler(this.button_Browse_Click);
			// 
			// groupBox_BasicSpec
			// 
			this.groupBox_BasicSpec.Controls.Add(this.checkBox_CheckThumbnail);
			this.groupBox_BasicSpec.Controls.Add(this.checkBox_UseThumbnail);
			this.groupBox_BasicSpec.Controls.Add(this.checkBox_UseNewMultiScreen);
			this.groupBox_BasicSpec.Controls.Add(this.checkBox_UsePlatformPlayer);
			this.groupBox_BasicSpec.Controls.Add(this.checkBox_OpenGLMultiScreen);
			this.groupBox_BasicSpec.Controls.Add(this.checkBox_OpenGLTelopScreen);
			this.groupBox_BasicSpec.Controls.Add(this.label_RemovingDuration);
			this.groupBox_BasicSpec.Controls.Add(this.numericUpDown_RemovingDuration);
			this.groupBox_BasicSpec.Controls.Add(this.label_UploadWait);
			this.groupBox_BasicSpec.Controls.Add(this.numericUpDown_UploadWait);
			this.groupBox_BasicSpec.Location = new Point(12, 62);
			this.groupBox_BasicSpec.Name = "groupBox_BasicSpec";
			this.groupBox_BasicSpec.Size = new Size(398, 220);
			this.groupBox_BasicSpec.Text = "基本設定";
			// 
			// checkBox_CheckThumbnail
			// 
			this.checkBox_CheckThumbnail.Location = new Point(12, 20);
			this.checkBox_CheckThumbnail.Name = "checkBox_CheckThumbnail";
			this.checkBox_CheckThumbnail.Size = new Size(370, 20);
			this.checkBox_CheckThumbnail.TabIndex = 2;
			this.checkBox_CheckThumbnail.Text = "起動時にサムネールのないコンテンツを確認する";
			// 
			// checkBox_UseThumbnail
			// 
			this.checkBox_UseThumbnail.Location = new Point(12, 44);
			this.checkBox_UseThumbnail.Name = "checkBox_UseThumbnail";
			this.checkBox_UseThumbnail.Size = new Size(370, 20);
			this.checkBox_UseThumbnail.TabIndex = 3;
			this.checkBox_UseThumbnail.Text = "サムネールを表示する";
			// 
			// checkBox_UseNewMultiScreen
			// 
			this.checkBox_UseNewMultiScreen.Location = new Point(12, 68);
			this.checkBox_UseNewMultiScreen.Name = "checkBox_UseNewMultiScreen";
			this.checkBox_UseNewMultiScreen.Size = new Size(370, 20);
			this.checkBox_UseNewMultiScreen.TabIndex = 4;
			this.checkBox_UseNewMultiScreen.Text = "新しいマルチスクリーン（メディアプレーヤー）を使う";
			// 
			// checkBox_UsePlatformPlayer
			// 
			this.checkBox_UsePlatformPlayer.Location = new Point(12, 92);
			this.checkBox_UsePlatformPlayer.Name = "checkBox_UsePlatformPlayer";
			this.checkBox_UsePlatformPlayer.Size = new Size(370, 20);
			this.checkBox_UsePlatformPlayer.TabIndex = 5;
			this.checkBox_UsePlatformPlayer.Text = "プラットフォームのプレーヤーを使う";
			// 
			// checkBox_OpenGLMultiScreen
			// 
			this.checkBox_OpenGLMultiScreen.Location = new Point(12, 116);
			this.checkBox_OpenGLMultiScreen.Name = "checkBox_OpenGLMultiScreen";
			this.checkBox_OpenGLMultiScreen.Size = new Size(370, 20);
			this.checkBox_OpenGLMultiScreen.TabIndex = 6;
			this.checkBox_OpenGLMultiScreen.Text = "マルチスクリーンでOpenGLを使う";
			// 
			// checkBox_OpenGLTelopScreen
			// 
			this.checkBox_OpenGLTelopScreen.Location = new Point(12, 140);
			this.checkBox_OpenGLTelopScreen.Name = "checkBox_OpenGLTelopScreen";
			this.checkBox_OpenGLTelopScreen.Size = new Size(370, 20);
			this.checkBox_OpenGLTelopScreen.TabIndex = 7;
			this.checkBox_OpenGLTelopScreen.Text = "テロップスクリーンでOpenGLを使う";
			// 
			// label_RemovingDuration
			// 
			this.label_RemovingDuration.Location = new Point(12, 168);
			this.label_RemovingDuration.Name = "label_RemovingDuration";
			this.label_RemovingDuration.Size = new Size(260, 16);
			this.label_RemovingDuration.Text = "過去のスケジュールを読み込む日数";
			// 
			// numericUpDown_RemovingDuration
			// 
			this.numericUpDown_RemovingDuration.Location = new Point(280, 166);
			this.numericUpDown_RemovingDuration.Maximum = new decimal(new int[] { 3650, 0, 0, 0 });
			this.numericUpDown_RemovingDuration.Name = "numericUpDown_RemovingDuration";
			this.numericUpDown_RemovingDuration.Size = new Size(100, 19);
			this.numericUpDown_RemovingDuration.TabIndex = 8;
			// 
			// label_UploadWait
			// 
			this.label_UploadWait.Location = new Point(12, 194);
			this.label_UploadWait.Name = "label_UploadWait";
			this.label_UploadWait.Size = new Size(260, 16);
			this.label_UploadWait.Text = "アップロードの待ち時間（ミリ秒）";
			// 
			// numericUpDown_UploadWait
			// 
			this.numericUpDown_UploadWait.Location = new Point(280, 192);
			this.numericUpDown_UploadWait.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
			this.numericUpDown_UploadWait.Name = "numericUpDown_UploadWait";
			this.numericUpDown_UploadWait.Size = new Size(100, 19);
			this.numericUpDown_UploadWait.TabIndex = 9;
			// 
			// button_OK
			// 
			this.button_OK.Location = new Point(254, 292);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new Size(75, 23);
			this.button_OK.TabIndex = 10;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.Location = new Point(335, 292);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new Size(75, 23);
			this.button_Cancel.TabIndex = 11;
			this.button_Cancel.Text = "キャンセル";
			this.button_Cancel.Click += new EventHandler(this.button_Cancel_Click);
			// 
			// ConfigWindow
			// 
			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new Size(422, 327);
			this.Controls.Add(this.label_DataDir);
			this.Controls.Add(this.textBox_DataDir);
			this.Controls.Add(this.button_Browse);
			this.Controls.Add(this.groupBox_BasicSpec);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Cancel);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "ConfigWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "設定";
			this.Load += new EventHandler(this.ConfigWindow_Load);
			this.FormClosed += new FormClosedEventHandler(this.ConfigWindow_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_RemovingDuration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_UploadWait)).EndInit();
			this.groupBox_BasicSpec.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void ConfigWindow_Load( object sender, EventArgs e )
		{
			NsAuthor owner = this.Owner as NsAuthor;
			if( owner != null )
			{
				owner.UseWindowFlag.Config = true;
			}
			config = new Config();
			config.GetConfigAll();
			Config.BasicSpecInfo spec = config.BasicSpec;
			textBox_DataDir.Text = config.DataDir;
			checkBox_CheckThumbnail.Checked = spec.CheckThumbnail;
			checkBox_UseThumbnail.Checked = spec.UseThumbnail;
			checkBox_UseNewMultiScreen.Checked = spec.UseNewMultiScreen;
			checkBox_UsePlatformPlayer.Checked = spec.UsePlatformPlayer;
			checkBox_OpenGLMultiScreen.Checked = spec.OpenGLEnabledOnMultiScreen;
			checkBox_OpenGLTelopScreen.Checked = spec.OpenGLEnabledOnTelopScreen;
			// NumericUpDown.Value throws if given a value outside Minimum..Maximum, so stored
			// values are clamped first: a stored 5000 shows as 3650 and -3 as 0, and pressing OK
			// then saves the clamped value.
			numericUpDown_RemovingDuration.Value = Math.Max( 0, Math.Min( 3650, spec.RemovingDuration ) );
			numericUpDown_UploadWait.Value = Math.Max( 0, Math.Min( 10000, spec.UploadWait ) );
		}

		private void ConfigWindow_FormClosed( object sender, FormClosedEventArgs e )
		{
			NsAuthor owner = this.Owner as NsAuthor;
			if( owner == null )
			{
				return;
			}
			owner.UseWindowFlag.Config = false;
			owner.WindowHnd.Config = null;
			// スタートアップメニューから開いたときは、メニューに戻る
			if( sourceType == typeof( StartUpMenu ) && !owner.IsDisposed && !owner.Disposing )
			{
				owner.ShowStartUpMenu();
			}
		}

		private void button_Browse_Click( object sender, EventArgs e )
		{
			this.folderBrowserDialog1.Description = "データフォルダを選択してください。";
			// An empty or missing path is not passed to the dialog, so the dialog opens at its own
			// default.
			if( Directory.Exists( textBox_DataDir.Text ) )
			{
				this.folderBrowserDialog1.SelectedPath = textBox_DataDir.Text;
			}
			if( this.folderBrowserDialog1.ShowDialog( this ) == DialogResult.OK )
			{
				textBox_DataDir.Text = this.folderBrowserDialog1.SelectedPath;
			}
		}

		private void button_OK_Click( object sender, EventArgs e )
		{
			string dir = textBox_DataDir.Text.Trim();
			// The check runs on the trimmed text, so a path with stray spaces is accepted and
			// stored trimmed; the window stays open when the folder is missing.
			if( !Directory.Exists( dir ) )
			{
				MessageBox.Show( this, "データフォルダが存在しません。\r\n存在するフォルダを入力または選んでください。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop );
				return;
			}
			config.DataDir = dir;
			Config.BasicSpecInfo spec = config.BasicSpec;
			spec.CheckThumbnail = checkBox_CheckThumbnail.Checked;
			spec.UseThumbnail = checkBox_UseThumbnail.Checked;
			spec.UseNewMultiScreen = checkBox_UseNewMultiScreen.Checked;
			spec.UsePlatformPlayer = checkBox_UsePlatformPlayer.Checked;
			spec.OpenGLEnabledOnMultiScreen = checkBox_OpenGLMultiScreen.Checked;
			spec.OpenGLEnabledOnTelopScreen = checkBox_OpenGLTelopScreen.Checked;
			spec.RemovingDuration = (int)numericUpDown_RemovingDuration.Value;
			spec.UploadWait = (int)numericUpDown_UploadWait.Value;
			config.BasicSpec = spec;
			config.ShowDialog = true;
			// Saving comes before the folder check. If either returns false, the window stays open
			// and the owner is not updated, so the user can correct the folder and try again.
			if( !config.SaveConfigFile() || !config.CheckDataDir( true ) )
			{
				return;
			}
			NsAuthor owner = this.Owner as NsAuthor;
			if( owner != null )
			{
				owner.SetConfig( config );
			}
			this.Close();
		}

		private void button_Cancel_Click( object sender, EventArgs e )
		{
			this.Close();
		}
	}
}
