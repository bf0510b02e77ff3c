/*
 * Collects a stage name, width, height and background colour, and on OK writes a new stage XML
 * file with an empty layout under the data directory's stage folder, then has the MDI parent
 * display it. The StageInfo held in stage is created on Load, filled from the controls in the OK
 * handler, and read by NewStageFile when it writes the stage element's attributes. The name must
 * pass HasInvalidChar, gets an .xml suffix if it lacks one, and is refused if that file already
 * exists. OK and Cancel both clear the parent's newStageWinFlag and dispose the dialog instead of
 * returning a DialogResult.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;


namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// Dialog that creates a new, empty stage layout file under the data folder's stage directory
	/// and opens it in the MDI parent, which must be an NsAuthor.
	/// </summary>
	public class DialogInputStageName : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set by the caller before the dialog is shown; when true, a successful OK also disposes
		/// the parent's selectStageHandle window.
		/// </summary>
		public bool callFromSelectStage = false;
		
		/// <summary>
		/// Null until Load runs; only the OK handler and NewStageFile use it.
		/// </summary>
		private StageInfo stage;

		private System.Windows.Forms.Panel panel_explanation;
		private System.Windows.Forms.Label label_explanation;
		private System.Windows.Forms.GroupBox groupBox_line;
		private System.Windows.Forms.TextBox textBox_name;
		private System.Windows.Forms.Label label_notice;
		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Label label_name;
		private System.Windows.Forms.NumericUpDown numericUpDown_width;
		private System.Windows.Forms.Label label_width;
		private System.Windows.Forms.Label label_height;
		private System.Windows.Forms.NumericUpDown numericUpDown_height;
		private System.Windows.Forms.Panel panel_bgcolor;
		private System.Windows.Forms.Label label_bgcolor;
		private System.Windows.Forms.ColorDialog colorDialog1;

		public DialogInputStageName()
		{
			InitializeComponent();
			// Mono は数値欄を上下ボタンの下まで広げ、右寄せの数字が隠れるため、数値欄をボタンの横に並べ直す
			foreach (Control updown in new Control[] { numericUpDown_width, numericUpDown_height }) updown.Controls[1].BringToFront();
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
		///  デザイナ サポートに必要なメソッドです。このメソッドの内容は
		///  コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogInputStageName));
			this.panel_explanation = new System.Windows.Forms.Panel();
			this.label_explanation = new System.Windows.Forms.Label();
			this.groupBox_line = new System.Windows.Forms.GroupBox();
			this.textBox_name = new System.Windows.Forms.TextBox();
			this.label_notice = new System.Windows.Forms.Label();
			this.button_cancel = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.label_name = new System.Windows.Forms.Label();
			this.numericUpDown_width = new System.Windows.Forms.NumericUpDown();
			this.label_width = new System.Windows.Forms.Label();
			this.label_height = new System.Windows.Forms.Label();
			this.numericUpDown_height = new System.Windows.Forms.NumericUpDown();
			this.panel_bgcolor = new System.Windows.Forms.Panel();
			this.label_bgcolor = new System.Windows.Forms.Label();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.panel_explanation.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_width)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_height)).BeginInit();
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
			this.label_explanation.Text = "新しいステージを作ります。";
			// 
			// groupBox_line
			// 
			this.groupBox_line.Location = new System.Drawing.Point(-1, 32);
			this.groupBox_line.Name = "groupBox_line";
			this.groupBox_line.Size = new System.Drawing.Size(362, 2);
			this.groupBox_line.TabIndex = 7;
			this.groupBox_line.TabStop = false;
			// 
			// textBox_name
			// 
			this.textBox_name.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.textBox_name.Location = new System.Drawing.Point(64, 40);
			this.textBox_name.MaxLength = 250;
			this.textBox_name.Name = "textBox_name";
			this.textBox_name.Size = new System.Drawing.Size(288, 19);
			this.textBox_name.TabIndex = 8;
			this.textBox_name.Text = "Stage";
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
			// button_cancel
			// 
			this.button_cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_cancel.Location = new System.Drawing.Point(184, 144);
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.Size = new System.Drawing.Size(75, 23);
			this.button_cancel.TabIndex = 11;
			this.button_cancel.Text = "キャンセル";
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// button_OK
			// 
			this.button_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_OK.Location = new System.Drawing.Point(96, 144);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 10;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// label_name
			// 
			this.label_name.Location = new System.Drawing.Point(8, 44);
			this.label_name.Name = "label_name";
			this.label_name.Size = new System.Drawing.Size(56, 16);
			this.label_name.TabIndex = 12;
			this.label_name.Text = "ステージ名";
			// 
			// numericUpDown_width
			// 
			this.numericUpDown_width.Location = new System.Drawing.Point(64, 96);
			this.numericUpDown_width.Maximum = new decimal(new int[] {
																		 1410065407,
																		 2,
																		 0,
																		 0});
			this.numericUpDown_width.Minimum = new decimal(new int[] {
																		 2,
																		 0,
																		 0,
																		 0});
			this.numericUpDown_width.Name = "numericUpDown_width";
			this.numericUpDown_width.Size = new System.Drawing.Size(56, 19);
			this.numericUpDown_width.TabIndex = 13;
			this.numericUpDown_width.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDown_width.Value = new decimal(new int[] {
																	   800,
																	   0,
																	   0,
																	   0});
			// 
			// label_width
			// 
			this.label_width.Location = new System.Drawing.Point(32, 100);
			this.label_width.Name = "label_width";
			this.label_width.Size = new System.Drawing.Size(32, 16);
			this.label_width.TabIndex = 14;
			this.label_width.Text = "横幅";
			this.label_width.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label_height
			// 
			this.label_height.Location = new System.Drawing.Point(136, 100);
			this.label_height.Name = "label_height";
			this.label_height.Size = new System.Drawing.Size(32, 16);
			this.label_height.TabIndex = 16;
			this.label_height.Text = "高さ";
			this.label_height.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// numericUpDown_height
			// 
			this.numericUpDown_height.Location = new System.Drawing.Point(168, 96);
			this.numericUpDown_height.Maximum = new decimal(new int[] {
																		  1410065407,
																		  2,
																		  0,
																		  0});
			this.numericUpDown_height.Minimum = new decimal(new int[] {
																		  2,
																		  0,
																		  0,
																		  0});
			this.numericUpDown_height.Name = "numericUpDown_height";
			this.numericUpDown_height.Size = new System.Drawing.Size(56, 19);
			this.numericUpDown_height.TabIndex = 15;
			this.numericUpDown_height.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDown_height.Value = new decimal(new int[] {
																		600,
																		0,
																		0,
																		0});
			// 
			// panel_bgcolor
			// 
			this.panel_bgcolor.BackColor = System.Drawing.Color.MidnightBlue;
			this.panel_bgcolor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_bgcolor.Location = new System.Drawing.Point(296, 96);
			this.panel_bgcolor.Name = "panel_bgcolor";
			this.panel_bgcolor.Size = new System.Drawing.Size(48, 16);
			this.panel_bgcolor.TabIndex = 17;
			this.panel_bgcolor.Click += new System.EventHandler(this.panel_bgcolor_Click);
			// 
			// label_bgcolor
			// 
			this.label_bgcolor.Location = new System.Drawing.Point(240, 100);
			this.label_bgcolor.Name = "label_bgcolor";
			this.label_bgcolor.Size = new System.Drawing.Size(48, 16);
			this.label_bgcolor.TabIndex = 18;
			this.label_bgcolor.Text = "背景色";
			this.label_bgcolor.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// DialogInputStageName
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(360, 175);
			this.Controls.Add(this.label_bgcolor);
			this.Controls.Add(this.panel_bgcolor);
			this.Controls.Add(this.label_height);
			this.Controls.Add(this.numericUpDown_height);
			this.Controls.Add(this.label_width);
			this.Controls.Add(this.numericUpDown_width);
			this.Controls.Add(this.label_name);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.label_notice);
			this.Controls.Add(this.textBox_name);
			this.Controls.Add(this.groupBox_line);
			this.Controls.Add(this.panel_explanation);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(300, 200);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogInputStageName";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "新規ステージ";
			this.Load += new System.EventHandler(this.DialogInputStageName_Load);
			this.panel_explanation.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_width)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_height)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// ＯＫボタンのクリック
		/// </summary>
		private void button_OK_Click(object sender, System.EventArgs e)
		{
			// 入力されたデータでStageInfoを作る
			stage.Width = (int)numericUpDown_width.Value;
			// The decimal values are cast to int, and the up-down minimum of 2 keeps both sizes
			// positive.
			stage.Height = (int)numericUpDown_height.Value;
			// ToHtml gives a name for a named colour, so the default MidnightBlue is written as
			// "MidnightBlue", while a custom colour comes out as hex such as "#191970".
			stage.BgColor = ColorTranslator.ToHtml(panel_bgcolor.BackColor);

			// 入力をチェック&整形して保存
			AppConfig appConfig = new AppConfig();
			// Loaded here only to supply the data directory for the existence check below.
			appConfig.GetConfig();

			string stageName = textBox_name.Text;
			// HasInvalidChar has already shown its message box, so the handler just selects the
			// text for retyping and leaves the dialog open.
			if(HasInvalidChar(stageName, "ステージ"))
			{
				textBox_name.SelectAll();
				this.Refresh();
				return;
			}

			// Only an all-lower or all-upper extension is kept, so "a.Xml" becomes "a.Xml.xml".
			if(!System.Text.RegularExpressions.Regex.IsMatch(stageName, "\\.xml$|\\.XML$"))
			{
				// ".xml"を付加
				if(stageName.Length > 252)
				{
					stageName.Remove(253, 4);
				}
				// For example, "Stage" becomes "Stage.xml", while "Stage.xml" is kept as it is.
				stageName = stageName + ".xml";
			}

			// A clash only shows a warning and returns, so the dialog stays open and the user can
			// try another name.
			if(File.Exists(appConfig.dataDir + @"\stage\" + stageName))
			{
				System.Windows.Forms.MessageBox.Show(stageName + "はすでに存在しています。別の名前を指定してください。");
				return;
			}

			// The file must exist before currentStageFile is set and ShowStage opens it.
			NewStageFile(stageName);	// 新規ファイル作成
			((NsAuthor)this.MdiParent).currentStageFile = stageName;
			((NsAuthor)this.MdiParent).ShowStage();


			((NsAuthor)this.MdiParent).newStageWinFlag = false;
			// When opened from the stage selector, that window is closed too, because the new
			// stage replaces the selection.
			if(callFromSelectStage)
			{
				((NsAuthor)this.MdiParent).selectStageHandle.Dispose();
			}
			this.Dispose();
			
			return;
		}

		/// <summary>
		/// 名前が空か使えない文字があれば、kind（「ステージ」など）の名前のメッセージを出して true を返します。
		/// </summary>
		internal static bool HasInvalidChar(string name, string kind)
		{
			// 空の名前と、英数字・ピリオド・下線・ハイフン以外の文字を含む名前は使えない
			if(name == string.Empty)
			{
				System.Windows.Forms.MessageBox.Show(kind + "名を入力してください。", "入力エラー", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return true;
			}
			// The period is allowed so a name may carry its own .xml extension; "my stage" is
			// rejected because of the space.
			if(System.Text.RegularExpressions.Regex.IsMatch(name, "[^a-zA-Z0-9\\._-]"))
			{
				// 無効な文字チェック
				System.Windows.Forms.MessageBox.Show(kind + "名に使用できる文字は英数字と _- のみです。", "入力エラー", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 「キャンセル」ボタンのクリック
		/// </summary>
		private void button_cancel_Click(object sender, System.EventArgs e)
		{
			((NsAuthor)this.MdiParent).newStageWinFlag = false;
			// Cancel writes no file and leaves any stage selector window open.
			this.Dispose();
		}
		
		/// <param name="currentStageFile">
		/// 新規作成するステージのファイル名
		/// </param>
		private void NewStageFile(String currentStageFile)
		{
			// The writer below replaces any file at this path, so the OK handler must check for an
			// existing file before calling this method.
			string filePath = ((NsAuthor)this.MdiParent).Config.DataDir + @"\stage\" + currentStageFile;
			// Code page 932 is Shift_JIS and must stay in step with the encoding declared on the
			// next line, or a reader would misdecode the file.
			StreamWriter sw = new StreamWriter(filePath, false, Encoding.GetEncoding(932));
			sw.WriteLine(@"<?xml version=""1.0"" encoding=""SHIFT_JIS"" standalone=""yes""?>");
			sw.WriteLine("<NextScreen>");
			// With the default inputs this writes bgcolor="MidnightBlue" width="800" height="600".
			sw.WriteLine("\t<stage bgcolor=\"" + stage.BgColor + "\"  width=\"" + stage.Width + "\" height=\"" + stage.Height + "\" zoom-to-desktop=\"true\">");
			sw.WriteLine("\t\t<layout>");
			sw.WriteLine("\t\t</layout>");
			sw.WriteLine("\t</stage>");
			sw.WriteLine(@"</NextScreen>");
			// Close flushes the buffered text, so the file is complete before the OK handler calls
			// ShowStage.
			sw.Close();
			return;
		}

		private void DialogInputStageName_Load(object sender, System.EventArgs e)
		{
			// The stage is created here on Load, and the OK handler fills it in, so the dialog
			// must be shown before OK can run.
			stage = new StageInfo();
		}
		
		/// <summary>
		/// 背景色設定
		/// </summary>
		private void panel_bgcolor_Click(object sender, System.EventArgs e)
		{
			System.Drawing.Color color = new System.Drawing.Color();
			color = panel_bgcolor.BackColor;

			// The colour dialog opens on the panel's current colour, and a cancelled dialog leaves
			// that colour unchanged. The panel's BackColor is the only stored copy of the choice,
			// and the OK handler reads it from there.
			this.colorDialog1.Color = color;
			if(this.colorDialog1.ShowDialog() == DialogResult.OK)
			{
				color = this.colorDialog1.Color;
				this.panel_bgcolor.BackColor = color;
			}
			panel_bgcolor.Refresh();
			return;
		}
	}
}
