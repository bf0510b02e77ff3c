/*
 * These xUnit tests exercise the shared model classes: telop and channel files, upload
 * destinations, undo, schedule times, direction names, data folder lists, screen-process bridging,
 * image loading, logging and web transition pages. Most inputs are written with TempFile, which
 * gives each file its own new folder. Some tests touch state the whole process shares:
 * Application.xml and the tool scripts under the startup folder, the thread culture and the
 * current directory. The tests that change the file or the settings put them back in finally
 * blocks. The bridge tests depend on shell scripts started through /bin/sh after chmod, so they
 * need a Unix-like host.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;

namespace NextScreen.Tests
{
	/// <summary>
	/// 共通部（001）のモデル：テロップ、スケジュール、方向、データフォルダ一覧、Web の切替
	/// </summary>
	public class ModelTests
	{
		/// <summary>
		/// Writes the text as UTF-8 into a file inside a new GUID-named temp folder and returns the
		/// full path, so tests using the same file name never collide.
		/// </summary>
		private static string TempFile(string name, string text)
		{
			string dir = Path.Combine(Path.GetTempPath(), "nstest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, name);
			File.WriteAllText(path, text, Encoding.UTF8);
			return path;
		}

		/// <summary>
		/// 起動フォルダ\Melnotix\x86 に、外部プログラムの代わりのシェルスクリプトを置く
		/// </summary>
		private static void PlaceScreenTool(string name, string script)
		{
			// Resolves the tool's path under the startup folder and the bridge's exec directory,
			// then writes a /bin/sh script and runs chmod +x so the bridge can start it as a
			// program.
			string path = Path.Combine(Application.StartupPath, MelnotixBridge.GetExecDirectory(), name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, "#!/bin/sh\n" + script + "\n");
			Editor.LibraryKit.Run("chmod", "+x \"" + path + "\"");
		}

		[Fact]
		public void TelopFileIsReadAndTextFileGivesDefaults()
		{
			// Only the telop-level wait is readable straight after loading; the text element's
			// fields are checked only after MoveToNext.
			string xml = TempFile("t.xml", "<NextScreen><telopinfo wait=\"30\" step=\"4\"><text fontsize=\"40\" fgcolor=\"#FF0000\" bgcolor=\"#000000\" bold=\"true\" playingDirection=\"TopToBottom\">お知らせ</text></telopinfo></NextScreen>");
			TelopObject telop = new TelopObject();
			Assert.True(telop.GetFromFile(xml));
			Assert.Equal(30, telop.wait);
			Assert.True(telop.MoveToNext());
			Assert.Equal("お知らせ", telop.text);
			Assert.Equal(40f, telop.fontsize);
			Assert.True(telop.bold);
			Assert.Equal(Direction.Directions.TopToBottom, telop.playingDirections);

			// A plain .txt file is taken as the text itself, and the test expects step to come out
			// as 3 when nothing sets it.
			string txt = TempFile("t.txt", "本文");
			telop = new TelopObject();
			Assert.True(telop.GetFromFile(txt));
			Assert.Equal("本文", telop.text);
			Assert.Equal(3, telop.step);

			// A non-numeric wait attribute must make GetFromFile return false rather than throw.
			string broken = TempFile("b.xml", "<NextScreen><telopinfo wait=\"x\"/></NextScreen>");
			Assert.False(new TelopObject().GetFromFile(broken));
		}

		[Fact]
		public void UploadDestinationWithoutPortGetsNoPortOfTheOneBefore()
		{
			// UploadInfo reads Application.xml from the startup folder, so the test keeps any
			// existing copy and restores it in finally, or deletes the file if there was none.
			string app = Path.Combine(System.Windows.Forms.Application.StartupPath, "Application.xml");
			string original = File.Exists(app) ? File.ReadAllText(app, Encoding.UTF8) : null;
			try
			{
				File.WriteAllText(app, "<NextScreen><upload>" +
					"<destination name=\"a\"><address>h1</address><dir>d1</dir><user>u</user><password>p</password><port>11929</port><useoldupload>true</useoldupload></destination>" +
					"<destination name=\"b\"><address>h2</address><dir>d2</dir><user>u</user><password>p</password></destination>" +
					"</upload></NextScreen>", Encoding.UTF8);
				UploadInfo up = new UploadInfo();
				Assert.True(up.GetFromXml());
				Assert.True(up.MoveToNext());
				Assert.Equal("11929", up.Port);
				Assert.True(up.MoveToNext());
				Assert.Equal("b", up.Name);
				Assert.Equal("h2", up.Address);
				// Destination b has no port or useoldupload, so the port must be empty and
				// UseOldUpload false. Values from destination a must not carry over.
				Assert.Equal("", up.Port);
				Assert.False(up.UseOldUpload);
			}
			finally
			{
				if (original != null) File.WriteAllText(app, original, Encoding.UTF8);
				else File.Delete(app);
			}
		}

		[Fact]
		public void ChannelFileIsReadAndOldDatesAreSkipped()
		{
			string today = DateTime.Now.ToString("yyyy/MM/dd");
			// The 120-day-old schedule is expected to be dropped, which is why channel.channel
			// holds two entries: the default one and today's.
			string old = DateTime.Now.AddDays(-120).ToString("yyyy/MM/dd");
			string file = TempFile("channel.xml",
				"<NextScreen><channel id=\"c1\" name=\"基本\" index=\"2\">" +
				"<schedule type=\"default\" defaultstage=\"stageA\"><time stage=\"stageB\" start=\"9:30\" end=\"17:05\"/></schedule>" +
				"<schedule type=\"" + today + "\" defaultstage=\"\"><time stage=\"stageC\" start=\"0:00\" end=\"1:00\"/></schedule>" +
				"<schedule type=\"" + old + "\" defaultstage=\"\"/>" +
				"</channel></NextScreen>");

			ChannelInfo channel = new ChannelInfo();
			Assert.True(channel.GetFromXml(file));
			Assert.Equal("c1", channel.channelId);
			Assert.Equal(2, channel.Index);
			Assert.Equal(2, channel.channel.Count);
			ChannelInfo def = (ChannelInfo)channel.channel[0];
			Assert.Equal("stageA", ((ChannelInfo.Info)def.info).defaultStage);
			ScheduleInfo slot = (ScheduleInfo)def.schedule[0];
			Assert.Equal("stageB", slot.StageName);
			// Start 9:30 becomes 9*60+30 = 570 minutes and end 17:05 becomes 17*60+5 = 1025.
			Assert.Equal(9 * 60 + 30, slot.StartLongMin);
			Assert.Equal(17 * 60 + 5, slot.EndLongMin);
			Assert.Equal(today, ((ChannelInfo.Info)((ChannelInfo)channel.channel[1]).info).dateType);

			// ScheduleInfo reads the same file; its DefaultStage comes from the default schedule,
			// and after MoveToNext the 17:05 slot gives EndHour 17.
			ScheduleInfo schedule = new ScheduleInfo();
			Assert.True(schedule.GetFromXml(file));
			Assert.Equal("stageA", schedule.DefaultStage);
			Assert.True(schedule.MoveToNext());
			Assert.Equal(17, schedule.EndHour);
		}

		[Fact]
		public void UndoKeepsTheChannelItIsGiven()
		{
			ArrayList schedule = new ArrayList();
			schedule.Add(new ScheduleInfo());
			ChannelInfo channel = new ChannelInfo();
			UndoInfo undo = new UndoInfo();
			// The second SetObject replaces the first, so Type follows the latest call.
			// Assert.Same checks that the very instance is kept, not a copy.
			Assert.True(undo.SetObject(UndoInfo.ObjectTypes.ScheduleInfo, schedule));
			Assert.True(undo.SetObject(UndoInfo.ObjectTypes.ChannelInfo, channel));
			Assert.Equal(UndoInfo.ObjectTypes.ChannelInfo, undo.Type);
			Assert.Same(channel, undo.PreservedObject);
		}

		[Fact]
		public void ScheduleTimeFromCursorIsClampedToTheDay()
		{
			ScheduleTime time = new ScheduleTime();
			// Only the y difference counts: 145 - 10 = 135 pixels gives 135 minutes, that is 2 h
			// 15 min.
			time.SetFromCursorPos(new Point(0, 145), new Point(0, 10));
			Assert.Equal(2, time.Hour);
			Assert.Equal(15, time.Min);
			Assert.Equal(135, time.LongMin);
			// 2000 is past the end of the day and clamps to 23:59 (1439), and -30 clamps to 0.
			time.SetFromCursorPos(new Point(0, 2000), new Point(0, 0));
			Assert.Equal(23 * 60 + 59, time.LongMin);
			time.SetFromCursorPos(new Point(0, -30), new Point(0, 0));
			Assert.Equal(0, time.LongMin);
		}

		[Fact]
		public void MinutesNowDoNotDependOnTheCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				// Switching to en-US checks that the minute count does not rely on
				// culture-specific time formatting. The culture is restored in finally.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				DateTime before = DateTime.Now;
				int min = NvDateTime.GetTimeLongMinNow();
				DateTime after = DateTime.Now;
				// Readings taken before and after the call are both accepted, so the test still
				// passes when the minute changes during the call.
				Assert.Contains(min, new[] { before.Hour * 60 + before.Minute, after.Hour * 60 + after.Minute });
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void DirectionNamesRoundTrip()
		{
			foreach(Direction.Directions d in new Direction.Directions[] { Direction.Directions.None, Direction.Directions.RightToLeft, Direction.Directions.BottomToTop, Direction.Directions.LeftToRight, Direction.Directions.TopToBottom })
			{
				// Each of the five defined directions must survive GetString followed by
				// GetDirection.
				Assert.Equal(d, Direction.GetDirection(Direction.GetString(d)));
			}
			// The lower-case name must still parse, an unknown name gives Undefined, and Undefined
			// turns into an empty string.
			Assert.Equal(Direction.Directions.RightToLeft, Direction.GetDirection("righttoleft"));
			Assert.Equal(Direction.Directions.Undefined, Direction.GetDirection("sideways"));
			Assert.Equal("", Direction.GetString(Direction.Directions.Undefined));
			Assert.Equal("右から左", Direction.GetStringJP(Direction.Directions.RightToLeft));
		}

		[Fact]
		public void DataFolderListKeepsOnlyExistingFolders()
		{
			string file = TempFile(DataFolderList.DefaultFileName, "");
			string folder = Path.GetDirectoryName(file);
			// Each line holds a tab-separated name and path. The second path does not exist, so
			// only the first entry should be kept.
			File.WriteAllText(file, "本社\t" + folder + "\n消えた\t" + Path.Combine(folder, "missing") + "\n", Encoding.UTF8);

			DataFolderList list = new DataFolderList(file);
			list.Read();
			Assert.Single(list.Items);
			Assert.Equal(0, list.GetIndexMatchName("本社"));
			Assert.Equal(0, list.GetIndexMatchPath(folder));
			// Writing and reading again must keep only the single surviving entry with its name.
			list.Write();

			DataFolderList again = new DataFolderList(file);
			again.Read();
			Assert.Single(again.Items);
			Assert.Equal("本社", again.Items[0].Name);
		}

		[Fact]
		public void StageBridgeStartsTheStageScreen()
		{
			MelnotixBridge bridge = new MelnotixBridge("a.stg", MelnotixBridge.ScreenTypes.Stage);
			// Reads the private _melnotixScreenPath field by name through LibraryKit.Get, so
			// renaming that field breaks this test.
			Assert.Equal(MelnotixBridge.GetMelnotixExecPath(Application.StartupPath, MelnotixBridge.ScreenTypes.Stage), Editor.LibraryKit.Get<string>(bridge, "_melnotixScreenPath"));
		}

		[Fact]
		public void HiddenScreenStartReturnsWithoutWaitingForAWindow()
		{
			// 窓を出さずに動き続けるスクリーン
			PlaceScreenTool(MelnotixBridge.MelnotixMultiScreenName, "sleep 5");
			// The script sleeps 5 s and never opens a window.
			MelnotixBridge bridge = new MelnotixBridge("a.stg", MelnotixBridge.ScreenTypes.Multi, 0, false, false, true);
			// Starting at -1 means that a Zero result proves ExecuteScreen actually returned and
			// assigned it.
			IntPtr handle = new IntPtr(-1);
			Thread start = new Thread(() => handle = bridge.ExecuteScreen());
			// A background thread cannot keep the test process alive if ExecuteScreen hangs.
			start.IsBackground = true;
			start.Start();
			// Joining within 3000 ms, shorter than the script's 5 s sleep, shows the call does not
			// wait for the process or a window.
			Assert.True(start.Join(3000));
			Assert.Equal(IntPtr.Zero, handle);
		}

		[Fact]
		public void QuickAsyncCommandsAreEachSentOnce()
		{
			// コマンドツールの代わり: 送られたコマンド名を、ステージファイルとして渡されたファイルに書き足す
			PlaceScreenTool(MelnotixBridge.MelnotixScreenCommandName, "echo \"$8\" >> \"$2\"\necho 102:Running");
			string log = TempFile("sent.txt", "");
			// The log path is passed as the stage file, so the tool script's second argument is
			// where each sent command name is appended.
			MelnotixBridge bridge = new MelnotixBridge(log, MelnotixBridge.ScreenTypes.Telop, 0);
			// 一つ目のスレッドが Command を読めないうちに二つ目を呼ぶ
			lock (Editor.LibraryKit.Get<object>(bridge, "_lockCommand"))
			{
				bridge.SendCommandToScreenAsync(MelnotixBridge.Commands.Start);
				bridge.SendCommandToScreenAsync(MelnotixBridge.Commands.Stop);
			}
			// Waits until two lines have been written, with a limit of 10 passed to WaitFor.
			Assert.True(Editor.LibraryKit.WaitFor(() => File.ReadAllLines(log).Length == 2, 10));
			string[] sent = File.ReadAllLines(log);
			// The two sends may finish in either order, so the lines are sorted before comparing.
			// Exactly Start and Stop proves each command went out once.
			Array.Sort(sent);
			Assert.Equal(new string[] { "Start", "Stop" }, sent);
		}

		[Fact]
		public void ImageFileOpenForReadingElsewhereIsStillLoaded()
		{
			// TempFile gives an empty file in its own folder, which the PNG save then overwrites.
			string file = TempFile("bg.png", "");
			using(Bitmap bmp = new Bitmap(40, 30))
			{
				using(Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.Red);
				}
				bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
			}

			// 他のプログラムが読み込み用に開いていても、画像は読める
			using(FileStream other = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// The null NsLog is cast so the right constructor overload is chosen. Pixel (20,
				// 15) is the centre of the 40x30 red image.
				using(Image image = new NsDrawImage((NsLog)null).GetImageFromFile(file, new Rectangle(0, 0, 40, 30)))
				{
					Assert.NotNull(image);
					Assert.Equal(Color.Red.ToArgb(), ((Bitmap)image).GetPixel(20, 15).ToArgb());
				}

				StageInfo stage = new StageInfo();
				// StageInfo builds its image from DataDir plus BgImage, and it must load while the
				// other stream still holds the file open.
				stage.DataDir = Path.GetDirectoryName(file);
				stage.BgImage = "bg.png";
				Assert.Equal(new Size(40, 30), stage.Image.Size);
				Assert.Equal(Color.Red.ToArgb(), ((Bitmap)stage.Image).GetPixel(20, 15).ToArgb());
			}
		}

		[Fact]
		public void ResizedImageFillsARectangleAwayFromTheOrigin()
		{
			using(Bitmap red = new Bitmap(40, 30))
			{
				using(Graphics g = Graphics.FromImage(red))
				{
					g.Clear(Color.Red);
				}
				// The target rectangle starts at (100, 50), yet the result must be exactly 20x10
				// and red at its centre (10, 5). So the offset must not push the drawing outside
				// the bitmap.
				using(Bitmap resized = (Bitmap)NsDrawImage.ResizeImage(red, new Rectangle(100, 50, 20, 10)))
				{
					Assert.Equal(new Size(20, 10), resized.Size);
					Assert.Equal(Color.Red.ToArgb(), resized.GetPixel(10, 5).ToArgb());
				}
			}
		}

		[Fact]
		public void LogWithABareFileNameIsWrittenInTheWorkingFolder()
		{
			// TempFile is used here only to get a new empty folder.
			string dir = Path.GetDirectoryName(TempFile("x.txt", ""));
			string cwd = Environment.CurrentDirectory;
			try
			{
				// The current directory is process-wide, so it is restored in finally.
				Environment.CurrentDirectory = dir;
				NsLog log = new NsLog(NsLog.DefaultLogFileName, 30);
				log.Write(NsLog.Types.Information, "開始");
				// With a bare file name, the log must appear in the working folder set above.
				Assert.Contains("開始", File.ReadAllText(Path.Combine(dir, NsLog.DefaultLogFileName), Encoding.UTF8));
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
			}
		}

		[Fact]
		public void WebTransitionWritesTheTransitionPage()
		{
			// The page carries the web transition marker comment and an iframe with height 100%,
			// which the generated page is expected to replace with a fixed value.
			string html = TempFile("page.html", "<html><head><!--  web transition area --></head><body><iframe src=\"http://localhost/\" height=\"100%\"></iframe></body></html>");
			WebTransition wt = new WebTransition(html, WebTransition.TransInTypes.fade.ToString(), 2, "unknown", 1, new Size(640, 480));
			Assert.True(wt.IsInitialized);
			Assert.True(wt.CreateFile());
			string trans = File.ReadAllText(wt.TransFilePath, Encoding.UTF8);
			Assert.Contains("Page-Enter", trans);
			Assert.Contains("Transition=" + (int)WebTransition.TransInTypes.fade + ")", trans);
			// The page must contain a Page-Enter entry using the number of the fade transition
			// type, and no Page-Exit entry for the "unknown" exit type.
			Assert.DoesNotContain("Page-Exit", trans);
			Assert.Contains("height=\"580\"", trans);
			// DeleteFile must report success and the transition file must then be gone.
			Assert.True(wt.DeleteFile());
			Assert.False(File.Exists(wt.TransFilePath));
			// A source path that does not exist must leave the object uninitialized.
			Assert.False(new WebTransition(html + ".none", "", 0, "", 0, new Size(1, 1)).IsInitialized);
		}
	}
}
