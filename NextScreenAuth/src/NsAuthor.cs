/*
 * Runs the editor's main window and the process-level work around it. Main refuses to start a
 * second copy of the same executable and runs a chain of startup checks before Application.Run.
 * The Load handler then authenticates the licence, restores the saved window placement, reads the
 * configuration again, starts a helper media player on a background thread, and opens either the
 * startup menu or the schedule window. Three MainMenu objects are swapped on this.Menu as the user
 * moves between the startup, stage-editing and scheduling views. Child forms are created on demand
 * and tracked by public bool flags. Stage saving, change detection against a snapshot, and
 * file-based messaging with the helper player also live here.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using Ralvanex.NextScreen.NextScreenAuthor.Properties;
using Ralvanex.NextScreen;
using static Ralvanex.NextScreen.NextScreenDefine;
using System.Threading;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// Acts as an MDI container. The stage, startup menu, schedule, stage-selection and new-stage
	/// forms become MDI children. The tool, property, library and timeline forms are owned
	/// top-level windows placed in screen coordinates. Many fields are public or internal so that
	/// those forms can read or change them. Within this class, scdWinFlag is the only flag that is
	/// ever set back to false.
	/// </summary>
	public class NsAuthor : System.Windows.Forms.Form
	{
		/// <summary>
		/// Being const, this value is not touched by branding. ReplaceProductName rewrites the
		/// window text and dialogCommonTitle, but CheckBeforeSaveStage and the startup-failure
		/// message in Main still use this unbranded text as their caption.
		/// </summary>
		public const string ProductName = "NextScreen Editor";

		/// <summary>
		/// Win32 PostMessage. In this class it is used solely by CloseSplashWindow to send
		/// WM_DESTROY to the splash window, and that caller ignores the int return value.
		/// </summary>
		[DllImport( "User32.DLL", CharSet = CharSet.Auto )]
		public static extern int PostMessage( IntPtr hWnd, uint Msg, int wParam, int lParam );

		#region 自分自身のウインドウハンドル処理関係
		/// <summary>
		/// 2 is the Win32 WM_DESTROY message number. CloseSplashWindow posts it with zero wParam
		/// and lParam.
		/// </summary>
		private const uint WM_DESTROY = 2;
		/// <summary>
		/// Holds the final answer after SetWindowTitle has combined the TV screen executable probe
		/// with the licence grade. AddTvScreen returns early when it is false, and the Stage menu
		/// popup uses it to show or hide the add-TV item. A grade change therefore takes effect
		/// only after SetWindowTitle runs again.
		/// </summary>
		internal bool TvScreenEnabled
		{
			get { return _tvScreenEnabled; }
			set { _tvScreenEnabled = value; }
		}

		/// <summary>
		/// The lock guards only the read and the write of the reference. LaunchFdMediaPlayer can
		/// assign it from the background thread started in Load while the UI thread reads it in
		/// GetFdMediaPlayerProcess or CloseFdMediaPlayer. Calls made on the returned Process object
		/// run outside the lock. Each use reads the property again, so two consecutive uses can see
		/// different instances.
		/// </summary>
		private Process FdMediaPlayerProc
		{
			get
			{
				Process returnProc;
				lock( _fdMediaPlayerProcLock )
				{
					returnProc = _fdMediaPlayerProc;
				}
				return returnProc;
			}
			set
			{
				lock( _fdMediaPlayerProcLock )
				{
					_fdMediaPlayerProc = value;
				}
			}
		}
		#endregion

		/// <summary>
		/// Stays null until SetConfig or Load assigns it, and Load replaces it with a fresh Config.
		/// Members such as IsContentExistWithoutThumbnail, PreviewStage and the thumbnail methods
		/// read config.DataDir or config.BasicSpec with no null check, so they expect Load to have
		/// run.
		/// </summary>
		private Config config;
		/// <summary>
		/// Each handle below pairs with a flag in the open-flags region. The Show methods create a
		/// form only when its flag is false; otherwise they bring the stored instance forward. A
		/// handle is therefore null until its form is first requested.
		/// </summary>
		public StageWindow swh;
		public StartUpMenu sumh;
		public EditText edtexth;
		public EditWeb edwebh;
		public ToolPalet tph;
		public TimeLine tlh;
		public StageProperty stgPropHnd;
		public ScreenProperty scrPropHnd;
		public LibraryWindow lwh;
		public ImageProperty imgPropHnd;
		public SelectStage selectStageHandle;
		public DialogInputStageName disnHandle;
		public ScheduleWindow scdWinHandle;
		public WebProperty webPropHnd;
		public EditPlainText edPlainTextHnd;
		public TelopProperty telopPropertyHnd;

		/// <summary>
		/// ShowStartUpMenu, ShowStage and ShowSchedule set this to StartUpMenu, EditStage or
		/// SetSchedule. The Move handler reads it so that the owned tool windows follow the main
		/// window only while a stage is being edited.
		/// </summary>
		private Mode mode = Mode.None;

		/// <summary>
		/// Captured at the end of a successful SetWindowTitle, after the version, edition and
		/// branding text have all been applied.
		/// </summary>
		internal string MainWindowBaseTitle;
		/// <summary>
		/// Caption for most dialogs. It starts as the plain product text and becomes the branded
		/// name plus " Editor" when productinfo.txt supplies a name.
		/// </summary>
		internal string dialogCommonTitle = "NextScreen Editor";

		/// <summary>
		/// Last recorded top-left of the main window, in screen coordinates. ShowStage seeds it and
		/// the Move handler updates it after each move while a stage is being edited.
		/// MoveFunctionWindows subtracts the new position from it to get the shift.
		/// </summary>
		private Point mainWindowPoint;

		/// <summary>
		/// ReadExProductInfo fills this line by line from productinfo.txt. If that file is absent,
		/// its fields keep whatever defaults ExProductInfo gives them.
		/// </summary>
		internal ExProductInfo ExProductInfo = new ExProductInfo();

		/// <summary>
		/// Stays null unless Load read about.png from the working directory successfully.
		/// </summary>
		internal Image ExBkImage;

		#region 各フォームオブジェクト本体の参照保持用プロパティ
		internal WindowHandle WindowHnd;
		#endregion

		/// <summary>
		/// Set from the licence check in SetWindowTitle. The switch there turns it into the channel
		/// and destination limits and the edition text.
		/// </summary>
		internal Grades grade;
		/// <summary>
		/// These are the defaults before the licence is read. SetWindowTitle overwrites
		/// maxDestination with the key's amount, and then Free, Express, Standard and Demo force
		/// both limits to 1 and turn multiChannelEdition off. Professional, Enterprise and
		/// Unlimited leave maxChannel as it is, so it stays 10 on the first call.
		/// </summary>
		internal int maxChannel = 10;
		internal int maxDestination = 8;
		internal bool multiChannelEdition = true;
		private bool _tvScreenEnabled = false;
		/// <summary>
		/// Kept between calls so that ShowPptToImageForm reuses the same dialog. It is replaced
		/// only when showing the stored instance throws.
		/// </summary>
		internal PptToImageForm pptToImageForm;
		/// <summary>
		/// The thumbnail builder. Load creates one from the config, and RebuildThumbnail replaces
		/// it with one built for a path list. ShowThumbnailWindow creates one if it is still null.
		/// </summary>
		internal Thumbnail thumbnail;
		/// <summary>
		/// Hover preview form, created lazily by ShowThumbnailWindow. thumbnailFilePath below is
		/// the path whose image the form currently holds, and an empty value makes the next hover
		/// load the image again.
		/// </summary>
		internal ThumbnailForm thumbsForm;
		internal string thumbnailFilePath = string.Empty;
		/// <summary>
		/// The stage or timeline form that was active last. The Edit menu uses its runtime type to
		/// decide whether copy and paste act on screens or on timeline objects. Any other value
		/// leaves both commands disabled.
		/// </summary>
		internal object lastActivateWindow;

        #region 各ファイル、ウィンドウオープンフラグ
        /// <summary>
        /// Each flag records that its form has been created. The Show methods set the flag before
        /// calling ShowDialog, because ShowDialog blocks until the dialog closes. A second request
        /// made in the meantime then brings the existing form forward instead of creating another.
        /// </summary>
        public bool edtextFlag = false;
		public bool stageWinFlag = false;
        public bool libWinFlag = false;
        public bool stgPropWinFlag = false;
        public bool scrPropWinFlag = false;
        public bool timeWinFlag = false;
        public bool startWinFlag = false;
        public bool toolWinFlag = false;
        public bool newStageWinFlag = false;
        public bool stageLoaded = false;
        public bool imgPropWinFlag = false;
		public bool scdWinFlag = false;
		public bool edwebFlag = false;
		public bool webPropWinFlag = false;
		public bool edPlainTextFlag = false;
		public bool telopPropertyFlag = false;
#endregion

		/// <summary>
		/// This class only reads it. While Config is false, the Config menu creates a new
		/// ConfigWindow on each click. Once it is true, the menu activates the stored
		/// WindowHnd.Config instead.
		/// </summary>
		internal UseWindow UseWindowFlag;

		private Process _fdMediaPlayerProc;

		/// <summary>
		/// The cast applies to the 1, so the division is done in floating point and the result is
		/// 0.5. Integer 1 / 2 would give 0.
		/// </summary>
		public double rait = (double) 1 / 2;
		public string currentStageFile;
		public int test = 1;
		/// <summary>
		/// Menu item fields. Items whose Text is "-" are separators. The Quit, About, manual and
		/// licence-key commands exist once per MainMenu, because a MenuItem belongs to one parent
		/// menu at a time. The copies share the same Click handlers.
		/// </summary>
		private MenuItem menuItem_MoveWith;
		private MenuItem menuItem_Sepalator2;
		private MenuItem menuItem_Sepalator10;
		private MenuItem menuItem_Preview;
		private MenuItem menuItem_LisenceKey;
		private MenuItem menuItem_sLisenceKey;
		private MenuItem menuItem_scLisenceKey;
		internal MenuItem menuItem_scChannel;
		private MenuItem menuItem_scChannelConfig;
		private MenuItem menuItem_ShowUploadLog;
		private MenuItem menuItem_OpenLogFolder;
		private MenuItem menuItem10;
		private MenuItem menuItem5;
		private MenuItem menuItem_NewWeb;
		private MenuItem menuItem_Sepalator3;
		private MenuItem menuItem_SetWindowToDefaultPosAndSize;
		private MenuItem menuItem_Upload;
		private MenuItem menuItem11;
		internal MenuItem menuItem_scAddChannel;
		internal MenuItem menuItem_scDeleteChannel;
		private MenuItem menuItem15;
		internal MenuItem menuItem_scMoveChannel;
		private MenuItem menuItem_scRenameChannel;
		private MenuItem menuItem14;
		private MenuItem menuItem_PptToImage;
		private MenuItem menuItem17;
		private MenuItem menuItem_scDeleteChannelConfig;

		/// <summary>
		/// Designer container that owns the three MainMenu objects and the image list. Dispose
		/// releases them through it.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu_EditStage;
		private System.Windows.Forms.MenuItem menuItem_File;
		private System.Windows.Forms.MenuItem menuItem_sQuit;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.MenuItem menuItem_Window;
		private System.Windows.Forms.MenuItem menuItem_Library;
		private System.Windows.Forms.MenuItem menuItem_sHelp;
		private System.Windows.Forms.MenuItem menuItem_AddMovie;
		private System.Windows.Forms.MenuItem menuItem_AddPicture;
		private System.Windows.Forms.MenuItem menuItem_Edit;
		private System.Windows.Forms.MenuItem menuItem_NewTelop;
		private System.Windows.Forms.MenuItem menuItem6;

		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private MenuItem menuItem_OpenStage;
		private MenuItem menuItem16;
		internal MenuItem menuItem_ToolWindow;
		internal MenuItem menuItem_StagePropertyWindow;
		internal MenuItem menuItem_LibraryWindow;
		internal MenuItem menuItem_TimeLineWindow;
		private MenuItem menuItem_sNsManual;
		private MenuItem menuItem_sAbout;
		private MenuItem menuItem25;
		private MenuItem menuItem_SaveStage;
		private ImageList stageTools;
		internal MenuItem menuItem_ScreenPropertyWindow;
		private MenuItem menuItem_AddFlash;
		private MenuItem menuItem_Stage;
		private MenuItem menuItem_AddMultiScreen;
		private MenuItem menuItem_AddTelopScreen;
		private MainMenu mainMenu_StartUp;
		private MenuItem menuItem1;
		private MenuItem menuItem_sFile;
		private MenuItem menuItem2;
		private MenuItem menuItem3;
		private MenuItem menuItem_Quit;
		private MenuItem menuItem_Help;
		private MenuItem menuItem_nsManual;
		private MenuItem menuItem_About;
		internal MainMenu mainMenu_Schedule;
		private MenuItem menuItem_scFile;
		private MenuItem menuItem_scHelp;
		private MenuItem menuItem4;
		private MenuItem menuItem_scQuit;
		private MenuItem menuItem_scNsManual;
		private MenuItem menuItem_separator;
		private MenuItem menuItem_scEdit;
		private MenuItem menuItem_scClose;
		private MenuItem menuItem_separator1;
		private MenuItem menuItem_scAbout;
		private MenuItem menuItem_SaveAs;
		private MenuItem menuItem_CloseStage;
		private MenuItem menuItem_Edit_Undo;
		private MenuItem menuItem_Edit_Redo;
		private MenuItem menuItem13;
		private MenuItem menuItem_Edit_Copy;
		private MenuItem menuItem_Edit_Paste;
		private MenuItem menuItem19;
		private MenuItem menuItem_AddTvScreen;
		private StatusBarPanel statusBarPanel3;
		private MenuItem menuItem_scUndo;
		private MenuItem menuItem_sep;
		private MenuItem menuItem_scCut;
		private MenuItem menuItem_scCopy;
		private MenuItem menuItem_scPaste;
		private MenuItem menuItem_scDelete;
		private MenuItem menuItem_scSelectAll;
		internal MenuItem menuItem_scCalendar;
		private MenuItem menuItem_scGoToday;
		private MenuItem menuItem8;
		private MenuItem menuItem_scCreateSchedule;
		private MenuItem menuItem7;
		private MenuItem menuItem_scCopySchedule;
		private MenuItem menuItem_scPasteSchedule;
		private MenuItem menuItem_scDeleteSchedule;
		private MenuItem menuItem_scSelectWeek;
		private MenuItem menuItem12;
		private MenuItem menuItem_scSelectMonth;
		private MenuItem menuItem_scGoDefault;
		private MenuItem menuItem9;
		private MenuItem menuItem_scSave;
		private MenuItem menuItem_ExportChannelData;
		private MenuItem menuItem_RebuildThumbnail;
		private MenuItem menuItem_Visual;
		private StatusBarPanel statusBarPanel4;
		private MenuItem menuItem_UseGrid;
		private MenuItem menuItem_Config;
		private MenuItem menuItem_sWindow;
		private MenuItem menuItem_sShowStartUpMenu;
		private MenuItem menuItem_sapalator;
		/// <summary>
		/// Created in Load rather than by the designer, so it is not in components and
		/// components.Dispose does not reach it.
		/// </summary>
		private System.Windows.Forms.Timer timer;

		/// <summary>
		/// Private lock object for FdMediaPlayerProc. It is not exposed, so no outside code can
		/// lock on it.
		/// </summary>
		private object _fdMediaPlayerProcLock = new object();

		/// <summary>
		/// Read-only view of config. Apart from Load, SetConfig is the only way to replace it.
		/// </summary>
		public Config Config
		{
			get { return config; }
		}

		public void SetConfig( Config cfg )
		{
			config = cfg;
		}

		internal Point MainWindowPoint
		{
			get { return mainWindowPoint; }
		}

		/// <summary>
		/// Builds only the controls and the two small holder objects. The licence, configuration
		/// and window placement are handled later in Load. Members that use config must therefore
		/// not be called between construction and Load.
		/// </summary>
		public NsAuthor()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.WindowHnd = new WindowHandle();
			this.UseWindowFlag = new UseWindow();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The timer is null until Load starts it, hence the check. It is stopped so that no
			// Tick reaches UpdateCurrentTime while the status bar is being disposed.
			if( timer != null )
			{
				timer.Stop();
			}
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NsAuthor));
			this.mainMenu_EditStage = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem_File = new System.Windows.Forms.MenuItem();
			this.menuItem_OpenStage = new System.Windows.Forms.MenuItem();
			this.menuItem_CloseStage = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuItem_SaveStage = new System.Windows.Forms.MenuItem();
			this.menuItem_SaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem_Quit = new System.Windows.Forms.MenuItem();
			this.menuItem_Edit = new System.Windows.Forms.MenuItem();
			this.menuItem_Edit_Copy = new System.Windows.Forms.MenuItem();
			this.menuItem_Edit_Paste = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.menuItem_Edit_Undo = new System.Windows.Forms.MenuItem();
			this.menuItem_Edit_Redo = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem_Config = new System.Windows.Forms.MenuItem();
			this.menuItem_Visual = new System.Windows.Forms.MenuItem();
			this.menuItem_UseGrid = new System.Windows.Forms.MenuItem();
			this.menuItem_Stage = new System.Windows.Forms.MenuItem();
			this.menuItem_AddMultiScreen = new System.Windows.Forms.MenuItem();
			this.menuItem_AddTelopScreen = new System.Windows.Forms.MenuItem();
			this.menuItem_AddTvScreen = new System.Windows.Forms.MenuItem();
			this.menuItem_Sepalator10 = new System.Windows.Forms.MenuItem();
			this.menuItem_Preview = new System.Windows.Forms.MenuItem();
			this.menuItem_Library = new System.Windows.Forms.MenuItem();
			this.menuItem_AddMovie = new System.Windows.Forms.MenuItem();
			this.menuItem_AddPicture = new System.Windows.Forms.MenuItem();
			this.menuItem_AddFlash = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem_NewTelop = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem_NewWeb = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem_PptToImage = new System.Windows.Forms.MenuItem();
			this.menuItem_RebuildThumbnail = new System.Windows.Forms.MenuItem();
			this.menuItem_Window = new System.Windows.Forms.MenuItem();
			this.menuItem_MoveWith = new System.Windows.Forms.MenuItem();
			this.menuItem_Sepalator2 = new System.Windows.Forms.MenuItem();
			this.menuItem_ToolWindow = new System.Windows.Forms.MenuItem();
			this.menuItem_StagePropertyWindow = new System.Windows.Forms.MenuItem();
			this.menuItem_ScreenPropertyWindow = new System.Windows.Forms.MenuItem();
			this.menuItem_LibraryWindow = new System.Windows.Forms.MenuItem();
			this.menuItem_TimeLineWindow = new System.Windows.Forms.MenuItem();
			this.menuItem_Sepalator3 = new System.Windows.Forms.MenuItem();
			this.menuItem_SetWindowToDefaultPosAndSize = new System.Windows.Forms.MenuItem();
			this.menuItem_Help = new System.Windows.Forms.MenuItem();
			this.menuItem_nsManual = new System.Windows.Forms.MenuItem();
			this.menuItem_sapalator = new System.Windows.Forms.MenuItem();
			this.menuItem_About = new System.Windows.Forms.MenuItem();
			this.menuItem_LisenceKey = new System.Windows.Forms.MenuItem();
			this.menuItem_sHelp = new System.Windows.Forms.MenuItem();
			this.menuItem_sNsManual = new System.Windows.Forms.MenuItem();
			this.menuItem25 = new System.Windows.Forms.MenuItem();
			this.menuItem_sAbout = new System.Windows.Forms.MenuItem();
			this.menuItem_sLisenceKey = new System.Windows.Forms.MenuItem();
			this.menuItem_sQuit = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel4 = new System.Windows.Forms.StatusBarPanel();
			this.stageTools = new System.Windows.Forms.ImageList(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mainMenu_StartUp = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem_sFile = new System.Windows.Forms.MenuItem();
			this.menuItem_sWindow = new System.Windows.Forms.MenuItem();
			this.menuItem_sShowStartUpMenu = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mainMenu_Schedule = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem_scFile = new System.Windows.Forms.MenuItem();
			this.menuItem_scClose = new System.Windows.Forms.MenuItem();
			this.menuItem_separator1 = new System.Windows.Forms.MenuItem();
			this.menuItem_scSave = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem_scQuit = new System.Windows.Forms.MenuItem();
			this.menuItem_scEdit = new System.Windows.Forms.MenuItem();
			this.menuItem_scUndo = new System.Windows.Forms.MenuItem();
			this.menuItem_sep = new System.Windows.Forms.MenuItem();
			this.menuItem_scCut = new System.Windows.Forms.MenuItem();
			this.menuItem_scCopy = new System.Windows.Forms.MenuItem();
			this.menuItem_scPaste = new System.Windows.Forms.MenuItem();
			this.menuItem_scDelete = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem_scSelectAll = new System.Windows.Forms.MenuItem();
			this.menuItem_scCalendar = new System.Windows.Forms.MenuItem();
			this.menuItem_scCreateSchedule = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem_scGoDefault = new System.Windows.Forms.MenuItem();
			this.menuItem_scGoToday = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem_scCopySchedule = new System.Windows.Forms.MenuItem();
			this.menuItem_scPasteSchedule = new System.Windows.Forms.MenuItem();
			this.menuItem_scDeleteSchedule = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem_scSelectWeek = new System.Windows.Forms.MenuItem();
			this.menuItem_scSelectMonth = new System.Windows.Forms.MenuItem();
			this.menuItem_scChannel = new System.Windows.Forms.MenuItem();
			this.menuItem_Upload = new System.Windows.Forms.MenuItem();
			this.menuItem_ExportChannelData = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItem_ShowUploadLog = new System.Windows.Forms.MenuItem();
			this.menuItem_OpenLogFolder = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem_scRenameChannel = new System.Windows.Forms.MenuItem();
			this.menuItem_scMoveChannel = new System.Windows.Forms.MenuItem();
			this.menuItem_scAddChannel = new System.Windows.Forms.MenuItem();
			this.menuItem_scDeleteChannel = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItem_scChannelConfig = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuItem_scDeleteChannelConfig = new System.Windows.Forms.MenuItem();
			this.menuItem_scHelp = new System.Windows.Forms.MenuItem();
			this.menuItem_scNsManual = new System.Windows.Forms.MenuItem();
			this.menuItem_separator = new System.Windows.Forms.MenuItem();
			this.menuItem_scAbout = new System.Windows.Forms.MenuItem();
			this.menuItem_scLisenceKey = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu_EditStage
			// 
			this.mainMenu_EditStage.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_File,
            this.menuItem_Edit,
            this.menuItem_Visual,
            this.menuItem_Stage,
            this.menuItem_Library,
            this.menuItem_Window,
            this.menuItem_Help});
			// 
			// menuItem_File
			// 
			this.menuItem_File.Index = 0;
			this.menuItem_File.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_OpenStage,
            this.menuItem_CloseStage,
            this.menuItem16,
            this.menuItem_SaveStage,
            this.menuItem_SaveAs,
            this.menuItem_Quit});
			this.menuItem_File.Text = "ファイル(&F)";
			// 
			// menuItem_OpenStage
			// 
			this.menuItem_OpenStage.Enabled = false;
			this.menuItem_OpenStage.Index = 0;
			this.menuItem_OpenStage.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuItem_OpenStage.Text = "ステージを開く(&O)....";
			// 
			// menuItem_CloseStage
			// 
			this.menuItem_CloseStage.Index = 1;
			this.menuItem_CloseStage.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
			this.menuItem_CloseStage.Text = "ステージを閉じる(&C)";
			this.menuItem_CloseStage.Click += new System.EventHandler(this.menuItem_CloseStage_Click);
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 2;
			this.menuItem16.Text = "-";
			// 
			// menuItem_SaveStage
			// 
			this.menuItem_SaveStage.Index = 3;
			this.menuItem_SaveStage.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuItem_SaveStage.Text = "ステージの保存(&S)";
			this.menuItem_SaveStage.Click += new System.EventHandler(this.menuItem_SaveStage_Click);
			// 
			// menuItem_SaveAs
			// 
			this.menuItem_SaveAs.Index = 4;
			this.menuItem_SaveAs.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftS;
			this.menuItem_SaveAs.Text = "ステージを別名で保存(&A)....";
			this.menuItem_SaveAs.Click += new System.EventHandler(this.menuItem_SaveAs_Click);
			// 
			// menuItem_Quit
			// 
			this.menuItem_Quit.Index = 5;
			this.menuItem_Quit.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
			this.menuItem_Quit.Text = "終了(&X)";
			this.menuItem_Quit.Click += new System.EventHandler(this.menuItem_Quit_Click);
			// 
			// menuItem_Edit
			// 
			this.menuItem_Edit.Index = 1;
			this.menuItem_Edit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Edit_Copy,
            this.menuItem_Edit_Paste,
            this.menuItem19,
            this.menuItem_Edit_Undo,
            this.menuItem_Edit_Redo,
            this.menuItem13,
            this.menuItem_Config});
			this.menuItem_Edit.Text = "編集(&E)";
			this.menuItem_Edit.Popup += new System.EventHandler(this.menuItem_Edit_Popup);
			// 
			// menuItem_Edit_Copy
			// 
			this.menuItem_Edit_Copy.Index = 0;
			this.menuItem_Edit_Copy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuItem_Edit_Copy.Text = "コピー(&C)";
			this.menuItem_Edit_Copy.Click += new System.EventHandler(this.menuItem_Edit_Copy_Click);
			// 
			// menuItem_Edit_Paste
			// 
			this.menuItem_Edit_Paste.Index = 1;
			this.menuItem_Edit_Paste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.menuItem_Edit_Paste.Text = "貼り付け(&P)";
			this.menuItem_Edit_Paste.Click += new System.EventHandler(this.menuItem_Edit_Paste_Click);
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 2;
			this.menuItem19.Text = "-";
			// 
			// menuItem_Edit_Undo
			// 
			this.menuItem_Edit_Undo.Index = 3;
			this.menuItem_Edit_Undo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.menuItem_Edit_Undo.Text = "元に戻す(&U)";
			this.menuItem_Edit_Undo.Click += new System.EventHandler(this.menuItem_Edit_Undo_Click);
			// 
			// menuItem_Edit_Redo
			// 
			this.menuItem_Edit_Redo.Index = 4;
			this.menuItem_Edit_Redo.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
			this.menuItem_Edit_Redo.Text = "やり直し(&R)";
			this.menuItem_Edit_Redo.Click += new System.EventHandler(this.menuItem_Edit_Redo_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 5;
			this.menuItem13.Text = "-";
			// 
			// menuItem_Config
			// 
			this.menuItem_Config.Index = 6;
			this.menuItem_Config.Text = "設定...";
			this.menuItem_Config.Click += new System.EventHandler(this.menuItem_Config_Click);
			// 
			// menuItem_Visual
			// 
			this.menuItem_Visual.Index = 2;
			this.menuItem_Visual.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_UseGrid});
			this.menuItem_Visual.Text = "表示(&V)";
			// 
			// menuItem_UseGrid
			// 
			this.menuItem_UseGrid.Index = 0;
			this.menuItem_UseGrid.Text = "グリッドを表示";
			this.menuItem_UseGrid.Click += new System.EventHandler(this.menuItem_UseGrid_Click);
			// 
			// menuItem_Stage
			// 
			this.menuItem_Stage.Index = 3;
			this.menuItem_Stage.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_AddMultiScreen,
            this.menuItem_AddTelopScreen,
            this.menuItem_AddTvScreen,
            this.menuItem_Sepalator10,
            this.menuItem_Preview});
			this.menuItem_Stage.Text = "ステージ(&S)";
			this.menuItem_Stage.Popup += new System.EventHandler(this.menuItem_Stage_Popup);
			// 
			// menuItem_AddMultiScreen
			// 
			this.menuItem_AddMultiScreen.Index = 0;
			this.menuItem_AddMultiScreen.Text = "マルチメディアスクリーンの追加(&M)";
			this.menuItem_AddMultiScreen.Click += new System.EventHandler(this.menuItem_AddMultiScreen_Click);
			// 
			// menuItem_AddTelopScreen
			// 
			this.menuItem_AddTelopScreen.Index = 1;
			this.menuItem_AddTelopScreen.Text = "テロップスクリーンの追加(&T)";
			this.menuItem_AddTelopScreen.Click += new System.EventHandler(this.menuItem_AddTelopScreen_Click);
			// 
			// menuItem_AddTvScreen
			// 
			this.menuItem_AddTvScreen.Index = 2;
			this.menuItem_AddTvScreen.Text = "TVスクリーンの追加(&V)";
			this.menuItem_AddTvScreen.Click += new System.EventHandler(this.menuItem_AddTvScreen_Click);
			// 
			// menuItem_Sepalator10
			// 
			this.menuItem_Sepalator10.Index = 3;
			this.menuItem_Sepalator10.Text = "-";
			// 
			// menuItem_Preview
			// 
			this.menuItem_Preview.Index = 4;
			this.menuItem_Preview.Text = "プレビュー(&P)....";
			this.menuItem_Preview.Click += new System.EventHandler(this.PreviewStage);
			// 
			// menuItem_Library
			// 
			this.menuItem_Library.Index = 4;
			this.menuItem_Library.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_AddMovie,
            this.menuItem_AddPicture,
            this.menuItem_AddFlash,
            this.menuItem6,
            this.menuItem_NewTelop,
            this.menuItem5,
            this.menuItem_NewWeb,
            this.menuItem14,
            this.menuItem_PptToImage,
            this.menuItem_RebuildThumbnail});
			this.menuItem_Library.Text = "ライブラリ(&L)";
			this.menuItem_Library.Popup += new System.EventHandler(this.menuItem_Library_Popup);
			// 
			// menuItem_AddMovie
			// 
			this.menuItem_AddMovie.Index = 0;
			this.menuItem_AddMovie.Text = "動画を追加(&M)....";
			this.menuItem_AddMovie.Click += new System.EventHandler(this.menuItem_AddMovie_Click);
			// 
			// menuItem_AddPicture
			// 
			this.menuItem_AddPicture.Index = 1;
			this.menuItem_AddPicture.Text = "静止画を追加(&I)....";
			this.menuItem_AddPicture.Click += new System.EventHandler(this.menuItem_AddPicture_Click);
			// 
			// menuItem_AddFlash
			// 
			this.menuItem_AddFlash.Index = 2;
			this.menuItem_AddFlash.Text = "フラッシュを追加(&F)....";
			this.menuItem_AddFlash.Click += new System.EventHandler(this.menuItem_AddFlash_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 3;
			this.menuItem6.Text = "-";
			// 
			// menuItem_NewTelop
			// 
			this.menuItem_NewTelop.Index = 4;
			this.menuItem_NewTelop.Text = "新規テロップ(&T)....";
			this.menuItem_NewTelop.Click += new System.EventHandler(this.menuItem_NewTelop_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "-";
			// 
			// menuItem_NewWeb
			// 
			this.menuItem_NewWeb.Index = 6;
			this.menuItem_NewWeb.Text = "新規Web(&U)....";
			this.menuItem_NewWeb.Click += new System.EventHandler(this.menuItem_NewWeb_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 7;
			this.menuItem14.Text = "-";
			// 
			// menuItem_PptToImage
			// 
			this.menuItem_PptToImage.Index = 8;
			this.menuItem_PptToImage.Text = "PowerPointファイルを変換(&P)...";
			this.menuItem_PptToImage.Click += new System.EventHandler(this.ShowPptToImageForm);
			// 
			// menuItem_RebuildThumbnail
			// 
			this.menuItem_RebuildThumbnail.Index = 9;
			this.menuItem_RebuildThumbnail.Text = "サムネールの作成(&T)....";
			this.menuItem_RebuildThumbnail.Click += new System.EventHandler(this.menuItem_RebuildThumbnail_Click);
			// 
			// menuItem_Window
			// 
			this.menuItem_Window.Index = 5;
			this.menuItem_Window.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_MoveWith,
            this.menuItem_Sepalator2,
            this.menuItem_ToolWindow,
            this.menuItem_StagePropertyWindow,
            this.menuItem_ScreenPropertyWindow,
            this.menuItem_LibraryWindow,
            this.menuItem_TimeLineWindow,
            this.menuItem_Sepalator3,
            this.menuItem_SetWindowToDefaultPosAndSize});
			this.menuItem_Window.Text = "ウィンドウ(&W)";
			// 
			// menuItem_MoveWith
			// 
			this.menuItem_MoveWith.Checked = true;
			this.menuItem_MoveWith.Index = 0;
			this.menuItem_MoveWith.Text = "メインウィンドウの移動に合わせる";
			this.menuItem_MoveWith.Click += new System.EventHandler(this.menuItem_MoveWith_Click);
			// 
			// menuItem_Sepalator2
			// 
			this.menuItem_Sepalator2.Index = 1;
			this.menuItem_Sepalator2.Text = "-";
			// 
			// menuItem_ToolWindow
			// 
			this.menuItem_ToolWindow.Checked = true;
			this.menuItem_ToolWindow.Index = 2;
			this.menuItem_ToolWindow.Text = "ツール";
			this.menuItem_ToolWindow.Click += new System.EventHandler(this.menuItem_ToolWindow_Click);
			// 
			// menuItem_StagePropertyWindow
			// 
			this.menuItem_StagePropertyWindow.Checked = true;
			this.menuItem_StagePropertyWindow.Index = 3;
			this.menuItem_StagePropertyWindow.Text = "ステージのプロパティー";
			this.menuItem_StagePropertyWindow.Click += new System.EventHandler(this.menuItem_StagePropertyWindow_Click);
			// 
			// menuItem_ScreenPropertyWindow
			// 
			this.menuItem_ScreenPropertyWindow.Checked = true;
			this.menuItem_ScreenPropertyWindow.Index = 4;
			this.menuItem_ScreenPropertyWindow.Text = "スクリーンのプロパティー";
			this.menuItem_ScreenPropertyWindow.Click += new System.EventHandler(this.menuItem_ScreenPropertyWindow_Click);
			// 
			// menuItem_LibraryWindow
			// 
			this.menuItem_LibraryWindow.Checked = true;
			this.menuItem_LibraryWindow.Index = 5;
			this.menuItem_LibraryWindow.Text = "ライブラリ";
			this.menuItem_LibraryWindow.Click += new System.EventHandler(this.menuItem_LibraryWindow_Click);
			// 
			// menuItem_TimeLineWindow
			// 
			this.menuItem_TimeLineWindow.Checked = true;
			this.menuItem_TimeLineWindow.Index = 6;
			this.menuItem_TimeLineWindow.Text = "シーケンス";
			this.menuItem_TimeLineWindow.Click += new System.EventHandler(this.menuItem_TimeLineWindow_Click);
			// 
			// menuItem_Sepalator3
			// 
			this.menuItem_Sepalator3.Index = 7;
			this.menuItem_Sepalator3.Text = "-";
			// 
			// menuItem_SetWindowToDefaultPosAndSize
			// 
			this.menuItem_SetWindowToDefaultPosAndSize.Index = 8;
			this.menuItem_SetWindowToDefaultPosAndSize.Text = "ウィンドウを初期位置・サイズにする(&D)";
			this.menuItem_SetWindowToDefaultPosAndSize.Click += new System.EventHandler(this.menuItem_SetWindowToDefaultPosAndSize_Click);
			// 
			// menuItem_Help
			// 
			this.menuItem_Help.Index = 6;
			this.menuItem_Help.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_nsManual,
            this.menuItem_sapalator,
            this.menuItem_About,
            this.menuItem_LisenceKey});
			this.menuItem_Help.Text = "ヘルプ(&H)";
			this.menuItem_Help.Popup += new System.EventHandler(this.menuItem_Help_Popup);
			// 
			// menuItem_nsManual
			// 
			this.menuItem_nsManual.Index = 0;
			this.menuItem_nsManual.Text = "NextScreenのマニュアルを見る(&M)....";
			this.menuItem_nsManual.Click += new System.EventHandler(this.ShowManual);
			// 
			// menuItem_sapalator
			// 
			this.menuItem_sapalator.Index = 1;
			this.menuItem_sapalator.Text = "-";
			// 
			// menuItem_About
			// 
			this.menuItem_About.Index = 2;
			this.menuItem_About.Text = "NextScreen Editor のバージョン情報(&A)....";
			this.menuItem_About.Click += new System.EventHandler(this.menuItem_About_Click);
			// 
			// menuItem_LisenceKey
			// 
			this.menuItem_LisenceKey.Enabled = false;
			this.menuItem_LisenceKey.Index = 3;
			this.menuItem_LisenceKey.Text = "ライセンスキーの入力(&L)....";
			this.menuItem_LisenceKey.Click += new System.EventHandler(this.ShowInputLisenceKey);
			// 
			// menuItem_sHelp
			// 
			this.menuItem_sHelp.Index = 2;
			this.menuItem_sHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_sNsManual,
            this.menuItem25,
            this.menuItem_sAbout,
            this.menuItem_sLisenceKey});
			this.menuItem_sHelp.Text = "ヘルプ(&H)";
			this.menuItem_sHelp.Popup += new System.EventHandler(this.menuItem_sHelp_Popup);
			// 
			// menuItem_sNsManual
			// 
			this.menuItem_sNsManual.Index = 0;
			this.menuItem_sNsManual.Text = "NextScreenのマニュアルを見る(&M)....";
			this.menuItem_sNsManual.Click += new System.EventHandler(this.ShowManual);
			// 
			// menuItem25
			// 
			this.menuItem25.Index = 1;
			this.menuItem25.Text = "-";
			// 
			// menuItem_sAbout
			// 
			this.menuItem_sAbout.Index = 2;
			this.menuItem_sAbout.Text = "NextScreen Editor のバージョン情報(&A)....";
			this.menuItem_sAbout.Click += new System.EventHandler(this.menuItem_About_Click);
			// 
			// menuItem_sLisenceKey
			// 
			this.menuItem_sLisenceKey.Index = 3;
			this.menuItem_sLisenceKey.Text = "ライセンスキーの入力(&L)....";
			this.menuItem_sLisenceKey.Click += new System.EventHandler(this.ShowInputLisenceKey);
			// 
			// menuItem_sQuit
			// 
			this.menuItem_sQuit.Index = 0;
			this.menuItem_sQuit.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
			this.menuItem_sQuit.Text = "終了(&X)";
			this.menuItem_sQuit.Click += new System.EventHandler(this.menuItem_Quit_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 691);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel1,
            this.statusBarPanel2,
            this.statusBarPanel3,
            this.statusBarPanel4});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(1016, 22);
			this.statusBar1.TabIndex = 1;
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanel1.Name = "statusBarPanel1";
			this.statusBarPanel1.ToolTipText = "拡大縮小率";
			this.statusBarPanel1.Width = 10;
			// 
			// statusBarPanel2
			// 
			this.statusBarPanel2.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanel2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanel2.Name = "statusBarPanel2";
			this.statusBarPanel2.Width = 857;
			// 
			// statusBarPanel3
			// 
			this.statusBarPanel3.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanel3.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanel3.MinWidth = 20;
			this.statusBarPanel3.Name = "statusBarPanel3";
			this.statusBarPanel3.Text = "0000/00/00 00:00:00";
			this.statusBarPanel3.Width = 122;
			// 
			// statusBarPanel4
			// 
			this.statusBarPanel4.Name = "statusBarPanel4";
			this.statusBarPanel4.Width = 10;
			// 
			// stageTools
			// 
			this.stageTools.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("stageTools.ImageStream")));
			this.stageTools.TransparentColor = System.Drawing.Color.Transparent;
			this.stageTools.Images.SetKeyName(0, "");
			//
			// StartUp Menu
			//
			this.menuItem1.Index = -1;
			this.menuItem1.Text = "ファイル";
			this.menuItem2.Index = -1;
			this.menuItem2.Text = "";
			this.mainMenu_StartUp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.menuItem_sFile, this.menuItem_sWindow, this.menuItem_sHelp
			});
			// 
			// menuItem_sFile
			// 
			this.menuItem_sFile.Index = 0;
			this.menuItem_sFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.menuItem_sQuit});
			this.menuItem_sFile.Text = "ファイル(&F)";
			// 
			// menuItem_sWindow
			// 
			this.menuItem_sWindow.Index = 1;
			this.menuItem_sWindow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.menuItem_sShowStartUpMenu});
			this.menuItem_sWindow.Text = "ウィンドウ(&W)";
			// 
			// menuItem_sShowStartUpMenu
			// 
			this.menuItem_sShowStartUpMenu.Index = 0;
			this.menuItem_sShowStartUpMenu.Text = "スタートアップメニューを表示する(&M)";
			this.menuItem_sShowStartUpMenu.Click += new System.EventHandler(this.menuItem_sShowStartUpMenu_Click);
			this.menuItem3.Index = -1;
			this.menuItem3.Text = "";
			this.mainMenu_Schedule.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.menuItem_scFile, this.menuItem_scEdit, this.menuItem_scCalendar, this.menuItem_scChannel,
				this.menuItem_scHelp
			});
			// 
			// menuItem_scFile
			// 
			this.menuItem_scFile.Index = 0;
			this.menuItem_scFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.menuItem_scClose, this.menuItem_separator1, this.menuItem_scSave, this.menuItem9,
				this.menuItem_scQuit
			});
			this.menuItem_scFile.Text = "ファイル(&F)";
			// 
			// menuItem_scClose
			// 
			this.menuItem_scClose.Index = 0;
			this.menuItem_scClose.Text = "スケジュールを閉じる(&C)";
			this.menuItem_scClose.Click += new System.EventHandler(this.menuItem_scClose_Click);
			// 
			// menuItem_separator1
			// 
			this.menuItem_separator1.Index = 1;
			this.menuItem_separator1.Text = "-";
			// 
			// menuItem_scSave
			// 
			this.menuItem_scSave.Index = 2;
			this.menuItem_scSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuItem_scSave.Text = "スケジュールを保存(&S)";
			this.menuItem_scSave.Click += new System.EventHandler(this.menuItem_scSave_Click);
			this.menuItem9.Index = 3;
			this.menuItem9.Text = "-";
			// 
			// menuItem_scQuit
			// 
			this.menuItem_scQuit.Index = 4;
			this.menuItem_scQuit.Text = "終了(&X)";
			this.menuItem_scQuit.Click += new System.EventHandler(this.menuItem_scQuit_Click);
			// 
			// menuItem_scEdit
			// 
			this.menuItem_scEdit.Index = 1;
			this.menuItem_scEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.menuItem_scUndo, this.menuItem_sep, this.menuItem_scCut, this.menuItem_scCopy,
				this.menuItem_scPaste, this.menuItem_scDelete, this.menuItem4, this.menuItem_scSelectAll
			});
			this.menuItem_scEdit.Text = "編集(&E)";
			this.menuItem_scEdit.Popup += new System.EventHandler(this.menuItem_scEdit_Popup);
			// 
			// menuItem_scUndo
			// 
			this.menuItem_scUndo.Enabled = false;
			this.menuItem_scUndo.Index = 0;
			this.menuItem_scUndo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.menuItem_scUndo.Text = "元に戻す(&U)";
			this.menuItem_scUndo.Click += new System.EventHandler(this.menuItem_scUndo_Click);
			// 
			// menuItem_sep
			// 
			this.menuItem_sep.Index = 1;
			this.menuItem_sep.Text = "-";
			// 
			// menuItem_scCut
			// 
			this.menuItem_scCut.Index = 2;
			this.menuItem_scCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuItem_scCut.Text = "切り取り(&T)";
			this.menuItem_scCut.Click += new System.EventHandler(this.menuItem_scCut_Click);
			// 
			// menuItem_scCopy
			// 
			this.menuItem_scCopy.Index = 3;
			this.menuItem_scCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuItem_scCopy.Text = "コピー(&C)";
			this.menuItem_scCopy.Click += new System.EventHandler(this.menuItem_scCopy_Click);
			// 
			// menuItem_scPaste
			// 
			this.menuItem_scPaste.Index = 4;
			this.menuItem_scPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.menuItem_scPaste.Text = "貼り付け(&P)";
			this.menuItem_scPaste.Click += new System.EventHandler(this.menuItem_scPaste_Click);
			// 
			// menuItem_scDelete
			// 
			this.menuItem_scDelete.Index = 5;
			this.menuItem_scDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.menuItem_scDelete.Text = "削除(&D)";
			this.menuItem_scDelete.Click += new System.EventHandler(this.menuItem_scDelete_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 6;
			this.menuItem4.Text = "-";
			// 
			// menuItem_scSelectAll
			// 
			this.menuItem_scSelectAll.Index = 7;
			this.menuItem_scSelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.menuItem_scSelectAll.Text = "すべて選択(&A)";
			this.menuItem_scSelectAll.Click += new System.EventHandler(this.menuItem_scSelectAll_Click);
			// 
			// menuItem_scCalendar
			// 
			this.menuItem_scCalendar.Index = 2;
			this.menuItem_scCalendar.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.menuItem_scCreateSchedule, this.menuItem8, this.menuItem_scGoDefault, this.menuItem_scGoToday,
				this.menuItem7, this.menuItem_scCopySchedule, this.menuItem_scPasteSchedule,
				this.menuItem_scDeleteSchedule, this.menuItem12, this.menuItem_scSelectWeek,
				this.menuItem_scSelectMonth
			});
			this.menuItem_scCalendar.Text = "カレンダー(&C)";
			this.menuItem_scCalendar.Popup += new System.EventHandler(this.menuItem_scCalendar_Popup);
			// 
			// menuItem_scCreateSchedule
			// 
			this.menuItem_scCreateSchedule.Index = 0;
			this.menuItem_scCreateSchedule.Text = "スケジュールの新規作成(&N)";
			this.menuItem_scCreateSchedule.Click += new System.EventHandler(this.menuItem_scCreateSchedule_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 1;
			this.menuItem8.Text = "-";
			// 
			// menuItem_scGoDefault
			// 
			this.menuItem_scGoDefault.Index = 2;
			this.menuItem_scGoDefault.Text = "デフォルトのスケジュールを表示(&H)";
			this.menuItem_scGoDefault.Click += new System.EventHandler(this.menuItem_scGoDefault_Click);
			// 
			// menuItem_scGoToday
			// 
			this.menuItem_scGoToday.Index = 3;
			this.menuItem_scGoToday.Text = "今日のスケジュールを表示(&G)";
			this.menuItem_scGoToday.Click += new System.EventHandler(this.menuItem_scGoToday_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 4;
			this.menuItem7.Text = "-";
			// 
			// menuItem_scCopySchedule
			// 
			this.menuItem_scCopySchedule.Index = 5;
			this.menuItem_scCopySchedule.Text = "スケジュールをコピー(&C)";
			this.menuItem_scCopySchedule.Click += new System.EventHandler(this.menuItem_scCopySchedule_Click);
			// 
			// menuItem_scPasteSchedule
			// 
			this.menuItem_scPasteSchedule.Index = 6;
			this.menuItem_scPasteSchedule.Text = "スケジュールを貼り付け(&P)";
			this.menuItem_scPasteSchedule.Click += new System.EventHandler(this.menuItem_scPasteSchedule_Click);
			// 
			// menuItem_scDeleteSchedule
			// 
			this.menuItem_scDeleteSchedule.Index = 7;
			this.menuItem_scDeleteSchedule.Text = "スケジュールを削除(&D)";
			this.menuItem_scDeleteSchedule.Click += new System.EventHandler(this.menuItem_scDeleteSchedule_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 8;
			this.menuItem12.Text = "-";
			// 
			// menuItem_scSelectWeek
			// 
			this.menuItem_scSelectWeek.Index = 9;
			this.menuItem_scSelectWeek.Text = "週を選択(&W)";
			this.menuItem_scSelectWeek.Click += new System.EventHandler(this.menuItem_scSelectWeek_Click);
			// 
			// menuItem_scSelectMonth
			// 
			this.menuItem_scSelectMonth.Index = 10;
			this.menuItem_scSelectMonth.Text = "月を選択(&M)";
			this.menuItem_scSelectMonth.Click += new System.EventHandler(this.menuItem_scSelectMonth_Click);
			// 
			// menuItem_scChannel
			// 
			this.menuItem_scChannel.Index = 3;
			this.menuItem_scChannel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.menuItem_Upload, this.menuItem_ExportChannelData, this.menuItem11,
				this.menuItem_ShowUploadLog, this.menuItem_OpenLogFolder, this.menuItem10,
				this.menuItem_scRenameChannel, this.menuItem_scMoveChannel, this.menuItem_scAddChannel,
				this.menuItem_scDeleteChannel, this.menuItem15, this.menuItem_scChannelConfig, this.menuItem17,
				this.menuItem_scDeleteChannelConfig
			});
			this.menuItem_scChannel.Text = "チャネル(&N)";
			// 
			// menuItem_Upload
			// 
			this.menuItem_Upload.Index = 0;
			this.menuItem_Upload.Text = "アップロード(&U)";
			this.menuItem_Upload.Click += new System.EventHandler(this.menuItem_Upload_Click);
			// 
			// menuItem_ExportChannelData
			// 
			this.menuItem_ExportChannelData.Index = 1;
			this.menuItem_ExportChannelData.Text = "チャネルデータの出力(&O)";
			this.menuItem_ExportChannelData.Click += new System.EventHandler(this.menuItem_ExportChannelData_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 2;
			this.menuItem11.Text = "-";
			// 
			// menuItem_ShowUploadLog
			// 
			this.menuItem_ShowUploadLog.Index = 3;
			this.menuItem_ShowUploadLog.Text = "アップロードログの表示(&L)....";
			this.menuItem_ShowUploadLog.Click += new System.EventHandler(this.menuItem_ShowUploadLog_Click);
			// 
			// menuItem_OpenLogFolder
			// 
			this.menuItem_OpenLogFolder.Index = 4;
			this.menuItem_OpenLogFolder.Text = "ログフォルダを開く(&O)....";
			this.menuItem_OpenLogFolder.Click += new System.EventHandler(this.menuItem_OpenLogFolder_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 5;
			this.menuItem10.Text = "-";
			// 
			// menuItem_scRenameChannel
			// 
			this.menuItem_scRenameChannel.Index = 6;
			this.menuItem_scRenameChannel.Text = "チャネルの名前変更(&R)....";
			this.menuItem_scRenameChannel.Click += new System.EventHandler(this.menuItem_scRenameChannel_Click);
			// 
			// menuItem_scMoveChannel
			// 
			this.menuItem_scMoveChannel.Index = 7;
			this.menuItem_scMoveChannel.Text = "チャネルの移動(&M)....";
			this.menuItem_scMoveChannel.Click += new System.EventHandler(this.menuItem_scMoveChannel_Click);
			// 
			// menuItem_scAddChannel
			// 
			this.menuItem_scAddChannel.Index = 8;
			this.menuItem_scAddChannel.Text = "チャネルの追加(&A)";
			this.menuItem_scAddChannel.Click += new System.EventHandler(this.menuItem_scAddChannel_Click);
			// 
			// menuItem_scDeleteChannel
			// 
			this.menuItem_scDeleteChannel.Index = 9;
			this.menuItem_scDeleteChannel.Text = "チャネルの削除(&D)....";
			this.menuItem_scDeleteChannel.Click += new System.EventHandler(this.menuItem_scDeleteChannel_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 10;
			this.menuItem15.Text = "-";
			// 
			// menuItem_scChannelConfig
			// 
			this.menuItem_scChannelConfig.Index = 11;
			this.menuItem_scChannelConfig.Text = "チャネルの設定(&C)";
			this.menuItem_scChannelConfig.Click += new System.EventHandler(this.menuItem_scChannelConfig_Click);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 12;
			this.menuItem17.Text = "-";
			// 
			// menuItem_scDeleteChannelConfig
			// 
			this.menuItem_scDeleteChannelConfig.Index = 13;
			this.menuItem_scDeleteChannelConfig.Text = "チャネル設定の削除....";
			this.menuItem_scDeleteChannelConfig.Click += new System.EventHandler(this.menuItem_scDeleteChannelConfig_Click);
			// 
			// menuItem_scHelp
			// 
			this.menuItem_scHelp.Index = 4;
			this.menuItem_scHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.menuItem_scNsManual, this.menuItem_separator, this.menuItem_scAbout, this.menuItem_scLisenceKey
			});
			this.menuItem_scHelp.Text = "ヘルプ(&H)";
			this.menuItem_scHelp.Popup += new System.EventHandler(this.menuItem_scHelp_Popup);
			// 
			// menuItem_scNsManual
			// 
			this.menuItem_scNsManual.Index = 0;
			this.menuItem_scNsManual.Text = "NextScreenのマニュアルを見る(&M)....";
			this.menuItem_scNsManual.Click += new System.EventHandler(this.ShowManual);
			// 
			// menuItem_separator
			// 
			this.menuItem_separator.Index = 1;
			this.menuItem_separator.Text = "-";
			// 
			// menuItem_scAbout
			// 
			this.menuItem_scAbout.Index = 2;
			this.menuItem_scAbout.Text = "NextScreen Editorのバージョン情報(&A)....";
			this.menuItem_scAbout.Click += new System.EventHandler(this.menuItem_scAbout_Click);
			// 
			// menuItem_scLisenceKey
			// 
			this.menuItem_scLisenceKey.Enabled = false;
			this.menuItem_scLisenceKey.Index = 3;
			this.menuItem_scLisenceKey.Text = "ライセンスキーの入力(&L)....";
			this.menuItem_scLisenceKey.Click += new System.EventHandler(this.ShowInputLisenceKey);
			// 
			// NsAuthor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(1016, 713);
			this.Controls.Add(this.statusBar1);
			this.DoubleBuffered = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.Menu = this.mainMenu_StartUp;
			this.Name = "NsAuthor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = ProductName;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NsAuthor_FormClosing);
			this.Load += new System.EventHandler(this.nvAuthor_Load);
            this.Shown += new System.EventHandler(this.NsAuthor_Shown);
			this.Move += new System.EventHandler(this.nvAuthor_Move);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			IntPtr hWnd;
			string message;

			// 既に起動している場合は、このアプリを起動しない
			if( IsEditorStarted( out hWnd ) )
			{
				// The message and caption use Application.ProductName from the assembly metadata,
				// not the ProductName constant, so they may differ from the window title.
				message = string.Format( "{0}を複数起動することはできません。", Application.ProductName );
				MessageBox.Show( message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return;
			}

			// Each startup stage runs only if the previous one succeeded: startup check, config
			// creation, reading all config values, then the data directory check. Any single
			// failure sets the error flag.
			bool error = false;
			StartUpCheck s = new StartUpCheck();
			if( s.DoCheck( true ) )
			{
				// c exists only inside Main. The form created below is given no reference to it.
				Config c = new Config();
				c.ShowDialog = true;
				if( c.Create( false ) )
				{
					if( c.GetConfigAll() )
					{
						if( c.CheckDataDir( true ) )
						{
							error = false;
						}
						else
						{
							error = true;
						}
					}
					else
					{
						error = true;
					}
				}
				else
				{
					error = true;
				}
			}
			else
			{
				error = true;
			}

			//エラーが無い場合にアプリケーションを起動
			if( error == false )
			{
				// These must run before the first control is created in the process. That is why
				// they sit after the checks and directly ahead of Application.Run.
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				// Application.Run blocks until the main form closes or Application.Exit is called.
				// The rest of startup happens inside the form's Load and Shown handlers.
				Application.Run(new NsAuthor());
			}
			else
			{
				//エラーの場合はスプラッシュウィンドウを閉じてしまう。
				string caption = NsAuthor.ProductName;
				string errorMessage = "初期化に失敗しました。アプリケーションを起動できません。";
				MessageBox.Show(null, errorMessage, caption, MessageBoxButtons.OK,
					MessageBoxIcon.Hand);
				// The splash is closed here because the main form never reaches Shown, and Shown
				// is where it is normally closed.
				CloseSplashWindow();
			}
		}
		#region メニューハンドラー
		//終了
		private void menuItem_Quit_Click(object sender, System.EventArgs e)
		{
			// ステージは先に閉じる（閉じるとツールウィンドウを破棄するため）。保存の確認で取り消されたら終了しない
			if( stageWinFlag )
			{
				swh.Close();
				if( stageWinFlag ) return;
			}
			// Application.Exit raises FormClosing on the open forms. NsAuthor_FormClosing
			// therefore still saves the window settings and shuts down the helper player on this
			// path.
			Application.Exit();
		}
		#endregion
		/*--------------------------------------
		GUI生成時に次を実行
		----------------------------------------*/
		private void nvAuthor_Load(object sender, System.EventArgs e)
		{
			// The licence check comes first, so a failed check quits before the window placement,
			// configuration or helper player are touched. QuitApp still calls CloseFdMediaPlayer,
			// which finds no process at that point.
			if( !SetWindowTitle() )
			{
				// Mono は Load の後でメニューを設定するので、閉じたウィンドウに設定しないよう外しておく
				this.Menu = null;
				QuitApp();
				return;
			}

			// If the saved window settings cannot be read, the per-user config file is deleted and
			// the application restarts itself. The new process then starts with default positions
			// and sizes.
			if( !SetWindowPositionBySavedConfig() )
			{
				// PerUserRoamingAndLocal resolves to the per-user file where Settings.Default is
				// stored. Deleting it drops every saved setting, including the version stamp that
				// SetWindowPositionBySavedConfig compares.
				Configuration cf = ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.PerUserRoamingAndLocal );
				string filePath = cf.FilePath;
				try
				{
					File.Delete( filePath );
					string message = string.Format( "保存されたウィンドウ情報の取得に失敗しました。アプリケーションを再起動します。{0}（ウィンドウ位置やサイズは初期化されます。）", Environment.NewLine );
					MessageBox.Show( this, message, this.dialogCommonTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
					string exePath = Application.ExecutablePath;
					// A fresh process is started before this one exits. The single-instance check
					// in the new process can still see this process until its window is gone.
					Process.Start( exePath );
					// Exit is requested, but Load keeps running until it returns. That is why the
					// menu is cleared and the method returns straight after this try block.
					Application.Exit();
				}
				catch( Exception ex )
				{
					string message = string.Format( "保存されたウィンドウ情報の修復に失敗しました。アプリケーションを終了します。{0}{1}", Environment.NewLine, ex.Message );
					MessageBox.Show( this, message, this.dialogCommonTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand );
					Application.Exit();
				}
				// 上と同じく、閉じたウィンドウにメニューを設定しないよう外しておく
				this.Menu = null;
				return;
			}

			// This builds a new Config instead of the one checked in Main, so values are read
			// again at load time.
			config = new Config();
			// If reading the configuration fails, the menu is cleared and the application exits.
			// The timer, the first window and the thumbnail work below are all skipped.
			if( config.GetConfigAll() )
			{
				// The media player helper is started on a background thread so its
				// WaitForInputIdle does not hold up loading. As a background thread, it does not
				// keep the application alive after exit.
				if( (config.BasicSpec.UseNewMultiScreen) && (!IsSchedulerOnlyMode()) )
				{
					// The parameterless LaunchFdMediaPlayer overload is the thread's body. Nothing
					// waits for the thread, so FdMediaPlayerProc can still be null when the UI
					// first asks for the player. GetFdMediaPlayerProcess then starts another
					// launch on the UI thread.
					System.Threading.ThreadStart progressStart = new System.Threading.ThreadStart( this.LaunchFdMediaPlayer );
					System.Threading.Thread progressThred = new System.Threading.Thread( progressStart );
					progressThred.IsBackground = true;
					progressThred.Start();
				}
				// Loaded before the first window is shown. A missing or unreadable about.png
				// leaves ExBkImage null and shows no message.
				ReadBackGroundImage();
				if( IsSchedulerOnlyMode() )
				{
					ShowSchedule();
				}
				else
				{
					ShowStartUpMenu();
				}
				// The timer ticks once per second to refresh the clock panel in the status bar.
				// Dispose stops it.
				timer = new System.Windows.Forms.Timer();
				timer.Tick += new System.EventHandler( this.UpdateCurrentTime );
				timer.Interval = 1000;
				timer.Start();
			}
			else
			{
				this.Menu = null;
				Application.Exit();
				return;
			}
			// Created here regardless of the mode or CheckThumbnail, so ShowThumbnailWindow finds
			// one ready. RebuildThumbnail may replace it later.
			thumbnail = new Thumbnail( this.Config );
			if( (config.BasicSpec.CheckThumbnail) && (!IsSchedulerOnlyMode()) )
			{
				// The question is asked only when some content folder lacks its thumbnail folder.
				// If no folder lacks one, or if the user gives any answer other than Cancel, the
				// code falls through and the asynchronous build starts.
				if( IsContentExistWithoutThumbnail() )
				{
					AskCreateThumbsForm askThumbs = new AskCreateThumbsForm();
					DialogResult dr = askThumbs.ShowDialog( this );
					// Cancelling clears CheckThumbnail and saves the config, so the user is not
					// asked again on the next start. The return also skips the thumbnail pass for
					// this run.
					if( dr == DialogResult.Cancel )
					{
						// サムネールの起動時作成しない場合はコンフィグに保存しておく
						Config.BasicSpecInfo tmpConf = config.BasicSpec;
						tmpConf.CheckThumbnail = false;
						config.BasicSpec = tmpConf;
						config.SaveConfigFile();
						return;
					}
				}
				// Thumbnails are created asynchronously, and the progress form is shown
				// non-modally, so the editor stays usable while they are built.
				thumbnail.CreateASync();
				CreateThumbnailProgress thumbProg = new CreateThumbnailProgress();
				thumbProg.Show( this );
			}
		}

		/// <summary>
		/// Scheduler-only mode is chosen by the "-scdmode" argument, matched without regard to
		/// case. In this mode the schedule window opens instead of the startup menu, and the media
		/// player and thumbnail check are skipped.
		/// </summary>
		internal bool IsSchedulerOnlyMode()
		{
			// Every argument is scanned, so the switch may appear in any position. No value is
			// read after it.
			string[] args = Environment.GetCommandLineArgs();
			foreach( string s in args )
			{
				if( string.Compare( s, "-scdmode", true ) == 0 )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true as soon as one content type folder holds files but has no "._fdthumb"
		/// subfolder. A missing data directory or any I/O error gives false, so the startup prompt
		/// is not shown in those cases.
		/// </summary>
		internal bool IsContentExistWithoutThumbnail()
		{
			try
			{
				if( !Directory.Exists( config.DataDir ) )
				{
					return false;
				}
				string thumbDirName = "._fdthumb";
				// The folders are checked in this order, and the first one that holds files but
				// has no thumbnail folder ends the search. A missing content folder makes GetFiles
				// throw. The catch then turns the whole check into false, even when a later folder
				// would have matched.
				string[] contentFolders = new string[]{ "movie", "image", "flash", "web", "telop" };
				foreach( string folderName in contentFolders )
				{
					string typeFolderName = Path.Combine( config.DataDir, folderName );
					DirectoryInfo contentsFolder = new DirectoryInfo( typeFolderName );
					// GetFiles counts only files directly in the folder. A folder holding only
					// subfolders is treated as empty.
					if( contentsFolder.GetFiles().Length > 0 )
					{
						string thumbPath = Path.Combine( contentsFolder.FullName, thumbDirName );
						if( !Directory.Exists( thumbPath ) )
						{
							return true;
						}
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// An empty list returns at once without asking. force is passed through to Thumbnail; this
		/// method does not check what it does.
		/// </summary>
		internal void RebuildThumbnail( List<string> targetPathList, bool force )
		{
			// A list with no entries returns before the question is shown.
			if( targetPathList.Count < 1 )
			{
				return;
			}
			string title = this.dialogCommonTitle;
			string message = "サムネールの作成を行います。\n対象のコンテンツファイルに音声を含む場合数秒間その音声が再生されることがあります。\nフォルダを選択した場合は、そのフォルダ内に含むコンテンツファイルすべてが対象となります。\n\nこの処理には時間がかかることがあります。\nサムネールの作成を行いますか？";
			DialogResult result = MessageBox.Show( this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question );
			if( result == DialogResult.No )
			{
				return;
			}

			// force and the final true argument go to the Thumbnail constructor. The previous
			// Thumbnail reference, such as the one made at startup, is replaced and is not stopped
			// here.
			thumbnail = new Thumbnail( targetPathList, config, force, true );
			thumbnail.CreateASync();
			CreateThumbnailProgress thumbProg = new CreateThumbnailProgress();
			thumbProg.Show( this );
			// Clearing the cached path makes the next hover tooltip load its image again instead
			// of reusing a stale thumbnail.
			this.ClearThumbnailFilePath();
		}

		/// <summary>
		/// Builds the title as product name, "Major.Minor", then edition text, and sets the channel
		/// and destination limits from the licence grade. Returning false means licence
		/// authentication failed, and callers then quit.
		/// </summary>
		internal bool SetWindowTitle()
		{
			// Resetting the text first lets SetWindowTitle run again, for example after a licence
			// key is entered, without appending the version and edition twice.
			this.Text = ProductName;
			// Branding is applied before the version and edition are appended, so the replaced
			// product name ends up at the start of the title.
			this.ReadExProductInfo();
			// ライセンスキー認証ここから
			Version ver = new Version( Application.ProductVersion );
			string v2 = string.Format( " {0}.{1}", ver.Major, ver.Minor );
			this.Text += v2;

			CheckLicenseKey cl = new CheckLicenseKey( LicenseKey.NextScreenApp.Editor, false );
			if( !cl.Auth )
			{
				// On failure, the method returns with the version already appended. grade, the
				// limits and MainWindowBaseTitle keep their previous values.
				return false;
			}
			grade = cl.Grade;
			// maxDestination starts as the key's amount. The Free, Express, Standard and Demo
			// editions then force both limits to 1.
			maxDestination = cl.ExKeyAmount;
			// This probes for the TV screen executable. Only Enterprise and Unlimited keep that
			// result; every other grade resets it to false at the end of the switch.
			this.CheckTvScreenEnabled();
			// ライセンスキー認証ここまで
			bool tvScreenEnabled = false;
			// Example: grade Free with a key amount of 5 appends " Free Edition" and sets
			// maxDestination to 1 despite the amount. Because multiChannelEdition is then false,
			// the viewer suffix below is not added.
			switch( grade )
			{
				case Grades.Free:
					this.Text += string.Format( " Free Edition" );
					maxChannel = 1;
					maxDestination = 1;
					multiChannelEdition = false;
					break;
				case Grades.Express:
					this.Text += string.Format(" Express Edition");
					maxChannel = 1;
					maxDestination = 1;
					multiChannelEdition = false;
					break;
				case Grades.Standard:
					this.Text += string.Format(" Standard Edition");
					maxChannel = 1;
					maxDestination = 1;
					multiChannelEdition = false;
					break;
				case Grades.Professional:
					multiChannelEdition = true;
					break;
				case Grades.Enterprise:
					multiChannelEdition = true;
					tvScreenEnabled = this._tvScreenEnabled;
					break;
				case Grades.Unlimited:
					multiChannelEdition = true;
					tvScreenEnabled = this._tvScreenEnabled;
					break;
				case Grades.Demo:
					// Demo disables the licence-key items in all three menus, and no other case
					// enables them again. The designer leaves the startup-menu item enabled and
					// disables the other two.
					this.Text += "  \"Demo Edition\"";
					menuItem_LisenceKey.Enabled = false;
					menuItem_sLisenceKey.Enabled = false;
					menuItem_scLisenceKey.Enabled = false;
					maxChannel = 1;
					maxDestination = 1;
					multiChannelEdition = false;
					break;
				default:
					// A grade not listed here keeps the key's amount, the current maxChannel and
					// the current multiChannelEdition. It gets edition text only if
					// multiChannelEdition is already true.
					break;
			}
			this._tvScreenEnabled = tvScreenEnabled;
			if( multiChannelEdition )
			{
				// Example: Professional with an amount of 3 appends " Professional Edition -- 3
				// Viewers". An amount of 0 or 1 uses the singular "Viewer".
				string viewerLisenceString = maxDestination < 2 ? "Viewer" : "Viewers";
				this.Text += string.Format( " {0} Edition -- {1} {2}", System.Enum.GetName( typeof( Grades ), grade ), maxDestination.ToString(), viewerLisenceString );
			}

			// This is the title stored after all edition text has been added.
			MainWindowBaseTitle = this.Text;
			return true;
		}

		/// <summary>
		/// Closes the splash first, then the helper player, and then asks the message loop to end.
		/// Callers use it when licence authentication fails.
		/// </summary>
		private void QuitApp()
		{
			CloseSplashWindow();
			CloseFdMediaPlayer();
			Application.Exit();
		}

		/// <summary>
		/// Reads optional branding from "productinfo.txt" in the working directory. The first five
		/// non-empty lines are, in order, name, support, support URL, reseller and reseller URL.
		/// Blank lines are not counted, and anything after the fifth is ignored. Read errors leave
		/// the defaults in place.
		/// </summary>
		private void ReadExProductInfo()
		{
			string exInfoFilePath = "productinfo.txt";
			if( File.Exists( exInfoFilePath ) )
			{
				StreamReader sr = null;
				try
				{
					// The file is read as UTF-8. Example: the lines A, blank, B, C give Name A,
					// Support B and SupportUrl C, because the blank line does not advance the
					// counter.
					sr = new StreamReader( exInfoFilePath, Encoding.UTF8 );
					string line;
					int lineCount = 0;
					while( (line = sr.ReadLine()) != null )
					{
						if( line.Length > 0 )
						{
							switch( lineCount )
							{
								case 0:
									this.ExProductInfo.Name = line;
									break;
								case 1:
									this.ExProductInfo.Support = line;
									break;
								case 2:
									this.ExProductInfo.SupportUrl = line;
									break;
								case 3:
									this.ExProductInfo.Resaler = line;
									break;
								case 4:
									this.ExProductInfo.ResalerUrl = line;
									break;
							}
							lineCount++;
						}
						// The break comes after the fifth non-empty line is stored, so later lines
						// are not read.
						if( lineCount > 4 )
						{
							break;
						}
					}
					// Branding is applied only after the loop finishes. An exception while reading
					// skips it and leaves the fields filled so far as they are.
					ReplaceProductName();
				}
				catch
				{
				}
				finally
				{
					if( sr != null )
					{
						try
						{
							sr.Close();
						}
						catch
						{
						}
					}
				}
			}
		}

		private void ReplaceProductName()
		{
			// An empty Name keeps the default branding.
			if( ExProductInfo.Name.Length < 1 )
			{
				return;
			}
			string replacedName = ExProductInfo.Name;
			string orgName = "NextScreen";
			// Replaces every "NextScreen" in the title and in the help and about menu texts of all
			// three menus. The common dialog title becomes the new name plus " Editor".
			this.Text = this.Text.Replace( orgName, replacedName );
			this.menuItem_About.Text = this.menuItem_About.Text.Replace( orgName, replacedName );
			this.menuItem_nsManual.Text = this.menuItem_nsManual.Text.Replace( orgName, replacedName );
			menuItem_sAbout.Text = this.menuItem_sAbout.Text.Replace( orgName, replacedName );
			this.menuItem_scAbout.Text = this.menuItem_scAbout.Text.Replace( orgName, replacedName );
			this.menuItem_sNsManual.Text = this.menuItem_sNsManual.Text.Replace( orgName, replacedName );
			this.menuItem_scNsManual.Text = this.menuItem_scNsManual.Text.Replace( orgName, replacedName );
			this.dialogCommonTitle = replacedName + " Editor";
		}
		#region スタートアップメニュー関連
		/// <summary>
		/// Creates the startup menu form only once, tracked by startWinFlag. The startup main menu
		/// is restored on every call.
		/// </summary>
		public void ShowStartUpMenu()
		{
			// startWinFlag is not cleared here, so the same StartUpMenu instance is kept once it
			// exists. Later calls only switch the main menu and the mode.
			if( !startWinFlag )
			{
				sumh = new StartUpMenu();
				sumh.MdiParent = this;
				sumh.Show();
				startWinFlag = true;
			}
			this.Menu = this.mainMenu_StartUp;
			mode = Mode.StartUpMenu;
		}
		#endregion
		#region ステージ関連
		/// <summary>
		/// Switches to the stage-editing menu and creates each tool window at most once, tracked by
		/// its flag. Windows are then laid out from saved settings if they exist, otherwise from
		/// the default layout.
		/// </summary>
		public void ShowStage()
		{
			// The stage main menu is installed before any child window is created. mode becomes
			// EditStage only at the end.
			this.Menu = this.mainMenu_EditStage;
			// The current main window position is recorded so that later Move events can shift the
			// tool windows by the difference.
			mainWindowPoint = new Point( this.Left, this.Top );
			if( !stageWinFlag )
			{
				// The stage window is an MDI child, and the other five are owned forms. Owned
				// forms stay above the main window and are minimized with it, which is why they
				// are later positioned in screen coordinates.
				swh = new StageWindow();
				swh.MdiParent = this;
				stageWinFlag = true;
			}
			if( !timeWinFlag )
			{
				tlh = new TimeLine();
				tlh.Owner = this;
				timeWinFlag = true;
			}
			if( !toolWinFlag )
			{
				tph = new ToolPalet();
				tph.Owner = this;
				toolWinFlag = true;
			}
			if( !stgPropWinFlag )
			{
				stgPropHnd = new StageProperty();
				stgPropHnd.Owner = this;
				stgPropWinFlag = true;
			}
			if( !scrPropWinFlag )
			{
				scrPropHnd = new ScreenProperty();
				scrPropHnd.Owner = this;
				scrPropWinFlag = true;
			}
			if( !libWinFlag )
			{
				lwh = new LibraryWindow();
				lwh.Owner = this;
				libWinFlag = true;
			}
			// EditStageDefined becomes true only through SaveCurrentWindowPosAndSizeOnEditStage.
			// The first stage session after the settings are reset therefore uses the computed
			// default layout.
			if( Settings.Default.EditStageDefined )
			{
				this.SetWindowPosAndSizeToPropertyDataOnEditStage();
			}
			else
			{
				this.SetWindowPosAndSizeToDefaultOnEditStage();
			}
			mode = Mode.EditStage;
			this.Activate();
		}

		/// <summary>
		/// Layout errors are swallowed. A bad saved value can leave some windows placed but not
		/// shown.
		/// </summary>
		private void SetWindowPosAndSizeToPropertyDataOnEditStage()
		{
			try
			{
				// Location and size are applied before WindowState. A window saved as maximized
				// therefore returns to the saved normal bounds when it is restored.
				swh.Location = Settings.Default.StageWindowPos;
				swh.Size = Settings.Default.StageWindowSize;
				swh.WindowState = Settings.Default.StageWindowState;
				swh.Show();
				tlh.Location = Settings.Default.TimeLineWindowPos;
				tlh.Size = Settings.Default.TimeLineWindowSize;
				tlh.Show();
				tph.Location = Settings.Default.ToolWindowPos;
				tph.Size = Settings.Default.ToolWindowSize;
				tph.Show();
				stgPropHnd.Location = Settings.Default.StagePropWindowPos;
				stgPropHnd.Size = Settings.Default.StagePropWindowSize;
				stgPropHnd.Show();
				scrPropHnd.Location = Settings.Default.ScreenPropWindowPos;
				scrPropHnd.Size = Settings.Default.ScreenPropWindowSize;
				scrPropHnd.Show();
				lwh.Location = Settings.Default.LibraryWindowPos;
				lwh.Size = Settings.Default.LibraryWindowSize;
				lwh.Show();
			}
			catch
			{
			}
		}

		internal void SaveCurrentWindowPosAndSizeOnEditStage()
		{
			// Values are written to Settings.Default in memory only, and they reach disk when
			// FormClosing calls Settings.Default.Save. If a window is still null, the exception
			// stops the copy partway, and the remaining values keep their earlier settings.
			try
			{
				// The stage window's bounds are saved only in the normal state, so maximized or
				// minimized bounds never become the saved size.
				if( swh.WindowState == FormWindowState.Normal )
				{
					Settings.Default.StageWindowPos = swh.Location;
					Settings.Default.StageWindowSize = swh.Size;
				}
				Settings.Default.TimeLineWindowPos = tlh.Location;
				Settings.Default.TimeLineWindowSize = tlh.Size;
				Settings.Default.StagePropWindowPos = stgPropHnd.Location;
				Settings.Default.StagePropWindowSize = stgPropHnd.Size;
				Settings.Default.ScreenPropWindowPos = scrPropHnd.Location;
				Settings.Default.ScreenPropWindowSize = scrPropHnd.Size;
				Settings.Default.LibraryWindowPos = lwh.Location;
				Settings.Default.LibraryWindowSize = lwh.Size;
				Settings.Default.ToolWindowPos = tph.Location;
				Settings.Default.ToolWindowSize = tph.Size;
				// Set last, so a failure earlier in the block leaves the flag as it was. A partly
				// copied layout is then not marked as complete.
				Settings.Default.EditStageDefined = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Places the stage window inside the MDI client, the tool, stage property and screen
		/// property windows stacked down the left, and the library on the right. The timeline fills
		/// the space below the tallest column, down to the status bar.
		/// </summary>
		private void SetWindowPosAndSizeToDefaultOnEditStage()
		{
			// タイトルバーとボーダー類の高さを取得しておく
			int borderHeight = SystemInformation.FrameBorderSize.Width + SystemInformation.Border3DSize.Width;
			int titleAndBorderHeight = borderHeight + SystemInformation.MenuHeight + SystemInformation.CaptionHeight;
			int parentX = this.Location.X;
			int parentY = this.Location.Y;

			// 各ウィンドウの所属のデフォルト化と最前面化
			swh.WindowState = FormWindowState.Normal;
			swh.Size = swh.DefaultSize;
			// Provisional centring in client coordinates, for example (1016 - 600) / 2 = 208 for a
			// 600-pixel stage window. The value is replaced by tph.Width further down.
			swh.Left = ( ClientSize.Width != swh.Width ) ? ( ClientSize.Width - swh.Width ) / 2 : ClientSize.Width/2;
			swh.Top = 0;
			swh.MdiParent = this;
			swh.Show();
			// The owned windows are placed relative to parentX and parentY, the main window's
			// screen position, because they are top-level forms. The stage window above uses
			// client coordinates because it is an MDI child.
			tlh.Left = parentX + borderHeight;
			// This first Top is provisional. Line 1798 sets it again once the tallest column
			// height is known.
			tlh.Top = parentY + ( this.Size.Height - tlh.Size.Height - statusBar1.Height ) - borderHeight;
			tlh.Size = tlh.DefaultSize;
			// The timeline spans the client width minus two 3D borders. Example: with a 2-pixel
			// border, 1016 - 2 * 2 = 1012.
			tlh.Width = this.ClientSize.Width - SystemInformation.Border3DSize.Width * 2;
			tlh.Owner = this;
			tlh.Show();
			menuItem_TimeLineWindow.Checked = true;
			tph.Left = parentX + borderHeight;
			tph.Top = parentY + titleAndBorderHeight;
			tph.Size = tph.DefaultSize;
			tph.Owner = this;
			tph.Show();
			menuItem_ToolWindow.Checked = true;
			stgPropHnd.Left = parentX + borderHeight;
			// The left column is stacked edge to edge. The stage property window starts at the
			// tool window's bottom, and the screen property window starts at the stage property
			// window's bottom.
			stgPropHnd.Top = ( tph.Location.Y + tph.Size.Height );
			stgPropHnd.Size = stgPropHnd.DefaultSize;
			stgPropHnd.Owner = this;
			stgPropHnd.Show();
			menuItem_StagePropertyWindow.Checked = true;
			scrPropHnd.Left = parentX + borderHeight;
			scrPropHnd.Top = ( stgPropHnd.Location.Y + stgPropHnd.Size.Height );
			scrPropHnd.Size = scrPropHnd.DefaultSize;
			scrPropHnd.Owner = this;
			scrPropHnd.Show();
			menuItem_ScreenPropertyWindow.Checked = true;
			lwh.SetWindowSizeToDefault();
			// The library sits flush against the main window's right edge. Example: parentX 0,
			// main width 1024, library width 250 and borderHeight 8 give Left = 766.
			lwh.Left = parentX + this.Width - lwh.Width - borderHeight;
			lwh.Top = parentY + titleAndBorderHeight;
			lwh.Owner = this;
			lwh.Show();
			menuItem_LibraryWindow.Checked = true;
			// mh is the height of the tallest of three columns: stage, library, and tool plus both
			// property windows. Example: stage 400, library 500, left stack 150+200+180=530 gives
			// mh=530. The timeline then starts 530 px below the title area.
			int mh, h1;
			mh = swh.Height;
			mh = mh < lwh.Height ? lwh.Height : mh;
			h1 = tph.Height + scrPropHnd.Height + stgPropHnd.Height;
			mh = mh < h1 ? h1 : mh;
			tlh.Top = parentY + titleAndBorderHeight + mh;
			// The status bar's origin, converted to screen coordinates, is the top edge of the
			// status bar. That edge is the lower limit for the timeline.
			Point lowerStatusBarPos = statusBar1.PointToScreen( new Point( 0, 0 ) );
			// The timeline height runs down to the top of the status bar in screen coordinates,
			// minus one 3D border.
			tlh.Height = lowerStatusBarPos.Y - tlh.Top - SystemInformation.Border3DSize.Height;
			// The library and stage windows are stretched to mh when they are shorter. The three
			// upper columns then end on the same line and meet the timeline.
			if( mh > lwh.Height )
			{
				lwh.Height = mh;
			}
			// The stage window is moved to the right of the tool column. Example for the width set
			// below: client width 1016, stage property width 200, library width 250 and 2-pixel
			// borders give 1016 - (200 + 250 + 4) = 562.
			swh.Left = tph.Width;
			if( mh > swh.Height )
			{
				swh.Height = mh;
			}
			// The stage window width is the client width left over after the stage property and
			// library widths and two 3D borders.
			swh.Width = this.ClientSize.Width - ( stgPropHnd.Width + lwh.Width + SystemInformation.Border3DSize.Width * 2 );
		}

		/// <summary>
		/// Brings the existing startup form forward when startWinFlag says it exists, otherwise
		/// creates it. Unlike ShowStartUpMenu, it leaves the main menu and the mode unchanged.
		/// </summary>
		private void menuItemStartMenu_Click(object sender, System.EventArgs e)
		{
			if( startWinFlag )
			{
				sumh.BringToFront();
			}
			else
			{
				sumh = new StartUpMenu();
				sumh.MdiParent = this;
				sumh.Show();
				startWinFlag = true;
			}
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
		}

		public void menuItem_AddMultiScreen_Click(object sender, System.EventArgs e)
		{
			AddMultimediaScreen();
		}

		/// <summary>
		/// PushUndoStack runs before anything changes, so undo returns to the state before the
		/// screen was added. Each new screen takes the next ID and the next Z, so it is drawn on
		/// top.
		/// </summary>
		public void AddMultimediaScreen()
		{
			swh.PushUndoStack( false, true, true );
			ScreenObject m = new ScreenObject();
			m.screenType = "multi";
			// Example: with lastID 3 and lastZindex 5, the new screen gets ID "4", a name made of
			// the fixed prefix followed by 4, and Z 6. The default geometry is 320x240 at (100,
			// 200), with Rait copied from the stage window.
			swh.lastID++;
			m.screenID = swh.lastID.ToString();
			m.name = "マルチ" + m.screenID;
			swh.lastZindex++;
			m.Z = swh.lastZindex;
			m.Width = 320;
			m.Height = 240;
			m.X = 100;
			m.Y = 200;
			m.Rait = swh.Rait;
			swh.AddScreenObject( m );
			// This assumes AddScreenObject appends a matching timeline entry, so the last index of
			// the screen list is the new screen's timeline.
			tlh.AddScreenTimeLineObject( swh.screenTimeLineObjs[swh.screenObjects.Count - 1] );
			swh.Refresh();
			tlh.Refresh();
			swh.CorrectScreenTimeLineObject();
		}

		private void menuItem_AddTelopScreen_Click(object sender, System.EventArgs e)
		{
			AddTelopScreen();
		}

		public void AddTelopScreen()
		{
			swh.PushUndoStack( false, true, true );
			ScreenObject m = new ScreenObject();
			m.screenType = "telop";
			swh.lastID++;
			m.screenID = swh.lastID.ToString();
			m.name = "テロップ" + m.screenID;
			swh.lastZindex++;
			m.Z = swh.lastZindex;
			// Telop screens default to a 640x80 strip at (100, 300). Here the timeline entry is
			// taken as the last element of screenTimeLineObjs. The multi and TV methods use the
			// index of the last screen instead, which is the same element while both lists have
			// equal length.
			m.Width = 640;
			m.Height = 80;
			m.X = 100;
			m.Y = 300;
			m.Rait = swh.Rait;
			swh.AddScreenObject( m );
			tlh.AddScreenTimeLineObject( swh.screenTimeLineObjs[swh.screenTimeLineObjs.Count - 1] );
			swh.Refresh();
			tlh.Refresh();
			swh.CorrectScreenTimeLineObject();
		}

		/// <summary>
		/// Only one TV screen is allowed per stage. The type is matched without regard to case, and
		/// the call does nothing when TV screens are not enabled for this licence.
		/// </summary>
		public void AddTvScreen()
		{
			if( !this.TvScreenEnabled )
			{
				return;
			}
			// The duplicate check runs before PushUndoStack, so a refused add leaves the undo
			// history untouched.
			foreach( ScreenObject so in swh.screenObjects )
			{
				if( string.Compare( so.screenType, "tv", true ) == 0 )
				{
					string message = "TVスクリーンを追加できません。\nTVスクリーンは１つのステージに１つだけ配置することができます。";
					MessageBox.Show( this, message, "TVスクリーンの追加", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					return;
				}
			}
    		swh.PushUndoStack( false, true, true );
			ScreenObject m = new ScreenObject();
			m.screenType = "tv";
			// A non-empty sub type makes SaveStage write the screen type as "Extended" with a
			// subType attribute.
			m.screenSubType = "FdTvScreen";
			swh.lastID++;
			m.screenID = swh.lastID.ToString();
			m.name = "TVスクリーン";
			swh.lastZindex++;
			m.Z = swh.lastZindex;
			m.Width = 640;
			m.Height = 360;
			m.X = 50;
			m.Y = 50;
			m.Rait = swh.Rait;
			// Example defaults: a 640x360 screen at (50, 50) and a parameter string in Key:Value;
			// form. The background colour is stored as ColorTranslator's HTML form of DarkMagenta,
			// which is the colour's name because it is a known colour.
			m.parameters = "Channel:TDP1;";
			m.BackColor = ColorTranslator.ToHtml( Color.DarkMagenta );
			swh.AddScreenObject( m );
			tlh.AddScreenTimeLineObject( swh.screenTimeLineObjs[swh.screenObjects.Count - 1] );
			// The TV screen gets a default timeline object at once, so it is never empty. An empty
			// screen would block saving.
			tlh.AddDefaultTvTimelineObject( m.screenID );
			swh.Refresh();
			tlh.Refresh();
			swh.CorrectScreenTimeLineObject();
		}

        private void menuItem_NewTelop_Click(object sender, System.EventArgs e)
		{
			NewTelop();
        }

        /// <summary>
        /// Checks edPlainTextFlag, not edtextFlag. An open plain-text editor is brought forward
        /// instead of a new telop name being asked for.
        /// </summary>
        public void NewTelop()
        {
			if( edPlainTextFlag )
			{
				edPlainTextHnd.BringToFront();
			}
			else
			{
				DialogInputTelopName d = new DialogInputTelopName();
				d.Owner = this;
				d.ShowDialog( this );
			}
		}

		/// <summary>
		/// The EditText dialog is modal to this form, and its file name also becomes its caption.
		/// </summary>
		public void ShowEditText( string fileName )
		{
			if( edtextFlag )
			{
				edtexth.BringToFront();
			}
			else
			{
				edtextFlag = true;
				edtexth = new EditText();
				edtexth.fileName = fileName;
				edtexth.Text = fileName;
				AddOwnedForm( edtexth );
				edtexth.ShowDialog( this );
			}
		}


		/// <summary>
		/// Follows the same pattern as ShowEditText, but assigns Owner instead of calling
		/// AddOwnedForm and does not set the caption to the file name.
		/// </summary>
		public void ShowEditPlainText( string fileName )
		{
			if( edPlainTextFlag )
			{
				edPlainTextHnd.BringToFront();
			}
			else
			{
				edPlainTextFlag = true;
				edPlainTextHnd = new EditPlainText();
				edPlainTextHnd.fileName = fileName;
				edPlainTextHnd.Owner = this;
				edPlainTextHnd.ShowDialog( this );
			}
		}

		/// <summary>
		/// The timeline object is passed to the dialog by reference. The dialog is modal, so this
		/// call returns only after it closes.
		/// </summary>
		public void ShowTelopProperty( TimeLineObject obj )
		{
			if( telopPropertyFlag )
			{
				telopPropertyHnd.BringToFront();
			}
			else
			{
				telopPropertyFlag = true;
				telopPropertyHnd = new TelopProperty();
				telopPropertyHnd.TimeLineObj = obj;
				telopPropertyHnd.Owner = this;
				telopPropertyHnd.ShowDialog( this );
			}
		}

		public void NewWeb()
		{
			if( edwebFlag )
			{
				edwebh.BringToFront();
			}
			else
			{
				DialogInputWebName d = new DialogInputWebName();
				d.Owner = this;
				d.ShowDialog( this );
			}
		}

		public void ShowEditWeb( string fileName )
		{
			if( edwebFlag )
			{
				edwebh.BringToFront();
			}
			else
			{
				edwebFlag = true;
				edwebh = new EditWeb();
				edwebh.fileName = fileName;
				edwebh.Text = fileName;
				AddOwnedForm( edwebh );
				edwebh.ShowDialog( this );
			}
		}

		/// <summary>
		/// Example: in a screen whose list holds three objects, the object at index 0 gets Prev
		/// null and Next set to index 1. The object at index 2 gets Prev set to index 1 and Next
		/// null.
		/// </summary>
		public void ShowImageProperty( TimeLineObject obj )
		{
			if( imgPropWinFlag )
			{
				imgPropHnd.BringToFront();
			}
			else
			{
				imgPropWinFlag = true;
				imgPropHnd = new ImageProperty();
				int screenIndex = 0;
				int objIndex = 0;
				bool found = false;
				// Finds the clicked object by reference so its neighbours in the same screen can
				// be handed to the property dialog. If it is not found, both indexes stay 0.
				for( int i = 0; i < swh.screenTimeLineObjs.Count; i++ )
				{
					for( int j = 0; j < swh.screenTimeLineObjs[i].tlo.Count; j++ )
					{
						if( object.ReferenceEquals( swh.screenTimeLineObjs[i].tlo[j], obj ) )
						{
							objIndex = j;
							screenIndex = i;
							found = true;
							break;
						}
					}
					if( found )
					{
						break;
					}
				}
				imgPropHnd.TimeLineObj = obj;
				if( objIndex - 1 < 0 )
				{
					imgPropHnd.PrevTimeLineObj = null;
				}
				else
				{
					imgPropHnd.PrevTimeLineObj = swh.screenTimeLineObjs[screenIndex].tlo[objIndex - 1];
				}
				if( objIndex + 1 >= swh.screenTimeLineObjs[screenIndex].tlo.Count)
				{
					imgPropHnd.NextTimeLineObj = null;
				}
				else
				{
					imgPropHnd.NextTimeLineObj = swh.screenTimeLineObjs[screenIndex].tlo[objIndex + 1];
				}
				AddOwnedForm( imgPropHnd );
				imgPropHnd.ShowDialog( this );
			}
		}
		public void ShowWebProperty( TimeLineObject obj )
		{
			if( webPropWinFlag )
			{
				webPropHnd.BringToFront();
			}
			else
			{
				webPropWinFlag = true;
				webPropHnd = new WebProperty();
				webPropHnd.timeLineObj = obj;
				AddOwnedForm( webPropHnd );
				webPropHnd.ShowDialog( this );
			}
		}

		private void menuItem_EditTelop_Click(object sender, System.EventArgs e)
		{
			ShowEditText( "telopObject" );
		}

		private void menuItem_SaveStage_Click(object sender, System.EventArgs e)
		{
			SaveStage();
		}

		/// <summary>
		/// A stage cannot be saved while any screen has no timeline objects. Every empty screen
		/// name is listed in a single message.
		/// </summary>
		internal bool CheckBeforeSaveStage()
		{
			// Screens and timeline lists are matched by index, so the i-th timeline list must
			// belong to the i-th screen. A name is listed once for each empty screen, duplicates
			// included.
			ArrayList list = new ArrayList();
			for( int i = 0; i < swh.screenObjects.Count; i++ )
			{
				string name = swh.screenObjects[i].name;
				if( swh.screenTimeLineObjs[i].tlo.Count < 1 )
				{
					list.Add( name );
				}
			}

			if( 0 < list.Count )
			{
				// A CRLF follows each name, so the message ends with a line break.
				string str = "";
				foreach( string name in list )
				{
					str += name + "\r\n";
				}
				string cap = ProductName;
				string msg = "次のスクリーンが空のためステージを保存できません。\r\n\r\n" + str;

				MessageBox.Show( msg, cap, MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return false;
			}
			return true;
		}

		internal bool SaveStage()
		{
			// An empty stage name makes the save overwrite currentStageFile without a confirmation
			// prompt.
			return this.SaveStage( "" );
		}

		internal bool SaveStage(string stageName)
		{
			string filePath;
			return this.SaveStage( stageName, out filePath );
		}

		internal bool SaveStage(string stageName, out string filePath)
		{
			// Passes the stage window's live objects and marks the saved file as the current
			// stage.
			return this.SaveStage( this.swh.stage, this.swh.screenObjects, this.swh.screenTimeLineObjs, stageName, true, out filePath );
		}

		/// <summary>
		/// Writes the stage as indented UTF-8 XML. It contains the stage attributes, then "layout"
		/// with one screen element per screen, an optional "event" section, and "contents" with
		/// each screen's objects. Screen and timeline lists are paired by index.
		/// </summary>
		internal bool SaveStage( StageInfo stage, List<ScreenObject> screenObjects, List<ScreenTimeLineObject> screenTimeLineObjects, string stageName, bool changeCurrentStage, out string filePath )
		{
			filePath = string.Empty;
			if( !this.CheckBeforeSaveStage() )
			{
				return false;
			}
			// The data folder comes from a freshly read AppConfig, not from this.config. The path
			// is built with backslash separators.
			AppConfig appC = new AppConfig();
			appC.GetConfig();
			string dataDir = appC.dataDir;
			string path;
			// An empty name means an overwrite of the current stage file with no prompt. A given
			// name is confirmed before an existing file is replaced.
			if( stageName == "" )
			{
				stageName = currentStageFile;
				path = dataDir + "\\stage\\" + stageName;
			}
			else
			{
				path = dataDir + "\\stage\\" + stageName;
				if( File.Exists( path ) )
				{
					string msg = stageName + "は存在します。上書きしますか？";
					string cap = "上書き確認";
					DialogResult dr
						= MessageBox.Show( msg, cap, MessageBoxButtons.YesNo, MessageBoxIcon.Question );
					if( dr == DialogResult.No )
					{
						return false;
					}
				}
			}
			// filePath stays empty when the empty-screen check or the overwrite prompt stops the
			// save. Otherwise it holds the target path.
			filePath = path;
			// ステージの属性を保存 mode,bkcolor,bkimage,width,height
			string zoomFlag = stage.ZoomToDesktop ? "true" : "false";

			if( File.Exists( path ) )
			{
				FileAttributes attributes = File.GetAttributes( path );
				// The read-only bit is known to be set inside this branch, so XOR clears only that
				// bit and keeps the others. Example: ReadOnly | Archive becomes Archive.
				if( ( attributes & FileAttributes.ReadOnly ) > 0 )
				{
					File.SetAttributes( path, attributes ^ FileAttributes.ReadOnly );
				}
			}
			// XmlTextWriter creates or truncates the file. If an exception is thrown before Close,
			// the file may be left part-written.
			XmlTextWriter xmlWriter = new XmlTextWriter( path, Encoding.UTF8 );
			xmlWriter.Formatting = Formatting.Indented;
			xmlWriter.WriteStartDocument( true );
			xmlWriter.WriteStartElement( "NextScreen" );
			// Attribute names and the "1.5" version are read by the player, so renaming them
			// changes the file format.
			xmlWriter.WriteAttributeString( "version", "1.5" );
			xmlWriter.WriteStartElement( "stage" );
			xmlWriter.WriteAttributeString( "type", stage.StageType.ToString() );
			xmlWriter.WriteAttributeString( "bgcolor", stage.BgColor );
			xmlWriter.WriteAttributeString( "bgimage", stage.BgImage );
			xmlWriter.WriteAttributeString( "width", XmlConvert.ToString( stage.Width ) );
			xmlWriter.WriteAttributeString( "height", XmlConvert.ToString( stage.Height ) );
			xmlWriter.WriteAttributeString( "zoom-to-desktop", zoomFlag );
			// Boolean ToString gives True or False, so ToLower produces the lower-case true and
			// false used throughout the file. Integers go through XmlConvert instead.
			xmlWriter.WriteAttributeString( "screenCorrection", stage.ScreenCoreection.ToString().ToLower() );
			xmlWriter.WriteAttributeString( "x-position", XmlConvert.ToString( stage.X ) );
			xmlWriter.WriteAttributeString( "y-position", XmlConvert.ToString( stage.Y ) );
			xmlWriter.WriteStartElement( "layout" );
			for( int i = 0; i < screenObjects.Count; i++ )
			{
				string id = screenObjects[i].screenID;
				string screenType = screenObjects[i].screenType;
				string screenSubType = screenObjects[i].screenSubType;
				if( !string.IsNullOrEmpty( screenSubType ) )
				{
					screenType = "Extended";
				}
				string name = screenObjects[i].name;
				int x = screenObjects[i].X;
				int y = screenObjects[i].Y;
				int width = screenObjects[i].Width;
				int height = screenObjects[i].Height;
				int zindex = screenObjects[i].Z;
				string bkColor = screenObjects[i].BackColor;
				bool lockScreen = screenObjects[i].lockScreen;
				// The graphics and player strings are computed for each screen, but they are
				// written only for the screen types checked below.
				string graphics = ScreenObject.GetGraphicsTypeString( screenObjects[i].graphicsType );
				string screenParams = screenObjects[i].parameters;
				string moviePlayer = ScreenObject.GetPlayerTypeString( screenObjects[i].moviePlayer );
				string flashPlayer = ScreenObject.GetPlayerTypeString( screenObjects[i].flashPlayer );
				string webBrowser = ScreenObject.GetPlayerTypeString( screenObjects[i].webBrowser );
				
				xmlWriter.WriteStartElement( "screen" );
				xmlWriter.WriteAttributeString( "id", id );
				xmlWriter.WriteAttributeString( "type", screenType );
				if( !string.IsNullOrEmpty( screenSubType ) )
				{
					xmlWriter.WriteAttributeString( "subType", screenSubType );
				}
				xmlWriter.WriteAttributeString( "name", name );
				xmlWriter.WriteAttributeString( "x-position", XmlConvert.ToString( x ) );
				xmlWriter.WriteAttributeString( "y-position", XmlConvert.ToString( y ) );
				xmlWriter.WriteAttributeString( "z-index", XmlConvert.ToString( zindex ) );
				xmlWriter.WriteAttributeString( "width", XmlConvert.ToString( width ) );
				xmlWriter.WriteAttributeString( "height", XmlConvert.ToString( height ) );
				xmlWriter.WriteAttributeString( "bkcolor", bkColor );
				xmlWriter.WriteAttributeString( "lockScreen", lockScreen.ToString().ToLower() );
				// GraphicsType is written only for telop screens, and the player and browser
				// settings only for multi screens. Extended screens get neither.
				if( string.Compare( screenType, "telop", true ) == 0 )
				{
					xmlWriter.WriteAttributeString( "GraphicsType", graphics );
				}
				if( string.Compare( screenType, "multi", true ) == 0 )
				{
					xmlWriter.WriteAttributeString( "MoviePlayer", moviePlayer );
					xmlWriter.WriteAttributeString( "FlashPlayer", flashPlayer );
					xmlWriter.WriteAttributeString( "WebBrowser", webBrowser );
				}
				if( !string.IsNullOrEmpty( screenParams ) )
				{
					xmlWriter.WriteAttributeString( "Params", screenParams );
				}
				xmlWriter.WriteEndElement();
			}
			// 属性の保存ここまで
			xmlWriter.WriteEndElement();

			// The event section is written only when at least one screen raises or waits for an
			// event.
			if( this.hasScreenEvent( screenObjects ) )
			{
				// Structure: one event element holding a screen element for each screen that has
				// raise or wait events. Raise events are written before wait events.
				xmlWriter.WriteStartElement( "event" );
				foreach( ScreenObject so in screenObjects )
				{
					if( (so.raiseEventList.Count > 0) || ( so.waitEventList.Count > 0 ) )
					{
						xmlWriter.WriteStartElement( "screen" );
						xmlWriter.WriteAttributeString( "id", so.screenID.ToString() );
						// onFinished is left out when the behaviour is Stop, so Stop is the value
						// assumed when the attribute is absent.
						if( so.contentFinishedBehavior != ScreenObject.ContentBehaviors.Stop )
						{
							xmlWriter.WriteAttributeString( "onFinished", ScreenObject.ContentBehaviorToString( so.contentFinishedBehavior ) );
						}
						foreach( ScreenEvent se in so.raiseEventList )
						{
							se.WriteToXML( xmlWriter );
						}
						foreach( ScreenEvent se in so.waitEventList )
						{
							se.WriteToXML( xmlWriter );
						}
						xmlWriter.WriteEndElement();
					}
				}
				xmlWriter.WriteEndElement();
			}

			// ここから、コンテンツの保存
			xmlWriter.WriteStartElement( "contents" );
			for( int i = 0; i < screenObjects.Count; i++ )
			{
				// If the timeline list is shorter than the screen list, writing the contents stops
				// at that point rather than reading past the end of the list.
				if( i >= screenTimeLineObjects.Count ) break;
				// TV screens have no content section. Their timeline objects are not saved.
				if( string.Compare( screenObjects[i].screenType, "tv", true ) == 0 )
				{
					// TVスクリーンはコンテンツ情報の保存を行わない
					continue;
				}
				string id = screenObjects[i].screenID;
				xmlWriter.WriteStartElement( "screen" );
				xmlWriter.WriteAttributeString( "id", id );
				foreach( TimeLineObject to in screenTimeLineObjects[i].tlo )
				{
					string mediaType = to.mediaType;
					string filename = to.fileName;
					bool preload = to.preload;
					double zoomFactor = to.zoomFactor;
					xmlWriter.WriteStartElement( "object" );
					xmlWriter.WriteAttributeString( "type", mediaType );
					xmlWriter.WriteAttributeString( "uri", filename );

					// movie, web, image and folder are matched without regard to case. telop,
					// flash and the web offset check compare exactly, so those three types need
					// lower case to get their attributes.
					if( string.Compare( mediaType, "movie", true ) == 0 || string.Compare( mediaType, "web", true ) == 0 )
					{
						xmlWriter.WriteAttributeString( "Preload", preload.ToString().ToLower() );
						// zoomFactor.ToString() uses the current culture. Other numbers here go
						// through XmlConvert, which is culture-invariant.
						xmlWriter.WriteAttributeString( "ZoomFactor", zoomFactor.ToString() );
					}

					if( string.Compare( mediaType, "image", true ) == 0 || string.Compare(mediaType,"web",true) == 0 || ( string.Compare( mediaType, "folder", true ) == 0 ) )
					{
						double showTime = to.showTime;
						double transInTime = to.transInTime;
						double transOutTime = to.transOutTime;
						string transInType = to.transInType;
						string transOutType = to.transOutType;
						int offsetX = to.offsetX;
						int offsetY = to.offsetY;
						xmlWriter.WriteAttributeString( "showTime", XmlConvert.ToString( showTime ) );
						xmlWriter.WriteAttributeString( "transInType", transInType );
						xmlWriter.WriteAttributeString( "transInTime", XmlConvert.ToString( transInTime ) );
						xmlWriter.WriteAttributeString( "transOutType", transOutType );
						xmlWriter.WriteAttributeString( "transOutTime", XmlConvert.ToString( transOutTime ) );
						if( mediaType=="web")
						{
						xmlWriter.WriteAttributeString( "offsetX", XmlConvert.ToString( offsetX ) );
						xmlWriter.WriteAttributeString( "offsetY", XmlConvert.ToString( offsetY ) );
						}
					}
					else if( mediaType == "telop" )
					{
						int wait = to.wait;
						int step = to.step;
						bool waitAuto = to.waitAuto;
						string bgcolor = to.bgcolor;
						string fgcolor = to.fgcolor;
						string fontname = to.fontname;
						float fontsize = to.fontsize;
						bool bold = to.bold;
						bool italic = to.italic;
						bool transparent = to.transparent;
						bool antialias = to.antialias;
						Direction.Directions direction = to.playingDirection;

						// wait, step, fontsize and playingDuration are written with ToString under
						// the current culture, unlike the values that go through XmlConvert.
						xmlWriter.WriteAttributeString( "wait", wait.ToString() );
						xmlWriter.WriteAttributeString( "step", step.ToString() );
						xmlWriter.WriteAttributeString( "WaitAuto", waitAuto.ToString().ToLower() );
						xmlWriter.WriteAttributeString( "bgcolor", bgcolor );
						xmlWriter.WriteAttributeString( "fgcolor", fgcolor );
						xmlWriter.WriteAttributeString( "fontname", fontname );
						xmlWriter.WriteAttributeString( "fontsize", fontsize.ToString() );
						xmlWriter.WriteAttributeString( "bold", bold.ToString().ToLower() );
						xmlWriter.WriteAttributeString( "italic", italic.ToString().ToLower() );
						xmlWriter.WriteAttributeString( "transparent", transparent.ToString().ToLower() );
						xmlWriter.WriteAttributeString( "antialias", antialias.ToString().ToLower() );
						xmlWriter.WriteAttributeString( "playingDirection", Direction.GetString(direction) );
						// playingDuration is written only for horizontal scrolling. left and top
						// are written only when they are non-zero, so zero is the assumed value
						// when they are missing.
						if( direction == Direction.Directions.Horizontal )
						{
							double duration = to.playingDuration;
							xmlWriter.WriteAttributeString( "playingDuration", duration.ToString() );
						}
						if( to.left != 0 )
						{
							int left = to.left;
							xmlWriter.WriteAttributeString( "left", left.ToString() );
						}
						if( to.top != 0 )
						{
							int top = to.top;
							xmlWriter.WriteAttributeString( "top", top.ToString() );
						}
					}
					else if( mediaType == "flash" )
					{
						// Flash objects get only showTime and detectPlaying, plus any named
						// parameters below.
						double showTime = to.showTime;
						bool detectPlaying = to.detectPlaying;
						xmlWriter.WriteAttributeString( "showTime", XmlConvert.ToString( showTime ) );
						xmlWriter.WriteAttributeString( "detectPlaying", detectPlaying.ToString().ToLower() );
					}
					if( ( to.parameters != null ) && ( to.parameters.Count > 0 ) )
					{
						foreach( Parameter p in to.parameters )
						{
							// Parameters with no name are skipped.
							if( string.IsNullOrEmpty( p.Name ) )
							{
								continue;
							}
							xmlWriter.WriteStartElement( "Param" );
							xmlWriter.WriteAttributeString( "Name", p.Name );
							xmlWriter.WriteAttributeString( "Value", p.Value );
							xmlWriter.WriteEndElement();
						}
					}
					xmlWriter.WriteEndElement();
				}
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndDocument();
			xmlWriter.Flush();
			// Close flushes the writer and releases the file handle. Until then, the file holds a
			// partial document.
			xmlWriter.Close();
			// Only a save that changes the current stage updates the title and takes a new
			// baseline snapshot through KeepValues. That snapshot is what IsChangedStageValues
			// compares against.
			if( changeCurrentStage )
			{
				// ChangeCurrentStage sets currentStageFile and the stage window caption to the
				// saved name.
				ChangeCurrentStage(stageName);
				swh.KeepValues();
			}
			return true;
		}

		/// <summary>
		/// Returns true when any screen raises or waits for at least one event. This decides
		/// whether SaveStage writes the event section.
		/// </summary>
		private bool hasScreenEvent(List<ScreenObject> screenObjects)
		{
			foreach( ScreenObject so in screenObjects )
			{
				if( (so.raiseEventList.Count > 0) || ( so.waitEventList.Count > 0 ) )
				{
					return true;
				}
			}
			return false;
		}

		private void menuItem_Show_StartMenu_Click(object sender, System.EventArgs e)
		{
			ShowStartUpMenu();
		}

		private void menuItem_About_Click(object sender, System.EventArgs e)
		{
			AboutForm af = new AboutForm();
			af.ShowDialog( this );
		}

		private void menuItem_AddMovie_Click(object sender, System.EventArgs e)
		{
			lwh.AddMovie();
		}

		private void menuItem_AddPicture_Click(object sender, System.EventArgs e)
		{
			lwh.AddPicture();
		}

		private void menuItem_AddFlash_Click(object sender, System.EventArgs e)
		{
			lwh.AddFlash();
		}

		/// <summary>
		/// Creates a new SelectStage on each call. No flag tracks it, and the previous reference is
		/// replaced.
		/// </summary>
		public void ShowSelectStage()
		{
			selectStageHandle = new SelectStage();
			selectStageHandle.MdiParent = this;
			selectStageHandle.Show();
		}

		/// <summary>
		/// Likewise creates a new emergency telop window each time and replaces the reference held
		/// in WindowHnd.
		/// </summary>
		internal void ShowEmgTelop()
		{
			WindowHnd.EmgTelop = new EmgTelopWindow();
			WindowHnd.EmgTelop.MdiParent = this;
			WindowHnd.EmgTelop.Show();
		}

		/// <summary>
		/// callFromSelectStage is passed to the dialog before it is shown. newStageWinFlag stops a
		/// second dialog from opening while one exists.
		/// </summary>
		public void ShowNewStage( bool callFromSelectStage )
		{
			if( newStageWinFlag )
			{
				disnHandle.BringToFront();
			}
			else
			{
				disnHandle = new DialogInputStageName();
				disnHandle.MdiParent = this;
                disnHandle.callFromSelectStage = callFromSelectStage;
				newStageWinFlag = true;
				disnHandle.Show();
			}
		}

		/// <summary>
		/// mode becomes SetSchedule only when the window is created. This method does not change
		/// this.Menu.
		/// </summary>
		public void ShowSchedule()
		{
			if( scdWinFlag )
			{
				scdWinHandle.BringToFront();
			}
			else
			{
				scdWinHandle = new ScheduleWindow();
				scdWinHandle.MdiParent = this;
				scdWinFlag = true;
				scdWinHandle.Show();
				mode = Mode.SetSchedule;
			}
		}

		private void menuItem_scClose_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.Close();
		}

		/// <summary>
		/// Closes the schedule window, then sets exit code 0 before ending the message loop.
		/// </summary>
		private void menuItem_scQuit_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.Close();
			Environment.ExitCode = 0;
			Application.Exit();
		}

		private void menuItem_scAbout_Click(object sender, System.EventArgs e)
		{
			AboutForm af = new AboutForm();
			af.ShowDialog( this );
		}

		#endregion

		#region 編集ウィンドウのメニュー
		/// <summary>
		/// The save-as form is owned and non-modal, so this handler returns at once. The save
		/// itself starts from that form.
		/// </summary>
		private void menuItem_SaveAs_Click(object sender, System.EventArgs e)
		{
			SaveStageAs form = new SaveStageAs();
			this.AddOwnedForm( form );
			form.changePosition();
			form.Show();
		}

		/// <summary>
		/// The caption is the fixed prefix followed by the file name.
		/// </summary>
		private void ChangeCurrentStage(string stageFile)
		{
			currentStageFile = stageFile;
			swh.Text = "ステージ - " + currentStageFile;
			swh.Refresh();
		}

		private void menuItem_CloseStage_Click(object sender, System.EventArgs e)
		{
			swh.Close();
		}

		/// <summary>
		/// Toggles the check mark and passes the new state to the stage window's grid.
		/// </summary>
		private void menuItem_UseGrid_Click(object sender, System.EventArgs e)
		{
			MenuItem mi = (MenuItem)sender;
			mi.Checked = ( mi.Checked ) ? false : true;
			swh.UseGrid = mi.Checked;
		}

		private void menuItem_Config_Click( object sender, EventArgs e )
		{
			// When UseWindowFlag.Config is false, a new ConfigWindow is created and stored in
			// WindowHnd.Config, replacing any previous reference. When it is true, the stored
			// window is activated instead.
			if( !this.UseWindowFlag.Config )
			{
				WindowHnd.Config = new ConfigWindow();
				WindowHnd.Config.Owner = this;
				WindowHnd.Config.Show();
			}
			else
			{
				WindowHnd.Config.Activate();
			}
		}

		private void UpdateCurrentTime( Object sender, EventArgs e )
		{
			DateTime dt = DateTime.Now;
			// In a custom format string, / and : are replaced by the culture's date and time
			// separators. HH is the 24-hour clock.
			string TimeString = dt.ToString( "yyyy/MM/dd HH:mm:ss" );
			statusBarPanel3.Text = TimeString;
			statusBar1.Refresh();
		}

		#endregion

		#region スケジュールウィンドウのメニュー
		/// <summary>
		/// The edit items are refreshed from the schedule window's status each time the menu opens.
		/// </summary>
		private void menuItem_scEdit_Popup(object sender, System.EventArgs e)
		{
			this.scActiveEditMenu();
		}

		private void menuItem_scPaste_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.PasteSchedule();
		}

		private void menuItem_scCut_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.CutSchedule();
		}

		private void menuItem_scCopy_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.CopySchedule();
		}

		private void menuItem_scDelete_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.DeleteSchedule();
		}

		private void menuItem_scSelectAll_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.SelectAllSchedule();
		}

		/// <summary>
		/// Disables the six schedule edit items at once. scActiveEditMenu restores them from the
		/// schedule window's status.
		/// </summary>
		internal void scDisableEditMenu()
		{
			this.menuItem_scCopy.Enabled = false;
			this.menuItem_scCut.Enabled = false;
			this.menuItem_scDelete.Enabled = false;
			this.menuItem_scPaste.Enabled = false;
			this.menuItem_scUndo.Enabled = false;
			this.menuItem_scSelectAll.Enabled = false;
		}

		internal void scActiveEditMenu()
		{
			ScheduleWindow.EditMenuStatus status = scdWinHandle.GetEditMenuStatus();
			this.menuItem_scUndo.Enabled = status.Undo;
			this.menuItem_scCut.Enabled = status.Cut;
			this.menuItem_scCopy.Enabled = status.Copy;
			this.menuItem_scPaste.Enabled = status.Paste;
			this.menuItem_scDelete.Enabled = status.Delete;
			this.menuItem_scSelectAll.Enabled = status.SelectAll;
		}

		private void menuItem_scUndo_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.Undo();
		}

		private void menuItem_scCreateSchedule_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.CreateSelectedDateSchedule();
		}

		private void menuItem_scGoToday_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.ChangeScheduleToToday();
		}

		private void menuItem_scGoDefault_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.ChangeScheduleToDefault();
		}

		private void menuItem_scCopySchedule_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.CopySelectedLeftPanelScheduleToClipBord();
		}

		private void menuItem_scPasteSchedule_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.PasteFromClipBoardToLeftPanelSchedule();
		}

		private void menuItem_scDeleteSchedule_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.RemoveSelectedLeftPanelSchedule();
		}

		private void menuItem_scSelectWeek_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.SelectScheduleOfWeek();
		}

		private void menuItem_scSelectMonth_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.SelectScheduleOfMonth();
		}

		private void menuItem_scCalendar_Popup(object sender, System.EventArgs e)
		{
			// A null clipboard object is replaced by an empty DataObject, so GetDataPresent
			// returns false and paste stays disabled. The format checked is the full type name of
			// ChannelInfoSerializable.
			IDataObject data = Clipboard.GetDataObject() ?? new DataObject();
			menuItem_scPasteSchedule.Enabled = data.GetDataPresent( typeof( ChannelInfoSerializable ).FullName );
			// Deleting is disabled while the default schedule is selected.
			menuItem_scDeleteSchedule.Enabled = !scdWinHandle.IsDefaultScheduleSelected();
		}

		private void menuItem_scSave_Click(object sender, System.EventArgs e)
		{
			scdWinHandle.SaveChannel();
		}

		#endregion

		#region スタートアップメニューのメニュー
		private void menuItem_sShowStartUpMenu_Click(object sender, System.EventArgs e)
		{
			ShowStartUpMenu();
		}
		#endregion

		#region ウィンドウメニュー
		/// <summary>
		/// The check mark tracks visibility. Hiding does not close the window, so its handle and
		/// flag stay valid and showing it again restores the same instance.
		/// </summary>
		private void menuItem_ToolWindow_Click( object sender, EventArgs e )
		{
			MenuItem mi = (MenuItem)sender;
			if( mi.Checked )
			{
				mi.Checked = false;
				tph.Visible = false;
			}
			else
			{
				mi.Checked = true;
				tph.Visible = true;
			}
		}

		private void menuItem_StagePropertyWindow_Click( object sender, EventArgs e )
		{
			MenuItem mi = (MenuItem)sender;
			if( mi.Checked )
			{
				mi.Checked = false;
				stgPropHnd.Visible = false;
			}
			else
			{
				mi.Checked = true;
				stgPropHnd.Visible = true;
			}
		}

		private void menuItem_ScreenPropertyWindow_Click( object sender, EventArgs e )
		{
			MenuItem mi = (MenuItem)sender;
			if( mi.Checked )
			{
				mi.Checked = false;
				scrPropHnd.Visible = false;
			}
			else
			{
				mi.Checked = true;
				scrPropHnd.Visible = true;
			}
		}
		
		private void menuItem_LibraryWindow_Click( object sender, EventArgs e )
		{
			MenuItem mi = (MenuItem)sender;
			if( mi.Checked )
			{
				mi.Checked = false;
				lwh.Visible = false;
			}
			else
			{
				mi.Checked = true;
				lwh.Visible = true;
			}
		}

		private void menuItem_TimeLineWindow_Click( object sender, EventArgs e )
		{
			MenuItem mi = (MenuItem)sender;
			if( mi.Checked )
			{
				mi.Checked = false;
				tlh.Visible = false;
			}
			else
			{
				mi.Checked = true;
				tlh.Visible = true;
			}
		}
		#endregion
		/*------------------------------------------
		1.1x版で追加したウインドウの挙動処理
		--------------------------------------------*/
		private void nvAuthor_Move( object sender, EventArgs e )
		{
			if( mode == Mode.EditStage )
			{
				if( menuItem_MoveWith.Checked ) this.MoveFunctionWindows();
				// The stored point is updated even when follow-move is off. Turning the option
				// back on later therefore does not apply the accumulated offset in one jump.
				mainWindowPoint.X = this.Left;
				mainWindowPoint.Y = this.Top;
			}
		}

		/// <summary>
		/// Example: a stored point of (100, 100) and a new position of (130, 90) give moveX = -30
		/// and moveY = 10, so each owned window moves 30 right and 10 up, as the main window did.
		/// The stage window is not moved because it is an MDI child inside the main window.
		/// </summary>
		private void MoveFunctionWindows()
		{
			if( this.stageWinFlag )
			{
				int moveX = this.mainWindowPoint.X - this.Left;
				int moveY = this.mainWindowPoint.Y - this.Top;
				this.tph.Left -= moveX;
				this.tph.Top -= moveY;
				this.stgPropHnd.Left -= moveX;
				this.stgPropHnd.Top -= moveY;
				this.scrPropHnd.Left -= moveX;
				this.scrPropHnd.Top -= moveY;
				this.lwh.Left -= moveX;
				this.lwh.Top -= moveY;
				this.tlh.Left -= moveX;
				this.tlh.Top -= moveY;
			}
		}

		private void menuItem_MoveWith_Click( object sender, EventArgs e )
		{
			( (MenuItem)sender ).Checked = !( (MenuItem)sender ).Checked;
		}

		/// <summary>
		/// The preview player reads the stage file from disk, so unsaved changes must be saved
		/// first or the preview is cancelled.
		/// </summary>
		internal void PreviewStage( object sender, System.EventArgs e )
		{
			string message = string.Empty;
			string title = string.Empty;
			// Answering No cancels the preview. A failed save also cancels it, for example when
			// CheckBeforeSaveStage finds an empty screen.
			if( this.IsChangedStageValues() )
			{
				message = "このステージは変更されているため、プレビューの前に保存する必要があります。\r\n保存しますか？";
				title = this.Text;
				DialogResult dlgResult = MessageBox.Show( this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question );
				if( dlgResult == DialogResult.No )
				{
					return;
				}
				if( !this.SaveStage() )
				{
					return;
				}
			}
            message = "プレビュー画面は\"ESC\"キーで終了します。";
			title = this.Text;
			MessageBox.Show( this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information );
			try
			{
				// The player path is built from the startup folder. The stage path is built from
				// the configured data folder and currentStageFile.
				string playerPath = Path.Combine( System.Windows.Forms.Application.StartupPath, "Melnotix" );
				playerPath = Path.Combine( playerPath, "x86" );
				playerPath = Path.Combine( playerPath, "FdStageScreen.exe" );
				string dataDir = Path.Combine( this.config.DataDir, "stage" );
				dataDir = Path.Combine( dataDir, currentStageFile );

				// The player is started with the stage path and a fixed set of switches. The
				// OpenGL multi-screen switch is added only when the platform player is not in use.
				string argFormat = "-s \"{0}\"  -t false -u 001 -ai true -ss true -a true -pv true -pp {1}";
				// -pp gets the platform-player setting in lower case. Example: with
				// UsePlatformPlayer false and multi-screen OpenGL on, both -pp false and -glmulti
				// true are passed.
				string arg = string.Format( argFormat, dataDir, this.config.BasicSpec.UsePlatformPlayer.ToString().ToLower() );
				if( this.config.BasicSpec.OpenGLEnabledOnMultiScreen && (!this.config.BasicSpec.UsePlatformPlayer ) )
				{
					arg += " -glmulti true";
				}
				if( this.config.BasicSpec.OpenGLEnabledOnTelopScreen )
				{
					arg += " -gltelop true";

				}
				ProcessStartInfo psi = new ProcessStartInfo( playerPath );
				psi.Arguments = arg;
				psi.UseShellExecute = false;
				// UseShellExecute false starts the executable directly with the argument string.
				Process p = Process.Start( psi );
				// WaitForInputIdle blocks until the player is ready for input, but not until it
				// exits.
				p.WaitForInputIdle();
			}
			catch( Exception e1 )
			{
				message = string.Format( "プレビューを起動時にエラーが発生しました。({0})", e1.Message );
				MessageBox.Show( this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}

		/// <summary>
		/// Compares the live stage, screens and timeline objects field by field against the
		/// snapshot taken at load or save. It returns on the first difference found.
		/// </summary>
		internal bool IsChangedStageValues()
		{
			// ステージの属性比較
			if( swh.orgStageObj.StageType != swh.stage.StageType )
			{
				return true;
			}
			if( swh.orgStageObj.BgColor != swh.stage.BgColor )
			{
				return true;
			}
			if( swh.orgStageObj.BgImage != swh.stage.BgImage )
			{
				return true;
			}
			if( swh.orgStageObj.Width != swh.stage.Width )
			{
				return true;
			}
			if( swh.orgStageObj.Height != swh.stage.Height )
			{
				return true;
			}
			if( swh.orgStageObj.ZoomToDesktop != swh.stage.ZoomToDesktop )
			{
				return true;
			}
			if( swh.orgStageObj.ScreenCoreection != swh.stage.ScreenCoreection )
			{
				return true;
			}
			if( swh.orgStageObj.X != swh.stage.X )
			{
				return true;
			}
			if( swh.orgStageObj.Y != swh.stage.Y )
			{
				return true;
			}
			// Equal counts keep the per-index loops below in range. A reorder that keeps the same
			// count is caught by the ID check.
			if( swh.screenObjects.Count != swh.orgScreenObjects.Count )
			{
				return true;
			}

			// Screen fields are compared in a fixed order, and the first mismatch returns true.
			// The event lists are compared through IsMatchScreenEvent.
			for( int i = 0; i < swh.screenObjects.Count; i++ )
			{
				if( swh.orgScreenObjects[i].screenID != swh.screenObjects[i].screenID )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].screenType != swh.screenObjects[i].screenType )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].name != swh.screenObjects[i].name )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].X != swh.screenObjects[i].X )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].Y != swh.screenObjects[i].Y )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].Z != swh.screenObjects[i].Z )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].Width != swh.screenObjects[i].Width )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].Height != swh.screenObjects[i].Height )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].BackColor != swh.screenObjects[i].BackColor )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].lockScreen != swh.screenObjects[i].lockScreen )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].graphicsType != swh.screenObjects[i].graphicsType )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].screenSubType != swh.screenObjects[i].screenSubType )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].parameters != swh.screenObjects[i].parameters )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].moviePlayer != swh.screenObjects[i].moviePlayer )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].flashPlayer != swh.screenObjects[i].flashPlayer )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].webBrowser != swh.screenObjects[i].webBrowser )
				{
					return true;
				}
				if( swh.orgScreenObjects[i].contentFinishedBehavior != swh.screenObjects[i].contentFinishedBehavior )
				{
					return true;
				}
				if( !swh.orgScreenObjects[i].IsMatchScreenEvent( swh.screenObjects[i] ) )
				{
					return true;
				}
			}
			// The timeline loop indexes the snapshot with the live index. It depends on the screen
			// count check above to keep the two lists the same length.
			for( int i = 0; i < swh.screenTimeLineObjs.Count; i++ )
			{
				// This field list is kept separately from the one SaveStage writes, so a new
				// TimeLineObject field has to be added to both to be saved and detected.
				if( swh.orgScreenTimeLineObjs[i].tlo.Count != swh.screenTimeLineObjs[i].tlo.Count )
				{
					return true;
				}
				for( int j = 0; j < swh.screenTimeLineObjs[i].tlo.Count; j++ )
				{
					TimeLineObject to0 = swh.orgScreenTimeLineObjs[i].tlo[j];
					TimeLineObject to1 = swh.screenTimeLineObjs[i].tlo[j];
					if( to0.mediaType != to1.mediaType )
					{
						return true;
					}
					if( to0.fileName != to1.fileName )
					{
						return true;
					}
					if( to0.showTime != to1.showTime )
					{
						return true;
					}
					if( to0.transInTime != to1.transInTime )
					{
						return true;
					}
					if( to0.transInType != to1.transInType )
					{
						return true;
					}
					if( to0.transOutTime != to1.transOutTime )
					{
						return true;
					}
					if( to0.transOutType != to1.transOutType )
					{
						return true;
					}
					if( to0.detectPlaying != to1.detectPlaying )
					{
						return true;
					}
					if( to0.offsetX != to1.offsetX )
					{
						return true;
					}
					if( to0.offsetY != to1.offsetY )
					{
						return true;
					}
					if( to0.wait != to1.wait )
					{
						return true;
					}
					if( to0.step != to1.step )
					{
						return true;
					}
					if( to0.waitAuto != to1.waitAuto )
					{
						return true;
					}
					if( to0.bgcolor != to1.bgcolor )
					{
						return true;
					}
					if( to0.fgcolor != to1.fgcolor )
					{
						return true;
					}
					if( to0.fontname != to1.fontname )
					{
						return true;
					}
					if( to0.fontsize != to1.fontsize )
					{
						return true;
					}
					if( to0.bold != to1.bold )
					{
						return true;
					}
					if( to0.italic != to1.italic )
					{
						return true;
					}
					if( to0.transparent != to1.transparent )
					{
						return true;
					}
					if( to0.antialias != to1.antialias )
					{
						return true;
					}
					if( to0.playingDirection != to1.playingDirection )
					{
						return true;
					}
					if( to0.preload != to1.preload )
					{
						return true;
					}
					if( to0.playingDuration != to1.playingDuration )
					{
						return true;
					}
					if( to0.left != to1.left )
					{
						return true;
					}
					if( to0.top != to1.top )
					{
						return true;
					}
					if( to0.zoomFactor != to1.zoomFactor )
					{
						return true;
					}
					// Two null parameter lists count as equal. Exactly one null counts as a
					// change.
					if( to0.parameters != null && to1.parameters != null )
					{
						if( !to0.parameters.IsMatch( to1.parameters ) )
						{
							return true;
						}
					}
					else if( to0.parameters != null || to1.parameters != null )
					{
						return true;
					}
				}
			}
			return false;
		}
		

		/// <summary>
		/// After the key is entered, the title and limits are rebuilt. The startup menu is
		/// recreated so it reflects the new edition, and a failed check quits the application.
		/// </summary>
		private void ShowInputLisenceKey(object sender, System.EventArgs e)
		{
			CheckLicenseKey cl = new CheckLicenseKey( LicenseKey.NextScreenApp.Editor);

            if (!this.SetWindowTitle())
            {
                this.QuitApp();
                return;
            }

			if( sumh != null )
			{
				sumh.Close();
				this.ShowStartUpMenu();
			}
		}

		private void menuItem_scChannelConfig_Click(object sender, System.EventArgs e)
		{
			// On Yes, unsaved schedule changes are saved first. No returns without opening any
			// dialog.
			if( scdWinHandle.IsChangedSchedule() )
			{
				string cap = "保存の確認";
				string msg = "チャネルは変更されています。\r\nチャネルを設定するためにはチャネル（スケジュール）を保存する必要があります。\r\nチャネルを保存しますか？";
				DialogResult dr = MessageBox.Show( this, msg, cap, MessageBoxButtons.YesNo, MessageBoxIcon.Question );
				if( dr == DialogResult.Yes )
				{
					scdWinHandle.SaveChannel();
				}
				else
				{
					return;
				}
			}


			// In scheduler-only mode, channel setup goes through the uploader dialog. All-in-one
			// configs use the all-in-one uploader type.
			if( IsSchedulerOnlyMode() )
			{
				MelnotixUploaderDialog dlg = new MelnotixUploaderDialog();
				MelnotixUploaderDialog.UploaderTypes ut = this.Config.AllInOne ? MelnotixUploaderDialog.UploaderTypes.MelnotixAllInOneUploader : MelnotixUploaderDialog.UploaderTypes.MelnotixUploader;
				dlg.UploaderType = ut;
				dlg.ShowDialog( this );
				return;
			}
			// Outside scheduler-only mode, the channel configuration form gets the channel folder
			// under DataDir, the schedule window's channels and the config.
			string channelDirPath = Path.Combine( config.DataDir, "channel" );
			ChannelConfigForm channelConfigForm = new ChannelConfigForm( channelDirPath, scdWinHandle.AllChannels, config );
			channelConfigForm.ShowDialog( this );
		}

		internal string GetWindowHandleHexString( IntPtr hwnd )
		{
			// Example: a handle of 0x1A2B gives "0x1A2B", hex in upper case.
			return string.Format( "0x{0}", hwnd.ToString( "X" ) );
		}

		internal string GetFdUploadManagerPath()
		{
			// Returns the full path when the upload manager exists. Otherwise it shows an error
			// and returns empty, so callers must treat an empty result as a signal to stop.
			string path = Application.StartupPath;
			path = Path.Combine( path, @"Melnotix\x86\FdUploadManager.exe" );
			if( System.IO.File.Exists( path ) )
			{
				return path;
			}
			MessageBox.Show( this, "この機能を利用するためのモジュール（プログラム）が見つかりません。\nNextScreenを修復または再インストールする必要があります。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand );
			return string.Empty;
		}

		private void menuItem_ShowUploadLog_Click( object sender, EventArgs e )
		{
			// The log shown depends on the mode: "UploadLog.txt" in scheduler-only mode, otherwise
			// "EditorLog.txt". Both are under DataDir\Log\Editor.
			string logFileName = this.IsSchedulerOnlyMode() ? "UploadLog.txt" : "EditorLog.txt";
			string path = config.DataDir + @"\Log\Editor\" + logFileName;
			if( System.IO.File.Exists( path ) )
			{
				// Process.Start with a file path opens the file through its file association, so
				// the log appears in the user's default viewer.
				System.Diagnostics.Process.Start( path );
			}
			else
			{
				string message = "表示できる最新のログがありません。\r\nログフォルダを開きますか？";
				string caption = this.dialogCommonTitle;
				DialogResult dr = MessageBox.Show( this, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question );
				if( dr == DialogResult.Yes )
				{
					// A placeholder sender and empty EventArgs are passed because the folder
					// handler uses neither.
					this.menuItem_OpenLogFolder_Click( new object(), new EventArgs() );
				}
			}
		}

		private void menuItem_OpenLogFolder_Click( object sender, EventArgs e )
		{
			string path = config.DataDir + @"\Log\Editor";
			if( Directory.Exists( path ) )
			{
				// 空白や \ を含むパスも一つの引数のまま渡るよう、引用符で囲む
				ProcessStartInfo psi = new ProcessStartInfo( "explorer.exe", "\"" + path + "\"" );
				System.Diagnostics.Process.Start( psi );
			}
			else
			{
				string message = "ログフォルダが見つかりません。";
				string caption = this.dialogCommonTitle;
				MessageBox.Show( this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		#region 背景イメージ読み込み
		private void ReadBackGroundImage()
		{
			string path = @"about.png";
			// about.png is looked up relative to the current working directory, not the
			// executable's folder.
			if( File.Exists( path ) )
			{
				FileStream fs = null;
				try
				{
					// The image is copied so that the stream can be closed once it has been read.
					fs = new FileStream( path, FileMode.Open );
					using( Image img = Image.FromStream( fs ) )
					{
						ExBkImage = new Bitmap( img );
					}
				}
				catch
				{
				}
				finally
				{
					if( fs != null )
					{
						try
						{
							fs.Close();
						}
						catch
						{
						}
					}
				}
			}
		}
		#endregion

		private void menuItem_NewWeb_Click( object sender, EventArgs e )
		{
			NewWeb();
		}

		private void ShowManual( object sender, EventArgs e )
		{
			string ehelpPath;
			// Scheduler-only mode and normal mode launch different manual executables. A missing
			// file or a failed start does nothing visible.
			if( this.IsSchedulerOnlyMode() )
			{
				ehelpPath = Path.Combine( System.Windows.Forms.Application.StartupPath, @"Melnotix\x86\FdManual.exe" );
			}
			else
			{
				ehelpPath = Path.Combine( System.Windows.Forms.Application.StartupPath, @"ManualMan.exe" );
			}
			if( System.IO.File.Exists( ehelpPath ) )
			{
				try
				{
					Process.Start( ehelpPath );
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// The menu item is enabled only when ManualMan.exe exists. In scheduler-only mode
		/// ShowManual starts a different executable, which this check does not look at.
		/// </summary>
		private void CheckHelpFile( MenuItem helpMenuItem )
		{
			string ehelpPath = Path.Combine( System.Windows.Forms.Application.StartupPath, @"ManualMan.exe" );
			if( System.IO.File.Exists( ehelpPath ) )
			{
				helpMenuItem.Enabled = true;
			}
			else
			{
				helpMenuItem.Enabled = false;
			}
		}

		private void menuItem_sHelp_Popup( object sender, EventArgs e )
		{
			CheckHelpFile( menuItem_sNsManual );
		}

		private void menuItem_Help_Popup( object sender, EventArgs e )
		{
			CheckHelpFile( menuItem_nsManual );
		}

		private void menuItem_scHelp_Popup( object sender, EventArgs e )
		{
			CheckHelpFile( menuItem_scNsManual );
		}

		private void menuItem_SetWindowToDefaultPosAndSize_Click( object sender, EventArgs e )
		{
			this.SetWindowPosAndSizeToDefaultOnEditStage();
		}

		/// <summary>
		/// The channel menu handlers from here on pass each command straight to the schedule
		/// window.
		/// </summary>
		private void menuItem_Upload_Click( object sender, EventArgs e )
		{
			scdWinHandle.Upload();
		}

		private void menuItem_scAddChannel_Click( object sender, EventArgs e )
		{
			scdWinHandle.AddChannel();
		}

		private void menuItem_scDeleteChannel_Click( object sender, EventArgs e )
		{
			scdWinHandle.DeleteChannel();
		}

		private void menuItem_scMoveChannel_Click( object sender, EventArgs e )
		{
			scdWinHandle.ShowMoveTabDialog();
		}

		private void menuItem_scRenameChannel_Click( object sender, EventArgs e )
		{
			scdWinHandle.ShowTabRenameBox();
		}


		private void ShowPptToImageForm( object sender, EventArgs e )
		{
			this.ShowPptToImageForm( "" );
		}

		/// <summary>
		/// The dialog is reused between calls. If showing it throws, a new instance is made once
		/// without a source file, and a second failure is ignored.
		/// </summary>
		internal void ShowPptToImageForm( string filePath )
		{
			try
			{
				if( this.pptToImageForm == null )
				{
					this.pptToImageForm = new PptToImageForm();
				}
				// The source path is set on each call, so an empty path from the menu replaces any
				// path left over from an earlier call.
				this.pptToImageForm.SourceFilePath = filePath;
				this.pptToImageForm.DataFolderPath = this.config.DataDir;
				this.pptToImageForm.ShowDialog( this );
			}
			catch
			{
				try
				{
					this.pptToImageForm = new PptToImageForm();
					this.pptToImageForm.DataFolderPath = this.config.DataDir;
					this.pptToImageForm.ShowDialog( this );
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Saves the main window position, size and state along with the product version, then
		/// shuts down the helper player. Errors are ignored so closing is never blocked.
		/// </summary>
		private void NsAuthor_FormClosing( object sender, FormClosingEventArgs e )
		{
			// Location and Size are read in whatever state the window is in. When the window is
			// maximized, they hold the maximized bounds, which SetWindowPositionBySavedConfig then
			// accepts or resets by its size limits.
			try
			{
				// ウィンドウ位置とサイズの保存
				Settings.Default.MainWindowPos = this.Location;
				Settings.Default.MainWindowSize = this.Size;
				Settings.Default.MainWindowState = this.WindowState;
				Settings.Default.MainWindowDefined = true;
				// The version stamp written here lets the next start skip Settings.Upgrade.
				Settings.Default.Version = Application.ProductVersion;
				Settings.Default.Save();
				CloseFdMediaPlayer();
			}
			catch
			{
			}
		}

		/// <summary>
		/// The player is first asked to close its main window. If it has not exited within 100 ms,
		/// it is killed.
		/// </summary>
		private void CloseFdMediaPlayer()
		{
			try
			{
				if( this.FdMediaPlayerProc != null )
				{
					this.FdMediaPlayerProc.CloseMainWindow();
					if( !this.FdMediaPlayerProc.WaitForExit( 100 ) )
					{
						this.FdMediaPlayerProc.Kill();
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Settings from an earlier product version are upgraded once, then stamped with the
		/// current version. Positions outside the virtual screen fall back to its top-left. Sizes
		/// below 640x480 or larger than the screen fall back to 1024x768. A saved minimized state
		/// opens as normal. Any exception returns false, which triggers the reset-and-restart path
		/// in Load.
		/// </summary>
		private bool SetWindowPositionBySavedConfig()
		{
			try
			{
				// Settings.Upgrade copies values saved by an earlier version into the current one.
				// Stamping the version afterwards makes this run once per new version.
				if( Settings.Default.Version != Application.ProductVersion )
				{
					Settings.Default.Upgrade();
					Settings.Default.Version = Application.ProductVersion;
					Settings.Default.Save();
				}
				if( Settings.Default.MainWindowDefined )
				{
					this.StartPosition = FormStartPosition.Manual;
					// Example on a single 1920x1080 screen at the origin: a saved X of 2500 is
					// outside 0..1920 and becomes 0. A saved width of 500 is under 640 and becomes
					// 1024.
					int minX = SystemInformation.VirtualScreen.Left;
					int minY = SystemInformation.VirtualScreen.Top;
					int maxX = SystemInformation.VirtualScreen.Width;
					int maxY = SystemInformation.VirtualScreen.Height;
					Point appPos = Settings.Default.MainWindowPos;
					this.Left = ( appPos.X < minX ) || ( appPos.X > maxX ) ? minX : appPos.X;
					this.Top = ( appPos.Y < minY ) || ( appPos.Y > maxY ) ? minY : appPos.Y;
					Size appSize = Settings.Default.MainWindowSize;
					this.Width = ( appSize.Width < 640 ) || ( appSize.Width > maxX ) ? 1024 : appSize.Width;
					this.Height = ( appSize.Height < 480 ) || ( appSize.Height > maxY ) ? 768 : appSize.Height;
					if( Settings.Default.MainWindowState == FormWindowState.Minimized )
					{
						this.WindowState = FormWindowState.Normal;
					}
					else
					{
						this.WindowState = Settings.Default.MainWindowState;
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		private void menuItem_scDeleteChannelConfig_Click( object sender, EventArgs e )
		{
			string caption = "チャネル設定の削除";
			// Deletes every file directly in the channel folder and cannot be undone. Afterwards
			// the schedule window is disposed and its flag cleared, so the next ShowSchedule
			// builds a new one.
			string msg = string.Format( "すべてのスケジュールとチャネル設定を削除します。{0}チャネル設定ができない場合やすべてのスケジュールを削除し初期化したい場合にこの機能を使用します。{0}※この動作は取り消すことができません。注意してください。{0}{0}削除を続けますか？", Environment.NewLine );
			DialogResult dr = MessageBox.Show( this, msg, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning );
			if( dr == DialogResult.Yes )
			{
				try
				{
					string channelDirPath = Path.Combine( config.DataDir, "channel" );
					// Only files directly inside the channel folder are deleted, and subfolders
					// and the folder itself remain. A missing folder goes straight to the success
					// message.
					if( Directory.Exists( channelDirPath ) )
					{
						DirectoryInfo channelDirInfo = new DirectoryInfo( channelDirPath );
						FileInfo[] channelFileInfos = channelDirInfo.GetFiles();
						foreach( FileInfo fi in channelFileInfos )
						{
							fi.Delete();
						}
					}
					
					caption = dialogCommonTitle;
					msg = string.Format( "すべてのスケジュールとチャネル設定を削除しました。" );
					MessageBox.Show( this, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Information );
					// The schedule window is disposed rather than closed, and the startup menu
					// takes over.
					this.scdWinHandle.Dispose();
					this.scdWinFlag = false;
					this.ShowStartUpMenu();
				}
				catch( Exception ex )
				{
					caption = "チャネル設定の削除エラー";
					msg = string.Format( "すべてのスケジュールとチャネル設定の削除中にエラーが発生しました。{0}{1}", Environment.NewLine, ex.Message );
					MessageBox.Show( this, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
		}

		/// <summary>
		/// Returns the running helper player, or starts it again if it is gone, not responding, or
		/// cannot be queried. The result may still be null if starting fails.
		/// </summary>
		internal Process GetFdMediaPlayerProcess()
		{
			if( this.FdMediaPlayerProc != null )
			{
				try
				{
					// Refresh discards cached process information, so Responding reflects the
					// player's current state. Kill, or any query on an exited process, throws, and
					// the catch then drops the reference before relaunching.
					this.FdMediaPlayerProc.Refresh();
					if( this.FdMediaPlayerProc.Responding )
					{
						return this.FdMediaPlayerProc;
					}
					this.FdMediaPlayerProc.Kill();
					this.FdMediaPlayerProc = null;
				}
				catch
				{
					this.FdMediaPlayerProc = null;
				}
			}
			// The relaunch runs on the calling thread and blocks in WaitForInputIdle until the new
			// player is ready.
			this.LaunchFdMediaPlayer();
			return this.FdMediaPlayerProc;
		}

		/// <summary>
		/// Starts the helper player minimized, with a per-user control folder. Access goes through
		/// a locked property because this runs on a background thread at startup. Any failure
		/// leaves the process reference null.
		/// </summary>
		private void LaunchFdMediaPlayer()
		{
			string mediaPlayerFilePath = Path.Combine( "Melnotix", "x86" );
			mediaPlayerFilePath = Path.Combine( mediaPlayerFilePath, "FdMediaPlayerStd.exe" );
			string mediaPlayerPath = Path.Combine( Application.StartupPath, mediaPlayerFilePath );
			if( !System.IO.File.Exists( mediaPlayerPath ) )
			{
				this.FdMediaPlayerProc = null;
				return;
			}
			// The control folder is created if needed. If it cannot be created, no player is
			// started.
			string ctrlFolder = this.GetFdMediaPlayerControlFolder();
			if( !System.IO.Directory.Exists( ctrlFolder ) )
			{
				try
				{
					Directory.CreateDirectory( ctrlFolder );
				}
				catch
				{
					this.FdMediaPlayerProc = null;
					return;
				}
			}


			bool debug = false;
			// Example arguments: -hc true, -cd with the quoted control folder, -t true, -pp true
			// or false in lower case, and -mc False, because the debug flag's ToString is not
			// lower-cased.
			string arg = string.Format( "-hc true -cd \"{0}\" -t true -pp {1} -mc {2}", ctrlFolder, this.Config.BasicSpec.UsePlatformPlayer.ToString().ToLower(), debug.ToString() );
			ProcessStartInfo psi = new ProcessStartInfo( mediaPlayerPath, arg );
			try
			{
				psi.WindowStyle = ProcessWindowStyle.Minimized;
				this.FdMediaPlayerProc = System.Diagnostics.Process.Start( psi );
				this.FdMediaPlayerProc.WaitForInputIdle();
			}
			catch
			{
				this.FdMediaPlayerProc = null;
			}
		}

		/// <summary>
		/// Built under the per-user LocalApplicationData folder with fixed subfolders, so each
		/// Windows user gets a separate control folder. The folder is not created here.
		/// </summary>
		internal string GetFdMediaPlayerControlFolder()
		{
			string ctrlFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			ctrlFolder = Path.Combine( ctrlFolder, "Ralvanex.com" );
			ctrlFolder = Path.Combine( ctrlFolder, "NsEditor" );
			ctrlFolder = Path.Combine( ctrlFolder, "FdMediaPlayer" );
			ctrlFolder = Path.Combine( ctrlFolder, "control" );
			return ctrlFolder;
		}

		/// <summary>
		/// Talks to the helper through files: the command is written to "command.fdc" in the
		/// control folder after any old copy is deleted. Returns false if the write fails.
		/// </summary>
		internal bool SendCommandToFdMediaPlayer( string command, string ctrlFolder )
		{
			// An empty folder argument means the default control folder. Directory creation sits
			// outside the try, so a failure there throws to the caller instead of returning false.
			if( string.IsNullOrEmpty( ctrlFolder ) )
			{
				ctrlFolder = GetFdMediaPlayerControlFolder();
			}
			if( !Directory.Exists( ctrlFolder ) )
			{
				Directory.CreateDirectory( ctrlFolder );
			}
			string path = Path.Combine( ctrlFolder, "command.fdc" );
			try
			{
				// File.Delete does not throw for a missing file. StreamWriter with append false
				// then creates the file again and writes the command followed by a line break in
				// UTF-8.
				File.Delete( path );
				using( System.IO.StreamWriter sw = new StreamWriter( path, false ) )
				{
					sw.WriteLine( command );
					sw.Flush();
					sw.Close();
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Reads "response.fdc" as UTF-8. A missing folder or a read failure gives an empty string,
		/// so callers cannot tell "no reply" from an empty reply.
		/// </summary>
		internal string ReceiveResponseFromFdMediaPlayer( string ctrlFolder )
		{
			if( string.IsNullOrEmpty( ctrlFolder ) )
			{
				ctrlFolder = GetFdMediaPlayerControlFolder();
			}
			if( !Directory.Exists( ctrlFolder ) )
			{
				return string.Empty;
			}
			string path = Path.Combine( ctrlFolder, "response.fdc" );
			try
			{
				using( System.IO.StreamReader sr = new StreamReader( path, Encoding.GetEncoding( "utf-8" ) ) )
				{
					// The whole file is returned as one string, line breaks included.
					string responseBody = sr.ReadToEnd();
					sr.Close();
					return responseBody;
				}
			}
			catch
			{
				return string.Empty;
			}
		}

		private void menuItem_ExportChannelData_Click( object sender, EventArgs e )
		{
			this.scdWinHandle.Export();
		}

		#region FdMediaPlayerにコンテンツを表示させるとき用
		/// <summary>
		/// Opens a file in the helper player and blocks the calling UI until the player exits.
		/// Movie, image and flash share one set of switches, and web uses another. The player
		/// window is tied to parent once it is idle, and focus returns to parent after the player
		/// closes.
		/// </summary>
		internal void LaunchFdMediaPlayer( string filePath, FdMediaPlayerModes mode, Control parent )
		{
			try
			{
				// Both the content file and the player must exist. Otherwise the call returns
				// without any message.
				if( !System.IO.File.Exists( filePath ) )
				{
					return;
				}
				string playerPath = Path.Combine( "Melnotix\\x86", "FdMediaPlayerStd.exe" );
				playerPath = Path.Combine( Application.StartupPath, playerPath );
				if( !System.IO.File.Exists( playerPath ) )
				{
					return;
				}
				string arg = string.Empty;
				// A mode outside the four listed leaves arg empty, so only -f and -pp are passed.
				switch( mode )
				{
					case FdMediaPlayerModes.Movie:
					case FdMediaPlayerModes.Image:
					case FdMediaPlayerModes.Flash:
						arg = "-hc false -ha true -sb false";
						break;
					case FdMediaPlayerModes.Web:
						arg = "-hc true -ha false -sb true";
						break;
				}
				// Example for an image: -f with the quoted path, then -hc false -ha true -sb
				// false, then -pp with the platform-player setting in lower case.
				string argStr = string.Format( "-f \"{0}\" {1} -pp {2}", filePath, arg, this.config.BasicSpec.UsePlatformPlayer.ToString().ToLower() );
				ProcessStartInfo psi = new ProcessStartInfo( playerPath, argStr );
				Process proc = Process.Start( psi );
				// WaitForInputIdle without a timeout waits until the player is idle, and a player
				// without a graphical interface makes it throw into the outer catch.
				// MainWindowHandle is read after Refresh, and a zero handle is skipped. In Win32,
				// SetWindowLongPtr with GWL_HWNDPARENT changes a top-level window's owner, here to
				// parent.
				if( proc.WaitForInputIdle() )
				{
					proc.Refresh();
					IntPtr hWnd = proc.MainWindowHandle;
					if( hWnd != IntPtr.Zero )
					{
						HandleRef hr = new HandleRef( parent, hWnd );
						Ralvanex.Utilites.WinUser.SetWindowLongPtr( hr, (int)Ralvanex.Utilites.WinUser.GWL.GWL_HWNDPARENT, parent.Handle );
					}
				}
				// WaitForExit has no timeout, so the UI thread is blocked until the player closes.
				proc.WaitForExit();
				// Pending messages are processed before focus is given back to parent.
				Application.DoEvents();
				parent.Focus();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes the URL as an Internet shortcut to a fixed temp file name, so each call
		/// overwrites the last one. Returns empty on failure.
		/// </summary>
		internal string CreateWebTemporaryUrlFile( string url )
		{
			try
			{
				// The file lives in the user's temp folder. Successive calls share it, so a path
				// returned earlier ends up holding the later URL.
				string path = Path.Combine( Path.GetTempPath(), "fdmp_current.url" );
				using( StreamWriter writer = new StreamWriter( path ) )
				{
					writer.WriteLine( "[InternetShortcut]" );
					writer.WriteLine( string.Format( "url={0}", url ) );
					writer.Flush();
					writer.Close();
				}
				return path;
			}
			catch
			{
				return string.Empty;
			}
		}

		#endregion

		/// <summary>
		/// 全ウィンドウのTopMostプロパティを一時的にtrueにし、html形式のスケジュールを開く際などに
		/// ウィンドウが裏に隠れてしまわないようにする。
		/// </summary>
		internal void SetTopMostTemporary()
		{
			// Raising and then lowering TopMost brings every editor window to the front once
			// without keeping them pinned. DoEvents lets the change take effect between the two
			// steps.
			this.TopMost = true;
			if( this.swh != null ) this.swh.TopMost = true;
			if( this.tph != null ) this.tph.TopMost = true;
			if( this.scrPropHnd != null ) this.scrPropHnd.TopMost = true;
			if( this.stgPropHnd != null ) this.stgPropHnd.TopMost = true;
			if( this.lwh != null ) this.lwh.TopMost = true;
			if( this.tlh != null ) this.tlh.TopMost = true;
			Application.DoEvents();
			this.TopMost = false;
			if( this.swh != null ) this.swh.TopMost = false;
			if( this.tph != null ) this.tph.TopMost = false;
			if( this.scrPropHnd != null ) this.scrPropHnd.TopMost = false;
			if( this.stgPropHnd != null ) this.stgPropHnd.TopMost = false;
			if( this.lwh != null ) this.lwh.TopMost = false;
			if( this.tlh != null ) this.tlh.TopMost = false;
		}

		/// <summary>
		/// Finds another process with the same executable name whose main module path matches this
		/// executable, ignoring case, and which has a main window. A process that has not yet
		/// created its window is not counted.
		/// </summary>
		public static bool IsEditorStarted( out IntPtr hWnd )
		{
			hWnd = IntPtr.Zero;
			string exePath = Application.ExecutablePath;
			string exeName = Path.GetFileNameWithoutExtension( exePath );
			// The current process is in this list too. It is not counted because Main calls this
			// method before Application.Run, when this process has no main window yet.
			Process[] procs = Process.GetProcessesByName( exeName );
			foreach( Process proc in procs )
			{
				// Same-named processes started from another path are skipped, so only a copy of
				// this exact installation blocks startup.
				if( string.Compare( exePath, proc.MainModule.FileName, true ) != 0 )
				{
					continue;
				}
				// A matching process without a main window is passed over, and the search
				// continues with the next one.
				if( proc.MainWindowHandle != IntPtr.Zero )
				{
					hWnd = proc.MainWindowHandle;
					return true;
				}
			}
			return false;
		}

		public void ShowThumbnailWindow( string filePath, Point point, double duration, bool plusQuestion  )
		{
			// With thumbnails turned off in the configuration, nothing is created or shown.
			if( !this.config.BasicSpec.UseThumbnail )
			{
				return;
			}
			if( this.thumbsForm == null )
			{
				this.thumbsForm = new ThumbnailForm();
			}

			if( this.thumbnail == null )
			{
				this.thumbnail = new Thumbnail( this.config );
			}
			// The thumbnail image is loaded only when the hovered path changes, compared without
			// regard to case.
			if( string.Compare( this.thumbnailFilePath, filePath, true ) != 0 )
			{
				this.thumbnailFilePath = filePath;
				Image img = this.thumbnail.GetThumbnailImage( filePath );
				this.thumbsForm.SetImage( img );
			}
			if( !this.thumbsForm.Visible )
			{
				this.thumbsForm.Show();
			}
			// The window is shown before it is moved, because MoveThumbnailWindow does nothing
			// while the window is hidden.
			this.MoveThumbnailWindow( point );
		}

		/// <summary>
		/// Formats seconds as hh:mm:ss, with up to two decimals on the seconds. 0 gives "00:00:00"
		/// and negative values give "--:--:--". Example: 3725.5 gives 1 h, 2 min, 5.5 s, which is
		/// "01:02:05.5".
		/// </summary>
		public static string GetDurationString( double sec )
		{
			string durationString = string.Empty;
			if( sec == 0 )
			{
				return "00:00:00";
			}
			if( sec < 0 )
			{
				return "--:--:--";
			}
			int hour = 0;
			int minute = 0;
			double second = 0;
			// Hours are not capped at 24. Example: 90000 seconds gives 25 hours and no remainder,
			// which is "25:00:00".
			hour = (int)( sec / 3600 );
			second = sec % 3600;
			if( second > 0 )
			{
				minute = (int)( second / 60 );
				second = second % 60;
			}
			durationString = string.Format( "{0:00}:{1:00}:{2:00.##}", hour, minute, second );
			return durationString;
		}

		internal void ClearThumbnailFilePath()
		{
			thumbnailFilePath = string.Empty;
		}

		public void HideThumbnailWindow()
		{
			// Does nothing when thumbnails are off or the form was never created. Hiding keeps the
			// form and its cached image for the next hover.
			if( !this.config.BasicSpec.UseThumbnail )
			{
				return;
			}
			if( this.thumbsForm == null )
			{
				return;
			}
			this.thumbsForm.Hide();
		}

		public void MoveThumbnailWindow( Point point )
		{
			if( !this.config.BasicSpec.UseThumbnail )
			{
				return;
			}
			if( this.thumbsForm == null )
			{
				return;
			}
			if( !this.thumbsForm.Visible )
			{
				return;
			}
			// The window sits 12 px right of and 88 px above the given point.
			thumbsForm.Left = point.X + 12;
			// Example: a point of (400, 300) gives Left 412 and Top 212.
			thumbsForm.Top = point.Y - 88;
		}

		private void menuItem_RebuildThumbnail_Click( object sender, EventArgs e )
		{
			Ralvanex.Component.MultiSelectTreeView.MultiTreeNodeCollection mtnc = this.lwh.SelectedTreeViewNodes;
			if( mtnc == null )
			{
				return;
			}
			if( mtnc.Count < 1 )
			{
				return;
			}
			// Each selected library node contributes its FullPath, and force true is passed to
			// RebuildThumbnail.
			List<string> pathList = new List<string>();
			foreach( TreeNode tn in mtnc )
			{
				pathList.Add( tn.FullPath );
			}
			this.RebuildThumbnail( pathList, true );
		}

		private void menuItem_Library_Popup( object sender, EventArgs e )
		{
			Ralvanex.Component.MultiSelectTreeView.MultiTreeNodeCollection mtnc = this.lwh.SelectedTreeViewNodes;
			bool enabled = false;
			if( mtnc != null && mtnc.Count > 0 )
			{
				enabled = true;
			}
			// Thumbnail creation is offered only while at least one library node is selected.
			this.menuItem_RebuildThumbnail.Enabled = enabled;
		}

		private void menuItem_Edit_Popup( object sender, EventArgs e )
		{
			menuItem_Edit_Copy.Enabled = false;
			menuItem_Edit_Paste.Enabled = false;
			// Copy and paste are enabled only for the window that was last active, and only when
			// the clipboard holds that window's data type. With no active window, both stay
			// disabled.
			if( lastActivateWindow != null )
			{
				IDataObject data = Clipboard.GetDataObject();
				if( lastActivateWindow is StageWindow )
				{
					if( data != null && data.GetDataPresent( typeof( ScreenObjectBase ) ) )
					{
						menuItem_Edit_Paste.Enabled = true;
					}
					foreach( ScreenObject so in swh.screenObjects )
					{
						if( so.selected )
						{
							menuItem_Edit_Copy.Enabled = true;
							break;
						}
					}
				}
				else if( lastActivateWindow is TimeLine )
				{
					if( data != null && data.GetDataPresent( typeof( List<ContentObjectBase> ) ) )
					{
						menuItem_Edit_Paste.Enabled = true;
					}
					if( this.tlh.GetSelectedTimeLineObject() != null )
					{
						menuItem_Edit_Copy.Enabled = true;
					}
				}
			}
			// Undo and redo follow the stage window's undo stack. Without a stack, both stay
			// disabled.
			if( swh.undoStack != null )
			{
				menuItem_Edit_Undo.Enabled = swh.undoStack.IsUndoPossible();
				menuItem_Edit_Redo.Enabled = swh.undoStack.IsRedoPossible();
			}
			else
			{
				menuItem_Edit_Undo.Enabled = false;
				menuItem_Edit_Redo.Enabled = false;
			}
		}

		private void menuItem_Edit_Undo_Click( object sender, EventArgs e )
		{
			swh.Undo();
		}

		private void menuItem_Edit_Redo_Click( object sender, EventArgs e )
		{
			swh.Redo();
		}

		private void menuItem_Edit_Copy_Click( object sender, EventArgs e )
		{
			// Copy goes to the stage or the timeline depending on the last active window. With any
			// other value, nothing happens, and paste below follows the same rule.
			if( lastActivateWindow is StageWindow )
			{
				swh.CopyScreenObject();
			}
			else if( lastActivateWindow is TimeLine )
			{
				tlh.CopySelectedTimeLineObjectAsContentObject();
			}
		}

		private void menuItem_Edit_Paste_Click( object sender, EventArgs e )
		{
			if( lastActivateWindow is StageWindow )
			{
				swh.PasteScreenObject();
			}
			else if( lastActivateWindow is TimeLine )
			{
				tlh.PasteTimeLineObject();
			}
		}

		private void CheckTvScreenEnabled()
		{
			try
			{
				string path = Application.StartupPath;
				path = Path.Combine( path, @"Melnotix\x86\FdTvScreen.exe" );
				// TV screens are available only when FdTvScreen.exe is installed. SetWindowTitle
				// then limits this to the grades that allow it.
				_tvScreenEnabled = System.IO.File.Exists( path );
			}
			catch
			{
				_tvScreenEnabled = false;
			}
		}

		private void menuItem_AddTvScreen_Click( object sender, EventArgs e )
		{
			this.AddTvScreen();
		}

		private void menuItem_Stage_Popup( object sender, EventArgs e )
		{
			// Visibility is recomputed each time the Stage menu opens, so it follows any change
			// made by SetWindowTitle.
			this.menuItem_AddTvScreen.Visible = TvScreenEnabled;
		}

		private void NsAuthor_Shown( object sender, EventArgs e )
		{
			// Shown fires after the main form is first displayed, so the splash stays up through
			// all of Load.
			NsAuthor.CloseSplashWindow();
		}

		/// <summary>
		/// Closes the splash window whose handle was passed on the command line. It is called both
		/// after the main form is shown and on startup failure. Any parse or call error is
		/// swallowed, because a missing splash must never stop the editor.
		/// </summary>
		private static void CloseSplashWindow()
		{
		    try
		    {
				string hWndStringValue = string.Empty;
				string[] args = Environment.GetCommandLineArgs();
				// Looks for "-hwnd" followed by a value. A "-hwnd" given as the last argument,
				// with nothing after it, is skipped.
				for( int i=0; i<args.Length; i++)
				{
					string com = args[i];
				    if( string.Compare( com, "-hwnd", true ) == 0 )
				    {
				        if( i + 1 < args.Length )
				        {
					        hWndStringValue = args[i + 1];
        					break;
				        }
				    }
				}
				// スプラッシュウィンドウのハンドルが渡されていたらここで終了
				if( hWndStringValue != string.Empty )
				{
					// A value without the 0x prefix is ignored, and the splash is left open.
					if( hWndStringValue.StartsWith( "0x" ) )
					{
						// The splash handle arrives as text such as "0x1A2B"; Convert.ToInt32 with
						// base 16 accepts the "0x" prefix, so "0x1A2B" becomes 6699. A zero handle
						// is ignored so no message is posted to a null window.
						int hWndValue = Convert.ToInt32( hWndStringValue, 16 );
						if( hWndValue == 0 )
						{
							return;
						}
						IntPtr hWnd = new IntPtr( hWndValue );
					    // PostMessage queues the message and returns at once, so shutdown is not
					    // held up by the splash process.
					    PostMessage( hWnd, WM_DESTROY, 0, 0 );
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// None is the state before any of the three views has been shown.
		/// </summary>
		private enum Mode
		{
			EditStage,
			SetSchedule,
			StartUpMenu,
			None
		}

        /// <summary>
        /// Holds references for windows that have no handle field or flag of their own.
        /// </summary>
        internal class WindowHandle
		{
			internal EmgTelopWindow EmgTelop;
			internal ConfigWindow Config;
		}

	    internal class UseWindow
		{
			internal bool Config;
		}

		/// <summary>
		/// Movie, Image and Flash share one argument set in LaunchFdMediaPlayer, and Web has its
		/// own.
		/// </summary>
		internal enum FdMediaPlayerModes
		{
			Movie,
			Image,
			Flash,
			Web,
		}
	}
}
