/*
 * Launches an external screen executable from the application's Melnotix\x86 folder and controls
 * it by running a separate command-line executable once per command. Every constructor funnels
 * into Constractor, which stores the settings, picks the IPC type from the screen type, resolves
 * both executable paths and builds the launch argument string once. ExecuteScreen starts the
 * screen with those arguments and waits for its main window handle. SendCommandToScreen builds its
 * own argument string from the current fields on every call, reads the command tool's standard
 * output and parses its first line into ResultCode and State under _lockResult, so results of
 * commands sent on background threads by SendCommandToScreenAsync can be read from other threads.
 * The static QuitMelnotixScreen overloads kill running screen processes whose executable path
 * matches this folder layout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Ralvanex.NextScreen
{
    public class MelnotixBridge
    {
        public const string MelnotixFolderName = "Melnotix";
        public const string x86FolderName = "x86";
        public const string x64FolderName = "x64";
        /// <summary>
        /// The three screen file names also serve, without their extension, as the process names
        /// QuitMelnotixScreen searches for.
        /// </summary>
        public const string MelnotixTelopScreenName = "FdTelopScreen.exe";
        public const string MelnotixMultiScreenName = "FdMultiScreen.exe";
        public const string MelnotixStageScreenName = "FdStageScreen.exe";
        public const string MelnotixScreenCommandName = "FdScrCmd.exe";

        // Properties
        private object _lockSendCommandToScreenAsync = new object();
        /// <summary>
        /// Quoted into both the launch arguments and the command arguments; each command reads the
        /// value current at the time it is sent.
        /// </summary>
        private string _stageFile = string.Empty;
        /// <summary>
        /// Holds the caller's list as given, or a one-element list made by the single-id
        /// constructors.
        /// </summary>
        private List<int> _screenIds = new List<int>();
        private bool _topmost;
        private bool _autoStart;
        private int _correctPositionX = 0;
        private int _correctPositionY = 0;
        private ScreenTypes _screenType;
        /// <summary>
        /// Sent by name as the -t argument of each command; Constractor sets Stage for stage
        /// screens and Screen for every other type.
        /// </summary>
        private IpcTypes _ipcType;
        private bool _hideOnCrateWindow;
        private bool _openGLEnabled = false;
        private string _melnotixScreenPath;
        private string _melnotixScrCmdPath;
        /// <summary>
        /// Built once by SetArguments during construction; ExecuteScreen passes it unchanged.
        /// </summary>
        private string _arguments;
        private string _uid = string.Empty;
        /// <summary>
        /// Guards only _command, separately from the result lock, so setting a command never waits
        /// on result parsing.
        /// </summary>
        private object _lockCommand = new object();
        private Commands _command = Commands.Status;

        // Result
        private object _lockResult = new object();
        /// <summary>
        /// Both start as Unknown and stay so until the first command output has been parsed.
        /// </summary>
        private ResultCodes _resultCode = ResultCodes.Unknown;
        private States _state = States.Unknown;

        // Constractor
        public MelnotixBridge(string stageFile, ScreenTypes screenType)
        {
            // With no id given, the list holds -1, the same value GetStringFromScreenIds falls
            // back to for an empty list.
            List<int> screenIds = new List<int>();
            screenIds.Add(-1);
            Constractor(stageFile, screenType, screenIds, false, false, false, 0, 0, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, int screenId)
        {
            List<int> screenIds = new List<int>();
            screenIds.Add(screenId);
            Constractor(stageFile, screenType, screenIds, false, false, false, 0, 0, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, int screenId, string uid)
        {
            List<int> screenIds = new List<int>();
            screenIds.Add(screenId);
            Constractor(stageFile, screenType, screenIds, false, false, false, 0, 0, false, uid);
        }

        /// <summary>
        /// The caller's list is stored by reference, so adding or removing ids later changes the -i
        /// value of later commands but not the launch arguments already built.
        /// </summary>
        public MelnotixBridge(string stageFile, ScreenTypes screenType, List<int> screenIds)
        {
            Constractor(stageFile, screenType, screenIds, false, false, false, 0, 0, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, int screenId, bool topmost)
        {
            List<int> screenIds = new List<int>();
            screenIds.Add(screenId);
            Constractor(stageFile, screenType, screenIds, topmost, false, false, 0, 0, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, List<int> screenIds, bool topmost)
        {
            Constractor(stageFile, screenType, screenIds, topmost, false, false, 0, 0, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, int screenId, bool topmost, bool autoStart)
        {
            List<int> screenIds = new List<int>();
            screenIds.Add(screenId);
            Constractor(stageFile, screenType, screenIds, topmost, autoStart, false, 0, 0, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, List<int> screenIds, bool topmost, bool autoStart)
        {
            Constractor(stageFile, screenType, screenIds, topmost, autoStart, false, 0, 0, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, int screenId, bool topmost, bool autoStart, bool hideOnCreateWindow)
        {
            List<int> screenIds = new List<int>();
            screenIds.Add(screenId);
            Constractor(stageFile, screenType, screenIds, topmost, autoStart, hideOnCreateWindow, 0, 0, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, List<int> screenIds, bool topmost, bool autoStart, bool hideOnCreateWindow)
        {
            Constractor(stageFile, screenType, screenIds, topmost, autoStart, hideOnCreateWindow, 0, 0, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, int screenId, bool topmost, bool autoStart, bool hideOnCreateWindow, int correctPositionX, int correctPositionY)
        {
            List<int> screenIds = new List<int>();
            screenIds.Add(screenId);
            Constractor(stageFile, screenType, screenIds, topmost, autoStart, hideOnCreateWindow, correctPositionX, correctPositionY, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, int screenId, bool topmost, bool autoStart, bool hideOnCreateWindow, int correctPositionX, int correctPositionY, bool openGLEnabled)
        {
            List<int> screenIds = new List<int>();
            screenIds.Add(screenId);
            Constractor(stageFile, screenType, screenIds, topmost, autoStart, hideOnCreateWindow, correctPositionX, correctPositionY, openGLEnabled, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, List<int> screenIds, bool topmost, bool autoStart, bool hideOnCreateWindow, int correctPositionX, int correctPositionY)
        {
            Constractor(stageFile, screenType, screenIds, topmost, autoStart, hideOnCreateWindow, correctPositionX, correctPositionY, false, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, List<int> screenIds, bool topmost, bool autoStart, bool hideOnCreateWindow, int correctPositionX, int correctPositionY, bool openGLEnabled)
        {
            Constractor(stageFile, screenType, screenIds, topmost, autoStart, hideOnCreateWindow, correctPositionX, correctPositionY, openGLEnabled, string.Empty);
        }

        public MelnotixBridge(string stageFile, ScreenTypes screenType, List<int> screenIds, bool topmost, bool autoStart, bool hideOnCreateWindow, int correctPositionX, int correctPositionY, bool openGLEnabled, string uid)
        {
            Constractor(stageFile, screenType, screenIds, topmost, autoStart, hideOnCreateWindow, correctPositionX, correctPositionY, openGLEnabled, uid);
        }

        /// <summary>
        /// Order matters: the fields are assigned first because SetScreenPath reads _screenType and
        /// SetArguments reads every option field and the screen ids.
        /// </summary>
        private void Constractor(string stageFile, ScreenTypes screenType, List<int> screenIds, bool topmost, bool autoStart, bool hideOnCreateWindow, int correctPositionX, int correctPositionY, bool openGLEnabled, string uid)
        {
            // パラメータ
            _stageFile = stageFile;
            _screenIds = screenIds;
            _topmost = topmost;
            _autoStart = autoStart;
            _screenType = screenType;
            _hideOnCrateWindow = hideOnCreateWindow;
            _correctPositionX = correctPositionX;
            _correctPositionY = correctPositionY;
            _openGLEnabled = openGLEnabled;
            _uid = uid;

            // IPC
            if (screenType == ScreenTypes.Stage)
            {
                _ipcType = IpcTypes.Stage;
            }
            else
            {
                _ipcType = IpcTypes.Screen;
            }

            // Screen実行ファイルのパスの取得
            string startupDir = Application.StartupPath;
            // Both executables resolve under StartupPath\Melnotix\x86, for example
            // "C:\App\Melnotix\x86\FdScrCmd.exe".
            startupDir = Path.Combine(startupDir, GetExecDirectory());

            // Bridge実行ファイルのパス指定
            string screenCommandPath = startupDir;
            screenCommandPath = Path.Combine(screenCommandPath, MelnotixScreenCommandName);
            _melnotixScrCmdPath = screenCommandPath;

            // パスの作成
            SetScreenPath();

            // 引数の作成
            SetArguments();
        }

        private static string getPlatformFolderName()
        {
            return x86FolderName;
        }

        /// <summary>
        /// Builds StartupPath\Melnotix\x86\ plus the executable for the current _screenType; the
        /// ScreenType setter runs it again so ExecuteScreen launches the executable for the new
        /// type.
        /// </summary>
        private void SetScreenPath()
        {
            string melnotixScreenPath = Application.StartupPath;
            melnotixScreenPath = Path.Combine(melnotixScreenPath, GetExecDirectory());

            switch (_screenType)
            {
                case ScreenTypes.Telop:
                    melnotixScreenPath = Path.Combine(melnotixScreenPath, MelnotixTelopScreenName);
                    break;

                case ScreenTypes.Multi:
                    melnotixScreenPath = Path.Combine(melnotixScreenPath, MelnotixMultiScreenName);
                    break;

                case ScreenTypes.Stage:
                    melnotixScreenPath = Path.Combine(melnotixScreenPath, MelnotixStageScreenName);
                    break;

                // Any type without its own case launches the telop executable.
                default:
                    melnotixScreenPath = Path.Combine(melnotixScreenPath, MelnotixTelopScreenName);
                    break;
            }

            _melnotixScreenPath = melnotixScreenPath;
        }

        /// <summary>
        /// Produces the launch command line from the fields set in Constractor.
        /// </summary>
        private void SetArguments()
        {
            string screenIds = GetStringFromScreenIds();
            string args = "-s \"{0}\" -i {1} -t {2} -a {3} -h {4} -cx {5} -cy {6} -gl {7} -u {8}";
            // Booleans are lowered because bool.ToString gives True or False. For stage file
            // a.stg, ids [1, 2], topmost true, other flags false, offsets 0 and uid u1 the result
            // is -s "a.stg" -i 1,2 -t true -a false -h false -cx 0 -cy 0 -gl false -u u1; an empty
            // uid leaves nothing after -u.
            args = string.Format(args, _stageFile, screenIds, _topmost.ToString().ToLower(), _autoStart.ToString().ToLower(), _hideOnCrateWindow.ToString().ToLower(), _correctPositionX, _correctPositionY, _openGLEnabled.ToString().ToLower(), _uid);
            _arguments = args;
        }

        /// <summary>
        /// Joins the ids with commas: each id is appended with a trailing comma and the last comma
        /// is trimmed, so [0, 2] gives "0,2". An empty list gives "-1". A null list throws
        /// NullReferenceException, which the constructor passes on and SendCommandToScreen turns
        /// into a false return.
        /// </summary>
        private string GetStringFromScreenIds()
        {
            string screenIds = string.Empty;

            if (_screenIds.Count > 0)
            {
                foreach (int screenId in _screenIds)
                {
                    screenIds += screenId.ToString() + ",";
                }

                screenIds = screenIds.TrimEnd(',');
            }
            else
            {
                screenIds = "-1";
            }

            return screenIds;
        }

        //
        // スクリーンの実行
        //
        public IntPtr ExecuteScreen()
        {
            // Any exception from starting the process or waiting on it, for example
            // WaitForInputIdle on a process without a graphical interface, makes the method return
            // IntPtr.Zero.
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(_melnotixScreenPath, _arguments);
                // Disposing the Process object only releases this side's handle to it; the screen
                // process keeps running after the method returns.
                using (Process process = Process.Start(info))
                {
                    // Blocks until the new process's message loop is idle; Refresh is needed
                    // because Process caches MainWindowHandle after the first read.
                    process.WaitForInputIdle();
                    process.Refresh();
                    IntPtr handle = process.MainWindowHandle;
                    // The handle can stay Zero after input idle until the window is created. A screen
                    // created hidden has no main window handle and one that has ended never gets one,
                    // so for those Zero is returned.
                    while (handle == IntPtr.Zero && !_hideOnCrateWindow && !process.HasExited)
                    {
                        // DoEvents keeps this thread's own message loop running while it polls for
                        // the handle.
                        Application.DoEvents();
                        process.Refresh();
                        handle = process.MainWindowHandle;
                    }
                    return handle;
                }
            }
            catch
            {
                return IntPtr.Zero;
            }
        }

        //
        // コマンドプロセス
        //
        public enum Commands
        {
            /// <summary>
            /// Member names are sent verbatim through Enum.GetName as the -c argument, so renaming
            /// one changes what the command executable receives.
            /// </summary>
            State,
            Status,
            Start,
            Stop,
            Pause,
            Close,
            Hide,
            Show,
            WId
        }

        public enum ScreenTypes
        {
            /// <summary>
            /// Each named type maps to one executable in SetScreenPath and GetMelnotixExecName;
            /// Unknown falls back to the telop executable.
            /// </summary>
            Telop,
            Multi,
            Stage,
            Unknown
        }

        public enum IpcTypes
        {
            /// <summary>
            /// Names are sent as the -t argument of each command.
            /// </summary>
            Screen,
            Stage,
            Unknown,
        }

        public enum States
        {
            // 1XX: Stateコマンドレスポンス
            Stopped = 100,
            Paused = 101,
            Running = 102,
            Starting = 103,
            Stopping = 104,
            Ready = 110,

            /// <summary>
            /// Set whenever output is empty, has no lines or has a first token that is not a
            /// number.
            /// </summary>
            Unknown = 199,
        }

        public enum ResultCodes
        {
            /// <summary>
            /// SetResultCode maps any numeric code below 300 to Accepted and looks up codes of 300
            /// and above by number here, so 500 becomes Empty and 501 becomes Unknown.
            /// </summary>
            Accepted = 200,
            Empty = 500,
            Unknown = 501
        }

        /// <summary>
        /// Runs the command executable once, with no window, using arguments built from the current
        /// stage file, screen ids, IPC type and uid, for example -s "a.stg" -i 0 -t Screen -c Start
        /// -u u1. Returns true whenever the process ran and its output was read, even if that
        /// output parses to Unknown, and false when an exception occurs.
        /// </summary>
        public bool SendCommandToScreen(Commands command, out string message)
        {
            message = string.Empty;

            try
            {
                string commandName = Enum.GetName(typeof(Commands), command);
                string ipcName = Enum.GetName(typeof(IpcTypes), _ipcType);
                string args = "-s \"{0}\" -i {1} -t {2} -c {3} -u {4}";
                args = string.Format(args, _stageFile, GetStringFromScreenIds(), ipcName, commandName, _uid);

                ProcessStartInfo info = new ProcessStartInfo(_melnotixScrCmdPath, args);
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                // Redirection requires UseShellExecute false; ReadToEnd then blocks until the
                // command process closes its output, so this call does not return before the
                // command has answered.
                info.RedirectStandardOutput = true;

                using (Process process = Process.Start(info))
                {
                    StreamReader reader = process.StandardOutput;
                    string result = reader.ReadToEnd();
                    message = result;

                    // Taking _lockResult here keeps ResultCode and State from being read
                    // half-updated while another command thread parses its output.
                    lock (_lockResult)
                    {
                        SetResultCode(result);
                    }

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends whatever Command holds when it is called.
        /// </summary>
        public void SendCommandToScreen()
        {
            string statusLine;
            SendCommandToScreen(Command, out statusLine);
        }

        /// <summary>
        /// The getter and setter both take _lockCommand, so reads and writes from different threads
        /// see whole values.
        /// </summary>
        public Commands Command
        {
            get
            {
                lock (_lockCommand)
                {
                    return _command;
                }
            }
            set
            {
                lock (_lockCommand)
                {
                    _command = value;
                }
            }
        }

        /// <summary>
        /// The thread is given the command itself, so a later call cannot change it before the
        /// thread sends it. Command keeps the last command passed here.
        /// </summary>
        public void SendCommandToScreenAsync(Commands command)
        {
            // The outer lock keeps the store into Command together with the thread start, so with
            // two concurrent callers Command ends as the command of whichever started its thread
            // last.
            lock (_lockSendCommandToScreenAsync)
            {
                Command = command;

                ThreadStart commandThreadProc = new ThreadStart(delegate { string statusLine; SendCommandToScreen(command, out statusLine); });
                Thread commandThread = new Thread(commandThreadProc);
                // Background threads do not keep the application alive, so a command still running
                // at exit is abandoned.
                commandThread.IsBackground = true;
                commandThread.Start();
            }
        }

        /// <summary>
        /// Written by command threads under _lockResult. It holds the result of whichever command
        /// finished last.
        /// </summary>
        public ResultCodes ResultCode
        {
            get
            {
                lock (_lockResult)
                {
                    return _resultCode;
                }
            }
        }

        /// <summary>
        /// Changed only when a code below 300 is parsed or the output is unusable; an error code of
        /// 300 or more changes ResultCode and leaves State as it was.
        /// </summary>
        public States State
        {
            get
            {
                lock (_lockResult)
                {
                    return _state;
                }
            }
        }

        /// <summary>
        /// Reads only the first non-empty line and the text before its first colon. For output
        /// "102:Running\r\n" the token "102" is below 300, so ResultCode becomes Accepted and State
        /// becomes Running; for "500:..." ResultCode becomes Empty. Callers hold _lockResult, which
        /// this method does not take itself.
        /// </summary>
        private void SetResultCode(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                SetUnknownToResultCode();
                return;
            }

            string[] lines;
            // Splitting on both CR and LF with empty entries removed lets CRLF, LF and leading
            // blank lines all lead to the first line with text.
            lines = line.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

            if (lines.Length > 0)
            {
                string[] tokens;
                tokens = lines[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length > 0)
                {
                    // レスポンスコード
                    int responseCode = 0;

                    // TryParse accepts surrounding whitespace, so "102 :Running" still parses; a
                    // non-numeric token such as "ERR" sets both values to Unknown.
                    if (int.TryParse(tokens[0], out responseCode))
                    {
                        if (responseCode < 300)
                        {
                            _resultCode = ResultCodes.Accepted;

                            try
                            {
                                _state = (States)Enum.ToObject(typeof(States), responseCode);
                            }
                            catch
                            {
                                _state = States.Unknown;
                            }
                        }
                        else
                        {
                            // Error
                            try
                            {
                                _resultCode = (ResultCodes)Enum.ToObject(typeof(ResultCodes), responseCode);
                            }
                            catch
                            {
                                _resultCode = ResultCodes.Unknown;
                            }
                        }
                    }
                    else
                    {
                        SetUnknownToResultCode();
                        return;
                    }
                }
            }
            else
            {
                SetUnknownToResultCode();
            }
        }

        /// <summary>
        /// Resets both values together, used for empty output, output without lines and a
        /// non-numeric first token.
        /// </summary>
        private void SetUnknownToResultCode()
        {
            _resultCode = ResultCodes.Unknown;
            _state = States.Unknown;
        }

        //
        // スクリーン終了
        //
        public static void QuitMelnotixScreen(string startUpDirectory)
        {
            // Tries each of the three screen types in turn; a failure for one does not stop the
            // others because each call swallows its own exceptions.
            QuitMelnotixScreen(startUpDirectory, ScreenTypes.Telop);
            QuitMelnotixScreen(startUpDirectory, ScreenTypes.Multi);
            QuitMelnotixScreen(startUpDirectory, ScreenTypes.Stage);
        }

        //
        // Exeのあるディレクトリのパスを返す
        //
        public static string GetExecDirectory()
        {
            // Returns the relative path Melnotix\x86; callers combine it with a startup directory.
            string path = MelnotixFolderName;
            path = Path.Combine(path, getPlatformFolderName());
            return path;
        }

        //
        // スクリーン終了
        //
        public static void QuitMelnotixScreen(string startUpDirectory, ScreenTypes screenType)
        {
            // A null or empty directory does nothing.
            try
            {
                if (string.IsNullOrEmpty(startUpDirectory))
                {
                    return;
                }

                string melnotixExecName = GetMelnotixExecName(screenType);
                if (string.IsNullOrEmpty(melnotixExecName))
                {
                    return;
                }

                // Process names exclude the extension, so FdStageScreen.exe is searched for as
                // FdStageScreen.
                string melnotixProcName = Path.GetFileNameWithoutExtension(melnotixExecName);
                string melnotixExecPath = GetMelnotixExecPath(startUpDirectory, screenType);

                // Name matching alone can find copies started from other folders; the loop below
                // kills only processes whose main module path equals the path built from
                // startUpDirectory, compared ignoring case, and any error reading a module or
                // killing a process skips just that process.
                Process[] processes = Process.GetProcessesByName(melnotixProcName);

                foreach (Process process in processes)
                {
                    // プロセスのファイル名とパスを取得
                    try
                    {
                        // ファイル名を取得
                        if (string.Compare(process.MainModule.FileName, melnotixExecPath, true) == 0)
                        {
                            //　プロセスを終了する
                            process.Kill();
                        }
                    }
                    catch
                    {
                        // 無視
                    }
                }
            }
            catch
            {
                // 無視
            }
        }

        //
        // Fdse実行ファイルの名前を取得
        //
        public static string GetMelnotixExecName(ScreenTypes screenType)
        {
            // Mirrors the switch in SetScreenPath, including the telop fallback, so the kill path
            // and the launch path name the same file.
            string melnotixExecName = string.Empty;

            switch (screenType)
            {
                case ScreenTypes.Telop:
                    melnotixExecName = MelnotixTelopScreenName;
                    break;

                case ScreenTypes.Multi:
                    melnotixExecName = MelnotixMultiScreenName;
                    break;

                case ScreenTypes.Stage:
                    melnotixExecName = MelnotixStageScreenName;
                    break;

                default:
                    melnotixExecName = MelnotixTelopScreenName;
                    break;
            }

            return melnotixExecName;
        }

        //
        // Fdse実行ファイルのフルパスを取得
        //
        public static string GetMelnotixExecPath(string startUpDirectory, ScreenTypes screenType)
        {
            // Equals the launch path only when startUpDirectory is the same
            // Application.StartupPath that the instance used.
            string melnotixExecPath = startUpDirectory;
            melnotixExecPath = Path.Combine(melnotixExecPath, GetExecDirectory());
            melnotixExecPath = Path.Combine(melnotixExecPath, GetMelnotixExecName(screenType));
            return melnotixExecPath;
        }

        /// <summary>
        /// Read by every command as it is sent; the launch arguments keep the value given at
        /// construction.
        /// </summary>
        public string StageFile
        {
            get
            {
                return _stageFile;
            }
            set
            {
                _stageFile = value;
            }
        }

        /// <summary>
        /// Read by GetStringFromScreenIds on each command, so a new list applies to later commands;
        /// a null list makes them return false.
        /// </summary>
        public List<int> ScreenIds
        {
            get
            {
                return _screenIds;
            }
            set
            {
                _screenIds = value;
            }
        }

        public bool Topmost
        {
            get
            {
                return _topmost;
            }
            set
            {
                _topmost = value;
            }
        }

        public bool AutoStart
        {
            get
            {
                return _autoStart;
            }
            set
            {
                _autoStart = value;
            }
        }

        public int CorrectPositionX
        {
            get
            {
                return _correctPositionX;
            }
            set
            {
                _correctPositionX = value;
            }
        }

        public int CorrectPositionY
        {
            get
            {
                return _correctPositionY;
            }
            set
            {
                _correctPositionY = value;
            }
        }

        /// <summary>
        /// Setting a type re-resolves the launch executable; IpcType is a separate property and
        /// keeps its value.
        /// </summary>
        public ScreenTypes ScreenType
        {
            get
            {
                return _screenType;
            }
            set
            {
                _screenType = value;
                SetScreenPath();
            }
        }

        /// <summary>
        /// Setting it directly changes the -t name of later commands.
        /// </summary>
        public IpcTypes IpcType
        {
            get
            {
                return _ipcType;
            }
            set
            {
                _ipcType = value;
            }
        }

        /// <summary>
        /// Also read by ExecuteScreen's wait loop each time it runs: when true the loop is skipped
        /// and the first handle read is returned, even if it is Zero.
        /// </summary>
        public bool HideOnCreateWindow
        {
            get
            {
                return _hideOnCrateWindow;
            }
            set
            {
                _hideOnCrateWindow = value;
            }
        }

        public bool OpenGLEnabled
        {
            get
            {
                return _openGLEnabled;
            }
            set
            {
                _openGLEnabled = value;
            }
        }

        /// <summary>
        /// Sent as -u by every command, read at the time the command is sent.
        /// </summary>
        public string Uid
        {
            get
            {
                return _uid;
            }
            set
            {
                _uid = value;
            }
        }
    }
}
