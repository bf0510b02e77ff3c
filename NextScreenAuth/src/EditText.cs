/*
 * Loads a telop file into an editing window, lets the user change its lines, font, colors, wait
 * and step, and writes it back in telopinfo form when OK is pressed. On load, the shared telop
 * object keeps the first text element's settings, and a second TelopObject walks every element
 * only to collect the lines. The font and color handlers update both the preview and telop.
 * SaveTelopFile copies wait and step into telop and passes it, with the non-empty lines, to
 * EmgTelopWindow.WriteTelopInfo. Every way of closing clears the owner's edtextFlag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// XML形式（.xml）のテロップを編集して保存する画面です。
	/// ファイルは EmgTelopWindow と同じ telopinfo 形式で、1行を1つの text 要素として書き、
	/// 文字の設定は最初の text 要素のものをすべての行に使います。
	/// fileName はデータフォルダからの相対パスで、Owner は NsAuthor でなければなりません。
	/// </summary>
	public class EditText : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel_Header;
		private System.Windows.Forms.Label label_Header;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.Button button_fontConfig;
		private System.Windows.Forms.Label label_fgColor;
		private System.Windows.Forms.Panel panel_fgColor;
		private System.Windows.Forms.Label label_bgColor;
		private System.Windows.Forms.Panel panel_bgColor;
		private System.Windows.Forms.Label label_wait;
		private System.Windows.Forms.NumericUpDown numericUpDown_wait;
		private System.Windows.Forms.Label label_step;
		private System.Windows.Forms.NumericUpDown numericUpDown_step;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.FontDialog fontDialog1;

		/// <summary>
		/// 編集するテロップファイル（データフォルダからの相対パス）
		/// </summary>
		public string fileName;

		/// <summary>
		/// 文字の設定（最初の text 要素）
		/// </summary>
		private TelopObject telop;

		public EditText()
		{
			// Must run before the loop below, because the numeric fields are created here.
			InitializeComponent();
			// Mono は数値欄を上下ボタンの下まで広げ、右寄せの数字が隠れるため、数値欄をボタンの横に並べ直す
			foreach (Control updown in new Control[] { numericUpDown_wait, numericUpDown_step }) updown.Controls[1].BringToFront();
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.panel_Header = new System.Windows.Forms.Panel();
			this.label_Header = new System.Windows.Forms.Label();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.button_fontConfig = new System.Windows.Forms.Button();
			this.label_fgColor = new System.Windows.Forms.Label();
			this.panel_fgColor = new System.Windows.Forms.Panel();
			this.label_bgColor = new System.Windows.Forms.Label();
			this.panel_bgColor = new System.Windows.Forms.Panel();
			this.label_wait = new System.Windows.Forms.Label();
			this.numericUpDown_wait = new System.Windows.Forms.NumericUpDown();
			this.label_step = new System.Windows.Forms.Label();
			this.numericUpDown_step = new System.Windows.Forms.NumericUpDown();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.fontDialog1 = new System.Windows.Forms.FontDialog();
			this.panel_Header.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_wait)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_step)).BeginInit();
			this.SuspendLayout();
			// 
			// panel_Header
			// 
			this.panel_Header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel_Header.BackColor = System.Drawing.Color.White;
			this.panel_Header.Controls.Add(this.label_Header);
			this.panel_Header.Location = new System.Drawing.Point(0, 0);
			this.panel_Header.Name = "panel_Header";
			this.panel_Header.Size = new System.Drawing.Size(500, 24);
			this.panel_Header.TabIndex = 10;
			// 
			// label_Header
			// 
			this.label_Header.Location = new System.Drawing.Point(8, 8);
			this.label_Header.Name = "label_Header";
			this.label_Header.Size = new System.Drawing.Size(480, 16);
			this.label_Header.TabIndex = 0;
			this.label_Header.Text = "テロップの文字と表示の設定を行います。1行が1つの文字列になります。";
			// 
			// richTextBox1
			// 
			this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.richTextBox1.Location = new System.Drawing.Point(8, 32);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(484, 160);
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.Text = "";
			// 
			// button_fontConfig
			// 
			this.button_fontConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_fontConfig.Location = new System.Drawing.Point(8, 200);
			this.button_fontConfig.Name = "button_fontConfig";
			this.button_fontConfig.Size = new System.Drawing.Size(96, 23);
			this.button_fontConfig.TabIndex = 1;
			this.button_fontConfig.Text = "フォントの設定....";
			this.button_fontConfig.Click += new System.EventHandler(this.button_fontConfig_Click);
			// 
			// label_fgColor
			// 
			this.label_fgColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label_fgColor.Location = new System.Drawing.Point(120, 205);
			this.label_fgColor.Name = "label_fgColor";
			this.label_fgColor.Size = new System.Drawing.Size(40, 16);
			this.label_fgColor.TabIndex = 11;
			this.label_fgColor.Text = "文字色";
			// 
			// panel_fgColor
			// 
			this.panel_fgColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.panel_fgColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_fgColor.Location = new System.Drawing.Point(160, 203);
			this.panel_fgColor.Name = "panel_fgColor";
			this.panel_fgColor.Size = new System.Drawing.Size(40, 16);
			this.panel_fgColor.TabIndex = 2;
			this.panel_fgColor.Click += new System.EventHandler(this.panel_fgColor_Click);
			// 
			// label_bgColor
			// 
			this.label_bgColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label_bgColor.Location = new System.Drawing.Point(216, 205);
			this.label_bgColor.Name = "label_bgColor";
			this.label_bgColor.Size = new System.Drawing.Size(40, 16);
			this.label_bgColor.TabIndex = 12;
			this.label_bgColor.Text = "背景色";
			// 
			// panel_bgColor
			// 
			this.panel_bgColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.panel_bgColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_bgColor.Location = new System.Drawing.Point(256, 203);
			this.panel_bgColor.Name = "panel_bgColor";
			this.panel_bgColor.Size = new System.Drawing.Size(40, 16);
			this.panel_bgColor.TabIndex = 3;
			this.panel_bgColor.Click += new System.EventHandler(this.panel_bgColor_Click);
			// 
			// label_wait
			// 
			this.label_wait.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label_wait.Location = new System.Drawing.Point(8, 236);
			this.label_wait.Name = "label_wait";
			this.label_wait.Size = new System.Drawing.Size(48, 16);
			this.label_wait.TabIndex = 13;
			this.label_wait.Text = "ウェイト";
			// 
			// numericUpDown_wait
			// 
			this.numericUpDown_wait.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.numericUpDown_wait.Location = new System.Drawing.Point(56, 232);
			this.numericUpDown_wait.Maximum = new decimal(new int[] {
																		1000,
																		0,
																		0,
																		0});
			this.numericUpDown_wait.Name = "numericUpDown_wait";
			this.numericUpDown_wait.Size = new System.Drawing.Size(56, 19);
			this.numericUpDown_wait.TabIndex = 4;
			this.numericUpDown_wait.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label_step
			// 
			this.label_step.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label_step.Location = new System.Drawing.Point(128, 236);
			this.label_step.Name = "label_step";
			this.label_step.Size = new System.Drawing.Size(48, 16);
			this.label_step.TabIndex = 14;
			this.label_step.Text = "ステップ";
			// 
			// numericUpDown_step
			// 
			this.numericUpDown_step.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.numericUpDown_step.Location = new System.Drawing.Point(176, 232);
			this.numericUpDown_step.Minimum = new decimal(new int[] {
																		1,
																		0,
																		0,
																		0});
			this.numericUpDown_step.Name = "numericUpDown_step";
			this.numericUpDown_step.Size = new System.Drawing.Size(56, 19);
			this.numericUpDown_step.TabIndex = 5;
			this.numericUpDown_step.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDown_step.Value = new decimal(new int[] {
																	  1,
																	  0,
																	  0,
																	  0});
			// 
			// button_OK
			// 
			this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_OK.Location = new System.Drawing.Point(336, 264);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 6;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_Cancel.Location = new System.Drawing.Point(417, 264);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 7;
			this.button_Cancel.Text = "キャンセル";
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// EditText
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(500, 295);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.numericUpDown_step);
			this.Controls.Add(this.label_step);
			this.Controls.Add(this.numericUpDown_wait);
			this.Controls.Add(this.label_wait);
			this.Controls.Add(this.panel_bgColor);
			this.Controls.Add(this.label_bgColor);
			this.Controls.Add(this.panel_fgColor);
			this.Controls.Add(this.label_fgColor);
			this.Controls.Add(this.button_fontConfig);
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.panel_Header);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditText";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "テロップの編集";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EditText_Closing);
			this.Load += new System.EventHandler(this.EditText_Load);
			this.panel_Header.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_wait)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_step)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// テロップファイルのフルパス
		/// </summary>
		private string FullPath
		{
			get
			{
				// A new AppConfig is read on every access, so dataDir always reflects the current
				// configuration.
				AppConfig appConfig = new AppConfig();
				appConfig.GetConfig();
				return appConfig.dataDir + "\\" + fileName;
			}
		}

		private void EditText_Load(object sender, System.EventArgs e)
		{
			// ファイルがないときは TelopObject の既定値になる
			string path = FullPath;
			telop = new TelopObject();
			// A false result shows an error but loading goes on, so the window still opens with
			// whatever telop holds.
			if(!telop.GetFromFile(path))
			{
				MessageBox.Show(this, "テロップファイルの形式が正しくありません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// 文字の設定は最初の text 要素のもの。MoveToNext は text 要素ごとに設定を読み直すので、行は別に読む
			telop.MoveToNext();
			List<string> lines = new List<string>();
			TelopObject reader = new TelopObject();
			reader.GetFromFile(path);
			while(reader.MoveToNext())
			{
				lines.Add(reader.text);
			}
			// Lines are joined with "\n", so elements "A" and "B" become two lines; when no
			// element was read, the text falls back to telop.text.
			richTextBox1.Text = lines.Count > 0 ? string.Join("\n", lines.ToArray()) : telop.text;

			// 範囲外の値は範囲内に収める
			numericUpDown_wait.Value = Math.Max(numericUpDown_wait.Minimum, Math.Min(numericUpDown_wait.Maximum, telop.wait));
			// NumericUpDown throws on out-of-range values, so clamping comes first; a stored step
			// of 0 becomes 1 and a wait of 1500 becomes 1000.
			numericUpDown_step.Value = Math.Max(numericUpDown_step.Minimum, Math.Min(numericUpDown_step.Maximum, telop.step));
			// Colors are stored as HTML color strings, the same form ToHtml writes back in the
			// color handlers.
			panel_fgColor.BackColor = ColorTranslator.FromHtml(telop.fgcolor);
			panel_bgColor.BackColor = ColorTranslator.FromHtml(telop.bgcolor);
			// The text box previews the telop with its own colors and font.
			richTextBox1.ForeColor = panel_fgColor.BackColor;
			richTextBox1.BackColor = panel_bgColor.BackColor;
			richTextBox1.Font = TelopFont();
		}

		/// <summary>
		/// テロップの設定からフォントを作ります。
		/// </summary>
		private Font TelopFont()
		{
			// Flags are OR-ed, so bold and italic together give Bold | Italic.
			FontStyle style = FontStyle.Regular;
			if(telop.bold)
			{
				style |= FontStyle.Bold;
			}
			if(telop.italic)
			{
				style |= FontStyle.Italic;
			}
			return new Font(telop.fontname, telop.fontsize, style);
		}

		private void button_fontConfig_Click(object sender, System.EventArgs e)
		{
			// The dialog opens on telop's current font, not on whatever the text box holds.
			fontDialog1.Font = TelopFont();
			if(fontDialog1.ShowDialog() == DialogResult.OK)
			{
				richTextBox1.Font = fontDialog1.Font;
				// Only telop's fields are saved, so changing the text box font alone would be
				// lost.
				telop.fontname = fontDialog1.Font.Name;
				telop.fontsize = fontDialog1.Font.Size;
				telop.bold = fontDialog1.Font.Bold;
				telop.italic = fontDialog1.Font.Italic;
			}
		}

		private void panel_fgColor_Click(object sender, System.EventArgs e)
		{
			// colorDialog1 is shared by both color panels, so its color is reset from this panel
			// each time.
			colorDialog1.Color = panel_fgColor.BackColor;
			if(colorDialog1.ShowDialog() == DialogResult.OK)
			{
				panel_fgColor.BackColor = colorDialog1.Color;
				richTextBox1.ForeColor = colorDialog1.Color;
				telop.fgcolor = ColorTranslator.ToHtml(colorDialog1.Color);
			}
		}

		private void panel_bgColor_Click(object sender, System.EventArgs e)
		{
			colorDialog1.Color = panel_bgColor.BackColor;
			if(colorDialog1.ShowDialog() == DialogResult.OK)
			{
				panel_bgColor.BackColor = colorDialog1.Color;
				richTextBox1.BackColor = colorDialog1.Color;
				telop.bgcolor = ColorTranslator.ToHtml(colorDialog1.Color);
			}
		}

		/// <summary>
		/// テロップを telopinfo 形式で保存します（EmgTelopWindow と同じ形式）。空の行は書きません。
		/// </summary>
		private void SaveTelopFile(string path)
		{
			// Wait and step are only read here at save time; both fields have no decimal places,
			// so the int cast loses nothing.
			telop.wait = (int)numericUpDown_wait.Value;
			telop.step = (int)numericUpDown_step.Value;
			// The writer creates or overwrites the file; finally closes it even when writing
			// throws, and the exception reaches button_OK_Click.
			XmlTextWriter writer = new XmlTextWriter(path, System.Text.Encoding.UTF8);
			try
			{
				// A null image is written as "". Lines {"A", "", "B"} give two text elements,
				// while a line holding only spaces is kept.
				EmgTelopWindow.WriteTelopInfo(writer, telop, telop.image == null ? "" : telop.image, Array.FindAll(richTextBox1.Lines, line => line != string.Empty));
			}
			finally
			{
				writer.Close();
			}
		}

		private void button_OK_Click(object sender, System.EventArgs e)
		{
			try
			{
				SaveTelopFile(FullPath);
			}
			catch(Exception ex)
			{
				// On failure the form stays open so the edits are not lost.
				MessageBox.Show(this, "保存できませんでした。\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Close raises Closing, which clears the owner's flag.
			this.Close();
		}

		private void button_Cancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Runs for OK, Cancel, Esc through CancelButton, and the window's close box alike.
		/// </summary>
		private void EditText_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			((NsAuthor)this.Owner).edtextFlag = false;
		}
	}
}
