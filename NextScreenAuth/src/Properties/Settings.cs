/*
 * Holds user-scoped settings through ApplicationSettingsBase. Each property reads and writes the
 * settings dictionary under its own name, and each DefaultSettingValue string is converted to the
 * property type when no saved value exists. Default returns one shared instance. Changes stay in
 * memory until Save is called, which ScheduleWindow does when it closes.
 */
namespace Ralvanex.NextScreen.NextScreenAuthor.Properties
{
	/// <summary>
	/// ウィンドウの位置・大きさなど、ユーザーごとに保存する設定
	/// </summary>
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the instance so the settings indexer can be used from more than one
		/// thread. The instance is created once, when the class is first used.
		/// </summary>
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string Version
		{
			// Each getter casts the stored object to the property's type, and each setter stores
			// the given value under the same key.
			get { return ((string)(this["Version"])); }
			set { this["Version"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool MainWindowDefined
		{
			get { return ((bool)(this["MainWindowDefined"])); }
			set { this["MainWindowDefined"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool EditStageDefined
		{
			get { return ((bool)(this["EditStageDefined"])); }
			set { this["EditStageDefined"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool ScheduleDefined
		{
			get { return ((bool)(this["ScheduleDefined"])); }
			set { this["ScheduleDefined"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Point MainWindowPos
		{
			get { return ((global::System.Drawing.Point)(this["MainWindowPos"])); }
			set { this["MainWindowPos"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("1024, 768")]
		public global::System.Drawing.Size MainWindowSize
		{
			get { return ((global::System.Drawing.Size)(this["MainWindowSize"])); }
			set { this["MainWindowSize"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Point StageWindowPos
		{
			// Each window has a position and a size setting stored side by side, named after the
			// window with Pos and Size.
			get { return ((global::System.Drawing.Point)(this["StageWindowPos"])); }
			set { this["StageWindowPos"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Size StageWindowSize
		{
			get { return ((global::System.Drawing.Size)(this["StageWindowSize"])); }
			set { this["StageWindowSize"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Point TimeLineWindowPos
		{
			get { return ((global::System.Drawing.Point)(this["TimeLineWindowPos"])); }
			set { this["TimeLineWindowPos"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Size TimeLineWindowSize
		{
			get { return ((global::System.Drawing.Size)(this["TimeLineWindowSize"])); }
			set { this["TimeLineWindowSize"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Point ToolWindowPos
		{
			get { return ((global::System.Drawing.Point)(this["ToolWindowPos"])); }
			set { this["ToolWindowPos"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Size ToolWindowSize
		{
			get { return ((global::System.Drawing.Size)(this["ToolWindowSize"])); }
			set { this["ToolWindowSize"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Point StagePropWindowPos
		{
			get { return ((global::System.Drawing.Point)(this["StagePropWindowPos"])); }
			set { this["StagePropWindowPos"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Size StagePropWindowSize
		{
			get { return ((global::System.Drawing.Size)(this["StagePropWindowSize"])); }
			set { this["StagePropWindowSize"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Point ScreenPropWindowPos
		{
			get { return ((global::System.Drawing.Point)(this["ScreenPropWindowPos"])); }
			set { this["ScreenPropWindowPos"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Size ScreenPropWindowSize
		{
			get { return ((global::System.Drawing.Size)(this["ScreenPropWindowSize"])); }
			set { this["ScreenPropWindowSize"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Point LibraryWindowPos
		{
			get { return ((global::System.Drawing.Point)(this["LibraryWindowPos"])); }
			set { this["LibraryWindowPos"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Size LibraryWindowSize
		{
			get { return ((global::System.Drawing.Size)(this["LibraryWindowSize"])); }
			set { this["LibraryWindowSize"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Normal")]
		public global::System.Windows.Forms.FormWindowState MainWindowState
		{
			get { return ((global::System.Windows.Forms.FormWindowState)(this["MainWindowState"])); }
			set { this["MainWindowState"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Normal")]
		public global::System.Windows.Forms.FormWindowState StageWindowState
		{
			get { return ((global::System.Windows.Forms.FormWindowState)(this["StageWindowState"])); }
			set { this["StageWindowState"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("294")]
		public int ScheduleMainDistance
		{
			get { return ((int)(this["ScheduleMainDistance"])); }
			set { this["ScheduleMainDistance"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("499")]
		public int ScheduleRightDistance
		{
			get { return ((int)(this["ScheduleRightDistance"])); }
			set { this["ScheduleRightDistance"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("253")]
		public int ScheduleRightRightDistance
		{
			get { return ((int)(this["ScheduleRightRightDistance"])); }
			set { this["ScheduleRightRightDistance"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool UpdateAsSoonAs
		{
			get { return ((bool)(this["UpdateAsSoonAs"])); }
			set { this["UpdateAsSoonAs"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool UncheckFileTime
		{
			get { return ((bool)(this["UncheckFileTime"])); }
			set { this["UncheckFileTime"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool NotCreateFolderList
		{
			get { return ((bool)(this["NotCreateFolderList"])); }
			set { this["NotCreateFolderList"] = value; }
		}
	}
}
