/*
 * Edits the timing and transitions of one image entry of a timeline, and previews them. Load reads
 * the entry's image and its neighbours' images into memory, clamps the stored times into the
 * controls, and copies the raw values into the scratch object tmpTLO. Control events then write
 * into tmpTLO, and OK validates the controls and copies tmpTLO back into timeLineObj. Preview
 * starts a background thread that draws through NsDrawImage onto the picture box; threadStatus and
 * threadHandle tie it to stop, resize and closing. TimeLineObj and an NsAuthor owner must be set
 * before the form loads, while null neighbours are allowed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// ImageProperty の概要の説明です。
	/// </summary>
	public class ImageProperty : System.Windows.Forms.Form
	{
        /// <summary>
        /// Chooses what Paint draws while effectFlag is set; Paint has a case only for None.
        /// </summary>
        private enum EffectMode
        {
            None,
            Fade,
            Blinds,
            Cover
        }
        private enum Blinds
        {
            up,
            down
        }
        private enum Cover
        {
            Up,
            Down,
            Right,
            Left
        }
        /// <summary>
        /// True while a preview worker is running. StartPreview sets it, and its finally block, the
        /// Stop click and a resize clear it; the Preview button reads it to choose between start
        /// and stop.
        /// </summary>
        private bool threadStatus = false;
        /// <summary>
        /// The latest preview worker, kept so that Stop, resize and closing can abort it.
        /// </summary>
        private System.Threading.Thread threadHandle;
        /// <summary>
        /// Taken from the owner's Config.DataDir in Load; every image path is this directory, a
        /// backslash and an entry's fileName.
        /// </summary>
        private string dataDirectory;
        private string imageFilePath;

        /// <summary>
        /// The entry under edit. Only SaveToObject writes to it, so Cancel or a failed check leaves
        /// it unchanged.
        /// </summary>
        private TimeLineObject timeLineObj;
        public TimeLineObject TimeLineObj
        {
            get { return this.timeLineObj; }
            set { this.timeLineObj = value; }
        }

        /// <summary>
        /// Neighbour entries used only for preview frames; null, or a mediaType other than "image",
        /// gives a black frame instead.
        /// </summary>
        private TimeLineObject prevTimeLineObj = null;
        public TimeLineObject PrevTimeLineObj
        {
            get { return this.prevTimeLineObj; }
            set { this.prevTimeLineObj = value; }
        }

        private TimeLineObject nextTimeLineObj = null;
        public TimeLineObject NextTimeLineObj
        {
            get { return this.nextTimeLineObj; }
            set { this.nextTimeLineObj = value; }
        }

        /// <summary>
        /// Decoded in Load from in-memory copies of the files; Paint always draws currentImage, and
        /// the preview worker reads all three.
        /// </summary>
        private System.Drawing.Image currentImage;
        private System.Drawing.Image prevImage;
        private System.Drawing.Image nextImage;

        /// <summary>
        /// Scratch copy of the five editable fields, created at the end of Load; until then it is
        /// null, and the control handlers that write to it fail inside their try blocks.
        /// </summary>
        private TimeLineObject tmpTLO;

        /// <summary>
        /// Reference to currentImage saved when a preview starts and put back on stop and on
        /// resize.
        /// </summary>
        private System.Drawing.Image tmpImage;

        private float[][] identityColorMatrix = {
                new float[]{1, 0, 0, 0, 0},
                new float[]{0, 1, 0, 0, 0},
                new float[]{0, 0, 1, 0, 0},
                new float[]{0, 0, 0, 1, 0},
                new float[]{0, 0, 0, 0, 1}
                };

        private bool effectFlag;
        private EffectMode effectMode;


		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Panel panel_Picture;
        private System.Windows.Forms.Label label_FineNameDisp;
        private System.Windows.Forms.Label label_Time;
        private System.Windows.Forms.GroupBox groupBox_Transition;
        /// <summary>
        /// The show time box runs from 1 to 86400 seconds with one decimal and starts at 5.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDown_Image_Sec;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox_Picture;
        private System.Windows.Forms.GroupBox groupBox_Trans_In;
        /// <summary>
        /// The entry combo holds five items, index 0 to 4, while the exit combo holds four, 0 to 3,
        /// so the cover item exists only on the entry side.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_TransIn_Type;
        /// <summary>
        /// Both transition boxes run from 0.1 to 10 seconds in steps of 0.5 with one decimal and
        /// start at 1.0.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDown_TransIn_Sec;
        private System.Windows.Forms.Label label_TransIn_Sec;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown numericUpDown_TransOut_Sec;
        private System.Windows.Forms.ComboBox comboBox_TransOut_Type;
        private System.Windows.Forms.Button button_Preview;
        private System.Windows.Forms.Button button_Cancel;
        /// <summary>
        /// Read-only and out of the tab order; Load fills it with the entry's fileName.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_FileName;
        private System.Windows.Forms.Button button_OK;

		public ImageProperty()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Mono は数値欄を上下ボタンの下まで広げ、右寄せの数字が隠れるため、数値欄をボタンの横に並べ直す
			foreach (Control updown in new Control[] { numericUpDown_TransOut_Sec, numericUpDown_TransIn_Sec, numericUpDown_Image_Sec }) updown.Controls[1].BringToFront();
		}

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is released here; the child controls go with
			// base.Dispose.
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
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageProperty));
            this.panel_Picture = new System.Windows.Forms.Panel();
            this.label_FineNameDisp = new System.Windows.Forms.Label();
            this.label_Time = new System.Windows.Forms.Label();
            this.groupBox_Transition = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.numericUpDown_TransOut_Sec = new System.Windows.Forms.NumericUpDown();
            this.comboBox_TransOut_Type = new System.Windows.Forms.ComboBox();
            this.groupBox_Trans_In = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label_TransIn_Sec = new System.Windows.Forms.Label();
            this.numericUpDown_TransIn_Sec = new System.Windows.Forms.NumericUpDown();
            this.comboBox_TransIn_Type = new System.Windows.Forms.ComboBox();
            this.numericUpDown_Image_Sec = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.button_Preview = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.textBox_FileName = new System.Windows.Forms.TextBox();
            this.pictureBox_Picture = new System.Windows.Forms.PictureBox();
            this.panel_Picture.SuspendLayout();
            this.groupBox_Transition.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TransOut_Sec)).BeginInit();
            this.groupBox_Trans_In.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TransIn_Sec)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Image_Sec)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Picture)).BeginInit();
            this.SuspendLayout();
            // 
            // panel_Picture
            // 
            this.panel_Picture.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_Picture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_Picture.Controls.Add(this.pictureBox_Picture);
            this.panel_Picture.Location = new System.Drawing.Point(224, 16);
            this.panel_Picture.Name = "panel_Picture";
            this.panel_Picture.Size = new System.Drawing.Size(320, 240);
            this.panel_Picture.TabIndex = 0;
            // 
            // label_FineNameDisp
            // 
            this.label_FineNameDisp.Location = new System.Drawing.Point(8, 8);
            this.label_FineNameDisp.Name = "label_FineNameDisp";
            this.label_FineNameDisp.Size = new System.Drawing.Size(100, 16);
            this.label_FineNameDisp.TabIndex = 1;
            this.label_FineNameDisp.Text = "ファイル名";
            // 
            // label_Time
            // 
            this.label_Time.Location = new System.Drawing.Point(8, 48);
            this.label_Time.Name = "label_Time";
            this.label_Time.Size = new System.Drawing.Size(100, 16);
            this.label_Time.TabIndex = 2;
            this.label_Time.Text = "表示時間";
            // 
            // groupBox_Transition
            // 
            this.groupBox_Transition.Controls.Add(this.groupBox1);
            this.groupBox_Transition.Controls.Add(this.groupBox_Trans_In);
            this.groupBox_Transition.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox_Transition.Location = new System.Drawing.Point(16, 88);
            this.groupBox_Transition.Name = "groupBox_Transition";
            this.groupBox_Transition.Size = new System.Drawing.Size(200, 176);
            this.groupBox_Transition.TabIndex = 3;
            this.groupBox_Transition.TabStop = false;
            this.groupBox_Transition.Text = "トランジッション";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.numericUpDown_TransOut_Sec);
            this.groupBox1.Controls.Add(this.comboBox_TransOut_Type);
            this.groupBox1.Location = new System.Drawing.Point(8, 96);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(184, 72);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "終了時";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 16);
            this.label4.TabIndex = 5;
            this.label4.Text = "時間";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(16, 22);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(32, 16);
            this.label5.TabIndex = 4;
            this.label5.Text = "種類";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(118, 49);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(25, 16);
            this.label6.TabIndex = 3;
            this.label6.Text = "秒";
            // 
            // numericUpDown_TransOut_Sec
            // 
            this.numericUpDown_TransOut_Sec.DecimalPlaces = 1;
            this.numericUpDown_TransOut_Sec.Increment = new System.Decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.numericUpDown_TransOut_Sec.Location = new System.Drawing.Point(48, 46);
            this.numericUpDown_TransOut_Sec.Maximum = new System.Decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDown_TransOut_Sec.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDown_TransOut_Sec.Name = "numericUpDown_TransOut_Sec";
            this.numericUpDown_TransOut_Sec.Size = new System.Drawing.Size(64, 19);
            this.numericUpDown_TransOut_Sec.TabIndex = 5;
            this.numericUpDown_TransOut_Sec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_TransOut_Sec.Value = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_TransOut_Sec.ValueChanged += new System.EventHandler(this.numericUpDown_TransOut_Sec_ValueChanged);
            this.numericUpDown_TransOut_Sec.Leave += new System.EventHandler(this.numericUpDown_TransOut_Sec_Leave);
            // 
            // comboBox_TransOut_Type
            // 
            this.comboBox_TransOut_Type.Items.AddRange(new object[] {
            "なし",
            "フェードアウト",
            "ブラインド（上）",
            "ブラインド（下）"});
            this.comboBox_TransOut_Type.Location = new System.Drawing.Point(48, 18);
            this.comboBox_TransOut_Type.Name = "comboBox_TransOut_Type";
            this.comboBox_TransOut_Type.Size = new System.Drawing.Size(121, 20);
            this.comboBox_TransOut_Type.TabIndex = 4;
            this.comboBox_TransOut_Type.Text = "なし";
            this.comboBox_TransOut_Type.SelectionChangeCommitted += new System.EventHandler(this.comboBox_TransOut_Type_SelectionChangeCommitted);
            // 
            // groupBox_Trans_In
            // 
            this.groupBox_Trans_In.Controls.Add(this.label3);
            this.groupBox_Trans_In.Controls.Add(this.label2);
            this.groupBox_Trans_In.Controls.Add(this.label_TransIn_Sec);
            this.groupBox_Trans_In.Controls.Add(this.numericUpDown_TransIn_Sec);
            this.groupBox_Trans_In.Controls.Add(this.comboBox_TransIn_Type);
            this.groupBox_Trans_In.Location = new System.Drawing.Point(8, 16);
            this.groupBox_Trans_In.Name = "groupBox_Trans_In";
            this.groupBox_Trans_In.Size = new System.Drawing.Size(184, 72);
            this.groupBox_Trans_In.TabIndex = 2;
            this.groupBox_Trans_In.TabStop = false;
            this.groupBox_Trans_In.Text = "開始時";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(32, 16);
            this.label3.TabIndex = 5;
            this.label3.Text = "時間";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 16);
            this.label2.TabIndex = 4;
            this.label2.Text = "種類";
            // 
            // label_TransIn_Sec
            // 
            this.label_TransIn_Sec.Location = new System.Drawing.Point(118, 48);
            this.label_TransIn_Sec.Name = "label_TransIn_Sec";
            this.label_TransIn_Sec.Size = new System.Drawing.Size(25, 16);
            this.label_TransIn_Sec.TabIndex = 3;
            this.label_TransIn_Sec.Text = "秒";
            // 
            // numericUpDown_TransIn_Sec
            // 
            this.numericUpDown_TransIn_Sec.DecimalPlaces = 1;
            this.numericUpDown_TransIn_Sec.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.numericUpDown_TransIn_Sec.Increment = new System.Decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.numericUpDown_TransIn_Sec.Location = new System.Drawing.Point(48, 46);
            this.numericUpDown_TransIn_Sec.Maximum = new System.Decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDown_TransIn_Sec.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDown_TransIn_Sec.Name = "numericUpDown_TransIn_Sec";
            this.numericUpDown_TransIn_Sec.Size = new System.Drawing.Size(64, 19);
            this.numericUpDown_TransIn_Sec.TabIndex = 3;
            this.numericUpDown_TransIn_Sec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_TransIn_Sec.Value = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_TransIn_Sec.ValueChanged += new System.EventHandler(this.numericUpDown_TransIn_Sec_ValueChanged);
            this.numericUpDown_TransIn_Sec.Leave += new System.EventHandler(this.numericUpDown_TransIn_Sec_Leave);
            // 
            // comboBox_TransIn_Type
            // 
            this.comboBox_TransIn_Type.Items.AddRange(new object[] {
            "なし",
            "フェードイン",
            "ブラインド（上）",
            "ブラインド（下）",
            "カバー（左から右）"});
            this.comboBox_TransIn_Type.Location = new System.Drawing.Point(48, 18);
            this.comboBox_TransIn_Type.Name = "comboBox_TransIn_Type";
            this.comboBox_TransIn_Type.Size = new System.Drawing.Size(121, 20);
            this.comboBox_TransIn_Type.TabIndex = 2;
            this.comboBox_TransIn_Type.Text = "なし";
            this.comboBox_TransIn_Type.SelectionChangeCommitted += new System.EventHandler(this.comboBox_TransIn_Type_SelectionChangeCommitted);
            // 
            // numericUpDown_Image_Sec
            // 
            this.numericUpDown_Image_Sec.DecimalPlaces = 1;
            this.numericUpDown_Image_Sec.Location = new System.Drawing.Point(16, 62);
            this.numericUpDown_Image_Sec.Maximum = new System.Decimal(new int[] {
            86400,
            0,
            0,
            0});
            this.numericUpDown_Image_Sec.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_Image_Sec.Name = "numericUpDown_Image_Sec";
            this.numericUpDown_Image_Sec.Size = new System.Drawing.Size(64, 19);
            this.numericUpDown_Image_Sec.TabIndex = 1;
            this.numericUpDown_Image_Sec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_Image_Sec.Value = new System.Decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDown_Image_Sec.ValueChanged += new System.EventHandler(this.numericUpDown_Image_Sec_ValueChanged);
            this.numericUpDown_Image_Sec.Leave += new System.EventHandler(this.numericUpDown_Image_Sec_Leave);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(80, 66);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(24, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = "秒";
            // 
            // button_Preview
            // 
            this.button_Preview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Preview.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_Preview.Location = new System.Drawing.Point(224, 264);
            this.button_Preview.Name = "button_Preview";
            this.button_Preview.Size = new System.Drawing.Size(75, 23);
            this.button_Preview.TabIndex = 8;
            this.button_Preview.Text = "プレビュー";
            this.button_Preview.Click += new System.EventHandler(this.button_Preview_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_Cancel.Location = new System.Drawing.Point(464, 264);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 7;
            this.button_Cancel.Text = "キャンセル";
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_OK.Location = new System.Drawing.Point(384, 264);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 6;
            this.button_OK.Text = "OK";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // textBox_FileName
            // 
            this.textBox_FileName.Location = new System.Drawing.Point(10, 23);
            this.textBox_FileName.Name = "textBox_FileName";
            this.textBox_FileName.ReadOnly = true;
            this.textBox_FileName.Size = new System.Drawing.Size(206, 19);
            this.textBox_FileName.TabIndex = 9;
            this.textBox_FileName.TabStop = false;
            // 
            // pictureBox_Picture
            // 
            this.pictureBox_Picture.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.pictureBox_Picture.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox_Picture.Location = new System.Drawing.Point(0, 0);
            this.pictureBox_Picture.Name = "pictureBox_Picture";
            this.pictureBox_Picture.Size = new System.Drawing.Size(318, 238);
            this.pictureBox_Picture.TabIndex = 0;
            this.pictureBox_Picture.TabStop = false;
            this.pictureBox_Picture.SizeChanged += new System.EventHandler(this.pictureBox_Picture_SizeChanged);
            this.pictureBox_Picture.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Picture_Paint);
            // 
            // ImageProperty
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(552, 297);
            this.Controls.Add(this.textBox_FileName);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_Preview);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numericUpDown_Image_Sec);
            this.Controls.Add(this.groupBox_Transition);
            this.Controls.Add(this.label_Time);
            this.Controls.Add(this.label_FineNameDisp);
            this.Controls.Add(this.panel_Picture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(232, 300);
            this.Name = "ImageProperty";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "静止画のプロパティ";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ImageProperty_Closing);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImageProperty_FormClosing);
            this.Load += new System.EventHandler(this.ImageProperty_Load);
            this.panel_Picture.ResumeLayout(false);
            this.groupBox_Transition.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TransOut_Sec)).EndInit();
            this.groupBox_Trans_In.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TransIn_Sec)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Image_Sec)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Picture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        private void button_Cancel_Click(object sender, System.EventArgs e)
        {
            // Closes without SaveToObject, so edits held in tmpTLO are dropped; the closing
            // handlers still clear the owner's flag and abort any preview.
            this.Close();
        }

        /// <summary>
        /// Clears the owner's flag so NsAuthor allows this dialog to be opened again. This assumes
        /// Owner was set to an NsAuthor before Show.
        /// </summary>
        private void ImageProperty_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            NsAuthor own = (NsAuthor)this.Owner;
            own.imgPropWinFlag = false;
        }

        /// <summary>
        /// Loads the current image and both neighbours, then seeds the controls and tmpTLO from
        /// timeLineObj. tmpTLO holds the edits until OK copies them back.
        /// </summary>
        private void ImageProperty_Load(object sender, System.EventArgs e)
        {
            // The cast assumes Owner is an NsAuthor; all three image paths below are built from
            // this directory.
            this.dataDirectory = ((NsAuthor)this.Owner).Config.DataDir;
            String appName = Application.ProductName;
            String msg;

            if (this.timeLineObj == null)
            {
                msg = "オブジェクトがNULLのため操作を実行できません。";
                MessageBox.Show(this, msg, appName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Without the return, the code below would read fields of the null timeLineObj.
                this.Close();
                return;
            }

            this.textBox_FileName.Text = this.timeLineObj.fileName;
            // For example, directory "data" and file name "a.png" give "data\a.png".
            this.imageFilePath = this.dataDirectory + @"\" + this.timeLineObj.fileName;

            // Close() does not return by itself, so loading stops here with return; without an
            // image the Paint handler has nothing to draw.
            if (!System.IO.File.Exists(this.imageFilePath))
            {
                msg = "画像ファイル\"" + this.timeLineObj.fileName + "\"が見つかりません。";
                MessageBox.Show(this, msg, appName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
                return;
            }
            System.IO.FileStream fs = null;
            // Each image reads from its own MemoryStream for as long as it lives, so the file can
            // be closed here.
            System.IO.MemoryStream ms;
            try
            {
                fs = new System.IO.FileStream(this.imageFilePath, System.IO.FileMode.Open);
                ms = new System.IO.MemoryStream();
                fs.CopyTo(ms);
                this.currentImage = System.Drawing.Image.FromStream(ms);
                
            }
            catch
            {
                // Unlike the two checks above, a read or decode failure here closes the dialog
                // with no message.
                this.Close();
                return;
            }
            finally
            { 
                // fs is null when the constructor threw. Close then throws NullReferenceException,
                // which the empty catch hides.
                try { fs.Close(); } catch { }
            }

            // One black bitmap the size of the picture box stands in for a missing neighbour or a
            // non-image neighbour, on both sides.
            System.Drawing.Bitmap b = new Bitmap(this.pictureBox_Picture.Width, this.pictureBox_Picture.Height);

            Graphics g = Graphics.FromImage(b);
            Brush crearBrush = new SolidBrush(Color.Black);
            // Built at the picture box's size at load time; a later resize does not rebuild it.
            g.FillRectangle(crearBrush, 0, 0, b.Width, b.Height);
            g.Dispose();
            
            if (this.prevTimeLineObj == null)
            {
                this.prevImage = b;
            }
            else
            {
                // The comparison is an exact, case-sensitive match on "image".
                if (this.prevTimeLineObj.mediaType == "image")
                {
                    String filePath = this.dataDirectory + @"\" + this.prevTimeLineObj.fileName;
                    // If a neighbour image fails to load, it falls back to the black bitmap b.
                    try
                    {
                        // If this constructor throws, fs still refers to the already closed stream
                        // of the current image, and closing it again has no effect.
                        fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open);
                        ms = new System.IO.MemoryStream();
                        fs.CopyTo(ms);
                        this.prevImage = System.Drawing.Image.FromStream(ms);
                    }
                    catch
                    {
                        this.prevImage = b;
                    }
                    finally
                    {
                        try { fs.Close(); } catch { }
                    }
                }
                else
                {
                    this.prevImage = b;
                }
            }

            if (this.nextTimeLineObj == null)
            {
                this.nextImage = b;
            }
            else
            {
                // Same steps as the previous neighbour, with the same black fallback.
                if (this.nextTimeLineObj.mediaType == "image")
                {
                    String filePath = this.dataDirectory + @"\" + this.nextTimeLineObj.fileName;
                    try
                    {
                        fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open);
                        ms = new System.IO.MemoryStream();
                        fs.CopyTo(ms);
                        this.nextImage = System.Drawing.Image.FromStream(ms);
                    }
                    catch
                    {
                        this.nextImage = b;
                    }
                    finally
                    {
                        try { fs.Close(); } catch { }
                    }
                }
                else
                {
                    this.nextImage = b;
                }
            }

            // Paints currentImage at once, before the controls are seeded.
            this.pictureBox_Picture.Refresh();
           
            // Explicit double-to-decimal casts throw OverflowException for NaN, infinity or values
            // beyond decimal's range, and nothing here catches it.
            decimal showSec = (decimal)this.timeLineObj.showTime;
            decimal transInSec = (decimal)this.timeLineObj.transInTime;
            decimal transOutSec = (decimal)this.timeLineObj.transOutTime;

            // Show time is clamped into the control's range, 1 to 86400 seconds, so setting Value
            // cannot throw ArgumentOutOfRangeException.
            showSec = (this.numericUpDown_Image_Sec.Minimum > showSec)? this.numericUpDown_Image_Sec.Minimum : showSec;
            // For example, a stored 0.5 becomes 1 and 90000 becomes 86400.
            showSec = (this.numericUpDown_Image_Sec.Maximum < showSec) ? this.numericUpDown_Image_Sec.Maximum : showSec;

            // Below the 0.1 minimum the value becomes 1, not the minimum. For example, a stored 0
            // shows as 1.0 s.
            transInSec = (this.numericUpDown_TransIn_Sec.Minimum > transInSec) ? 1 : transInSec;
            // Values over 10 drop to 10, so 12 becomes 10, while 0.05 has already become 1 by the
            // line above.
            transInSec = (this.numericUpDown_TransIn_Sec.Maximum < transInSec) ? this.numericUpDown_TransIn_Sec.Maximum : transInSec;

            // The exit time follows the same two rules as the entry time.
            transOutSec = (this.numericUpDown_TransOut_Sec.Minimum > transOutSec) ? 1 : transOutSec;
            transOutSec = (this.numericUpDown_TransOut_Sec.Maximum < transOutSec) ? this.numericUpDown_TransOut_Sec.Maximum : transOutSec;

            // These assignments raise ValueChanged, but tmpTLO is still null here, so those
            // handlers fail quietly inside their try blocks and store nothing.
            this.numericUpDown_Image_Sec.Value = showSec;
            this.numericUpDown_TransIn_Sec.Value = transInSec;
            this.numericUpDown_TransOut_Sec.Value = transOutSec;


            // An empty type leaves the combo at its designer text "なし", which selects index 0. A
            // type the list does not hold leaves the combo unselected (-1), and
            // SetControlValueToTempObject then keeps that type.
            if (this.timeLineObj.transInType == "")
            {
                // The disabled box keeps its clamped value, which SetControlValueToTempObject
                // replaces with 0 while the combo sits at index 0.
                this.numericUpDown_TransIn_Sec.Enabled = false;
            }
            else
            {
                int index = GetTransTypeToIndex(this.timeLineObj.transInType);
                // For example, "coverLeftToRight" gives 4, which this five-item combo can select,
                // while in the four-item exit combo it gives -1. An unknown string gives 0, so the
                // combo shows none while the time box stays enabled. Setting SelectedIndex in code
                // does not raise SelectionChangeCommitted, so tmpTLO is not touched.
                this.comboBox_TransIn_Type.SelectedIndex = index < this.comboBox_TransIn_Type.Items.Count ? index : -1;
            }

            if (this.timeLineObj.transOutType == "")
            {
                this.numericUpDown_TransOut_Sec.Enabled = false;
            }
            else
            {
                int index = GetTransTypeToIndex(this.timeLineObj.transOutType);
                this.comboBox_TransOut_Type.SelectedIndex = index < this.comboBox_TransOut_Type.Items.Count ? index : -1;
            }

            // Only the five timing and type fields are copied. SaveToObject writes back just
            // these, so other fields of timeLineObj are never touched.
            this.tmpTLO = new TimeLineObject();
            // These are the raw stored times, not the clamped ones in the controls;
            // SetControlValueToTempObject replaces them from the controls before OK or Preview
            // uses them.
            this.tmpTLO.showTime = this.timeLineObj.showTime;
            this.tmpTLO.transInTime = this.timeLineObj.transInTime;
            this.tmpTLO.transOutTime = this.timeLineObj.transOutTime;
            this.tmpTLO.transInType = this.timeLineObj.transInType;
            this.tmpTLO.transOutType = this.timeLineObj.transOutType;
            // Must come after tmpTLO is created, since it reads tmpTLO.
            SetStatusOfEnabledToPreviewButton();
        }

        /// <summary>
        /// Preview is enabled only when at least one transition is set; a plain display needs no
        /// preview.
        /// </summary>
        private void SetStatusOfEnabledToPreviewButton()
        {
            // An empty type is what combo index 0 maps to, so this tests for none on both sides.
            if (this.tmpTLO.transInType == "" && this.tmpTLO.transOutType == "")
            {
                this.button_Preview.Enabled = false;
            }
            else
            {
                this.button_Preview.Enabled = true;
            }
        }

        private void pictureBox_Picture_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            Rectangle rec, srcRec;

            // The source rectangle is the same as the destination, so the image is stretched to
            // the current box size.
            rec = srcRec = new Rectangle(new Point(0, 0), pictureBox_Picture.Size);

            // With effectFlag set, only EffectMode.None has a case; any other mode leaves this
            // handler drawing nothing.
            if (this.effectFlag)
            {
                switch(effectMode){
                    case EffectMode.None:
                        g.DrawImage(currentImage, rec);
                        break;
                }
            }
            else
            {
                // A repaint while a preview runs also draws this still image onto the same surface
                // the worker draws to.
                g.DrawImage(currentImage, rec);
            }
        }

        /// <summary>
        /// Choosing "none" (index 0) also zeroes the stored time, so a stale duration never counts
        /// toward the total-time check.
        /// </summary>
        private void comboBox_TransIn_Type_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            int index = this.comboBox_TransIn_Type.SelectedIndex;
            if (index == 0)
            {
                this.numericUpDown_TransIn_Sec.Enabled = false;
                this.tmpTLO.transInType = GetTransIndexToType(index);
                this.tmpTLO.transInTime = 0;
            }
            else
            {
                this.numericUpDown_TransIn_Sec.Enabled = true;
                this.tmpTLO.transInType = GetTransIndexToType(index);
                // Choosing a type after none takes whatever the box holds, for example 1.0,
                // instead of the 0 stored while none was selected.
                this.tmpTLO.transInTime = (double)this.numericUpDown_TransIn_Sec.Value;
            }
            SetStatusOfEnabledToPreviewButton();
        }

        /// <summary>
        /// Does for the exit side what the entry handler does: index 0 disables the box and zeroes
        /// transOutTime, and any other index stores the box's value.
        /// </summary>
        private void comboBox_TransOut_Type_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            int index = this.comboBox_TransOut_Type.SelectedIndex;
            if (index == 0)
            {
                this.numericUpDown_TransOut_Sec.Enabled = false;
                this.tmpTLO.transOutType = GetTransIndexToType(index);
                this.tmpTLO.transOutTime = 0;
            }
            else
            {
                this.numericUpDown_TransOut_Sec.Enabled = true;
                this.tmpTLO.transOutType = GetTransIndexToType(index);
                this.tmpTLO.transOutTime = (double)this.numericUpDown_TransOut_Sec.Value;
            }
            SetStatusOfEnabledToPreviewButton();
        }

        /// <summary>
        /// This maps the stored type string to a combo index and must stay the inverse of
        /// GetTransIndexToType. Index 5 has no item in either combo, nor 4 in the exit combo, so
        /// Load leaves a combo unselected for an index it does not hold; unknown strings map to 0.
        /// </summary>
        private int GetTransTypeToIndex(String type)
        {
            int ret = 0;
            switch (type)
            {
                case "":
                    ret = 0;
                    break;
                case "fade":
                    ret = 1;
                    break;
                case "blindUp":
                    ret = 2;
                    break;
                case "blindDown":
                    ret = 3;
                    break;
                case "coverLeftToRight":
                    ret = 4;
                    break;
                case "coverUpToDown":
                    ret = 5;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Index -1, and any index above 5, falls to the default and returns an empty string, the
        /// same as none.
        /// </summary>
        private String GetTransIndexToType(int index)
        {
            String ret = "";
            switch (index)
            {
                case 0:
                    ret = "";
                    break;
                case 1:
                    ret = "fade";
                    break;
                case 2:
                    ret = "blindUp";
                    break;
                case 3:
                    ret = "blindDown";
                    break;
                case 4:
                    ret = "coverLeftToRight"; ;
                    break;
                case 5:
                    ret = "coverUpToDown"; ;
                    break;
                default:
                    ret = "";
                    break;
            }
            return ret;
        }

        private void numericUpDown_Image_Sec_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Keeps tmpTLO in step with the box as it changes; the catch absorbs the calls
                // made in Load before tmpTLO exists.
                this.tmpTLO.showTime = (double)this.numericUpDown_Image_Sec.Value;
            }
            catch
            {
            }
        }

        private void numericUpDown_Image_Sec_Leave(object sender, System.EventArgs e)
        {
            try
            {
                // The same write as ValueChanged, repeated when focus leaves the box.
                this.tmpTLO.showTime = (double)this.numericUpDown_Image_Sec.Value;
            }
            catch
            {
            }
        }

        private void button_Apply_Click(object sender, System.EventArgs e)
        {
            // Saves without the total-time check that OK runs.
            SaveToObject();
        }

        private void SaveToObject()
        {
            // timeLineObj is the object the caller passed in, so the caller sees these changes
            // directly, with no return value.
            this.timeLineObj.showTime = this.tmpTLO.showTime;
            this.timeLineObj.transInTime = this.tmpTLO.transInTime;
            this.timeLineObj.transOutTime = this.tmpTLO.transOutTime;
            this.timeLineObj.transInType = this.tmpTLO.transInType;
            this.timeLineObj.transOutType = this.tmpTLO.transOutType;
        }

        /// <summary>
        /// Nothing is written to timeLineObj unless the total-time check passes. On failure the
        /// dialog stays open.
        /// </summary>
        private void button_OK_Click(object sender, System.EventArgs e)
        {
            if (!SetControlValueToTempObject())
            {
                return;
            }
            SaveToObject();
            // Closing after the save lets the closing handlers clear the owner's flag and stop any
            // preview.
            this.Close();
        }

        private void numericUpDown_TransIn_Sec_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Stores the box's value even while the type is none; SetControlValueToTempObject
                // zeroes it again for index 0.
                this.tmpTLO.transInTime = (double)this.numericUpDown_TransIn_Sec.Value;
            }
            catch
            {
            }
        }

        private void numericUpDown_TransIn_Sec_Leave(object sender, System.EventArgs e)
        {
            try
            {
                this.tmpTLO.transInTime = (double)this.numericUpDown_TransIn_Sec.Value;
            }
            catch
            {
            }
        }

        private void numericUpDown_TransOut_Sec_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Same as the entry time handler, for transOutTime.
                this.tmpTLO.transOutTime = (double)this.numericUpDown_TransOut_Sec.Value;
            }
            catch
            {
            }
        }

        private void numericUpDown_TransOut_Sec_Leave(object sender, System.EventArgs e)
        {
            try
            {
                this.tmpTLO.transOutTime = (double)this.numericUpDown_TransOut_Sec.Value;
            }
            catch
            {
            }
        }

        private void button_Preview_Click(object sender, System.EventArgs e)
        {
            // The check runs first and refreshes tmpTLO from the controls, so the worker previews
            // the values OK would save.
            if(!SetControlValueToTempObject()){return;}
            if (this.threadStatus == false)
            {
                this.button_Preview.Text = "停止";
                // Kept so that stop and resize can put currentImage back.
                this.tmpImage = this.currentImage;
                System.Threading.ThreadStart th = new System.Threading.ThreadStart(this.StartPreview);
                this.threadHandle = new System.Threading.Thread(th);
                // A background thread does not keep the process alive once the application's
                // foreground threads end.
                this.threadHandle.IsBackground = true;
                this.threadHandle.Start();
            }
            else
            {
                try
                {
                    // Thread.Abort raises ThreadAbortException inside StartPreview. Its finally
                    // block then resets threadStatus and the button text as well.
                    this.threadHandle.Abort();
                    this.button_Preview.Text = "プレビュー";
                    this.threadStatus = false;
                    // currentImage is restored from the copy taken when the preview started. It is
                    // the same reference, so this only matters if the preview replaced it.
                    this.currentImage = this.tmpImage;
                }
                catch { }
            }
        }

        /// <summary>
        /// The stored times are always taken from the controls here, with 0 for type index 0. The
        /// rule is transIn + transOut ≤ show time. For example, 5 s with 3 + 2.5 is rejected, while
        /// 3 + 2 is accepted.
        /// </summary>
        private bool SetControlValueToTempObject()
        {
            decimal imgSec, tiSec, toSec;
            int tiIndex, toIndex;

            imgSec = this.numericUpDown_Image_Sec.Value;
            tiSec = this.numericUpDown_TransIn_Sec.Value;
            toSec = this.numericUpDown_TransOut_Sec.Value;
            tiIndex = this.comboBox_TransIn_Type.SelectedIndex;
            // Only index 0 zeroes the time; an unselected combo (-1) still counts the box's value,
            // for example 1.0.
            if (tiIndex == 0)
            {
                tiSec = 0;
            }
            toIndex = this.comboBox_TransOut_Type.SelectedIndex;
            if (toIndex == 0)
            {
                toSec = 0;
            }
            // Decimal comparison is exact, so 5 s with 2.5 + 2.5 passes.
            if (imgSec < tiSec + toSec)
            {
                String msg;
                String title;
                msg = "トランジッションの合計時間（開始時＋終了時）は表示時間以下に設定してください。";
                title = this.Text;
                MessageBox.Show(this, msg, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            else
            {
                // Only on success are the controls' values copied into tmpTLO, so a rejected total
                // leaves tmpTLO as the handlers last set it.
                this.tmpTLO.showTime = (double)imgSec;
                this.tmpTLO.transInTime = (double)tiSec;
                this.tmpTLO.transOutTime = (double)toSec;
                // An unselected combo (-1) keeps the type read in Load.
                if (tiIndex != -1)
                {
                    // For example, index 3 stores "blindDown".
                    this.tmpTLO.transInType = GetTransIndexToType(tiIndex);
                }
                if (toIndex != -1)
                {
                    this.tmpTLO.transOutType = GetTransIndexToType(toIndex);
                }
                return true;
            }
        }

        /// <summary>
        /// Runs on a background worker thread. It sets threadStatus itself, so a second Preview
        /// click between Start and this line still sees false and can start a second thread.
        /// </summary>
        private void StartPreview()
        {
            // From here until the finally block, the Preview button acts as Stop and a resize
            // aborts this thread.
            this.threadStatus = true;
            // none is passed to NsDrawImage when the stored type is empty or unmapped.
            Ralvanex.NextScreen.NsDrawImage.TransInTypes transInType = Ralvanex.NextScreen.NsDrawImage.TransInTypes.none;
            Ralvanex.NextScreen.NsDrawImage.TransOutTypes transOutType = Ralvanex.NextScreen.NsDrawImage.TransOutTypes.none;
            double transInTime;
            double transOutTime;
            double showTime;

            // Times and types are read once at the start, so edits made while the preview runs do
            // not change it.
            transInTime = this.tmpTLO.transInTime;
            transOutTime = this.tmpTLO.transOutTime;
            showTime = this.tmpTLO.showTime;

            switch (this.tmpTLO.transInType)
            {
                case "fade":
                    transInType = Ralvanex.NextScreen.NsDrawImage.TransInTypes.fade;
                    break;
                case "blindUp":
                    transInType = Ralvanex.NextScreen.NsDrawImage.TransInTypes.blindUp;
                    break;
                case "blindDown":
                    transInType = Ralvanex.NextScreen.NsDrawImage.TransInTypes.blindDown;
                    break;
                case "coverLeftToRight":
                    transInType = Ralvanex.NextScreen.NsDrawImage.TransInTypes.coverLeftToRight;
                    break;
                // "coverUpToDown" (combo index 5) also lands here, so it previews as no
                // transition.
                default:
                    transInType = Ralvanex.NextScreen.NsDrawImage.TransInTypes.none;
                    break;
            }

            // "coverLeftToRight" reaches this switch only when Load kept a stored type because the
            // four-item exit combo stayed unselected.
            switch (this.tmpTLO.transOutType)
            {
                case "fade":
                    transOutType = Ralvanex.NextScreen.NsDrawImage.TransOutTypes.fade;
                    break;
                case "blindUp":
                    transOutType = Ralvanex.NextScreen.NsDrawImage.TransOutTypes.blindUp;
                    break;
                case "blindDown":
                    transOutType = Ralvanex.NextScreen.NsDrawImage.TransOutTypes.blindDown;
                    break;
                case "coverLeftToRight":
                    transOutType = Ralvanex.NextScreen.NsDrawImage.TransOutTypes.coverLeftToRight;
                    break;
                default:
                    transOutType = Ralvanex.NextScreen.NsDrawImage.TransOutTypes.none;
                    break;
            }

            Rectangle dispRectangle;
            Graphics g;
            Ralvanex.NextScreen.NsDrawImage nsDrawImage;

            dispRectangle = new Rectangle(0, 0, this.pictureBox_Picture.Width, this.pictureBox_Picture.Height);
            // This Graphics comes from the UI control but is drawn on from this worker thread. It
            // is disposed in the finally block, and the picture box's own Paint handler is not
            // involved.
            g = this.pictureBox_Picture.CreateGraphics();

            
            try
            {
                // The times are passed in play order (in, show, out), which differs from the order
                // of the local declarations above.
                nsDrawImage = new Ralvanex.NextScreen.NsDrawImage(this.prevImage, this.currentImage, this.nextImage, transInType, transOutType, transInTime, showTime, transOutTime, g, dispRectangle);

                // DoDraw(false) is called until it returns false. The loop has no body and no
                // sleep, so DoDraw alone sets the frame pacing for the in, show and out phases.
                while (nsDrawImage.DoDraw(false))
                {
                }
                System.Threading.Thread.Sleep(1000);
                // After a one second pause the current image is redrawn on its own with a zero
                // time, so the box is left showing this entry rather than the last transition
                // frame.
                nsDrawImage = new Ralvanex.NextScreen.NsDrawImage(this.currentImage, 0, g, dispRectangle);
                // DoDraw is called once here with true, unlike the loop above, which passes false.
                nsDrawImage.DoDraw(true);
            }
            catch{}
            finally
            {
                // This block runs on normal completion and after Thread.Abort; the runtime raises
                // ThreadAbortException again at the end of the empty catch, so this cleanup is the
                // last code the thread runs.
                try
                {
                    g.Dispose();
                    this.threadStatus = false;
                    // Button text must be changed on the UI thread, hence Invoke. If the form is
                    // already closing, Invoke throws and the surrounding catch swallows it.
                    this.Invoke(new Del(delegate
                    {
                        this.button_Preview.Text = "プレビュー";
                    }));
                }
                catch { }
            }
        }
        /// <summary>
        /// Parameterless delegate that wraps the button-text update for Invoke.
        /// </summary>
        private delegate void Del();

        /// <summary>
        /// A resize stops any running preview, because the worker's dispRectangle and Graphics were
        /// fixed to the old size. It then repaints at the new size.
        /// </summary>
        private void pictureBox_Picture_SizeChanged(object sender, System.EventArgs e)
        {
            if (this.threadStatus)
            {
                this.threadHandle.Abort();
                this.button_Preview.Text = "プレビュー";
                this.threadStatus = false;
                // Puts back the reference saved when the preview started.
                this.currentImage = this.tmpImage;
            }
            // sender is the picture box, since only its SizeChanged is wired to this handler.
            PictureBox pb = (PictureBox)sender;
            pb.Refresh();
        }

        /// <summary>
        /// threadHandle is null if Preview was never pressed. The resulting NullReferenceException
        /// is swallowed by the catch.
        /// </summary>
        private void ImageProperty_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            try
            {
                // Abort is skipped only when the worker is already Aborted, so a running preview
                // is stopped before the form goes away.
                if (this.threadHandle.ThreadState != System.Threading.ThreadState.Aborted)
                {
                    this.threadHandle.Abort();
                }
            }
            catch { }
        }

	}
}
