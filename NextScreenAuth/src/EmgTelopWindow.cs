/*
 * Edits the look of an emergency telop (text and background colours, font, scroll speed and step,
 * optional background image), previews it in a read-only text box, writes it as XML to a local
 * data folder and then copies it to a network share. The Load handler reads the settings into one
 * shared TelopObject, each control handler changes that object in memory, and only the "設定" button
 * saves it through SaveTelopConfig and WriteTelopInfo before ConnectServer and the file copies
 * send it. Load must run first, because it creates telop and sets dirName and fileName, which
 * every later path is built from. The form expects an NsAuthor MDI parent for centring and for
 * returning to the startup menu when it closes.
 */
namespace Ralvanex.NextScreen.NextScreenAuthor
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Xml;
	using System.IO;

	/// <summary>
	/// 緊急告知テロップの設定画面です。
	/// </summary>
	public class EmgTelopWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel_information;
		private System.Windows.Forms.Label Label_information;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button button_fontConfig;
		private System.Windows.Forms.NumericUpDown numericUpDown_wait;
		private System.Windows.Forms.Panel panel_fgColor;
		private System.Windows.Forms.Panel panel_bgColor;
		private System.Windows.Forms.NumericUpDown numericUpDown_step;
		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.FontDialog fontDialog1;
		private System.Windows.Forms.Button button_config;

		/// <summary>
		/// The settings being edited; null until Load runs, then changed by every handler and
		/// written out by SaveTelopConfig.
		/// </summary>
		private TelopObject telop;
		/// <summary>
		/// Set in Load; used both under the local data folder and under the upload share, so the
		/// same name is used in both places.
		/// </summary>
		private string fileName;
		private string dirName;
		private UploadInfo upload;
		private string uploadPath;
		/// <summary>
		/// Set by SaveTelopConfig and read by button_config_Click as the source of the copy to the
		/// share.
		/// </summary>
		private string outputFile;
		/// <summary>
		/// Full local path of the background image; set in Load and again whenever an image is
		/// picked.
		/// </summary>
		private string outputImageFile;
		private System.Windows.Forms.CheckBox checkBox_bgImage;
		private System.Windows.Forms.Button button_image;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only the controls are built here; no settings are read until the Load event.
		/// </summary>
		public EmgTelopWindow()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// Each NumericUpDown gets its Value before its ValueChanged handler is attached. This
		/// keeps the handlers, which write into telop while it is still null, from running during
		/// construction. The starting values 10, 5 and black are replaced in Load.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmgTelopWindow));
			this.panel_information = new System.Windows.Forms.Panel();
			this.Label_information = new System.Windows.Forms.Label();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.button_fontConfig = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.numericUpDown_step = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.numericUpDown_wait = new System.Windows.Forms.NumericUpDown();
			this.button_cancel = new System.Windows.Forms.Button();
			this.button_config = new System.Windows.Forms.Button();
			this.panel_fgColor = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.panel_bgColor = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.fontDialog1 = new System.Windows.Forms.FontDialog();
			this.checkBox_bgImage = new System.Windows.Forms.CheckBox();
			this.button_image = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.panel_information.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_step)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_wait)).BeginInit();
			this.SuspendLayout();
			// 
			// panel_information
			// 
			this.panel_information.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel_information.BackColor = System.Drawing.Color.White;
			this.panel_information.Controls.Add(this.Label_information);
			this.panel_information.Location = new System.Drawing.Point(0, 0);
			this.panel_information.Name = "panel_information";
			this.panel_information.Size = new System.Drawing.Size(500, 48);
			this.panel_information.TabIndex = 0;
			// 
			// Label_information
			// 
			this.Label_information.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.Label_information.Location = new System.Drawing.Point(8, 8);
			this.Label_information.Name = "Label_information";
			this.Label_information.Size = new System.Drawing.Size(472, 24);
			this.Label_information.TabIndex = 0;
			this.Label_information.Text = "ここではテロップの文字色、背景色などの設定を行います。文字列の入力はWebインターフ" +
				"ェースを介して行ってください。";
			// 
			// richTextBox1
			// 
			this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.richTextBox1.Location = new System.Drawing.Point(0, 56);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.Size = new System.Drawing.Size(493, 120);
			this.richTextBox1.TabIndex = 1;
			this.richTextBox1.Text = "これはサンプルです。実際はWebインターフェースで設定した文字列が表示されます。";
			// 
			// button_fontConfig
			// 
			this.button_fontConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_fontConfig.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.button_fontConfig.Location = new System.Drawing.Point(200, 186);
			this.button_fontConfig.Name = "button_fontConfig";
			this.button_fontConfig.Size = new System.Drawing.Size(104, 23);
			this.button_fontConfig.TabIndex = 15;
			this.button_fontConfig.Text = "フォントの設定";
			this.button_fontConfig.Click += new System.EventHandler(this.button_fontConfig_Click);
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label3.Location = new System.Drawing.Point(120, 232);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 14;
			this.label3.Text = "移動距離";
			// 
			// numericUpDown_step
			// 
			this.numericUpDown_step.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.numericUpDown_step.Location = new System.Drawing.Point(176, 230);
			this.numericUpDown_step.Minimum = new System.Decimal(new int[] {
																			   1,
																			   0,
																			   0,
																			   0});
			this.numericUpDown_step.Name = "numericUpDown_step";
			this.numericUpDown_step.Size = new System.Drawing.Size(48, 19);
			this.numericUpDown_step.TabIndex = 13;
			this.numericUpDown_step.Value = new System.Decimal(new int[] {
																			 5,
																			 0,
																			 0,
																			 0});
			this.numericUpDown_step.ValueChanged += new System.EventHandler(this.numericUpDown_step_ValueChanged);
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label4.Location = new System.Drawing.Point(16, 232);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(32, 16);
			this.label4.TabIndex = 12;
			this.label4.Text = "速度";
			// 
			// numericUpDown_wait
			// 
			this.numericUpDown_wait.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.numericUpDown_wait.Location = new System.Drawing.Point(48, 230);
			this.numericUpDown_wait.Maximum = new System.Decimal(new int[] {
																			   1000,
																			   0,
																			   0,
																			   0});
			this.numericUpDown_wait.Name = "numericUpDown_wait";
			this.numericUpDown_wait.Size = new System.Drawing.Size(56, 19);
			this.numericUpDown_wait.TabIndex = 11;
			this.numericUpDown_wait.Value = new System.Decimal(new int[] {
																			 10,
																			 0,
																			 0,
																			 0});
			this.numericUpDown_wait.ValueChanged += new System.EventHandler(this.numericUpDown_wait_ValueChanged);
			// 
			// button_cancel
			// 
			this.button_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_cancel.Location = new System.Drawing.Point(408, 240);
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.Size = new System.Drawing.Size(75, 23);
			this.button_cancel.TabIndex = 10;
			this.button_cancel.Text = "キャンセル";
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// button_config
			// 
			this.button_config.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_config.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_config.Location = new System.Drawing.Point(328, 240);
			this.button_config.Name = "button_config";
			this.button_config.Size = new System.Drawing.Size(75, 23);
			this.button_config.TabIndex = 9;
			this.button_config.Text = "設定";
			this.button_config.Click += new System.EventHandler(this.button_config_Click);
			// 
			// panel_fgColor
			// 
			this.panel_fgColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.panel_fgColor.BackColor = System.Drawing.Color.Black;
			this.panel_fgColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_fgColor.Location = new System.Drawing.Point(152, 190);
			this.panel_fgColor.Name = "panel_fgColor";
			this.panel_fgColor.Size = new System.Drawing.Size(36, 16);
			this.panel_fgColor.TabIndex = 19;
			this.panel_fgColor.Click += new System.EventHandler(this.panel_fgColor_Click);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.Location = new System.Drawing.Point(104, 192);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 18;
			this.label1.Text = "文字色";
			// 
			// panel_bgColor
			// 
			this.panel_bgColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.panel_bgColor.BackColor = System.Drawing.Color.Black;
			this.panel_bgColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_bgColor.Location = new System.Drawing.Point(54, 190);
			this.panel_bgColor.Name = "panel_bgColor";
			this.panel_bgColor.Size = new System.Drawing.Size(36, 16);
			this.panel_bgColor.TabIndex = 17;
			this.panel_bgColor.Click += new System.EventHandler(this.panel_bgColor_Click);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.Location = new System.Drawing.Point(8, 192);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 16;
			this.label2.Text = "背景色";
			// 
			// fontDialog1
			// 
			this.fontDialog1.ShowEffects = false;
			// 
			// checkBox_bgImage
			// 
			this.checkBox_bgImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.checkBox_bgImage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox_bgImage.Location = new System.Drawing.Point(328, 184);
			this.checkBox_bgImage.Name = "checkBox_bgImage";
			this.checkBox_bgImage.Size = new System.Drawing.Size(112, 24);
			this.checkBox_bgImage.TabIndex = 20;
			this.checkBox_bgImage.Text = "背景画像の使用";
			this.checkBox_bgImage.CheckedChanged += new System.EventHandler(this.checkBox_bgImage_CheckedChanged);
			// 
			// button_image
			// 
			this.button_image.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_image.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.button_image.Location = new System.Drawing.Point(328, 208);
			this.button_image.Name = "button_image";
			this.button_image.Size = new System.Drawing.Size(152, 23);
			this.button_image.TabIndex = 21;
			this.button_image.Text = "....";
			this.button_image.Click += new System.EventHandler(this.button_image_Click);
			// 
			// EmgTelopWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(492, 273);
			this.Controls.Add(this.button_image);
			this.Controls.Add(this.checkBox_bgImage);
			this.Controls.Add(this.panel_fgColor);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.panel_bgColor);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.button_fontConfig);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.numericUpDown_step);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.numericUpDown_wait);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.button_config);
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.panel_information);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EmgTelopWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "緊急告知テロップ画面の設定";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EmgTelopWindow_Closing);
			this.Load += new System.EventHandler(this.EmgTelopWindow_Load);
			this.panel_information.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_step)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_wait)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void EmgTelopWindow_Load(object sender, System.EventArgs e)
		{
			// Every path in the form is built from these two names, so they must be set before any
			// handler runs.
			dirName  = "emgtelop";
			fileName = "emgTelop.conf";
			AppConfig appConfig = new AppConfig();
			appConfig.GetConfig();
			telop = new TelopObject();
			// With a dataDir of C:\data this reads C:\data\emgtelop\emgTelop.conf.
			telop.GetFromFile(appConfig.dataDir + "\\" + dirName + "\\" + fileName);
			// GetFromFile only loads the file. MoveToNext has to run before the fields below are
			// read.
			telop.MoveToNext();
			// NumericUpDown throws if the value is outside its range: wait must be 0 to 1000 and
			// step 1 to 100. Setting Value also raises ValueChanged, which writes the same number
			// back into telop.
			numericUpDown_wait.Value = telop.wait;
			numericUpDown_step.Value = telop.step;
			// FromHtml accepts the colour names or "#RRGGBB" strings that the colour handlers save
			// with ToHtml.
			panel_bgColor.BackColor = ColorTranslator.FromHtml(telop.bgcolor);
			panel_fgColor.BackColor = ColorTranslator.FromHtml(telop.fgcolor);
			// The preview uses the same colours as the two swatches, so it shows the telop as
			// configured.
			richTextBox1.BackColor  = ColorTranslator.FromHtml(telop.bgcolor);
			richTextBox1.ForeColor  = ColorTranslator.FromHtml(telop.fgcolor);
			// Setting Checked raises CheckedChanged when the value changes, and that handler also
			// sets telop.transparent and the button text. The next line sets the text again so it
			// is right even when no event fires.
			checkBox_bgImage.Checked = telop.transparent;
			button_image.Text = (telop.transparent) ? telop.image : "....";
			// The image path always points into the local data folder, because button_image_Click
			// copies images there first.
			outputImageFile = appConfig.dataDir + "\\" + dirName + "\\" + telop.image;

			// Flags are combined with |, so bold and italic together give Bold|Italic.
			// button_fontConfig_Click builds the style the same way.
			FontStyle style = FontStyle.Regular;
			if(telop.bold){
				style = style | FontStyle.Bold;
			}
			if(telop.italic){
				style = style | FontStyle.Italic;
			}
			// The size is in points, the default unit of this Font constructor.
			Font font = new Font(telop.fontname, telop.fontsize, style);
			richTextBox1.Font = font;

			//自分をMDIコンテナの中央に表示する
			Size aSize = ((NsAuthor)MdiParent).ClientSize;
			// A client area of 800x600 with a 500x300 form gives (150,150). The result is negative
			// if the form is larger than the parent.
			int x      = (aSize.Width - this.Width)/2;
			int y      = (aSize.Height - this.Height)/2;
			// The form is placed inside the parent's client area, not on the screen.
			this.Location = new Point(x, y);
			this.Refresh();
		}

		/// <summary>
		/// Both the cancel button and a finished send call Close, which runs this handler. e.Cancel
		/// is never set, so closing always goes ahead and control returns to the NsAuthor startup
		/// menu.
		/// </summary>
		private void EmgTelopWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//スタートアップメニューを表示する
 			((NsAuthor)MdiParent).ShowStartUpMenu();
			// The form disposes itself while closing, so it cannot be shown again after Close.
			Dispose();
		}

		private void button_cancel_Click(object sender, System.EventArgs e)
		{
			// Edits since the last send are lost, because telop is only in memory and only
			// button_config_Click saves it.
			Close();
		}

		private void panel_bgColor_Click(object sender, System.EventArgs e)
		{
			// colorDialog1 is shared by both swatches and is not preset, so it opens on the colour
			// picked last in either swatch.
			DialogResult result = colorDialog1.ShowDialog();
			// On Cancel, telop and the preview keep their colours.
			if( DialogResult.OK == result ) {
				panel_bgColor.BackColor = colorDialog1.Color;
				richTextBox1.BackColor  = colorDialog1.Color;
				// ToHtml gives a colour name or "#RRGGBB". The Load handler reads this back with
				// FromHtml.
				telop.bgcolor           = ColorTranslator.ToHtml(colorDialog1.Color);
			}
		}

		private void panel_fgColor_Click(object sender, System.EventArgs e)
		{
			// Same steps as the background handler, but for the text colour and the preview's
			// ForeColor.
			DialogResult result = colorDialog1.ShowDialog();
			if( DialogResult.OK == result ) {
				panel_fgColor.BackColor = colorDialog1.Color;
				richTextBox1.ForeColor  = colorDialog1.Color;
				telop.fgcolor            = ColorTranslator.ToHtml(colorDialog1.Color);

			}
		}

		private void button_fontConfig_Click(object sender, System.EventArgs e)
		{
			FontStyle style = FontStyle.Regular;
			if(telop.bold){
				style = style | FontStyle.Bold;
			}
			if(telop.italic){
				style = style | FontStyle.Italic;
			}
			// This builds the current font from telop so the dialog opens with it already
			// selected.
			Font font = new Font(telop.fontname, telop.fontsize, style);
			fontDialog1.Font = font;
			DialogResult result = fontDialog1.ShowDialog();
			if( DialogResult.OK == result ) {
				// The preview takes fontDialog1.Font, not the local font, which is disposed below.
				richTextBox1.Font = fontDialog1.Font;
				telop.fontname = fontDialog1.Font.Name;
				// The size, bold and italic are stored separately, so Load and WriteTelopInfo can
				// build the font again.
				telop.fontsize = fontDialog1.Font.Size;
				telop.bold     = fontDialog1.Font.Bold;
				telop.italic   = fontDialog1.Font.Italic;
			}
			font.Dispose();
		}

		/// <summary>
		/// This writes the settings XML to the local data folder and sets outputFile for the
		/// upload. It returns false after showing an error message, and no file is written in that
		/// case.
		/// </summary>
		private bool SaveTelopConfig()
		{
			//設定ファイルに書き込む（ファイルがない場合は新しく作る）
			AppConfig appConfig = new AppConfig();
			appConfig.GetConfig();
			// For example, C:\data\emgtelop; the directory is created only when it is missing.
			string dir = appConfig.dataDir + "\\" + dirName;
			if(!Directory.Exists(dir)){
				try{
					Directory.CreateDirectory(dir);
				}catch{
					MessageBox.Show("保存できませんでした。（001）","エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return false;
				}
			}
			// outputFile is assigned before the write. Callers only use it after this method
			// returns true.
			outputFile = dir + "\\" + fileName;

			//フォント、文字色、背景色、ウエイト、移動距離、文字サイズ、背景を透明にしているかが含まれるが、
			//ここではテロップの文字列は設定できない。
			//Webインターフェースを使用する。
			// The image name is written only while a background image is in use. Otherwise the
			// attribute is empty.
			string image       = (telop.transparent) ? telop.image : "";
			// The checkbox is on but no image has been picked, so a background with no image is
			// refused.
			if(telop.transparent && string.IsNullOrEmpty(image)){
				MessageBox.Show("画像が選択されていません。","エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
			//ここからは設定できませんの注意文
			string Text = "ここでは設定できません。Webインターフェースを利用してください。";

			//上書き保存できなかったときの処理
			FileAttributes attribute;
			// The read-only flag is cleared first, because the XmlTextWriter constructor below
			// cannot open a read-only file.
			if(File.Exists(outputFile)){
				attribute = File.GetAttributes(outputFile);
				// Only the ReadOnly bit is cleared and the other flags stay: ReadOnly|Archive
				// becomes Archive.
				if( (attribute & FileAttributes.ReadOnly) > 0 ){
					File.SetAttributes(outputFile, attribute & (~FileAttributes.ReadOnly));
				}
			}

			XmlTextWriter writer = null;
			try{
				// This constructor creates the file or truncates an existing one, and
				// Encoding.UTF8 writes a byte order mark first.
				writer = new XmlTextWriter(outputFile, System.Text.Encoding.UTF8);
				WriteTelopInfo(writer, telop, image, new string[] { Text });
			}catch{
				if(writer != null) writer.Close();	//これがないとファイルが消える
				MessageBox.Show("保存できませんでした。（002）","エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}

			writer.Flush();
			writer.Close();

			return true;
		}

		/// <summary>
		/// テロップを telopinfo 形式で書きます（EditText も使います）。lines の1行が1つの text 要素になり、
		/// 文字の設定は telop のものをすべての行に使います。image は背景画像の名前です。
		/// </summary>
		internal static void WriteTelopInfo(XmlTextWriter writer, TelopObject telop, string image, string[] lines)
		{
			// The output has the form <NextScreen><telopinfo wait="10" step="5"><text
			// …>line</text>…</telopinfo></NextScreen>.
			writer.Formatting = Formatting.Indented;
			// Passing true writes standalone="yes" in the XML declaration.
			writer.WriteStartDocument(true);
			writer.WriteStartElement("NextScreen");

			writer.WriteStartElement("telopinfo");
			writer.WriteAttributeString("wait", telop.wait.ToString());
			writer.WriteAttributeString("step", telop.step.ToString());

			// Every line gets a full set of attributes. An empty array leaves telopinfo with no
			// text elements.
			foreach(string line in lines){
				writer.WriteStartElement("text");
				writer.WriteAttributeString("fontsize", telop.fontsize.ToString());
				writer.WriteAttributeString("fgcolor", telop.fgcolor);
				writer.WriteAttributeString("bgcolor", telop.bgcolor); 
				writer.WriteAttributeString("fontname",  telop.fontname);
				writer.WriteAttributeString("bold",      (telop.bold)   ? "true" : "false"); 
				writer.WriteAttributeString("italic",    (telop.italic) ? "true" : "false"); 
				writer.WriteAttributeString("transparent", (telop.transparent) ? "true" : "false"); 
				writer.WriteAttributeString("image",     image); 
				// TelopObject は antialias がなければ true、playingDirection がなければ前の text 要素の値として読む
				if(!telop.antialias){
					writer.WriteAttributeString("antialias", "false");
				}
				// The attribute is left out when GetString returns an empty string.
				string direction = Direction.GetString(telop.playingDirections);
				if(direction != string.Empty){
					writer.WriteAttributeString("playingDirection", direction);
				}
				// WriteString escapes characters such as < and & in the line.
				writer.WriteString(line);
				writer.WriteEndElement();
			}

			// This closes telopinfo, and the next call closes NextScreen.
			writer.WriteEndElement();

			writer.WriteEndElement();
			writer.WriteEndDocument();
		}
		/// <summary>
		/// The order of steps is: save locally, confirm with the user, connect to the share, create
		/// the emgtelop folder there, copy the files, report, then close. Any failure stops the
		/// chain after showing its message.
		/// </summary>
		private void button_config_Click(object sender, System.EventArgs e)
		{
			//指定された設定を第一階層対応ファイルに転送し登録（存在しない場合は新しく作る）
			//第一階層に対応ファイルがなければ作成する。
			//EmgTelop.confがなければ作成する。
			//すでに存在していれば上書きする。
			if(!SaveTelopConfig()){
				return;
			}

			// The user can still cancel here. The local file is already saved at this point, so
			// only the upload is skipped.
			string title   = "NextScreen Viewerへの接続";
			string message = "NextScreen Viewerへ接続します。\r\n接続には時間がかかることがあります。\r\n\r\n※変更された設定はViewerを再起動したときに反映されます。";
			DialogResult result = MessageBox.Show(message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
			if(result == DialogResult.Cancel){
				return;
			}

			//設定ファイルからアップロード地点を取得
			if(!ConnectServer()){
				return;
			}

			//サーバーの決まった場所にデータをアップロードする
			//第一階層のフォルダがなければ作成する
			string dir = uploadPath + "\\" + dirName;
			if(!Directory.Exists(dir)){
				try{
					Directory.CreateDirectory(dir);
				}catch{
					MessageBox.Show("送信できませんでした。（001）","エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return;
				}
			}

			//すでにファイルがあれば上書きする
			string outOfEmgTelopFile  = dir + "\\" + fileName;
			// telop.image is kept even when the checkbox is off. It is copied only while the
			// checkbox is checked.
			string outOfImageFile     = dir + "\\" + telop.image;
			try{
				//ファイルのコピー
				File.Copy(outputFile, outOfEmgTelopFile, true);
				// This uses the checkbox instead of telop.transparent; the CheckedChanged handler
				// keeps the two equal.
				if(checkBox_bgImage.Checked){
					File.Copy(outputImageFile, outOfImageFile, true);
				}
			}catch{
				// The configuration file is copied first, so if only the image copy fails, the new
				// configuration is already on the share.
				MessageBox.Show("送信できませんでした。（002）","エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}

			title   = "送信完了";
			message = "緊急告知テロップの設定を送信しました。";
			MessageBox.Show(message ,title ,MessageBoxButtons.OK, MessageBoxIcon.Information);
			// Closing here runs the Closing handler, which shows the startup menu and disposes the
			// form.
			Close();
		}
		/// <summary>
		/// Sets upload and uploadPath for button_config_Click and returns true only if the share
		/// directory can be reached after the optional connect.
		/// </summary>
		private bool ConnectServer()
		{
			// UploadInfo is loaded again on every send, so each attempt uses the current upload
			// settings.
			upload = new UploadInfo();
			upload.GetFromXml();
			upload.MoveToNext();
			// Address "host" and Dir "share" give \\host\share.
			uploadPath = @"\\" + upload.Address + @"\" + upload.Dir;

			// Exists is read here, before any connection, so a share that can already be reached
			// skips ConnectFileServer.
			DirectoryInfo dinfo = new DirectoryInfo(uploadPath);
			string msg = "";
			// The code connects only when the share cannot be reached yet. An existing session is
			// reused.
			if(!dinfo.Exists){
				msg = Net.ConnectFileServer(upload.Address, upload.Dir, upload.User, upload.Password, false);
				// DirectoryInfo caches Exists, so Refresh is needed to see the share after
				// connecting.
				dinfo.Refresh();
			}

			// msg holds the text returned by ConnectFileServer. It stays empty when no connection
			// was attempted.
			if(!dinfo.Exists){
				MessageBox.Show(  "NextScreen Viewerへの接続に失敗しました。\r\n"
								+ "ネットワークへ接続されているかどうか確認してください。\r\n"
								+ "また、ネットワークアドレス、共有フォルダ名、ユーザー名、およびパスワードの設定を確認してください。\r\n"
								+  msg
								, "接続エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;

		}

		private void button_image_Click(object sender, System.EventArgs e)
		{
			// The filter lists both lowercase and uppercase extensions.
			string strFilter = "画像ファイル(*.jpg;*.bmp;*.png;*.gif)|*.jpg;*.JPG;*.bmp;*.BMP;*.png;*.PNG;*.gif;*.GIF";
			AppConfig appConfig = new AppConfig();
			appConfig.GetConfig();
			string dir = appConfig.dataDir + "\\" + dirName;
			openFileDialog1.Filter = strFilter;
			openFileDialog1.InitialDirectory = dir;
			if(openFileDialog1.ShowDialog() == DialogResult.OK){
				string selectFile = openFileDialog1.FileName;
				FileInfo finfo    = new FileInfo(selectFile);
				// This local fileName hides the field of the same name, so in this method it is
				// the image's name, not the configuration file's.
				string fileName   = finfo.Name;

				//選択した画像がdataフォルダになければコピーする
				if(finfo.DirectoryName != Path.GetFullPath(dir)){
					// 設定の保存より前でも、コピー先のフォルダを用意する
					Directory.CreateDirectory(dir);
					//ファイルを別のフォルダに移動する場合は同じ名前のファイルが存在したら確認アラートを出す
					if(File.Exists(dir + "\\" + fileName)){
						string title   = "確認";
						string message = fileName + "と同じ名前のファイルが存在します。\r\n上書きしますか？";
						DialogResult result = MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						if(result == DialogResult.No){
							// Answering No leaves the current image setting unchanged.
							return;
						}
					}
					// This is reached only when there is no name clash or the user agreed to
					// overwrite.
					File.Copy(selectFile, dir + "\\" + fileName, true);
				}
				// Only the bare file name is stored and later written to the XML, so the image
				// must sit next to the configuration file.
				telop.image  = fileName;
				// outputImageFile always points at the copy in the data folder, never at the
				// original file the user picked.
				outputImageFile = dir + "\\" + fileName;
				button_image.Text = fileName;
				button_image.Refresh();
			}
		}

		/// <summary>
		/// Also raised by Load when the loaded transparent value differs from the checkbox's
		/// current state.
		/// </summary>
		private void checkBox_bgImage_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unchecking keeps telop.image, so checking again restores the last chosen image.
			if(!checkBox_bgImage.Checked){
				button_image.Text = "....";
				button_image.Refresh();
				telop.transparent = false;
			}else{
				button_image.Text = telop.image;
				button_image.Refresh();
				telop.transparent = true;
			}

		}

		private void numericUpDown_wait_ValueChanged(object sender, System.EventArgs e)
		{
			// Neither control allows decimal places, so the cast never drops a fraction.
			telop.wait = (int)((NumericUpDown)sender).Value;
		}

		/// <summary>
		/// The step control's minimum is 1, so telop.step is never 0 here.
		/// </summary>
		private void numericUpDown_step_ValueChanged(object sender, System.EventArgs e)
		{
			telop.step = (int)((NumericUpDown)sender).Value;
		}
	}
}
