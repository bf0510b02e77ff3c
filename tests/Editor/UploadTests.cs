using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;
using static NextScreen.Tests.Editor.LibraryKit;

namespace NextScreen.Tests.Editor
{
	/// <summary>
	/// アップロード（ScheduleWindow.Upload → UploadProcess → UploadProgress）と緊急告知テロップの送信。
	/// アップロード先は Application.xml の設定で localhost の共有フォルダ（MONO_IOMAP=all で /localhost/&lt;dir&gt;）。
	/// Viewer の代替（stubs/Players の Viewer）はテストが起動する。
	/// </summary>
	public class UploadTests : IDisposable
	{
		/// <summary>
		/// The per-channel test uses Port + 1 and Port + 2, so its two Viewers never share a port.
		/// </summary>
		private const int Port = 11939;

		private NsAuthor main;
		private string dataDir;
		private string share;
		private readonly List<string> shares = new List<string>();
		private readonly List<Process> viewers = new List<Process>();
		private readonly StringBuilder viewerOut = new StringBuilder();
		private readonly List<string> asked = new List<string>();
		private readonly Dictionary<string, DialogResult> answers = new Dictionary<string, DialogResult>();
		private Timer timer;
		private Action<Form> onUploadProcess;
		private DateTime deadline;
		private string appXml;

		/// <summary>
		/// The timer is disposed first so Drive cannot touch forms being disposed. Other forms are
		/// disposed before main, then Application.xml is restored and the shares are deleted.
		/// </summary>
		public void Dispose()
		{
			if (timer != null)
				timer.Dispose();
			foreach (Process viewer in viewers)
			{
				if (!viewer.HasExited)
					viewer.Kill();
			}
			if (main != null)
			{
				// Iterates over a copy, because disposing a form changes Application.OpenForms.
				foreach (Form f in new List<Form>(OpenForms()))
				{
					if (f != main)
						f.Dispose();
				}
				main.Dispose();
				Application.DoEvents();
			}
			// appXml is set only once NewData has run.
			if (appXml != null)
				File.WriteAllText(Config.ConfigFilePath, appXml);
			foreach (string dir in shares)
			{
				if (Directory.Exists(dir))
					Directory.Delete(dir, true);
			}
		}

		#region 準備と操作

		/// <summary>
		/// 試用キーを保存し、ステージ1つ（画像1つとフォルダ1つ）とそれを使うスケジュールを作り、
		/// アップロード先を localhost の共有フォルダにしてエディタのスケジュール画面を開く
		/// </summary>
		private ScheduleWindow Open(bool useOldUpload, bool startViewer)
		{
			TestEnv.StoreKey(TestEnv.TrialKey);
			NewData();
			Directory.CreateDirectory(Path.Combine(dataDir, "image", "photos"));
			File.WriteAllText(Path.Combine(dataDir, "image", "a.png"), "a");
			File.WriteAllText(Path.Combine(dataDir, "image", "photos", "p1.png"), "p1");
			File.WriteAllText(Path.Combine(dataDir, "image", "photos", "p2.png"), "p2");
			File.WriteAllText(Path.Combine(dataDir, "stage", "stage1.xml"),
				"<NextScreen><stage type=\"Normal\" bgcolor=\"#000000\" bgimage=\"\" width=\"1920\" height=\"1080\"><layout>" +
				"<screen id=\"1\" type=\"image\" x-position=\"0\" y-position=\"0\" z-index=\"1\" width=\"960\" height=\"540\" name=\"a\" />" +
				"<screen id=\"2\" type=\"folder\" x-position=\"960\" y-position=\"0\" z-index=\"2\" width=\"960\" height=\"540\" name=\"b\" />" +
				"</layout><contents><screen id=\"1\"><object uri=\"image\\a.png\" type=\"image\" /></screen>" +
				"<screen id=\"2\"><object uri=\"image\\photos\" type=\"folder\" /></screen></contents></stage></NextScreen>");
			File.WriteAllText(Path.Combine(dataDir, "channel", "channel.xml"),
				"<NextScreen><channel name=\"基本\"><schedule type=\"default\" defaultstage=\"\">" +
				"<time start=\"09:00\" end=\"10:00\" stage=\"stage1.xml\" /></schedule></channel></NextScreen>");

			string shareName = NewShare();
			// The stub Viewer and the assertions use the full path, while Application.xml gets
			// only the share name.
			share = "/localhost/" + shareName;
			SetUpload(shareName, useOldUpload);
			if (startViewer)
				StartViewer(share, Port);
			return StartSchedule();
		}

