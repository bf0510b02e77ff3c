/*
 * Ties the schedule window's month calendar, weekday buttons and channel tabs to the per-channel
 * schedule lists. A schedule is a ChannelInfo inside the `channel` list of the ChannelInfo at the
 * selected tab's index in allChannels, keyed by `info.dateType`: a date key from NvDateTime, a
 * weekday short name, or "default". Calendar and button events choose a key and pass it with the
 * tab index to SetCurrentSchedule. Create, paste and delete change those lists and then rebuild
 * the bold dates and weekday labels from them. Copy and paste move ChannelInfoSerializable arrays
 * through the clipboard, with copyType set by calendar mouse-down or month selection. Tab pages
 * stay index-aligned with the parallel lists channel, scdBackGround and allChannels, and tab 0 can
 * never be deleted or moved.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor.Properties;

namespace Ralvanex.NextScreen.NextScreenAuthor {
	public partial class ScheduleWindow : Form {
		/// <summary>
		/// Selects the whole month that contains SelectionStart, counting the last day down from 31
		/// until it falls in the same month. Example: for 10 April, firstDate is 1 April and 31
		/// gives 10 + 21 days = 1 May, so the loop drops to 30 and ends on 30 April. For February
		/// it steps down to 28 or 29. MaxSelectionCount is raised before SetSelectionRange so the
		/// control does not cut the range short.
		/// </summary>
		internal void SelectScheduleOfMonth() {
			var baseDate = monthCalendar1.SelectionStart;
			var day = (double)baseDate.Day;
			var firstDate = baseDate.AddDays(-(day - 1));
			var lastDay = 31.0;
			var lastDate = baseDate.AddDays(lastDay - day);
			while (firstDate.Month != lastDate.Month) {
				lastDay--;
				lastDate = baseDate.AddDays(lastDay - day);
			}
			monthCalendar1.MaxSelectionCount = (int)lastDay;
			monthCalendar1.SetSelectionRange(firstDate, lastDate);
			SetCurrentSchedule("MultiSelect", tabControl1.SelectedIndex);
			// Marks later clipboard copies as month copies, which makes paste align to the first
			// of the month.
			copyType = CopyType.Month;
		}

		/// <summary>
		/// Loads a schedule only for a left click while single-day selection is in force, which the
		/// preceding MouseDown sets. Today goes through ChangeScheduleToToday so the Today button
		/// is highlighted as well.
		/// </summary>
		private void monthCalendar1_MouseUp(object sender, MouseEventArgs e) {
			if (!basicSpec.Calendar) {
				return;	//カレンダーが有効じゃない
			}
			if (e.Button == MouseButtons.Left && monthCalendar1.MaxSelectionCount == 1) {
				var selectionStart = monthCalendar1.SelectionStart;
				if (selectionStart == DateTime.Today) {
					ChangeScheduleToToday();
					return;
				}
				var dateType = NvDateTime.ConvertDateTimeToDateType(selectionStart);
				SetCurrentSchedule(dateType, tabControl1.SelectedIndex);
			}
		}
		/// <summary>
		/// Runs before MouseUp and resets both schedule buttons to their normal colour. The week
		/// and month menu items are enabled only when the press lands on a date cell.
		/// </summary>
		private void monthCalendar1_MouseDown(object sender, MouseEventArgs e) {
			menuItem_mcSelectWeek.Enabled = false;
			menuItem_mcSelectMonth.Enabled = false;

			button_DefaultSchedule.BackColor = buttonScheduleDefaultColor;
			button_TodaySchedule.BackColor = buttonScheduleDefaultColor;

			try {
				var hit = monthCalendar1.HitTest(e.X, e.Y);
				var area = hit.HitArea;
				if (area == MonthCalendar.HitArea.Date) {
					menuItem_mcSelectWeek.Enabled = true;
					menuItem_mcSelectMonth.Enabled = true;
				}
				// Pressing the next or previous month arrow collapses any multi-day selection to
				// its first day.
				if (area == MonthCalendar.HitArea.NextMonthButton) {
					var tempDate = monthCalendar1.SelectionStart;
					monthCalendar1.SetSelectionRange(tempDate, tempDate);
				}
				if (area == MonthCalendar.HitArea.PrevMonthButton) {
					var tempDate = monthCalendar1.SelectionStart;
					monthCalendar1.SetSelectionRange(tempDate, tempDate);
				}
			} catch {
			}

			// A left press returns the calendar to single-day selection and day-type copying. The
			// following MouseUp relies on this.
			if (e.Button == MouseButtons.Left) {
				monthCalendar1.MaxSelectionCount = 1;
				copyType = CopyType.Day;
			}
		}

		private void button_DefaultSchedule_Click(object sender, EventArgs e) {
			ChangeScheduleToDefault();
		}
		private void button_TodaySchedule_Click(object sender, EventArgs e) {
			ChangeScheduleToToday();
		}
		/// <summary>
		/// The weekday panel's selection state decides whether the new schedule is keyed by weekday
		/// name or by the calendar date.
		/// </summary>
		private void button_NewSchedule_Click(object sender, EventArgs e) {
			if(selectablePanel_WeekDay.Selected) {
				CreateSelectedDayOfWeekSchedule();
			} else {
				CreateSelectedDateSchedule();
			}
		}

		internal void ChangeScheduleToDefault() {
			button_DefaultSchedule.BackColor = buttonScheduleActiveColor;
			button_TodaySchedule.BackColor = buttonScheduleDefaultColor;
			SetCurrentSchedule("default", tabControl1.SelectedIndex);
		}
		internal void ChangeScheduleToToday() {
			button_TodaySchedule.BackColor = buttonScheduleActiveColor;
			button_DefaultSchedule.BackColor = buttonScheduleDefaultColor;
			var now = DateTime.Now;
			monthCalendar1.SetSelectionRange(now, now);
			var dateType = NvDateTime.ConvertDateTimeToDateType(now);
			SetCurrentSchedule(dateType, tabControl1.SelectedIndex);
		}
		internal void ChangeScheduleDayOfWeek(Weekday.Days day) {
			button_TodaySchedule.BackColor = buttonScheduleDefaultColor;
			button_DefaultSchedule.BackColor = buttonScheduleDefaultColor;
			var name = Weekday.GetShortName(day);
			SetCurrentSchedule(name, tabControl1.SelectedIndex);
		}

		/// <summary>
		/// Returns true if the string contains four digits, a dash, two digits, a dash and two
		/// digits anywhere in it, because the pattern is not anchored. RefreshBoldedDateOnCalendar
		/// uses it to tell date keys from weekday and other keys.
		/// </summary>
		bool CheckValidateDateFormat(string date) {
			var reg = new Regex(@"\d\d\d\d-\d\d-\d\d", RegexOptions.IgnoreCase);
			var match = reg.Match(date);
			if (match.Success) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Adds an empty schedule entry for the key, taking its X, width and Y offset from the
		/// channel's background ScheduleInfo, and then shows it. It does not look for an existing
		/// entry with the same key. Because FindChannel returns the first match, an earlier entry
		/// with that key is the one later found.
		/// </summary>
		void CreateNewSchedule(string dateType, int channelIndex) {
			var bgInfo = (ScheduleInfo)scdBackGround[channelIndex];

			var newInfo = new ChannelInfo();
			newInfo.removingDuration = config.BasicSpec.RemovingDuration;
			newInfo.scdX = bgInfo.X;
			newInfo.scdWidth = bgInfo.Width;
			newInfo.scdOffsetY = bgInfo.Y;
			newInfo.info.dateType = dateType;
			((ChannelInfo)allChannels[channelIndex]).channel.Add(newInfo);

			SetCurrentSchedule(dateType, channelIndex);
		}
		internal void CreateSelectedDateSchedule() {
			// Only a single-day selection can get a new date schedule.
			if (monthCalendar1.MaxSelectionCount != 1) {
				return;
			}
			var selectionStart = monthCalendar1.SelectionStart;
			var dateType = NvDateTime.ConvertDateTimeToDateType(selectionStart);
			CreateNewSchedule(dateType, tabControl1.SelectedIndex);
			AddBoldedDateOnCalendar(selectionStart);
		}
		internal void CreateSelectedDayOfWeekSchedule() {
			// Everyday serves as the "no weekday button selected" marker. Only the first selected
			// button in panel_Week counts, and nothing is created when none is selected.
			var dayType = Weekday.Days.Everyday;
			foreach (Control ctrl in panel_Week.Controls) {
				var selectableButton = ctrl as SelectableButton;
				if (selectableButton != null) {
					if (selectableButton.Selected) {
						dayType = selectableButton.Day;
						break;
					}
				}
			}
			if (dayType == Weekday.Days.Everyday) {
				return;
			}
			var shortName = Weekday.GetShortName(dayType);
			CreateNewSchedule(shortName, tabControl1.SelectedIndex);

			var days = new List<string>();
			days.Add(shortName);
			AddBoldedDayOnWeek(days);
		}

		void AddBoldedDateOnCalendar(DateTime dateTime) {
			var dt = new DateTime[1];
			dt[0] = dateTime;
			AddBoldedDateOnCalendar(dt);
		}
		/// <summary>
		/// Rebuilds AnnuallyBoldedDates from the current dates plus the new ones, skipping 1
		/// January of year 1. That value is what unfilled DateTime array slots hold. Duplicates are
		/// kept, and annual bolding marks the same day and month in every year.
		/// </summary>
		void AddBoldedDateOnCalendar(DateTime[] dateTime) {
			var boldedDates = monthCalendar1.AnnuallyBoldedDates;
			var bolded = new List<DateTime>();
			foreach (var date in boldedDates) {
				if (!IsFirstDateTime(date)) {
					bolded.Add(date);
				}
			}

			foreach (var date in dateTime) {
				if (!IsFirstDateTime(date)) {
					bolded.Add(date);
				}
			}

			monthCalendar1.AnnuallyBoldedDates = bolded.ToArray();
		}
		/// <summary>
		/// Keeps every bolded date not equal to dateTime, comparing the full DateTime value. If
		/// dateTime itself is 1 January of year 1, the inner test fails for every date and the
		/// bolded list becomes empty.
		/// </summary>
		void RemoveBoldedDateOnCalendar(DateTime dateTime) {
			var boldedDates = monthCalendar1.AnnuallyBoldedDates;
			var bolded = new List<DateTime>();
			foreach (var date in boldedDates) {
				if (!IsFirstDateTime(date)) {
					if (date != dateTime) {
						if (!IsFirstDateTime(dateTime)) {
							bolded.Add(date);
						}
					}
				}
			}
			monthCalendar1.AnnuallyBoldedDates = bolded.ToArray();
		}
		/// <summary>
		/// True only for 1 January of year 1, whatever the time of day. This is the date of
		/// default(DateTime).
		/// </summary>
		bool IsFirstDateTime(DateTime dateTime) {
			if (dateTime.Year == 1) {
				if (dateTime.Month == 1) {
					if (dateTime.Day == 1) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Rebuilds all calendar bolding and weekday label bolding from the channel's schedule
		/// list. Date keys become bolded dates, and keys that GetDay maps to a day other than
		/// Everyday bold that weekday button.
		/// </summary>
		void RefreshBoldedDateOnCalendar(int channelIndex) {
			var list = ((ChannelInfo)allChannels[channelIndex]).channel;
			// The array holds one fewer than the list count, so at most Count - 1 entries may
			// carry date keys. An empty list gives a negative size. Unused slots stay
			// default(DateTime) and are skipped when bolding.
			var arrayDateTime = new DateTime[list.Count - 1];
			var i = 0;
			var days = new List<string>();
			foreach (ChannelInfo info in list) {
				var dateType = info.info.dateType;
				if (CheckValidateDateFormat(dateType)) {
					arrayDateTime[i] = NvDateTime.ConvertDateTypeToDateTime(dateType);
					i++;
				} else {
					if (Weekday.GetDay(dateType) != Weekday.Days.Everyday) {
						days.Add(dateType);
					}
				}
			}

			// Clearing first makes dates whose schedules were deleted lose their bolding.
			monthCalendar1.RemoveAllAnnuallyBoldedDates();
			AddBoldedDateOnCalendar(arrayDateTime);
			RemoveBoldedDayOnWeek();
			AddBoldedDayOnWeek(days);
		}

		/// <summary>
		/// Sets bold only on buttons whose Day matches one of the keys and leaves the other buttons
		/// as they are.
		/// </summary>
		internal void AddBoldedDayOnWeek(List<string> days) {
			foreach (Control ctrl in panel_Week.Controls) {
				var selectableButton = ctrl as SelectableButton;
				if(selectableButton != null) {
					foreach(var str in days) {
						var day = Weekday.GetDay(str);
						if (day == selectableButton.Day) {
							selectableButton.LabelBold = true;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears bold only on the buttons whose Day matches one of the keys.
		/// </summary>
		internal void RemoveBoldedDayOnWeek(List<string> days) {
			foreach(Control ctrl in panel_Week.Controls) {
				var selectableButton = ctrl as SelectableButton;
				if(selectableButton != null) {
					foreach(var str in days) {
						var day = Weekday.GetDay(str);
						if (day == selectableButton.Day) {
							selectableButton.LabelBold = false;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears bold on every weekday button in panel_Week.
		/// </summary>
		internal void RemoveBoldedDayOnWeek() {
			foreach (Control ctrl in panel_Week.Controls) {
				var selectableButton = ctrl as SelectableButton;
				if (selectableButton != null) {
					selectableButton.LabelBold = false;
				}
			}
		}

		/// <summary>
		/// Walks from SelectionStart to SelectionEnd one day at a time and collects a date key per
		/// day, so a selection of the 3rd to the 5th gives three keys in date order.
		/// </summary>
		internal void CopySelectedScheduleOfDays() {
			var firstDate = monthCalendar1.SelectionStart;
			var lastDate = monthCalendar1.SelectionEnd;

			var firstTicks = firstDate.Ticks;
			var lastTicks = lastDate.Ticks;

			var dateList = new ArrayList();
			while (firstTicks <= lastTicks) {
				var dateTime = new DateTime(firstTicks);
				var dateType = NvDateTime.ConvertDateTimeToDateType(dateTime);
				dateList.Add(dateType);
				dateTime = dateTime.AddDays(1);
				firstTicks = dateTime.Ticks;
			}
			int dateCount = dateList.Count;
			var dateTypes = new string[dateCount];
			int j = 0;
			foreach (string dateType in dateList) {
				dateTypes[j] = dateType;
				j++;
			}
			CopyScheduleOfDaysToClipBoard(dateTypes, tabControl1.SelectedIndex);
		}

		/// <summary>
		/// Builds one clipboard element per key. A day without a schedule becomes a blank
		/// placeholder carrying only its key, so paste still advances a day for it.
		/// </summary>
		void CopyScheduleOfDaysToClipBoard(string[] dateType, int channelIndex) {
			var dataCount = dateType.Length;
			var arryChannelInfoSerializable = new ChannelInfoSerializable[dataCount];

			int dataIndex = 0;
			foreach (var d in dateType) {
				arryChannelInfoSerializable[dataIndex] = new ChannelInfoSerializable();
				var finded = new ChannelInfo();
				finded.removingDuration = config.BasicSpec.RemovingDuration;
				// FindChannel's result replaces the object created just above, and null means this
				// day has no schedule.
				finded = FindChannel(d, channelIndex);
				if (finded == null) {
					arryChannelInfoSerializable[dataIndex].dateType = d;
					arryChannelInfoSerializable[dataIndex].blankSchedule = true;
				} else {
					arryChannelInfoSerializable[dataIndex].dateType = finded.info.dateType;
					arryChannelInfoSerializable[dataIndex].defaultStage = finded.info.defaultStage;
					int scheduleCount = finded.schedule.Count;
					arryChannelInfoSerializable[dataIndex].schedule = new ScheduleInfo[scheduleCount];
					int scheduleIndex = 0;
					foreach (ScheduleInfo sci in finded.schedule) {
						arryChannelInfoSerializable[dataIndex].schedule[scheduleIndex] = new ScheduleInfo();
						// Clones are stored, so edits between copy and paste do not change what
						// is pasted.
						arryChannelInfoSerializable[dataIndex].schedule[scheduleIndex] = sci.Clone();
						scheduleIndex++;
					}
				}
				// Every element carries the current copyType, and paste reads only the first
				// element's value.
				arryChannelInfoSerializable[dataIndex].copyType = this.copyType;
				dataIndex++;
			}

			// The data is stored under the type's full name with auto-conversion off. Passing
			// false to SetDataObject means the data does not stay on the clipboard after the
			// application exits.
			var dataObject = new DataObject();
			dataObject.SetData(typeof(ChannelInfoSerializable).FullName, false, arryChannelInfoSerializable);
			Clipboard.SetDataObject(dataObject, false);
		}

		/// <summary>
		/// Linear search of the channel's schedule list for the first entry whose key equals
		/// dateType exactly, returning null when none does.
		/// </summary>
		ChannelInfo FindChannel(string dateType, int channelIndex) {
			var channels = ((ChannelInfo)allChannels[channelIndex]).channel;
			var info = new ChannelInfo();
			info.removingDuration = config.BasicSpec.RemovingDuration;
			bool finded = false;
			foreach (ChannelInfo cInfo in channels) {
				if (dateType == cInfo.info.dateType) {
					info = cInfo;
					finded = true;
					break;
				}
			}
			if (!finded) {
				info = null;
			}
			return info;
		}


		/// <summary>
		/// Pastes the copied days starting from the selected date. An empty clipboard falls back to
		/// an empty DataObject, which fails the format check and returns.
		/// </summary>
		internal void PasteScheduleOnCalendar() {
			var dataObject = Clipboard.GetDataObject() ?? new DataObject();
			if (!dataObject.GetDataPresent(typeof(ChannelInfoSerializable).FullName)) {
				return;
			}

			Cursor.Current = Cursors.WaitCursor;

			var baseTime = monthCalendar1.SelectionStart;
			var date = baseTime;
			var ary = (ChannelInfoSerializable[])dataObject.GetData(typeof(ChannelInfoSerializable).FullName);
			var firstCopyType = ary[0].copyType;
			// Week copies start at the Sunday on or before the selection, because DayOfWeek counts
			// Sunday as 0. For example, a Wednesday (3) moves back three days. Month copies start
			// on the 1st, and day copies start at the selection itself.
			switch (firstCopyType) {
				case CopyType.Week: {
					var w = (double)date.DayOfWeek;
					date = date.AddDays(-w);
					break;
				}
				case CopyType.Month: {
					var d = (double)date.Day;
					date = date.AddDays(-(d - 1));
					break;
				}
			}
			// Each element consumes one calendar day. Blank placeholders only advance the date, so
			// gaps in the copied range stay gaps.
			foreach (var chaInfoSerial in ary) {
				if (!chaInfoSerial.blankSchedule) {
					var dateType = NvDateTime.ConvertDateTimeToDateType(date);

					var finded = FindChannel(dateType, tabControl1.SelectedIndex);
					if (finded != null) {
						var caption = "NextScreen Editor";
						var text = date.Year + "年" + date.Month + "月" + date.Day + "日のスケジュールはすでに存在します。\r\n\r\n上書きで貼り付けますか？";
						// When the day already has a schedule, No skips this day, still applying
						// the month-end stop. Yes removes the old entry before the copy is added.
						var result = MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
						if (result == DialogResult.No) {
							date = date.AddDays(1);
							if (firstCopyType == CopyType.Month) {
								if (date.Day == 1) {
									break;
								}
							}
							continue;
						} else {
							((ChannelInfo)allChannels[tabControl1.SelectedIndex]).channel.Remove(finded);
						}
					}
					var newInfo = new ChannelInfo();
					newInfo.removingDuration = config.BasicSpec.RemovingDuration;
					newInfo.info.dateType = dateType;
					newInfo.info.defaultStage = chaInfoSerial.defaultStage;
					// Clones again so that repeated pastes of the same clipboard data do not share
					// ScheduleInfo objects.
					foreach (var sch in chaInfoSerial.schedule) {
						var copied = new ScheduleInfo();
						copied = sch.Clone();
						newInfo.schedule.Add(copied);
					}
					((ChannelInfo)allChannels[tabControl1.SelectedIndex]).channel.Add(newInfo);
				}
				date = date.AddDays(1);
				// A month paste stops once the date crosses into the next month. For example, 31
				// copied days pasted into a 30-day month drop the last element.
				if (firstCopyType == CopyType.Month) {
					if (date.Day == 1) {
						break;
					}
				}
			}

			// The selection returns to the originally selected day rather than the aligned start.
			// The schedule view and bolding are then refreshed.
			monthCalendar1.SetSelectionRange(baseTime, baseTime);
			var dtType = NvDateTime.ConvertDateTimeToDateType(baseTime);
			SetCurrentSchedule(dtType, tabControl1.SelectedIndex);
			RefreshBoldedDateOnCalendar(tabControl1.SelectedIndex);
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Deletes every schedule of the selected tab whose key matches a day in the calendar
		/// selection, after an OK/Cancel confirmation.
		/// </summary>
		internal void DeleteScheduleOfDays() {
			var caption = "NextScreen Editor";
			var text = "カレンダーで選択した日のスケジュールを削除します。一度削除すると元に戻すことは出来ません。\r\n\r\n・選択した日のスケジュールを削除する場合は[OK]をクリックしてください。\r\n・削除しない場合は[キャンセル]をクリックしてください。";
			var result = MessageBox.Show(this, text, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
			if (result == DialogResult.Cancel) {
				return;
			}

			Cursor.Current = Cursors.WaitCursor;

			var firstDate = monthCalendar1.SelectionStart;
			var endDate = monthCalendar1.SelectionEnd;
			var channels = ((ChannelInfo)allChannels[tabControl1.SelectedIndex]).channel;
			var deleteTarget = new ArrayList();
			// Matches are collected first and removed afterwards, so the list is not changed while
			// it is being enumerated.
			foreach (ChannelInfo info in channels) {
				for (var curDate = firstDate; curDate <= endDate; curDate = curDate.AddDays(1)) {
					var dateType = NvDateTime.ConvertDateTimeToDateType(curDate);
					if (dateType == info.info.dateType) {
						deleteTarget.Add(info);
					}
				}
			}
			foreach (ChannelInfo info in deleteTarget) {
				channels.Remove(info);
			}
			// The selection collapses to its first day, whose now-empty schedule is shown, and
			// bolding is rebuilt from the shortened list.
			monthCalendar1.SetSelectionRange(firstDate, firstDate);
			var dtType = NvDateTime.ConvertDateTimeToDateType(firstDate);
			SetCurrentSchedule(dtType, tabControl1.SelectedIndex);
			RefreshBoldedDateOnCalendar(tabControl1.SelectedIndex);
			DisableSelectedTimeControl();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Each of these Enter handlers disables the edit menu when focus moves into the time
		/// fields, list view or calendar.
		/// </summary>
		private void numericUpDown_StartHour_Enter(object sender, EventArgs e) {
			DisableEditMenu();
		}

		private void numericUpDown_StartMin_Enter(object sender, EventArgs e) {
			DisableEditMenu();
		}

		private void numericUpDown_EndHour_Enter(object sender, EventArgs e) {
			DisableEditMenu();
		}

		private void numericUpDown_EndMin_Enter(object sender, EventArgs e) {
			DisableEditMenu();
		}

		private void listView1_Enter(object sender, EventArgs e) {
			DisableEditMenu();
		}

		private void monthCalendar1_Enter(object sender, EventArgs e) {
			DisableEditMenu();
		}

		/// <summary>
		/// Calls from another thread are passed synchronously to the UI thread through Invoke,
		/// which re-enters this method there.
		/// </summary>
		internal void SetEnabled(bool enabled) {
			if (this.InvokeRequired) {
				var del = new SetEnabledCallback(SetEnabled);
				this.Invoke(del, new object[] { enabled });
				return;
			}
			this.Enabled = enabled;
		}

		/// <summary>
		/// Uses the same Invoke marshaling as SetEnabled before activating the form.
		/// </summary>
		internal void DoActivate() {
			if (this.InvokeRequired) {
				var del = new DoActivateCallback(DoActivate);
				this.Invoke(del);
				return;
			}
			this.Activate();
		}

		/// <summary>
		/// Maximizes the window, then restores the three splitter positions only when the settings
		/// record that they were saved. Bolding is built for the selected tab.
		/// </summary>
		private void ScheduleWindow_Shown(object sender, EventArgs e) {
			this.WindowState = FormWindowState.Maximized;
			if (Settings.Default.ScheduleDefined) {
				splitContainer_Main.SplitterDistance = Settings.Default.ScheduleMainDistance;
				splitContainer_Right.SplitterDistance = Settings.Default.ScheduleRightDistance;
				splitContainer_RightRight.SplitterDistance = Settings.Default.ScheduleRightRightDistance;
			}
			RefreshBoldedDateOnCalendar(tabControl1.SelectedIndex);
		}

		/// <summary>
		/// Removes one calendar column when the calendar overflows the left panel's width, and one
		/// row when it reaches the buttons below, never going below 1. Each event shrinks by at
		/// most one step and never grows the grid again.
		/// </summary>
		private void panelLeft_SizeChanged(object sender, EventArgs e) {
			int x, y;
			var size = monthCalendar1.CalendarDimensions;
			x = size.Width;
			if(monthCalendar1.Left + monthCalendar1.Width > splitContainer_Main.Panel1.Width) {
				x--;
				x = x < 1 ? 1 : x;
			}
			y = monthCalendar1.CalendarDimensions.Height;
			if(monthCalendar1.Top + monthCalendar1.Height > panel_LeftButtons.Top) {
				y--;
				y = y < 1 ? 1 : y;
			}
			monthCalendar1.CalendarDimensions = new Size(x, y);
		}

		/// <summary>
		/// Moves the first ACTIVE schedule of the current tab by one pixel by replaying a left
		/// mouse-down at its position and a mouse-move one pixel up or down. usingArrowKey is set
		/// during this and cleared afterward, even for other keys.
		/// </summary>
		void MoveSelectedScheduleByKey(Keys key) {
			if (key == Keys.Up || key == Keys.Down) {
				usingArrowKey = true;
				var scheduleInfoList = ((ChannelInfo)channel[tabControl1.SelectedIndex]).schedule;
				bool isFinded = false;
				var point = Point.Empty;
				foreach (ScheduleInfo info in scheduleInfoList) {
					if ((ushort)(info.Status & Status.ACTIVE) == (ushort)Status.ACTIVE) {
						point = new Point((int)info.X, (int)info.Y);
						isFinded = true;
						break;
					}
				}
				if (isFinded) {
					Point moved = Point.Empty;
					var y = key == Keys.Up ? point.Y - 1 : point.Y + 1;
					moved = new Point(point.X, y);
					var pictBox = ((ChannelInfo)channel[tabControl1.SelectedIndex]).pictBox;

					this.pictSchedule_MouseDown(pictBox, new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, point.X, point.Y, 0));
					this.pictSchedule_MouseMove(pictBox, new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, moved.X, moved.Y, 0));
				}
			}
			usingArrowKey = false;
		}

		/// <summary>
		/// Only plain Up and Down are taken here and reported as handled, so focus does not move.
		/// keyData includes modifier bits, so Shift+Up and similar combinations go to the base
		/// handling.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData) {
			switch (keyData) {
				case Keys.Up: case Keys.Down:
					MoveSelectedScheduleByKey(keyData);
					break;
				default:
					return base.ProcessDialogKey(keyData);
			}
			return true;
		}

		/// <summary>
		/// The sending button stays disabled while AddChannel runs. If AddChannel throws, it is not
		/// re-enabled.
		/// </summary>
		private void button_AddChannel_Click(object sender, EventArgs e) {
			var ctrl = sender as Control;
			if (ctrl != null) {
				ctrl.Enabled = false;
				this.AddChannel();
				ctrl.Enabled = true;
			}
		}

		internal void DeleteChannel() {
			int selectedTabIndex = tabControl1.SelectedIndex;
			DeleteChannel(selectedTabIndex);
		}

		/// <summary>
		/// Out-of-range indexes and tab 0 are ignored. After confirmation the same index is removed
		/// from the tab pages and all three parallel lists, keeping them aligned. The channel's
		/// file is deleted from disk and the previous tab is selected.
		/// </summary>
		internal void DeleteChannel(int index) {
			if (index > AllChannels.Count - 1) {
				return;
			}
			if (index < 1) {
				return;
			}
			var ci = (ChannelInfo)AllChannels[index];
			var text = string.Format("チャネル\"{0}\"を削除しますか？{1}（この操作は取り消しできません。)", ci.channelName, Environment.NewLine);
			var caption = Application.ProductName;
			var dResult = MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dResult == System.Windows.Forms.DialogResult.Yes) {
				var _deletePath = ci.channelFilePath;
				tabControl1.TabPages.RemoveAt(index);
				channel.RemoveAt(index);
				scdBackGround.RemoveAt(index);
				AllChannels.RemoveAt(index);
				DisableSelectedTimeControl();
				File.Delete(_deletePath);
				tabControl1.SelectedIndex = index - 1;
			}
		}

		private void button_DeleteChannel_Click(object sender, EventArgs e) {
			DeleteChannel();
		}

		private void menuItem_Tab_Delete_Click(object sender, EventArgs e) {
			DeleteChannel();
		}

		/// <summary>
		/// Either index below 1 or past the end leaves everything unchanged, so the first tab
		/// cannot move and nothing can be placed before it.
		/// </summary>
		internal void MoveTabPage(int fromIndex, int destIndex) {
			if (fromIndex < 1 || destIndex < 1) {
				return;
			}
			var max = allChannels.Count;
			if (fromIndex > max - 1 || destIndex > max - 1) {
				return;
			}
			var tab = tabControl1;
			// TabPages への代入は Mono では同じページが2か所に置けないので、取り外して差し込む
			var moveTabPage = tab.TabPages[fromIndex];
			tab.TabPages.Remove(moveTabPage);
			tab.TabPages.Insert(destIndex, moveTabPage);
			// Example moving 1 to 3 with A B C D: the tabs become A C D B. D is saved, slot 3
			// takes B, the loop moves C to slot 1, and D goes to slot 2, giving A C D B in the
			// lists too.
			object moveToChannel = channel[destIndex];
			channel[destIndex] = channel[fromIndex];
			object moveToScd = scdBackGround[destIndex];
			scdBackGround[destIndex] = scdBackGround[fromIndex];
			object moveToAllCh = AllChannels[destIndex];
			allChannels[destIndex] = allChannels[fromIndex];
			// Shifts the tabs between source and destination one place across in the three parallel
			// lists, then places the displaced destination item next to it, keeping them
			// aligned with the tabs.
			if (destIndex < fromIndex) {
				for (int i = fromIndex - 1; i > destIndex; i--) {
					var iPlus = i + 1;
					channel[iPlus] = channel[i];
					scdBackGround[iPlus] = scdBackGround[i];
					allChannels[iPlus] = allChannels[i];
				}
				var dIPlus = destIndex + 1;
				channel[dIPlus] = moveToChannel;
				scdBackGround[dIPlus] = moveToScd;
				allChannels[dIPlus] = moveToAllCh;
			} else if (destIndex > fromIndex) {
				for (int i = fromIndex + 1; i < destIndex; i++) {
					var iMinus = i - 1;
					channel[iMinus] = channel[i];
					scdBackGround[iMinus] = scdBackGround[i];
					allChannels[iMinus] = allChannels[i];
				}
				var dIMinus = destIndex - 1;
				channel[dIMinus] = moveToChannel;
				scdBackGround[dIMinus] = moveToScd;
				allChannels[dIMinus] = moveToAllCh;
			}
			tab.SelectedIndex = destIndex;
			// Mono は選択の変更で前の番号のページを隠すので、並べ替えの後は移したページだけを出す（TabPage.Visible の設定は Mono では何もしない）
			foreach (Control page in tab.TabPages) {
				page.Visible = page == moveTabPage;
			}
			// Renumbers Index from each entry's new position in the channel list.
			for (int i = 0; i < channel.Count; i++) {
				((ChannelInfo)channel[i]).Index = i;
			}
			// Mono は取り外しのときに隣のタブを選び、同じ番号の選択では変更を通知しないので、移したタブの表を出し直す
			tabControl1_SelectedIndexChanged(tab, EventArgs.Empty);
		}

		/// <summary>
		/// Only tabs from index 1 onward react. A left press on one starts a drag-move and records
		/// its index. A right press selects that tab so the tab menu acts on it.
		/// </summary>
		private void tabControl1_MouseDown(object sender, MouseEventArgs e) {
			if (!_mouseDownOnTab) {
				for (int i = 1; i < tabControl1.TabCount; i++) {
					if (tabControl1.GetTabRect(i).Contains(e.X, e.Y)) {
						if (e.Button == MouseButtons.Left) {
							_mouseDownOnTab = true;
							_mouseDownOnTabIndex = i;
							return;
						}
						if (e.Button == MouseButtons.Right) {
							tabControl1.SelectedIndex = i;
							return;
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// Releasing over a different movable tab moves the pressed tab there. In every case the
		/// drag state and cursor are reset.
		/// </summary>
		private void tabControl1_MouseUp(object sender, MouseEventArgs e) {
			if (_mouseDownOnTab && _mouseDownOnTabIndex > 0) {
				for (int i = 1; i < tabControl1.TabCount; i++) {
					if (tabControl1.GetTabRect(i).Contains(e.X, e.Y)) {
						if (_mouseDownOnTabIndex != i) {
							MoveTabPage(_mouseDownOnTabIndex, i);
						}
						break;
					}
				}
			}
			_mouseDownOnTab = false;
			this._mouseDownOnTabIndex = -1;
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Leaving the tab strip cancels any drag in progress.
		/// </summary>
		private void tabControl1_MouseLeave(object sender, EventArgs e) {
			_mouseDownOnTab = false;
			this._mouseDownOnTabIndex = -1;
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Shows the move cursor only while dragging over a movable tab.
		/// </summary>
		private void tabControl1_MouseMove(object sender, MouseEventArgs e) {
			if (_mouseDownOnTab) {
				for (int i = 1; i < tabControl1.TabCount; i++) {
					if (tabControl1.GetTabRect(i).Contains(e.X, e.Y)) {
						Cursor.Current = _moveTabCursor;
						return;
					}
				}
			}
			Cursor.Current = Cursors.Default;
		}

		private void menuItem_Tab_Add_Click(object sender, EventArgs e) {
			// The new tab is added at the end and then moved to just after the current tab. When no
			// tab was added (the maximum is reached), nothing is moved.
			var oldIndex = tabControl1.SelectedIndex + 1;
			var oldCount = tabControl1.TabPages.Count;
			this.AddChannel();
			var max = tabControl1.TabPages.Count;
			var newIndex = max - 1;
			if (max > oldCount) {
				MoveTabPage(newIndex, oldIndex);
			}
		}

		private void menuItem_Tab_Move_Click(object sender, EventArgs e) {
			ShowMoveTabDialog();
		}

		/// <summary>
		/// The dialog gets all channels and the current index. MoveTabPage still ignores a
		/// destination of 0.
		/// </summary>
		internal void ShowMoveTabDialog() {
			var fromIndex = tabControl1.SelectedIndex;
			var mtBox = new MoveChannelDialog(allChannels.ToArray(), fromIndex);
			var dr = mtBox.ShowDialog(this);
			if (dr == DialogResult.OK) {
				var destIndex = mtBox.DestinationIndex;
				if (fromIndex != destIndex) {
					MoveTabPage(fromIndex, destIndex);
				}
			}
		}

		private void menuItem_Tab_Rename_Click(object sender, EventArgs e) {
			ShowTabRenameBox();
		}

		/// <summary>
		/// Saves first so the exporter reads the current channel file. It shows an error when the
		/// exporter is missing, otherwise runs it with the quoted file path and blocks the UI
		/// thread until it exits.
		/// </summary>
		internal void Export() {
			SaveChannel();
			var index = tabControl1.SelectedIndex;
			var ci = (ChannelInfo)channel[index];
			var channelFile = Path.Combine(_channelDirectory, ci.channelFile);
			var exporterPath = System.Windows.Forms.Application.StartupPath;
			exporterPath = Path.Combine(exporterPath, "Melnotix");
			exporterPath = Path.Combine(exporterPath, "x86");
			exporterPath = Path.Combine(exporterPath, "FdExport.exe");
			if (!File.Exists(exporterPath)) {
				var caption = Application.ProductName;
				var text = "チャネルデータ出力用のモジュールが見つかりません。";
				MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			var pInfo = new ProcessStartInfo(
				exporterPath,
				string.Format("\"{0}\"", channelFile)
			);
			var p = Process.Start(pInfo);
			p.WaitForExit();
			p.Dispose();
		}
		private void button_Export_Click(object sender, EventArgs e) {
			Export();
		}

		/// <summary>
		/// After DisableWeekButtons, loads the schedule of the clicked weekday button.
		/// </summary>
		private void selectableButton_MouseClick(object sender, SelectableButton.SelectableButtonEventArgs e) {
			DisableWeekButtons(sender);
			var button = sender as SelectableButton;
			if (button != null) {
				this.ChangeScheduleDayOfWeek(button.Day);
			}
		}
	}
}
