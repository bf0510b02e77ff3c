using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    public partial class ScheduleWindow : System.Windows.Forms.Form
    {
        #region デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            #region Form

            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager
          (typeof(ScheduleWindow));

            this.ClientSize = new System.Drawing.Size(982, 646);
            this.MinimumSize = new System.Drawing.Size(990, 680);
            this.Name = "ScheduleWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.ShowInTaskbar = false;
            this.Text = "スケジュール";
            this.DoubleBuffered = true;

            this.Activated +=
                new System.EventHandler(ScheduleWindow_Activated);
            this.FormClosing +=
                new System.Windows.Forms.FormClosingEventHandler(
                ScheduleWindow_FormClosing);
            this.Load +=
                new System.EventHandler(ScheduleWindow_Load);
            this.Shown +=
                new System.EventHandler(ScheduleWindow_Shown);

            AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            #endregion

            #region ContextMenu

            contextMenu_MonthCalendar = new System.Windows.Forms.ContextMenu();
            menuItem_mcGoToToday = new System.Windows.Forms.MenuItem();
            menuItem3 = new System.Windows.Forms.MenuItem();
            menuItem_mcCopy = new System.Windows.Forms.MenuItem();
            menuItem_mcPaste = new System.Windows.Forms.MenuItem();
            menuItem_mcDelete = new System.Windows.Forms.MenuItem();
            menuItem5 = new System.Windows.Forms.MenuItem();
            menuItem_mcSelectWeek = new System.Windows.Forms.MenuItem();
            menuItem_mcSelectMonth = new System.Windows.Forms.MenuItem();

            this.contextMenu_MonthCalendar.MenuItems.AddRange(
                new System.Windows.Forms.MenuItem[] {
                    this.menuItem_mcGoToToday,
                    this.menuItem3,
                    this.menuItem_mcCopy,
                    this.menuItem_mcPaste,
                    this.menuItem_mcDelete,
                    this.menuItem5,
                    this.menuItem_mcSelectWeek,
                    this.menuItem_mcSelectMonth});
            this.contextMenu_MonthCalendar.Popup +=
                new System.EventHandler(this.contextMenu_MonthCalendar_Popup);
            // 
            // menuItem_mcGoToToday
            // 
            this.menuItem_mcGoToToday.Index = 0;
            this.menuItem_mcGoToToday.Text = "今日へ移動する(&G)";
            this.menuItem_mcGoToToday.Click +=
                new System.EventHandler(this.menuItem_mcGoToToday_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "-";
            // 
            // menuItem_mcCopy
            // 
            this.menuItem_mcCopy.Index = 2;
            this.menuItem_mcCopy.Text = "スケジュールをコピー(&C)";
            this.menuItem_mcCopy.Click +=
                new System.EventHandler(this.menuItem_mcCopy_Click);
            // 
            // menuItem_mcPaste
            // 
            this.menuItem_mcPaste.Index = 3;
            this.menuItem_mcPaste.Text = "スケジュールを貼り付け(&P)";
            this.menuItem_mcPaste.Click +=
                new System.EventHandler(this.menuItem_mcPaste_Click);
            // 
            // menuItem_mcDelete
            // 
            this.menuItem_mcDelete.Index = 4;
            this.menuItem_mcDelete.Text = "スケジュールを削除(&D)";
            this.menuItem_mcDelete.Click +=
                new System.EventHandler(this.menuItem_mcDelete_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 5;
            this.menuItem5.Text = "-";
            // 
            // menuItem_mcSelectWeek
            // 
            this.menuItem_mcSelectWeek.Index = 6;
            this.menuItem_mcSelectWeek.Text = "この週を選択(&W)";
            this.menuItem_mcSelectWeek.Click +=
                new System.EventHandler(this.menuItem_mcSelectWeek_Click);
            // 
            // menuItem_mcSelectMonth
            // 
            this.menuItem_mcSelectMonth.Index = 7;
            this.menuItem_mcSelectMonth.Text = "この月を選択(&M)";
            this.menuItem_mcSelectMonth.Click +=
                new System.EventHandler(this.menuItem_mcSelectMonth_Click);

            #endregion

            #region 右ペインのボタン

            this.buttonUpload = new System.Windows.Forms.Button();
            this.button_Save = new System.Windows.Forms.Button();

            buttonUpload.Anchor =
                (((AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUpload.BackColor = System.Drawing.Color.Khaki;
            this.buttonUpload.Location = new System.Drawing.Point(65, 35);
            this.buttonUpload.Name = "buttonUpload";
            this.buttonUpload.Size = new System.Drawing.Size(108, 23);
            this.buttonUpload.TabIndex = 4;
            this.buttonUpload.Text = "アップロード(&U)";
            this.buttonUpload.UseVisualStyleBackColor = false;
            this.buttonUpload.Click +=
                new System.EventHandler(this.buttonUpload_Click);

            this.button_Save.Anchor =
                (((AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Save.BackColor = System.Drawing.Color.SandyBrown;
            this.button_Save.Location = new System.Drawing.Point(98, 6);
            this.button_Save.Name = "button_Save";
            this.button_Save.Size = new System.Drawing.Size(75, 23);
            this.button_Save.TabIndex = 3;
            this.button_Save.Text = "保存(&S)";
            this.button_Save.UseVisualStyleBackColor = false;
            this.button_Save.Click += new System.EventHandler(this.button_Save_Click);

            #endregion

            #region 右ペイン

            this.panel_defaultStage =
                new System.Windows.Forms.Panel();
            this.checkBox_defaultStage =
                new System.Windows.Forms.CheckBox();
            this.panel_DefaultStageLabel =
                new System.Windows.Forms.Panel();
            this.label2 =
                new System.Windows.Forms.Label();
            this.groupBox_TimePosition =
                new System.Windows.Forms.GroupBox();
            this.label_TimePosition =
                new System.Windows.Forms.Label();
            this.groupBox_StageFile =
                new System.Windows.Forms.GroupBox();
            this.label_StageFile =
                new System.Windows.Forms.Label();
            this.panel_PropertyLabel =
                new System.Windows.Forms.Panel();
            this.button_SelectNextTime =
                new System.Windows.Forms.Button();
            this.imageList_button =
                new System.Windows.Forms.ImageList(this.components);
            this.button_SelectPrevTime =
                new System.Windows.Forms.Button();
            this.label1 =
                new System.Windows.Forms.Label();
            this.groupBox_StageTime =
                new System.Windows.Forms.GroupBox();
            this.label_End =
                new System.Windows.Forms.Label();
            this.label_EndMin =
                new System.Windows.Forms.Label();
            this.label_EndHour =
                new System.Windows.Forms.Label();
            this.numericUpDown_EndMin =
                new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_EndHour =
                new System.Windows.Forms.NumericUpDown();
            this.label_Start =
                new System.Windows.Forms.Label();
            this.label_StartMin =
                new System.Windows.Forms.Label();
            this.label_StartHour =
                new System.Windows.Forms.Label();
            this.numericUpDown_StartMin =
                new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_StartHour =
                new System.Windows.Forms.NumericUpDown();

            this.panel_defaultStage.AllowDrop = true;
            this.panel_defaultStage.Anchor =
                (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_defaultStage.BackColor =
                System.Drawing.Color.WhiteSmoke;
            this.panel_defaultStage.BorderStyle =
                System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_defaultStage.Location =
                new System.Drawing.Point(12, 52);
            this.panel_defaultStage.Name =
                "panel_defaultStage";
            this.panel_defaultStage.Size =
                new System.Drawing.Size(159, 24);
            this.panel_defaultStage.TabIndex = 11;
            this.panel_defaultStage.DragDrop +=
                new System.Windows.Forms.DragEventHandler(
                    this.panel_defaultStage_DragDrop);
            this.panel_defaultStage.DragEnter +=
                new System.Windows.Forms.DragEventHandler(
                    this.panel_defaultStage_DragEnter);
            this.panel_defaultStage.DragLeave +=
                new System.EventHandler(this.panel_defaultStage_DragLeave);
            this.panel_defaultStage.Paint +=
                new System.Windows.Forms.PaintEventHandler(
                    this.panel_defaultStage_Paint);

            checkBox_defaultStage.FlatStyle =
                 System.Windows.Forms.FlatStyle.Flat;
            checkBox_defaultStage.Location =
                new System.Drawing.Point(4, 30);
            checkBox_defaultStage.Name =
                "checkBox_defaultStage";
            checkBox_defaultStage.Size =
                new System.Drawing.Size(104, 16);
            checkBox_defaultStage.TabIndex = 10;
            checkBox_defaultStage.Text =
                "有効にする";
            checkBox_defaultStage.Click +=
                new System.EventHandler(this.checkBox_defaultStage_Click);

            panel_DefaultStageLabel.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            panel_DefaultStageLabel.BackColor =
                System.Drawing.Color.Silver;
            panel_DefaultStageLabel.Controls.Add(this.label2);
            panel_DefaultStageLabel.Location =
                new System.Drawing.Point(2, 3);
            panel_DefaultStageLabel.Name =
                "panel_DefaultStageLabel";
            panel_DefaultStageLabel.Size =
                new System.Drawing.Size(175, 20);
            panel_DefaultStageLabel.TabIndex = 8;

            label2.ForeColor =
                System.Drawing.SystemColors.ControlText;
            label2.Location =
                new System.Drawing.Point(4, 4);
            label2.Name =
                "label2";
            label2.Size =
                new System.Drawing.Size(100, 12);
            label2.TabIndex = 2;
            label2.Text =
                "デフォルトのステージ";

            groupBox_TimePosition.Anchor =
                (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            groupBox_TimePosition.Controls.Add(this.label_TimePosition);
            groupBox_TimePosition.FlatStyle =
                System.Windows.Forms.FlatStyle.System;
            groupBox_TimePosition.Location =
                new System.Drawing.Point(4, 256);
            groupBox_TimePosition.Name =
                "groupBox_TimePosition";
            groupBox_TimePosition.Size =
                new System.Drawing.Size(172, 40);
            groupBox_TimePosition.TabIndex = 7;
            groupBox_TimePosition.TabStop = false;
            groupBox_TimePosition.Text =
                "時刻位置";

            label_TimePosition.BackColor =
                System.Drawing.Color.Transparent;
            label_TimePosition.Font =
                new System.Drawing.Font("MS UI Gothic", 10F,
                System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            label_TimePosition.Location =
                new System.Drawing.Point(24, 16);
            label_TimePosition.Name =
                "label_TimePosition";
            label_TimePosition.Size =
                new System.Drawing.Size(98, 21);
            label_TimePosition.TabIndex = 0;
            label_TimePosition.TextAlign =
                System.Drawing.ContentAlignment.MiddleLeft;

            groupBox_StageFile.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            groupBox_StageFile.Controls.Add(this.label_StageFile);
            groupBox_StageFile.FlatStyle =
                System.Windows.Forms.FlatStyle.System;
            groupBox_StageFile.Location =
                new System.Drawing.Point(4, 124);
            groupBox_StageFile.Name =
                "groupBox_StageFile";
            groupBox_StageFile.Size =
                new System.Drawing.Size(172, 40);
            groupBox_StageFile.TabIndex = 6;
            groupBox_StageFile.TabStop = false;
            groupBox_StageFile.Text =
                "ステージファイル";

            label_StageFile.BackColor =
                System.Drawing.Color.Transparent;
            label_StageFile.Location =
                new System.Drawing.Point(8, 16);
            label_StageFile.Name =
                "label_StageFile";
            label_StageFile.Size =
                new System.Drawing.Size(152, 16);
            label_StageFile.TabIndex = 0;

            panel_PropertyLabel.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            panel_PropertyLabel.BackColor =
                System.Drawing.Color.Silver;
            panel_PropertyLabel.Controls.Add(this.button_SelectNextTime);
            panel_PropertyLabel.Controls.Add(this.button_SelectPrevTime);
            panel_PropertyLabel.Controls.Add(this.label1);
            panel_PropertyLabel.Location =
                new System.Drawing.Point(2, 92);
            panel_PropertyLabel.Name =
                "panel_PropertyLabel";
            panel_PropertyLabel.Size =
                new System.Drawing.Size(175, 20);
            panel_PropertyLabel.TabIndex = 5;

            button_SelectNextTime.Anchor =
                (AnchorStyles.Top | AnchorStyles.Right);
            button_SelectNextTime.FlatAppearance.BorderSize = 0;
            button_SelectNextTime.FlatAppearance.MouseDownBackColor =
                System.Drawing.Color.RoyalBlue;
            button_SelectNextTime.FlatAppearance.MouseOverBackColor =
                System.Drawing.Color.CornflowerBlue;
            button_SelectNextTime.FlatStyle =
                System.Windows.Forms.FlatStyle.Flat;
            button_SelectNextTime.ImageIndex = 0;
            button_SelectNextTime.ImageList = imageList_button;
            button_SelectNextTime.Location =
                new System.Drawing.Point(156, 1);
            button_SelectNextTime.Name =
                "button_SelectNextTime";
            button_SelectNextTime.Size =
                new System.Drawing.Size(18, 18);
            button_SelectNextTime.TabIndex = 4;
            button_SelectNextTime.UseVisualStyleBackColor = true;
            button_SelectNextTime.Click +=
                new System.EventHandler(this.button_SelectNextTime_Click);
            button_SelectNextTime.MouseHover +=
                new System.EventHandler(
                    this.button_SelectNextTime_MouseHover);

            this.imageList_button.ImageStream =
                ((System.Windows.Forms.ImageListStreamer)
                (resources.GetObject("imageList_button.ImageStream")));
            this.imageList_button.TransparentColor =
                System.Drawing.Color.Magenta;
            this.imageList_button.Images.SetKeyName(0, "arrowdown.bmp");
            this.imageList_button.Images.SetKeyName(1, "arrowup.bmp");

            button_SelectPrevTime.Anchor =
                (AnchorStyles.Top | AnchorStyles.Right);
            button_SelectPrevTime.FlatAppearance.BorderSize = 0;
            button_SelectPrevTime.FlatAppearance.MouseDownBackColor =
                System.Drawing.Color.RoyalBlue;
            button_SelectPrevTime.FlatAppearance.MouseOverBackColor =
                System.Drawing.Color.CornflowerBlue;
            button_SelectPrevTime.FlatStyle =
                System.Windows.Forms.FlatStyle.Flat;
            button_SelectPrevTime.ImageIndex = 1;
            button_SelectPrevTime.ImageList = this.imageList_button;
            button_SelectPrevTime.Location =
                new System.Drawing.Point(137, 1);
            button_SelectPrevTime.Name =
                "button_SelectPrevTime";
            button_SelectPrevTime.Size =
                new System.Drawing.Size(18, 18);
            button_SelectPrevTime.TabIndex = 3;
            button_SelectPrevTime.UseVisualStyleBackColor = true;
            button_SelectPrevTime.Click +=
                new System.EventHandler(this.button_SelectPrevTime_Click);
            button_SelectPrevTime.MouseHover +=
                new System.EventHandler(
                    this.button_SelectPrevTime_MouseHover);

            label1.ForeColor =
                System.Drawing.SystemColors.ControlText;
            label1.Location =
                new System.Drawing.Point(4, 4);
            label1.Name =
                "label1";
            label1.Size =
                new System.Drawing.Size(70, 12);
            label1.TabIndex = 2;
            label1.Text =
                "プロパティー";

            groupBox_StageTime.Anchor =
                (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            groupBox_StageTime.BackColor =
                System.Drawing.SystemColors.Control;
            groupBox_StageTime.Controls.Add(this.label_End);
            groupBox_StageTime.Controls.Add(this.label_EndMin);
            groupBox_StageTime.Controls.Add(this.label_EndHour);
            groupBox_StageTime.Controls.Add(this.numericUpDown_EndMin);
            groupBox_StageTime.Controls.Add(this.numericUpDown_EndHour);
            groupBox_StageTime.Controls.Add(this.label_Start);
            groupBox_StageTime.Controls.Add(this.label_StartMin);
            groupBox_StageTime.Controls.Add(this.label_StartHour);
            groupBox_StageTime.Controls.Add(this.numericUpDown_StartMin);
            groupBox_StageTime.Controls.Add(this.numericUpDown_StartHour);
            groupBox_StageTime.FlatStyle =
                System.Windows.Forms.FlatStyle.System;
            groupBox_StageTime.Location =
                new System.Drawing.Point(4, 170);
            groupBox_StageTime.Name =
                "groupBox_StageTime";
            groupBox_StageTime.Size =
                new System.Drawing.Size(172, 80);
            groupBox_StageTime.TabIndex = 3;
            groupBox_StageTime.TabStop = false;
            groupBox_StageTime.Text =
                "ステージ表示時刻";

            label_End.Location =
                new System.Drawing.Point(8, 50);
            label_End.Name =
                "label_End";
            label_End.Size =
                new System.Drawing.Size(32, 16);
            label_End.TabIndex = 9;
            label_End.Text =
                "終了";

            label_EndMin.Location =
                new System.Drawing.Point(144, 52);
            label_EndMin.Name =
                "label_EndMin";
            label_EndMin.Size =
                new System.Drawing.Size(16, 16);
            label_EndMin.TabIndex = 8;
            label_EndMin.Text =
                "分";

            label_EndHour.Location =
                new System.Drawing.Point(80, 52);
            label_EndHour.Name =
                "label_EndHour";
            label_EndHour.Size =
                new System.Drawing.Size(16, 16);
            label_EndHour.TabIndex = 7;
            label_EndHour.Text =
                "時";

            numericUpDown_EndMin.BorderStyle =
                System.Windows.Forms.BorderStyle.FixedSingle;
            numericUpDown_EndMin.Location =
                new System.Drawing.Point(104, 48);
            numericUpDown_EndMin.Maximum =
                new decimal(new int[] {60, 0, 0, 0});
            numericUpDown_EndMin.Minimum =
                new decimal(new int[] {1, 0, 0, int.MinValue});
            numericUpDown_EndMin.Name =
                "numericUpDown_EndMin";
            numericUpDown_EndMin.Size =
                new System.Drawing.Size(40, 19);
            numericUpDown_EndMin.TabIndex = 6;
            numericUpDown_EndMin.ValueChanged +=
                new System.EventHandler(
                    this.numericUpDown_EndMin_ValueChanged);
            numericUpDown_EndMin.Enter +=
                new System.EventHandler(this.numericUpDown_EndMin_Enter);
            numericUpDown_EndMin.Leave +=
                new System.EventHandler(
                    this.numericUpDown_EndMin_ValueChanged);

            numericUpDown_EndHour.BorderStyle =
                System.Windows.Forms.BorderStyle.FixedSingle;
            numericUpDown_EndHour.Location =
                new System.Drawing.Point(40, 48);
            numericUpDown_EndHour.Maximum =
                new decimal(new int[] {24, 0, 0, 0});
            numericUpDown_EndHour.Name =
                "numericUpDown_EndHour";
            numericUpDown_EndHour.Size =
                new System.Drawing.Size(40, 19);
            numericUpDown_EndHour.TabIndex = 5;
            numericUpDown_EndHour.ValueChanged +=
                new System.EventHandler(
                    this.numericUpDown_EndHour_ValueChanged);
            numericUpDown_EndHour.Enter +=
                new System.EventHandler(this.numericUpDown_EndHour_Enter);
            numericUpDown_EndHour.Leave +=
                new System.EventHandler(
                    this.numericUpDown_EndHour_ValueChanged);

            label_Start.Location =
                new System.Drawing.Point(8, 18);
            label_Start.Name =
                "label_Start";
            label_Start.Size =
                new System.Drawing.Size(32, 16);
            label_Start.TabIndex = 4;
            label_Start.Text =
                "開始";

            label_StartMin.Location =
                new System.Drawing.Point(144, 20);
            label_StartMin.Name =
                "label_StartMin";
            label_StartMin.Size =
                new System.Drawing.Size(16, 16);
            label_StartMin.TabIndex = 3;
            label_StartMin.Text =
                "分";

            label_StartHour.Location =
                new System.Drawing.Point(80, 20);
            label_StartHour.Name =
                "label_StartHour";
            label_StartHour.Size =
                new System.Drawing.Size(16, 16);
            label_StartHour.TabIndex = 2;
            label_StartHour.Text =
                "時";

            numericUpDown_StartMin.BorderStyle =
                System.Windows.Forms.BorderStyle.FixedSingle;
            numericUpDown_StartMin.Location =
                new System.Drawing.Point(104, 16);
            numericUpDown_StartMin.Maximum =
                new decimal(new int[] {60, 0, 0, 0});
            numericUpDown_StartMin.Minimum =
                new decimal(new int[] {1, 0, 0, int.MinValue});
            numericUpDown_StartMin.Name =
                "numericUpDown_StartMin";
            numericUpDown_StartMin.Size =
                new System.Drawing.Size(40, 19);
            numericUpDown_StartMin.TabIndex = 1;
            numericUpDown_StartMin.ValueChanged +=
                new System.EventHandler(
                    this.numericUpDown_StartMin_ValueChanged);
            numericUpDown_StartMin.Enter +=
                new System.EventHandler(this.numericUpDown_StartMin_Enter);
            numericUpDown_StartMin.Leave +=
                new System.EventHandler(
                    this.numericUpDown_StartMin_ValueChanged);

            numericUpDown_StartHour.BorderStyle =
                System.Windows.Forms.BorderStyle.FixedSingle;
            numericUpDown_StartHour.Location =
                new System.Drawing.Point(40, 16);
            numericUpDown_StartHour.Maximum =
                new decimal(new int[] {23, 0, 0, 0});
            numericUpDown_StartHour.Name =
                "numericUpDown_StartHour";
            numericUpDown_StartHour.Size =
                new System.Drawing.Size(40, 19);
            numericUpDown_StartHour.TabIndex = 0;
            numericUpDown_StartHour.ValueChanged +=
                new System.EventHandler(
                    this.numericUpDown_StartHour_ValueChanged);
            numericUpDown_StartHour.Enter +=
                new System.EventHandler(this.numericUpDown_StartHour_Enter);
            numericUpDown_StartHour.Leave +=
                new System.EventHandler(
                    this.numericUpDown_StartHour_ValueChanged);
            #endregion

            #region 左ペイン

            this.panel_Header_StageList =
                new System.Windows.Forms.Panel();
            this.labelStageList =
                new System.Windows.Forms.Label();
            this.listView1 =
                new System.Windows.Forms.ListView();
            this.imageList1 =
                new System.Windows.Forms.ImageList(this.components);
            this.contextMenu_scdObj =
                new System.Windows.Forms.ContextMenu();
            this.menuItem_Cut =
                new System.Windows.Forms.MenuItem();
            this.menuItem_Copy =
                new System.Windows.Forms.MenuItem();
            this.menuItem_Paste =
                new System.Windows.Forms.MenuItem();
            this.menuItem2 =
                new System.Windows.Forms.MenuItem();
            this.menuItem_Delete =
                new System.Windows.Forms.MenuItem();
            this.menuItem_saparator1 =
                new System.Windows.Forms.MenuItem();
            this.menuItem_Cancel =
                new System.Windows.Forms.MenuItem();
            this.menuItem1 =
                new System.Windows.Forms.MenuItem();
            this.button_DefaultSchedule =
                new System.Windows.Forms.Button();
            this.contextMenuStrip_Default =
                new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItem_dCopy =
                new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_dPaste =
                new System.Windows.Forms.ToolStripMenuItem();
            this.monthCalendar1 =
                new System.Windows.Forms.MonthCalendar();
            this.button_TodaySchedule =
                new System.Windows.Forms.Button();
            this.panel_LeftButtons =
                new System.Windows.Forms.Panel();
            this.contextMenu_Tab =
                new System.Windows.Forms.ContextMenu();
            this.menuItem_Tab_Rename =
                new System.Windows.Forms.MenuItem();
            this.menuItem_Tab_Move =
                new System.Windows.Forms.MenuItem();
            this.menuItem_Tab_Add =
                new System.Windows.Forms.MenuItem();
            this.menuItem_Tab_Delete =
                new System.Windows.Forms.MenuItem();

            this.panel_Header_StageList.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.panel_Header_StageList.BackColor =
                System.Drawing.Color.Silver;
            this.panel_Header_StageList.Controls.Add(this.labelStageList);
            this.panel_Header_StageList.Location =
                new System.Drawing.Point(2, 4);
            this.panel_Header_StageList.Name =
                "panel_Header_StageList";
            this.panel_Header_StageList.Size =
                new System.Drawing.Size(175, 20);
            this.panel_Header_StageList.TabIndex = 2;

            this.labelStageList.ForeColor =
                System.Drawing.SystemColors.ControlText;
            this.labelStageList.Location =
                new System.Drawing.Point(4, 4);
            this.labelStageList.Name =
                "labelStageList";
            this.labelStageList.Size =
                new System.Drawing.Size(70, 12);
            this.labelStageList.TabIndex = 2;
            this.labelStageList.Text =
                "ステージリスト";

            this.listView1.AllowDrop = true;
            this.listView1.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.listView1.BorderStyle =
                System.Windows.Forms.BorderStyle.FixedSingle;
            this.listView1.Location =
                new System.Drawing.Point(3, 30);
            this.listView1.MultiSelect = false;
            this.listView1.Name =
                "listView1";
            this.listView1.Size =
                new System.Drawing.Size(173, 218);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.List;
            this.listView1.ItemDrag +=
                new System.Windows.Forms.ItemDragEventHandler(
                    this.listView1_ItemDrag);
            this.listView1.DragOver +=
                new System.Windows.Forms.DragEventHandler(
                    this.listView1_DragOver);
            this.listView1.Enter +=
                new System.EventHandler(this.listView1_Enter);

            this.imageList1.ImageStream =
                ((System.Windows.Forms.ImageListStreamer)
                (resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor =
                System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "common_document");
            this.imageList1.Images.SetKeyName(1, "");

            this.contextMenu_scdObj.MenuItems.AddRange(
                new System.Windows.Forms.MenuItem[] {
                    this.menuItem_Cut,
                    this.menuItem_Copy,
                    this.menuItem_Paste,
                    this.menuItem2,
                    this.menuItem_Delete,
                    this.menuItem_saparator1,
                    this.menuItem_Cancel});
            this.contextMenu_scdObj.Popup +=
                new System.EventHandler(this.contextMenu_scdObj_Popup);

            this.menuItem_Cut.Enabled = false;
            this.menuItem_Cut.Index = 0;
            this.menuItem_Cut.Text = "切り取り(&T)";
            this.menuItem_Cut.Click +=
                new System.EventHandler(this.menuItem_Cut_Click);

            this.menuItem_Copy.Enabled = false;
            this.menuItem_Copy.Index = 1;
            this.menuItem_Copy.Text = "コピー(&C)";
            this.menuItem_Copy.Click +=
                new System.EventHandler(this.menuItem_Copy_Click);

            this.menuItem_Paste.Enabled = false;
            this.menuItem_Paste.Index = 2;
            this.menuItem_Paste.Text = "貼り付け(&P)";
            this.menuItem_Paste.Click +=
                new System.EventHandler(this.menuItem_Paste_Click);

            this.menuItem2.Index = 3;
            this.menuItem2.Text = "-";

            this.menuItem_Delete.Enabled = false;
            this.menuItem_Delete.Index = 4;
            this.menuItem_Delete.Text = "削除(&D)";
            this.menuItem_Delete.Click +=
                new System.EventHandler(this.menuItem_Delete_Click);

            this.menuItem_saparator1.Index = 5;
            this.menuItem_saparator1.Text = "-";

            this.menuItem_Cancel.Enabled = false;
            this.menuItem_Cancel.Index = 6;
            this.menuItem_Cancel.Text = "キャンセル";

            this.menuItem1.Index = -1;
            this.menuItem1.Text = "";

            this.button_DefaultSchedule.BackColor =
                System.Drawing.SystemColors.ButtonFace;
            this.button_DefaultSchedule.ContextMenuStrip =
                this.contextMenuStrip_Default;
            this.button_DefaultSchedule.FlatStyle =
                System.Windows.Forms.FlatStyle.System;
            this.button_DefaultSchedule.Font =
                new System.Drawing.Font("MS UI Gothic", 9F,
                System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.button_DefaultSchedule.Location =
                new System.Drawing.Point(11, 19);
            this.button_DefaultSchedule.Name =
                "button_DefaultSchedule";
            this.button_DefaultSchedule.Size =
                new System.Drawing.Size(156, 23);
            this.button_DefaultSchedule.TabIndex = 0;
            this.button_DefaultSchedule.Text =
                "デフォルトのスケジュール(&H)";
            this.button_DefaultSchedule.UseVisualStyleBackColor = true;
            this.button_DefaultSchedule.Click +=
                new System.EventHandler(this.button_DefaultSchedule_Click);

            this.contextMenuStrip_Default.Items.AddRange(
                new System.Windows.Forms.ToolStripItem[] {
                    this.ToolStripMenuItem_dCopy,
                    this.ToolStripMenuItem_dPaste});
            this.contextMenuStrip_Default.Name =
                "contextMenuStrip_Default";
            this.contextMenuStrip_Default.Size =
                new System.Drawing.Size(227, 48);
            this.contextMenuStrip_Default.Opening +=
                new System.ComponentModel.CancelEventHandler(
                    this.contextMenuStrip_Default_Opening);

            this.ToolStripMenuItem_dCopy.Name =
                "ToolStripMenuItem_dCopy";
            this.ToolStripMenuItem_dCopy.Size =
                new System.Drawing.Size(226, 22);
            this.ToolStripMenuItem_dCopy.Text =
                "スケジュールをコピー(&C)";
            this.ToolStripMenuItem_dCopy.Click +=
                new System.EventHandler(this.ToolStripMenuItem_dCopy_Click);

            this.ToolStripMenuItem_dPaste.Name =
                "ToolStripMenuItem_dPaste";
            this.ToolStripMenuItem_dPaste.Size =
                new System.Drawing.Size(226, 22);
            this.ToolStripMenuItem_dPaste.Text =
                "スケジュールを貼り付け(&V)";
            this.ToolStripMenuItem_dPaste.Click +=
                new System.EventHandler(this.ToolStripMenuItem_dPaste_Click);

            this.monthCalendar1.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.monthCalendar1.CalendarDimensions =
                new System.Drawing.Size(1, 2);
            this.monthCalendar1.ContextMenu = this.contextMenu_MonthCalendar;
            this.monthCalendar1.Location =
                new System.Drawing.Point(11, 141);
            this.monthCalendar1.MaxSelectionCount = 1;
            this.monthCalendar1.Name = "monthCalendar1";
            this.monthCalendar1.ShowWeekNumbers = true;
            this.monthCalendar1.TabIndex = 4;
            this.monthCalendar1.TabStop = false;
            this.monthCalendar1.TitleBackColor =
                System.Drawing.Color.DarkSlateGray;

            this.monthCalendar1.Enter +=
                new System.EventHandler(this.monthCalendar1_Enter);
            this.monthCalendar1.MouseDown +=
                new System.Windows.Forms.MouseEventHandler(
                    this.monthCalendar1_MouseDown);
            this.monthCalendar1.MouseUp +=
                new System.Windows.Forms.MouseEventHandler(
                    this.monthCalendar1_MouseUp);

            this.button_TodaySchedule.BackColor =
                System.Drawing.Color.LightGray;
            this.button_TodaySchedule.Location =
                new System.Drawing.Point(2, 4);
            this.button_TodaySchedule.Name =
                "button_TodaySchedule";
            this.button_TodaySchedule.Size =
                new System.Drawing.Size(140, 23);
            this.button_TodaySchedule.TabIndex = 1;
            this.button_TodaySchedule.Text =
                "今日のスケジュール(&G)";
            this.button_TodaySchedule.UseVisualStyleBackColor = false;
            this.button_TodaySchedule.Visible = false;
            this.button_TodaySchedule.Click +=
                new System.EventHandler(this.button_TodaySchedule_Click);

            this.panel_LeftButtons.Anchor =
                (AnchorStyles.Bottom | AnchorStyles.Left);
            this.panel_LeftButtons.Controls.Add(this.button_TodaySchedule);
            this.panel_LeftButtons.Location =
                new System.Drawing.Point(3, 612);
            this.panel_LeftButtons.Name =
                "panel_LeftButtons";
            this.panel_LeftButtons.Size =
                new System.Drawing.Size(200, 29);
            this.panel_LeftButtons.TabIndex = 5;

            this.contextMenu_Tab.MenuItems.AddRange(
                new System.Windows.Forms.MenuItem[] {
                    this.menuItem_Tab_Rename,
                    this.menuItem_Tab_Move,
                    this.menuItem_Tab_Add,
                    this.menuItem_Tab_Delete});

            this.menuItem_Tab_Rename.Index = 0;
            this.menuItem_Tab_Rename.Text =
                "名前の変更....";
            this.menuItem_Tab_Rename.Click +=
                new System.EventHandler(this.menuItem_Tab_Rename_Click);

            this.menuItem_Tab_Move.Index = 1;
            this.menuItem_Tab_Move.Text =
                "移動....";
            this.menuItem_Tab_Move.Click +=
                new System.EventHandler(this.menuItem_Tab_Move_Click);

            this.menuItem_Tab_Add.Index = 2;
            this.menuItem_Tab_Add.Text =
                "追加";
            this.menuItem_Tab_Add.Click +=
                new System.EventHandler(this.menuItem_Tab_Add_Click);

            this.menuItem_Tab_Delete.Index = 3;
            this.menuItem_Tab_Delete.Text =
                "削除....";
            this.menuItem_Tab_Delete.Click +=
                new System.EventHandler(this.menuItem_Tab_Delete_Click);

            #endregion // 左ペイン

            #region メインスケジュール表示部分 (Panel2)

            this.splitContainer_RightRight =
                new System.Windows.Forms.SplitContainer();
            this.panel_RightButtons =
                new System.Windows.Forms.Panel();

            this.splitContainer_RightRight.BorderStyle =
                System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer_RightRight.Dock =
                System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_RightRight.Location =
                new System.Drawing.Point(0, 0);
            this.splitContainer_RightRight.Name =
                "splitContainer_RightRight";
            this.splitContainer_RightRight.Orientation =
                System.Windows.Forms.Orientation.Horizontal;

            //
            // splitContainer_RightRight.Panel1
            // 
            splitContainer_RightRight.Panel1.
                Controls.Add(this.listView1);
            splitContainer_RightRight.Panel1.
                Controls.Add(this.panel_Header_StageList);
            // 
            // splitContainer_RightRight.Panel2
            // 
            splitContainer_RightRight.Panel2.
                Controls.Add(this.panel_RightButtons);
            splitContainer_RightRight.Panel2.
                Controls.Add(this.panel_DefaultStageLabel);
            splitContainer_RightRight.Panel2.
                Controls.Add(this.panel_defaultStage);
            splitContainer_RightRight.Panel2.
                Controls.Add(this.groupBox_TimePosition);
            splitContainer_RightRight.Panel2.
                Controls.Add(checkBox_defaultStage);
            splitContainer_RightRight.Panel2.
                Controls.Add(this.groupBox_StageFile);
            splitContainer_RightRight.Panel2.
                Controls.Add(this.groupBox_StageTime);
            splitContainer_RightRight.Panel2.
                Controls.Add(this.panel_PropertyLabel);

            this.splitContainer_RightRight.Size =
                new System.Drawing.Size(181, 646);
            this.splitContainer_RightRight.SplitterDistance = 253;
            this.splitContainer_RightRight.TabIndex = 13;

            this.panel_RightButtons.Anchor =
                ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.panel_RightButtons.Controls.Add(this.button_Save);
            this.panel_RightButtons.Controls.Add(this.buttonUpload);
            this.panel_RightButtons.Location =
                new System.Drawing.Point(4, 323);
            this.panel_RightButtons.Name =
                "panel_RightButtons";
            this.panel_RightButtons.Size =
                new System.Drawing.Size(176, 61);
            this.panel_RightButtons.TabIndex = 12;

            #endregion

            #region splitContainer_Main

            this.splitContainer_Main =
                new System.Windows.Forms.SplitContainer();
            this.splitContainer_Right =
                new System.Windows.Forms.SplitContainer();
            this.panel_Week =
                new System.Windows.Forms.Panel();
            this.selectableButton_Sat =
                new Ralvanex.NextScreen.SelectableButton();
            this.contextMenuStrip_Week =
                new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItem_wCopy =
                new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_wPaste =
                new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_wDelete =
                new System.Windows.Forms.ToolStripMenuItem();
            this.selectableButton_Fri =
                new Ralvanex.NextScreen.SelectableButton();
            this.selectableButton_Thu =
                new Ralvanex.NextScreen.SelectableButton();
            this.selectableButton_Wed =
                new Ralvanex.NextScreen.SelectableButton();
            this.selectableButton_Tue =
                new Ralvanex.NextScreen.SelectableButton();
            this.selectableButton_Mon =
                new Ralvanex.NextScreen.SelectableButton();
            this.selectableButton_Sun =
                new Ralvanex.NextScreen.SelectableButton();
            this.selectablePanel_WeekDay =
                new Ralvanex.NextScreen.SelectablePanel();
            this.selectablePanel_Default =
                new Ralvanex.NextScreen.SelectablePanel();
            this.selectablePanel_Date =
                new Ralvanex.NextScreen.SelectablePanel();
            this.tabControl1 =
                new System.Windows.Forms.TabControl();
            this.panel_CenterTop =
                new System.Windows.Forms.Panel();
            this.panel_OparateChannel =
                new System.Windows.Forms.Panel();
            this.button_Export =
                new System.Windows.Forms.Button();
            this.button_DeleteChannel =
                new System.Windows.Forms.Button();
            this.button_AddChannel =
                new System.Windows.Forms.Button();
            this.button_NewSchedule =
                new System.Windows.Forms.Button();
            this.button_RemoveSchedule =
                new System.Windows.Forms.Button();
            this.toolTip1 =
                new System.Windows.Forms.ToolTip(this.components);

            this.panel_DefaultStageLabel.SuspendLayout();
            this.groupBox_TimePosition.SuspendLayout();
            this.groupBox_StageFile.SuspendLayout();
            this.panel_PropertyLabel.SuspendLayout();
            this.groupBox_StageTime.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)
                (this.numericUpDown_EndMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)
                (this.numericUpDown_EndHour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)
                (this.numericUpDown_StartMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)
                (this.numericUpDown_StartHour)).BeginInit();
            this.panel_Header_StageList.SuspendLayout();
            this.contextMenuStrip_Default.SuspendLayout();
            this.panel_LeftButtons.SuspendLayout();
            this.splitContainer_RightRight.Panel1.SuspendLayout();
            this.splitContainer_RightRight.Panel2.SuspendLayout();
            this.splitContainer_RightRight.SuspendLayout();
            this.panel_RightButtons.SuspendLayout();
            this.splitContainer_Main.Panel1.SuspendLayout();
            this.splitContainer_Main.Panel2.SuspendLayout();
            this.splitContainer_Main.SuspendLayout();
            this.panel_Week.SuspendLayout();
            this.contextMenuStrip_Week.SuspendLayout();
            this.splitContainer_Right.Panel1.SuspendLayout();
            this.splitContainer_Right.Panel2.SuspendLayout();
            this.splitContainer_Right.SuspendLayout();
            this.panel_CenterTop.SuspendLayout();
            this.panel_OparateChannel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer_Main
            // 
            this.splitContainer_Main.BorderStyle =
                System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer_Main.Dock =
                System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_Main.Location = new System.Drawing.Point(0, 0);
            this.splitContainer_Main.Name = "splitContainer_Main";
            // 
            // splitContainer_Main.Panel1
            // 
            splitContainer_Main.Panel1.Controls.Add(this.panel_Week);
            splitContainer_Main.Panel1.Controls.Add(
                                    this.selectablePanel_WeekDay);
            splitContainer_Main.Panel1.Controls.Add(
                                    this.button_DefaultSchedule);
            splitContainer_Main.Panel1.Controls.Add(
                                    this.selectablePanel_Default);
            splitContainer_Main.Panel1.Controls.Add(
                                    this.panel_LeftButtons);
            splitContainer_Main.Panel1.Controls.Add(this.monthCalendar1);
            splitContainer_Main.Panel1.Controls.Add(
                                    this.selectablePanel_Date);
            splitContainer_Main.Panel1.SizeChanged +=
                new System.EventHandler(this.splitContainer_Main_Panel1_SizeChanged);
            splitContainer_Main.Panel1MinSize = 0;
            // 
            // splitContainer_Main.Panel2
            // 
            splitContainer_Main.Panel2.Controls.Add(this.splitContainer_Right);
            splitContainer_Main.Panel2MinSize = 100;
            splitContainer_Main.Size = new System.Drawing.Size(982, 646);
            splitContainer_Main.SplitterDistance = 294;
            splitContainer_Main.TabIndex = 6;
            // 
            // panel_Week
            // 
            this.panel_Week.Controls.Add(this.selectableButton_Sat);
            this.panel_Week.Controls.Add(this.selectableButton_Fri);
            this.panel_Week.Controls.Add(this.selectableButton_Thu);
            this.panel_Week.Controls.Add(this.selectableButton_Wed);
            this.panel_Week.Controls.Add(this.selectableButton_Tue);
            this.panel_Week.Controls.Add(this.selectableButton_Mon);
            this.panel_Week.Controls.Add(this.selectableButton_Sun);
            this.panel_Week.Location = new System.Drawing.Point(11, 73);
            this.panel_Week.Name = "panel_Week";
            this.panel_Week.Size = new System.Drawing.Size(216, 32);
            this.panel_Week.TabIndex = 9;
            // 
            // selectableButton_Sat
            // 
            this.selectableButton_Sat.ContextMenuStrip =
                this.contextMenuStrip_Week;
            this.selectableButton_Sat.Day = Ralvanex.NextScreen.Weekday.Days.Saturday;
            this.selectableButton_Sat.LabelBold = false;
            this.selectableButton_Sat.LabelText = "土";
            this.selectableButton_Sat.Location = new System.Drawing.Point(184, 4);
            this.selectableButton_Sat.Name = "selectableButton_Sat";
            this.selectableButton_Sat.Selectable = true;
            this.selectableButton_Sat.Selected = false;
            this.selectableButton_Sat.Size = new System.Drawing.Size(24, 24);
            this.selectableButton_Sat.TabIndex = 6;
            this.selectableButton_Sat.MouseClick +=
                new SelectableButton.SelectableButtonEventHandler(
                    selectableButton_MouseClick);

            this.contextMenuStrip_Week.Items.AddRange(
                new System.Windows.Forms.ToolStripItem[] {
                    this.ToolStripMenuItem_wCopy,
                    this.ToolStripMenuItem_wPaste,
                    this.ToolStripMenuItem_wDelete});
            this.contextMenuStrip_Week.Name =
                "contextMenuStrip_Week";
            this.contextMenuStrip_Week.Size =
                new System.Drawing.Size(227, 70);
            this.contextMenuStrip_Week.Opening +=
                new System.ComponentModel.CancelEventHandler(
                    this.contextMenuStrip_Week_Opening);
            //
            // ToolStripMenuItem_wCopy
            // 
            this.ToolStripMenuItem_wCopy.Name =
                "ToolStripMenuItem_wCopy";
            this.ToolStripMenuItem_wCopy.Size =
                new System.Drawing.Size(226, 22);
            this.ToolStripMenuItem_wCopy.Text =
                "スケジュールをコピー(&C)";
            this.ToolStripMenuItem_wCopy.Click +=
                new System.EventHandler(this.ToolStripMenuItem_wCopy_Click);
            // 
            // ToolStripMenuItem_wPaste
            // 
            this.ToolStripMenuItem_wPaste.Name =
                "ToolStripMenuItem_wPaste";
            this.ToolStripMenuItem_wPaste.Size =
                new System.Drawing.Size(226, 22);
            this.ToolStripMenuItem_wPaste.Text =
                "スケジュールを貼り付け(&V)";
            this.ToolStripMenuItem_wPaste.Click +=
                new System.EventHandler(this.ToolStripMenuItem_wPaste_Click);
            // 
            // ToolStripMenuItem_wDelete
            // 
            this.ToolStripMenuItem_wDelete.Name =
                "ToolStripMenuItem_wDelete";
            this.ToolStripMenuItem_wDelete.Size =
                new System.Drawing.Size(226, 22);
            this.ToolStripMenuItem_wDelete.Text =
                "スケジュールを削除(&D)";
            this.ToolStripMenuItem_wDelete.Click +=
                new System.EventHandler(this.ToolStripMenuItem_wDelete_Click);
            // 
            // selectableButton_Fri
            // 
            this.selectableButton_Fri.ContextMenuStrip =
                this.contextMenuStrip_Week;
            this.selectableButton_Fri.Day = Ralvanex.NextScreen.Weekday.Days.Friday;
            this.selectableButton_Fri.LabelBold = false;
            this.selectableButton_Fri.LabelText = "金";
            this.selectableButton_Fri.Location = new System.Drawing.Point(154, 4);
            this.selectableButton_Fri.Name = "selectableButton_Fri";
            this.selectableButton_Fri.Selectable = true;
            this.selectableButton_Fri.Selected = false;
            this.selectableButton_Fri.Size = new System.Drawing.Size(24, 24);
            this.selectableButton_Fri.TabIndex = 5;
            this.selectableButton_Fri.MouseClick +=
                new SelectableButton.SelectableButtonEventHandler(
                    selectableButton_MouseClick);
            // 
            // selectableButton_Thu
            // 
            this.selectableButton_Thu.ContextMenuStrip =
                this.contextMenuStrip_Week;
            this.selectableButton_Thu.Day = Ralvanex.NextScreen.Weekday.Days.Thursday;
            this.selectableButton_Thu.LabelBold = false;
            this.selectableButton_Thu.LabelText = "木";
            this.selectableButton_Thu.Location = new System.Drawing.Point(124, 4);
            this.selectableButton_Thu.Name = "selectableButton_Thu";
            this.selectableButton_Thu.Selectable = true;
            this.selectableButton_Thu.Selected = false;
            this.selectableButton_Thu.Size = new System.Drawing.Size(24, 24);
            this.selectableButton_Thu.TabIndex = 4;
            this.selectableButton_Thu.MouseClick +=
                new SelectableButton.SelectableButtonEventHandler(
                    selectableButton_MouseClick);
            // 
            // selectableButton_Wed
            // 
            this.selectableButton_Wed.ContextMenuStrip =
                this.contextMenuStrip_Week;
            this.selectableButton_Wed.Day = Ralvanex.NextScreen.Weekday.Days.Wednesday;
            this.selectableButton_Wed.LabelBold = false;
            this.selectableButton_Wed.LabelText = "水";
            this.selectableButton_Wed.Location = new System.Drawing.Point(94, 4);
            this.selectableButton_Wed.Name = "selectableButton_Wed";
            this.selectableButton_Wed.Selectable = true;
            this.selectableButton_Wed.Selected = false;
            this.selectableButton_Wed.Size = new System.Drawing.Size(24, 24);
            this.selectableButton_Wed.TabIndex = 3;
            this.selectableButton_Wed.MouseClick +=
                new SelectableButton.SelectableButtonEventHandler(
                    selectableButton_MouseClick);
            // 
            // selectableButton_Tue
            // 
            this.selectableButton_Tue.ContextMenuStrip =
                this.contextMenuStrip_Week;
            this.selectableButton_Tue.Day = Ralvanex.NextScreen.Weekday.Days.Tuesday;
            this.selectableButton_Tue.LabelBold = false;
            this.selectableButton_Tue.LabelText = "火";
            this.selectableButton_Tue.Location = new System.Drawing.Point(64, 4);
            this.selectableButton_Tue.Name = "selectableButton_Tue";
            this.selectableButton_Tue.Selectable = true;
            this.selectableButton_Tue.Selected = false;
            this.selectableButton_Tue.Size = new System.Drawing.Size(24, 24);
            this.selectableButton_Tue.TabIndex = 2;
            this.selectableButton_Tue.MouseClick +=
                new SelectableButton.SelectableButtonEventHandler(
                    selectableButton_MouseClick);
            // 
            // selectableButton_Mon
            // 
            this.selectableButton_Mon.ContextMenuStrip =
                this.contextMenuStrip_Week;
            this.selectableButton_Mon.Day = Ralvanex.NextScreen.Weekday.Days.Monday;
            this.selectableButton_Mon.LabelBold = false;
            this.selectableButton_Mon.LabelText = "月";
            this.selectableButton_Mon.Location = new System.Drawing.Point(34, 4);
            this.selectableButton_Mon.Name = "selectableButton_Mon";
            this.selectableButton_Mon.Selectable = true;
            this.selectableButton_Mon.Selected = false;
            this.selectableButton_Mon.Size = new System.Drawing.Size(24, 24);
            this.selectableButton_Mon.TabIndex = 1;
            this.selectableButton_Mon.MouseClick +=
                new SelectableButton.SelectableButtonEventHandler(
                    selectableButton_MouseClick);
            // 
            // selectableButton_Sun
            // 
            this.selectableButton_Sun.ContextMenuStrip =
                this.contextMenuStrip_Week;
            this.selectableButton_Sun.Day = Ralvanex.NextScreen.Weekday.Days.Sunday;
            this.selectableButton_Sun.LabelBold = false;
            this.selectableButton_Sun.LabelText = "日";
            this.selectableButton_Sun.Location = new System.Drawing.Point(4, 4);
            this.selectableButton_Sun.Name = "selectableButton_Sun";
            this.selectableButton_Sun.Selectable = true;
            this.selectableButton_Sun.Selected = false;
            this.selectableButton_Sun.Size = new System.Drawing.Size(24, 24);
            this.selectableButton_Sun.TabIndex = 0;
            this.selectableButton_Sun.MouseClick += 
                new SelectableButton.SelectableButtonEventHandler(
                    selectableButton_MouseClick);
            // 
            // selectablePanel_WeekDay
            // 
            this.selectablePanel_WeekDay.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.selectablePanel_WeekDay.BackColor =
                System.Drawing.Color.Silver;
            this.selectablePanel_WeekDay.LabelFont =
                new System.Drawing.Font("MS UI Gothic", 9F,
                System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.selectablePanel_WeekDay.LabelText =
                "スケジュール選択：曜日";
            this.selectablePanel_WeekDay.Location = new System.Drawing.Point(0, 54);
            this.selectablePanel_WeekDay.Name = "selectablePanel_WeekDay";
            this.selectablePanel_WeekDay.NormalColor =
                System.Drawing.Color.Silver;
            this.selectablePanel_WeekDay.NormalLabelColor =
                System.Drawing.SystemColors.ControlText;
            this.selectablePanel_WeekDay.Selected = false;
            this.selectablePanel_WeekDay.SelectedColor =
                System.Drawing.Color.DarkSlateBlue;
            this.selectablePanel_WeekDay.SelectedLabelColor =
                System.Drawing.Color.White;
            this.selectablePanel_WeekDay.Size =
                new System.Drawing.Size(293, 62);
            this.selectablePanel_WeekDay.TabIndex = 7;
            // 
            // selectablePanel_Default
            // 
            this.selectablePanel_Default.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.selectablePanel_Default.BackColor =
                System.Drawing.Color.Silver;
            this.selectablePanel_Default.ContextMenuStrip =
                this.contextMenuStrip_Default;
            this.selectablePanel_Default.LabelFont =
                new System.Drawing.Font("MS UI Gothic", 9F,
                System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.selectablePanel_Default.LabelText =
               "スケジュール選択：デフォルト";
            this.selectablePanel_Default.Location = new System.Drawing.Point(0, 0);
            this.selectablePanel_Default.Name = "selectablePanel_Default";
            this.selectablePanel_Default.NormalColor =
                System.Drawing.Color.Silver;
            this.selectablePanel_Default.NormalLabelColor =
                System.Drawing.SystemColors.ControlText;
            this.selectablePanel_Default.Selected = false;
            this.selectablePanel_Default.SelectedColor =
                System.Drawing.Color.DarkSlateBlue;
            this.selectablePanel_Default.SelectedLabelColor =
                System.Drawing.Color.White;
            this.selectablePanel_Default.Size = new System.Drawing.Size(293, 48);
            this.selectablePanel_Default.TabIndex = 6;
            // 
            // selectablePanel_Date
            // 
            this.selectablePanel_Date.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.selectablePanel_Date.BackColor =
                System.Drawing.Color.Silver;
            this.selectablePanel_Date.LabelFont =
                new System.Drawing.Font("MS UI Gothic", 9F,
                System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.selectablePanel_Date.LabelText = 
                "スケジュール選択：日付";
            this.selectablePanel_Date.Location = new System.Drawing.Point(0, 122);
            this.selectablePanel_Date.Name = "selectablePanel_Date";
            this.selectablePanel_Date.NormalColor =
                System.Drawing.Color.Silver;
            this.selectablePanel_Date.NormalLabelColor =
                System.Drawing.SystemColors.ControlText;
            this.selectablePanel_Date.Selected = false;
            this.selectablePanel_Date.SelectedColor =
                System.Drawing.Color.DarkSlateBlue;
            this.selectablePanel_Date.SelectedLabelColor =
                System.Drawing.Color.White;
            this.selectablePanel_Date.Size = new System.Drawing.Size(293, 259);
            this.selectablePanel_Date.TabIndex = 8;

            #endregion

            #region 右側メインパネル

            this.splitContainer_Right.BorderStyle =
                System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer_Right.Dock =
                System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_Right.Location = new System.Drawing.Point(0, 0);
            this.splitContainer_Right.Name = "splitContainer_Right";
            // 
            // splitContainer_Right.Panel1
            // 
            this.splitContainer_Right.Panel1.
                Controls.Add(this.tabControl1);
            this.splitContainer_Right.Panel1.
                Controls.Add(this.panel_CenterTop);
            // 
            // splitContainer_Right.Panel2
            // 
            this.splitContainer_Right.Panel2.
                Controls.Add(this.splitContainer_RightRight);

            this.splitContainer_Right.Size =
                new System.Drawing.Size(684, 646);
            this.splitContainer_Right.SplitterDistance = 499;
            this.splitContainer_Right.TabIndex = 10;

            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 30);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(497, 614);
            this.tabControl1.TabIndex = 6;
            this.tabControl1.SelectedIndexChanged +=
                new System.EventHandler(
                    this.tabControl1_SelectedIndexChanged);
            this.tabControl1.KeyUp +=
                new System.Windows.Forms.KeyEventHandler(
                    this.tabControl1_KeyUp);
            this.tabControl1.MouseDoubleClick +=
                new MouseEventHandler(TabPage_MouseDoubleClick);
            this.tabControl1.MouseDown +=
                new System.Windows.Forms.MouseEventHandler(
                    this.tabControl1_MouseDown);
            this.tabControl1.MouseLeave +=
                new System.EventHandler(this.tabControl1_MouseLeave);
            this.tabControl1.MouseMove +=
                new System.Windows.Forms.MouseEventHandler(
                    this.tabControl1_MouseMove);
            this.tabControl1.MouseUp +=
                new System.Windows.Forms.MouseEventHandler(
                    this.tabControl1_MouseUp);

            this.panel_CenterTop.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.panel_CenterTop.Controls.Add(this.panel_OparateChannel);
            this.panel_CenterTop.Controls.Add(this.button_NewSchedule);
            this.panel_CenterTop.Controls.Add(this.button_RemoveSchedule);
            this.panel_CenterTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_CenterTop.Location = new System.Drawing.Point(0, 0);
            this.panel_CenterTop.Name = "panel_CenterTop";
            this.panel_CenterTop.Size = new System.Drawing.Size(497, 30);
            this.panel_CenterTop.TabIndex = 9;

            this.panel_OparateChannel.Controls.Add(this.button_Export);
            this.panel_OparateChannel.Controls.Add(this.button_DeleteChannel);
            this.panel_OparateChannel.Controls.Add(this.button_AddChannel);
            this.panel_OparateChannel.Location = new System.Drawing.Point(4, 4);
            this.panel_OparateChannel.Name = "panel_OparateChannel";
            this.panel_OparateChannel.Size = new System.Drawing.Size(254, 24);
            this.panel_OparateChannel.TabIndex = 5;

            this.button_Export.Location = new System.Drawing.Point(177, 0);
            this.button_Export.Name = "button_Export";
            this.button_Export.Size = new System.Drawing.Size(75, 23);
            this.button_Export.TabIndex = 5;
            this.button_Export.Text =
                "データ出力....";
            this.button_Export.UseVisualStyleBackColor = true;
            this.button_Export.Click +=
                new System.EventHandler(this.button_Export_Click);

            this.button_DeleteChannel.Location = new System.Drawing.Point(81, 0);
            this.button_DeleteChannel.Name = "button_DeleteChannel";
            this.button_DeleteChannel.Size = new System.Drawing.Size(75, 23);
            this.button_DeleteChannel.TabIndex = 4;
            this.button_DeleteChannel.Text = 
                "チャネル削除";
            this.button_DeleteChannel.UseVisualStyleBackColor = true;
            this.button_DeleteChannel.Click += 
                new System.EventHandler(this.button_DeleteChannel_Click);

            this.button_AddChannel.Location = new System.Drawing.Point(0, 0);
            this.button_AddChannel.Name = "button_AddChannel";
            this.button_AddChannel.Size = new System.Drawing.Size(75, 23);
            this.button_AddChannel.TabIndex = 3;
            this.button_AddChannel.Text = 
                "チャネル追加";
            this.button_AddChannel.UseVisualStyleBackColor = true;
            this.button_AddChannel.Click += 
                new System.EventHandler(this.button_AddChannel_Click);

            this.button_NewSchedule.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.button_NewSchedule.BackColor =
                System.Drawing.Color.DarkSeaGreen;
            this.button_NewSchedule.Location = new System.Drawing.Point(273, 5);
            this.button_NewSchedule.Name = "button_NewSchedule";
            this.button_NewSchedule.Size = new System.Drawing.Size(120, 23);
            this.button_NewSchedule.TabIndex = 2;
            this.button_NewSchedule.Text = 
                "新規スケジュール(&N)";
            this.button_NewSchedule.UseVisualStyleBackColor = false;
            this.button_NewSchedule.EnabledChanged +=
                new System.EventHandler(this.button_NewSchedule_EnabledChanged);
            this.button_NewSchedule.Click +=
                new System.EventHandler(this.button_NewSchedule_Click);

            this.button_RemoveSchedule.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.button_RemoveSchedule.BackColor =
                System.Drawing.Color.LightSalmon;
            this.button_RemoveSchedule.Location = new System.Drawing.Point(397, 5);
            this.button_RemoveSchedule.Name = "button_RemoveSchedule";
            this.button_RemoveSchedule.Size = new System.Drawing.Size(98, 23);
            this.button_RemoveSchedule.TabIndex = 6;
            this.button_RemoveSchedule.Text = 
                "スケジュール削除";
            this.button_RemoveSchedule.UseVisualStyleBackColor = false;
            this.button_RemoveSchedule.EnabledChanged +=
                new System.EventHandler(
                    this.button_RemoveSchedule_EnabledChanged);
            this.button_RemoveSchedule.Click +=
                new System.EventHandler(this.button_RemoveSchedule_Click);

            #endregion

            this.Controls.Add(splitContainer_Main);


            this.panel_DefaultStageLabel.ResumeLayout(false);
            this.groupBox_TimePosition.ResumeLayout(false);
            this.groupBox_StageFile.ResumeLayout(false);
            this.panel_PropertyLabel.ResumeLayout(false);
            this.groupBox_StageTime.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)
                (this.numericUpDown_EndMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)
                (this.numericUpDown_EndHour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)
                (this.numericUpDown_StartMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)
                (this.numericUpDown_StartHour)).EndInit();
            this.panel_Header_StageList.ResumeLayout(false);
            this.contextMenuStrip_Default.ResumeLayout(false);
            this.panel_LeftButtons.ResumeLayout(false);
            this.splitContainer_RightRight.Panel1.ResumeLayout(false);
            this.splitContainer_RightRight.Panel2.ResumeLayout(false);
            this.splitContainer_RightRight.ResumeLayout(false);
            this.panel_RightButtons.ResumeLayout(false);
            this.splitContainer_Main.Panel1.ResumeLayout(false);
            this.splitContainer_Main.Panel2.ResumeLayout(false);
            this.splitContainer_Main.ResumeLayout(false);
            this.panel_Week.ResumeLayout(false);
            this.contextMenuStrip_Week.ResumeLayout(false);
            this.splitContainer_Right.Panel1.ResumeLayout(false);
            this.splitContainer_Right.Panel2.ResumeLayout(false);
            this.splitContainer_Right.ResumeLayout(false);
            this.panel_CenterTop.ResumeLayout(false);
            this.panel_OparateChannel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