		/// <summary>
		/// 新しいデータフォルダ（Application.xml はテストの終わりに戻す）
		/// </summary>
		private void NewData()
		{
			dataDir = TestEnv.NewDataDir();
			// Read after NewDataDir, so the restored file keeps the temporary data folder but
			// drops the upload settings written later.
			appXml = File.ReadAllText(Config.ConfigFilePath);
		}

		/// <summary>
		/// localhost の共有フォルダの代わりを作り、名前を返す
		/// </summary>
		private string NewShare()
		{
			string name = "nstest-share-" + Guid.NewGuid().ToString("N");
			// Recorded before the folder is created, so Dispose removes it even if a later step
			// fails.
			shares.Add("/localhost/" + name);
			Directory.CreateDirectory("/localhost/" + name);
			return name;
		}

		/// <summary>
		/// エディタを起動し、モーダルの画面に答えるタイマーを動かしてスケジュール画面を開く
		/// </summary>
		private ScheduleWindow StartSchedule()
		{
			main = TestEnv.StartEditor();
			// ShowSchedule and Upload do not return while a modal form is open. This 50 ms UI
			// timer answers those forms, so it must start before either call.
			timer = new Timer();
			timer.Interval = 50;
			timer.Tick += Drive;
			timer.Start();
			main.ShowSchedule();
			Application.DoEvents();
			return main.scdWinHandle;
		}

