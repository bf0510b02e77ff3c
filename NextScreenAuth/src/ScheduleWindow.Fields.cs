/*
 * Holds the state of the schedule editing form: the channel lists, mouse and drag flags, undo and
 * copy state, and the designer-created controls. It also provides the constructor and disposal.
 * The constructor builds the controls first and only then patches the month calendar's day format,
 * because the calendar instance must exist before its private field can be read. The Grade
 * property reads the grade from the MDI parent on every access. It therefore works only while the
 * form is hosted as an MDI child of NsAuthor.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor {
	/// <summary>
	/// ScheduleWindow の概要の説明です。
	/// </summary>
	public partial class ScheduleWindow : Form {
		/// <summary>
		/// Starts as null until assigned through AllChannels, which hands out this same list
		/// reference. orgAllChannels is a separate field and is not set here.
		/// </summary>
		private ArrayList allChannels = null;
		private ArrayList orgAllChannels;
		private ArrayList scdBackGround = null;										// スケジュールの色保存配列
		private ArrayList channel;													// カレントチャンネル
		private string dataDirectory;												// スケジュールVBのディレクトリ

		private bool scheduleClickFlag;												// スケジュールをクリックすると立つフラグ
		private bool scheduleSelectedFlag;											// スケジュールのオブジェクトを選択済みだったら立つフラグ

private bool panelDefaultStageDndFlag;
/// <summary>
/// Starts as true, unlike most other flags here, so it is already on before any handler runs.
/// </summary>
private bool pictureBoxDrawFlag = true;
private Point cursorStartPoint;
private Point cursorOffsetPoint;
private bool scheduleChangeSizeFlag;
private Point cursorMouseUpPoint;
/// <summary>
/// Also starts as true before any event handler has run.
/// </summary>
private bool scheduleTimeBoxEventFlag = true;
private UndoInfo undoInfo;													// UNDO用に記録する
private CopyType copyType;													// コピーかカット実施か
private bool usingArrowKey;													// 矢印キーでスケジュールPropertyを変更中のときtrue
private bool undoFlag = true;												// UNDOしたら、NextScreenAuthor.changedFlagをfalseにしない（UNDOから戻れない問題の回避バッドノウハウ）

/// <summary>
/// A zero-sized rectangle at the origin, allocated once with the form.
/// </summary>
private Rectangle emptyMouseRect = new Rectangle(0, 0, 0, 0);

		/// <summary>
		/// NsAuthorの定義を適用
		/// </summary>
		private Ralvanex.NextScreen.NextScreenBasicSpec basicSpec;

		/// <summary>
		/// 1.9.0 back color definition
		/// </summary>
		private Color buttonScheduleDefaultColor = Color.LightGray;
		/// <summary>
		/// Paired with buttonScheduleDefaultColor: LightGray for the default state and Lavender for
		/// the active state.
		/// </summary>
		private Color buttonScheduleActiveColor = Color.Lavender;

		/// <summary>
		/// configへの参照
		/// </summary>
		private Config config;

		/// <summary>
		/// 編集メニューの使用可能状態を保持する変数
		/// </summary> 
		private bool editMenuEnabled;		

		private string _channelDirectory;

		private bool _mouseDownOnTab;
		/// <summary>
		/// Starts at -1, which is below any valid tab index (indexes start at 0), so it means no
		/// tab has been recorded yet.
		/// </summary>
		private int _mouseDownOnTabIndex = -1;

		private Cursor _moveTabCursor;

		private RenameBox _renameBox;
		private int _lastRenameBoxModified;
		/// <summary>
		/// Each window creates its own lock object, so locking on it only serializes code within
		/// this one window.
		/// </summary>
		private object _lockObject = new object();

		private System.ComponentModel.IContainer components;
		private Ralvanex.NextScreen.SelectablePanel selectablePanel_Date;
		private Ralvanex.NextScreen.SelectablePanel selectablePanel_WeekDay;
		private Ralvanex.NextScreen.SelectablePanel selectablePanel_Default;
		private System.Windows.Forms.Panel panel_Week;
		private Ralvanex.NextScreen.SelectableButton selectableButton_Sun;
		private Ralvanex.NextScreen.SelectableButton selectableButton_Sat;
		private Ralvanex.NextScreen.SelectableButton selectableButton_Fri;
		private Ralvanex.NextScreen.SelectableButton selectableButton_Thu;
		private Ralvanex.NextScreen.SelectableButton selectableButton_Wed;
		private Ralvanex.NextScreen.SelectableButton selectableButton_Tue;
		private Ralvanex.NextScreen.SelectableButton selectableButton_Mon;
		private ListView listView1;
		private Panel panel_Header_StageList;
		private Label labelStageList;
		private GroupBox groupBox_StageTime;
		private NumericUpDown numericUpDown_StartHour;
		private NumericUpDown numericUpDown_StartMin;
		private Label label_StartHour;
		private Label label_StartMin;
		private Label label_Start;
		private Label label_End;
		private Label label_EndMin;
		private Label label_EndHour;
		private NumericUpDown numericUpDown_EndMin;
		private NumericUpDown numericUpDown_EndHour;
		private Label label1;
		private ImageList imageList1;
		private GroupBox groupBox_StageFile;
		private Label label_StageFile;
		private GroupBox groupBox_TimePosition;
		private Label label_TimePosition;
		private ContextMenu contextMenu_scdObj;
		private MenuItem menuItem_saparator1;
		private MenuItem menuItem1;
		private Label label2;
		private CheckBox checkBox_defaultStage;
		private ContextMenuStrip contextMenuStrip_Week;
		private MenuItem menuItem_Delete;
		private MenuItem menuItem_Cancel;
		private MenuItem menuItem_Cut;
		private MenuItem menuItem_Copy;
		private MenuItem menuItem_Paste;
		private MenuItem menuItem2;
		private Panel panel_DefaultStageLabel;
		private Panel panel_PropertyLabel;
		private ContextMenuStrip contextMenuStrip_Default;
		private ToolStripMenuItem ToolStripMenuItem_dCopy;
		private ToolStripMenuItem ToolStripMenuItem_dPaste;
		private ContextMenu contextMenu_MonthCalendar;
		private ToolStripMenuItem ToolStripMenuItem_wCopy;
		private ToolStripMenuItem ToolStripMenuItem_wPaste;
		private ToolStripMenuItem ToolStripMenuItem_wDelete;
		private MenuItem menuItem_mcCopy;
		private MenuItem menuItem_mcGoToToday;
		private MenuItem menuItem3;
		private MenuItem menuItem_mcSelectWeek;
		private MenuItem menuItem_mcPaste;
		private MenuItem menuItem_mcSelectMonth;
		private MenuItem menuItem5;
		private MenuItem menuItem_mcDelete;
		private Button button_Export;
		private Button button_RemoveSchedule;
		private Button button_SelectPrevTime;
		private ImageList imageList_button;
		private Button button_SelectNextTime;
		private ToolTip toolTip1;
		private Button button_DefaultSchedule;
		private MonthCalendar monthCalendar1;
		private Panel panel_defaultStage;
		private Button button_Save;
		private Button buttonUpload;
		private Button button_TodaySchedule;
		private Panel panel_LeftButtons;

		private ContextMenu contextMenu_Tab;
		private MenuItem menuItem_Tab_Delete;
		private MenuItem menuItem_Tab_Add;
		private MenuItem menuItem_Tab_Move;
		private MenuItem menuItem_Tab_Rename;

		private System.Windows.Forms.SplitContainer splitContainer_RightRight;
		private System.Windows.Forms.SplitContainer splitContainer_Main;
		private System.Windows.Forms.SplitContainer splitContainer_Right;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.Panel panel_CenterTop;
		private System.Windows.Forms.Panel panel_OparateChannel;
		private System.Windows.Forms.Button button_DeleteChannel;
		private System.Windows.Forms.Button button_AddChannel;
		private System.Windows.Forms.Button button_NewSchedule;
		private System.Windows.Forms.Panel panel_RightButtons;

		/// <summary>
		/// The getter returns the stored ArrayList itself rather than a copy, so changes made by a
		/// caller show up in the form. The setter replaces the reference, and null is allowed.
		/// </summary>
		internal System.Collections.ArrayList AllChannels {
			get {
				return allChannels;
			}
			set {
				allChannels = value;
			}
		}

		/// <summary>
		/// Computed on every read and not cached. If MdiParent is null, reading .grade throws
		/// NullReferenceException. If MdiParent is some other form type, the cast throws
		/// InvalidCastException.
		/// </summary>
		internal Ralvanex.NextScreen.NextScreenDefine.Grades Grade {
			get {
				return ((NsAuthor)(this.MdiParent)).grade;
			}
		}

		public ScheduleWindow() {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Mono は日付セルを文字の行より 1px 低く取り、行制限で曜日と日付を描かないため、その制限を外す
			var dayFormat = typeof(MonthCalendar).GetField("centered_format", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(monthCalendar1) as StringFormat;
			// If the running runtime's MonthCalendar has no such field, or its value is not a
			// StringFormat, dayFormat is null and the calendar is left unchanged. The &= ~ step
			// clears only LineLimit and keeps all other format flags.
			if (dayFormat != null)
				dayFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
		}

		/// <summary>
		/// This is the standard dispose pattern: disposing is true when called through Dispose()
		/// and false when called from the finalizer.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Managed designer components are released only on the explicit path, because other
			// managed objects must not be touched during finalization.
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			// Runs on both paths, so the base form always releases its own resources.
			base.Dispose( disposing );
		}
	}
}
