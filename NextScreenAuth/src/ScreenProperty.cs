/*
 * Keeps a tool window in step with one ScreenObject at a time. propertyActivate loads the object
 * into the controls while activeFlag is false, then sets the flag. After that, each value change,
 * Leave, lock toggle, option menu check or Apply click runs ChangeProperty. ChangeProperty copies
 * every control back into the object and asks the owner's swh to move the selection rectangle,
 * redraw and update the timeline. propertyDisable clears and locks the window until the next
 * propertyActivate. The background colour goes through its own dialog path with an undo entry, and
 * closing only hides the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// Tool window that edits one ScreenObject at a time. Its Owner must be an NsAuthor, because
	/// the handlers cast Owner to that type.
	/// </summary>
	public class ScreenProperty : System.Windows.Forms.Form
	{
		/// <summary>
		/// Backing field for DefaultSize, written once in the constructor.
		/// </summary>
		private System.Drawing.Size defaultSize;
		/// <summary>
		/// Captured right after InitializeComponent, so it holds the designer size, not any size
		/// the window is later given.
		/// </summary>
		public System.Drawing.Size DefaultSize
		{
			get { return defaultSize; }
		}
		/// <summary>
		/// While true, ChangeProperty writes nothing back, even when the controls change.
		/// </summary>
		public bool doDragResize;

		/// <summary>
		/// Replaced on each propertyActivate. ChangeProperty and panel_backColor_Click write the
		/// edited values into it and nowhere else.
		/// </summary>
		private ScreenObject screenObject;
		private bool activeFlag; // 値が変更された時イベントから更新するのを防ぐためのフラグ
		private System.ComponentModel.IContainer components;

		public System.Windows.Forms.GroupBox groupBox_screen;
		private System.Windows.Forms.GroupBox groupBox4;
		public System.Windows.Forms.NumericUpDown numericUpDown_height;
		private System.Windows.Forms.Label label_height;
		public System.Windows.Forms.NumericUpDown numericUpDown_width;
		private System.Windows.Forms.Label label_width;
		private System.Windows.Forms.GroupBox groupBox5;
		public System.Windows.Forms.NumericUpDown numericUpDown_y;
		private System.Windows.Forms.Label label_y;
		public System.Windows.Forms.NumericUpDown numericUpDown_x;
		private System.Windows.Forms.Label label_x;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.Button button_apply;
		private System.Windows.Forms.TextBox textBox_screenName;
		private System.Windows.Forms.Label label_screenName;
		private System.Windows.Forms.Label label_backColor;
		private System.Windows.Forms.Panel panel_backColor;
		private System.Windows.Forms.Label label_KindOfScreen;
		private System.Windows.Forms.Panel panel_KindOfScreen;
		private System.Windows.Forms.CheckBox checkBox_LockScreen;
		private System.Windows.Forms.Panel panel_ScreenType;
		private System.Windows.Forms.Panel panel_Name;
		private System.Windows.Forms.Label label_KindOfScreenText;
		private System.Windows.Forms.Panel panel_BackColorFrame;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip_option;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_DirectX;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_FlashAx;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Trident;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_WMP;
		private System.Windows.Forms.Button button_Option;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		/// <summary>
		/// The setter only swaps the field. The control already on the form and its CheckedChanged
		/// handler stay as they are.
		/// </summary>
		internal System.Windows.Forms.CheckBox CheckBox_LockScreen
		{
			get { return this.checkBox_LockScreen; }
			set { this.checkBox_LockScreen = value; }
		}

		/// <summary>
		/// InitializeComponent must run first: the reorder below indexes the up-down controls'
		/// children, and the size capture needs the designer size.
		/// </summary>
		public ScreenProperty()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Mono は数値欄を上下ボタンの下まで広げ、右寄せの数字が隠れるため、数値欄をボタンの横に並べ直す
			foreach (Control updown in new Control[] { numericUpDown_y, numericUpDown_x, numericUpDown_height, numericUpDown_width }) updown.Controls[1].BringToFront();

			//保存しておく
			defaultSize = this.Size;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components owns the context menu, tool tip and image list, because each was created
			// with it in InitializeComponent.
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScreenProperty));
            this.groupBox_screen = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.numericUpDown_y = new System.Windows.Forms.NumericUpDown();
            this.label_y = new System.Windows.Forms.Label();
            this.numericUpDown_x = new System.Windows.Forms.NumericUpDown();
            this.label_x = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.numericUpDown_height = new System.Windows.Forms.NumericUpDown();
            this.label_height = new System.Windows.Forms.Label();
            this.numericUpDown_width = new System.Windows.Forms.NumericUpDown();
            this.label_width = new System.Windows.Forms.Label();
            this.panel_ScreenType = new System.Windows.Forms.Panel();
            this.label_KindOfScreen = new System.Windows.Forms.Label();
            this.panel_KindOfScreen = new System.Windows.Forms.Panel();
            this.label_KindOfScreenText = new System.Windows.Forms.Label();
            this.panel_BackColorFrame = new System.Windows.Forms.Panel();
            this.panel_backColor = new System.Windows.Forms.Panel();
            this.label_backColor = new System.Windows.Forms.Label();
            this.panel_Name = new System.Windows.Forms.Panel();
            this.textBox_screenName = new System.Windows.Forms.TextBox();
            this.label_screenName = new System.Windows.Forms.Label();
            this.button_apply = new System.Windows.Forms.Button();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.checkBox_LockScreen = new System.Windows.Forms.CheckBox();
            this.contextMenuStrip_option = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItem_DirectX = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_FlashAx = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Trident = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_WMP = new System.Windows.Forms.ToolStripMenuItem();
            this.button_Option = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.groupBox_screen.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_y)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_x)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_height)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_width)).BeginInit();
            this.panel_ScreenType.SuspendLayout();
            this.panel_KindOfScreen.SuspendLayout();
            this.panel_BackColorFrame.SuspendLayout();
            this.panel_Name.SuspendLayout();
            this.contextMenuStrip_option.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_screen
            // 
            this.groupBox_screen.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_screen.Controls.Add(this.flowLayoutPanel1);
            this.groupBox_screen.Controls.Add(this.panel_Name);
            this.groupBox_screen.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox_screen.Location = new System.Drawing.Point(3, 6);
            this.groupBox_screen.Name = "groupBox_screen";
            this.groupBox_screen.Size = new System.Drawing.Size(226, 164);
            this.groupBox_screen.TabIndex = 1;
            this.groupBox_screen.TabStop = false;
            this.groupBox_screen.Text = "スクリーン";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel1.Controls.Add(this.groupBox5);
            this.flowLayoutPanel1.Controls.Add(this.groupBox4);
            this.flowLayoutPanel1.Controls.Add(this.panel_ScreenType);
            this.flowLayoutPanel1.Controls.Add(this.panel_BackColorFrame);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 37);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(220, 120);
            this.flowLayoutPanel1.TabIndex = 16;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.numericUpDown_y);
            this.groupBox5.Controls.Add(this.label_y);
            this.groupBox5.Controls.Add(this.numericUpDown_x);
            this.groupBox5.Controls.Add(this.label_x);
            this.groupBox5.Location = new System.Drawing.Point(3, 3);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(104, 72);
            this.groupBox5.TabIndex = 7;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "位置";
            // 
            // numericUpDown_y
            // 
            this.numericUpDown_y.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDown_y.Location = new System.Drawing.Point(25, 45);
            this.numericUpDown_y.Maximum = new decimal(new int[] {
            1241513983,
            370409800,
            542101,
            0});
            this.numericUpDown_y.Minimum = new decimal(new int[] {
            -559939585,
            902409669,
            54,
            -2147483648});
            this.numericUpDown_y.Name = "numericUpDown_y";
            this.numericUpDown_y.Size = new System.Drawing.Size(72, 19);
            this.numericUpDown_y.TabIndex = 3;
            this.numericUpDown_y.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_y.ValueChanged += new System.EventHandler(this.numericUpDown_y_ValueChanged);
            this.numericUpDown_y.Leave += new System.EventHandler(this.numericUpDown_y_Leave);
            // 
            // label_y
            // 
            this.label_y.Location = new System.Drawing.Point(8, 48);
            this.label_y.Name = "label_y";
            this.label_y.Size = new System.Drawing.Size(16, 16);
            this.label_y.TabIndex = 6;
            this.label_y.Text = "縦";
            // 
            // numericUpDown_x
            // 
            this.numericUpDown_x.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDown_x.Location = new System.Drawing.Point(25, 21);
            this.numericUpDown_x.Maximum = new decimal(new int[] {
            276447231,
            23283,
            0,
            0});
            this.numericUpDown_x.Minimum = new decimal(new int[] {
            -727379969,
            232,
            0,
            -2147483648});
            this.numericUpDown_x.Name = "numericUpDown_x";
            this.numericUpDown_x.Size = new System.Drawing.Size(72, 19);
            this.numericUpDown_x.TabIndex = 2;
            this.numericUpDown_x.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_x.ValueChanged += new System.EventHandler(this.numericUpDown_x_ValueChanged);
            this.numericUpDown_x.Leave += new System.EventHandler(this.numericUpDown_x_Leave);
            // 
            // label_x
            // 
            this.label_x.Location = new System.Drawing.Point(8, 24);
            this.label_x.Name = "label_x";
            this.label_x.Size = new System.Drawing.Size(16, 16);
            this.label_x.TabIndex = 4;
            this.label_x.Text = "横";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.numericUpDown_height);
            this.groupBox4.Controls.Add(this.label_height);
            this.groupBox4.Controls.Add(this.numericUpDown_width);
            this.groupBox4.Controls.Add(this.label_width);
            this.groupBox4.Location = new System.Drawing.Point(113, 3);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(104, 72);
            this.groupBox4.TabIndex = 8;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "サイズ";
            // 
            // numericUpDown_height
            // 
            this.numericUpDown_height.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDown_height.Location = new System.Drawing.Point(25, 45);
            this.numericUpDown_height.Maximum = new decimal(new int[] {
            -727379969,
            232,
            0,
            0});
            this.numericUpDown_height.Name = "numericUpDown_height";
            this.numericUpDown_height.Size = new System.Drawing.Size(72, 19);
            this.numericUpDown_height.TabIndex = 5;
            this.numericUpDown_height.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_height.ValueChanged += new System.EventHandler(this.numericUpDown_height_ValueChanged);
            this.numericUpDown_height.Leave += new System.EventHandler(this.numericUpDown_height_Leave);
            // 
            // label_height
            // 
            this.label_height.Location = new System.Drawing.Point(8, 48);
            this.label_height.Name = "label_height";
            this.label_height.Size = new System.Drawing.Size(16, 16);
            this.label_height.TabIndex = 6;
            this.label_height.Text = "高";
            // 
            // numericUpDown_width
            // 
            this.numericUpDown_width.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDown_width.Location = new System.Drawing.Point(25, 21);
            this.numericUpDown_width.Maximum = new decimal(new int[] {
            1316134911,
            2328,
            0,
            0});
            this.numericUpDown_width.Name = "numericUpDown_width";
            this.numericUpDown_width.Size = new System.Drawing.Size(72, 19);
            this.numericUpDown_width.TabIndex = 4;
            this.numericUpDown_width.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_width.ValueChanged += new System.EventHandler(this.numericUpDown_width_ValueChanged);
            this.numericUpDown_width.Leave += new System.EventHandler(this.numericUpDown_width_Leave);
            // 
            // label_width
            // 
            this.label_width.Location = new System.Drawing.Point(8, 24);
            this.label_width.Name = "label_width";
            this.label_width.Size = new System.Drawing.Size(16, 16);
            this.label_width.TabIndex = 4;
            this.label_width.Text = "幅";
            // 
            // panel_ScreenType
            // 
            this.panel_ScreenType.Controls.Add(this.label_KindOfScreen);
            this.panel_ScreenType.Controls.Add(this.panel_KindOfScreen);
            this.panel_ScreenType.Location = new System.Drawing.Point(3, 81);
            this.panel_ScreenType.Name = "panel_ScreenType";
            this.panel_ScreenType.Size = new System.Drawing.Size(104, 41);
            this.panel_ScreenType.TabIndex = 15;
            // 
            // label_KindOfScreen
            // 
            this.label_KindOfScreen.BackColor = System.Drawing.Color.Transparent;
            this.label_KindOfScreen.Location = new System.Drawing.Point(3, 3);
            this.label_KindOfScreen.Name = "label_KindOfScreen";
            this.label_KindOfScreen.Size = new System.Drawing.Size(80, 12);
            this.label_KindOfScreen.TabIndex = 13;
            this.label_KindOfScreen.Text = "スクリーン種別";
            // 
            // panel_KindOfScreen
            // 
            this.panel_KindOfScreen.BackColor = System.Drawing.Color.Gainsboro;
            this.panel_KindOfScreen.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_KindOfScreen.Controls.Add(this.label_KindOfScreenText);
            this.panel_KindOfScreen.Location = new System.Drawing.Point(10, 18);
            this.panel_KindOfScreen.Name = "panel_KindOfScreen";
            this.panel_KindOfScreen.Size = new System.Drawing.Size(87, 19);
            this.panel_KindOfScreen.TabIndex = 14;
            // 
            // label_KindOfScreenText
            // 
            this.label_KindOfScreenText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_KindOfScreenText.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label_KindOfScreenText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_KindOfScreenText.Location = new System.Drawing.Point(0, 0);
            this.label_KindOfScreenText.Name = "label_KindOfScreenText";
            this.label_KindOfScreenText.Size = new System.Drawing.Size(85, 17);
            this.label_KindOfScreenText.TabIndex = 0;
            this.label_KindOfScreenText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel_BackColorFrame
            // 
            this.panel_BackColorFrame.Controls.Add(this.panel_backColor);
            this.panel_BackColorFrame.Controls.Add(this.label_backColor);
            this.panel_BackColorFrame.Location = new System.Drawing.Point(113, 81);
            this.panel_BackColorFrame.Name = "panel_BackColorFrame";
            this.panel_BackColorFrame.Size = new System.Drawing.Size(104, 41);
            this.panel_BackColorFrame.TabIndex = 13;
            // 
            // panel_backColor
            // 
            this.panel_backColor.BackColor = System.Drawing.SystemColors.Control;
            this.panel_backColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_backColor.Location = new System.Drawing.Point(12, 18);
            this.panel_backColor.Name = "panel_backColor";
            this.panel_backColor.Size = new System.Drawing.Size(85, 18);
            this.panel_backColor.TabIndex = 12;
            this.panel_backColor.Click += new System.EventHandler(this.panel_backColor_Click);
            // 
            // label_backColor
            // 
            this.label_backColor.Location = new System.Drawing.Point(2, 4);
            this.label_backColor.Name = "label_backColor";
            this.label_backColor.Size = new System.Drawing.Size(48, 14);
            this.label_backColor.TabIndex = 11;
            this.label_backColor.Text = "背景色";
            // 
            // panel_Name
            // 
            this.panel_Name.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_Name.Controls.Add(this.textBox_screenName);
            this.panel_Name.Controls.Add(this.label_screenName);
            this.panel_Name.Location = new System.Drawing.Point(3, 15);
            this.panel_Name.Name = "panel_Name";
            this.panel_Name.Size = new System.Drawing.Size(220, 22);
            this.panel_Name.TabIndex = 0;
            // 
            // textBox_screenName
            // 
            this.textBox_screenName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_screenName.Location = new System.Drawing.Point(31, 0);
            this.textBox_screenName.MaxLength = 64;
            this.textBox_screenName.Name = "textBox_screenName";
            this.textBox_screenName.Size = new System.Drawing.Size(189, 19);
            this.textBox_screenName.TabIndex = 1;
            this.textBox_screenName.TextChanged += new System.EventHandler(this.textBox_screenName_TextChanged);
            // 
            // label_screenName
            // 
            this.label_screenName.Location = new System.Drawing.Point(1, 3);
            this.label_screenName.Name = "label_screenName";
            this.label_screenName.Size = new System.Drawing.Size(37, 16);
            this.label_screenName.TabIndex = 10;
            this.label_screenName.Text = "名称";
            // 
            // button_apply
            // 
            this.button_apply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_apply.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_apply.Location = new System.Drawing.Point(173, 173);
            this.button_apply.Name = "button_apply";
            this.button_apply.Size = new System.Drawing.Size(56, 20);
            this.button_apply.TabIndex = 6;
            this.button_apply.Text = "適用";
            this.button_apply.Click += new System.EventHandler(this.button_apply_Click);
            // 
            // checkBox_LockScreen
            // 
            this.checkBox_LockScreen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_LockScreen.AutoSize = true;
            this.checkBox_LockScreen.Location = new System.Drawing.Point(6, 176);
            this.checkBox_LockScreen.Name = "checkBox_LockScreen";
            this.checkBox_LockScreen.Size = new System.Drawing.Size(48, 16);
            this.checkBox_LockScreen.TabIndex = 15;
            this.checkBox_LockScreen.Text = "ロック";
            this.checkBox_LockScreen.UseVisualStyleBackColor = true;
            this.checkBox_LockScreen.CheckedChanged += new System.EventHandler(this.checkBox_LockScreen_CheckedChanged);
            // 
            // contextMenuStrip_option
            // 
            this.contextMenuStrip_option.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_DirectX,
            this.ToolStripMenuItem_FlashAx,
            this.ToolStripMenuItem_Trident,
            this.ToolStripMenuItem_WMP});
            this.contextMenuStrip_option.Name = "contextMenuStrip_option";
            this.contextMenuStrip_option.Size = new System.Drawing.Size(232, 92);
            // 
            // ToolStripMenuItem_DirectX
            // 
            this.ToolStripMenuItem_DirectX.CheckOnClick = true;
            this.ToolStripMenuItem_DirectX.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ToolStripMenuItem_DirectX.Name = "ToolStripMenuItem_DirectX";
            this.ToolStripMenuItem_DirectX.Size = new System.Drawing.Size(231, 22);
            this.ToolStripMenuItem_DirectX.Text = "DirectX";
            this.ToolStripMenuItem_DirectX.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // ToolStripMenuItem_FlashAx
            // 
            this.ToolStripMenuItem_FlashAx.CheckOnClick = true;
            this.ToolStripMenuItem_FlashAx.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ToolStripMenuItem_FlashAx.Name = "ToolStripMenuItem_FlashAx";
            this.ToolStripMenuItem_FlashAx.Size = new System.Drawing.Size(231, 22);
            this.ToolStripMenuItem_FlashAx.Text = "ActiveX版 Flash Player";
            this.ToolStripMenuItem_FlashAx.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // ToolStripMenuItem_Trident
            // 
            this.ToolStripMenuItem_Trident.CheckOnClick = true;
            this.ToolStripMenuItem_Trident.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ToolStripMenuItem_Trident.Name = "ToolStripMenuItem_Trident";
            this.ToolStripMenuItem_Trident.Size = new System.Drawing.Size(231, 22);
            this.ToolStripMenuItem_Trident.Text = "Trident (Internet Explorer)";
            this.ToolStripMenuItem_Trident.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // ToolStripMenuItem_WMP
            // 
            this.ToolStripMenuItem_WMP.CheckOnClick = true;
            this.ToolStripMenuItem_WMP.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ToolStripMenuItem_WMP.Name = "ToolStripMenuItem_WMP";
            this.ToolStripMenuItem_WMP.Size = new System.Drawing.Size(231, 22);
            this.ToolStripMenuItem_WMP.Text = "Windows Media Player";
            this.ToolStripMenuItem_WMP.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // button_Option
            // 
            this.button_Option.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Option.ContextMenuStrip = this.contextMenuStrip_option;
            this.button_Option.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.button_Option.FlatAppearance.BorderSize = 0;
            this.button_Option.FlatAppearance.MouseDownBackColor = System.Drawing.Color.CornflowerBlue;
            this.button_Option.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightSteelBlue;
            this.button_Option.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_Option.Image = ((System.Drawing.Image)(resources.GetObject("button_Option.Image")));
            this.button_Option.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_Option.Location = new System.Drawing.Point(60, 173);
            this.button_Option.Name = "button_Option";
            this.button_Option.Size = new System.Drawing.Size(83, 20);
            this.button_Option.TabIndex = 17;
            this.button_Option.Text = "オプション....";
            this.button_Option.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.button_Option.UseVisualStyleBackColor = true;
            this.button_Option.Click += new System.EventHandler(this.button_Option_Click);
            this.button_Option.MouseDown += new System.Windows.Forms.MouseEventHandler(this.button_Option_MouseDown);
            this.button_Option.MouseEnter += new System.EventHandler(this.button_Option_MouseEnter);
            this.button_Option.MouseLeave += new System.EventHandler(this.button_Option_MouseLeave);
            this.button_Option.MouseHover += new System.EventHandler(this.button_Option_MouseHover);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "LibraryButton_normal.png");
            this.imageList1.Images.SetKeyName(1, "LibraryButton_light.png");
            // 
            // ScreenProperty
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(234, 196);
            this.Controls.Add(this.button_apply);
            this.Controls.Add(this.groupBox_screen);
            this.Controls.Add(this.button_Option);
            this.Controls.Add(this.checkBox_LockScreen);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "ScreenProperty";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "スクリーンのプロパティー";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ScreenProperty_Closing);
            this.Load += new System.EventHandler(this.PropertyBox_Load);
            this.groupBox_screen.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_y)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_x)).EndInit();
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_height)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_width)).EndInit();
            this.panel_ScreenType.ResumeLayout(false);
            this.panel_KindOfScreen.ResumeLayout(false);
            this.panel_BackColorFrame.ResumeLayout(false);
            this.panel_Name.ResumeLayout(false);
            this.panel_Name.PerformLayout();
            this.contextMenuStrip_option.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Load fires once before the window is first shown. A propertyActivate made before that
		/// first Show would be overwritten by this placeholder and the disable below.
		/// </summary>
		private void PropertyBox_Load(object sender, System.EventArgs e)
		{
			// A placeholder so screenObject is never null before the first propertyActivate.
			screenObject = new ScreenObject();
			this.propertyDisable();	//スクリーンが存在しない時はプロパティー操作しない

		}

		//新しく表示するスクリーン情報を取得してプロパティ窓を操作可能化
		public void propertyActivate(ScreenObject screen)
		{
			// Cleared first because every assignment below raises ValueChanged, TextChanged or
			// CheckedChanged. Without it, ChangeProperty would write a half-loaded mix of the old
			// and new screen back into screenObject. It is set again only as the last step.
			this.activeFlag = false;
			// Kept for every later ChangeProperty and colour edit until the next propertyActivate
			// or propertyDisable.
			this.screenObject = screen;
			// The Value setter throws ArgumentOutOfRangeException when the screen value lies
			// outside the control's Minimum..Maximum. Width and height keep the default Minimum of
			// 0, so a negative size throws here.
			this.numericUpDown_x.Value = this.screenObject.X;
			this.numericUpDown_y.Value = this.screenObject.Y;
			this.numericUpDown_width.Value = this.screenObject.Width;
			this.numericUpDown_height.Value = this.screenObject.Height;
			// MaxLength 64 limits only what the user types, so a longer stored name is shown in
			// full here.
			this.textBox_screenName.Text = this.screenObject.name;
			// Shown as stored, with no mapping. The same string picks the option set below and
			// decides whether the Option button is enabled.
			this.label_KindOfScreenText.Text = this.screenObject.screenType;		//スクリーン種別表示

			// The match ignores case, so "telop" and "TELOP" also count. Telop screens offer only
			// the DirectX option. The three player items are unchecked and disabled, so
			// ChangeProperty stores Disable for all of them.
			if (string.Compare(this.screenObject.screenType, "Telop", true) == 0)	//種別ごとにオプション可能表示を切り替える
			{
				// Checked only when the stored graphicsType is DirectX, so any other type loads as
				// unchecked and is saved as WindowsGDI.
				this.ToolStripMenuItem_DirectX.Checked = (this.screenObject.graphicsType == ScreenObject.GraphicsTypes.DirectX);
				this.ToolStripMenuItem_DirectX.Enabled = true;
				this.ToolStripMenuItem_FlashAx.Checked = false;
				this.ToolStripMenuItem_FlashAx.Enabled = false;
				this.ToolStripMenuItem_Trident.Checked = false;
				this.ToolStripMenuItem_Trident.Enabled = false;
				this.ToolStripMenuItem_WMP.Checked = false;
				this.ToolStripMenuItem_WMP.Enabled = false;
			}
			else
			{
				// For every other type DirectX is cleared, so ChangeProperty stores WindowsGDI.
				this.ToolStripMenuItem_DirectX.Checked = false;
				this.ToolStripMenuItem_DirectX.Enabled = false;
				this.ToolStripMenuItem_FlashAx.Enabled = true;
				this.ToolStripMenuItem_Trident.Enabled = true;
				this.ToolStripMenuItem_WMP.Enabled = true;
				// Each item is checked only for its one matching player type. Any other stored
				// value loads as unchecked and is saved back as Disable.
				this.ToolStripMenuItem_WMP.Checked = (this.screenObject.moviePlayer == ScreenObject.PlayerTypes.WMP);
				this.ToolStripMenuItem_FlashAx.Checked = (this.screenObject.flashPlayer == ScreenObject.PlayerTypes.SFAX);
				this.ToolStripMenuItem_Trident.Checked = (this.screenObject.webBrowser == ScreenObject.PlayerTypes.TIE);
			}
			// The match ignores case, as for "Telop". For a "TV" screen the menu cannot be opened,
			// but the menu items still take the checked states set above, and ChangeProperty
			// writes them back.
			this.button_Option.Enabled = (string.Compare(this.screenObject.screenType, "TV", true) != 0);


			// Re-enabled here because propertyDisable turned these off.
			this.button_apply.Enabled = true;
			this.checkBox_LockScreen.Enabled = true;

			// The colour is stored as an HTML string, so "#FF0000" gives red.
			// panel_backColor_Click writes it back with ToHtml.
			this.panel_backColor.BackColor = System.Drawing.ColorTranslator.FromHtml(this.screenObject.BackColor);
			// This raises CheckedChanged, which ChangeProperty drops because activeFlag is still
			// false.
			this.checkBox_LockScreen.Checked = this.screenObject.lockScreen;

			//ロックされているなら、他のオブジェクトと重畳状態を避けるため属性窓を使用不能にする
			if (this.screenObject.lockScreen == true)
			{
				// Locking disables the whole group, the name box and colour panel included. The
				// lock checkbox stays enabled so the screen can be unlocked again.
				this.groupBox_screen.Enabled = false;
			}
			else
			{
				this.groupBox_screen.Enabled = true;
			}

			// From here on, any control change writes the whole form into screenObject.
			this.activeFlag = true;
		}

		//編集対象が無いので属性窓を使用不能にする
		public void propertyDisable()
		{
			// Left false on exit, so ChangeProperty ignores every control until the next
			// propertyActivate. The resets below fire change events that are dropped for the same
			// reason.
			this.activeFlag = false;
			// Zero is inside every range here, because width and height have a Minimum of 0 and x
			// and y go negative.
			this.numericUpDown_x.Value = 0;
			this.numericUpDown_y.Value = 0;
			this.numericUpDown_width.Value = 0;
			this.numericUpDown_height.Value = 0;
			this.textBox_screenName.Text = null;
			// The option menu items keep their last checked states; only the Option button that
			// opens them is disabled below.
			this.label_KindOfScreenText.Text = null;

			this.groupBox_screen.Enabled = false;
			this.button_apply.Enabled = false;
			this.checkBox_LockScreen.Enabled = false;
			this.button_Option.Enabled = false;

			// Same colour the designer gives the swatch, so an empty window looks as it did at
			// start.
			this.panel_backColor.BackColor = System.Drawing.SystemColors.Control;
		}

		//数値が変更された時

		private void numericUpDown_width_ValueChanged(object sender, System.EventArgs e)
		{
			// The width, height, x and y ValueChanged handlers do nothing but call ChangeProperty.
			this.ChangeProperty();
		}

		private void numericUpDown_height_ValueChanged(object sender, System.EventArgs e)
		{
			this.ChangeProperty();
		}

		private void numericUpDown_x_ValueChanged(object sender, System.EventArgs e)
		{
			this.ChangeProperty();
		}

		private void numericUpDown_y_ValueChanged(object sender, System.EventArgs e)
		{
			this.ChangeProperty();
		}

		/// <summary>
		/// Shared by the CheckedChanged events of all four option menu items.
		/// </summary>
		private void PropertyChanged(object sender, EventArgs e)
		{
			this.ChangeProperty();
		}

		//属性窓の入力された値（属性値、オプション設定）に更新
		private void ChangeProperty()
		{
			//ドラッグでリサイズ中は更新しない
			if (doDragResize)
				return;

			// Each call writes every field from the controls, not just the one that changed. All
			// controls must therefore show this screen's values before activeFlag becomes true.
			if (this.activeFlag == false)
				return;

			// The decimal-to-int casts truncate toward zero and throw OverflowException for values
			// outside the int range.
			this.screenObject.Width = (int)this.numericUpDown_width.Value;
			// Height and Y follow the same cast rule as Width. For example, a value of 12.7 would
			// be stored as 12.
			this.screenObject.Height = (int)this.numericUpDown_height.Value;
			this.screenObject.X = (int)this.numericUpDown_x.Value;
			// After the four values are stored, the owner's selectedRect is rebuilt from the
			// object's VX, VY, VWidth and VHeight, so the selection marker follows each edit.
			this.screenObject.Y = (int)this.numericUpDown_y.Value;
			((NsAuthor)this.Owner).swh.selectedRect.Rect = new System.Drawing.Rectangle(this.screenObject.VX, this.screenObject.VY, this.screenObject.VWidth, this.screenObject.VHeight);

			// The name is written on every call, so it is also saved when only a number changed.
			this.screenObject.name = this.textBox_screenName.Text;

			// For a non-Telop screen DirectX was cleared and disabled in propertyActivate, so this
			// branch stores WindowsGDI for it.
			if (this.ToolStripMenuItem_DirectX.Checked)
			{
				this.screenObject.graphicsType = ScreenObject.GraphicsTypes.DirectX;
			}
			else
			{
				this.screenObject.graphicsType = ScreenObject.GraphicsTypes.WindowsGDI;
			}
			// Each player field is set only from its own menu item. With WMP checked and the
			// others unchecked, the result is WMP, Disable, Disable.
			this.screenObject.moviePlayer = (this.ToolStripMenuItem_WMP.Checked ? ScreenObject.PlayerTypes.WMP : ScreenObject.PlayerTypes.Disable);
			this.screenObject.flashPlayer = (this.ToolStripMenuItem_FlashAx.Checked ? ScreenObject.PlayerTypes.SFAX : ScreenObject.PlayerTypes.Disable);
			this.screenObject.webBrowser = (this.ToolStripMenuItem_Trident.Checked ? ScreenObject.PlayerTypes.TIE : ScreenObject.PlayerTypes.Disable);

			// The lock comes from the checkbox, which stays enabled while the group is disabled.
			this.screenObject.lockScreen = this.checkBox_LockScreen.Checked;

			// Re-evaluated on every change, so ticking the lock box takes effect at once.
			if (this.screenObject.lockScreen == true)
			{
				this.groupBox_screen.Enabled = false;
			}
			else
			{
				this.groupBox_screen.Enabled = true;
			}

			((NsAuthor)this.Owner).swh.Refresh();
			((NsAuthor)this.Owner).swh.ChangeScreenTimeLineObject(this.screenObject.screenID);
		}

		/// <summary>
		/// Fires on each keystroke, so the name is stored character by character.
		/// </summary>
		private void textBox_screenName_TextChanged(object sender, System.EventArgs e)
		{
			this.ChangeProperty();
		}

		/// <summary>
		/// Re-applies all controls. Unlike the change handlers, the user can trigger it at will.
		/// </summary>
		private void button_apply_Click(object sender, System.EventArgs e)
		{
			this.ChangeProperty();
		}

		/// <summary>
		/// 数値コントロールからフォーカスが外れたとき数値を反映させないイベントが起こる不具合が発生したため属性値を強制的に反映するLeaveイベントを追加した
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void numericUpDown_x_Leave(object sender, EventArgs e)
		{
			// The y, width and height Leave handlers below repeat this call for their own control.
			this.ChangeProperty();
		}

		private void numericUpDown_y_Leave(object sender, EventArgs e)
		{
			this.ChangeProperty();
		}

		private void numericUpDown_width_Leave(object sender, EventArgs e)
		{
			this.ChangeProperty();
		}

		private void numericUpDown_height_Leave(object sender, EventArgs e)
		{
			this.ChangeProperty();
		}

		//背景色コントロールを触った時
		private void panel_backColor_Click(object sender, System.EventArgs e)
		{
			// Starts from the stored colour, so the dialog opens on the current value and the undo
			// check compares against it.
			Color selectedColor = new Color();
			selectedColor = ColorTranslator.FromHtml(this.screenObject.BackColor);

			colorDialog1.Color = selectedColor;

			// Cancel leaves BackColor unchanged, but the owner's swh is still refreshed below.
			if (colorDialog1.ShowDialog() == DialogResult.OK)
			{
				// The undo entry is pushed before BackColor changes, so it records the previous
				// colour. It is pushed only when the colour actually differs; cancelling or
				// picking the same colour adds nothing.
				if (selectedColor != colorDialog1.Color)
					this.PushUndoStack(); // 編集による変更点をUndoスタックに積む
				// From here on selectedColor holds the new colour, so the undo check above must
				// come first.
				selectedColor = colorDialog1.Color;
				// Updates the swatch so it matches the value stored on the next line.
				this.panel_backColor.BackColor = selectedColor;

				// This path writes BackColor directly rather than through ChangeProperty, so
				// ChangeScreenTimeLineObject is not called for a colour change.
				this.screenObject.BackColor = ColorTranslator.ToHtml(selectedColor);
			}
			((NsAuthor)this.Owner).swh.Refresh();
		}

		//エディタの必要なウインドウなので無効化して非表示..再度表示するにはチェックボックスを使用する
		private void ScreenProperty_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			((NsAuthor)this.Owner).SaveCurrentWindowPosAndSizeOnEditStage();

			// Cancelling keeps this form and its state alive; the window is only hidden.
			e.Cancel = true;
			//非表示にするときはOwnerから設定しないとチェックボックスの表示状態がおかしくなる
			((NsAuthor)this.Owner).menuItem_ScreenPropertyWindow.Checked = false;
			// With Cancel set, Visible = false is all that hides the window. The form is not
			// disposed and can be shown again with its state intact.
			this.Visible = false;
		}

		/// <summary>
		/// A lock change goes through ChangeProperty, which enables or disables the group at once.
		/// </summary>
		private void checkBox_LockScreen_CheckedChanged(object sender, System.EventArgs e)
		{
			this.ChangeProperty();
		}

		/// <summary>
		/// Called in this class only from panel_backColor_Click. The three flags are passed
		/// unchanged to swh.PushUndoStack.
		/// </summary>
		private void PushUndoStack()
		{
			((NsAuthor)this.Owner).swh.PushUndoStack(false, true, false);
		}

		/// <summary>
		/// A left click opens the same ContextMenuStrip that a right click opens, placed at the
		/// cursor within the button.
		/// </summary>
		private void button_Option_Click(object sender, EventArgs e)
		{
			Button btn = sender as Button;
			// The handlers cast sender and return when it is not a Button, so they can be reused
			// only on buttons.
			if (btn == null){ return; }
			//ボタンの位置にマウスカーソルがある時にメニューを表示する
			btn.ContextMenuStrip.Show(btn, btn.PointToClient(Cursor.Position));
		}

		/// <summary>
		/// The tip text is fixed and uses the default tool tip timing.
		/// </summary>
		private void button_Option_MouseHover(object sender, EventArgs e)
		{
			Button btn = sender as Button;
			if (btn == null){ return; }
			//オプションメニューの説明を表示する
			toolTip1.Show("オプションメニューを表示します。",btn);
		}

		/// <summary>
		/// Image 1 is the key "LibraryButton_light.png" and image 0 is "LibraryButton_normal.png",
		/// as set in InitializeComponent.
		/// </summary>
		private void button_Option_MouseEnter(object sender, EventArgs e)
		{
			Button btn = sender as Button;
			if (btn == null){ return; }
			//ボタンの背景イメージを(強調なし)から(オプション表示が可能であることがわかるように)切り換える
			btn.Image = imageList1.Images[1];
		}

		/// <summary>
		/// Restores the plain image when the pointer leaves.
		/// </summary>
		private void button_Option_MouseLeave(object sender, EventArgs e)
		{
			Button btn = sender as Button;
			if (btn == null){ return; }
			//ボタンの背景イメージを(オプション表示が可能であることがわかるように)から(強調なし)に切り換える
			btn.Image = imageList1.Images[0];
		}

		/// <summary>
		/// Resets to the plain image on press, before Click opens the menu, so the highlight does
		/// not stay while the menu is shown.
		/// </summary>
		private void button_Option_MouseDown(object sender, MouseEventArgs e)
		{
			Button btn = sender as Button;
			if (btn == null){ return; }
			//ボタンの背景イメージを(オプション表示が可能であることがわかるように)から(強調なし)に切り換える
			btn.Image = imageList1.Images[0];
		}


	}
}
