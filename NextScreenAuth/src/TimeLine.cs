/*
 * Builds and edits the sequence window, where each screen has one row of content blocks that play
 * from left to right. The left column holds one ScreenTimeLineObject label per screen. The main
 * picture box holds one TimeLineBackGroundObject row per screen and TimeLineObject blocks laid
 * over those rows. The ordered data lives in the owner's swh.screenTimeLineObjs[i].tlo lists, and
 * block positions are always recomputed from list order, never the reverse. Load reads the owner's
 * configuration and stage file and fills the rows. After that, tree-view drops, internal drags,
 * context menus, keys and the clipboard edit the lists, each pushing an undo step through the
 * owner's swh first. Durations are worked out per media type and shown in tooltips and overlay
 * badges.
 */
#region への使用

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Ralvanex.Component.MultiSelectTreeView;
using static Ralvanex.NextScreen.NextScreenDefine;
using static Ralvanex.NextScreen.Direction;
using Ralvanex.NextScreen.NextScreenAuthor.Properties;

#endregion

namespace Ralvanex.NextScreen.NextScreenAuthor {
	public class TimeLine : System.Windows.Forms.Form {
        #region メンバ変数
        /// <summary>
        /// One-shot delay for hiding the thumbnail window after the pointer leaves a block.
        /// MouseMove on any block stops it, so moving straight from one block to the next keeps the
        /// thumbnail up instead of flickering.
        /// </summary>
        private System.Windows.Forms.Timer _hideThumbnailWindowTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set when PreviewKeyDown sees ShiftKey and cleared by KeyUp. While it is set, MouseDown
        /// extends the selection to a range, and MouseUp leaves the selection alone.
        /// </summary>
        private bool isShiftKeyDown;
        /// <summary>
        /// True when the last MouseDown left more than one block selected. A plain press inside
        /// that range then keeps the whole range, so it can be dragged, and the following MouseUp
        /// collapses it to one block if no drag happened.
        /// </summary>
        private bool isMultiSelected;
        private bool isMouseDown;
        /// <summary>
        /// Client position of the last press on a block. MouseMove compares its X with the current
        /// X to decide when a drag has started.
        /// </summary>
        private Point mouseDownPoint;
        /// <summary>
        /// Form size captured right after InitializeComponent, before any user resizing; exposed
        /// through DefaultSize.
        /// </summary>
        private Size defaultSize;
        /// <summary>
        /// Paste target. It is either a TimeLineBackGroundObject row (paste appends to that screen)
        /// or a TimeLineObject block (paste inserts at that block's index). It is set by row clicks
        /// and block mouse-ups.
        /// </summary>
        private object lastClickedObject;
        /// <summary>
        /// Data directory taken from the owner's configuration on Load. Telop files and folder
        /// properties are resolved against it.
        /// </summary>
        private string dataDirectory;
        /// <summary>
        /// Full path of the stage file, built on Load as the data directory plus "stage" plus the
        /// owner's current stage file name. ContentObject.GetFromXml reads each screen's content
        /// from it.
        /// </summary>
        private string stageFile;
        #endregion

		#region デザイン コードで生成されるフィールド

        private System.ComponentModel.IContainer components;
        private Panel left_back;
        private Panel top;
        private Panel left_top;
        private Panel left_bottom;
        private Panel panel1;
        private Panel main_panel;
        /// <summary>
        /// One row panel per screen, in the same order as the owner's screenTimeLineObjs, so index
        /// i of one list matches index i of the other. It is recreated by
        /// SetTimeLineFromTimeLineObjects, and each new row is placed 27 px below the last one in
        /// it.
        /// </summary>
        public List<TimeLineBackGroundObject> main_bg_panelList;
        private PictureBox main_pict;
        private PictureBox top_pict;
        private PictureBox left_top_pict;
        private PictureBox left_bottom_pict;
        private ContextMenu contextMenu_tlo;
        private MenuItem menuItem_tlo_remove;
        private MenuItem menuItem_tlo_sepalator1;
        private ContextMenu contextMenu_scrtlo;
        private MenuItem menuItem_scrtlo_remove;
        private MenuItem menuItem_scrtlo_cancel;
        private MenuItem menuItem_tlo_Prev;
        private MenuItem menuItem_tlo_Next;
        private MenuItem menuItem_tlo_sepalator;
        private Button button_MoveToPrev;
        private Button button_MoveToNext;
        private MenuItem menuItem_MoveToFront;
        private MenuItem menuItem_MoveToBack;
        private MenuItem menuItem3;
        private Button button_MoveToFront;
        private Button button_MoveToBack;
        private ToolTip toolTip1;
        private MenuItem menuItem_LockScreen;
        private MenuItem menuItem_MoveToMostBack;
        private MenuItem menuItem_MoveToMostFront;
        private MenuItem menuItem_tlo_Property;
        private MenuItem menuItem2;
        private MenuItem menuItem_tle_Cancel;
        private MenuItem menuItem_Preload;
        private Button button_Set;
        private Button button_Clear;
        private Button button_Redo;
        private Button button_Undo;
        private MenuItem menuItem_Copy;
        private MenuItem menuItem_Paste;
        private MenuItem menuItem5;
        private MenuItem menuItem_scrtlo_sepalator1;
        private MenuItem menuItem_tlbk_paste;
        private MenuItem menuItem_tlbk_cancel;
        private MenuItem menuItem_scrtlo_raiseEvent;
        private MenuItem menuItem_scrtlo_contentStarted;
        private MenuItem menuItem_scrtlo_contentFinished;
        private ToolTip toolTip2;
        private MenuItem menuItem_scrtlo_waitEvent;
        private MenuItem menuItem6;
        private MenuItem menuItem_scrtlo_waitEventNone;
        private ImageList imageList1;
        private Button button_listenEvent;
        private Button button_raiseEvent;
        private ContextMenu contextMenu_raiseEventMenu;
        private MenuItem menuItem_raiseEventMenu_started;
        private MenuItem menuItem_raiseEventMenu_finished;
        private MenuItem menuItem1;
        private MenuItem menuItem4;
        private MenuItem menuItem7;
        private CheckBox checkBox_showDuration;
        private CheckBox checkBox_showThumbnail;
        private EventHandler waitEventList_MenuItem_Click;
        private MenuItem menuItem8;
        private ContextMenu contextMenu_tlbk;
        #endregion

        #region プロパティ
        /// <summary>
        /// Returns the size captured in the constructor, not the current size.
        /// </summary>
        public Size DefaultSize {
            get { return defaultSize; }
        }
        #endregion

        #region コンストラクタ・デストラクタ

        /// <summary>
        /// Loads the designer layout and turns on form scrolling. It then records the resulting
        /// size as the default size, so the designer's ClientSize of 536 by 166 plus the
        /// tool-window border becomes the value DefaultSize returns.
        /// </summary>
        public TimeLine() {

			//
			// Windows フォーム デザイナ サポートに必要です
			//
			this.InitializeComponent();

			this.AutoScroll = true;
			this.AutoScrollPosition = new Point(-50, 50);

            defaultSize = this.Size;
		}
        #endregion