		/// <summary>
		/// Application.xml のアップロード先（upload/destination）を書く
		/// </summary>
		private static void SetUpload(string dir, bool useOldUpload)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Config.ConfigFilePath);
			// Removing any earlier upload element leaves exactly one destination.
			XmlNode old = doc.DocumentElement.SelectSingleNode("upload");
			if (old != null)
				doc.DocumentElement.RemoveChild(old);
			{
				XmlDocumentFragment f = doc.CreateDocumentFragment();
				f.InnerXml = "<upload><destination name=\"テスト\"><address>localhost</address><dir>" + dir + "</dir>" +
					"<user>user</user><password>pass</password><port>" + Port + "</port>" +
					"<useoldupload>" + (useOldUpload ? "true" : "false") + "</useoldupload></destination></upload>";
				doc.DocumentElement.AppendChild(f);
				// basicspec and uploadwait are created when missing. uploadwait is always set to
				// 50.
				XmlElement spec = doc.DocumentElement["basicspec"] ?? (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("basicspec"));
				XmlElement wait = spec["uploadwait"] ?? (XmlElement)spec.AppendChild(doc.CreateElement("uploadwait"));
				wait.InnerText = "50";
			}
			doc.Save(Config.ConfigFilePath);
		}

		/// <summary>
		/// エディタの出力フォルダの Melnotix\x86（外部プログラムの代替）を、テストでの Application.StartupPath にも置く
		/// </summary>
		private static string StandIn()
		{
			string here = Path.GetDirectoryName(typeof(UploadTests).Assembly.Location);
			string target = Path.Combine(Application.StartupPath, "Melnotix", "x86");
			string exe = Path.Combine(target, "FdUploadManager.exe");
			{
				string[] editorDirs = {
					Path.Combine(here, "..", "..", "..", "NextScreenAuth", "Debug", "net48"),
					Path.Combine(here, "..", "..", "..", "..", "NextScreenAuth", "bin", "Debug", "net48"),
				};
				// Copies every file from the first editor output that has Melnotix\x86. If none
				// has it, the assertion below fails.
				foreach (string d in editorDirs)
				{
					string src = Path.Combine(d, "Melnotix", "x86");
					if (!Directory.Exists(src))
						continue;
					Directory.CreateDirectory(target);
					foreach (string file in Directory.GetFiles(src))
						File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
					break;
				}
			}
			Assert.True(File.Exists(exe), "外部プログラムの代替が見つかりません: " + exe);
			return exe;
		}

		private void StartViewer(string dir, int port)
		{
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + StandIn() + "\" --as=Viewer " + dir + " " + port);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.StandardOutputEncoding = Encoding.UTF8;
			Process viewer = Process.Start(psi);
			viewers.Add(viewer);
			// 行の頭のポート番号でどの Viewer の出力か分かる
			viewer.OutputDataReceived += (s, e) => { lock (viewerOut) viewerOut.AppendLine(port + " " + e.Data); };
			viewer.BeginOutputReadLine();
			DateTime limit = DateTime.Now.AddSeconds(20);
			// The line "<port> Viewer（代替）" marks the stub as ready. The wait gives up after 20 s,
			// and the assertion then fails.
			while (!ViewerLog.Contains(port + " Viewer（代替）") && DateTime.Now < limit)
				System.Threading.Thread.Sleep(100);
			Assert.Contains(port + " Viewer（代替）", ViewerLog);
		}

		private string ViewerLog
		{
			get { lock (viewerOut) return viewerOut.ToString(); }
		}

		private static IEnumerable<Form> OpenForms()
		{
			List<Form> list = new List<Form>();
			foreach (Form f in Application.OpenForms)
				list.Add(f);
			return list;
		}

		/// <summary>
		/// モーダルの画面を操作する（タイマーから）。開いている画面の中でボタンを押すのは、
		/// タイマーの処理の外で行うよう BeginInvoke で送る。
		/// </summary>
		private void Drive(object sender, EventArgs e)
		{
			foreach (Form f in OpenForms())
			{
				if (!f.Visible || f.IsDisposed)
					continue;
				// Message boxes are recognised by the private field msgbox_text and recorded as
				// "title:text".
				FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text != null)
				{
					// メッセージボックス：表題ごとの答え（既定は OK / Yes）
					asked.Add(f.Text + ":" + text.GetValue(f));
					DialogResult r;
					if (!answers.TryGetValue(f.Text, out r))
						r = DialogResult.OK;
					f.DialogResult = r;
					// Only one form is handled per tick. The next tick takes the next one.
					return;
				}
				if (f.Modal && f.GetType().Name == "DialogForm")
				{
					// 色の設定などの共通ダイアログ：そのまま OK
					f.DialogResult = DialogResult.OK;
					return;
				}
				if (f is UploadProcess && onUploadProcess != null)
				{
					Action<Form> act = onUploadProcess;
					// Cleared before use, so the options are set and Upload is pressed only once.
					onUploadProcess = null;
					f.BeginInvoke((MethodInvoker)delegate { act(f); });
					return;
				}
				if (f is UploadProgress && Get<Button>(f, "buttonCancel").Text == "閉じる" && Get<Button>(f, "buttonCancel").Enabled)
				{
					Button close = Get<Button>(f, "buttonCancel");
					// 処理が終わってから押す。途中の「閉じる」は押すとキャンセルになる
					if (Get<System.Threading.Thread>(f, "uploadThreadHandle").IsAlive)
					{
						// The button reads "閉じる" while the thread still runs and the upload is
						// incomplete. That is recorded, and tests assert it never happens.
						if (!Get<bool>(f, "uploadCompleteFlag"))
							asked.Add("(途中で閉じる)");
						continue;
					}
					foreach (ListViewItem row in Get<ListView>(f, "listView_UploadList").Items)
						asked.Add("行:" + row.SubItems[2].Text + ":" + row.SubItems[3].Text);
					f.BeginInvoke((MethodInvoker)close.PerformClick);
					return;
				}
			}
			// Once the deadline passes, every tick lists the remaining forms and cancels the modal
			// ones, so Upload returns and its assertion reports the list.
			if (DateTime.Now > deadline)
			{
				// 終わらないときはテストを止めずに画面を閉じる
				foreach (Form f in OpenForms())
				{
					asked.Add("(残った画面) " + f.GetType().Name + ":" + f.Text + ":" + f.Modal + ":" + f.Visible);
					if (f.Modal)
						f.DialogResult = DialogResult.Cancel;
				}
			}
		}

		/// <summary>
		/// スケジュール画面の「アップロード」を押し、アップロード画面でオプションを選んで「アップロード」を押す。
		/// 画面がすべて閉じるまで戻らない。
		/// </summary>
		private void Upload(ScheduleWindow sw, bool soonUpdate, bool uncheckFileTime, bool notCreateFolderList)
		{
			onUploadProcess = f =>
			{
				Get<CheckBox>(f, "checkBoxSoonUpdate").Checked = soonUpdate;
				Get<CheckBox>(f, "checkBoxUploadForce").Checked = uncheckFileTime;
				Get<CheckBox>(f, "checkBoxNotCreateFolderList").Checked = notCreateFolderList;
				Get<Button>(f, "buttonUpload").PerformClick();
			};
			deadline = DateTime.Now.AddSeconds(60);
			// Returns only after all the dialogs have closed, because their modal loops run inside
			// this call.
			Call(sw, "Upload");
			Application.DoEvents();
			Assert.True(DateTime.Now < deadline, "アップロードが終わりませんでした。" + string.Join("\n", asked));
		}

		private string Share(string relative)
		{
			return Path.Combine(share, relative);
		}

		#endregion

		[Fact]
		public void UploadByRemotingCopiesContentAndTellsViewer()
		{
			ScheduleWindow sw = Open(true, true);
			Upload(sw, true, false, false);

			Assert.True(File.Exists(Share("image/a.png")), string.Join("\n", asked) + ViewerLog);
			Assert.Equal("a", File.ReadAllText(Share("image/a.png")));
			Assert.Equal("p1", File.ReadAllText(Share("image/photos/p1.png")));
			Assert.True(File.Exists(Share("image/photos/p2.png")));
			Assert.True(File.Exists(Share("stage/stage1.xml")));
			Assert.Contains("stage1.xml", File.ReadAllText(Share("channel/channel.xml")));
			Assert.Contains("photos", File.ReadAllText(Share("folder.lst")));
			Assert.Equal("uploadend", File.ReadAllText(Share("status")).Trim());
			string log = ViewerLog;
			foreach (string m in new[] { "hello -> Welcome", "connect -> OK. Ready.", "upload -> OK. Upload is accepted.", "uploadding", "update -> OK. Start Update....", "quit" })
				Assert.Contains("remoting: " + m, log);
			Assert.Contains("stage/stage1.xml", log.Replace('\\', '/'));
		}

		[Fact]
		public void PerChannelGradeSendsEachChannelsOwnFileToItsOwnDestination()
		{
			// MultiChannel と Viewer の試用キー（アップロード先はチャネルごとに1か所）
			TestEnv.StoreKey("NSETR-47U7F-47U7F-47U7F-47U7F", "NSVTR-39U40-39U40-39U40-39U40");
			NewData();
			StringBuilder destinations = new StringBuilder();
			string[] dirs = new string[2];
			for (int i = 0; i < 2; i++)
			{
				string n = i == 0 ? "a" : "b";
				File.WriteAllText(Path.Combine(dataDir, "image", n + ".png"), n);
				File.WriteAllText(Path.Combine(dataDir, "stage", "stage" + n + ".xml"), "<NextScreen><stage type=\"Normal\" bgcolor=\"#000000\" bgimage=\"\" width=\"1920\" height=\"1080\"><layout>" +
					"<screen id=\"1\" type=\"image\" x-position=\"0\" y-position=\"0\" z-index=\"1\" width=\"960\" height=\"540\" name=\"" + n + "\" /></layout>" +
					"<contents><screen id=\"1\"><object uri=\"image\\" + n + ".png\" type=\"image\" /></screen></contents></stage></NextScreen>");
				File.WriteAllText(Path.Combine(dataDir, "channel", "channel" + i + ".xml"),
					"<NextScreen><channel id=\"" + i + "\" name=\"Ch." + n + "\" index=\"" + (i + 1) + "\"><schedule type=\"default\" defaultstage=\"\">" +
					"<time start=\"09:00\" end=\"10:00\" stage=\"stage" + n + ".xml\" /></schedule></channel></NextScreen>");
				string shareName = NewShare();
				dirs[i] = "/localhost/" + shareName;
				// a は旧方式、b は新方式の Viewer へ（名前はチャネルの設定の既定）
				destinations.Append("<channel id=\"" + i + "\" selected=\"true\"><destination id=\"d" + i + "\" name=\"アップロード先1\" selected=\"true\">" +
					"<address>localhost</address><dir>" + shareName + "</dir>" +
					"<port>" + (Port + 1 + i) + "</port><useoldupload>" + (i == 0 ? "true" : "false") + "</useoldupload></destination></channel>");
				StartViewer(dirs[i], Port + 1 + i);
			}
			File.WriteAllText(Path.Combine(dataDir, "channel", "destinations.xml"), "<NextScreen><channelconfig>" + destinations + "</channelconfig></NextScreen>");
			// The general destination is not one of the two shares, so the files found in dirs
			// below can only come from destinations.xml.
			SetUpload("NextScreen", true);
			ScheduleWindow sw = StartSchedule();
			// ライセンスの確認の後で、チャネルごとにアップロードするグレードにする
			typeof(NsAuthor).GetField("grade", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, NextScreenDefine.Grades.Professional);
			Upload(sw, true, false, false);

			Assert.DoesNotContain("(途中で閉じる)", asked);
			Assert.Contains("行:Ch.a:OK", asked);
			Assert.Contains("行:Ch.b:OK", asked);
			for (int i = 0; i < 2; i++)
			{
				string n = i == 0 ? "a" : "b", other = i == 0 ? "b" : "a";
				string channelXml = Path.Combine(dirs[i], "channel", "channel.xml");
				Assert.True(File.Exists(channelXml), string.Join("\n", asked) + ViewerLog);
				Assert.Contains("stage" + n + ".xml", File.ReadAllText(channelXml));
				Assert.True(File.Exists(Path.Combine(dirs[i], "stage", "stage" + n + ".xml")));
				// Each share gets only its own channel's stage.
				Assert.False(File.Exists(Path.Combine(dirs[i], "stage", "stage" + other + ".xml")));
				Assert.Equal("uploadend", File.ReadAllText(Path.Combine(dirs[i], "status")).Trim());
			}
			string log = ViewerLog;
			// Channel a (Port + 1) is told by remoting, and channel b (Port + 2) by command files.
			Assert.Contains((Port + 1) + " remoting: update -> OK. Start Update....", log);
			Assert.Contains((Port + 2) + " command: Update -> OK", log);
		}

		[Fact]
		public void UploadByCommandFilesTellsViewerAndSkipsFolderList()
		{
			ScheduleWindow sw = Open(false, true);
			Upload(sw, true, false, true);

			Assert.True(File.Exists(Share("stage/stage1.xml")));
			Assert.True(File.Exists(Share("image/photos/p1.png")));
			Assert.False(File.Exists(Share("folder.lst")));
			Assert.Equal("uploadend", File.ReadAllText(Share("status")).Trim());
			string log = ViewerLog;
			Assert.Contains("command: Status", log);
			Assert.Contains("command: UploadStart -> OK", log);
			Assert.Contains("command: UploadEnd -> OK", log);
			Assert.Contains("command: Update -> OK", log);
			Assert.DoesNotContain("remoting:", log);
			// No command file may be left in Control after the upload.
			Assert.Empty(Directory.GetFiles(Share("Control")));
		}

		[Fact]
		public void UploadByCommandFilesToAFullSharePathTellsViewer()
		{
			ScheduleWindow sw = Open(false, true);
			// 共有フォルダ名の代わりに \\localhost\<共有名> と書いた宛先
			SetUpload(@"\\localhost\" + Path.GetFileName(share), false);
			Upload(sw, false, false, false);

			Assert.DoesNotContain(asked, a => a.StartsWith("接続失敗:"));
			Assert.Equal("uploadend", File.ReadAllText(Share("status")).Trim());
			Assert.Contains("command: Status", ViewerLog);
			Assert.Contains("command: UploadEnd -> OK", ViewerLog);
		}

		[Fact]
		public void AbortStatusToAShareThatIsGoneFailsWithoutThrowing()
		{
			// 接続が切れた共有フォルダ（コピーの失敗の後でステータスを abort にするとき）
			UploadInfo info = new UploadInfo();
			info.Address = "localhost";
			// A fresh name, so this share does not exist.
			info.Dir = "nstest-share-" + Guid.NewGuid().ToString("N");
			using (UploadProgress progress = new UploadProgress())
			{
				// The upload info is placed by reflection, because no form flow is run here.
				typeof(UploadProgress).GetField("upload", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(progress, info);

				// The method must return false and keep an error message instead of throwing.
				Assert.False((bool)Call(progress, "SetStatusFileToAbort"));
				Assert.NotEmpty(Get<string>(progress, "lastErrorMessage"));
			}
		}

		[Fact]
		public void SecondUploadCopiesOnlyNewerFilesUnlessFileTimesAreNotChecked()
		{
			ScheduleWindow sw = Open(true, true);
			Upload(sw, false, false, false);

			// 共有フォルダの方が新しいファイルと、データフォルダで変更したファイル
			File.WriteAllText(Share("image/a.png"), "X");
			// The share copy is made an hour newer than now, so it must not be overwritten. p1 is
			// made two hours newer, so it must be copied.
			File.SetLastWriteTime(Share("image/a.png"), DateTime.Now.AddHours(1));
			File.WriteAllText(Path.Combine(dataDir, "image", "photos", "p1.png"), "changed");
			File.SetLastWriteTime(Path.Combine(dataDir, "image", "photos", "p1.png"), DateTime.Now.AddHours(2));
			Upload(sw, false, false, false);
			Assert.Equal("X", File.ReadAllText(Share("image/a.png")));
			Assert.Equal("changed", File.ReadAllText(Share("image/photos/p1.png")));
			Assert.Equal("uploadend", File.ReadAllText(Share("status")).Trim());

			// 「ファイルの更新時間をチェックしない」
			Upload(sw, false, true, false);
			Assert.Equal("a", File.ReadAllText(Share("image/a.png")));
			// A forced upload overwrites the newer share copy and leaves "uploadendF" as the
			// status.
			Assert.Equal("uploadendF", File.ReadAllText(Share("status")).Trim());
		}

		[Fact]
		public void UploadWithViewerStoppedAsksAndStopsOnNo()
		{
			ScheduleWindow sw = Open(true, false);
			answers["接続失敗"] = DialogResult.No;
			Upload(sw, false, false, false);

			Assert.Contains(asked, a => a.StartsWith("接続失敗:Viewerへの接続に失敗しました。Viewerが動作していない可能性があります。"));
			// Answering No stops before any stage folder is created on the share.
			Assert.False(Directory.Exists(Share("stage")));
			Assert.Null(TestEnv.FindForm<UploadProcess>());
		}

		[Fact]
		public void UploadWithViewerStoppedGoesOnWithoutViewerOnYes()
		{
			ScheduleWindow sw = Open(true, false);
			answers["接続失敗"] = DialogResult.Yes;
			Upload(sw, false, false, false);

			Assert.Contains(asked, a => a.StartsWith("接続失敗:"));
			Assert.True(File.Exists(Share("stage/stage1.xml")));
			Assert.Equal("uploadend", File.ReadAllText(Share("status")).Trim());
		}

		[Fact]
		public void UploadWithMissingFileListsItAndCopiesNothing()
		{
			ScheduleWindow sw = Open(true, true);
			File.Delete(Path.Combine(dataDir, "image", "a.png"));
			Upload(sw, false, false, false);

			Assert.Contains(asked, a => a.StartsWith("アップロード:次のステージで使用されているファイルが見つかりません。")
				&& a.Contains("【stage1.xml】image\\a.png"));
			Assert.Contains(asked, a => a.StartsWith("アップロードエラー:"));
			Assert.False(Directory.Exists(Share("stage")));
			// The missing file is found before the Viewer is contacted.
			Assert.DoesNotContain("remoting: hello", ViewerLog);
		}

		[Fact]
		public void SchedulerModeUploaderRunsStandInAndDialogClosesWhenItExits()
		{
			// Puts the stub in place before the editor starts.
			StandIn();
			ScheduleWindow sw = Open(false, false);
			// -scdmode の Upload と同じ
			MelnotixUploaderDialog dlg = new MelnotixUploaderDialog();
			deadline = DateTime.Now.AddSeconds(60);
			dlg.ShowDialog(sw);

			Assert.False(dlg.Visible, string.Join("\n", asked));
			Assert.True(DateTime.Now < deadline, "代替のアップロードマネージャが終わってもダイアログが閉じませんでした。");
		}

		[Fact]
		public void SchedulerModeUploaderWithoutItsProgramClosesAfterTheError()
		{
			string exe = StandIn();
			ScheduleWindow sw = Open(false, false);
			// Moved away to produce the missing-module error. The finally block moves it back so
			// other tests still find it.
			File.Move(exe, exe + ".away");
			try
			{
				MelnotixUploaderDialog dlg = new MelnotixUploaderDialog();
				deadline = DateTime.Now.AddSeconds(60);
				dlg.ShowDialog(sw);

				Assert.Contains(asked, a => a.StartsWith("エラー:この機能を利用するためのモジュール"));
				Assert.True(DateTime.Now < deadline, "見えないダイアログが閉じずに残りました。" + string.Join("\n", asked));
			}
			finally
			{
				File.Move(exe + ".away", exe);
			}
		}

		[Fact]
		public void EmergencyTelopIsSavedAndCopiedToTheSharesEmgtelopFolder()
		{
			Open(false, false);
			string local = Path.Combine(dataDir, "emgtelop");
			Directory.CreateDirectory(local);
			File.WriteAllText(Path.Combine(local, "bg.png"), "bg");
			File.WriteAllText(Path.Combine(local, "emgTelop.conf"),
				"<NextScreen><telopinfo wait=\"10\" step=\"5\"><text fontsize=\"20\" fgcolor=\"#FFFFFF\" bgcolor=\"#000000\" fontname=\"Sans\" bold=\"false\" italic=\"false\" transparent=\"true\" image=\"bg.png\">x</text></telopinfo></NextScreen>");
			Call(main, "ShowEmgTelop");
			Application.DoEvents();
			EmgTelopWindow w = TestEnv.FindForm<EmgTelopWindow>();
			Assert.NotNull(w);

			// 速度・移動距離と文字色を変えて「設定」
			Get<NumericUpDown>(w, "numericUpDown_wait").Value = 30;
			Get<NumericUpDown>(w, "numericUpDown_step").Value = 7;
			// The colour is preset. The panel click opens the dialog, Drive answers it OK, and Red
			// is taken.
			Get<ColorDialog>(w, "colorDialog1").Color = System.Drawing.Color.Red;
			deadline = DateTime.Now.AddSeconds(60);
			Call(w, "panel_fgColor_Click", w, EventArgs.Empty);
			Get<Button>(w, "button_config").PerformClick();
			Application.DoEvents();

			Assert.Contains(asked, a => a.StartsWith("送信完了:"));
			XmlDocument conf = new XmlDocument();
			conf.Load(Share("emgtelop/emgTelop.conf"));
			XmlElement info = (XmlElement)conf.SelectSingleNode("/NextScreen/telopinfo");
			Assert.Equal("30", info.GetAttribute("wait"));
			Assert.Equal("7", info.GetAttribute("step"));
			XmlElement text = (XmlElement)info.SelectSingleNode("text");
			Assert.Equal("Red", text.GetAttribute("fgcolor"));
			Assert.Equal("bg.png", text.GetAttribute("image"));
			Assert.Equal("bg", File.ReadAllText(Share("emgtelop/bg.png")));
			// The local conf stays after sending.
			Assert.True(File.Exists(Path.Combine(local, "emgTelop.conf")));
		}

		[Fact]
		public void EmergencyTelopWithoutConfRefusesBackgroundImageWithNoImageChosen()
		{
			Open(false, false);
			Call(main, "ShowEmgTelop");
			Application.DoEvents();
			EmgTelopWindow w = TestEnv.FindForm<EmgTelopWindow>();
			Assert.NotNull(w);

			Get<CheckBox>(w, "checkBox_bgImage").Checked = true;
			deadline = DateTime.Now.AddSeconds(60);
			Get<Button>(w, "button_config").PerformClick();
			Application.DoEvents();

			Assert.Contains("エラー:画像が選択されていません。", asked);
			// With no image chosen, nothing may be sent to the share.
			Assert.False(File.Exists(Share("emgtelop/emgTelop.conf")), string.Join("\n", asked));
		}
	}
}
