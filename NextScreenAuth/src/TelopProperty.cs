/*
 * Edits the display settings of one telop entry in a window owned by the NsAuthor main form. Load
 * reads the telop text file from the data folder and copies every stored setting from the timeline
 * object into a working TelopObject that the control handlers then update. OK reads the controls
 * again, writes the working values back through SaveTelopData and closes. Cancel and close discard
 * them. Preview writes a temporary stage file through the owner's SaveStage and starts an external
 * player, and stopping or closing kills that player and deletes the file.
 */
namespace Ralvanex.NextScreen.NextScreenAuthor {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.IO;
    using Ralvanex.Utilites;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// NextScreenAuthor で使用するテロップのプロパティ設定画面の定義を行うクラスです。
    /// </summary>
    public class TelopProperty : System.Windows.Forms.Form {
	// //////////////////////////////////////////////////////////////////
	// 内部オブジェクト
	// //////////////////////////////////////////////////////////////////
	private enum PreviewStatus {
	    /// <summary>
	    /// Started is set only after the player process has launched, and the preview button's
	    /// caption follows this state.
	    /// </summary>
	    Started,
	    /// <summary>
	    /// Stopped is the initial state, and the preview button returns to it when it kills the
	    /// player.
	    /// </summary>
	    Stopped
	}


	/// <summary>
	/// プレビュー開始ラベル
	/// </summary>
	private const string PreviewStart = "プレビュー開始";

	/// <summary>
	/// プレビュー終了ラベル
	/// </summary>
	private const string PreviewStop = "プレビュー停止";


	// //////////////////////////////////////////////////////////////////
	// 内部変数
	// //////////////////////////////////////////////////////////////////
        /// <summary>
        /// テロップのタイムラインオブジェクトです。
        /// </summary>
        private TimeLineObject timeLineObj;

        /// <summary>
        /// テロップの本体です。
        /// </summary>
        private TelopObject telop;

	/// <summary>
	/// 設定ファイルです。
	/// </summary>
	private AppConfig appConfig;

	/// <summary>
	/// Load fills this with GetConfigAll alongside appConfig.
	/// </summary>
	private Config newConfig;



	// //////////////////////////////////////////////////////////////////
	// プログラムが使用する変数
	// //////////////////////////////////////////////////////////////////
	/// <summary>
	/// プレビューに使用する一時ステージファイルのパスです。
	/// </summary>
	string temporaryStageFilePath = string.Empty;

	/// <summary>
	/// プレビューの状態です。
	/// </summary>
	PreviewStatus previewStatus = PreviewStatus.Stopped;

	/// <summary>
	/// This holds the running preview player. It is null when no preview runs, and it is killed on
	/// stop or close.
	/// </summary>
	Process fdTelopScreenProcess;



	// //////////////////////////////////////////////////////////////////
	// 
	// //////////////////////////////////////////////////////////////////
	/// <summary>
	/// テロップのタイムラインオブジェクトを取得、設定するプロパティです。
	/// </summary>
	public TimeLineObject TimeLineObj {
	    // This must be set before the form loads, because Load reads the file name and every
	    // stored setting from it.
	    get { return this.timeLineObj; }
	    set { this.timeLineObj = value; }
	}



	// //////////////////////////////////////////////////////////////////
	// コントロール
	// //////////////////////////////////////////////////////////////////
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// This read-only sample shows the telop text with the chosen colours and font, so the user
        /// sees each choice at once.
        /// </summary>
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.NumericUpDown numericUpDown_Wait;
        private System.Windows.Forms.NumericUpDown numericUpDown_Step;
        private System.Windows.Forms.ColorDialog colorDialog1;
        /// <summary>
        /// This is the background colour swatch. Clicking it opens the colour dialog, and its
        /// BackColor mirrors telop.bgcolor.
        /// </summary>
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.FontDialog fontDialog1;
        /// <summary>
        /// This is the foreground colour swatch. It works like panel2 but for telop.fgcolor.
        /// </summary>
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label_FgColorCaption;
        private System.Windows.Forms.Label label_BgColorCaption;
        private System.Windows.Forms.Label label_StepCaption;
        private System.Windows.Forms.Label label_WaitCaption;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;
	private System.Windows.Forms.Panel panel_PreviewTextBox;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.TextBox textBox_FileName;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Button button_FontConfig;
	private System.Windows.Forms.Button button_Preview;
	private System.Windows.Forms.ComboBox comboBox_Directions;
	private System.Windows.Forms.Label label_Direction;
        /// <summary>
        /// This is visible only while CheckTextMaxLength reports that the text does not fit the
        /// current font.
        /// </summary>
        private System.Windows.Forms.Label label_Warring;
        private System.Windows.Forms.CheckBox checkBox_waitAuto;
        /// <summary>
        /// SetTextLengthInformation fills this with the text length and the count that fits.
        /// </summary>
        private System.Windows.Forms.Label label_TextLength;
        private System.Windows.Forms.Label label_duration;
        private System.Windows.Forms.NumericUpDown numericUpDown_Duration;
        private System.Windows.Forms.GroupBox groupBox_Position;
        private System.Windows.Forms.NumericUpDown numericUpDown_Left;
        private System.Windows.Forms.Label label_Top;
        private System.Windows.Forms.NumericUpDown numericUpDown_Top;
        private System.Windows.Forms.Label label_Left;
        private System.Windows.Forms.CheckBox checkBox_Infinity;
        private System.Windows.Forms.Label label_Sec;
        private CheckBox checkBox_transparent;