        #region アンマネージ リソースをクリーンアップする
        /// <summary>
        /// The hide-thumbnail timer is created directly rather than added to components, so it is
        /// stopped here explicitly. That keeps a pending Tick from calling the owner's
        /// HideThumbnailWindow after the form has been torn down.
        /// </summary>
        protected override void Dispose( bool disposing ) {
			if( disposing ) {
                _hideThumbnailWindowTimer.Stop();
                _hideThumbnailWindowTimer.Enabled = false;
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

        /// <summary>
        /// Designer layout with three docked areas. left_back is the screen-label column, with
        /// buttons for front, back, raise event and listen event. top is the toolbar, with prev and
        /// next buttons, the duration and thumbnail check boxes, and hidden Set, Clear, Undo and
        /// Redo buttons. main_panel fills the rest and scrolls main_pict. The four context menus
        /// serve blocks, screen labels, background rows and the raise-event button; the last of
        /// these shares its Popup and Click handlers with the label menu's raise-event submenu.
        /// KeyPreview lets the form see keys before focused children.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeLine));
            this.left_back = new System.Windows.Forms.Panel();
            this.left_bottom = new System.Windows.Forms.Panel();
            this.left_bottom_pict = new System.Windows.Forms.PictureBox();
            this.left_top = new System.Windows.Forms.Panel();
            this.button_listenEvent = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.button_raiseEvent = new System.Windows.Forms.Button();
            this.button_MoveToBack = new System.Windows.Forms.Button();
            this.button_MoveToFront = new System.Windows.Forms.Button();
            this.left_top_pict = new System.Windows.Forms.PictureBox();
            this.top = new System.Windows.Forms.Panel();
            this.checkBox_showThumbnail = new System.Windows.Forms.CheckBox();
            this.checkBox_showDuration = new System.Windows.Forms.CheckBox();
            this.button_Redo = new System.Windows.Forms.Button();
            this.button_Undo = new System.Windows.Forms.Button();
            this.button_Set = new System.Windows.Forms.Button();
            this.button_Clear = new System.Windows.Forms.Button();
            this.button_MoveToNext = new System.Windows.Forms.Button();
            this.button_MoveToPrev = new System.Windows.Forms.Button();
            this.top_pict = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.main_panel = new System.Windows.Forms.Panel();
            this.main_pict = new System.Windows.Forms.PictureBox();
            this.contextMenu_tlo = new System.Windows.Forms.ContextMenu();
            this.menuItem_tlo_Property = new System.Windows.Forms.MenuItem();
            this.menuItem_Preload = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem_tlo_Prev = new System.Windows.Forms.MenuItem();
            this.menuItem_tlo_Next = new System.Windows.Forms.MenuItem();
            this.menuItem_tlo_sepalator = new System.Windows.Forms.MenuItem();
            this.menuItem_Copy = new System.Windows.Forms.MenuItem();
            this.menuItem_Paste = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem_tlo_remove = new System.Windows.Forms.MenuItem();
            this.menuItem_tlo_sepalator1 = new System.Windows.Forms.MenuItem();
            this.menuItem_tle_Cancel = new System.Windows.Forms.MenuItem();
            this.contextMenu_scrtlo = new System.Windows.Forms.ContextMenu();
            this.menuItem_MoveToMostFront = new System.Windows.Forms.MenuItem();
            this.menuItem_MoveToFront = new System.Windows.Forms.MenuItem();
            this.menuItem_MoveToBack = new System.Windows.Forms.MenuItem();
            this.menuItem_MoveToMostBack = new System.Windows.Forms.MenuItem();
            this.menuItem_LockScreen = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem_scrtlo_remove = new System.Windows.Forms.MenuItem();
            this.menuItem_scrtlo_sepalator1 = new System.Windows.Forms.MenuItem();
            this.menuItem_scrtlo_raiseEvent = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem_scrtlo_contentStarted = new System.Windows.Forms.MenuItem();
            this.menuItem_scrtlo_contentFinished = new System.Windows.Forms.MenuItem();
            this.menuItem_scrtlo_waitEvent = new System.Windows.Forms.MenuItem();
            this.menuItem_scrtlo_waitEventNone = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem_scrtlo_cancel = new System.Windows.Forms.MenuItem();
            this.contextMenu_tlbk = new System.Windows.Forms.ContextMenu();
            this.menuItem_tlbk_paste = new System.Windows.Forms.MenuItem();
            this.menuItem_tlbk_cancel = new System.Windows.Forms.MenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenu_raiseEventMenu = new System.Windows.Forms.ContextMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem_raiseEventMenu_started = new System.Windows.Forms.MenuItem();
            this.menuItem_raiseEventMenu_finished = new System.Windows.Forms.MenuItem();
            this.left_back.SuspendLayout();
            this.left_bottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.left_bottom_pict)).BeginInit();
            this.left_top.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.left_top_pict)).BeginInit();
            this.top.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.top_pict)).BeginInit();
            this.main_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.main_pict)).BeginInit();
            this.SuspendLayout();
            // 
            // left_back
            // 
            this.left_back.BackColor = System.Drawing.Color.Silver;
            this.left_back.Controls.Add(this.left_bottom);
            this.left_back.Controls.Add(this.left_top);
            this.left_back.Dock = System.Windows.Forms.DockStyle.Left;
            this.left_back.Location = new System.Drawing.Point(0, 0);
            this.left_back.Name = "left_back";
            this.left_back.Size = new System.Drawing.Size(103, 166);
            this.left_back.TabIndex = 4;
            // 
            // left_bottom
            // 
            this.left_bottom.Controls.Add(this.left_bottom_pict);
            this.left_bottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.left_bottom.Location = new System.Drawing.Point(0, 22);
            this.left_bottom.Name = "left_bottom";
            this.left_bottom.Size = new System.Drawing.Size(103, 144);
            this.left_bottom.TabIndex = 1;
            // 
            // left_bottom_pict
            // 
            this.left_bottom_pict.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.left_bottom_pict.Location = new System.Drawing.Point(0, -24);
            this.left_bottom_pict.Name = "left_bottom_pict";
            this.left_bottom_pict.Size = new System.Drawing.Size(103, 193);
            this.left_bottom_pict.TabIndex = 0;
            this.left_bottom_pict.TabStop = false;
            this.left_bottom_pict.Paint += new System.Windows.Forms.PaintEventHandler(this.left_bottom_pict_Paint);
            // 
            // left_top
            // 
            this.left_top.Controls.Add(this.button_listenEvent);
            this.left_top.Controls.Add(this.button_raiseEvent);
            this.left_top.Controls.Add(this.button_MoveToBack);
            this.left_top.Controls.Add(this.button_MoveToFront);
            this.left_top.Controls.Add(this.left_top_pict);
            this.left_top.Dock = System.Windows.Forms.DockStyle.Top;
            this.left_top.Location = new System.Drawing.Point(0, 0);
            this.left_top.Name = "left_top";
            this.left_top.Size = new System.Drawing.Size(103, 22);
            this.left_top.TabIndex = 0;
            // 
            // button_listenEvent
            // 
            this.button_listenEvent.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_listenEvent.FlatAppearance.BorderSize = 0;
            this.button_listenEvent.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DarkGray;
            this.button_listenEvent.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
            this.button_listenEvent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_listenEvent.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.button_listenEvent.ImageIndex = 1;
            this.button_listenEvent.ImageList = this.imageList1;
            this.button_listenEvent.Location = new System.Drawing.Point(79, 1);
            this.button_listenEvent.Name = "button_listenEvent";
            this.button_listenEvent.Size = new System.Drawing.Size(20, 19);
            this.button_listenEvent.TabIndex = 4;
            this.toolTip1.SetToolTip(this.button_listenEvent, "イベント受信を設定する");
            this.button_listenEvent.Click += new System.EventHandler(this.button_listenEvent_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "raise_event_orange_16.png");
            this.imageList1.Images.SetKeyName(1, "listen_event_green_16.png");
            this.imageList1.Images.SetKeyName(2, "arrow_up_16.png");
            this.imageList1.Images.SetKeyName(3, "arrow_down_16.png");
            this.imageList1.Images.SetKeyName(4, "arrow_left_16.png");
            this.imageList1.Images.SetKeyName(5, "arrow_right_16.png");
            // 
            // button_raiseEvent
            // 
            this.button_raiseEvent.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_raiseEvent.FlatAppearance.BorderSize = 0;
            this.button_raiseEvent.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DarkGray;
            this.button_raiseEvent.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
            this.button_raiseEvent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_raiseEvent.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.button_raiseEvent.ImageIndex = 0;
            this.button_raiseEvent.ImageList = this.imageList1;
            this.button_raiseEvent.Location = new System.Drawing.Point(58, 1);
            this.button_raiseEvent.Name = "button_raiseEvent";
            this.button_raiseEvent.Size = new System.Drawing.Size(20, 19);
            this.button_raiseEvent.TabIndex = 3;
            this.button_raiseEvent.Text = "\r\n";
            this.toolTip1.SetToolTip(this.button_raiseEvent, "イベント送信を設定する");
            this.button_raiseEvent.Click += new System.EventHandler(this.button_raiseEvent_Click);
            // 
            // button_MoveToBack
            // 
            this.button_MoveToBack.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_MoveToBack.FlatAppearance.BorderSize = 0;
            this.button_MoveToBack.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DarkGray;
            this.button_MoveToBack.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
            this.button_MoveToBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_MoveToBack.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.button_MoveToBack.ImageIndex = 3;
            this.button_MoveToBack.ImageList = this.imageList1;
            this.button_MoveToBack.Location = new System.Drawing.Point(24, 1);
            this.button_MoveToBack.Name = "button_MoveToBack";
            this.button_MoveToBack.Size = new System.Drawing.Size(18, 19);
            this.button_MoveToBack.TabIndex = 2;
            this.button_MoveToBack.Click += new System.EventHandler(this.button_MoveToBack_Click);
            this.button_MoveToBack.MouseHover += new System.EventHandler(this.button_MoveToBack_MouseHover);
            this.button_MoveToBack.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TimeLine_PreviewKeyDown);
            // 
            // button_MoveToFront
            // 
            this.button_MoveToFront.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_MoveToFront.FlatAppearance.BorderSize = 0;
            this.button_MoveToFront.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DarkGray;
            this.button_MoveToFront.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
            this.button_MoveToFront.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_MoveToFront.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.button_MoveToFront.ImageIndex = 2;
            this.button_MoveToFront.ImageList = this.imageList1;
            this.button_MoveToFront.Location = new System.Drawing.Point(2, 1);
            this.button_MoveToFront.Name = "button_MoveToFront";
            this.button_MoveToFront.Size = new System.Drawing.Size(18, 19);
            this.button_MoveToFront.TabIndex = 1;
            this.button_MoveToFront.Click += new System.EventHandler(this.button_MoveToFront_Click);
            this.button_MoveToFront.MouseHover += new System.EventHandler(this.button_MoveToFront_MouseHover);
            this.button_MoveToFront.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TimeLine_PreviewKeyDown);
            // 
            // left_top_pict
            // 
            this.left_top_pict.Dock = System.Windows.Forms.DockStyle.Fill;
            this.left_top_pict.Location = new System.Drawing.Point(0, 0);
            this.left_top_pict.Name = "left_top_pict";
            this.left_top_pict.Size = new System.Drawing.Size(103, 22);
            this.left_top_pict.TabIndex = 0;
            this.left_top_pict.TabStop = false;
            this.left_top_pict.Paint += new System.Windows.Forms.PaintEventHandler(this.left_top_pict_Paint);
            // 
            // top
            // 
            this.top.BackColor = System.Drawing.Color.Silver;
            this.top.Controls.Add(this.checkBox_showThumbnail);
            this.top.Controls.Add(this.checkBox_showDuration);
            this.top.Controls.Add(this.button_Redo);
            this.top.Controls.Add(this.button_Undo);
            this.top.Controls.Add(this.button_Set);
            this.top.Controls.Add(this.button_Clear);
            this.top.Controls.Add(this.button_MoveToNext);
            this.top.Controls.Add(this.button_MoveToPrev);
            this.top.Controls.Add(this.top_pict);
            this.top.Dock = System.Windows.Forms.DockStyle.Top;
            this.top.Location = new System.Drawing.Point(103, 0);
            this.top.Name = "top";
            this.top.Size = new System.Drawing.Size(433, 22);
            this.top.TabIndex = 5;
            // 
            // checkBox_showThumbnail
            // 
            this.checkBox_showThumbnail.AutoSize = true;
            this.checkBox_showThumbnail.Location = new System.Drawing.Point(150, 3);
            this.checkBox_showThumbnail.Name = "checkBox_showThumbnail";
            this.checkBox_showThumbnail.Size = new System.Drawing.Size(98, 16);
            this.checkBox_showThumbnail.TabIndex = 8;
            this.checkBox_showThumbnail.Text = "サムネール表示";
            this.checkBox_showThumbnail.UseVisualStyleBackColor = true;
            // 
            // checkBox_showDuration
            // 
            this.checkBox_showDuration.AutoSize = true;
            this.checkBox_showDuration.Location = new System.Drawing.Point(72, 3);
            this.checkBox_showDuration.Name = "checkBox_showDuration";
            this.checkBox_showDuration.Size = new System.Drawing.Size(72, 16);
            this.checkBox_showDuration.TabIndex = 7;
            this.checkBox_showDuration.Text = "時間表示";
            this.checkBox_showDuration.UseVisualStyleBackColor = true;
            this.checkBox_showDuration.CheckedChanged += new System.EventHandler(this.checkBox_showDuration_CheckedChanged);
            // 
            // button_Redo
            // 
            this.button_Redo.Location = new System.Drawing.Point(383, 1);
            this.button_Redo.Name = "button_Redo";
            this.button_Redo.Size = new System.Drawing.Size(50, 18);
            this.button_Redo.TabIndex = 6;
            this.button_Redo.Text = "Redo";
            this.button_Redo.UseVisualStyleBackColor = true;
            this.button_Redo.Visible = false;
            this.button_Redo.Click += new System.EventHandler(this.button_Redo_Click);
            // 
            // button_Undo
            // 
            this.button_Undo.Location = new System.Drawing.Point(326, 1);
            this.button_Undo.Name = "button_Undo";
            this.button_Undo.Size = new System.Drawing.Size(51, 18);
            this.button_Undo.TabIndex = 5;
            this.button_Undo.Text = "Undo";
            this.button_Undo.UseVisualStyleBackColor = true;
            this.button_Undo.Visible = false;
            this.button_Undo.Click += new System.EventHandler(this.button_Undo_Click);
            // 
            // button_Set
            // 
            this.button_Set.Location = new System.Drawing.Point(271, 1);
            this.button_Set.Name = "button_Set";
            this.button_Set.Size = new System.Drawing.Size(49, 18);
            this.button_Set.TabIndex = 4;
            this.button_Set.Text = "Set";
            this.button_Set.UseVisualStyleBackColor = true;
            this.button_Set.Visible = false;
            this.button_Set.Click += new System.EventHandler(this.button_Set_Click);
            // 
            // button_Clear
            // 
            this.button_Clear.Location = new System.Drawing.Point(218, 0);
            this.button_Clear.Name = "button_Clear";
            this.button_Clear.Size = new System.Drawing.Size(47, 18);
            this.button_Clear.TabIndex = 3;
            this.button_Clear.Text = "Clear";
            this.button_Clear.UseVisualStyleBackColor = true;
            this.button_Clear.Visible = false;
            this.button_Clear.Click += new System.EventHandler(this.button_Clear_Click);
            // 
            // button_MoveToNext
            // 
            this.button_MoveToNext.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_MoveToNext.FlatAppearance.BorderSize = 0;
            this.button_MoveToNext.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DarkGray;
            this.button_MoveToNext.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
            this.button_MoveToNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_MoveToNext.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.button_MoveToNext.ImageIndex = 5;
            this.button_MoveToNext.ImageList = this.imageList1;
            this.button_MoveToNext.Location = new System.Drawing.Point(32, 1);
            this.button_MoveToNext.Name = "button_MoveToNext";
            this.button_MoveToNext.Size = new System.Drawing.Size(24, 18);
            this.button_MoveToNext.TabIndex = 2;
            this.button_MoveToNext.Click += new System.EventHandler(this.button_MoveToNext_Click);
            this.button_MoveToNext.MouseHover += new System.EventHandler(this.button_MoveToNext_MouseHover);
            this.button_MoveToNext.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TimeLine_PreviewKeyDown);
            // 
            // button_MoveToPrev
            // 
            this.button_MoveToPrev.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.button_MoveToPrev.FlatAppearance.BorderSize = 0;
            this.button_MoveToPrev.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DarkGray;
            this.button_MoveToPrev.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
            this.button_MoveToPrev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_MoveToPrev.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.button_MoveToPrev.ImageIndex = 4;
            this.button_MoveToPrev.ImageList = this.imageList1;
            this.button_MoveToPrev.Location = new System.Drawing.Point(2, 1);
            this.button_MoveToPrev.Name = "button_MoveToPrev";
            this.button_MoveToPrev.Size = new System.Drawing.Size(24, 18);
            this.button_MoveToPrev.TabIndex = 1;
            this.button_MoveToPrev.Click += new System.EventHandler(this.button_MoveToPrev_Click);
            this.button_MoveToPrev.MouseHover += new System.EventHandler(this.button_MoveToPrev_MouseHover);
            this.button_MoveToPrev.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TimeLine_PreviewKeyDown);
            // 
            // top_pict
            // 
            this.top_pict.Dock = System.Windows.Forms.DockStyle.Fill;
            this.top_pict.Location = new System.Drawing.Point(0, 0);
            this.top_pict.Name = "top_pict";
            this.top_pict.Size = new System.Drawing.Size(433, 22);
            this.top_pict.TabIndex = 0;
            this.top_pict.TabStop = false;
            this.top_pict.Paint += new System.Windows.Forms.PaintEventHandler(this.top_pict_Paint);
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(88, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(384, 24);
            this.panel1.TabIndex = 0;
            // 
            // main_panel
            // 
            this.main_panel.AllowDrop = true;
            this.main_panel.AutoScroll = true;
            this.main_panel.Controls.Add(this.main_pict);
            this.main_panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.main_panel.Location = new System.Drawing.Point(103, 22);
            this.main_panel.Name = "main_panel";
            this.main_panel.Size = new System.Drawing.Size(433, 144);
            this.main_panel.TabIndex = 6;
            // 
            // main_pict
            // 
            this.main_pict.AllowDrop = true;
            this.main_pict.Location = new System.Drawing.Point(0, 0);
            this.main_pict.Name = "main_pict";
            this.main_pict.Size = new System.Drawing.Size(433, 168);
            this.main_pict.TabIndex = 0;
            this.main_pict.TabStop = false;
            this.main_pict.Paint += new System.Windows.Forms.PaintEventHandler(this.main_pict_Paint);
            this.main_pict.Move += new System.EventHandler(this.main_pict_Move);
            // 
            // contextMenu_tlo
            // 
            this.contextMenu_tlo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_tlo_Property,
            this.menuItem_Preload,
            this.menuItem2,
            this.menuItem_tlo_Prev,
            this.menuItem_tlo_Next,
            this.menuItem_tlo_sepalator,
            this.menuItem_Copy,
            this.menuItem_Paste,
            this.menuItem5,
            this.menuItem_tlo_remove,
            this.menuItem_tlo_sepalator1,
            this.menuItem_tle_Cancel});
            this.contextMenu_tlo.Popup += new System.EventHandler(this.contextMenu_tlo_Popup);
            // 
            // menuItem_tlo_Property
            // 
            this.menuItem_tlo_Property.Index = 0;
            this.menuItem_tlo_Property.Text = "プロパティ";
            this.menuItem_tlo_Property.Click += new System.EventHandler(this.menuItem_Property_Click);
            // 
            // menuItem_Preload
            // 
            this.menuItem_Preload.Index = 1;
            this.menuItem_Preload.Text = "プリロード";
            this.menuItem_Preload.Click += new System.EventHandler(this.menuItem_Preload_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 2;
            this.menuItem2.Text = "-";
            // 
            // menuItem_tlo_Prev
            // 
            this.menuItem_tlo_Prev.Index = 3;
            this.menuItem_tlo_Prev.Text = "前へ";
            this.menuItem_tlo_Prev.Click += new System.EventHandler(this.menuItem_tlo_Prev_Click);
            // 
            // menuItem_tlo_Next
            // 
            this.menuItem_tlo_Next.Index = 4;
            this.menuItem_tlo_Next.Text = "次へ";
            this.menuItem_tlo_Next.Click += new System.EventHandler(this.menuItem_tlo_Next_Click);
            // 
            // menuItem_tlo_sepalator
            // 
            this.menuItem_tlo_sepalator.Index = 5;
            this.menuItem_tlo_sepalator.Text = "-";
            // 
            // menuItem_Copy
            // 
            this.menuItem_Copy.Index = 6;
            this.menuItem_Copy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.menuItem_Copy.Text = "コピー";
            this.menuItem_Copy.Click += new System.EventHandler(this.menuItem_Copy_Click);
            // 
            // menuItem_Paste
            // 
            this.menuItem_Paste.Index = 7;
            this.menuItem_Paste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.menuItem_Paste.Text = "貼り付け";
            this.menuItem_Paste.Click += new System.EventHandler(this.menuItem_Paste_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 8;
            this.menuItem5.Text = "-";
            // 
            // menuItem_tlo_remove
            // 
            this.menuItem_tlo_remove.Index = 9;
            this.menuItem_tlo_remove.Text = "削除";
            this.menuItem_tlo_remove.Click += new System.EventHandler(this.menuItem_tlo_remove_Click);
            // 
            // menuItem_tlo_sepalator1
            // 
            this.menuItem_tlo_sepalator1.Index = 10;
            this.menuItem_tlo_sepalator1.Text = "-";
            // 
            // menuItem_tle_Cancel
            // 
            this.menuItem_tle_Cancel.Index = 11;
            this.menuItem_tle_Cancel.Text = "キャンセル";
            // 
            // contextMenu_scrtlo
            // 
            this.contextMenu_scrtlo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_MoveToMostFront,
            this.menuItem_MoveToFront,
            this.menuItem_MoveToBack,
            this.menuItem_MoveToMostBack,
            this.menuItem_LockScreen,
            this.menuItem3,
            this.menuItem_scrtlo_remove,
            this.menuItem_scrtlo_sepalator1,
            this.menuItem_scrtlo_raiseEvent,
            this.menuItem_scrtlo_waitEvent,
            this.menuItem6,
            this.menuItem_scrtlo_cancel});
            this.contextMenu_scrtlo.Popup += new System.EventHandler(this.contextMenu_scrtlo_Popup);
            // 
            // menuItem_MoveToMostFront
            // 
            this.menuItem_MoveToMostFront.Index = 0;
            this.menuItem_MoveToMostFront.Text = "最前面へ";
            this.menuItem_MoveToMostFront.Click += new System.EventHandler(this.menuItem_MoveToMostFront_Click);
            // 
            // menuItem_MoveToFront
            // 
            this.menuItem_MoveToFront.Index = 1;
            this.menuItem_MoveToFront.Text = "前面へ";
            this.menuItem_MoveToFront.Click += new System.EventHandler(this.menuItem_MoveToFront_Click);
            // 
            // menuItem_MoveToBack
            // 
            this.menuItem_MoveToBack.Index = 2;
            this.menuItem_MoveToBack.Text = "背面へ";
            this.menuItem_MoveToBack.Click += new System.EventHandler(this.menuItem_MoveToBack_Click);
            // 
            // menuItem_MoveToMostBack
            // 
            this.menuItem_MoveToMostBack.Index = 3;
            this.menuItem_MoveToMostBack.Text = "最背面へ";
            this.menuItem_MoveToMostBack.Click += new System.EventHandler(this.menuItem_MoveToMostBack_Click);
            // 
            // menuItem_LockScreen
            // 
            this.menuItem_LockScreen.Index = 4;
            this.menuItem_LockScreen.Text = "ロック";
            this.menuItem_LockScreen.Click += new System.EventHandler(this.menuItem_LockScreen_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 5;
            this.menuItem3.Text = "-";
            // 
            // menuItem_scrtlo_remove
            // 
            this.menuItem_scrtlo_remove.Index = 6;
            this.menuItem_scrtlo_remove.Text = "削除";
            this.menuItem_scrtlo_remove.Click += new System.EventHandler(this.menuItem_scrtlo_remove_Click);
            // 
            // menuItem_scrtlo_sepalator1
            // 
            this.menuItem_scrtlo_sepalator1.Index = 7;
            this.menuItem_scrtlo_sepalator1.Text = "-";
            // 
            // menuItem_scrtlo_raiseEvent
            // 
            this.menuItem_scrtlo_raiseEvent.Index = 8;
            this.menuItem_scrtlo_raiseEvent.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem7,
            this.menuItem8,
            this.menuItem_scrtlo_contentStarted,
            this.menuItem_scrtlo_contentFinished});
            this.menuItem_scrtlo_raiseEvent.Text = "イベント送信";
            this.menuItem_scrtlo_raiseEvent.Popup += new System.EventHandler(this.menuItem_scrtlo_raiseEvent_Popup);
            // 
            // menuItem7
            // 
            this.menuItem7.Enabled = false;
            this.menuItem7.Index = 0;
            this.menuItem7.Text = "▼ \"{name}\" が送信するイベントの種類";
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 1;
            this.menuItem8.Text = "-";
            // 
            // menuItem_scrtlo_contentStarted
            // 
            this.menuItem_scrtlo_contentStarted.Index = 2;
            this.menuItem_scrtlo_contentStarted.Text = "コンテンツ開始時";
            this.menuItem_scrtlo_contentStarted.Click += new System.EventHandler(this.menuItem_scrtlo_contentStarted_Click);
            // 
            // menuItem_scrtlo_contentFinished
            // 
            this.menuItem_scrtlo_contentFinished.Index = 3;
            this.menuItem_scrtlo_contentFinished.Text = "コンテンツ終了時";
            this.menuItem_scrtlo_contentFinished.Click += new System.EventHandler(this.menuItem_scrtlo_contentFinished_Click);
            // 
            // menuItem_scrtlo_waitEvent
            // 
            this.menuItem_scrtlo_waitEvent.Index = 9;
            this.menuItem_scrtlo_waitEvent.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_scrtlo_waitEventNone});
            this.menuItem_scrtlo_waitEvent.Text = "イベント受信";
            this.menuItem_scrtlo_waitEvent.Popup += new System.EventHandler(this.menuItem_scrtlo_waitEvent_Popup);
            // 
            // menuItem_scrtlo_waitEventNone
            // 
            this.menuItem_scrtlo_waitEventNone.Enabled = false;
            this.menuItem_scrtlo_waitEventNone.Index = 0;
            this.menuItem_scrtlo_waitEventNone.Text = "なし（他のスクリーンで \"イベント送信\" を設定してください。）";
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 10;
            this.menuItem6.Text = "-";
            // 
            // menuItem_scrtlo_cancel
            // 
            this.menuItem_scrtlo_cancel.Index = 11;
            this.menuItem_scrtlo_cancel.Text = "キャンセル";
            // 
            // contextMenu_tlbk
            // 
            this.contextMenu_tlbk.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_tlbk_paste,
            this.menuItem_tlbk_cancel});
            this.contextMenu_tlbk.Popup += new System.EventHandler(this.contextMenu_tlbk_Popup);
            // 
            // menuItem_tlbk_paste
            // 
            this.menuItem_tlbk_paste.Index = 0;
            this.menuItem_tlbk_paste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.menuItem_tlbk_paste.Text = "貼り付け";
            // 
            // menuItem_tlbk_cancel
            // 
            this.menuItem_tlbk_cancel.Index = 1;
            this.menuItem_tlbk_cancel.Text = "キャンセル";
            // 
            // toolTip1
            // 
            this.toolTip1.ShowAlways = true;
            // 
            // toolTip2
            // 
            this.toolTip2.AutomaticDelay = 250;
            // 
            // contextMenu_raiseEventMenu
            // 
            this.contextMenu_raiseEventMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem4,
            this.menuItem_raiseEventMenu_started,
            this.menuItem_raiseEventMenu_finished});
            this.contextMenu_raiseEventMenu.Popup += new System.EventHandler(this.menuItem_scrtlo_raiseEvent_Popup);
            // 
            // menuItem1
            // 
            this.menuItem1.Enabled = false;
            this.menuItem1.Index = 0;
            this.menuItem1.Text = "▼ \"{name}\" が送信するイベントの種類";
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 1;
            this.menuItem4.Text = "-";
            // 
            // menuItem_raiseEventMenu_started
            // 
            this.menuItem_raiseEventMenu_started.Index = 2;
            this.menuItem_raiseEventMenu_started.Text = "コンテンツ開始時";
            this.menuItem_raiseEventMenu_started.Click += new System.EventHandler(this.menuItem_scrtlo_contentStarted_Click);
            // 
            // menuItem_raiseEventMenu_finished
            // 
            this.menuItem_raiseEventMenu_finished.Index = 3;
            this.menuItem_raiseEventMenu_finished.Text = "コンテンツ終了時";
            this.menuItem_raiseEventMenu_finished.Click += new System.EventHandler(this.menuItem_scrtlo_contentFinished_Click);
            // 
            // TimeLine
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(536, 166);
            this.Controls.Add(this.main_panel);
            this.Controls.Add(this.top);
            this.Controls.Add(this.left_back);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.Name = "TimeLine";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "シーケンス";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TimeLine_Closing);
            this.Load += new System.EventHandler(this.TimeLine_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TimeLine_Paint);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TimeLine_KeyUp);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TimeLine_PreviewKeyDown);
            this.Resize += new System.EventHandler(this.TimeLine_Resize);
            this.left_back.ResumeLayout(false);
            this.left_bottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.left_bottom_pict)).EndInit();
            this.left_top.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.left_top_pict)).EndInit();
            this.top.ResumeLayout(false);
            this.top.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.top_pict)).EndInit();
            this.main_panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.main_pict)).EndInit();
            this.ResumeLayout(false);

        }

        #region メソッド
        /// <summary>
        /// シーケンスウィンドウ起動時に実行するメソッド
        /// 設定から必要な値を取得し、シーケンスを生成する
        /// </summary>
        private void TimeLine_Load(object sender, EventArgs e) {
            // Owner must already be an NsAuthor when the form loads, because every later handler
            // reaches the screens, configuration and undo stack through that cast.
            dataDirectory = ((NsAuthor)Owner).Config.DataDir;
            string stageFileName = ((NsAuthor)Owner).currentStageFile;
            stageFile = dataDirectory + @"\stage\" + stageFileName;

            // The thumbnail check box is both ticked and enabled from the configuration. When
            // thumbnails are off in the configuration, the user cannot turn them on from this
            // window.
            bool useThumbnail = ((NsAuthor)Owner).Config.BasicSpec.UseThumbnail;
            this.checkBox_showThumbnail.Checked = useThumbnail;
            this.checkBox_showThumbnail.Enabled = useThumbnail;

            // Fills the rows with keepValues true, so the owner's swh snapshots the loaded state
            // after building.
            SetTimeLineFromTimeLineObjects();
        }

        #region ClearTimeLine()
        /// <summary>
        /// シーケンスウィンドウをクリアする
        /// </summary>
        public void ClearTimeLine() {
            // シーケンスウィンドウの タイムラインパネルプレートとスクリーンタイムラインパネルプレートを削除する
            if (this.left_bottom_pict.Controls.Count > 0) {
                // Walks backwards so RemoveAt does not shift controls that have not been visited
                // yet. Only screen labels are removed, and the owner's screenTimeLineObjs and
                // main_bg_panelList are left as they are.
                for (int i = left_bottom_pict.Controls.Count - 1; i >= 0; i--) {
                    if (this.left_bottom_pict.Controls[i] is ScreenTimeLineObject) {
                        this.left_bottom_pict.Controls[i].Hide();
                        this.left_bottom_pict.Controls.RemoveAt(i);
                    }
                }
            }

            // Same backward removal for the main picture box, removing only row panels and blocks
            // and keeping any other child controls.
            if (this.main_pict.Controls.Count > 0) {
                for (int i = main_pict.Controls.Count - 1; i >= 0; i--) {
                    if (this.main_pict.Controls[i] is TimeLineBackGroundObject || this.main_pict.Controls[i] is TimeLineObject) {
                        this.main_pict.Controls[i].Hide();
                        this.main_pict.Controls.RemoveAt(i);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Default rebuild that also asks the owner's swh to keep the resulting values.
        /// </summary>
        public void SetTimeLineFromTimeLineObjects() {
            SetTimeLineFromTimeLineObjects(true);
        }

        /// <summary>
        /// Rebuilds every screen's label, row and blocks. Label and row creation comes first, so
        /// that AddTimeLineObject can find each screen's Y position. It then fills blocks from one
        /// of three sources: a fixed TV block, blocks already attached to the screen, or the stage
        /// file. After that it lets swh correct the screen objects, optionally keeps the values,
        /// and warns once about missing media.
        /// </summary>
        public void SetTimeLineFromTimeLineObjects(bool keepValues) {
            // A fresh list makes AddMainBackGroundPanel start placing rows at Y 0 again. Rows from
            // an earlier build stay on main_pict unless ClearTimeLine ran first.
            main_bg_panelList = new List<TimeLineBackGroundObject>();

            // The count comes from screenObjects while the items come from screenTimeLineObjs, so
            // the two lists are indexed in parallel and must be the same length.
            int screenObjectCount = ((NsAuthor)Owner).swh.screenObjects.Count;
            for (int i = 0; i < screenObjectCount; i++) {
                AddScreenTimeLineObject(((NsAuthor)Owner).swh.screenTimeLineObjs[i]);
            }

            // A single ContentObject is reused for every screen. GetFromXml reloads it per screen
            // ID, and MoveToNext steps through that screen's entries.
            ContentObject content = new ContentObject();

            foreach (ScreenTimeLineObject item in ((NsAuthor)Owner).swh.screenTimeLineObjs) {
                // TV screens get exactly one placeholder block and never read the stage file.
                if (string.Compare(item.screenType, "tv", true) == 0) {
                    AddDefaultTvTimelineObject(item.screenID);
                    continue;
                }

                // AddTimeLineObject appends to the screen's tlo and places each new block 100 px
                // after the last one. Existing blocks are therefore snapshotted as ContentObjects,
                // the list is cleared, and the blocks are re-added, which rebuilds fresh controls
                // starting at x = 1 without duplicating entries.
                if (item.tlo.Count > 0) {
                    // すでに TimeLineObj がスクリーンに設定されている場合。新規ファイルで新規生成したときなど。
                    var list = new List<ContentObject>();
                    foreach (var tlObj in item.tlo) {
                        list.Add(tlObj.GetContentObject());
                    }

                    item.tlo.Clear();

                    foreach (var tmp in list) {
                        AddTimeLineObject(tmp);
                    }
                    continue;
                }

                // No blocks yet, so this screen's entries are read from the stage file. Each
                // successful MoveToNext exposes the next entry on the same content object, which
                // AddTimeLineObject copies field by field.
                content.GetFromXml(stageFile, item.screenID);

                while (content.MoveToNext()) {
                    AddTimeLineObject(content);
                }
            }

            ((NsAuthor)Owner).swh.CorrectScreenTimeLineObject();

            if (keepValues) {
                ((NsAuthor)Owner).swh.KeepValues();
            }

            // 取得したタイムラインオブジェクトにファイルが登録されていない場合、警告する。
            // 動作高速化のための変更加工のため、取得後のタイムラインオブジェクトで判定する。
            var inexistenceList = new List<string>();
            // The missing-media check runs over the finished block lists rather than the stage
            // file, so it also covers blocks carried over from the earlier branch.
            if (((NsAuthor)Owner).swh.screenTimeLineObjs != null) {
                foreach (var screenTLObj in ((NsAuthor)Owner).swh.screenTimeLineObjs) {
                    if (screenTLObj.tlo != null) {
                        foreach (var tlObj in screenTLObj.tlo) {
                            // Paths are relative to the data directory. A folder block must exist
                            // as a directory and any other block must exist as a file.
                            string target = Path.Combine(((NsAuthor)Owner).Config.DataDir, tlObj.fileName);
                            bool missing = false;
                            if (string.Compare(tlObj.mediaType, "folder", true) == 0) {
                                if (!Directory.Exists(target)) {
                                    missing = true;
                                }
                            } else if (!File.Exists(target)) {
                                missing = true;
                            }

                            // TV blocks carry a label instead of a path, so they are never
                            // reported as missing.
                            if (string.Compare(tlObj.mediaType, "tv", true) == 0) {
                                missing = false;
                            }

                            if (missing) {
                                StageWindow.AddToFileList(ref inexistenceList, tlObj.fileName);
                            }
                        }
                    }
                }
            }

            // All missing names are joined, one per line, into a single warning, so a stage with
            // several missing files shows one dialog rather than one per block.
            if (inexistenceList.Count > 0) {
                string files = string.Empty;
                foreach (var item in inexistenceList) {
                    files += item + Environment.NewLine;
                }

                string caption = Application.ProductName;
                string message = string.Format("このステージで使用している次のファイルまたはフォルダが見つかりません。{0}{1}", Environment.NewLine, files);
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
        }

        /// <summary>
        /// Builds the TV placeholder block. Its uri is a display label rather than a file, and
        /// AddTimeLineObject gives "tv" blocks a DarkMagenta color and eight times the normal width
        /// (800 px).
        /// </summary>
        public void AddDefaultTvTimelineObject(string screenId) {
            var content = new ContentObject();
            content.mediaType = "tv";
            content.uri = "TVスクリーンプロパティ";
            content.screenID = screenId;

            AddTimeLineObject(content);
        }

        private void TimeLine_Paint(object sender, PaintEventArgs e) {
        }

        /// <summary>
        /// スクリーンタイムラインパネル(画面左側の小さなパネル)を追加する
        /// </summary>
        public void AddScreenTimeLineObject(ScreenTimeLineObject obj) {
            // Selection is wired to MouseDown, so pressing on a label selects the screen before
            // any context menu opens. That lets the menu handlers rely on
            // GetSelectedScreenTimeLineObject.
            obj.MouseDown += new MouseEventHandler(ScreenTimeLineObj_Click);
            obj.Paint += new PaintEventHandler(ScreenTimeLineObj_Paint);
            obj.MouseEnter += new EventHandler(ScreenTimeLineObj_MouseEnter);
            obj.MouseLeave += new EventHandler(ScreenTimeLineObj_MouseLeave);
            obj.MouseHover += new EventHandler(ScreenTimeLineObj_MouseHover);
            obj.ContextMenu = this.contextMenu_scrtlo;

            // The label goes into the left picture box, whose position is kept in step with
            // main_pict's scroll offset by left_bottom_pict_Paint.
            this.left_bottom_pict.Controls.Add(obj);
            obj.BringToFront();
            obj.Show();

            // Each label gets its row immediately, which keeps main_bg_panelList in the same order
            // as the labels.
            AddMainBackGroundPanel(obj);
        }


        /// <summary>
        /// スクリーンタイムラインステージそのものをホバーしたときの処理
        /// </summary>
        void ScreenTimeLineObj_MouseHover(object sender, EventArgs e) {
            // Shows the screen name with the summed duration of its blocks on a second line.
            ScreenTimeLineObject obj = sender as ScreenTimeLineObject;
            if (obj == null) return;

            string durationStr = GetScreenDurationString(obj);

            toolTip1.Show(obj.screenName + "\n[" + durationStr + "]", obj);
        }

        /// <summary>
        /// Formats the total from GetScreenDuration and adds "+" when at least one block has no
        /// known length. For example, blocks of 10 s, unknown (-1) and 5 s format 15 s followed by
        /// "+".
        /// </summary>
        private string GetScreenDurationString(ScreenTimeLineObject obj) {
            bool plus;
            string str = NsAuthor.GetDurationString(GetScreenDuration(obj, out plus));
            if (plus) {
                str += "+";
            }
            return str;
        }

        /// <summary>
        /// Blocks with a CalculatedDuration of zero or below count as unknown: they set plus and
        /// add nothing. Only positive durations are summed, so an empty screen returns 0 with plus
        /// false.
        /// </summary>
        private double GetScreenDuration(ScreenTimeLineObject obj, out bool plus) {
            double result = 0;
            plus = false;

            foreach (var item in obj.tlo) {
                if (item.CalculatedDuration <= 0) {
                    plus = true;
                    continue;
                }
                result += item.CalculatedDuration;
            }

            return result;
        }

        /// <summary>
        /// スクリーンタイムラインステージ上でマウスカーソルがステージから外れたときに実行するメソッド
        /// </summary>
        void ScreenTimeLineObj_MouseLeave(object sender, EventArgs e) {
            // Clearing the hover flag and repainting removes the blue gradient that
            // ScreenTimeLineObj_Paint draws while the flag is set.
            ScreenTimeLineObject src = sender as ScreenTimeLineObject;
            if (src != null) {
                src.IsMouseEnter = false;
                src.Refresh();
            }
        }

        /// <summary>
        /// スクリーンタイムラインステージ上でマウスカーソルがステージ範囲内に入ったときに実行するメソッド
        /// </summary>
        void ScreenTimeLineObj_MouseEnter(object sender, EventArgs e) {
            // Setting the flag and repainting makes ScreenTimeLineObj_Paint lay the hover gradient
            // over the label.
            ScreenTimeLineObject src = sender as ScreenTimeLineObject;
            if (src != null) {
                src.IsMouseEnter = true;
                src.Refresh();
            }
        }

        #region メインバックグラウンドパネルを追加する(シーケンスウィンドウのメインとなる背景(スクリーンの属性によって背景色が異なる))
        /// <summary>
        /// メインバックグラウンドパネルを追加する
        /// </summary>
        private void AddMainBackGroundPanel(ScreenTimeLineObject obj) {
            // The row keeps the screen's ID and type. Drag-and-drop uses the type to refuse media
            // of a different screen type, and paste uses the ID to find the target screen.
            string screenId = obj.screenID;
            string screenType = obj.screenType;
            
            int x = 0;
            int y;
            // Rows stack with a 1 px gap below each 26 px row. For three screens, the rows sit at
            // Y 0, 27 and 54, matching the 27 px grid lines drawn in main_pict_Paint.
            if (main_bg_panelList.Count < 1) {
                y = 0;
            } else {
                y = main_bg_panelList[main_bg_panelList.Count - 1].Location.Y + 27;
            }

            TimeLineBackGroundObject bgPanel = new TimeLineBackGroundObject();
            bgPanel.screenID = screenId;
            bgPanel.type = screenType;
            bgPanel.Location = new Point(x, y);
            // Initial width is the panel's width. main_bg_panel_Paint later stretches the row to
            // main_pict's width whenever it repaints.
            bgPanel.Size = new Size(this.main_panel.Width, 26);
            bgPanel.BorderStyle = BorderStyle.None;
            bgPanel.AllowDrop = true;
            // Rows accept tree-view drops. DragEnter validates and highlights, DragDrop creates
            // the blocks, and DragLeave removes the highlight.
            bgPanel.DragEnter += new DragEventHandler(main_bg_panel_DragEnter);
            bgPanel.DragLeave += new EventHandler(main_bg_panel_DragLeave);
            bgPanel.Paint += new PaintEventHandler(main_bg_panel_Paint);
            bgPanel.DragDrop += new DragEventHandler(main_bg_panel_DragDrop);
            bgPanel.DragOver += new DragEventHandler(main_bg_panel_DragOver);
            bgPanel.MouseClick += new MouseEventHandler(main_bg_panel_MouseClick);
            // Right-clicking an empty part of a row opens the paste menu for that screen.
            bgPanel.ContextMenu = this.contextMenu_tlbk;
            
            main_bg_panelList.Add(bgPanel);

            this.main_pict.Controls.Add(bgPanel);
            bgPanel.BringToFront();
        }
        #endregion
        #region スクリーン上のコンテンツパネルを追加する
        /// <summary>
        /// スクリーン上のコンテンツパネルを追加する
        /// </summary>
        internal void AddTimeLineObject(ContentObject content) {
            // Copies one ContentObject into a new TimeLineObject block and appends it to the
            // matching screen's tlo list. The block goes at the screen label's Y and 100 px after
            // the current last block, and its duration is computed immediately.
            int i;
            int itemCount = 0;
            int x, y;

            string screenId = content.screenID;
            string uri = content.uri;
            string mediaType = content.mediaType;
            string transInType = content.transInType;
            string transOutType = content.transOutType;
            double showTime = content.showTime;
            double transInTime = content.transInTime;
            double transOutTime = content.transOutTime;
            bool detectPlaying = content.detectPlaying;
            int offsetX = content.offsetX;
            int offsetY = content.offsetY;
            double zoomFactor = content.zoomFactor;
            float fontsize = content.fontsize;
            string fgcolor = content.fgcolor;
            string bgcolor = content.bgcolor;
            bool transparent = content.transparent;
            int wait = content.wait;
            int step = content.step;
            bool waitAuto = content.waitAuto;
            string fontname = content.fontname;
            bool bold = content.bold;
            bool italic = content.italic;
            bool antialias = content.antialias;
            Directions playingDirection = content.playingDirection;
            bool preload = content.preload;
            double playingDuration = content.playingDuration;
            int left = content.left;
            int top = content.top;
            MediaParameters param = null;
            // A new MediaParameters receives the content's parameters through CopyTo, so the block
            // holds its own instance rather than the content's reference.
            if (content.parameters != null) {
                param = new MediaParameters();
                content.parameters.CopyTo(param);
            }

            // Fallback Y when no screen with this ID is found.
            y = 1;

            ScreenTimeLineObject scrObj = new ScreenTimeLineObject();
            // Finds the screen by ID. After the loop, i is that screen's index and is reused below
            // for the block's Name, TabIndex and the list the block is appended to.
            for (i = 0; i < ((NsAuthor)Owner).swh.screenTimeLineObjs.Count; i++) {
                scrObj = ((NsAuthor)Owner).swh.screenTimeLineObjs[i];
                if (scrObj.screenID == screenId) {
                    itemCount = scrObj.tlo.Count;
                    y = scrObj.Location.Y;
                    break;
                }
            }

            // The block's screen type is taken from the screen it was matched to, not from the
            // content.
            string screenType = scrObj.screenType;

            // The first block starts at x = 1, and each later one goes 100 px right of the
            // previous block. For example, three blocks land at 1, 101 and 201.
            if (itemCount == 0) {
                x = 1;
            } else {
                x = ((NsAuthor)Owner).swh.screenTimeLineObjs[i].tlo[itemCount - 1].Location.X + 100;
            }

            string fileName = uri;
            string localName = fileName; // 取得後、変数を書き換えるので、ここで設定しないと元には戻せない。
            localName = Path.GetFileNameWithoutExtension(localName);

            TimeLineObject obj = new TimeLineObject();
            obj.screenID = screenId;

            obj.fileName = fileName;
            obj.localName = localName;
            obj.screenType = screenType;
            obj.mediaType = mediaType;
            obj.transInType = transInType;
            obj.transOutType = transOutType;
            obj.showTime = showTime;
            obj.detectPlaying = detectPlaying;
            obj.offsetX = offsetX;
            obj.offsetY = offsetY;
            obj.zoomFactor = zoomFactor;
            obj.transInTime = transInTime;
            obj.transOutTime = transOutTime;

            obj.BorderStyle = BorderStyle.FixedSingle;
            obj.Location = new Point(x, y);
            // Name and TabIndex hold the screen's index, not the block's position in the row.
            obj.Name = i.ToString();
            obj.Size = new Size(100, 24);
            obj.TabIndex = i;
            // Block mouse handlers cover selection (down and up), dragging and thumbnails (move),
            // and hover feedback (enter, leave and hover). Drag handlers let drops onto a block
            // insert at its position.
            obj.MouseUp += new MouseEventHandler(TimeLineObj_MouseUp);
            obj.MouseDown += new MouseEventHandler(TimeLineObj_MouseDown);
            obj.Paint += new PaintEventHandler(TimeLineObj_Paint);
            obj.DoubleClick += new EventHandler(TimeLineObj_DoubleClick);

            obj.DragEnter += new DragEventHandler(TimeLineObj_DragEnter);
            obj.DragDrop += new DragEventHandler(TimeLineObj_DragDrop);
            obj.DragLeave += new EventHandler(timeLineObj_DragLeave);
            obj.MouseHover += new EventHandler(timeLineObj_MouseHover);
            obj.MouseEnter += new EventHandler(TimeLineObj_MouseEnter);
            obj.MouseLeave += new EventHandler(timeLineObj_MouseLeave);
            obj.MouseMove += new MouseEventHandler(TimeLineObj_MouseMove);

            obj.AllowDrop = true;
            obj.ContextMenu = this.contextMenu_tlo;
            obj.fontsize = fontsize;
            obj.fgcolor = fgcolor;
            obj.bgcolor = bgcolor;
            obj.transparent = transparent;
            obj.wait = wait;
            obj.step = step;
            obj.waitAuto = waitAuto;
            obj.fontname = fontname;
            obj.bold = bold;
            obj.italic = italic;
            obj.antialias = antialias;
            obj.playingDirection = playingDirection;
            obj.preload = preload;
            obj.playingDuration = playingDuration;

            obj.left = left;
            obj.top = top;
            obj.parameters = param;

            // Background color marks the media type, compared in lower case. Telop, movie, image,
            // flash, web, folder and tv each get their own color, and unknown types get
            // WhiteSmoke.
            string mtype = obj.mediaType.ToLower();
            switch (mtype) {
                case "telop":
                    obj.BackColor = Color.LightSlateGray;
                    break;
                case "movie":
                    obj.BackColor = Color.LightSteelBlue;
                    break;
                case "image":
                    obj.BackColor = Color.LightGreen;
                    break;
                case "flash":
                    obj.BackColor = Color.PeachPuff;
                    break;
                case "web":
                    obj.BackColor = Color.RoyalBlue;
                    break;
                case "folder":
                    obj.BackColor = Color.Orange;
                    break;
                case "tv":
                    obj.BackColor = Color.DarkMagenta;
                    // TV blocks become 800 px wide instead of 100.
                    obj.Width *= 8;
                    break;
                default:
                    obj.BackColor = Color.WhiteSmoke;
                    break;
            }

            // Telop blocks load their text file now, using an exact lower-case comparison of
            // mediaType, and move to the first entry.
            if (obj.mediaType == "telop") {
                obj.telop = new TelopObject();
                obj.telop.GetFromFile(this.dataDirectory + @"\" + fileName);
                obj.telop.MoveToNext();
            }

            this.main_pict.Controls.Add(obj);
            // Bringing the block to the front keeps it above the row panels, which sit on the same
            // picture box.
            obj.BringToFront();
            
            ((NsAuthor)Owner).swh.screenTimeLineObjs[i].tlo.Add(obj);
            // force is true, so movie, folder and telop lengths are recalculated even if a value
            // was already cached.
            this.CalculateDuration(obj, true);
        }
        #endregion

        /// <summary>
        /// Removes the hover highlight and schedules the thumbnail window to close after the
        /// timer's 100 ms delay rather than at once.
        /// </summary>
        void timeLineObj_MouseLeave(object sender, EventArgs e) {
            TimeLineObject src = sender as TimeLineObject;
            if (src == null) return;

            src.isMouseEnter = false;
            src.Refresh();

            HideThumbnailWindowLater();
        }

        private void TimeLineObj_MouseEnter(object sender, EventArgs e) {
            TimeLineObject src = sender as TimeLineObject;
            if (src == null) return;

            src.isMouseEnter = true;
            src.Refresh();
        }

        /// <summary>
        /// A drag that enters a block has left its row, so the first highlighted row is
        /// unhighlighted here as well as the block itself.
        /// </summary>
        void timeLineObj_DragLeave(object sender, EventArgs e) {
            foreach (var bg in this.main_bg_panelList) {
                if (bg.selected) {
                    main_bg_panel_DragLeave(bg, e);
                    break;
                }
            }
            TimeLineObject src = sender as TimeLineObject;
            if (src == null) return;

            src.isMouseEnter = false;
            src.Refresh();
        }

        #region ドラッグ・アンド・ドロップ
        /// <summary>
        /// Internal drags, which carry TimeLineDragData, are allowed only within the same screen,
        /// with a Move effect. Other drags, such as tree-view files, are handed to the row whose
        /// bounds contain this block, so the row's checks decide the effect and the row is
        /// highlighted.
        /// </summary>
        private void TimeLineObj_DragEnter(object sender, DragEventArgs e) {
            TimeLineObject src = sender as TimeLineObject;
            if (src == null) return;

            src.isMouseEnter = true;
            src.Refresh();

            if (e.Data.GetDataPresent(typeof(TimeLineDragData))) {
                int sindex;
                int tindex;
                // Finds the screen and position of the block under the pointer so the drag's
                // source screen can be compared with it.
                GetScreenTimeLineIndexAndTimeLineIndex(src, out sindex, out tindex);

                TimeLineDragData data = (TimeLineDragData)e.Data.GetData(typeof(TimeLineDragData));
                if(data == null) return;
 
                if (data.ScreenTimeLineIndex == sindex)
                    e.Effect = DragDropEffects.Move;

            } else {

                TimeLineBackGroundObject target = null;
                foreach (var item in this.main_bg_panelList) {
                    if (item.Bounds.Contains(src.Bounds)) {
                        target = item;
                        break;
                    }
                }
                if (target != null) {
                    main_bg_panel_DragEnter(target, e);
                }
            }

        }

        /// <summary>
        /// タイムライン上のコンテンツパネルにドロップした場合は
        /// それぞれの処理へスルーする
        /// </summary>
        private void TimeLineObj_DragDrop(object sender, DragEventArgs e) {
            // Drops onto a block insert at that block's position. Internal drags move the dragged
            // run from the first dragged index, counting every dragged index, to this block's
            // index. External drops let the row append the new blocks first and then move the
            // appended run in front of this block.
            TimeLineObject src = sender as TimeLineObject;
            if (src == null) return;

            if (e.Data.GetDataPresent(typeof(TimeLineDragData))) {
                int sindex, tindex;
                GetScreenTimeLineIndexAndTimeLineIndex(src, out sindex, out tindex);

                TimeLineDragData data = (TimeLineDragData)e.Data.GetData(typeof(TimeLineDragData));
                if(data == null) return;

                if (data.ScreenTimeLineIndex == sindex) {
                    ScreenTimeLineObject scrtlo = ((NsAuthor)Owner).swh.screenTimeLineObjs[sindex];

                    this.MoveTimeLineObject(ref scrtlo, data.TimeLineIndecsies[0], data.TimeLineIndecsies.Count, tindex);
                }

            } else {
                TimeLineBackGroundObject target = null;
                foreach (var item in this.main_bg_panelList) {
                    if (item.Bounds.Contains(src.Bounds)) {
                        target = item;
                        break;
                    }
                }
                if (target != null) {
                    src.isMouseEnter = false;
                    src.Refresh();

                    int screenIndex = ((NsAuthor)Owner).swh.GetScreenObjectIndex(src.screenID);
                    ScreenTimeLineObject screenObj = ((NsAuthor)Owner).swh.screenTimeLineObjs[screenIndex];
                    // Counting before and after the row's DragDrop gives the number of blocks the
                    // drop actually added, since unsuitable nodes are skipped.
                    int originalCount = screenObj.tlo.Count;

                    main_bg_panel_DragDrop(target, e);

                    // Worked example: with 5 blocks, dropping 2 files on the block at index 1
                    // appends them at 5 and 6. MoveTimeLineObject(from 5, count 2, to 1) then
                    // inserts them before the old block 1, giving new blocks at 1 and 2 and the
                    // old block at 3.
                    int insertedCount = screenObj.tlo.Count - originalCount;
                    if (insertedCount > 0) {
                        int fromIndex = screenObj.tlo.Count - insertedCount;
                        int toIndex = screenObj.tlo.IndexOf(src);
                        this.MoveTimeLineObject(ref screenObj, fromIndex, insertedCount, toIndex);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Tooltip text is the file name, prefixed with a not-found notice when the file or folder
        /// is missing. TV blocks replace the whole text with a fixed label. The duration follows on
        /// a second line. Any exception is swallowed, so hovering never raises an error.
        /// </summary>
        private void timeLineObj_MouseHover(object sender, EventArgs e) {
            try {
                TimeLineObject obj = (TimeLineObject)sender;

                string itemName = string.Empty;
                string fileName = Path.Combine(((NsAuthor)Owner).Config.DataDir, obj.fileName);
                string fileType = string.Empty;

                bool missing = false;
                if (string.Compare(obj.mediaType, "folder", true) == 0) {
                    if (!Directory.Exists(fileName)) {
                        missing = true;
                    }
                    fileType = "フォルダ";
                } else {
                    if (!File.Exists(fileName)) {
                        missing = true;
                    }
                    fileType = "ファイル";
                }
                if (missing) {
                    itemName = string.Format("この{0}が見つかりません - ", fileType);
                }
                itemName += obj.fileName;
                if (string.Compare(obj.mediaType, "tv", true) == 0) {
                    itemName = "TVスクリーンのプロパティ";
                }

                itemName += "\n[" + NsAuthor.GetDurationString(obj.CalculatedDuration) + "]";

                toolTip2.SetToolTip((Control)sender, itemName);
            } catch {
            }
        }

        private void main_Paint(object sender, PaintEventArgs e) {
        }

        /// <summary>
        /// Sizes main_pict so that it covers every row and the right edge of the furthest block,
        /// but never smaller than main_panel, which makes main_panel's scroll bars appear when
        /// content overflows. It then draws the 27 px grid and repaints the left column so the
        /// label lines stay aligned.
        /// </summary>
        private void main_pict_Paint(object sender, PaintEventArgs e) {
            int mainPictWidth = this.main_panel.Width;
            int mainPictHeight = this.main_panel.Height;
            
            ScreenTimeLineObject scrTLO = new ScreenTimeLineObject();
            TimeLineObject tlo = new TimeLineObject();
            TimeLineBackGroundObject bg = new TimeLineBackGroundObject();
            
            int scrTLOCount = ((NsAuthor)Owner).swh.screenTimeLineObjs.Count;

            for (int i = 0; i < scrTLOCount; i++) {
                scrTLO = ((NsAuthor)Owner).swh.screenTimeLineObjs[i];
                if (scrTLO == null) break;

                // main_bg_panelList is read with the same index as screenTimeLineObjs, relying on
                // both lists having been built in the same order.
                bg = this.main_bg_panelList[i];
                int scrTlH = bg.Location.Y + bg.Height;
                mainPictHeight = (mainPictHeight < scrTlH) ? scrTlH : mainPictHeight;

                int subPanelCount = scrTLO.tlo.Count;
                for (int j = 0; j < subPanelCount; j++) {
                    tlo = scrTLO.tlo[j];
                    if (tlo == null) break;

                    // Width needed is the block's X plus its width. For example, an 800 px TV
                    // block at x = 1 widens main_pict to 801 when main_panel is narrower.
                    int width = tlo.Location.X + tlo.Width;
                    mainPictWidth = (mainPictWidth < width) ? width : mainPictWidth;
                }
            }


            this.main_pict.Width = mainPictWidth ;
            this.main_pict.Height = mainPictHeight ;

            int lineWidth = 27;
            int picWidth = this.main_pict.Width;
            int picHeight = this.main_pict.Height;

            System.Drawing.Graphics g = e.Graphics;
            System.Drawing.Pen p = new System.Drawing.Pen(Color.Gray);

            // Lines fall at y = 26, 53, 80 and so on, in the 1 px gap just below each 26 px row
            // placed 27 px apart.
            for (int y = lineWidth - 1 ; y <= picHeight ; y += lineWidth) {
                g.DrawLine(p, 0, y, picWidth, y);
            }

            this.left_bottom_pict.Refresh();
        }

        /// <summary>
        /// Draws an etched bottom edge, a gray line above a white one, along the toolbar.
        /// </summary>
        private void top_pict_Paint(object sender, PaintEventArgs e) {
            Graphics g = e.Graphics;
            Pen p0 = new Pen(Color.Gray);
            Pen p1 = new Pen(Color.White);
            g.DrawLine(p0, 0, top_pict.Height - 2, top_pict.Width, top_pict.Height - 2);
            g.DrawLine(p1, 0, top_pict.Height - 1, top_pict.Width, top_pict.Height - 1);
        }

        /// <summary>
        /// Same etched bottom edge as the toolbar, plus a gray right border separating the label
        /// column header from the toolbar.
        /// </summary>
        private void left_top_pict_Paint(object sender, PaintEventArgs e) {
            Graphics g = e.Graphics;
            Pen p0 = new Pen(Color.Gray);
            Pen p1 = new Pen(Color.White);
            g.DrawLine(p0, 0, left_top_pict.Height - 2, left_top_pict.Width, left_top_pict.Height - 2);
            g.DrawLine(p1, 0, left_top_pict.Height - 1, left_top_pict.Width, left_top_pict.Height - 1);

            g.DrawLine(p0, left_top_pict.Width - 1, 0, left_top_pict.Width - 1, left_top_pict.Height);
        }

        /// <summary>
        /// Keeps the label column the same height as main_pict and at its Y offset. When main_panel
        /// scrolls, main_pict's Y goes negative, and moving the labels by the same amount keeps
        /// each label beside its row.
        /// </summary>
        private void left_bottom_pict_Paint(object sender, PaintEventArgs e) {
            this.left_bottom_pict.Height = main_pict.Height;
            this.left_bottom_pict.Location = new Point(0, this.main_pict.Location.Y);

            int lineWidth = 27;
            int picWidth = this.left_bottom_pict.Width;
            int picHeight = this.left_bottom_pict.Height;

            Graphics g = e.Graphics;
            Pen p = new Pen(Color.Gray);

            g.DrawLine(p, picWidth - 1, 0, picWidth - 1, picHeight);

            // Uses the same 27 px spacing as main_pict_Paint so the label separators meet the row
            // grid lines.
            for (int y = lineWidth - 1; y <= picHeight; y += lineWidth) {
                g.DrawLine(p, 0, y, picWidth, y);
            }
        }

        #region TimeLineObj_MouseUp()
        /// <summary>
        /// タイムラインオブジェクトのマウスアップイベント
        /// </summary>
        private void TimeLineObj_MouseUp(object sender, MouseEventArgs e) {
            // Records the block as the paste target and marks this window as the owner's last
            // active window.
            lastClickedObject = sender;

            isMouseDown = false;

            // With Shift held, the range selection made on press is kept as is.
            if (this.isShiftKeyDown) return;

            // Clearing the flag and re-running MouseDown turns a plain click inside a
            // multi-selection into a single selection. The press left the range intact so it could
            // be dragged; the release without a drag now collapses it to the clicked block.
            this.isMultiSelected = false;
            TimeLineObj_MouseDown(sender, e);

            ((NsAuthor)Owner).lastActivateWindow = this;
        }
        #endregion
        #region TimeLineObj_MouseDown()
        /// <summary>
        /// Selects the pressed block and, with Shift, the range between it and the current
        /// selection on the same screen. Every other block on every screen is unselected, and then
        /// the block's screen is activated.
        /// </summary>
        private void TimeLineObj_MouseDown(object sender, MouseEventArgs e) {
            isMouseDown = true;
            this.mouseDownPoint = new System.Drawing.Point(e.X, e.Y);

            TimeLineObject obj = (TimeLineObject)sender;

            List<ScreenTimeLineObject> timelines = ((NsAuthor)Owner).swh.screenTimeLineObjs;
            int timelinesCount = timelines.Count;
            int selectedScreenIndex = ((NsAuthor)Owner).swh.GetSelectedScreenIndex();
            List<int> selectedIndecsies;
            // With no selected screen, a single -1 stands in so the range logic below still has a
            // first and last entry.
            if (selectedScreenIndex > -1) {
                selectedIndecsies = this.GetSelectedIndecsies(timelines[selectedScreenIndex]);
            } else {
                selectedIndecsies = new List<int>();
                selectedIndecsies.Add(-1);
            }

            int screenIndex, timelineIndex;
            GetScreenTimeLineIndexAndTimeLineIndex(obj, out screenIndex, out timelineIndex);

            int fromIndex = -1;
            int toIndex = -1;

            // The range runs from the earlier end of the existing selection to the clicked block.
            // For example, with 2 and 3 selected, a Shift-click on 5 gives 2 to 5 and a
            // Shift-click on 0 gives 0 to 3. An empty selection leaves both ends at -1, so Shift
            // selects only the clicked block.
            if (selectedIndecsies.Count > 0) {
                if (selectedIndecsies[0] < timelineIndex) {
                    fromIndex = selectedIndecsies[0];
                    toIndex = timelineIndex;
                } else {
                    fromIndex = timelineIndex;
                    toIndex = selectedIndecsies[selectedIndecsies.Count - 1];
                }

                // A press inside an existing multi-selection on the same screen changes nothing,
                // so the whole run can be dragged. MouseUp later collapses it if no drag occurs.
                if (isMultiSelected &&
                    selectedScreenIndex == screenIndex &&
                    selectedIndecsies[0] <= timelineIndex &&
                    timelineIndex <= selectedIndecsies[selectedIndecsies.Count - 1]) {
                        // 連続して選択されている中で Shift キーが押されていない状態で
                        // 選択されているオブジェクトをクリックした場合は、なにもしない
                        return;
                }
            }
                
            int numOfSelectedItems = 0;
            // Every block is rewritten. The clicked one is always selected, the range is selected
            // only on the selected screen while Shift is held, and all others are cleared,
            // including every block on other screens.
            for (int i = 0; i < timelinesCount; i++) {

                for (int j = 0; j < timelines[i].tlo.Count; j++) {

                    if (screenIndex == i) {
                        if (timelineIndex == j) {
                            timelines[i].tlo[j].selected = true;
                            numOfSelectedItems += 1;
                        } else if (screenIndex == selectedScreenIndex &&
                                   this.isShiftKeyDown &&
                                   j >= fromIndex &&
                                   j <= toIndex) {
                            timelines[i].tlo[j].selected = true;
                            numOfSelectedItems += 1;
                        } else {
                            timelines[i].tlo[j].selected = false;
                        }
                    } else {
                        timelines[i].tlo[j].selected = false;
                    }

                }
            }

            this.isMultiSelected = (numOfSelectedItems > 1) ? true : false;

            this.Refresh();

            // The clicked block's screen becomes the selected screen, and the owner's swh repaints
            // to match.
            if (timelineIndex > -1) {
                ScreenTimeLineObj_Activate(timelines[screenIndex]);
                ((NsAuthor)Owner).swh.Refresh();
            }
        }
        #endregion

        /// <summary>
        /// Stops any pending thumbnail hide, since the pointer is still over a block. A left-button
        /// move past the system drag width starts dragging the selected screen's selected block
        /// indices. Otherwise, or after the drag returns, the thumbnail follows the pointer when
        /// thumbnails are on.
        /// </summary>
        private void TimeLineObj_MouseMove(object sender, MouseEventArgs e) {
            _hideThumbnailWindowTimer.Stop();

            if (e.Button == MouseButtons.Left) {

                // Only horizontal movement is measured against the drag threshold.
                if (Math.Abs(this.mouseDownPoint.X - e.X) < SystemInformation.DragSize.Width) {
                    return;
                }

                int sindex;
                ScreenTimeLineObject sobj = GetSelectedScreenTimeLineObject(out sindex);
                if (sobj == null) return;

                List<int> selectedIndecsies = GetSelectedIndecsies(sobj);
                if (selectedIndecsies.Count < 1) return;

                TimeLineDragData dragData = new TimeLineDragData();
                dragData.ScreenTimeLineIndex = sindex;
                dragData.TimeLineIndecsies = selectedIndecsies;

                // The drag is started from the screen label control and carries only indices. The
                // drop handlers read the screen index to refuse drops on other screens.
                sobj.DoDragDrop(dragData, DragDropEffects.Move);
            }

            TimeLineObject srcObj = sender as TimeLineObject;
            if (srcObj == null) return;

            if (this.checkBox_showThumbnail.Checked) {
                double duration = srcObj.CalculatedDuration;
                // The thumbnail is placed in screen coordinates and given the block's calculated
                // duration.
                Point mousePoint = srcObj.PointToScreen(new Point(e.X, e.Y));
                ((NsAuthor)Owner).ShowThumbnailWindow(srcObj.fileName, mousePoint, duration, true);
            }
        }

        /// <summary>
        /// Searches every screen's list for this exact block instance. It returns (-1, -1) when the
        /// block is in none of them.
        /// </summary>
        private void GetScreenTimeLineIndexAndTimeLineIndex(TimeLineObject obj, out int screenTimeLineIndex, out int timeLineIndex) {
            screenTimeLineIndex = -1;
            timeLineIndex = -1;

            List<ScreenTimeLineObject> timelines = ((NsAuthor)Owner).swh.screenTimeLineObjs;

            for (int i = 0; i < timelines.Count; i++) {
                ScreenTimeLineObject stlo = timelines[i];

                for (int j = 0; j < stlo.tlo.Count; j++) {
                    if (stlo.tlo[j] == obj) {
                        screenTimeLineIndex = i;
                        timeLineIndex = j;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the selected positions in ascending order. The move and drag code uses the first
        /// index as the start of the run and the count as its length.
        /// </summary>
        private List<int> GetSelectedIndecsies(ScreenTimeLineObject obj) {
            List<int> indecsies = new List<int>();

            for (int i = 0; i < obj.tlo.Count; i++) {
                if (obj.tlo[i].selected) {
                    indecsies.Add(i);
                }
            }

            return indecsies;
        }

        #region UnSelectAllTimeLineObjects()
        /// <summary>
        /// すべてのタイムラインパネルプレートを未選択状態にする(画面左側のステージタイムラインパネルプレートの選択状態は変更しない)
        /// </summary>
        internal void UnSelectAllTimeLineObjects() {
            // Clears and repaints every block's selection but leaves the screen labels' selection
            // as it is.
            for (int i = ((NsAuthor)Owner).swh.screenTimeLineObjs.Count, j = 0; j < i; j++) {
                for (int ii = 0; ii < ((NsAuthor)Owner).swh.screenTimeLineObjs[j].tlo.Count; ii++) {
                    ((NsAuthor)Owner).swh.screenTimeLineObjs[j].tlo[ii].selected = false;
                    ((NsAuthor)Owner).swh.screenTimeLineObjs[j].tlo[ii].Refresh();
                }
            }
        }
        #endregion
        #region UnSelectAllScreenTimeLineObjects()
        /// <summary>
        /// すべてのタイムライン(スクリーンタイムライン、タイムライン)を選択していない状態にする
        /// </summary>
        internal void UnSelectAllScreenTimeLineObjects() {
            // Clears every label and then every block, so no screen and no block stays selected.
            int i;

            for (i = 0; i < ((NsAuthor)Owner).swh.screenTimeLineObjs.Count; i++) {
                ((NsAuthor)Owner).swh.screenTimeLineObjs[i].selected = false;
                ((NsAuthor)Owner).swh.screenTimeLineObjs[i].Refresh();
            }
            this.UnSelectAllTimeLineObjects();
        }
        #endregion
        #region ScreenTimeLineObj_Click()
        /// <summary>
        /// Wired to the label's MouseDown. It activates that screen and then clears all block
        /// selections, so a screen click always starts with no block selected.
        /// </summary>
        private void ScreenTimeLineObj_Click(object sender, EventArgs e) {
            ScreenTimeLineObject obj = (ScreenTimeLineObject)sender;

            ScreenTimeLineObj_Activate(obj);
            this.UnSelectAllTimeLineObjects();
            ((NsAuthor)Owner).swh.Refresh();
        }
        #endregion
        /// <summary>
        /// スクリーンタイムラインパネルプレートが選択された際の処理(内部的に選択されたことを通知する用)
        /// </summary>
        public void ScreenTimeLineObj_Activate(ScreenTimeLineObject obj) {
            // Walks screenTimeLineObjs and screenObjects together by index. Every label is
            // unselected, and the matching screen object is marked selected. The owner's selection
            // rectangle is set to that screen's V position and size along with its index, and the
            // screen is shown in the property pane. Other screen objects are unselected, and
            // finally the given label is selected and repainted.
            int i;

            for (i = 0; i < ((NsAuthor)Owner).swh.screenTimeLineObjs.Count; i++) {
                    ((NsAuthor)Owner).swh.screenTimeLineObjs[i].selected = false;
                    ((NsAuthor)Owner).swh.screenTimeLineObjs[i].Refresh();
                    if (((NsAuthor)Owner).swh.screenObjects[i].screenID == obj.screenID) {
                        ((NsAuthor)Owner).swh.screenObjects[i].selected = true;
                        ((NsAuthor)Owner).swh.selectedRect.Rect = new Rectangle(((NsAuthor)Owner).swh.screenObjects[i].VX, ((NsAuthor)Owner).swh.screenObjects[i].VY, ((NsAuthor)Owner).swh.screenObjects[i].VWidth, ((NsAuthor)Owner).swh.screenObjects[i].VHeight);
                        ((NsAuthor)Owner).swh.selectedRect.selected = true;
                        ((NsAuthor)Owner).swh.selectedRect.screenIndex = i;
                        ((NsAuthor)Owner).scrPropHnd.propertyActivate(((NsAuthor)Owner).swh.screenObjects[i]);
                    } else {
                        ((NsAuthor)Owner).swh.screenObjects[i].selected = false;
                    }
            }
            obj.selected = true;
            obj.Refresh();
        }
        #region ScreenTimeLineObj_Paint()
        /// <summary>
        /// Paints the label in this order: a 3 px tomato frame when selected, the hover gradient, a
        /// raise-event icon at the top left, a listen-event icon at the bottom right, the centered
        /// screen name, and, when enabled, the total-duration badge at (2, 2).
        /// </summary>
        private void ScreenTimeLineObj_Paint(object sender, PaintEventArgs e) {
            ScreenTimeLineObject src = (ScreenTimeLineObject)sender;
            string itemName = src.screenName;

            Graphics g = e.Graphics;
            Color BackColor = src.BackColor;

            if (src.selected) {
                Pen p = new Pen(Color.Tomato, 3);
                g.DrawRectangle(p, 0, 0, src.Size.Width - 3, src.Size.Height - 3);
                p.Dispose();
            } else {
                SolidBrush b = new SolidBrush(Color.Transparent);
                g.FillRectangle(b, 0, 0, src.Size.Width, src.Size.Height);
                b.Dispose();
            }

            if (src.IsMouseEnter) {
                DrawOverrideOnPanelAtMouseEnter(src);
            }

            // Icon 0 of imageList1 marks a screen that sends events, and icon 1 marks one that
            // waits for events, matching the icons on the two event buttons.
            if (src.parentScreenObject.raiseEventList.Count > 0) {
                Image img = imageList1.Images[0];
                g.DrawImage(img, new Point(2, 2));
            }

            if (src.parentScreenObject.waitEventList.Count > 0) {
                Image img = imageList1.Images[1];
                // The listen icon sits 4 px in from the bottom-right corner, allowing for the
                // image list's icon size.
                int x = src.Width - imageList1.ImageSize.Width - 4;
                int y = src.Height - imageList1.ImageSize.Height - 4;
                g.DrawImage(img, new Point(x, y));
            }

            Color textColor = GetDrawTextColorFromBackColor(BackColor);
            Brush textBrush = new SolidBrush(textColor);

            Font font = new Font(this.Font.Name, 9);
            SizeF tsize = g.MeasureString(itemName, font);

            int left;
            int top;
            // Centers the name. For example, a 100 px wide label with 40 px of text starts the
            // text at x = 30.
            left = (int)(src.Size.Width - tsize.Width) / 2;
            top = (int)(src.Size.Height - tsize.Height) / 2;

            g.DrawString(itemName, font, textBrush, left, top);
            textBrush.Dispose();
            font.Dispose();

            if (this.checkBox_showDuration.Checked) {
                string durationStr = GetScreenDurationString(src);
                Image durationImage = GetDurationDisplayImage(durationStr);
                g.DrawImageUnscaled(durationImage, 2, 2);
                durationImage.Dispose();
            }
        }

        /// <summary>
        /// Text is white only when all three channels of the background are below 200, and black
        /// otherwise. DarkMagenta (139, 0, 139) gives white, LightGreen (144, 238, 144) gives black
        /// because of its green, and RoyalBlue (65, 105, 225) gives black because of its blue.
        /// </summary>
        internal Color GetDrawTextColorFromBackColor(Color backColor) {
            Color textColor = Color.Black;
            if (backColor.R < 200 && backColor.G < 200 && backColor.B < 200) {
                textColor = Color.White;
            }
            return textColor;
        }

        #endregion
        #region TimeLineObj_Paint()
        /// <summary>
        /// Paints a block with a selection frame, the hover gradient, its centered file name
        /// without extension, an optional duration badge, and a centered warning icon when its file
        /// or folder is missing.
        /// </summary>
        private void TimeLineObj_Paint(object sender, PaintEventArgs e) {
            TimeLineObject src = (TimeLineObject)sender;
            string itemName = src.localName;

            Graphics g = e.Graphics;

            if (src.selected) {
                Pen p = new Pen(Color.Tomato, 3);
                g.DrawRectangle(p, 0, 0, src.Size.Width - 3, src.Size.Height - 3);
                p.Dispose();
            } else {
                SolidBrush b = new SolidBrush(Color.Transparent);
                g.FillRectangle(b, 0, 0, src.Size.Width, src.Size.Height);
                b.Dispose();
            }

            if (src.isMouseEnter) {
                DrawOverrideOnPanelAtMouseEnter(src);
            }

            Color textColor = GetDrawTextColorFromBackColor(src.BackColor);
            Brush textBrush = new SolidBrush(textColor);

            Font font = new Font(this.Font.Name, 9);
            SizeF tsize = g.MeasureString(itemName, font);

            int left = 0;
            int top = 0;
            // Centering is skipped on an axis only when the text exactly matches the block's size.
            // For example, 60 by 14 px text in a 100 by 24 px block starts at (20, 5).
            if (src.Size.Width != tsize.Width) {
                left = (int)(src.Size.Width - tsize.Width) / 2;
            }

            if (src.Size.Height != tsize.Height) {
                top = (int)(src.Size.Height - tsize.Height) / 2;
            }

            g.DrawString(itemName, font, textBrush, left, top);
            textBrush.Dispose();
            font.Dispose();

            if (this.checkBox_showDuration.Checked) {
                Image durationImage = GetDurationDisplayImage(NsAuthor.GetDurationString(src.CalculatedDuration));
                g.DrawImageUnscaled(durationImage, 2, 2);
                durationImage.Dispose();
            }

            // File existence is checked on every repaint, so restoring a missing file clears the
            // icon on the next paint.
            string fileName = Path.Combine(((NsAuthor)Owner).Config.DataDir, src.fileName);
            bool missing = false;
            if (string.Compare(src.mediaType, "folder", true) == 0) {
                if (!Directory.Exists(fileName)) {
                    missing = true;
                }
            } else {
                if (!File.Exists(fileName)) {
                    missing = true;
                }
            }

            if (string.Compare(src.mediaType, "tv", true) == 0) {
                missing = false;
            }
            
            if (missing) {
                Bitmap missingIcon = Resources.CheckStatus_NG;

                // The 16 px icon is centered. In a 100 by 24 px block it is drawn at (42, 4).
                int width = 16;
                int left2 = 0;
                if (src.Size.Width != width) {
                    left2 = (src.Size.Width - width) / 2;
                }
                int top2 = 0;
                if (src.Size.Height != width) {
                    top2 = (src.Size.Height - width) / 2;
                }

                Rectangle missingIconRect = new Rectangle(left2, top2, width, width);
                g.DrawImage(missingIcon, missingIconRect);
            }
            
        }
        #endregion

        /// <summary>
        /// Builds a small badge image of the duration text. The text is first measured on a
        /// throwaway 10 by 10 bitmap, then a bitmap 2 px larger than the text is filled with
        /// half-transparent black (alpha 128) and the white text is drawn at (1, 1). Callers own
        /// the returned image and dispose it after drawing.
        /// </summary>
        public static Image GetDurationDisplayImage(string durationStr) {
            Bitmap bitmap = new Bitmap(10, 10);
            Graphics g = Graphics.FromImage(bitmap);
            Font font = new Font("MS Gothic", 8);
            Brush textBrush = new SolidBrush(Color.White);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            SizeF size = g.MeasureString(durationStr, font);

            g.Dispose();
            bitmap.Dispose();

            bitmap = new Bitmap(((int)(size.Width + 2)), ((int)(size.Height + 2)));
            g = Graphics.FromImage(bitmap);
            Brush rectBrush = new SolidBrush(Color.FromArgb(128, Color.Black));
            g.FillRectangle(rectBrush, 0, 0, bitmap.Width, bitmap.Height);
            g.DrawString(durationStr, font, textBrush, new PointF(1f, 1f));

            g.Dispose();
            rectBrush.Dispose();
            textBrush.Dispose();
            font.Dispose();
            
            return bitmap;
        }

        /// <summary>
        /// Lays a translucent (alpha 80) vertical gradient, AliceBlue to RoyalBlue at 90 degrees,
        /// over the whole control. It draws through a Graphics from CreateGraphics rather than the
        /// paint event's Graphics.
        /// </summary>
        private void DrawOverrideOnPanelAtMouseEnter(Control control) {
            Rectangle rect = new Rectangle(0, 0, control.Width, control.Height);

            LinearGradientBrush lgb
                = new LinearGradientBrush(
                  rect,
                  Color.FromArgb(80, Color.AliceBlue),
                  Color.FromArgb(80, Color.RoyalBlue),
                  90
                  );

            Graphics g = control.CreateGraphics();
            g.FillRectangle(lgb, rect);
            g.Dispose();
            lgb.Dispose();
        }

        /// <summary>
        /// Accepts only tree-view node collections and judges the drag by its first node. Folder
        /// nodes, image index 1 or 2, are allowed on any row except telop rows. File nodes must
        /// exist under the data directory, and their extension's screen type must equal the row's
        /// type. An accepted drag highlights the row.
        /// </summary>
        private void main_bg_panel_DragEnter(object sender, DragEventArgs e) {
            if (!e.Data.GetDataPresent(typeof(MultiTreeNodeCollection)))
                return;

            TreeNode node = null;
            MultiTreeNodeCollection nodeCollection = (MultiTreeNodeCollection)e.Data.GetData(typeof(MultiTreeNodeCollection));
            if (nodeCollection != null && nodeCollection.Count > 0) {
                node = nodeCollection[0];
            }

            if (node == null) {
                e.Effect = DragDropEffects.None;
                return;
            }

            TimeLineBackGroundObject obj = (TimeLineBackGroundObject)sender;

            string extension;
            string screenType = "none";
            string contentFilePath;
            if (node.ImageIndex == 1 || node.ImageIndex == 2) {
                // Folder
                if (obj.type == "telop") {
                    return;
                }
            } else {
                // Node paths are relative to the data directory, and IsLibraryFile adds the data
                // directory in front before checking that the file exists.
                contentFilePath = node.FullPath;
                if (!IsLibraryFile(contentFilePath)) {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                extension = Path.GetExtension(contentFilePath);
                screenType = NsExtension.GetScreenType(extension);

                if (obj.type != screenType) {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }

            e.Effect = DragDropEffects.All;

            if (obj != null) {
                obj.selected = true;
                obj.Refresh();
            }
        }

        private void main_bg_panel_DragOver(object sender, DragEventArgs e) {
        }

        /// <summary>
        /// Adds one block per acceptable node, pushing a single undo step first. Folders become
        /// "folder" blocks, except on telop rows, and files need to exist and match the row's
        /// screen type. Unsuitable nodes are skipped one by one rather than ending the drop.
        /// </summary>
        private void main_bg_panel_DragDrop(object sender, DragEventArgs e) {
            if (!e.Data.GetDataPresent(typeof(MultiTreeNodeCollection)))
                return;

            TimeLineBackGroundObject obj = (TimeLineBackGroundObject)sender;

            MultiTreeNodeCollection nodeCollection = (MultiTreeNodeCollection)e.Data.GetData(typeof(MultiTreeNodeCollection));
            if (nodeCollection == null) {
                e.Effect = DragDropEffects.None;
                return;
            }

            this.PushUndoStack(false, true);

            foreach (TreeNode node in nodeCollection) {
                if (node == null) {
                    e.Effect = DragDropEffects.None;
                    continue;
                }

                string mediaType = "none";
                string contentFilePath = node.FullPath;
                if (node.ImageIndex == 1 || node.ImageIndex == 2) {
                    // Folder
                    if (obj.type == "telop") {
                        continue;
                    }
                    mediaType = "folder";
                } else {
                    if (!IsLibraryFile(contentFilePath)) {
                        e.Effect = DragDropEffects.None;
                        continue;
                    }

                    string extension = Path.GetExtension(node.Text);
                    string screenType = NsExtension.GetScreenType(extension);

                    if (obj.type != screenType) {
                        e.Effect = DragDropEffects.None;
                        continue;
                    }

                    // The media type comes from the file's extension. Telop blocks then get
                    // automatic wait timing, which CalculateDuration turns into the 1/60 s frame
                    // time.
                    mediaType = NsExtension.GetMediaType(extension);
                }

                ContentObject content;

                content = new ContentObject();
                content.screenID = obj.screenID;
                content.uri = contentFilePath;
                content.mediaType = mediaType;
                if (mediaType == "telop") {
                    content.waitAuto = true;
                }

                this.AddTimeLineObject(content);
            }

            // Removes the drag highlight and repaints the whole window so the new blocks and
            // main_pict's new size appear.
            obj.selected = false;
            obj.Refresh();

            this.Refresh();
        }

        /// <summary>
        /// Stretches the row to main_pict's current width on each repaint, so rows keep spanning
        /// the content as blocks are added. It draws a 1 px blue frame while the row is highlighted
        /// during a drag.
        /// </summary>
        private void main_bg_panel_Paint(object sender, PaintEventArgs e) {
            Graphics g = e.Graphics;
            TimeLineBackGroundObject bg = (TimeLineBackGroundObject)sender;

            bg.Size = new Size(main_pict.Size.Width, 26);

            if (bg.selected) {
                Pen p = new Pen(Color.Blue, 1);
                g.DrawRectangle(p, 0, 0, bg.Size.Width - 1, bg.Size.Height - 1);
            } else {
                SolidBrush b = new SolidBrush(Color.Transparent);
                g.FillRectangle(b, 0, 0, bg.Size.Width - 1, bg.Size.Height - 1);
            }
        }

        /// <summary>
        /// Clicking empty row space makes that screen the paste target, with paste appending at the
        /// end.
        /// </summary>
        private void main_bg_panel_MouseClick(object sender, MouseEventArgs e) {
            lastClickedObject = sender;

            ((NsAuthor)Owner).lastActivateWindow = this;
        }

        /// <summary>
        /// Clears the drag highlight set in DragEnter.
        /// </summary>
        private void main_bg_panel_DragLeave(object sender, EventArgs e) {
            TimeLineBackGroundObject obj = (TimeLineBackGroundObject)sender;

            obj.selected = false;
            obj.Refresh();
        }

        #region イベントメソッドのオーバーライド
        /// <summary>
        /// Scrolling main_panel moves main_pict, and repainting the left column moves the labels by
        /// the same offset.
        /// </summary>
        private void main_pict_Move(object sender, EventArgs e) {
            this.left_bottom_pict.Refresh();
        }
        /// <summary>
        /// Before Owner is set up, reading its lists throws and the handler returns quietly.
        /// Otherwise every row is repainted, which stretches it to main_pict's width, the label
        /// column is realigned with main_pict's Y, and the form repaints.
        /// </summary>
        private void TimeLine_Resize(object sender, EventArgs e) {
            int i, max;
            try {
                max = ((NsAuthor)Owner).swh.screenTimeLineObjs.Count;
            } catch {
                return;
            }

            for (i = 0; i < max; i++) {
                try {
                    this.main_bg_panelList[i].Refresh();
                } catch {
                }
            }

            int left = this.left_bottom_pict.Location.X;
            int top = this.main_pict.Location.Y;
            this.left_bottom_pict.Location = new Point(left, top);

            this.Refresh();
        }

        /// <summary>
        /// Opens the editor or preview for a block; the Property menu and the Enter key also come
        /// here. A missing file or folder shows an error and stops. Telop blocks, chosen by screen
        /// type, open the text editor for ".xml" files and the telop dialog otherwise. Image and
        /// web blocks open their property dialogs, movie and flash blocks open previews, folder
        /// blocks open the folder dialog, and TV blocks open the TV dialog when the edition allows
        /// it. Durations are recalculated only when a setting that affects them changed.
        /// </summary>
        private void TimeLineObj_DoubleClick(object sender, EventArgs e) {
            TimeLineObject obj = (TimeLineObject)sender;
            // 開くウィンドウはモーダルで、その間は項目の MouseLeave が来ないので、先に閉じる
            ((NsAuthor)Owner).HideThumbnailWindow();

            string dataDirectory = ((NsAuthor)Owner).Config.DataDir;
            string fileName = obj.fileName;
            string target = Path.Combine(dataDirectory, fileName);
            bool missing = false;
            string itemType = string.Empty;
            if (string.Compare(obj.mediaType, "folder", true) == 0) {
                if (!Directory.Exists(target)) {
                    missing = true;
                }
                itemType = "フォルダ";
            } else {
                if (!File.Exists(target)) {
                    missing = true;
                }
                itemType = "ファイル";
            }

            if (string.Compare(obj.mediaType, "tv", true) == 0) {
                missing = false;
            }


            if (missing) {
                string caption = Application.ProductName;
                string message = string.Format(
                    "{0} \"{1}\" が見つかりません。", 
                    itemType, fileName);
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Settings are captured before any dialog so changes made in it can be detected
            // afterwards.
            bool _old_detectPlaying = obj.detectPlaying;
            double _old_showTime = obj.showTime;
            string screenType = obj.screenType;
            string mediaType = obj.mediaType;

            if (screenType == "telop") {
                string fontname = obj.fontname;
                bool bold = obj.bold;
                bool italic = obj.italic;
                float fontsize = obj.fontsize;
                bool waitAuto = obj.waitAuto;
                int step = obj.step;
                int wait = obj.wait;
                Directions playDir = obj.playingDirection;

                string extension = Path.GetExtension(fileName);
                if (string.Compare(extension, ".xml", true) == 0) {
                    ((NsAuthor)Owner).ShowEditText(fileName);
                } else {
                    ((NsAuthor)Owner).ShowTelopProperty(obj);
                }

                // Any change to font, style, size, speed or direction changes how long the text
                // takes to scroll, so the duration is recalculated with force.
                if (fontname != obj.fontname ||
                    bold != obj.bold ||
                    italic != obj.italic ||
                    fontsize != obj.fontsize ||
                    waitAuto != obj.waitAuto ||
                    step != obj.step ||
                    wait != obj.wait ||
                    playDir != obj.playingDirection) {
                    this.CalculateDuration(obj, true);
                }
                return;
            }

            if (mediaType == "image") {
                ((NsAuthor)Owner).ShowImageProperty(obj);
                if (_old_detectPlaying != obj.detectPlaying || _old_showTime != obj.showTime) {
                    this.CalculateDuration(obj, true);
                }
                return;
            }

            if (mediaType == "web") {
                ((NsAuthor)Owner).ShowWebProperty(obj);
                if (_old_detectPlaying != obj.detectPlaying || _old_showTime != obj.showTime) {
                    this.CalculateDuration(obj, true);
                }
                return;
            }

            if (mediaType == "movie") {
                bool useNewMultiScreen = ((NsAuthor)Owner).Config.BasicSpec.UseNewMultiScreen;
                bool usePlatformPlayer = ((NsAuthor)Owner).Config.BasicSpec.UsePlatformPlayer;
                // The preview gets the two player options from the owner's basic settings and runs
                // modally over the owner.
                MoviePreview mp = new MoviePreview(target, useNewMultiScreen, usePlatformPlayer);
                mp.ShowDialog(Owner);
                mp.Dispose();
            }

            if (mediaType == "flash") {
                FlashPreview fp = new FlashPreview();

                // If the screen cannot be found, the preview keeps its default player choice.
                try {
                    int screenIndex = ((NsAuthor)Owner).swh.GetScreenObjectIndex(obj.screenID);
                    ScreenObject screenObj = ((NsAuthor)Owner).swh.screenObjects[screenIndex];
                    fp.IsUseActiveX = (screenObj.flashPlayer == ScreenObject.PlayerTypes.ActiveX) ? true : false;
                } catch {
                }

                fp.DataDirectoryPath = ((NsAuthor)Owner).Config.DataDir;
                fp.TimeLineObj = obj;
                fp.ShowDialog(Owner);
                fp.Dispose();
            }

            if (string.Compare(mediaType, "folder", true) == 0) {
                FolderPropertyForm propFolder = new FolderPropertyForm(obj, this.dataDirectory);
                propFolder.ShowDialog(Owner);
                propFolder.Dispose();
            }

            if (string.Compare(mediaType, "tv", true) == 0) {
                // TV properties are available only when the owner enables TV screens. Otherwise
                // the warning names the current edition from the Grades enum.
                if (((NsAuthor)Owner).TvScreenEnabled) {
                    int scrIndex = ((NsAuthor)Owner).swh.GetScreenObjectIndex(obj.screenID);
                    var scrObj = ((NsAuthor)Owner).swh.screenObjects[scrIndex];
                    var tvProp = new TvPropertyForm(scrObj);
                    tvProp.ShowDialog(this);
                    tvProp.Dispose();
                } else {
                    string gradeStr = Enum.GetName(typeof(Grades), ((NsAuthor)Owner).grade);
                    string msg = string.Format("現在の{0} Editionでは、TVスクリーンの機能を使用することはできません。", gradeStr);
                    MessageBox.Show(this, msg, "注意",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                }
            }

            // Reached after the movie, flash, folder and TV cases. Only a change in play detection
            // or show time triggers a recalculation.
            if (_old_detectPlaying != obj.detectPlaying || _old_showTime != obj.showTime) {
                this.CalculateDuration(obj, true);
            }
        }
        #endregion
        #region TimeLineObj_PopupMenu
        /// <summary>
        /// The clicked block only identifies the screen; every selected block on that screen is
        /// removed.
        /// </summary>
        private void menuItem_tlo_remove_Click(object sender, EventArgs e) {
            TimeLineObject src = (TimeLineObject)this.contextMenu_tlo.SourceControl;
            RemoveTimeLineObject(src);
        }

        /// <summary>
        /// Pushes undo, finds the block's screen, and removes and disposes all of its selected
        /// blocks. The remaining blocks are then packed to the left. The selected blocks are
        /// collected first because removing them during the scan would skip entries.
        /// </summary>
        private void RemoveTimeLineObject(TimeLineObject tlo) {
            this.PushUndoStack(false, true);

            string screenId = tlo.screenID;

            ScreenTimeLineObject scrObj = new ScreenTimeLineObject();
            for (int i = 0; i < ((NsAuthor)Owner).swh.screenTimeLineObjs.Count; i++) {
                if (((NsAuthor)Owner).swh.screenTimeLineObjs[i].screenID == screenId) {
                    scrObj = ((NsAuthor)Owner).swh.screenTimeLineObjs[i];
                    break;
                }
            }


            List<TimeLineObject> removeList = new List<TimeLineObject>();
            for (int i = 0; i < scrObj.tlo.Count; i++) {
                if (scrObj.tlo[i].selected) {
                    removeList.Add(scrObj.tlo[i]);
                }
            }

            foreach (var item in removeList) {
                scrObj.tlo.Remove(item);
                item.Dispose();
            }

            this.correctTimeLineObject(scrObj);
        }

        private void menuItem_tlo_cancel_Click(object sender, EventArgs e) {
        }

        /// <summary>
        /// Lays a screen's blocks out left to right in list order, the first at x = 1 and each next
        /// at the previous X plus its width, all at the label's Y. For example, three 100 px blocks
        /// go to 1, 101 and 201, and a block after an 800 px TV block starts 800 px later.
        /// </summary>
        private void correctTimeLineObject(ScreenTimeLineObject stlo) {
            int j;
            int x = 1;
            int y;

            y = stlo.Location.Y;

            for (j = 0; j < stlo.tlo.Count; j++) {
                if (j == 0) {
                    x = 1;
                } else {
                    x = stlo.tlo[j - 1].Location.X + stlo.tlo[j - 1].Size.Width;
                }

                stlo.tlo[j].Location = new Point(x, y);
                stlo.tlo[j].Refresh();
            }

        }
 
        #endregion

        #region ScreenTimeLineObject_PopupMenu
        /// <summary>
        /// Screen removal is done by the owner's swh, keyed by screen ID.
        /// </summary>
        private void menuItem_scrtlo_remove_Click(object sender, EventArgs e) {
            ScreenTimeLineObject obj = (ScreenTimeLineObject)this.contextMenu_scrtlo.SourceControl;
            
            string screenId = obj.screenID;
            ((NsAuthor)Owner).swh.RemoveScreenObject(screenId);
        }

        #endregion

        /// <summary>
        /// Closing only hides the window. The position is saved, the close is canceled, and the
        /// owner's menu check is cleared, so the same instance is shown again later.
        /// </summary>
        private void TimeLine_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            ((NsAuthor)Owner).SaveCurrentWindowPosAndSizeOnEditStage();
            
            e.Cancel = true;
            ((NsAuthor)Owner).menuItem_TimeLineWindow.Checked = false;
            this.Visible = false;
        }

        /// <summary>
        /// Moves the selected run one step left. The sender is the block from the button or key, or
        /// the context menu's source, and it must be on the selected screen. For example, with 2
        /// and 3 selected, the move is from 2, count 2, to 1, leaving the run at 1 and 2 and the
        /// old block 1 at 3. Nothing happens when the run already starts at 0.
        /// </summary>
        private void menuItem_tlo_Prev_Click(object sender, EventArgs e) {
            TimeLineObject obj = null;
            if (sender is TimeLineObject) {
                obj = (TimeLineObject)sender;
            } else {
                obj = (TimeLineObject)contextMenu_tlo.SourceControl;
            }
            string screenId = obj.screenID;
            ScreenTimeLineObject timeLine = this.GetSelectedScreenTimeLineObject();
            if (timeLine.screenID != screenId) return;

            List<int> selectedTimeLineIndecsies = this.GetSelectedIndecsies(timeLine);
            if (selectedTimeLineIndecsies.Count < 1) return;

            int selectedIndex = selectedTimeLineIndecsies[0];
            if (selectedIndex <= 0) return;

            int toIndex = selectedIndex - 1;
            this.MoveTimeLineObject(ref timeLine, selectedTimeLineIndecsies[0], selectedTimeLineIndecsies.Count, toIndex);
        }

        /// <summary>
        /// Moves the selected run one step right by targeting the block just after its last index.
        /// For example, in six blocks with 2 and 3 selected, the target is block 4, and the order
        /// becomes 0, 1, 4, 2, 3, 5. Nothing happens when the run already ends at the last block.
        /// </summary>
        private void menuItem_tlo_Next_Click(object sender, EventArgs e) {
            TimeLineObject obj = null;
            if (sender is TimeLineObject) {
                obj = (TimeLineObject)sender;
            } else {
                obj = (TimeLineObject)contextMenu_tlo.SourceControl;
            }

            string screenId = obj.screenID;
            ScreenTimeLineObject timeLine = this.GetSelectedScreenTimeLineObject();
            if (timeLine.screenID != screenId) return;

            List<int> selectedTimeLineIndecsies = this.GetSelectedIndecsies(timeLine);
            if (selectedTimeLineIndecsies.Count < 1) return;

            int selectedIndex = selectedTimeLineIndecsies[selectedTimeLineIndecsies.Count - 1];
            if (selectedIndex >= timeLine.tlo.Count - 1) return;

            int toIndex = selectedIndex + 1;
            this.MoveTimeLineObject(ref timeLine, selectedTimeLineIndecsies[0], selectedTimeLineIndecsies.Count, toIndex);
        }

        #region contextMenu_tlo_Popup()
        /// <summary>
        /// タイムラインオブジェクトのポップアップメニュー
        /// </summary>
        private void contextMenu_tlo_Popup(object sender, EventArgs e) {
            // Sets up the block menu for the clicked block each time it opens. TV screens lose
            // preload, copy, paste and remove. Screens with fewer than two blocks lose Prev and
            // Next and return early, skipping the later label, preload and paste updates.
            // Otherwise Prev and Next follow the clicked block's position, and paste depends on
            // the clipboard.
            TimeLineObject obj = (TimeLineObject)contextMenu_tlo.SourceControl;
            string screenId = obj.screenID;


            ScreenTimeLineObject scrObj = new ScreenTimeLineObject();
            for (int i = 0; i < ((NsAuthor)Owner).swh.screenTimeLineObjs.Count; i++) {
                if (((NsAuthor)Owner).swh.screenTimeLineObjs[i].screenID == screenId) {
                    scrObj = ((NsAuthor)Owner).swh.screenTimeLineObjs[i];
                    break;
                }
            }

            if (string.Compare(scrObj.screenType, "tv", true) == 0) {
                menuItem_Preload.Enabled = false;
                menuItem_Copy.Enabled = false;
                menuItem_Paste.Enabled = false;
                menuItem_tlo_remove.Enabled = false;
            } else {
                menuItem_Preload.Enabled = true;
                menuItem_Copy.Enabled = true;
                menuItem_Paste.Enabled = true;
                menuItem_tlo_remove.Enabled = true;
            }

            if (scrObj.tlo.Count < 2) {
                menuItem_tlo_Next.Enabled = false;
                menuItem_tlo_Prev.Enabled = false;
                return;
            } else {
                menuItem_tlo_Next.Enabled = true;
                menuItem_tlo_Prev.Enabled = true;
            }

            int selectedIndex = 0;
            for (int i = 0; i < scrObj.tlo.Count; i++) {
                if (scrObj.tlo[i] == obj) {
                    selectedIndex = i;
                    break;
                }
            }

            // With n blocks, the last one (index n - 1) cannot move right and the first (index 0)
            // cannot move left.
            if (selectedIndex > scrObj.tlo.Count - 2) {
                menuItem_tlo_Next.Enabled = false;
            }

            if (selectedIndex < 1) {
                menuItem_tlo_Prev.Enabled = false;
            }

            if (string.Compare(obj.mediaType, "movie", true) == 0) {
                menuItem_tlo_Property.Text = "プレビュー";
            } else {
                menuItem_tlo_Property.Text = "プロパティ";
            }

            // The preload item exists only for movie and web blocks. It is inserted back at
            // position 1 when needed and removed otherwise, with its check mark taken from the
            // block.
            if (string.Compare(obj.mediaType, "movie", true) == 0 ||
                string.Compare(obj.mediaType, "web", true) == 0) {
                this.menuItem_Preload.Checked = obj.preload;
                if (!this.contextMenu_tlo.MenuItems.Contains(this.menuItem_Preload)) {
                    this.contextMenu_tlo.MenuItems.Add(1, this.menuItem_Preload);
                }
            } else {
                if (this.contextMenu_tlo.MenuItems.Contains(this.menuItem_Preload)) {
                    this.contextMenu_tlo.MenuItems.Remove(this.menuItem_Preload);
                }
            }

            // Paste is enabled only when the clipboard holds a content list whose first item's
            // extension maps to this screen's type.
            IDataObject data = Clipboard.GetDataObject();
            if (data != null && data.GetDataPresent(typeof(List<ContentObjectBase>))) {
                List<ContentObjectBase> list = data.GetData(typeof(List<ContentObjectBase>)) as List<ContentObjectBase>;
                if (list != null && list.Count > 0) {
                    if (IsMatchScreenType(screenId, list[0])) {
                        this.menuItem_Paste.Enabled = true;
                    } else {
                        this.menuItem_Paste.Enabled = false;
                    }
                } else {
                    this.menuItem_Paste.Enabled = false;
                }
            } else {
                this.menuItem_Paste.Enabled = false;
            }

        }
        #endregion

        /// <summary>
        /// Forwards the first selected block as the sender, so the menu handler skips the context
        /// menu's source.
        /// </summary>
        private void button_MoveToPrev_Click(object sender, EventArgs e) {
            TimeLineObject obj = this.GetSelectedTimeLineObject();
            if (obj == null) return;

            this.menuItem_tlo_Prev_Click(obj, e);
        }

        private void button_MoveToNext_Click(object sender, EventArgs e) {
            TimeLineObject obj = this.GetSelectedTimeLineObject();
            if (obj == null) return;

            this.menuItem_tlo_Next_Click(obj, e);
        }

        /// <summary>
        /// Returns the first selected block, searching screens and then blocks in list order, or
        /// null when nothing is selected.
        /// </summary>
        internal TimeLineObject GetSelectedTimeLineObject() {
            int scrCount = ((NsAuthor)Owner).swh.screenTimeLineObjs.Count;

            List<ScreenTimeLineObject> tlList = ((NsAuthor)Owner).swh.screenTimeLineObjs;
            for (int i = 0; i < scrCount; i++) {
                for (int j = 0; j < tlList[i].tlo.Count; j++) {
                    if (tlList[i].tlo[j].selected) {
                        return tlList[i].tlo[j];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The sender is a label when called from a button or key, and otherwise the label the menu
        /// was opened on. The reordering itself is done by the owner's swh.
        /// </summary>
        private void menuItem_MoveToFront_Click(object sender, EventArgs e) {
            ScreenTimeLineObject scrObj = null;
            if (sender is ScreenTimeLineObject) {
                scrObj = (ScreenTimeLineObject)sender;
            } else {
                scrObj = (ScreenTimeLineObject)this.contextMenu_scrtlo.SourceControl;
            }
            if (scrObj == null) return;

            ((NsAuthor)Owner).swh.MoveScreenObjectToFront(scrObj.screenID);
        }

        private void menuItem_MoveToBack_Click(object sender, EventArgs e) {
            ScreenTimeLineObject scrObj = null;
            if (sender is ScreenTimeLineObject) {
                scrObj = (ScreenTimeLineObject)sender;
            } else {
                scrObj = (ScreenTimeLineObject)this.contextMenu_scrtlo.SourceControl;
            }
            if (scrObj == null) return;

            ((NsAuthor)Owner).swh.MoveScreenObjectToBack(scrObj.screenID);
        }

        private ScreenTimeLineObject GetSelectedScreenTimeLineObject() {
            int screenIndex;
            return this.GetSelectedScreenTimeLineObject(out screenIndex);
        }

        /// <summary>
        /// Returns the first selected label and its index, or null with -1.
        /// </summary>
        private ScreenTimeLineObject GetSelectedScreenTimeLineObject(out int index) {
            index = -1;

            int scrCount = ((NsAuthor)Owner).swh.screenTimeLineObjs.Count;

            List<ScreenTimeLineObject> objList = ((NsAuthor)Owner).swh.screenTimeLineObjs;
            for (int i = 0; i < scrCount; i++) {
                if (objList[i].selected) {
                    index = i;
                    return objList[i];
                }
            }

            return null;
        }

        private void button_MoveToFront_Click(object sender, EventArgs e) {
            ScreenTimeLineObject obj = this.GetSelectedScreenTimeLineObject();
            if (obj == null) return;

            this.menuItem_MoveToFront_Click(obj, e);
        }

        private void button_MoveToBack_Click(object sender, EventArgs e) {
            ScreenTimeLineObject obj = this.GetSelectedScreenTimeLineObject();
            if (obj == null) return;

            this.menuItem_MoveToBack_Click(obj, e);
        }

        /// <summary>
        /// Everything is disabled and unchecked first. A single screen cannot be reordered or
        /// removed, and a locked screen only shows the Lock check. Otherwise index 0 cannot move
        /// back and the last index cannot move forward; for example, with three screens the middle
        /// one gets all four move items.
        /// </summary>
        private void contextMenu_scrtlo_Popup(object sender, EventArgs e) {
            this.menuItem_MoveToFront.Enabled = false;
            this.menuItem_MoveToBack.Enabled = false;
            this.menuItem_scrtlo_remove.Enabled = false;
            this.menuItem_LockScreen.Checked = false;
            this.menuItem_MoveToMostFront.Enabled = false;
            this.menuItem_MoveToMostBack.Enabled = false;

            ScreenTimeLineObject scrObj = (ScreenTimeLineObject)contextMenu_scrtlo.SourceControl;
            if (scrObj == null) return;

            int tlCount = ((NsAuthor)Owner).swh.screenTimeLineObjs.Count;
            if (tlCount < 2) {
                return;
            }

            int index = -1;
            for (int i = 0; i < tlCount; i++) {
                if (scrObj == ((NsAuthor)Owner).swh.screenTimeLineObjs[i]) {
                    if (((NsAuthor)Owner).swh.screenObjects[i].lockScreen) {
                        this.menuItem_LockScreen.Checked = true;
                        return;
                    } else {
                        index = i;
                        break;
                    }
                }
            }
            if (index < 0) return;

            if (index > 0) {
                this.menuItem_MoveToBack.Enabled = true;
                this.menuItem_MoveToMostBack.Enabled = true;
            }

            if (index < tlCount - 1) {
                this.menuItem_MoveToFront.Enabled = true;
                this.menuItem_MoveToMostFront.Enabled = true;
            }

            this.menuItem_scrtlo_remove.Enabled = true;
        }

        /// <summary>
        /// Tooltip text for the icon-only buttons is set on hover.
        /// </summary>
        private void button_MoveToFront_MouseHover(object sender, EventArgs e) {
            this.toolTip1.SetToolTip(((Control)sender), "前面へ");
        }

        private void button_MoveToBack_MouseHover(object sender, EventArgs e) {
            this.toolTip1.SetToolTip(((Control)sender), "背面へ");
        }

        private void button_MoveToPrev_MouseHover(object sender, EventArgs e) {
            this.toolTip1.SetToolTip(((Control)sender), "前へ");
        }

        private void button_MoveToNext_MouseHover(object sender, EventArgs e) {
            this.toolTip1.SetToolTip(((Control)sender), "次へ");
        }

        /// <summary>
        /// True only when the path, appended to the data directory, is an existing file. Folders
        /// return false, which is why folder nodes are checked before this is called.
        /// </summary>
        private bool IsLibraryFile(string path) {
            string tmp = ((NsAuthor)Owner).Config.DataDir + @"\" + path;
            if (File.Exists(tmp)) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Toggles the lock by setting the owner's property-pane lock check box to the opposite of
        /// the screen's current lock flag, rather than changing the flag here.
        /// </summary>
        private void menuItem_LockScreen_Click(object sender, EventArgs e) {
            ScreenTimeLineObject obj = null;
            if (sender is ScreenTimeLineObject) {
                obj = (ScreenTimeLineObject)sender;
            } else {
                obj = (ScreenTimeLineObject)contextMenu_scrtlo.SourceControl;
            }
            if (obj == null) return;

            int maxScreens = ((NsAuthor)Owner).swh.screenObjects.Count;
            for (int i = 0; i < maxScreens; i++) {
                if (((NsAuthor)Owner).swh.screenObjects[i].screenID == obj.screenID) {
                    if (((NsAuthor)Owner).swh.screenObjects[i].lockScreen) {
                        ((NsAuthor)Owner).scrPropHnd.CheckBox_LockScreen.Checked = false;
                    } else {
                        ((NsAuthor)Owner).scrPropHnd.CheckBox_LockScreen.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles keys for the form and the four icon buttons. Setting IsInputKey stops arrows and
        /// Enter from being used for focus navigation. Up and Down reorder the selected screen,
        /// Left and Right move the selected blocks, Enter opens properties, and Delete removes the
        /// selected blocks except on TV. Shift starts range selection, and Ctrl with Z, Y, C or V
        /// runs undo, redo, copy or paste.
        /// </summary>
        private void TimeLine_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            ScreenTimeLineObject scrObj = this.GetSelectedScreenTimeLineObject();
            TimeLineObject tlObj = this.GetSelectedTimeLineObject();

            switch (e.KeyCode) {
                case Keys.Up:
                    e.IsInputKey = true;
                    if (scrObj == null) return;
                    this.menuItem_MoveToFront_Click(scrObj, new EventArgs());
                    break;
                case Keys.Down:
                    e.IsInputKey = true;
                    if (scrObj == null) return;
                    this.menuItem_MoveToBack_Click(scrObj, new EventArgs());
                    break;
                case Keys.Left:
                    e.IsInputKey = true;
                    if (tlObj == null) return;
                    this.menuItem_tlo_Prev_Click(tlObj, new EventArgs());
                    break;
                case Keys.Right:
                    e.IsInputKey = true;
                    if (tlObj == null) return;
                    this.menuItem_tlo_Next_Click(tlObj, new EventArgs());
                    break;
                case Keys.Enter:
                    e.IsInputKey = true;
                    if (tlObj == null) return;
                    this.menuItem_Property_Click(tlObj, new EventArgs());
                    break;
                case Keys.Delete:
                    e.IsInputKey = true;
                    if (tlObj == null) return;
                    // The TV placeholder block cannot be deleted from the keyboard, matching the
                    // disabled Remove item.
                    if (string.Compare(tlObj.mediaType, "tv", true) == 0) return;
                    this.RemoveTimeLineObject(tlObj);
                    break;
                case Keys.ShiftKey:
                    e.IsInputKey = true;
                    this.isShiftKeyDown = true;
                    break;
                case Keys.Z:
                    if (e.Control) {
                        e.IsInputKey = true;
                        Undo();
                    }
                    break;
                case Keys.Y:
                    if (e.Control) {
                        e.IsInputKey = true;
                        Redo();
                    }
                    break;
                case Keys.C:
                    if (e.Control) {
                        e.IsInputKey = true;
                        this.CopySelectedTimeLineObjectAsContentObject();
                    }
                    break;
                case Keys.V:
                    if (e.Control) {
                        e.IsInputKey = true;
                        this.PasteTimeLineObject();
                    }
                    break;
            }
        }

        /// <summary>
        /// Moves the clicked or given screen to the back of the stacking order through the owner's
        /// swh.
        /// </summary>
        private void menuItem_MoveToMostBack_Click(object sender, EventArgs e) {
            ScreenTimeLineObject scrObj = null;
            if (sender is ScreenTimeLineObject) {
                scrObj = (ScreenTimeLineObject)sender;
            } else {
                scrObj = (ScreenTimeLineObject)this.contextMenu_scrtlo.SourceControl;
            }
            if (scrObj == null) return;

            ((NsAuthor)Owner).swh.MoveScreenObjectToMostBack(scrObj.screenID);
        }

        /// <summary>
        /// Moves the clicked or given screen to the front of the stacking order through the owner's
        /// swh.
        /// </summary>
        private void menuItem_MoveToMostFront_Click(object sender, EventArgs e) {
            ScreenTimeLineObject scrObj = null;
            if (sender is ScreenTimeLineObject) {
                scrObj = (ScreenTimeLineObject)sender;
            } else {
                scrObj = (ScreenTimeLineObject)this.contextMenu_scrtlo.SourceControl;
            }
            if (scrObj == null) return;

            ((NsAuthor)Owner).swh.MoveScreenObjectToMostFront(scrObj.screenID);
        }

        /// <summary>
        /// Routes to the double-click handler so the menu, Enter and double-click all open the same
        /// dialogs.
        /// </summary>
        private void menuItem_Property_Click(object sender, EventArgs e) {
            TimeLineObject tlo = null;
            if (sender is TimeLineObject) {
                tlo = (TimeLineObject)sender;
            } else {
                tlo = (TimeLineObject)this.contextMenu_tlo.SourceControl;
            }

            this.TimeLineObj_DoubleClick(tlo, new EventArgs());
        }

        /// <summary>
        /// Default move that records an undo step. Paste passes false because it has already pushed
        /// its own.
        /// </summary>
        internal void MoveTimeLineObject(ref ScreenTimeLineObject scrtlo, int fromIndex, int count, int toIndex) {
            this.MoveTimeLineObject(ref scrtlo, fromIndex, count, toIndex, true);
        }

        /// <summary>
        /// 指定した範囲のタイムラインオブジェクトを移動先の位置へ移動する
        /// </summary>
        internal void MoveTimeLineObject(ref ScreenTimeLineObject scrtlo, int fromIndex, int count, int toIndex, bool isPush) {
            // Moves the run of count blocks starting at fromIndex to the position of the block at
            // toIndex. The run is inserted after that block when moving right and before it when
            // moving left. A toIndex inside the run does nothing, and toIndex must be a valid
            // index in the list.
            if (scrtlo == null) return;

            int lastIndex = fromIndex + count - 1;
            if (toIndex >= fromIndex && toIndex <= lastIndex) return;

            if (isPush) {
                this.PushUndoStack(false, true);
            }

            List<TimeLineObject> moveList = new List<TimeLineObject>();
            for (int i = fromIndex; i <= lastIndex; i++) {
                moveList.Add(scrtlo.tlo[i]);
            }

            // The target is held by reference because removing the run shifts indices. Its new
            // index is found afterwards.
            TimeLineObject target = scrtlo.tlo[toIndex];
            for (int i = 0; i < count; i++) {
                scrtlo.tlo.RemoveAt(fromIndex);
            }

            int targetIndex = scrtlo.tlo.IndexOf(target);
            // Repacks the positions of the remaining blocks. The final call below sets the layout
            // after insertion.
            this.correctTimeLineObject(scrtlo);

            if (toIndex > lastIndex) {
                int insertIndex = targetIndex + 1;
                // When the target was the last block, the run is appended rather than inserted.
                if (insertIndex >= scrtlo.tlo.Count) {
                    scrtlo.tlo.AddRange(moveList);
                } else {
                    scrtlo.tlo.InsertRange(insertIndex, moveList);
                }
            } else {
                scrtlo.tlo.InsertRange(targetIndex, moveList);
            }

            // The drop happened over the target, so its hover flag is cleared before the layout
            // repaints it.
            target.isMouseEnter = false;
            this.correctTimeLineObject(scrtlo);
        }

        /// <summary>
        /// キー押下を停止
        /// </summary>
        private void TimeLine_KeyUp(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.ShiftKey:
                    this.isShiftKeyDown = false;
                    break;
            }
        }


        /// <summary>
        /// Removing and re-adding the handler keeps exactly one subscription no matter how often
        /// this runs. Restarting gives a fresh 100 ms before the thumbnail closes.
        /// </summary>
        private void HideThumbnailWindowLater() {
            _hideThumbnailWindowTimer.Stop();
            _hideThumbnailWindowTimer.Tick -= _hideThumbnailWindowTimer_Tick;
            _hideThumbnailWindowTimer.Tick += _hideThumbnailWindowTimer_Tick;
            _hideThumbnailWindowTimer.Interval = 100;
            _hideThumbnailWindowTimer.Enabled = true;
            _hideThumbnailWindowTimer.Start();
        }

        /// <summary>
        /// Stops the timer so it fires once per leave, then hides the thumbnail window.
        /// </summary>
        void _hideThumbnailWindowTimer_Tick(object sender, EventArgs e) {
            _hideThumbnailWindowTimer.Stop();
            ((NsAuthor)Owner).HideThumbnailWindow();
        }

        /// <summary>
        /// Flips the menu check and stores it on the block the menu was opened on.
        /// </summary>
        private void menuItem_Preload_Click(object sender, EventArgs e) {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;
            var src = this.contextMenu_tlo.SourceControl as TimeLineObject;
            if (src == null) return;

            menuItem.Checked = !menuItem.Checked;
            src.preload = menuItem.Checked;
        }

        /// <summary>
        /// Pushes onto the owner's undo stack with a fixed false first argument and the screen and
        /// timeline flags passed through.
        /// </summary>
        private void PushUndoStack(bool screen, bool timeline) {
            ((NsAuthor)Owner).swh.PushUndoStack(false, screen, timeline);
        }

        /// <summary>
        /// Handlers for the hidden Clear, Set, Undo and Redo buttons.
        /// </summary>
        private void button_Clear_Click(object sender, EventArgs e) {
            this.ClearTimeLine();
        }

        private void button_Set_Click(object sender, EventArgs e) {
            this.SetTimeLineFromTimeLineObjects();
        }

        private void button_Undo_Click(object sender, EventArgs e) {
            this.Undo();
        }

        private void button_Redo_Click(object sender, EventArgs e) {
            this.Redo();
        }

        /// <summary>
        /// After undoing, focus goes to a button wired to TimeLine_PreviewKeyDown, so further
        /// shortcut keys keep reaching this window.
        /// </summary>
        private void Undo() {
            ((NsAuthor)Owner).swh.Undo();
            this.button_MoveToPrev.Focus();
        }

        private void Redo() {
            ((NsAuthor)Owner).swh.Redo();
            this.button_MoveToPrev.Focus();
        }

        private void menuItem_Copy_Click(object sender, EventArgs e) {
            this.CopySelectedTimeLineObjectAsContentObject();
        }

        /// <summary>
        /// Copies the selected screen's selected blocks as base content objects. When nothing is
        /// selected the clipboard is left untouched.
        /// </summary>
        internal void CopySelectedTimeLineObjectAsContentObject() {
            var list = this.GetSelectedTimeLineObjectList();
            if (list == null || list.Count < 1) return;

            var clipboardList = new List<ContentObjectBase>();
            foreach (var tlObj in list) {
                clipboardList.Add(tlObj.GetContentObject().CopyBaseObject());
            }

            // DataObject に包むと型名が形式として登録される（Mono は包まないと独自の型を置かない）
            Clipboard.SetDataObject(new DataObject(clipboardList));
        }

        /// <summary>
        /// Only the selected screen is searched, so blocks selected elsewhere are not copied.
        /// </summary>
        private List<TimeLineObject> GetSelectedTimeLineObjectList() {
            var result = new List<TimeLineObject>();
            var scrObj = this.GetSelectedScreenTimeLineObject();
            if (scrObj == null) return result;

            foreach (var item in scrObj.tlo) {
                if (item.selected) {
                    result.Add(item);
                }
            }

            return result;
        }

        private void menuItem_Paste_Click(object sender, EventArgs e) {
            this.PasteTimeLineObject();
        }

        /// <summary>
        /// Pastes clipboard content into the last clicked row or block. A row appends at the end,
        /// and a block inserts at its index by appending and then moving the new run there. Items
        /// whose extension does not match the screen type are skipped. One undo step covers the
        /// whole paste. For example, with 4 blocks and block 1 clicked, pasting 2 items appends
        /// them at 4 and 5 and moves them to 1 and 2.
        /// </summary>
        internal void PasteTimeLineObject() {
            IDataObject data = Clipboard.GetDataObject();
            if (data != null && data.GetDataPresent(typeof(List<ContentObjectBase>))) {
                List<ContentObjectBase> list = data.GetData(typeof(List<ContentObjectBase>)) as List<ContentObjectBase>;
                if (list != null && list.Count > 0) {
                    string screenId;
                    int insertPointIndex = -1;
                    int screenIndex = -1;
                    if (lastClickedObject == null) return;
                    string screenType;
                    if (lastClickedObject is TimeLineBackGroundObject) {
                        screenId = ((TimeLineBackGroundObject)lastClickedObject).screenID;
                        screenIndex = ((NsAuthor)Owner).swh.GetScreenTimeLineObjectIndex(screenId);
                        screenType = ((NsAuthor)Owner).swh.screenTimeLineObjs[screenIndex].screenType;
                    } else if (lastClickedObject is TimeLineObject) {
                        var objTl = (TimeLineObject)lastClickedObject;
                        screenId = objTl.screenID;
                        GetScreenTimeLineIndexAndTimeLineIndex(objTl, out screenIndex, out insertPointIndex);
                        screenType = ((NsAuthor)Owner).swh.screenTimeLineObjs[screenIndex].screenType;
                    } else {
                        return;
                    }

                    PushUndoStack(false, true);


                    int insertedItemCount = 0;
                    var scrObj = ((NsAuthor)Owner).swh.screenTimeLineObjs[screenIndex];
                    // The old count is where the first pasted block will land, which is the start
                    // of the run to move.
                    int lastIndex = scrObj.tlo.Count;

                    foreach (var item in list) {
                        var tmp = new ContentObject(item);

                        tmp.screenID = screenId;
                        string extension = Path.GetExtension(tmp.uri);
                        string t = NsExtension.GetScreenType(extension);
                        
                        if (string.Compare(screenType, t, true) == 0) {
                            this.AddTimeLineObject(tmp);
                            insertedItemCount += 1;
                        }
                    }

                    if (insertPointIndex >= 0) {
                        // isPush is false because the undo step was already pushed above.
                        this.MoveTimeLineObject(ref scrObj, lastIndex, insertedItemCount, insertPointIndex, false);
                    }

                    this.main_pict.Refresh();
                }
            }
        }

        /// <summary>
        /// Enables paste on the row menu only when the clipboard content's first item matches the
        /// row's screen type.
        /// </summary>
        private void contextMenu_tlbk_Popup(object sender, EventArgs e) {
            var src = this.contextMenu_tlbk.SourceControl as TimeLineBackGroundObject;
            if (src == null) {
                this.menuItem_tlbk_paste.Enabled = false;
                return;
            }

            IDataObject data = Clipboard.GetDataObject();
            if (data != null && data.GetDataPresent(typeof(List<ContentObjectBase>))) {
                List<ContentObjectBase> list = (List<ContentObjectBase>)data.GetData(typeof(List<ContentObjectBase>));
                if (list != null && list.Count > 0) {
                    if (this.IsMatchScreenType(src.screenID, list[0])) {
                        this.menuItem_tlbk_paste.Enabled = true;
                    } else {
                        this.menuItem_tlbk_paste.Enabled = false;
                    }
                } else {
                    this.menuItem_tlbk_paste.Enabled = false;
                }
            } else {
                this.menuItem_tlbk_paste.Enabled = false;
            }

        }

        /// <summary>
        /// Compares the screen type that the item's extension maps to with the screen's type,
        /// ignoring case. An unknown screen ID returns false.
        /// </summary>
        private bool IsMatchScreenType(string screenId, ContentObjectBase obj) {
            int screenIndex = ((NsAuthor)Owner).swh.GetScreenTimeLineObjectIndex(screenId);
            if (screenIndex < 0) return false;

            string screenType = ((NsAuthor)Owner).swh.screenTimeLineObjs[screenIndex].screenType;
            string extension = Path.GetExtension(obj.uri);
            string localType = NsExtension.GetScreenType(extension);
            if (string.Compare(localType, screenType, true) == 0) {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Shared by the label submenu and the raise-event button menu. It writes the selected
        /// screen's name into the first item's "{name}" placeholder, unchecks every item, then
        /// checks the start or finish item when the screen raises that event type. Items are
        /// matched by their display text.
        /// </summary>
        private void menuItem_scrtlo_raiseEvent_Popup(object sender, EventArgs e) {
            var menu = sender as Menu;
            if (menu == null) return;

            var parentScreenTimeLine = this.GetSelectedScreenTimeLineObject();
            if (parentScreenTimeLine == null) return;


            string name = menu.MenuItems[0].Text;
            name = name.Replace("{name}", parentScreenTimeLine.screenName);

            menu.MenuItems[0].Text = name;
            foreach (MenuItem mi in menu.MenuItems) {
                mi.Checked = false;
            }

            if (parentScreenTimeLine.parentScreenObject.raiseEventList.Count > 0) {
                foreach (MenuItem mi in menu.MenuItems) {
                    if (mi.Text == "コンテンツ開始時" && parentScreenTimeLine.parentScreenObject.getRaiseEvent(ScreenEvent.EventTypes.ContentStarted).Count > 0) {
                        mi.Checked = true;
                    } else if (mi.Text == "コンテンツ終了時" && parentScreenTimeLine.parentScreenObject.getRaiseEvent(ScreenEvent.EventTypes.ContentFinished).Count > 0) {
                        mi.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clicking a checked item removes the screen's raise event. Otherwise it replaces any
        /// existing raise event with one of this type, so a screen raises at most one type at a
        /// time.
        /// </summary>
        private void menuItem_scrtlo_contentStarted_Click(object sender, EventArgs e) {
            var menu = sender as MenuItem;
            if (menu == null) return;

            var tl = this.GetSelectedScreenTimeLineObject();
            if (tl == null) return;

            if (menu.Checked) {
                ClearRaiseEvent(tl.parentScreenObject);
            } else {
                this.SetRaiseEvent(tl.parentScreenObject, ScreenEvent.EventTypes.ContentStarted);
            }
            tl.Refresh();

        }

        private void menuItem_scrtlo_contentFinished_Click(object sender, EventArgs e) {
            var menu = sender as MenuItem;
            if (menu == null) return;

            var tl = this.GetSelectedScreenTimeLineObject();
            if (tl == null) return;

            if (menu.Checked) {
                ClearRaiseEvent(tl.parentScreenObject);
            } else {
                this.SetRaiseEvent(tl.parentScreenObject, ScreenEvent.EventTypes.ContentFinished);
            }
            tl.Refresh();
        }

        /// <summary>
        /// Removes, from every other screen, the wait entries tied to this screen's raise events,
        /// and repaints only screens whose listen icon appears or disappears. The screen's own
        /// raise list is cleared last because the removal reads it.
        /// </summary>
        private void ClearRaiseEvent(ScreenObject obj) {
            var otherTimeLines = this.GetScreenTimeLineObjectList(obj.screenID);
            foreach (var tl in otherTimeLines) {
                var old = (tl.parentScreenObject.waitEventList.Count > 0) ? true : false;

                tl.parentScreenObject.RemoveWaitEvent(obj.raiseEventList, obj.screenID);

                var newData = (tl.parentScreenObject.waitEventList.Count > 0) ? true : false;

                if (newData != old) {
                    tl.Refresh();
                }
            }

            obj.raiseEventList.Clear();
        }

        /// <summary>
        /// Accepts only the start and finish types. Screens that were waiting on this screen are
        /// remembered before the old event is cleared and then linked to the new event, so changing
        /// the event type keeps existing listeners.
        /// </summary>
        private void SetRaiseEvent(ScreenObject obj, ScreenEvent.EventTypes eventType) {
            if (eventType != ScreenEvent.EventTypes.ContentStarted && eventType != ScreenEvent.EventTypes.ContentFinished)
                return;

            var rEvent = new ScreenEvent();
            rEvent.Direction = ScreenEvent.Directions.TheSame;
            rEvent.EventType = eventType;

            var otherTimeLines = this.GetScreenTimeLineObjectList(obj.screenID);

            var targetObjList = new List<ScreenObject>();
            foreach (var tl in otherTimeLines) {
                if (tl.parentScreenObject.getWaitEvent(obj.screenID).Count > 0) {
                    targetObjList.Add(tl.parentScreenObject);
                }
            }

            this.ClearRaiseEvent(obj);

            foreach (var target in targetObjList) {
                target.InsertWaitEvent(rEvent, obj.screenID);
            }

            obj.raiseEventList.Add(rEvent);
        }

        /// <summary>
        /// Rebuilds the listen menu each time it opens: a disabled title, a separator, and one item
        /// per other screen that raises events, listed from the end of the screen list. Each item
        /// is checked when the selected screen already waits on that screen. A disabled "none" item
        /// shows when there are no other screens or none raise events.
        /// </summary>
        private void menuItem_scrtlo_waitEvent_Popup(object sender, EventArgs e) {
            var menu = sender as Menu;
            if (menu == null) return;

            var tl = this.GetSelectedScreenTimeLineObject();
            if (tl == null) return;

            menu.MenuItems.Clear();

            var title = string.Format("▼ \"{0}\" が受け取るイベントを送信するスクリーンの選択", tl.screenName);
            MenuItem title_mi = new MenuItem(title);
            title_mi.Enabled = false;

            MenuItem sep = new MenuItem("-");

            menu.MenuItems.Add(title_mi);
            menu.MenuItems.Add(sep);


            var timeLines = this.GetScreenTimeLineObjectList(tl.screenID);
            if (timeLines.Count < 1) {
                MenuItem nothing_mi = new MenuItem("なし（他のスクリーンがありません。）");
                nothing_mi.Enabled = false;
                menu.MenuItems.Add(nothing_mi);
                return;
            }

            bool somethingExists = false;
            for (int i = timeLines.Count - 1; i >= 0; i--) {
                ScreenTimeLineObject scrTimeLine = timeLines[i];
                if (scrTimeLine.parentScreenObject.raiseEventList.Count > 0) {
                    var item = new MenuItem(scrTimeLine.screenName);
                    if (tl.parentScreenObject.getWaitEvent(scrTimeLine.screenID).Count > 0) {
                        item.Checked = true;
                    }
                    item.Click += this.menuItem_scrtlo_waitEventList_item_Click;
                    menu.MenuItems.Add(item);
                    somethingExists = true;
                }
            }

            if (!somethingExists) {
                MenuItem nothing_mi = new MenuItem("なし（他のスクリーンで \"イベント送信\" を設定してください。）");
                nothing_mi.Enabled = false;
                menu.MenuItems.Add(nothing_mi);
            }

        }

        /// <summary>
        /// Toggles whether the selected screen waits on the clicked screen. With no wait entries
        /// for it, all of that screen's raise events are inserted as waits; otherwise they are
        /// removed. The clicked screen is found by case-insensitive name match, and nothing happens
        /// unless the selected screen's ID parses as an integer.
        /// </summary>
        private void menuItem_scrtlo_waitEventList_item_Click(object sender, EventArgs e) {
            var menu = sender as MenuItem;
            if (menu == null) return;

            var scrTl = this.GetSelectedScreenTimeLineObject();
            if (scrTl == null) return;

            var indexInt = 0;
            if (!int.TryParse(scrTl.screenID, out indexInt)) return;

            var otherScrTlObjList = this.GetScreenTimeLineObjectList(scrTl.screenID);
            ScreenTimeLineObject targetScrTlObj = null;
            foreach (var otherScrTlObj in otherScrTlObjList) {
                if (string.Compare(otherScrTlObj.parentScreenObject.name, menu.Text, true) == 0) {
                    targetScrTlObj = otherScrTlObj;
                    break;
                }
            }
            if (targetScrTlObj == null) return;

            var waitEventList = scrTl.parentScreenObject.getWaitEvent(targetScrTlObj.screenID);
            bool add = (waitEventList.Count < 1) ? true : false;

            var raiseEventList = targetScrTlObj.parentScreenObject.raiseEventList;
            foreach (var raiseEventItem in raiseEventList) {
                if (add) {
                    scrTl.parentScreenObject.InsertWaitEvent(raiseEventItem, targetScrTlObj.screenID);
                } else {
                    scrTl.parentScreenObject.RemoveWaitEvent(raiseEventItem, targetScrTlObj.screenID);
                }
            }

            scrTl.Refresh();
        }

        /// <summary>
        /// Without an excluded ID this returns the owner's list object itself rather than a new
        /// list.
        /// </summary>
        private List<ScreenTimeLineObject> GetScreenTimeLineObjectList() {
            return this.GetScreenTimeLineObjectList(string.Empty);
        }

        /// <summary>
        /// Returns every screen except the one with the given ID, in the owner's order.
        /// </summary>
        private List<ScreenTimeLineObject> GetScreenTimeLineObjectList(string exceptID) {
            var list = ((NsAuthor)Owner).swh.screenTimeLineObjs;
            if (exceptID == string.Empty || exceptID.Length < 1) return list;
            
            var result = new List<ScreenTimeLineObject>();
            foreach (var item in list) {
                if (item.screenID == exceptID) continue;
                result.Add(item);
            }
            return result;
        }

        private void button_raiseEvent_Click(object sender, EventArgs e) {
            var src = sender as Control;
            if (src == null) return;

            // Opens the raise-event menu near the button's bottom-right corner. Its Popup handler
            // fills it from the selected screen.
            this.contextMenu_raiseEventMenu.Show(src, new Point(src.Width - 4, src.Height - 4));
        }

        /// <summary>
        /// A new menu is made on each click, and menuItem_scrtlo_waitEvent_Popup fills it as it
        /// opens.
        /// </summary>
        private void button_listenEvent_Click(object sender, EventArgs e) {
            var src = sender as Control;
            if (src == null) return;

            var popupMenu = new ContextMenu();
            popupMenu.Name = "contextMenu_listenEvent";
            popupMenu.Popup += this.menuItem_scrtlo_waitEvent_Popup;

            popupMenu.Show(src, new Point(src.Width - 4, src.Height - 4));
        }

        /// <summary>
        /// Without force, movie, folder and telop durations are recalculated only when the cached
        /// value is negative.
        /// </summary>
        public void CalculateDuration(TimeLineObject obj) {
            this.CalculateDuration(obj, false);
        }

        #region CalculateDuration(TimeLineObject obj, bool force)
        /// <summary>
        /// 指定したタイムラインオブジェクトの再生時間を計算する
        /// </summary>
        public void CalculateDuration(TimeLineObject obj, bool force) {
            if (obj == null) return;

            if (string.Compare(obj.mediaType, "image", true) == 0) {
                obj.CalculatedDuration = obj.showTime;
                return;
            }

            if (string.Compare(obj.mediaType, "flash", true) == 0) {
                if (!obj.detectPlaying) {
                    obj.CalculatedDuration = obj.showTime;
                } else {
                    obj.CalculatedDuration = -1;
                }
                return;
            }

            if (string.Compare(obj.mediaType, "web", true) == 0) {
                if (obj.showTime <= 0) {
                    obj.CalculatedDuration = -1;
                } else {
                    obj.CalculatedDuration = obj.showTime;
                }
                return;
            }

            if (string.Compare(obj.mediaType, "movie", true) == 0) {
                if (obj.CalculatedDuration < 0 || force) {
                    string path = Path.Combine(((NsAuthor)Owner).Config.DataDir, obj.fileName);
                    obj.CalculatedDuration = GetMovieDuration(path);
                }
                return;
            }

            if (string.Compare(obj.mediaType, "folder", true) == 0) {
                // The folder length is the show time per item times the number of files whose
                // extension maps to the "multi" screen type. For example, 5 s and 3 such files
                // give 15 s, and a missing folder gives 0.
                if (obj.CalculatedDuration < 0 || force) {
                    string path = Path.Combine(((NsAuthor)Owner).Config.DataDir, obj.fileName);
                    DirectoryInfo di = new DirectoryInfo(path);
                    var fiList = di.Exists ? di.GetFiles() : new FileInfo[0];

                    int count = 0;
                    foreach (var fileInFolder in fiList) {
                        string extension = Path.GetExtension(fileInFolder.Name);
                        string t = NsExtension.GetScreenType(extension);

                        if (string.Compare(t, "multi", true) == 0) {
                            count++;
                        }
                    }
                    obj.CalculatedDuration = obj.showTime * count;
                }
                return;
            }

            if (string.Compare(obj.mediaType, "telop", true) == 0) {
                if (obj.CalculatedDuration < 0 || force) {
                    obj.CalculatedDuration = GetTelopDuration(obj);
                }
            }
        }
        #endregion

        /// <summary>
        /// Opens the file as media in a Windows Media Player COM object and returns that media's
        /// duration value.
        /// </summary>
        public double GetMovieDuration(string file) {
            WMPLib.WindowsMediaPlayer player = new WMPLib.WindowsMediaPlayerClass();
            WMPLib.IWMPMedia media = player.newMedia(file);

            return media.duration;
        }

        /// <summary>
        /// Estimates how long a telop takes to scroll. User-defined direction returns the stored
        /// playing duration. Otherwise the whole UTF-8 text is measured in the block's font.
        /// Horizontal scrolling covers the text width plus the screen width, and vertical scrolling
        /// covers the wrapped text height plus the screen height, each step taking one frame. Any
        /// failure or unhandled direction returns 0.
        /// </summary>
        public double GetTelopDuration(TimeLineObject obj) {
            try {


                if (obj == null) return 0;
                if (string.Compare(obj.mediaType, "telop", true) != 0) return 0;
                if (obj.playingDirection == Directions.UserDefine) return obj.playingDuration;

                string path = Path.Combine(((NsAuthor)Owner).Config.DataDir, obj.fileName);

                string value = string.Empty;
                using (StreamReader sr = new StreamReader(path, Encoding.UTF8)) {
                    value = sr.ReadToEnd();
                }
                if (value.Length < 1) return 0;

                int screenIndex;
                int timeLineIndex;
                GetScreenTimeLineIndexAndTimeLineIndex(obj, out screenIndex, out timeLineIndex);
                if (screenIndex < 0) return 0;

                var scrObj = this.GetScreenTimeLineObjectList()[screenIndex];
                if (scrObj == null) return 0;
                bool isFlashGraphics = (scrObj.parentScreenObject.graphicsType == ScreenObject.GraphicsTypes.Flash);
                Size screenSize = new Size(scrObj.parentScreenObject.Width, scrObj.parentScreenObject.Height);
                double frameTime;
                // Automatic timing or Flash graphics use 1/60 s per frame. Otherwise wait is taken
                // as milliseconds per frame; for example, 16 gives 0.016 s.
                if (obj.waitAuto || isFlashGraphics) {
                    const int defaultWait = 60;
                    const double defaultWaitSec = 1 / (double)defaultWait;
                    frameTime = defaultWaitSec;
                } else {
                    frameTime = (double)obj.wait / 1000;
                }

                Bitmap bufBmp = new Bitmap(10, 10);
                Graphics g = Graphics.FromImage(bufBmp);

                FontStyle telopFontStyle = FontStyle.Regular;
                if (obj.bold) {
                    telopFontStyle |= FontStyle.Bold;
                }
                if (obj.italic) {
                    telopFontStyle |= FontStyle.Italic;
                }

                double result = 0;
                Font font = new Font(obj.fontname, obj.fontsize, telopFontStyle);
                if (
                    obj.playingDirection == Directions.LeftToRight ||
                    obj.playingDirection == Directions.RightToLeft ||
                    obj.playingDirection == Directions.TheSame
                    ) {
                    SizeF s1 = g.MeasureString(value, font);
                    // The text moves step pixels per frame across its own width plus the screen.
                    // For example, 1000 px of text on a 1920 px screen with 0.016 s frames and
                    // step 2 gives 2920 × 0.016 / 2 = 23.36 s.
                    result = (s1.Width + screenSize.Width) * frameTime / obj.step;

                } else if (
                    obj.playingDirection == Directions.TopToBottom ||
                    obj.playingDirection == Directions.BottomToTop) {
                    // Vertical measurement wraps the text to the screen width before adding the
                    // screen height.
                    SizeF s1 = g.MeasureString(value, font, screenSize.Width);
                    result = (s1.Height + screenSize.Height) * frameTime / obj.step;
                }

                bufBmp.Dispose();

                return result;
            } catch {
                return 0;
            }
        }

        #region ToolStripイベントメソッド
        /// <summary>
        /// Maps the left and right toolbar items to the prev and next block moves.
        /// </summary>
        private void toolStrip_sequence_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            var src = e.ClickedItem;

            if (string.Compare(src.Name, "toolStripButton_MoveToLeft", true) == 0) {
                this.button_MoveToPrev_Click(src, new EventArgs());
            }
            if (string.Compare(src.Name, "toolStripButton_MoveToRight", true) == 0) {
                this.button_MoveToNext_Click(src, new EventArgs());
            }
        }
        #endregion

        /// <summary>
        /// The duration badges are drawn in the paint handlers, so toggling only needs a repaint.
        /// </summary>
        private void checkBox_showDuration_CheckedChanged(object sender, EventArgs e) {
            this.Refresh();
        }

        #region DragData
        /// <summary>
        /// Payload of an internal block drag: the screen's index and the dragged block indices.
        /// Drop handlers accept it only on the same screen and move the run from the first index,
        /// counting all indices. The constructor guarantees the index list is never null.
        /// </summary>
        public class TimeLineDragData {
            private int _screenTimeLineIndex;
            /// <summary>
            /// Where items are on screen
            /// </summary>
            public int ScreenTimeLineIndex {
                get { return _screenTimeLineIndex; }
                set { _screenTimeLineIndex = value; }
            }

            private List<int> _timeLineIndecsies;
            /// <summary>
            /// Where items are selected on timeline
            /// </summary>
            public List<int> TimeLineIndecsies {
                get { return _timeLineIndecsies; }
                set { _timeLineIndecsies = value; }
            }

            public TimeLineDragData() {
                _timeLineIndecsies = new List<int>();
            }
        }
        #endregion
        #endregion
    }
}
