/*
 * Shows a modal dialog that converts a PowerPoint file into images inside a folder under the data
 * folder, using Fnppt. The caller sets DataFolderPath and SourceFilePath, and Load copies the path
 * into the text box. The text box handlers clean the input, derive the output folder
 * "image\PowerPoint\<name>_ppt" and enable Execute only when the source file exists. Execute
 * starts a background worker, guarded by _isProcessing under _lockObject. It shows the marquee
 * panel, disables the other controls, asks about name clashes, calls Fnppt.WriteToFile and reports
 * the result. The worker touches controls only through helpers that marshal to the UI thread with
 * Invoke, and FormClosing is cancelled while the flag is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Ralvanex.Utilities;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	public class PptToImageForm : Form
	{
		#region デリゲート
		
		/// <summary>
		/// Lets GetSelectedComboBoxText call itself again on the UI thread through Control.Invoke.
		/// </summary>
		private delegate string GetSelectedComboBoxTextDelegate();
		/// <summary>
		/// Has the same signature as ShowDialogBox so that the worker thread can marshal message
		/// boxes through Invoke.
		/// </summary>
		private delegate DialogResult ShowDialogBoxDelegate(string msg, string caption, MessageBoxButtons button, MessageBoxIcon icon);

		#endregion

		#region コントロール

		/// <summary>
		/// Owns toolTip1; Dispose releases it along with the form.
		/// </summary>
		private IContainer components = null;
		private Label label1;
		private Label label2;
		private TextBox textBox_PptFile;
		private Button button_Browse;
		private TextBox textBox_OutputFolder;
		private Label label3;
		private Label label4;
		private GroupBox groupBox1;
		private NumericUpDown numericUpDown_ResHeight;
		private Label label6;
		private NumericUpDown numericUpDown_ResWidth;
		private Label label5;
		private RadioButton radioButton_ResManual;
		private RadioButton radioButton_ResAuto;
		private Label label7;
		private ComboBox comboBox_ImageType;
		private Button button_Execute;
		private Button button_Close;
		private OpenFileDialog openFileDialog1;
		private Panel panel_Progress;
		private ProgressBar progressBar1;
		private Label label8;
		private ToolTip toolTip1;

		#endregion

		/// <summary>
		/// Root of the library that the output folder is combined with; when it is empty or
		/// missing, the output box is not filled from the source name.
		/// </summary>
		private string _dataFolderPath = string.Empty;
		/// <summary>
		/// True from the worker's test-and-set until its finally block ends; it is read across
		/// threads, so access goes through _lockObject.
		/// </summary>
		private bool _isProcessing = false;
		private object _lockObject = new object();
		/// <summary>
		/// Re-entry guard: the handler writes back to its own text box, which raises TextChanged
		/// again.
		/// </summary>
		private bool _outTextBoxChanging = false;
		private bool _pptTextBoxChanging = false;
		/// <summary>
		/// Path to convert; it is set through the property, the Browse dialog or typing, and the
		/// worker reads it.
		/// </summary>
		private string _sourceFilePath = string.Empty;

		#region 初期化

		public PptToImageForm()
		{
			InitializeComponent();
			// Mono は数値欄を上下ボタンの下まで広げ、右寄せの数字が隠れるため、数値欄をボタンの横に並べ直す
			foreach (Control updown in new Control[] { numericUpDown_ResWidth, numericUpDown_ResHeight }) updown.Controls[1].BringToFront();
			// At construction, both path fields still hold empty strings, so this mainly fills the
			// format combo box and disables Execute; Load repeats the text-box step.
			SetValueToControls();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: the size boxes range from 1 to 19200, start at 800x600 and stay
		/// disabled until "指定" is chosen. The progress panel starts hidden and lies over the path
		/// boxes.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.label1 = new Label();
			this.label2 = new Label();
			this.textBox_PptFile = new TextBox();
			this.button_Browse = new Button();
			this.textBox_OutputFolder = new TextBox();
			this.label3 = new Label();
			this.label4 = new Label();
			this.groupBox1 = new GroupBox();
			this.numericUpDown_ResHeight = new NumericUpDown();
			this.label6 = new Label();
			this.numericUpDown_ResWidth = new NumericUpDown();
			this.label5 = new Label();
			this.radioButton_ResManual = new RadioButton();
			this.radioButton_ResAuto = new RadioButton();
			this.label7 = new Label();
			this.comboBox_ImageType = new ComboBox();
			this.button_Execute = new Button();
			this.button_Close = new Button();
			this.openFileDialog1 = new OpenFileDialog();
			this.panel_Progress = new Panel();
			this.label8 = new Label();
			this.progressBar1 = new ProgressBar();
			this.toolTip1 = new ToolTip(this.components);
			this.groupBox1.SuspendLayout();
			((ISupportInitialize)(this.numericUpDown_ResHeight)).BeginInit();
			((ISupportInitialize)(this.numericUpDown_ResWidth)).BeginInit();
			this.panel_Progress.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new Size(375, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "PowerPointファイルを画像ファイルに変換します\r\n※実行にはご利用のPCにPowerPointがインストールされている必要があります。";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(12, 46);
			this.label2.Name = "label2";
			this.label2.Size = new Size(102, 12);
			this.label2.TabIndex = 1;
			this.label2.Text = "PowerPointファイル：";
			// 
			// textBox_PptFile
			// 
			this.textBox_PptFile.Location = new Point(14, 62);
			this.textBox_PptFile.Name = "textBox_PptFile";
			this.textBox_PptFile.Size = new Size(349, 19);
			this.textBox_PptFile.TabIndex = 2;
			this.textBox_PptFile.TextChanged += new EventHandler(this.textBox_PptFile_TextChanged);
			this.textBox_PptFile.MouseHover += new EventHandler(this.textBox_MouseHover);
			// 
			// button_Browse
			// 
			this.button_Browse.Location = new Point(369, 60);
			this.button_Browse.Name = "button_Browse";
			this.button_Browse.Size = new Size(49, 23);
			this.button_Browse.TabIndex = 3;
			this.button_Browse.Text = "参照";
			this.button_Browse.UseVisualStyleBackColor = true;
			this.button_Browse.Click += new EventHandler(this.button_Browse_Click);
			// 
			// textBox_OutputFolder
			// 
			this.textBox_OutputFolder.Location = new Point(14, 110);
			this.textBox_OutputFolder.Name = "textBox_OutputFolder";
			this.textBox_OutputFolder.Size = new Size(404, 19);
			this.textBox_OutputFolder.TabIndex = 5;
			this.textBox_OutputFolder.TextChanged += new EventHandler(this.textBox_OutputFolder_TextChanged);
			this.textBox_OutputFolder.MouseHover += new EventHandler(this.textBox_MouseHover);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(12, 95);
			this.label3.Name = "label3";
			this.label3.Size = new Size(147, 12);
			this.label3.TabIndex = 4;
			this.label3.Text = "変換先フォルダ（ライブラリ内）：";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new Point(12, 132);
			this.label4.Name = "label4";
			this.label4.Size = new Size(206, 12);
			this.label4.TabIndex = 6;
			this.label4.Text = "※上記フォルダがライブラリに作成されます。";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.numericUpDown_ResHeight);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.numericUpDown_ResWidth);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.radioButton_ResManual);
			this.groupBox1.Controls.Add(this.radioButton_ResAuto);
			this.groupBox1.Location = new Point(14, 158);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(331, 46);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "画像の解像度";
			// 
			// numericUpDown_ResHeight
			// 
			this.numericUpDown_ResHeight.Enabled = false;
			this.numericUpDown_ResHeight.Location = new Point(258, 16);
			this.numericUpDown_ResHeight.Maximum = new decimal(new int[] { 19200, 0, 0, 0 });
			this.numericUpDown_ResHeight.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numericUpDown_ResHeight.Name = "numericUpDown_ResHeight";
			this.numericUpDown_ResHeight.Size = new Size(67, 19);
			this.numericUpDown_ResHeight.TabIndex = 5;
			this.numericUpDown_ResHeight.TextAlign = HorizontalAlignment.Right;
			this.numericUpDown_ResHeight.Value = new decimal(new int[] { 600, 0, 0, 0 });
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new Point(239, 20);
			this.label6.Name = "label6";
			this.label6.Size = new Size(17, 12);
			this.label6.TabIndex = 4;
			this.label6.Text = "高";
			// 
			// numericUpDown_ResWidth
			// 
			this.numericUpDown_ResWidth.Enabled = false;
			this.numericUpDown_ResWidth.Location = new Point(162, 16);
			this.numericUpDown_ResWidth.Maximum = new decimal(new int[] { 19200, 0, 0, 0 });
			this.numericUpDown_ResWidth.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numericUpDown_ResWidth.Name = "numericUpDown_ResWidth";
			this.numericUpDown_ResWidth.Size = new Size(67, 19);
			this.numericUpDown_ResWidth.TabIndex = 3;
			this.numericUpDown_ResWidth.TextAlign = HorizontalAlignment.Right;
			this.numericUpDown_ResWidth.Value = new decimal(new int[] { 800, 0, 0, 0 });
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new Point(143, 20);
			this.label5.Name = "label5";
			this.label5.Size = new Size(17, 12);
			this.label5.TabIndex = 2;
			this.label5.Text = "幅";
			// 
			// radioButton_ResManual
			// 
			this.radioButton_ResManual.AutoSize = true;
			this.radioButton_ResManual.Location = new Point(84, 18);
			this.radioButton_ResManual.Name = "radioButton_ResManual";
			this.radioButton_ResManual.Size = new Size(53, 16);
			this.radioButton_ResManual.TabIndex = 1;
			this.radioButton_ResManual.Text = "指定：";
			this.radioButton_ResManual.UseVisualStyleBackColor = true;
			this.radioButton_ResManual.CheckedChanged += new EventHandler(this.radioButton_ResManual_CheckedChanged);
			// 
			// radioButton_ResAuto
			// 
			this.radioButton_ResAuto.AutoSize = true;
			this.radioButton_ResAuto.Checked = true;
			this.radioButton_ResAuto.Location = new Point(6, 18);
			this.radioButton_ResAuto.Name = "radioButton_ResAuto";
			this.radioButton_ResAuto.Size = new Size(47, 16);
			this.radioButton_ResAuto.TabIndex = 0;
			this.radioButton_ResAuto.TabStop = true;
			this.radioButton_ResAuto.Text = "自動";
			this.radioButton_ResAuto.UseVisualStyleBackColor = true;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new Point(14, 213);
			this.label7.Name = "label7";
			this.label7.Size = new Size(53, 12);
			this.label7.TabIndex = 8;
			this.label7.Text = "画像形式";
			// 
			// comboBox_ImageType
			// 
			this.comboBox_ImageType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox_ImageType.FormattingEnabled = true;
			this.comboBox_ImageType.Location = new Point(73, 210);
			this.comboBox_ImageType.Name = "comboBox_ImageType";
			this.comboBox_ImageType.Size = new Size(74, 20);
			this.comboBox_ImageType.TabIndex = 9;
			// 
			// button_Execute
			// 
			this.button_Execute.Location = new Point(262, 237);
			this.button_Execute.Name = "button_Execute";
			this.button_Execute.Size = new Size(75, 23);
			this.button_Execute.TabIndex = 10;
			this.button_Execute.Text = "実行";
			this.button_Execute.UseVisualStyleBackColor = true;
			this.button_Execute.Click += new EventHandler(this.button_Execute_Click);
			// 
			// button_Close
			// 
			this.button_Close.Location = new Point(343, 237);
			this.button_Close.Name = "button_Close";
			this.button_Close.Size = new Size(75, 23);
			this.button_Close.TabIndex = 11;
			this.button_Close.Text = "閉じる";
			this.button_Close.UseVisualStyleBackColor = true;
			this.button_Close.Click += new EventHandler(this.button_Close_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// panel_Progress
			// 
			this.panel_Progress.BorderStyle = BorderStyle.FixedSingle;
			this.panel_Progress.Controls.Add(this.label8);
			this.panel_Progress.Controls.Add(this.progressBar1);
			this.panel_Progress.Location = new Point(73, 95);
			this.panel_Progress.Name = "panel_Progress";
			this.panel_Progress.Size = new Size(286, 57);
			this.panel_Progress.TabIndex = 12;
			this.panel_Progress.Visible = false;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.BackColor = Color.Transparent;
			this.label8.Location = new Point(122, 37);
			this.label8.Name = "label8";
			this.label8.Size = new Size(49, 12);
			this.label8.TabIndex = 0;
			this.label8.Text = "変換中....";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new Point(12, 13);
			this.progressBar1.MarqueeAnimationSpeed = 25;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new Size(260, 19);
			this.progressBar1.Style = ProgressBarStyle.Marquee;
			this.progressBar1.TabIndex = 1;
			this.progressBar1.UseWaitCursor = true;
			// 
			// PptToImageForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(430, 272);
			this.Controls.Add(this.panel_Progress);
			this.Controls.Add(this.button_Close);
			this.Controls.Add(this.button_Execute);
			this.Controls.Add(this.comboBox_ImageType);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBox_OutputFolder);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.button_Browse);
			this.Controls.Add(this.textBox_PptFile);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PptToImageForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "PowerPointファイルの変換";
			this.FormClosing += new FormClosingEventHandler(this.PptToImageForm_FormClosing);
			this.Load += new EventHandler(this.PptToImageForm_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((ISupportInitialize)(this.numericUpDown_ResHeight)).EndInit();
			((ISupportInitialize)(this.numericUpDown_ResWidth)).EndInit();
			this.panel_Progress.ResumeLayout(false);
			this.panel_Progress.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// Must be set before the form loads for the output folder to be derived on Load.
		/// </summary>
		public string DataFolderPath
		{
			get
			{
				return _dataFolderPath;
			}
			set
			{
				_dataFolderPath = value;
			}
		}

		/// <summary>
		/// Used by FormClosing and the worker's finally block; the worker's own check locks
		/// directly so that the read and the write happen under one lock.
		/// </summary>
		private bool IsProcessing
		{
			get
			{
				bool isProcessing;
				lock (_lockObject)
				{
					isProcessing = _isProcessing;
				}
				return isProcessing;
			}
			set
			{
				lock (_lockObject)
				{
					_isProcessing = value;
				}
			}
		}

		/// <summary>
		/// Takes effect in the text box when Load runs or when SetSourceFileTextBox is next called.
		/// </summary>
		public string SourceFilePath
		{
			get
			{
				return _sourceFilePath;
			}
			set
			{
				_sourceFilePath = value;
			}
		}

		#endregion
		
		#region フォームイベント

		// ロード
		private void PptToImageForm_Load(object sender, EventArgs e)
		{
			// Applies property values set between construction and showing.
			SetSourceFileTextBox();
		}

		#endregion

		#region 各テキストボックス・コンボボックスセット

		// 指定されたデータなどから各コントロールに値をセットする
		private void SetValueToControls()
		{
			// テキストボックスに値セット
			SetSourceFileTextBox();
			// コンボボックスに値セット
			SetComboBox();
		}

		// 入力ファイルのテキストボックスに値セット
		private void SetSourceFileTextBox()
		{
			// If the text changes, this raises textBox_PptFile_TextChanged, which strips invalid
			// characters and derives the output folder; the next call derives it again.
			textBox_PptFile.Text = _sourceFilePath;
			// 出力先フォルダテキストボックスの設定
			SetDestinationFolderTextBox();
		}

		// 出力先フォルダのテキストボックスに値セット
		private void SetDestinationFolderTextBox()
		{
			// 指定されたファイルが存在しない場合、「実行」ボタンを無効に
			if (!File.Exists(_sourceFilePath))
			{
				// Only the source file's existence is checked; the data folder is not.
				button_Execute.Enabled = false;
			}
			else
			{
				button_Execute.Enabled = true;
			}

			// 前提条件のチェック
			// データフォルダのパスがない
			if (string.IsNullOrEmpty(_dataFolderPath))
			{
				// The output box keeps whatever it held before.
				return;
			}
			// データフォルダが存在しない
			if (!Directory.Exists(_dataFolderPath))
			{
				return;
			}

			// パスファイル名から拡張子除去
			string folderName = Path.GetFileNameWithoutExtension(_sourceFilePath);
			// ファイル名が取得できない・空
			if (string.IsNullOrEmpty(folderName))
			{
				// For example, a path ending in a separator gives an empty name.
				return;
			}
			// The suffix is appended after the empty check. For example, "C:\docs\Sales.pptx"
			// gives "Sales_ppt", and the box becomes "image\PowerPoint\Sales_ppt".
			folderName += "_ppt";

			// Imageフォルダ＋ファイル名で出力先フォルダ
			textBox_OutputFolder.Text = @"image\PowerPoint\" + folderName;

		}

		// 画像形式のコンボボックスに値セット
		private void SetComboBox()
		{
			comboBox_ImageType.Items.Clear();
			// The items are upper-case enum names, and those upper-case strings are later passed
			// to Fnppt.GetFileType; selecting index 0 requires the enum to have at least one name.
			string[] names = Enum.GetNames(typeof(Fnppt.FileTypes));
			foreach (string name in names)
			{
				comboBox_ImageType.Items.Add(name.ToUpper());
			}
			// デフォルトで1つ目を選択
			comboBox_ImageType.SelectedIndex = 0;
		}

		#endregion

		#region ボタンイベント

		// 動作確認用
		private void button_Test_Click(object sender, EventArgs e)
		{
			// ボタンの有効無効状態を変更する
			bool enabled = button_Close.Enabled;
			// With Close enabled, enabled is true, so every other control is disabled and the
			// panel is shown; a second click reverses both.
			List<Control> list = new List<Control>();
			// 自身のボタン
			list.Add((Control)sender);
			// 現在進行中を表すプログレスバーを格納したパネル
			list.Add(panel_Progress);
			// 自信は除外
			ChangeAllControlEnabled(!enabled, list);
			
			// panel_Progressの表示を変更
			ChangeProgressPanelVisiblity(enabled);
		}

		// 指定されたコントロール以外の有効無効状態を切り替える
		private void ChangeAllControlEnabled(bool enabled, List<Control> except)
		{
			// FormがInvokeRequiredを満たす場合、再帰的にInvokeする
			if (this.InvokeRequired)
			{
				MethodInvoker method = delegate()
				{
					ChangeAllControlEnabled(enabled, except);
				};
				this.Invoke(method);
			}
			else
			{
				// Only direct children of the form are walked; controls inside groupBox1 and
				// panel_Progress follow their container's Enabled state.
				foreach (Control control in this.Controls)
				{
					bool isExcept = false;
					foreach (Control ex in except)
					{
						// Exclusion compares references, so only the exact control instances in
						// the list are skipped.
						if (ex == control)
						{
							isExcept = true;
							break;
						}
					}
					if (!isExcept)
					{
						control.Enabled = enabled;
					}
				}
			}
		}

		// 参照ボタン
		private void button_Browse_Click(object sender, EventArgs e)
		{
			// 入力ファイルテキストボックスの値
			string textBoxValue = textBox_PptFile.Text;
			// 明示的にファイル名を指定するための値
			string fileName = string.Empty;
			// ダイアログで最初に開くフォルダ
			string initDir = string.Empty;

			// The dialog opens on the typed file, on a typed folder, or otherwise on the user's
			// documents folder.
			if (File.Exists(textBoxValue))
			{
				// テキストボックスが指定しているファイル
				fileName = Path.GetFileName(textBoxValue);
				initDir = Path.GetDirectoryName(textBoxValue);
			}
			else if (Directory.Exists(textBoxValue))
			{
				// 指定フォルダが存在する場合、ダイアログでそのフォルダを開く
				initDir = textBoxValue;
			}
			else
			{
				// テキストが無い場合、マイドキュメントを開く
				initDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}

			// ダイアログのタイトル・フィルターを変更
			string dlgTitle = "PowerPointファイルを指定してください。";
			string dlgFilter = "PowerPointファイル(*.ppt, *pptx) | *.ppt; *.pptx;";
			openFileDialog1.Title = dlgTitle;
			openFileDialog1.Filter = dlgFilter;

			// ダイアログを開く
			openFileDialog1.InitialDirectory = initDir;
			openFileDialog1.FileName = fileName;
			DialogResult ret = openFileDialog1.ShowDialog(this);
			// Only OK changes the source; on cancel, the field and the boxes stay as they were.
			if (ret == DialogResult.OK)
			{
				// 指定されたファイル名をフィールドにセット
				_sourceFilePath = openFileDialog1.FileName;
				// テキストボックスの値をフィールドから設定
				SetSourceFileTextBox();
			}
		}
		
		// 閉じるボタン
		private void button_Close_Click(object sender, EventArgs e)
		{
			// While a conversion runs, FormClosing cancels this.
			this.Close();
		}

		// 変換を実行
		private void button_Execute_Click(object sender, EventArgs e)
		{
			// Each click starts a new background thread, which does not keep the process alive; a
			// second thread started during a run returns at the worker's flag check.
			ThreadStart ts = new ThreadStart(ConvertPptToImage);
			Thread t = new Thread(ts);
			t.IsBackground = true;
			t.Start();
		}

		#endregion

		#region 自動解像度決定ラジオボタン･数値入力可能ラジオボタンの選択チェック

		// 解像度指定の「指定」ラジオボタンのON/OFFで数値入力項目の有効/無効を切り替える
		private void radioButton_ResManual_CheckedChanged(object sender, EventArgs e)
		{
			// Also fires when choosing "自動" unchecks this button, so this one handler covers both
			// directions.
			RadioButton rb = sender as RadioButton;
			if (rb == null)
			{
				return;
			}

			if (rb.Checked)
			{
				// Trueイベントなので入力可
				numericUpDown_ResHeight.Enabled = true;
				numericUpDown_ResWidth.Enabled = true;
			}
			else
			{
				// Falseイベントなので入力不可
				numericUpDown_ResHeight.Enabled = false;
				numericUpDown_ResWidth.Enabled = false;
			}
		}

		#endregion

		// プログレスパネルの表示・非表示を切り替える
		private void ChangeProgressPanelVisiblity(bool visiblity)
		{
			// FormがInvokeRequiredを満たす場合、再帰的にInvokeする
			if (this.InvokeRequired)
			{
				MethodInvoker method = delegate()
				{
					ChangeProgressPanelVisiblity(visiblity);
				};
				// Invoke is synchronous, so the worker waits until the panel has changed.
				this.Invoke(method);
			}
			else
			{
				panel_Progress.Visible = visiblity;
			}
		}

		// 実行ボタンクリック時に別スレッドからの処理を行うメソッド
		private void ConvertPptToImage()
		{
			// Runs on the worker thread. A second click while a run is active returns here without
			// touching any control, and FormClosing reads the same flag to keep the form open. The
			// flag is tested and set under one lock, so two workers cannot both pass.
			lock (_lockObject)
			{
				// Returning here skips the try block, so the finally block does not re-enable
				// controls or clear the flag owned by the running worker.
				if (_isProcessing) return;
				_isProcessing = true;
			}
			try
			{
				// ボタンのEnableプロパティ切替
				// panel_Progressの表示を変更
				ChangeProgressPanelVisiblity(true);

				// 先に、プログレスパネル以外を無効にする
				ChangeAllControlEnabledExceptProgress(false);

				// 出力フォルダ・解像度の指定は、コントロールを作ったスレッドで読む
				string outputFolder = string.Empty;
				int firstWidth = 0;
				int firstHeight = 0;
				bool resAuto = false;
				MethodInvoker readControls = delegate()
				{
					outputFolder = textBox_OutputFolder.Text;
					firstWidth = (int)numericUpDown_ResWidth.Value;
					firstHeight = (int)numericUpDown_ResHeight.Value;
					resAuto = radioButton_ResAuto.Checked;
				};
				// Invoke blocks until the delegate has run, so the captured locals hold the
				// control values before they are used below.
				this.Invoke(readControls);

				// 出力フォルダフルパスの作成
				string destDirFullPath = Path.Combine(_dataFolderPath, outputFolder);

				// 出力フォルダと同名のファイルが存在した場合の確認
				string message;
				// A file with the folder's name blocks the run.
				if (File.Exists(destDirFullPath))
				{
					message = string.Format("同名のファイルがライブラリ内に存在します。別のフォルダ名を指定してください。{0}{0}{1}", System.Environment.NewLine, outputFolder);
					ShowDialogBox(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Returning inside try still runs finally, which hides the panel, re-enables
					// controls and clears the flag.
					return;
				}
				// 出力フォルダが存在した場合の確認
				if (Directory.Exists(destDirFullPath))
				{
					message = string.Format("フォルダがライブラリ内に存在します。処理を続けると中のファイルが上書きされます。{0}{0}{1}{0}{0}処理を続けますか？", System.Environment.NewLine, outputFolder);
					// ShowDialogBox turns a null Invoke result into No, so that case also cancels.
					DialogResult result = ShowDialogBox(message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (result == DialogResult.No)
					{
						return;
					}
				}

				if (resAuto)
				{
					// 自動解像度の場合、Fnppt変換メソッドに与える解像度を0にする
					firstWidth = 0;
					firstHeight = 0;
				}

				// 画像形式の解析
				Fnppt.FileTypes fileType = new Fnppt.FileTypes();

				// 画像形式を取得する前にクロスオーバー問題の回避を行う。
				string formatTypeStr = GetSelectedComboBoxText();

				// The text is an upper-cased enum name taken from the combo box, or empty if
				// Invoke returned null.
				fileType = Fnppt.GetFileType(formatTypeStr);

				// 実行
				Fnppt fppt = new Fnppt();
				// Runs on this worker thread; on false, the error text comes from
				// fppt.LastErrorMessage.
				bool isSuccess = fppt.WriteToFile(_sourceFilePath, destDirFullPath, fileType, firstWidth, firstHeight);
				if (isSuccess)
				{
					ShowDialogBox("変換処理が完了しました。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					// ライブラリに変換したフォルダを表示する
					SelectLibraryNode(outputFolder);
				}
				else
				{
					// エラーメッセージ取得・表示
					string errorMessage = string.Format("変換処理でエラーが発生しました。{0}{1}", Environment.NewLine, fppt.LastErrorMessage);
					ShowDialogBox(errorMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch (Exception ex)
			{
				// 想定外のエラー処理
				string message = string.Format("ファイルの変換中にエラーが発生しました。{0}", ex.Message);
				// Catches anything thrown above, including failures in Invoke calls, and shows its
				// message.
				ShowDialogBox(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// プログレスバーを消去
				ChangeProgressPanelVisiblity(false);
				// ボタンのEnableプロパティ切替処理
				List<Control> list = new List<Control>();
				// An empty exclusion list enables every top-level control, whatever its state was
				// before the run.
				ChangeAllControlEnabled(true, list);
				
				// Cleared last, so the form cannot close until the controls are restored.
				IsProcessing = false;
			}
		}

		// プログレスパネルを除くコントロールの有効無効状態を切り替える
		private void ChangeAllControlEnabledExceptProgress(bool enabled)
		{
			// FormがInvokeRequiredを満たす場合、再帰的にInvokeする
			if (this.InvokeRequired)
			{
				MethodInvoker method = delegate()
				{
					ChangeAllControlEnabledExceptProgress(enabled);
				};
				this.Invoke(method);
			}
			else
			{
				List<Control> list = new List<Control>();
				// Keeps the panel enabled while everything else is disabled.
				list.Add(panel_Progress);
				ChangeAllControlEnabled(enabled, list);
			}
		}

		// メッセージボックスをInvoke経由で表示する
		private DialogResult ShowDialogBox(string msg, string caption, MessageBoxButtons button, MessageBoxIcon icon)
		{
			DialogResult ret;
			if (this.InvokeRequired)
			{
				ShowDialogBoxDelegate d = new ShowDialogBoxDelegate(ShowDialogBox);
				// On the UI thread, InvokeRequired is false, so the nested call shows the box
				// owned by this form and returns its result.
				object obj = this.Invoke(d, new object[] { msg, caption, button, icon });
				if (obj == null)
				{
					ret = DialogResult.No;
				}
				else
				{
					ret = (DialogResult)obj;
				}
			}
			else
			{
				ret = MessageBox.Show(this, msg, caption, button, icon);
			}
			return ret;
		}
		
		// コンボボックスで選択されているアイテムを取得 ⇒ クロスオーバー問題で発生
		private string GetSelectedComboBoxText()
		{
			string ret = string.Empty;
			if (this.InvokeRequired)
			{
				GetSelectedComboBoxTextDelegate d = new GetSelectedComboBoxTextDelegate(GetSelectedComboBoxText);
				object obj = this.Invoke(d);
				if (obj != null)
				{
					ret = (string)obj;
				}
			}
			else
			{
				// The items are the strings added by SetComboBox, so the cast holds.
				ret = (string)comboBox_ImageType.SelectedItem;
			}
			return ret;
		}

		// ライブラリにフォルダを表示させる処置
		private void SelectLibraryNode(string nodePath)
		{
			// FormがInvokeRequiredを満たす場合、再帰的にInvokeする
			if (this.InvokeRequired)
			{
				MethodInvoker method = delegate()
				{
					SelectLibraryNode(nodePath);
				};
				this.Invoke(method);
			}
			else
			{
				// Ownerから親のLibraryWindowを取得
				if (this.Owner != null)
				{
					// The library tree is selected only when the owner is an NsAuthor whose lwh is
					// set; otherwise nothing happens. nodePath is the relative output-folder text.
					NsAuthor author = this.Owner as NsAuthor;
					if (author != null)
					{
						LibraryWindow lw = author.lwh;
						if (lw != null)
						{
							// 出力先フォルダを選択
							lw.SelectTreeNodeAtPath(nodePath);
						}
					}
				}
			}
		}
		
		#region テキストボックスコントロール

		// 実行中の画面を閉じてしまわないようにキャンセルする
		private void PptToImageForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Covers the title-bar close too, since the worker disables the Close button anyway.
			if (this.IsProcessing)
			{
				// 実行中は画面を閉じれないようにする
				e.Cancel = true;
			}
		}

		// 各PowerPoint変換パスの入力が変更されたら入力値を正規化し、判定する
		private void textBox_PptFile_TextChanged(object sender, EventArgs e)
		{
			// The Text assignment below raises this event again; the flag makes that nested call
			// return at once.
			if (this._pptTextBoxChanging) return;
			try
			{
				_pptTextBoxChanging = true;
				// 入力ファイルのテキストボックスから値を取得
				_sourceFilePath = textBox_PptFile.Text;
				// パスに使用できない文字を除去
				_sourceFilePath = RemoveInvalidChars(_sourceFilePath);
				// 整形後にテキストに適用
				textBox_PptFile.Text = _sourceFilePath;
				
				// Recomputes the Execute state and the output folder from the cleaned path.
				SetDestinationFolderTextBox();
			}
			catch
			{
				// 各種判定メソッドで例外が発生したらスルー
			}
			finally
			{
				// Reset in finally so that an exception cannot leave later edits ignored.
				_pptTextBoxChanging = false;
			}
		}

		// 変換先フォルダのテキストボックスから値を取得
		private void textBox_OutputFolder_TextChanged(object sender, EventArgs e)
		{
			if (_outTextBoxChanging) return;
			try
			{
				_outTextBoxChanging = true;
				TextBox tb = sender as TextBox;
				if (tb == null)
				{
					return;
				}

				// テキストボックスから値を取得
				string text = tb.Text;

				// システムで使用できないフォルダ名の除去
				text = RemoveInvalidChars(text);

				// ^\から始まるフォルダ名は使用できない
				text = text.TrimStart('\\');

				// \で分解して先頭がimageかどうか
				string[] tarr = text.Split('\\');
				// The comparison ignores case. For example, "photos" becomes "image", "photos\a"
				// becomes "image\photos\a" and "Image\x" is kept; an empty box splits to [""] and
				// becomes "image".
				if (string.Compare("image", tarr[0], true) != 0)
				{
					if (tarr.Length <= 1)
					{

						// image以外の単一フォルダ指定
						text = "image";
					}
					else
					{
						// image以外から始まっていたらimageにつける
						text = @"image\" + text;
					}
				}

				// 整形したパスをコントロールに表示
				tb.Text = text;
			}
			catch
			{
			}
			finally
			{
				_outTextBoxChanging = false;
			}
		}

		// パスに使用できない文字が入ったかどうかをチェック
		private bool IsValidChars(string text)
		{
			// Returns false at the first character found in the invalid list; an empty string
			// gives true.
			char[] invalidChars = Path.GetInvalidPathChars();
			foreach (char item in text.ToCharArray())
			{
				foreach (char bad in invalidChars)
				{
					if (item == bad)
					{
						return false;
					}
				}
			}
			return true;
		}

		// 使用できない文字列を除去する
		private string RemoveInvalidChars(string text)
		{
			// Null or empty input yields an empty string, so callers never store null.
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}

			char[] badChars = Path.GetInvalidPathChars();

			// 使用できない文字列を除去
			foreach (char item in badChars)
			{
				// Each invalid character is removed wherever it appears; for example, "a", a tab
				// character, then "b.ppt" becomes "ab.ppt".
				text = text.Replace(item.ToString(), "");
			}
			return text;
		}
		
		// 各テキストボックスに文字列が入りきらなかったら、ホバーイベントでToolTipで出力する
		private void textBox_MouseHover(object sender, EventArgs e)
		{
			TextBox tb = sender as TextBox;
			if (tb == null)
			{
				return;
			}
			
			// ToolTipを表示する
			toolTip1.Show(tb.Text, tb);
		}
		
		#endregion

	}
}
