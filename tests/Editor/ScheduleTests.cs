/*
 * Tests the schedule window opened from the editor. Each test stores a key, makes a data folder
 * with stages a.xml and b.xml, starts the editor and opens the window. It then drives the time
 * chart, weekday buttons, calendar, menus and channel tabs by calling private handlers with
 * user-like arguments. A timer started in Open answers modal dialogs from a queue that Answer
 * fills before the action that raises them, and logs every question in asked. Results are read
 * through private fields, through the channel XML files written on save, and after closing and
 * reopening the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;
using static NextScreen.Tests.Editor.LibraryKit;

namespace NextScreen.Tests.Editor
{
	/// <summary>
	/// スケジュールの編集（ScheduleWindow）：ステージの配置、枠の移動・伸縮・削除、時刻入力、
	/// コピー＆貼り付け、UNDO、チャネルの追加・名前変更・移動・削除、保存と再読込、確認の問い合わせ、チャネルの設定。
	/// 画面の操作はフォームのハンドラをユーザーと同じ引数で呼ぶ。
	/// </summary>
	public class ScheduleTests : IDisposable
	{
		/// <summary>
		/// Stored in place of the trial key by the tests that add channels and read maxChannel and
		/// maxDestination from the editor.
		/// </summary>
		private const string MultiChannelKey = "NSETR-47U7F-47U7F-47U7F-47U7F";
		private const int X = 100;			// タイムチャート上の枠の中のX座標
		/// <summary>
		/// Y(9, 30) = 10 + 9·60 + 30 = 580.
		/// </summary>
		private const int Top = 10;			// 0:00 のY座標（1ピクセル=1分）

		private NsAuthor main;
		private string dataDir;
		/// <summary>
		/// Each answered dialog is logged as "title:message", with an empty message part when the
		/// form has no msgbox_text field.
		/// </summary>
		private readonly List<string> asked = new List<string>();
		/// <summary>
		/// One handler is consumed per modal form, in the order the forms appear.
		/// </summary>
		private readonly Queue<Func<Form, bool>> answers = new Queue<Func<Form, bool>>();
		/// <summary>
		/// Forms already handled are skipped, so a dialog still visible at the next tick is not
		/// given a second answer.
		/// </summary>
		private readonly List<Form> answered = new List<Form>();
		private Timer modalTimer;

		public ScheduleTests()
		{
			// Each test starts with an empty clipboard, so nothing left there by an earlier test
			// can reach a paste.
			Clipboard.Clear();
		}

		public void Dispose()
		{
			if (main != null)
			{
				// Unused answers are dropped and one No is queued for a question Close may raise,
				// so disposal does not wait on a dialog.
				answers.Clear();
				Answer(DialogResult.No);
				main.Close();
				main.Dispose();
				Application.DoEvents();
			}
			if (modalTimer != null)
			{
				modalTimer.Dispose();
			}
		}

		#region 準備と操作

		/// <summary>
		/// プログラムと同じ方法でキー（と追加のViewer試用キー）を保存し、エディタからスケジュールの編集を開く
		/// </summary>
		private ScheduleWindow Open(string key, bool calendar, params string[] viewerKeys)
		{
			// The config file is edited by SetCalendar and the stage files are written before
			// StartEditor, so the editor reads them at start; doc.Load needs the config file to
			// already exist.
			TestEnv.StoreKey(key, viewerKeys);
			dataDir = TestEnv.NewDataDir();
			SetCalendar(calendar);
			foreach (string stage in new string[] { "a.xml", "b.xml" })
			{
				// Only the file names matter to the schedule, so a bare root element is enough.
				File.WriteAllText(Path.Combine(dataDir, "stage", stage), "<NextScreen/>");
			}
			main = TestEnv.StartEditor();
			// Created after the editor starts; it ticks on the UI thread, so it can act while a
			// modal dialog runs its message loop.
			modalTimer = new Timer();
			modalTimer.Interval = 50;
			modalTimer.Tick += AnswerModal;
			modalTimer.Start();
			return Reopen();
		}

		private static void SetCalendar(bool calendar)
		{
			string file = Config.ConfigFilePath;
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			// basicspec and calendar are created when missing, and the value is stored as the text
			// "true" or "false".
			XmlElement spec = (XmlElement)doc.DocumentElement.SelectSingleNode("basicspec");
			if (spec == null)
			{
				spec = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("basicspec"));
			}
			XmlElement cal = (XmlElement)spec.SelectSingleNode("calendar");
			if (cal == null)
			{
				cal = (XmlElement)spec.AppendChild(doc.CreateElement("calendar"));
			}
			cal.InnerText = calendar ? "true" : "false";
			doc.Save(file);
		}

		/// <summary>
		/// スタートメニューの「スケジュールの編集」と同じ
		/// </summary>
		private ScheduleWindow Reopen()
		{
			// Returns the window the editor keeps after ShowSchedule; tests reassign sw to it
			// after each close and reopen.
			main.ShowSchedule();
			Application.DoEvents();
			return main.scdWinHandle;
		}

		/// <summary>
		/// 次に開くモーダルの画面（メッセージボックスなど）への答え
		/// </summary>
		private void Answer(DialogResult result)
		{
			// Each call answers exactly one later dialog; a dialog that appears while the queue is
			// empty stays open.
			answers.Enqueue(f => { f.DialogResult = result; return true; });
		}

		private void AnswerModal(object sender, EventArgs e)
		{
			// At most one form is answered per tick, because of the return after the first match.
			foreach (Form f in Application.OpenForms)
			{
				if (f.Modal && f.Visible && answers.Count > 0 && !answered.Contains(f))
				{
					answered.Add(f);
					FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					asked.Add(f.Text + ":" + (text != null ? text.GetValue(f) : ""));
					answers.Dequeue()(f);
					return;
				}
			}
		}

		private static MenuItem FindMenu(Menu menu, string text)
		{
			// Depth-first and by prefix, so the first item in menu order whose text starts with
			// the given string wins.
			foreach (MenuItem item in menu.MenuItems)
			{
				if (item.Text.StartsWith(text))
				{
					return item;
				}
				MenuItem found = FindMenu(item, text);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private void ClickMenu(string text)
		{
			MenuItem item = FindMenu(main.Menu, text);
			Assert.NotNull(item);
			// メニューを開いたときの有効・無効の設定
			typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item.Parent, new object[] { EventArgs.Empty });
			Assert.True(item.Enabled && item.Visible, text);
			item.PerformClick();
			Application.DoEvents();
		}

		private static ChannelInfo Current(ScheduleWindow sw)
		{
			TabControl tab = Get<TabControl>(sw, "tabControl1");
			// The selected tab's index also indexes the private channel list, whose entry is the
			// channel shown.
			return (ChannelInfo)Get<ArrayList>(sw, "channel")[tab.SelectedIndex];
		}

		private static int Y(int hour, int min)
		{
			return Top + hour * 60 + min;
		}

		private static void Drop(ScheduleWindow sw, string stage, int y)
		{
			PictureBox pc = Current(sw).pictBox;
			// DragEventArgs carries screen coordinates, so the chart point (X, y) is converted
			// first; the data is the stage file name as Unicode text.
			Point screen = pc.PointToScreen(new Point(X, y));
			DataObject data = new DataObject();
			data.SetData(DataFormats.UnicodeText, stage);
			DragEventArgs e = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy);
			Call(sw, "pictSchedule_DragEnter", pc, e);
			Call(sw, "pictSchedule_DragDrop", pc, e);
		}

		private static void Drag(ScheduleWindow sw, int fromY, int toY)
		{
			PictureBox pc = Current(sw).pictBox;
			// One MouseDown, one MouseMove and one MouseUp at X; a zero-length drag is how Click
			// selects or sets a point.
			Call(sw, "pictSchedule_MouseDown", pc, new MouseEventArgs(MouseButtons.Left, 1, X, fromY, 0));
			Call(sw, "pictSchedule_MouseMove", pc, new MouseEventArgs(MouseButtons.Left, 0, X, toY, 0));
			Call(sw, "pictSchedule_MouseUp", pc, new MouseEventArgs(MouseButtons.Left, 1, X, toY, 0));
		}

		private static void Click(ScheduleWindow sw, int y)
		{
			Drag(sw, y, y);
		}

		private static void ClickWeekday(ScheduleWindow sw, string buttonName)
		{
			SelectableButton b = Get<SelectableButton>(sw, buttonName);
			// Calls the button's own protected OnMouseDown, as a press on it would.
			Call(b, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			Application.DoEvents();
		}

		private static List<string> Slots(ChannelInfo c)
		{
			List<string> list = new List<string>();
			foreach (ScheduleInfo s in c.schedule)
			{
				// For example, start 9:0 and end 10:0 with a.xml give "09:00-10:00 a.xml".
				list.Add(string.Format("{0:00}:{1:00}-{2:00}:{3:00} {4}", s.StartHour, s.StartMin, s.EndHour, s.EndMin, s.StageName));
			}
			return list;
		}

		private static ChannelInfo Stored(ScheduleWindow sw, int tab, string dateType)
		{
			// Reads the stored schedules of channel tab, keyed by dateType: "default", a weekday
			// name such as "mon", or a date from NvDateTime; null when none exists.
			foreach (ChannelInfo c in ((ChannelInfo)Get<ArrayList>(sw, "allChannels")[tab]).channel)
			{
				if (c.info.dateType == dateType)
				{
					return c;
				}
			}
			return null;
		}

		private static void SetTime(ScheduleWindow sw, string box, int value)
		{
			// Setting Value raises the box's change handling; DoEvents then runs whatever that
			// queued.
			Get<NumericUpDown>(sw, box).Value = value;
			Application.DoEvents();
		}

		#endregion

		[Fact]
		public void StagesDroppedOnDefaultWeekdayAndDateAreSavedAndReadBack()
		{
			ScheduleWindow sw = Open(TestEnv.TrialKey, true);
			string today = NvDateTime.ConvertDateTimeToDateType(DateTime.Today);

			// デフォルト
			Drop(sw, "a.xml", Y(9, 0));
			// A drop on free time makes a one-hour slot starting at the dropped minute.
			Assert.Equal(new[] { "09:00-10:00 a.xml" }, Slots(Current(sw)));
			// 枠の上に落とすと差し替え、次の枠の手前までで止まる
			Drop(sw, "b.xml", Y(9, 30));
			// A drop inside an existing slot only swaps its stage. The drop at 8:30 would end at
			// 9:30 but is cut to 9:00, where the next slot starts.
			Drop(sw, "b.xml", Y(8, 30));
			Assert.Equal(new[] { "08:30-09:00 b.xml", "09:00-10:00 b.xml" }, Slots(Current(sw)));

			// 月曜日：新規スケジュールを作ってから配置
			ClickWeekday(sw, "selectableButton_Mon");
			// A weekday has no schedule until New Schedule is pressed; the bold label then marks
			// that the day has one.
			Assert.Null(Current(sw).schedule);
			Get<Button>(sw, "button_NewSchedule").PerformClick();
			Drop(sw, "a.xml", Y(12, 0));
			Assert.True(Get<SelectableButton>(sw, "selectableButton_Mon").LabelBold);

			// 今日の日付
			ClickMenu("今日のスケジュールを表示");
			ClickMenu("スケジュールの新規作成");
			Drop(sw, "b.xml", Y(23, 30));
			// A slot dropped at 23:30 ends at 24:00 instead of running past the day.
			Assert.Equal(new[] { "23:30-24:00 b.xml" }, Slots(Current(sw)));

			Get<Button>(sw, "button_Save").PerformClick();
			Assert.False((bool)Call(sw, "IsChangedSchedule"));
			string xml = File.ReadAllText(Path.Combine(dataDir, "channel", "channel.xml"));
			// The saved file holds the weekday's short name and today's date as schedule type
			// values.
			Assert.Contains("type=\"" + Weekday.GetShortName(Weekday.Days.Monday) + "\"", xml);
			Assert.Contains("type=\"" + today + "\"", xml);

			ClickMenu("スケジュールを閉じる");
			// After a save, closing raises no question.
			Assert.Empty(asked);
			sw = Reopen();
			Assert.Equal(new[] { "08:30-09:00 b.xml", "09:00-10:00 b.xml" }, Slots(Stored(sw, 0, "default")));
			Assert.Equal(new[] { "12:00-13:00 a.xml" }, Slots(Stored(sw, 0, "mon")));
			Assert.Equal(new[] { "23:30-24:00 b.xml" }, Slots(Stored(sw, 0, today)));
		}

		[Fact]
		public void SlotsMoveResizeDeleteUndoAndTakeTimesFromTheBoxes()
		{
			ScheduleWindow sw = Open(TestEnv.TrialKey, false);
			Drop(sw, "a.xml", Y(9, 0));
			Drop(sw, "b.xml", Y(11, 0));

			// 移動：次の枠に重なるところで止まる
			Drag(sw, Y(9, 30), Y(10, 0));
			// Dragging from 9:30 to 10:00 moves a.xml 30 minutes down; it still ends before 11:00.
			Assert.Equal(new[] { "09:30-10:30 a.xml", "11:00-12:00 b.xml" }, Slots(Current(sw)));
			// Moving 120 minutes would give 11:30-12:30 and overlap b.xml, so the slot stops at
			// 10:00-11:00.
			Drag(sw, Y(10, 0), Y(12, 0));
			Assert.Equal("10:00-11:00 a.xml", Slots(Current(sw))[0]);
			// 下端を伸ばす（次の枠まで）、上端を縮める
			Drag(sw, Y(11, 0) + 60 , Y(13, 0));
			Assert.Equal("11:00-13:00 b.xml", Slots(Current(sw))[1]);
			// Y(10,0) is a.xml's top edge after the move; dragging it up to 9:30 moves the start.
			Drag(sw, Y(10, 0), Y(9, 30));
			Assert.Equal("09:30-11:00 a.xml", Slots(Current(sw))[0]);

			// 時刻の欄：分の60は繰り上がる。重なる時刻は元に戻る
			Click(sw, Y(12, 0));
			Assert.True(Get<GroupBox>(sw, "groupBox_StageTime").Enabled);
			// End minute 60 carries over: 13:60 becomes 14:00.
			SetTime(sw, "numericUpDown_EndMin", 60);
			Assert.Equal("11:00-14:00 b.xml", Slots(Current(sw))[1]);
			// A start at 10:00 would overlap a.xml (until 11:00), so the value falls back to 11.
			SetTime(sw, "numericUpDown_StartHour", 10);
			Assert.Equal("11:00-14:00 b.xml", Slots(Current(sw))[1]);
			Assert.Equal(11m, Get<NumericUpDown>(sw, "numericUpDown_StartHour").Value);

			// すべて選択して削除、元に戻す
			ClickMenu("すべて選択");
			ClickMenu("削除");
			Assert.Empty(Slots(Current(sw)));
			ClickMenu("元に戻す");
			Assert.Equal(2, Slots(Current(sw)).Count);
			// 戻した内容が保存される
			Get<Button>(sw, "button_Save").PerformClick();
			Assert.Contains("14:00", File.ReadAllText(Path.Combine(dataDir, "channel", "channel.xml")));
		}

		[Fact]
		public void SlotDayWeekAndMonthAreCopiedAndPastedAskingBeforeOverwrite()
		{
			ScheduleWindow sw = Open(TestEnv.TrialKey, true);
			MonthCalendar cal = Get<MonthCalendar>(sw, "monthCalendar1");
			// Steps forward from the 1st of next month to its first Sunday; if that month starts
			// on a Wednesday, four days are added.
			DateTime day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
			while (day.DayOfWeek != DayOfWeek.Sunday)
			{
				day = day.AddDays(1);
			}

			// 枠のコピー：貼り付けは最後にクリックした空き時間に入る
			Drop(sw, "a.xml", Y(9, 0));
			// A click inside the slot selects it for copying; the click at 15:00 on free time sets
			// where the paste goes.
			Click(sw, Y(9, 10));
			ClickMenu("コピー");
			Click(sw, Y(15, 0));
			ClickMenu("貼り付け");
			Assert.Equal(new[] { "09:00-10:00 a.xml", "15:00-16:00 a.xml" }, Slots(Current(sw)));

			// 日のコピー：日付を選んで新規作成し、別の日に貼り付け
			cal.SetDate(day);
			// SetDate only moves the calendar; the MouseUp handler is called as a click would, so
			// the window switches to that date.
			Call(sw, "monthCalendar1_MouseUp", cal, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			ClickMenu("スケジュールの新規作成");
			Drop(sw, "b.xml", Y(8, 0));
			ClickMenu("スケジュールをコピー");
			cal.SetDate(day.AddDays(1));
			ClickMenu("スケジュールを貼り付け");
			// The day's schedule is pasted onto the next day, selected with SetDate alone.
			Assert.Equal(new[] { "08:00-09:00 b.xml" }, Slots(Stored(sw, 0, NvDateTime.ConvertDateTimeToDateType(day.AddDays(1)))));
			// もう一度貼ると上書きを確かめる（いいえ：そのまま）
			Drop(sw, "a.xml", Y(20, 0));
			Answer(DialogResult.No);
			ClickMenu("スケジュールを貼り付け");
			Assert.Single(asked);
			Assert.Contains("上書き", asked[0]);
			Assert.Equal(2, Stored(sw, 0, NvDateTime.ConvertDateTimeToDateType(day.AddDays(1))).schedule.Count);

			// 週のコピー → 次の週へ
			ClickMenu("週を選択");
			ClickMenu("スケジュールをコピー");
			cal.SetDate(day.AddDays(7));
			Call(sw, "monthCalendar1_MouseDown", cal, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			ClickMenu("スケジュールを貼り付け");
			Assert.NotNull(Stored(sw, 0, NvDateTime.ConvertDateTimeToDateType(day.AddDays(7))));
			// The week around day is copied to the week 7 days on; day+8 gets day+1's two slots.
			Assert.Equal(2, Stored(sw, 0, NvDateTime.ConvertDateTimeToDateType(day.AddDays(8))).schedule.Count);

			// 月のコピー → 次の月の1日から
			cal.SetDate(day);
			ClickMenu("月を選択");
			ClickMenu("スケジュールをコピー");
			DateTime nextMonth = new DateTime(day.Year, day.Month, 1).AddMonths(1);
			cal.SetDate(nextMonth.AddDays(10));
			Call(sw, "monthCalendar1_MouseDown", cal, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			ClickMenu("スケジュールを貼り付け");
			// Month paste runs day by day from the 1st. With day on the 3rd, nextMonth+2 is the
			// 3rd and nextMonth+10 the 11th, matching day and day+8.
			Assert.NotNull(Stored(sw, 0, NvDateTime.ConvertDateTimeToDateType(nextMonth.AddDays(day.Day - 1))));
			Assert.NotNull(Stored(sw, 0, NvDateTime.ConvertDateTimeToDateType(nextMonth.AddDays(day.Day + 7))));

			// デフォルトのスケジュールを月曜日へ
			ClickMenu("デフォルトのスケジュールを表示");
			ClickMenu("スケジュールをコピー");
			ClickWeekday(sw, "selectableButton_Mon");
			ClickMenu("スケジュールを貼り付け");
			// The default schedule's two a.xml slots are copied to Monday.
			Assert.Equal(new[] { "09:00-10:00 a.xml", "15:00-16:00 a.xml" }, Slots(Stored(sw, 0, "mon")));
		}

		[Fact]
		public void ChannelsAreAddedRenamedMovedDeletedAndComeBack()
		{
			ScheduleWindow sw = Open(MultiChannelKey, false);
			TabControl tab = Get<TabControl>(sw, "tabControl1");
			Button add = Get<Button>(sw, "button_AddChannel");
			add.PerformClick();
			add.PerformClick();
			add.PerformClick();
			// Three adds give Ch.0 to Ch.2 after the base tab and leave the newest selected.
			Assert.Equal(new[] { "基本", "Ch.0", "Ch.1", "Ch.2" }, TabNames(tab));
			Assert.Equal(3, tab.SelectedIndex);
			Drop(sw, "a.xml", Y(7, 0));

			// 名前の変更（F2）：同じ名前は断られる
			tab.SelectedIndex = 1;
			// F2 on the tabs shows the rename box, and Enter commits its text.
			Call(sw, "tabControl1_KeyUp", tab, new KeyEventArgs(Keys.F2));
			RenameBox box = Get<RenameBox>(sw, "_renameBox");
			Assert.True(box.Visible);
			box.Text = "ロビー";
			Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.Equal("ロビー", tab.TabPages[1].Text);
			System.Threading.Thread.Sleep(400);
			tab.SelectedIndex = 2;
			// A second tab given a name already in use is refused with a message answered OK, and
			// keeps Ch.1.
			Call(sw, "ShowTabRenameBox");
			box.Text = "ロビー";
			Answer(DialogResult.OK);
			Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.Equal("Ch.1", tab.TabPages[2].Text);

			// 移動：Ch.2 を2番目へ
			tab.SelectedIndex = 3;
			// The move dialog's answer picks position 1 in its list and presses OK, so Ch.2 moves
			// to second place.
			answers.Enqueue(f => { ((ListBox)f.Controls.Find("listBox_Channels", true)[0]).SelectedIndex = 1; f.DialogResult = DialogResult.OK; return true; });
			ClickMenu("チャネルの移動");
			Assert.Equal(new[] { "基本", "Ch.2", "ロビー", "Ch.1" }, TabNames(tab));
			// Only the selected page is visible, and it still shows the slot dropped into Ch.2.
			Assert.Equal(new[] { tab.TabPages[1] }, tab.TabPages.Cast<TabPage>().Where(p => p.Visible));
			Assert.Equal(new[] { "07:00-08:00 a.xml" }, Slots(Current(sw)));

			// 削除：確認して、ファイルも消える
			tab.SelectedIndex = 3;
			// Deleting the last tab (Ch.1) after Yes also removes channel1.xml.
			Answer(DialogResult.Yes);
			Get<Button>(sw, "button_DeleteChannel").PerformClick();
			Assert.Equal(new[] { "基本", "Ch.2", "ロビー" }, TabNames(tab));
			Assert.False(File.Exists(Path.Combine(dataDir, "channel", "channel1.xml")));

			// Closing with unsaved changes asks to save; Yes keeps the three tabs and Ch.2's slot
			// for the reopened window.
			Answer(DialogResult.Yes);
			ClickMenu("スケジュールを閉じる");
			Assert.Contains(asked, a => a.Contains("保存しますか"));
			sw = Reopen();
			tab = Get<TabControl>(sw, "tabControl1");
			Assert.Equal(new[] { "基本", "Ch.2", "ロビー" }, TabNames(tab));
			Assert.Equal(new[] { "07:00-08:00 a.xml" }, Slots(Stored(sw, 1, "default")));
		}

		private static string[] TabNames(TabControl tab)
		{
			List<string> names = new List<string>();
			foreach (TabPage p in tab.TabPages)
			{
				names.Add(p.Text);
			}
			return names.ToArray();
		}

		[Fact]
		public void SavedChannelsPastTheMaximumAreNotLoaded()
		{
			ScheduleWindow sw = Open(MultiChannelKey, false);
			ClickMenu("スケジュールを閉じる");
			// 最大チャネル数（基本を含めて10）を超えるチャネルファイル
			for (int i = 0; i < 12; i++)
			{
				// Files for ids 0 to 11 are written while the window is closed; only as many tabs
				// as maxChannel are shown, the last being Ch.8.
				File.WriteAllText(Path.Combine(dataDir, "channel", "channel" + i + ".xml"),
					"<NextScreen><channel id=\"" + i + "\" name=\"Ch." + i + "\"><schedule type=\"default\" /></channel></NextScreen>");
			}
			sw = Reopen();
			TabControl tab = Get<TabControl>(sw, "tabControl1");
			Assert.Equal(Get<int>(main, "maxChannel"), tab.TabCount);
			Assert.Equal("Ch.8", TabNames(tab)[9]);
		}

		[Fact]
		public void TabMenuAddAtTheMaximumIsRefusedAndLeavesTheOrder()
		{
			ScheduleWindow sw = Open(MultiChannelKey, false);
			TabControl tab = Get<TabControl>(sw, "tabControl1");
			Button add = Get<Button>(sw, "button_AddChannel");
			// Channels are added until the editor's maximum is reached.
			while (tab.TabCount < Get<int>(main, "maxChannel"))
			{
				add.PerformClick();
			}
			string[] names = TabNames(tab);
			tab.SelectedIndex = 1;
			Answer(DialogResult.OK);
			// The tab menu's add handler, called with a null sender, must show the limit message
			// and leave the tab names as they were.
			Call(sw, "menuItem_Tab_Add_Click", null, EventArgs.Empty);
			Assert.Contains(asked, a => a.Contains("これ以上チャネルを追加できません"));
			Assert.Equal(names, TabNames(tab));
		}

		[Fact]
		public void OldSingleChannelFileIsTakenIntoChannel0OnceAndLaterEditsStay()
		{
			ScheduleWindow sw = Open(MultiChannelKey, false);
			ClickMenu("スケジュールを閉じる");
			// チャネルごとのファイルを使うグレードで、古い channel.xml だけがある
			typeof(NsAuthor).GetField("grade", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, NextScreenDefine.Grades.HIGH_SCHOOL_PRIVILEGED);
			File.WriteAllText(Path.Combine(dataDir, "channel", "channel.xml"),
				"<NextScreen><channel name=\"基本\"><schedule type=\"default\" defaultstage=\"\">" +
				"<time start=\"09:00\" end=\"10:00\" stage=\"a.xml\" /></schedule></channel></NextScreen>");
			sw = Reopen();
			// The old file's only slot appears in channel 0's default schedule.
			Assert.Equal(new[] { "09:00-10:00 a.xml" }, Slots(Stored(sw, 0, "default")));

			Drop(sw, "b.xml", Y(12, 0));
			Get<Button>(sw, "button_Save").PerformClick();
			ClickMenu("スケジュールを閉じる");
			sw = Reopen();
			// After a save and reopen, the added 12:00 slot is still there beside the imported
			// one.
			Assert.Equal(new[] { "09:00-10:00 a.xml", "12:00-13:00 b.xml" }, Slots(Stored(sw, 0, "default")));
		}

		[Fact]
		public void DeletingAndClosingAskFirstAndEnableShowsHowToSetDefaultStage()
		{
			ScheduleWindow sw = Open(TestEnv.TrialKey, false);
			ClickWeekday(sw, "selectableButton_Fri");
			Get<Button>(sw, "button_NewSchedule").PerformClick();
			Drop(sw, "a.xml", Y(1, 0));

			// 曜日のスケジュール削除：キャンセルなら残る、OKなら消える
			Answer(DialogResult.Cancel);
			// Cancel on the delete question keeps Friday's schedule; OK removes it. Both presses
			// ask, giving two questions.
			Get<Button>(sw, "button_RemoveSchedule").PerformClick();
			Assert.NotNull(Stored(sw, 0, "fri"));
			Answer(DialogResult.OK);
			Get<Button>(sw, "button_RemoveSchedule").PerformClick();
			Assert.Null(Stored(sw, 0, "fri"));
			Assert.Equal(2, asked.Count);

			// 有効にする：説明を出してチェックは付かない
			Get<Button>(sw, "button_DefaultSchedule").PerformClick();
			CheckBox check = Get<CheckBox>(sw, "checkBox_defaultStage");
			Answer(DialogResult.OK);
			check.Checked = true;
			Call(sw, "checkBox_defaultStage_Click", check, EventArgs.Empty);
			Assert.False(check.Checked);
			Assert.Contains("ドラッグ", asked[2]);

			// 閉じる：変更があれば聞く。キャンセルなら開いたまま、いいえなら保存せずに閉じる
			Drop(sw, "b.xml", Y(5, 0));
			// Cancel on the close question leaves the window open and the flag set. No closes it
			// without saving, so b.xml is not in the file; the total reaches five questions.
			Answer(DialogResult.Cancel);
			ClickMenu("スケジュールを閉じる");
			Assert.True(main.scdWinFlag);
			Assert.False(sw.IsDisposed);
			Answer(DialogResult.No);
			ClickMenu("スケジュールを閉じる");
			Assert.False(main.scdWinFlag);
			Assert.Equal(5, asked.Count);
			Assert.DoesNotContain("b.xml", File.ReadAllText(Path.Combine(dataDir, "channel", "channel.xml")));
		}

		[Fact]
		public void ChannelConfigSavesDestinationsWhereUploadReadsThem()
		{
			// An extra viewer key is stored along with the multi-channel key.
			ScheduleWindow sw = Open(MultiChannelKey, false, "NSVTR-39U40-39U40-39U40-39U40");
			Get<Button>(sw, "button_AddChannel").PerformClick();
			// 保存していない変更があるので、先に保存を聞かれる
			Answer(DialogResult.Yes);
			// Selects the second channel in the dialog, adds one destination, fills it in and
			// presses OK.
			answers.Enqueue(f =>
			{
				Assert.Equal("チャネルの設定", f.Text);
				((ListBox)f.Controls.Find("listBox_Channel", true)[0]).SelectedIndex = 1;
				((Button)f.Controls.Find("button_AddDestination", true)[0]).PerformClick();
				f.Controls.Find("textBox_Name", true)[0].Text = "ロビーPC";
				f.Controls.Find("textBox_Address", true)[0].Text = "localhost";
				f.Controls.Find("textBox_Dir", true)[0].Text = "NextScreen";
				((Button)f.Controls.Find("button_OK", true)[0]).PerformClick();
				return true;
			});
			ClickMenu("チャネルの設定");
			// Both queued answers must have been used.
			Assert.Empty(answers);

			ArrayList all = Get<ArrayList>(sw, "allChannels");
			Assert.Equal(1, Get<int>(main, "maxDestination"));
			// A new ChannelConfig reads the saved settings back from the channel folder, as the
			// upload path does.
			ChannelConfig cc = new ChannelConfig(Path.Combine(dataDir, "channel"), all, main.Config);
			Assert.True(cc.ReadFromXml(1));
			ChannelConfig.ChannelDestinaion dest = cc.GetDestinationsByChannelId(((ChannelInfo)all[1]).channelId);
			Assert.True(dest.Selected);
			Assert.Equal("localhost", dest.GetDestinationByName("ロビーPC").Address);
			Assert.Equal("NextScreen", dest.Destination[0].Dir);
			// An empty channel id yields no destinations.
			Assert.Empty(cc.GetDestinationsByChannelId("").Destination);
		}
	}
}