	// //////////////////////////////////////////////////////////////////
	// 初期化／終端処理
	// //////////////////////////////////////////////////////////////////
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public TelopProperty() {
            // The loop below reaches into the numeric boxes' child controls, so they must exist
            // first.
            InitializeComponent();
            // Mono は数値欄を上下ボタンの下まで広げ、右寄せの数字が隠れるため、数値欄をボタンの横に並べ直す
            foreach (Control updown in new Control[] { numericUpDown_Left, numericUpDown_Top, numericUpDown_Duration, numericUpDown_Step, numericUpDown_Wait }) updown.Controls[1].BringToFront();
        }


        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing) {
            // InitializeComponent never creates components, so after construction it is null and
            // only the base class disposes anything.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// 初期化 
        /// </summary>
        private void InitializeComponent() {
	    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TelopProperty));
	    this.panel1 = new System.Windows.Forms.Panel();
            this.checkBox_Infinity = new System.Windows.Forms.CheckBox();
            this.groupBox_Position = new System.Windows.Forms.GroupBox();
            this.numericUpDown_Left = new System.Windows.Forms.NumericUpDown();
            this.label_Top = new System.Windows.Forms.Label();
            this.numericUpDown_Top = new System.Windows.Forms.NumericUpDown();
            this.label_Left = new System.Windows.Forms.Label();
            this.label_duration = new System.Windows.Forms.Label();
            this.numericUpDown_Duration = new System.Windows.Forms.NumericUpDown();
            this.checkBox_waitAuto = new System.Windows.Forms.CheckBox();
	    this.comboBox_Directions = new System.Windows.Forms.ComboBox();
	    this.label_Direction = new System.Windows.Forms.Label();
	    this.button_Preview = new System.Windows.Forms.Button();
	    this.checkBox_transparent = new System.Windows.Forms.CheckBox();
	    this.panel3 = new System.Windows.Forms.Panel();
	    this.label_FgColorCaption = new System.Windows.Forms.Label();
	    this.button_FontConfig = new System.Windows.Forms.Button();
	    this.panel2 = new System.Windows.Forms.Panel();
	    this.label_BgColorCaption = new System.Windows.Forms.Label();
	    this.label_StepCaption = new System.Windows.Forms.Label();
	    this.numericUpDown_Step = new System.Windows.Forms.NumericUpDown();
	    this.label_WaitCaption = new System.Windows.Forms.Label();
	    this.numericUpDown_Wait = new System.Windows.Forms.NumericUpDown();
	    this.button_Cancel = new System.Windows.Forms.Button();
	    this.button_OK = new System.Windows.Forms.Button();
	    this.label_Warring = new System.Windows.Forms.Label();
	    this.colorDialog1 = new System.Windows.Forms.ColorDialog();
	    this.fontDialog1 = new System.Windows.Forms.FontDialog();
	    this.panel_PreviewTextBox = new System.Windows.Forms.Panel();
	    this.richTextBox1 = new System.Windows.Forms.RichTextBox();
	    this.label1 = new System.Windows.Forms.Label();
	    this.textBox_FileName = new System.Windows.Forms.TextBox();
	    this.label2 = new System.Windows.Forms.Label();
	    this.label_TextLength = new System.Windows.Forms.Label();
	    this.label_Sec = new System.Windows.Forms.Label();
	    this.panel1.SuspendLayout();
	    this.groupBox_Position.SuspendLayout();
	    ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Left)).BeginInit();
	    ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Top)).BeginInit();
	    ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Duration)).BeginInit();
	    ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Step)).BeginInit();
	    ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Wait)).BeginInit();
	    this.panel_PreviewTextBox.SuspendLayout();
	    this.SuspendLayout();
	    // 
	    // panel1
	    // 
	    this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
	    | System.Windows.Forms.AnchorStyles.Right)));
	    this.panel1.Controls.Add(this.label_Sec);
	    this.panel1.Controls.Add(this.checkBox_Infinity);
	    this.panel1.Controls.Add(this.groupBox_Position);
            this.panel1.Controls.Add(this.label_duration);
            this.panel1.Controls.Add(this.numericUpDown_Duration);
            this.panel1.Controls.Add(this.checkBox_waitAuto);
	    this.panel1.Controls.Add(this.comboBox_Directions);
	    this.panel1.Controls.Add(this.label_Direction);
	    this.panel1.Controls.Add(this.button_Preview);
	    this.panel1.Controls.Add(this.checkBox_transparent);
	    this.panel1.Controls.Add(this.panel3);
	    this.panel1.Controls.Add(this.label_FgColorCaption);
	    this.panel1.Controls.Add(this.button_FontConfig);
	    this.panel1.Controls.Add(this.panel2);
	    this.panel1.Controls.Add(this.label_BgColorCaption);
	    this.panel1.Controls.Add(this.label_StepCaption);
	    this.panel1.Controls.Add(this.numericUpDown_Step);
	    this.panel1.Controls.Add(this.label_WaitCaption);
	    this.panel1.Controls.Add(this.numericUpDown_Wait);
	    this.panel1.Controls.Add(this.button_Cancel);
	    this.panel1.Controls.Add(this.button_OK);
	    this.panel1.Location = new System.Drawing.Point(0, 218);
	    this.panel1.Name = "panel1";
	    this.panel1.Size = new System.Drawing.Size(551, 122);
	    this.panel1.TabIndex = 1;
            // 
            // checkBox_Infinity
            // 
            this.checkBox_Infinity.AutoSize = true;
            this.checkBox_Infinity.Location = new System.Drawing.Point(171, 93);
            this.checkBox_Infinity.Name = "checkBox_Infinity";
            this.checkBox_Infinity.Size = new System.Drawing.Size(145, 16);
            this.checkBox_Infinity.TabIndex = 11;
            this.checkBox_Infinity.Text = "表示時間を無期限にする";
            this.checkBox_Infinity.UseVisualStyleBackColor = true;
            this.checkBox_Infinity.CheckedChanged += new System.EventHandler(this.checkBox_Infinity_CheckedChanged);
            // 
            // groupBox_Position
            // 
            this.groupBox_Position.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Position.Controls.Add(this.numericUpDown_Left);
            this.groupBox_Position.Controls.Add(this.label_Top);
            this.groupBox_Position.Controls.Add(this.numericUpDown_Top);
            this.groupBox_Position.Controls.Add(this.label_Left);
            this.groupBox_Position.Location = new System.Drawing.Point(346, 40);
            this.groupBox_Position.Name = "groupBox_Position";
            this.groupBox_Position.Size = new System.Drawing.Size(200, 49);
            this.groupBox_Position.TabIndex = 12;
            this.groupBox_Position.TabStop = false;
            this.groupBox_Position.Text = "表示位置";
            // 
            // numericUpDown_Left
            // 
            this.numericUpDown_Left.Location = new System.Drawing.Point(30, 18);
            this.numericUpDown_Left.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numericUpDown_Left.Minimum = new decimal(new int[] {
            32767,
            0,
            0,
            -2147483648});
            this.numericUpDown_Left.Name = "numericUpDown_Left";
            this.numericUpDown_Left.Size = new System.Drawing.Size(64, 19);
            this.numericUpDown_Left.TabIndex = 20;
            this.numericUpDown_Left.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_Left.ValueChanged += new System.EventHandler(this.numericUpDown_Left_ValueChanged);
            // 
            // label_Top
            // 
            this.label_Top.AutoSize = true;
            this.label_Top.Location = new System.Drawing.Point(106, 20);
            this.label_Top.Name = "label_Top";
            this.label_Top.Size = new System.Drawing.Size(17, 12);
            this.label_Top.TabIndex = 21;
            this.label_Top.Text = "上";
            // 
            // numericUpDown_Top
            // 
            this.numericUpDown_Top.Location = new System.Drawing.Point(129, 18);
            this.numericUpDown_Top.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numericUpDown_Top.Minimum = new decimal(new int[] {
            32767,
            0,
            0,
            -2147483648});
            this.numericUpDown_Top.Name = "numericUpDown_Top";
            this.numericUpDown_Top.Size = new System.Drawing.Size(64, 19);
            this.numericUpDown_Top.TabIndex = 22;
            this.numericUpDown_Top.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_Top.ValueChanged += new System.EventHandler(this.numericUpDown_Top_ValueChanged);
            // 
            // label_Left
            // 
            this.label_Left.AutoSize = true;
            this.label_Left.Location = new System.Drawing.Point(7, 20);
            this.label_Left.Name = "label_Left";
            this.label_Left.Size = new System.Drawing.Size(17, 12);
            this.label_Left.TabIndex = 19;
            this.label_Left.Text = "左";
            // 
            // label_duration
            // 
            this.label_duration.AutoSize = true;
            this.label_duration.Location = new System.Drawing.Point(173, 71);
            this.label_duration.Name = "label_duration";
            this.label_duration.Size = new System.Drawing.Size(53, 12);
            this.label_duration.TabIndex = 17;
            this.label_duration.Text = "表示時間";
            // 
            // numericUpDown_Duration
            // 
            this.numericUpDown_Duration.DecimalPlaces = 1;
            this.numericUpDown_Duration.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.numericUpDown_Duration.Location = new System.Drawing.Point(228, 68);
            this.numericUpDown_Duration.Maximum = new decimal(new int[] {
            86400,
            0,
            0,
            0});
            this.numericUpDown_Duration.Name = "numericUpDown_Duration";
            this.numericUpDown_Duration.Size = new System.Drawing.Size(72, 19);
            this.numericUpDown_Duration.TabIndex = 10;
            this.numericUpDown_Duration.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_Duration.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDown_Duration.EnabledChanged += new System.EventHandler(this.numericUpDown_Duration_EnabledChanged);
            // 
	    // checkBox_waitAuto
            // 
            this.checkBox_waitAuto.AutoSize = true;
            this.checkBox_waitAuto.Location = new System.Drawing.Point(111, 39);
            this.checkBox_waitAuto.Name = "checkBox_waitAuto";
            this.checkBox_waitAuto.Size = new System.Drawing.Size(72, 16);
            this.checkBox_waitAuto.TabIndex = 7;
            this.checkBox_waitAuto.Text = "自動調整";
            this.checkBox_waitAuto.UseVisualStyleBackColor = true;
            this.checkBox_waitAuto.CheckedChanged += new System.EventHandler(this.checkBox_waitAuto_CheckedChanged);
	    // 
	    // comboBox_Directions
	    // 
            this.comboBox_Directions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Directions.FormattingEnabled = true;
            this.comboBox_Directions.Location = new System.Drawing.Point(52, 67);
	    this.comboBox_Directions.Name = "comboBox_Directions";
            this.comboBox_Directions.Size = new System.Drawing.Size(108, 20);
	    this.comboBox_Directions.TabIndex = 9;
            this.comboBox_Directions.SelectedIndexChanged += new System.EventHandler(this.comboBox_Directions_SelectedIndexChanged);
	    // 
	    // label_Direction
	    // 
            this.label_Direction.AutoSize = true;
            this.label_Direction.Location = new System.Drawing.Point(21, 70);
	    this.label_Direction.Name = "label_Direction";
            this.label_Direction.Size = new System.Drawing.Size(29, 12);
	    this.label_Direction.TabIndex = 13;
	    this.label_Direction.Text = "方向";
	    // 
	    // button_Preview
	    // 
	    this.button_Preview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	    this.button_Preview.Location = new System.Drawing.Point(443, 9);
	    this.button_Preview.Name = "button_Preview";
	    this.button_Preview.Size = new System.Drawing.Size(103, 23);
	    this.button_Preview.TabIndex = 13;
	    this.button_Preview.Text = "プレビュー開始";
	    this.button_Preview.UseVisualStyleBackColor = true;
	    this.button_Preview.Click += new System.EventHandler(this.button_Preview_Click);
	    // 
            // checkBox_transparent
            // 
            this.checkBox_transparent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBox_transparent.Location = new System.Drawing.Point(111, 8);
            this.checkBox_transparent.Name = "checkBox_transparent";
            this.checkBox_transparent.Size = new System.Drawing.Size(112, 24);
            this.checkBox_transparent.TabIndex = 3;
            this.checkBox_transparent.Text = "背景を透明にする";
            this.checkBox_transparent.Click += new System.EventHandler(this.checkBox_transparent_Click);
            // 
	    // panel3
	    // 
	    this.panel3.BackColor = System.Drawing.Color.Black;
	    this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	    this.panel3.Location = new System.Drawing.Point(275, 12);
	    this.panel3.Name = "panel3";
	    this.panel3.Size = new System.Drawing.Size(53, 16);
	    this.panel3.TabIndex = 4;
	    this.panel3.Click += new System.EventHandler(this.panel3_Click);
	    // 
	    // label_FgColorCaption
	    // 
	    this.label_FgColorCaption.Location = new System.Drawing.Point(230, 14);
	    this.label_FgColorCaption.Name = "label_FgColorCaption";
	    this.label_FgColorCaption.Size = new System.Drawing.Size(48, 16);
	    this.label_FgColorCaption.TabIndex = 9;
	    this.label_FgColorCaption.Text = "前景色";
	    // 
	    // button_FontConfig
	    // 
	    this.button_FontConfig.Location = new System.Drawing.Point(334, 9);
	    this.button_FontConfig.Name = "button_FontConfig";
	    this.button_FontConfig.Size = new System.Drawing.Size(104, 23);
	    this.button_FontConfig.TabIndex = 5;
	    this.button_FontConfig.Text = "フォントの設定";
	    this.button_FontConfig.Click += new System.EventHandler(this.button_FontConfig_Click);
	    // 
	    // panel2
	    // 
	    this.panel2.BackColor = System.Drawing.Color.Black;
	    this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	    this.panel2.Location = new System.Drawing.Point(52, 12);
	    this.panel2.Name = "panel2";
	    this.panel2.Size = new System.Drawing.Size(53, 16);
	    this.panel2.TabIndex = 2;
	    this.panel2.Click += new System.EventHandler(this.panel2_Click);
	    // 
	    // label_BgColorCaption
	    // 
	    this.label_BgColorCaption.Location = new System.Drawing.Point(8, 14);
	    this.label_BgColorCaption.Name = "label_BgColorCaption";
	    this.label_BgColorCaption.Size = new System.Drawing.Size(48, 16);
	    this.label_BgColorCaption.TabIndex = 6;
	    this.label_BgColorCaption.Text = "背景色";
	    // 
	    // label_StepCaption
	    // 
	    this.label_StepCaption.AutoSize = true;
	    this.label_StepCaption.Location = new System.Drawing.Point(206, 39);
	    this.label_StepCaption.Name = "label_StepCaption";
	    this.label_StepCaption.Size = new System.Drawing.Size(39, 12);
	    this.label_StepCaption.TabIndex = 5;
	    this.label_StepCaption.Text = "ステップ";
	    // 
	    // numericUpDown_Step
	    // 
	    this.numericUpDown_Step.Location = new System.Drawing.Point(247, 37);
	    this.numericUpDown_Step.Minimum = new decimal(new int[] {
	    1,
	    0,
	    0,
	    0});
	    this.numericUpDown_Step.Name = "numericUpDown_Step";
	    this.numericUpDown_Step.Size = new System.Drawing.Size(53, 19);
	    this.numericUpDown_Step.TabIndex = 8;
	    this.numericUpDown_Step.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	    this.numericUpDown_Step.Value = new decimal(new int[] {
	    3,
	    0,
	    0,
	    0});
	    this.numericUpDown_Step.ValueChanged += new System.EventHandler(this.numericUpDown_Step_ValueChanged);
	    // 
	    // label_WaitCaption
	    // 
	    this.label_WaitCaption.AutoSize = true;
	    this.label_WaitCaption.Location = new System.Drawing.Point(12, 40);
	    this.label_WaitCaption.Name = "label_WaitCaption";
	    this.label_WaitCaption.Size = new System.Drawing.Size(38, 12);
	    this.label_WaitCaption.TabIndex = 3;
	    this.label_WaitCaption.Text = "ウェイト";
	    // 
	    // numericUpDown_Wait
	    // 
	    this.numericUpDown_Wait.Location = new System.Drawing.Point(52, 38);
	    this.numericUpDown_Wait.Maximum = new decimal(new int[] {
	    1000,
	    0,
	    0,
	    0});
	    this.numericUpDown_Wait.Minimum = new decimal(new int[] {
	    1,
	    0,
	    0,
	    0});
	    this.numericUpDown_Wait.Name = "numericUpDown_Wait";
	    this.numericUpDown_Wait.Size = new System.Drawing.Size(53, 19);
	    this.numericUpDown_Wait.TabIndex = 6;
	    this.numericUpDown_Wait.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	    this.numericUpDown_Wait.Value = new decimal(new int[] {
	    20,
	    0,
	    0,
	    0});
	    this.numericUpDown_Wait.ValueChanged += new System.EventHandler(this.numericUpDown_Wait_ValueChanged);
	    // 
	    // button_Cancel
	    // 
	    this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	    this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
	    this.button_Cancel.Location = new System.Drawing.Point(471, 95);
	    this.button_Cancel.Name = "button_Cancel";
	    this.button_Cancel.Size = new System.Drawing.Size(75, 23);
	    this.button_Cancel.TabIndex = 1;
	    this.button_Cancel.Text = "キャンセル";
	    this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
	    // 
	    // button_OK
	    // 
	    this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	    this.button_OK.Location = new System.Drawing.Point(391, 95);
	    this.button_OK.Name = "button_OK";
	    this.button_OK.Size = new System.Drawing.Size(75, 23);
	    this.button_OK.TabIndex = 0;
	    this.button_OK.Text = "OK";
	    this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
	    // 
	    // label_Warring
	    // 
	    this.label_Warring.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.label_Warring.ForeColor = System.Drawing.Color.Red;
            this.label_Warring.Location = new System.Drawing.Point(83, 140);
	    this.label_Warring.Name = "label_Warring";
            this.label_Warring.Size = new System.Drawing.Size(395, 26);
	    this.label_Warring.TabIndex = 15;
            this.label_Warring.Text = "このフォントで表示できる文字数を超えているため、テロップ表示ができない可能性があります。「プレビュー開始」ですべての文字が表示されるかどうかを確認してください。";
            // 
            // fontDialog1
            // 
            this.fontDialog1.AllowVerticalFonts = false;
            this.fontDialog1.ShowEffects = false;
	    // 
	    // panel_PreviewTextBox
	    // 
	    this.panel_PreviewTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
	    | System.Windows.Forms.AnchorStyles.Left) 
	    | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_PreviewTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	    this.panel_PreviewTextBox.Controls.Add(this.label_Warring);
	    this.panel_PreviewTextBox.Controls.Add(this.richTextBox1);
	    this.panel_PreviewTextBox.Location = new System.Drawing.Point(0, 48);
	    this.panel_PreviewTextBox.Name = "panel_PreviewTextBox";
            this.panel_PreviewTextBox.Size = new System.Drawing.Size(551, 174);
	    this.panel_PreviewTextBox.TabIndex = 2;
	    // 
	    // richTextBox1
	    // 
	    this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
	    this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
	    this.richTextBox1.Location = new System.Drawing.Point(0, 0);
	    this.richTextBox1.Name = "richTextBox1";
	    this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(549, 172);
	    this.richTextBox1.TabIndex = 1;
	    this.richTextBox1.Text = "";
	    // 
	    // label1
	    // 
	    this.label1.Location = new System.Drawing.Point(0, 6);
	    this.label1.Name = "label1";
	    this.label1.Size = new System.Drawing.Size(160, 16);
	    this.label1.TabIndex = 3;
	    this.label1.Text = "このテロップで使用するファイル：";
	    // 
	    // textBox_FileName
	    // 
	    this.textBox_FileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
	    | System.Windows.Forms.AnchorStyles.Right)));
	    this.textBox_FileName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	    this.textBox_FileName.Location = new System.Drawing.Point(152, 4);
	    this.textBox_FileName.Name = "textBox_FileName";
	    this.textBox_FileName.ReadOnly = true;
            this.textBox_FileName.Size = new System.Drawing.Size(391, 19);
	    this.textBox_FileName.TabIndex = 4;
	    // 
	    // label2
	    // 
	    this.label2.AutoSize = true;
	    this.label2.Location = new System.Drawing.Point(0, 33);
	    this.label2.Name = "label2";
	    this.label2.Size = new System.Drawing.Size(333, 12);
	    this.label2.TabIndex = 5;
	    this.label2.Text = "※これはサンプル画面です。文字の変更はライブラリから行ってください。";
	    // 
	    // label_TextLength
	    // 
	    this.label_TextLength.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
	    | System.Windows.Forms.AnchorStyles.Right)));
	    this.label_TextLength.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
	    this.label_TextLength.Location = new System.Drawing.Point(334, 33);
            this.label_TextLength.Name = "label_TextLength";
            this.label_TextLength.Size = new System.Drawing.Size(209, 13);
	    this.label_TextLength.TabIndex = 6;
	    this.label_TextLength.Text = "label_TextLength";
            this.label_TextLength.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_Sec
            // 
            this.label_Sec.AutoSize = true;
            this.label_Sec.Location = new System.Drawing.Point(302, 71);
            this.label_Sec.Name = "label_Sec";
            this.label_Sec.Size = new System.Drawing.Size(17, 12);
            this.label_Sec.TabIndex = 18;
            this.label_Sec.Text = "秒";
            // 
	    // TelopProperty
	    // 
	    this.AcceptButton = this.button_OK;
	    this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
	    this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(551, 340);
            this.Controls.Add(this.label_TextLength);
            this.Controls.Add(this.label2);
	    this.Controls.Add(this.textBox_FileName);
	    this.Controls.Add(this.label1);
	    this.Controls.Add(this.panel_PreviewTextBox);
	    this.Controls.Add(this.panel1);
	    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
	    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
	    this.Location = new System.Drawing.Point(232, 300);
	    this.MaximizeBox = false;
	    this.Name = "TelopProperty";
	    this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "テロップのプロパティ";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TelopProperty_Closing);
            this.Load += new System.EventHandler(this.TelopProperty_Load);
	    this.panel1.ResumeLayout(false);
	    this.panel1.PerformLayout();
            this.groupBox_Position.ResumeLayout(false);
            this.groupBox_Position.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Left)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Top)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Duration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Step)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Wait)).EndInit();
            this.panel_PreviewTextBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

	}



	// //////////////////////////////////////////////////////////////////
	// 終端処理
	// //////////////////////////////////////////////////////////////////
        /// <summary>
        /// テロップ設定画面を終了します。
        /// </summary>
	private void TelopProperty_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Cleanup errors are swallowed so that closing the dialog is never blocked by a locked
            // file or an already exited player.
            if (!String.IsNullOrEmpty(temporaryStageFilePath)) {
                // The path is left in the field after deletion. A later stop that finds it again
                // only retries a delete that fails silently.
                try {
                    File.Delete(temporaryStageFilePath);
                }
                catch { }
            }
            // This is the same cleanup as the stop branch of the preview button, so closing during
            // a preview leaves no player running.
            if (fdTelopScreenProcess != null) {
                try {
                    fdTelopScreenProcess.Kill();
                }
                catch { }
                // After this, fdTelopScreenProcess is null, which is the state that means no
                // preview is running.
                fdTelopScreenProcess = null;
            }
	    (this.Owner as NsAuthor).telopPropertyFlag = false;
	}



        // //////////////////////////////////////////////////////////////////
        // テロップのデータを保存する
        // //////////////////////////////////////////////////////////////////
        /// <summary>
        /// テロップのデータを保存します。
        /// </summary>
        private void SaveTelopData() {
            // timeLineObj is written only here, called from OK. Cancel or close leaves the project
            // data as it was.
            this.timeLineObj.bold = this.telop.bold;
            // Each field pairs with one in Load and one in CreateTemporaryStageFile. A setting
            // added to one of the three lists must be added to the other two.
            this.timeLineObj.italic = this.telop.italic;
            this.timeLineObj.bgcolor = this.telop.bgcolor;
            this.timeLineObj.fgcolor = this.telop.fgcolor;
            this.timeLineObj.wait = this.telop.wait;
            this.timeLineObj.step = this.telop.step;
            this.timeLineObj.waitAuto = this.telop.waitAuto;
            this.timeLineObj.fontsize = this.telop.fontsize;
            this.timeLineObj.transparent = this.telop.transparent;
            this.timeLineObj.fontname = this.telop.fontname;
            this.timeLineObj.antialias = this.telop.antialias;
            // The names differ here: telop's playingDirections is stored as playingDirection on
            // the timeline object.
            this.timeLineObj.playingDirection = this.telop.playingDirections;
            // This holds -1 for unlimited, 0 for streaming, or the seconds for a static screen, as
            // set by the OK handler.
            this.timeLineObj.playingDuration = this.telop.playingDuration;
            this.timeLineObj.left = this.telop.left;
            this.timeLineObj.top = this.telop.top;
        }



        // //////////////////////////////////////////////////////////////////
        // コントロールに対するアクションの処理
        // //////////////////////////////////////////////////////////////////
	/// <summary>
	/// ＯＫボタンをクリックしたときの処理を記述したメソッドです。
	/// </summary>
	private void button_OK_Click(object sender, System.EventArgs e) {
            // The controls are read again so that telop matches what is on screen, even where no
            // change event ran.
            this.telop.wait = (int)this.numericUpDown_Wait.Value;
            // The step box allows only whole numbers, so the cast loses nothing. Its range is at
            // least 1, enforced by the control.
            this.telop.step = (int)this.numericUpDown_Step.Value;
            this.telop.waitAuto = this.checkBox_waitAuto.Checked;
            this.telop.transparent = this.checkBox_transparent.Checked;
            // The position boxes also have no decimal places, and they hold values from -32767 to
            // 32767.
            this.telop.left = (int)this.numericUpDown_Left.Value;
            this.telop.top = (int)this.numericUpDown_Top.Value;

            // Duration rule: a static screen stores -1 for unlimited or else the seconds, and
            // streaming directions store 0. The tenth is kept, so 12.5 s stays 12.5.
            Direction direction = this.comboBox_Directions.SelectedItem as Direction;
            // If nothing is selected, direction and duration keep whatever the change handlers
            // last wrote into telop.
            if (direction != null) {
                this.telop.playingDirections = direction.DirectionType;
                if (direction.DirectionType == Direction.Directions.StaticScreen) {
                    if (this.checkBox_Infinity.Checked) {
                        // For example, a static telop with unlimited checked saves -1 whatever
                        // number is in the duration box.
                        this.telop.playingDuration = -1;
                    }
                    else {
                        // The value is stored with its tenth. For example, 12.5 in the box is
                        // saved as 12.5.
                        this.telop.playingDuration = (double)this.numericUpDown_Duration.Value;
                    }
                }
                else {
                    // For any streaming direction, the duration box is ignored and 0 is stored.
                    this.telop.playingDuration = 0;
                }
            }


            // This must come after every telop field is set, because SaveTelopData copies them all
            // at once.
            SaveTelopData();

            (this.Owner as NsAuthor).lwh.SelectTreeNode("telop");
            (this.Owner as NsAuthor).lwh.BringToFront();
	    // Close raises Closing, which deletes any preview stage file, kills a running player and
	    // clears the owner's flag.
	    this.Close();
	}


	/// <summary>
	/// キャンセルボタンをクリックしたときの処理を記述したメソッドです。
	/// </summary>
	private void button_Cancel_Click(object sender, System.EventArgs e) {
	    // SaveTelopData is never reached on this path, so timeLineObj keeps the values it had
	    // before the dialog opened.
	    this.Close();
	}


	/// <summary>
	/// テロップのプロパティを読み込みます。
	/// </summary>
	private void TelopProperty_Load(object sender, System.EventArgs e) {
	    // ファイル名をセットする
	    this.textBox_FileName.Text = timeLineObj.fileName;

	    // フォルダー設定ファイルを読み込む
	    appConfig = new AppConfig();
	    // This supplies dataDir, which is used to build the telop file path below.
	    appConfig.GetConfig();

	    newConfig = new Config();
	    newConfig.GetConfigAll();

	    // テロップファイルの読み込みをする
	    this.telop = new TelopObject();
	    // The telop text file lives in the data folder under the timeline object's file name.
	    string telopFilePath = appConfig.dataDir+"\\"+timeLineObj.fileName;
	    // text stays empty only if the read fails, and in that case Load returns before text is
	    // used.
	    string text = "";
	    StreamReader sr = null;
	    try {
		// This constructor opens the file with UTF-8 as the default and detects other encodings
		// from a byte order mark.
		sr = new System.IO.StreamReader(telopFilePath);
		text = sr.ReadToEnd();
	    }
	    catch (System.Exception exp) {
		// The message is a fixed Japanese line followed by the exception's own message.
		string msg = "テロップファイルの読み込みでエラーが発生しました。\r\n"+		    exp.Message;
		// Owner has to be an NsAuthor here. Otherwise the as cast gives null and reading Text
		// throws.
		string cap = (this.Owner as NsAuthor).Text;
		MessageBox.Show(this, msg, cap, MessageBoxButtons.OK, MessageBoxIcon.Error);
		// Closing and returning here keeps the rest of Load from filling controls with no text
		// loaded.
		this.Close();
		// The finally block below still runs before this return, so the reader is closed either
		// way.
		return;
	    }
	    finally {
		// sr is null when the constructor threw, and the empty catch covers that case.
		try { sr.Close(); } catch { }
	    }

	    // These limits come from the designer: wait is 1 to 1000, and step is at least 1 with the
	    // NumericUpDown default maximum of 100. Stored values outside these ranges fall back to 16
	    // and 2, because assigning Value out of range throws.
	    int wmin = (int)this.numericUpDown_Wait.Minimum;
	    int wmax = (int)this.numericUpDown_Wait.Maximum;
	    int smin = (int)this.numericUpDown_Step.Minimum;
	    int smax = (int)this.numericUpDown_Step.Maximum;

	    // The chained assignment gives the sample box and telop.text the same string.
	    this.richTextBox1.Text = this.telop.text = text;
	    // For example, a stored wait of 0 or 1500 is outside 1 to 1000 and becomes 16, while 50
	    // stays 50.
	    this.telop.wait = ((this.timeLineObj.wait >= wmin)&&
		(this.timeLineObj.wait <= wmax))?
		this.timeLineObj.wait: 16;
	    // For example, a stored step of 0 or 101 becomes 2, while 3 stays 3.
	    this.telop.step = ((this.timeLineObj.step >= smin)&&
		(this.timeLineObj.step <= smax))?
		this.timeLineObj.step: 2;
            this.telop.waitAuto = this.timeLineObj.waitAuto;

	    // Assigning Value raises ValueChanged, which writes the same value back into telop.
	    this.numericUpDown_Wait.Value = telop.wait;
	    this.numericUpDown_Step.Value = telop.step;
            // CheckedChanged fires only on an actual change. When waitAuto is true it also
            // disables the wait box, so the check below repeats that step.
            this.checkBox_waitAuto.Checked = telop.waitAuto;

	    // When waitAuto is false, the box stays unchecked, no event fires, and the wait box keeps
	    // its enabled default.
	    if (telop.waitAuto) {
		this.numericUpDown_Wait.Enabled = false;
	    }

            // Colour strings are kept as loaded. Only the swatches and the sample box get parsed
            // Color values.
            this.telop.bgcolor = this.timeLineObj.bgcolor;
	    // Colours are kept as HTML colour strings, and the click handlers write them back with
	    // ToHtml. panel2 sits beside the label reading 背景色, and panel3 beside 前景色.
	    this.panel2.BackColor = ColorTranslator.FromHtml(timeLineObj.bgcolor);

	    this.telop.fgcolor = this.timeLineObj.fgcolor;
	    this.panel3.BackColor = ColorTranslator.FromHtml(timeLineObj.fgcolor);

	    // The sample box takes the same colours as the two swatches, so it opens looking like the
	    // stored telop.
	    this.richTextBox1.BackColor = ColorTranslator.FromHtml(timeLineObj.bgcolor);
	    this.richTextBox1.ForeColor = ColorTranslator.FromHtml(timeLineObj.fgcolor);

	    this.checkBox_transparent.Checked = this.timeLineObj.transparent;
	    // Setting Checked in code does not raise Click, so transparent is copied into telop here
	    // rather than by checkBox_transparent_Click.
	    this.telop.transparent=this.timeLineObj.transparent;

            this.telop.fontname = this.timeLineObj.fontname;
            this.telop.fontsize = this.timeLineObj.fontsize;
            this.telop.italic = this.timeLineObj.italic;
            this.telop.bold = this.timeLineObj.bold;
	    // antialias has no control in this dialog. It passes from the timeline object into telop
	    // and back unchanged.
	    this.telop.antialias = this.timeLineObj.antialias;
            this.telop.playingDirections = this.timeLineObj.playingDirection;
            this.telop.playingDuration = this.timeLineObj.playingDuration;
	    this.telop.left = this.timeLineObj.left;
	    this.telop.top = this.timeLineObj.top;

	    // Bold and italic are combined with a bitwise OR, so both flags set give Bold | Italic.
	    FontStyle fstyle = FontStyle.Regular;

	    if (this.timeLineObj.bold) {
		fstyle |= FontStyle.Bold;
	    }
	    if (this.timeLineObj.italic) {
		fstyle |= FontStyle.Italic;
	    }

	    // The style is rebuilt from the bold and italic flags, since only name, size and those
	    // flags are stored.
	    Font loadfont = new Font(this.timeLineObj.fontname, this.timeLineObj.fontsize, fstyle);
	    // Only the sample box gets this font. CheckTextMaxLength and the font dialog each build
	    // their own font from telop.
	    this.richTextBox1.Font = loadfont;



            // This must follow the text and font fields, because the length check reads them from
            // telop.
            this.SetTextLengthInformation();
            // This has to run before ChangeControlEnabledByValues, which reads the selected item.
            // Selecting an item also raises SelectedIndexChanged, which stores the shown direction
            // in telop.
            this.SetupDirectionsListBox(telop.playingDirections);
            // A positive duration up to 86400 is shown as is, and a negative one means unlimited.
            // Zero or anything larger leaves the designer default of 10 with unlimited unchecked.
            if (this.telop.playingDuration > 0 && this.telop.playingDuration <= (double)this.numericUpDown_Duration.Maximum) {
                // The maximum is 86400 seconds, and for example 30.5 is shown as 30.5.
                this.numericUpDown_Duration.Value = (decimal)this.telop.playingDuration;
            }
            else if (this.telop.playingDuration < 0) {
                // Checking the box raises CheckedChanged, which stores -1 and disables the
                // duration box.
                this.checkBox_Infinity.Checked = true;
            }
            else {
                // The box starts unchecked, so this normally raises no event, and
                // telop.playingDuration keeps the stored 0 or oversize value.
                this.checkBox_Infinity.Checked = false;
            }
            // Positions outside ±32767 show as 0. The ValueChanged handler then writes that 0 into
            // telop.
            this.numericUpDown_Left.Value = ((numericUpDown_Left.Minimum <= telop.left) && (numericUpDown_Left.Maximum >= telop.left)) ? telop.left : 0;
            // Top follows the same rule as Left. For example, a stored top of 40000 shows and is
            // then stored as 0.
            this.numericUpDown_Top.Value = ((numericUpDown_Top.Minimum <= telop.top) && (numericUpDown_Top.Maximum >= telop.top)) ? telop.top : 0;

            // This runs last, once the direction and the unlimited state are in place.
            this.ChangeControlEnabledByValues();
	}



        /// <summary>
        /// A SelectedItem is required. Static screen enables both positions and the duration.
        /// Horizontal streams enable only Top, and vertical streams enable only Left.
        /// </summary>
        private void ChangeControlEnabledByValues() {
            Direction d = this.comboBox_Directions.SelectedItem as Direction;

            // ScalingStatic has no case, so it would leave every enabled state as it was.
            // SetupDirectionsListBox never offers it.
            switch (d.DirectionType) {
            case Direction.Directions.StaticScreen:
                this.numericUpDown_Left.Enabled = true;
                this.numericUpDown_Top.Enabled = true;
                this.checkBox_Infinity.Enabled = true;
                // The duration box is editable only when unlimited is unchecked. The Infinity
                // handler keeps this in step afterwards.
                this.numericUpDown_Duration.Enabled = !this.checkBox_Infinity.Checked;
                break;
            case Direction.Directions.StreamingRightToLeft:
                // For a horizontal stream, only the vertical position is editable, and the
                // unlimited and duration controls are off.
                this.numericUpDown_Left.Enabled = false;
                this.numericUpDown_Top.Enabled = true;
                this.checkBox_Infinity.Enabled = false;
                this.numericUpDown_Duration.Enabled = false;
                break;
            case Direction.Directions.StreamingLeftToRight:
                this.numericUpDown_Left.Enabled = false;
                this.numericUpDown_Top.Enabled = true;
                this.checkBox_Infinity.Enabled = false;
                this.numericUpDown_Duration.Enabled = false;
                break;
            case Direction.Directions.StreamingBottomToTop:
                // For a vertical stream, the reverse holds: Left is editable and Top is not.
                this.numericUpDown_Left.Enabled = true;
                this.numericUpDown_Top.Enabled = false;
                this.checkBox_Infinity.Enabled = false;
                this.numericUpDown_Duration.Enabled = false;
                break;
            case Direction.Directions.StreamingTopToBottom:
                this.numericUpDown_Left.Enabled = true;
                this.numericUpDown_Top.Enabled = false;
                this.checkBox_Infinity.Enabled = false;
                this.numericUpDown_Duration.Enabled = false;
                break;
            }

        }


	/// <summary>
	/// テロップの文字数の情報を表示／再描画します。
	/// </summary>
	private void SetTextLengthInformation() {
	    // CheckTextMaxLength assigns length on every path, as an out parameter must.
	    long length;
	    // The warning shows when the text does not fit the font, and length receives the count
	    // that fits.
	    this.label_Warring.Visible = !this.CheckTextMaxLength(out length);

	    // Example: "文字数：120  表示可数：80" goes with the warning shown.
	    string msg = string.Format("文字数：{0}  表示可数：{1}", this.telop.text.Length, length);
	    // This is refreshed in Load and after a font change. Those are the only places where the
	    // text or font changes in this dialog.
	    this.label_TextLength.Text = msg;
	}



	/// <summary>
	/// すべての文字が表示できる最大の文字数を計算します。
	/// </summary>
	/// <param name="maxLength">最大文字数</param>
	/// <returns>文字が表示できる場合は <c>true</c> を、表示できない場合は <c>false</c> を返します。</returns>
	private bool CheckTextMaxLength(out long maxLength) {
	    // The style is built from telop, not from the sample box, so it reflects the latest font
	    // dialog choice.
	    FontStyle fs = FontStyle.Regular;
	    if (this.telop.italic) {
		fs |= FontStyle.Italic;
	    }
	    if (this.telop.bold) {
		fs |= FontStyle.Bold;
	    }

	    // The font exists only for the measurement and is disposed when the using block ends.
	    using (Font font = new Font(this.telop.fontname, this.telop.fontsize, fs)) {
		return Utilities.CheckTextMaxLength(telop.text, font, out maxLength);
	    }
	}



        /// <summary>
        /// ScalingStatic is never offered. A stored ScalingStatic shows as right-to-left and is
        /// saved that way on OK.
        /// </summary>
        private void SetupDirectionsListBox(Direction.Directions direction) {
            // Clearing first keeps repeated calls from adding duplicate entries.
            this.comboBox_Directions.Items.Clear();

            if (direction == Direction.Directions.ScalingStatic) {
                direction = Direction.Directions.StreamingRightToLeft;
            }

            // dlst collects one Direction wrapper per offered direction type. The combo box items
            // are these same objects.
            List<Direction> dlst = new List<Direction>();
            // Enum.GetValues returns one entry per named member, so members that share a value
            // appear more than once. The Exists check below skips those repeats.
            Direction.Directions[] drs = (Direction.Directions[])Enum.GetValues(typeof(Direction.Directions));
            Direction selectedItem = null;
            foreach (Direction.Directions dr in drs) {
                if (dr == Direction.Directions.ScalingStatic || dlst.Exists(x => x.DirectionType == dr)) { continue; }

                Direction d = new Direction(dr);
                dlst.Add(d);
                if (direction == dr) {
                    // The selected item must be the very object added to the list, because
                    // SelectedItem is matched against the items.
                    selectedItem = d;
                }
            }

            this.comboBox_Directions.Items.AddRange(dlst.ToArray());
            // Setting SelectedItem raises SelectedIndexChanged. Once telop exists, that handler
            // stores the direction and updates the enabled controls.
            this.comboBox_Directions.SelectedItem = selectedItem;
        }


	/// <summary>
	/// 背景の色をクリックしたときに色変更パネルを表示します。
	/// </summary>
	private void panel2_Click(object sender, System.EventArgs e) {
	    // colorDialog1 is shared with the foreground picker, so it opens on whichever colour was
	    // chosen last.
	    if (this.colorDialog1.ShowDialog() == DialogResult.OK) {
		this.panel2.BackColor = colorDialog1.Color;
		this.richTextBox1.BackColor = colorDialog1.Color;
		// ToHtml gives a colour name for named colours and #RRGGBB otherwise. For example, Red
		// gives "Red" and RGB 18, 52, 86 gives "#123456".
		this.telop.bgcolor = ColorTranslator.ToHtml(colorDialog1.Color);
	    }
	}



	/// <summary>
	/// フォントの設定メニューをクリックしたときにフォント選択画面を表示します。
	/// </summary>
	private void button_FontConfig_Click(object sender, System.EventArgs e) {
	    FontStyle fs = FontStyle.Regular;
	    if (this.telop.bold) {
		fs|=FontStyle.Bold;
	    }
	    if (this.telop.italic) {
		fs|=FontStyle.Italic;
	    }

	    // The fields come from telop, so a font picked earlier in this session is what the dialog
	    // shows.
	    Font selectedfont = new Font(this.telop.fontname, this.telop.fontsize, fs );
	    // The dialog opens on the telop's current font so that cancelling loses nothing.
	    this.fontDialog1.Font = selectedfont;
	    
	    if (this.fontDialog1.ShowDialog() == DialogResult.OK ) {
		this.richTextBox1.Font = this.fontDialog1.Font;
		// Only the name, size, bold and italic are kept, so any other style from the dialog is
		// dropped when the font is rebuilt elsewhere.
		this.telop.fontname = this.fontDialog1.Font.Name;
		this.telop.fontsize = this.fontDialog1.Font.Size;
		this.telop.bold = this.fontDialog1.Font.Bold;
		this.telop.italic = this.fontDialog1.Font.Italic;

                long length;
                // The new font is already stored in telop at this point. The warning only advises
                // and does not undo the choice.
                if (!this.CheckTextMaxLength(out length)) {
                    string cap = "注意";
                    string msg = string.Format("このフォント設定で表示可能な文字数を超えています。\n\n表示可能文字数：{0}\n\nフォントサイズを小さくするか、文字数を減らすことをお勧めします。\n（DirectXを有効にしたとき、テロップ表示はすべての文字を表示させた範囲が縦横ともに32,768ピクセル内でなければなりません。）", length);
                    MessageBox.Show(this,msg, cap, MessageBoxButtons.OK,MessageBoxIcon.Warning);
                }

                // The label is refreshed whether or not the warning box was shown.
                this.SetTextLengthInformation();
	    }
	}


	/// <summary>
	/// 前景の色をクリックしたときに色変更パネルを表示します。
	/// </summary>
	private void panel3_Click(object sender, System.EventArgs e) {
	    if (this.colorDialog1.ShowDialog() == DialogResult.OK) {
		this.panel3.BackColor = colorDialog1.Color;
		this.richTextBox1.ForeColor = colorDialog1.Color;
		// The foreground choice updates the swatch, the sample text colour and the stored HTML
		// string together.
		this.telop.fgcolor = ColorTranslator.ToHtml(colorDialog1.Color);
	    }
	}


	/// <summary>
	/// 背景設定チェックボックスをクリックしたときの処理を記述したメソッドです。
	/// </summary>
	private void checkBox_transparent_Click(object sender, System.EventArgs e) {
	    // Click is raised after the box toggles, so Checked already holds the new state. The
	    // warning appears only when turning transparency on.
	    if (this.checkBox_transparent.Checked) {
		MessageBox.Show("透明な背景は、ご使用の環境によっては正常に表示されない場合があります。\r\nまた、全体の処理に負荷がかかりますので、ご注意ください。\r\n※OpenGLまたはDirectXオプションが有効の場合は背景は透明になりません。", "注意",
		    MessageBoxButtons.OK, MessageBoxIcon.Warning);
	    }
	    // This assignment runs for both states, so unticking clears the flag without any message.
	    this.telop.transparent = this.checkBox_transparent.Checked;
	}



	/// <summary>
	/// プレビュー開始ボタンをクリックしたときの処理を記述したメソッドです。
	/// </summary>
	private void button_Preview_Click(object sender, EventArgs e) {
	    // プレビュー中はイベントを呼ばないようにする
	    (sender as Button).Enabled = false;

	    // The button stays disabled while the status changes, so a second click cannot start or
	    // stop twice. If the start fails, the status stays Stopped.
	    if (this.previewStatus == PreviewStatus.Stopped) {
                // On failure, the button is re-enabled with its caption unchanged, and the status
                // stays Stopped.
                if (!this.StartMelnotixTelopPreview()) {
                    (sender as Button).Enabled = true;
                    return;
                }
		// The status changes only after the player has started, and the caption switches to the
		// stop label.
		this.previewStatus = PreviewStatus.Started;
		(sender as Button).Text = PreviewStop;
	    }
	    else {
                // テンポラリファイルを削除する
                if (!String.IsNullOrEmpty(temporaryStageFilePath)) {
                    // Errors are ignored here, as in Closing, so that stopping cannot fail on a
                    // locked or missing file.
                    try {
                        File.Delete(temporaryStageFilePath);
                    }
                    catch { }
                }

                // プレビューを停止する
                if (fdTelopScreenProcess != null) {
                    try {
                        fdTelopScreenProcess.Kill();
                    }
                    catch { }
                    // Clearing the field marks that no player belongs to this dialog any more.
                    fdTelopScreenProcess = null;
                }
		this.previewStatus = PreviewStatus.Stopped;
		(sender as Button).Text = PreviewStart;
	    }

	    (sender as Button).Enabled = true;
	}



        // Fdse用のテンポラリステージファイルを作成し、プレビューを開始します。
        private bool StartMelnotixTelopPreview() {
            // The path is stored before the checks below, so a stage file written here is deleted
            // on stop or close even if the player then fails to start.
            temporaryStageFilePath = CreateTemporaryStageFile();
            // An empty path means SaveStage did not succeed or no NsAuthor owner was present.
            if (String.IsNullOrEmpty(temporaryStageFilePath)) {
                return false;
            }

            string dir = Path.Combine("Melnotix", "x86");
            string exe = Path.Combine(dir, "FdTelopScreen.exe");
            // The player is looked up as Melnotix\x86\FdTelopScreen.exe under the application's
            // startup folder, whatever the current directory is.
            exe = Path.Combine(Application.StartupPath, exe);
            // Without the player executable no preview can start, so the stage file just written
            // is deleted again. The caller then leaves the status at Stopped and re-enables the
            // button.
            if (!File.Exists(exe)) {
                // 実行ファイルが存在しない場合 → fdseを使えない
                try {
                    File.Delete(temporaryStageFilePath);
                }
                catch { }
                return false;
            }

            // The screen ID and the quoted stage path are passed to the player. Quoting keeps a
            // path with spaces as a single argument.
            string arg = string.Format("-i {0} -s \"{1}\" -a true -t false -l false ", timeLineObj.screenID, temporaryStageFilePath);
            // The arguments are passed as one string, and the player does its own parsing.
            ProcessStartInfo psi = new ProcessStartInfo(exe, arg);
            try {
                fdTelopScreenProcess = Process.Start(psi);
                // This waits up to one second for the player to become idle, so that its main
                // window is likely to exist. If it is not ready, the handle stays zero and the
                // owner step is skipped while the preview still runs.
                fdTelopScreenProcess.WaitForInputIdle(1000);
                // A zero handle means no main window exists yet. The preview then runs without
                // this dialog as its owner.
                if (fdTelopScreenProcess.MainWindowHandle != IntPtr.Zero) {
                    // HandleRef keeps the Process object reachable until the native call has
                    // finished with the window handle.
                    HandleRef wh = new HandleRef(fdTelopScreenProcess, fdTelopScreenProcess.MainWindowHandle);

                    // オーナーウィンドウ (GWLP_HWNDPARENT) をこの画面にする
                    WinUser.SetWindowLongPtr(wh, (int)WinUser.GWL.GWL_HWNDPARENT, this.Handle);
                }
            }
            catch {
                // Any exception while starting or waiting lands here, and the caller treats it
                // like a missing executable.
                return false;
            }

	    // Reaching here means the process started, whether or not the owner window was set.
	    return true;
        }

	/// <summary>
	/// This method has no body.
	/// </summary>
	private void StartLegacyTelopPreview() {
        }

        // 一時的なステージファイルを作成します。エラーが発生したときは空文字列を返します。
        private string CreateTemporaryStageFile() {
            // The file name comes from the millisecond tick count, e.g. 123456 gives
            // "123456.tstg". The tick count can be negative, in which case the name starts with a
            // minus sign.
            string fname = string.Format("{0}.tstg", Environment.TickCount.ToString());

            // Without an NsAuthor owner, no stage data is available, and the method falls through
            // to return an empty string.
            if (this.Owner != null) {
                NsAuthor ns = this.Owner as NsAuthor;
                if (ns != null) {
                    // テロップのプレビューに必要なデータを一時的に作成する
                    StageInfo si = ns.swh.stage;

                    // スクリーンのデータを作る
                    string screenID = timeLineObj.screenID;
                    // The index is looked up by the telop's screen ID, so the preview uses the
                    // screen that this telop belongs to.
                    int index = ns.swh.GetScreenObjectIndex(screenID);
                    // This is a copy, so moving X and Y for the preview leaves the project's own
                    // screen object where it was.
                    ScreenObject so = ns.swh.screenObjects[index].ShallowCopy();


                    // The screen keeps its own size, and only its position is changed for the
                    // preview.
                    int width = so.Width;
                    int height = so.Height;

                    // The preview is placed just under the dialog's bottom edge. It is centred on
                    // the dialog when the widths differ.
                    int left = this.Left;
                    // For example, a dialog at Top 300 with Height 379 places the preview at Y
                    // 679.
                    int top = this.Top + this.Height;

                    if (width != this.Width) {
                        try {
                            // Example: Left 100, dialog width 567, screen width 400 gives 100 +
                            // 167/2 = 100 + 83 = 183. A screen wider than the dialog gets a
                            // negative offset and reaches past its left edge.
                            left = this.Left + (this.Width - width) / 2;
                        }
                        catch {
                            left = 0;
                        }
                    }

                    // The copy gets the computed position, while the project's screen object keeps
                    // its own X and Y.
                    so.X = left;
                    so.Y = top;


                    // テロップのデータを作る
                    TimeLineObject tlo = this.timeLineObj.ShallowCopy();
                    tlo.bold = this.telop.bold;
                    tlo.italic = this.telop.italic;
                    tlo.bgcolor = this.telop.bgcolor;
                    tlo.fgcolor = this.telop.fgcolor;
                    tlo.wait = this.telop.wait;
                    tlo.step = this.telop.step;
                    tlo.waitAuto = this.telop.waitAuto;
                    tlo.fontsize = this.telop.fontsize;
                    tlo.transparent = this.telop.transparent;
                    tlo.fontname = this.telop.fontname;
                    tlo.antialias = this.telop.antialias;
                    tlo.playingDirection = this.telop.playingDirections;
                    tlo.playingDuration = this.telop.playingDuration;
                    tlo.left = this.telop.left;
                    tlo.top = this.telop.top;

                    int iTelopIndex = ns.swh.GetScreenTimeLineObjectIndex(screenID);
                    // The screen's timeline entry list for the preview is reduced to the single
                    // edited telop below.
                    ScreenTimeLineObject stlo = ns.swh.screenTimeLineObjs[iTelopIndex].ShallowCopy();
                    stlo.tlo.Clear();
                    stlo.tlo.Add(tlo);

                    // The stage written for the preview holds exactly one screen and one telop
                    // entry.
                    List<ScreenObject> solst = new List<ScreenObject>();
                    solst.Add(so);

                    List<ScreenTimeLineObject> stolst = new List<ScreenTimeLineObject>();
                    stolst.Add(stlo);


                    // Fdse用の一時ファイルを作る

                    string actualPath;
                    // SaveStage reports the path it actually wrote. That path is what later gets
                    // deleted, so it is returned rather than fname.
                    if (ns.SaveStage(si, solst, stolst, fname, false, out actualPath)) {
                        // SaveStage reports success separately, so a false return falls through to
                        // the empty-string failure value.
                        return actualPath;
                    }
                }
            }

            // An empty string means failure, and callers test for it with IsNullOrEmpty.
            return String.Empty;
        }


	/// <summary>
	/// ステップコントロールの値が変更されたときの処理を記述したメソッドです。
	/// </summary>
	private void numericUpDown_Step_ValueChanged(object sender, System.EventArgs e) {
	    System.Windows.Forms.NumericUpDown nud = (System.Windows.Forms.NumericUpDown)sender;
	    // The step box has no decimal places, so the cast keeps the whole value.
	    this.telop.step = (int)nud.Value;
	    this.SpeedChanged();
	}


	/// <summary>
	/// ウェイトコントロールの値が変更されたときの処理を記述したメソッドです。
	/// </summary>
	private void numericUpDown_Wait_ValueChanged(object sender, System.EventArgs e) {
	    System.Windows.Forms.NumericUpDown nud = (System.Windows.Forms.NumericUpDown)sender;
	    // This also fires from Load's Value assignment, which writes back the value Load has just
	    // chosen.
	    this.telop.wait = (int)nud.Value;
	    this.SpeedChanged();
	}



	/// <summary>
	/// ウエイトまたはスピードが変更したときの処理を記述したメソッドです。
	/// </summary>
	private void SpeedChanged() {
	}



        private void comboBox_Directions_SelectedIndexChanged(object sender, EventArgs e) {
            ComboBox cb = sender as ComboBox;
            // The guards make the handler return quietly when the sender or the item is not of the
            // expected type.
            if (cb == null) { return; }

            // telop is null until Load creates it, and this guard keeps an earlier selection event
            // harmless.
            if (this.telop == null) { return; }

            Direction d = cb.SelectedItem as Direction;
            if (d == null) { return; }
            // The direction is stored at once, but playingDuration is not changed here. The OK
            // handler reapplies the duration rule.
            this.telop.playingDirections = d.DirectionType;

            this.ChangeControlEnabledByValues();
        }

        private void checkBox_waitAuto_CheckedChanged(object sender, EventArgs e) {
            CheckBox cb = sender as CheckBox;
            if (cb != null) {
                // waitAuto is stored independently of the wait value, so turning it off brings
                // back the earlier manual wait.
                this.telop.waitAuto = cb.Checked;
                // Automatic wait disables the manual value, but that value is still kept in
                // telop.wait.
                this.numericUpDown_Wait.Enabled = !cb.Checked;
            }
        }

        private void checkBox_Infinity_CheckedChanged(object sender, EventArgs e) {
            CheckBox cb = sender as CheckBox;
            if (cb != null) {
                this.numericUpDown_Duration.Enabled = !cb.Checked;
                if (cb.Checked) {
                    // -1 is the unlimited marker, the same value OK stores and Load turns back
                    // into a checked box.
                    this.telop.playingDuration = -1;
                }
                else {
                    Direction d = this.comboBox_Directions.SelectedItem as Direction;
                    if (d == null) { return; }
                    if (d.DirectionType == Direction.Directions.StaticScreen) {
                        // Here the tenth is kept, e.g. 12.5. The OK button stores the int value
                        // again afterwards.
                        this.telop.playingDuration = (double)numericUpDown_Duration.Value;
                    }
                    else {
                        // A streaming direction gets 0, matching the OK rule for streaming telops.
                        this.telop.playingDuration = 0;
                    }
                }
            }
        }

        private void numericUpDown_Left_ValueChanged(object sender, EventArgs e) {
            // The value is truncated to an int. The box has no decimal places, so this is exact.
            this.telop.left = (int)this.numericUpDown_Left.Value;
        }

        private void numericUpDown_Top_ValueChanged(object sender, EventArgs e) {
            this.telop.top = (int)this.numericUpDown_Top.Value;
        }

        /// <summary>
        /// The caption and unit labels follow the duration box's enabled state.
        /// </summary>
        private void numericUpDown_Duration_EnabledChanged(object sender, EventArgs e) {
            Control c = sender as Control;
            if (c != null) {
                // Both labels are dimmed together with the duration box, whichever code changed
                // its Enabled state.
                this.label_duration.Enabled = c.Enabled;
                this.label_Sec.Enabled = c.Enabled;
            }
        }
    }
}
