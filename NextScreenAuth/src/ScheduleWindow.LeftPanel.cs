/*
 * Runs the left panel of the schedule window: the default panel, the weekday buttons and the date
 * calendar, along with keyboard selection of time slots in the current schedule. Copy and paste go
 * through the clipboard as arrays of ChannelInfoSerializable, stored under that type's full name
 * as the data format. Edits change the per-tab list in allChannels, indexed by
 * tabControl1.SelectedIndex, and then call SetCurrentSchedule, RefreshBoldedDateOnCalendar or
 * ChangeScheduleDayOfWeek to redraw. The menu-level entry points choose their target by checking
 * selectablePanel_Default, then selectablePanel_WeekDay, and fall back to the date panel.
 * Time-slot navigation reads and writes the OperateStatus flags on the ScheduleInfo items in
 * channel[tab].
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Compression;
using System.Xml.Serialization;
using Ralvanex.NextScreen;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// ScheduleWindow の概要の説明です。
	/// </summary>
	public partial class ScheduleWindow : System.Windows.Forms.Form
	{
		#region パブリック 構造
		/// <summary>
		/// Holds one enable flag per edit command; Reset sets all six flags to false.
		/// </summary>
		internal struct EditMenuStatus
		{
			public bool Undo;
			public bool Copy;
			public bool Cut;
			public bool Paste;
			public bool Delete;
			public bool SelectAll;

			public void Reset()
			{
				Undo = false;
				Copy = false;
				Cut = false;
				Paste = false;
				Delete = false;
				SelectAll = false;
			}
		}
		#endregion

		private delegate void DoActivateCallback();

		/// <summary>
		/// Deselects every SelectableButton in panel_Week except exceptButton and skips other
		/// control types. If exceptButton is not a SelectableButton, exBtn is null and every button
		/// is deselected.
		/// </summary>
		private void DisableWeekButtons(object exceptButton)
		{
			SelectableButton exBtn = exceptButton as SelectableButton;
			SelectableButton sButton;
			foreach (Control ctrl in panel_Week.Controls)
			{
				sButton = ctrl as SelectableButton;
				if (sButton == null)
					continue;
				if (exBtn == sButton)
					continue;
				sButton.Selected = false;
			}
			panel_Week.Refresh();
		}

		/// <summary>
		/// Repaints the three selectable panels when the left pane is resized.
		/// </summary>
		private void splitContainer_Main_Panel1_SizeChanged(object sender, EventArgs e)
		{
			selectablePanel_Date.Refresh();
			selectablePanel_Default.Refresh();
			selectablePanel_WeekDay.Refresh();
		}

		private void ToolStripMenuItem_wDelete_Click(object sender, EventArgs e)
		{
			Weekday.Days day = GetSelectedWeekday();
			RemoveScheduleDayOfWeek(day);
		}

		/// <summary>
		/// Does nothing for Weekday.Days.None and returns without changes if the user cancels.
		/// Otherwise it removes only the first channel entry of the current tab whose dateType maps
		/// to the same day.
		/// </summary>
		private void RemoveScheduleDayOfWeek(Weekday.Days day)
		{
			if (day == Weekday.Days.None)
				return;

			string shortName = Weekday.GetJapaneseNameLong(day);

			string title = "NextScreen Editor";
			string message = "選択した『" + shortName + "』のスケジュールを削除します。一度削除すると元に戻すことは出来ません。\r\n\r\n・選択した曜日のスケジュールを削除する場合は[OK]をクリックしてください。\r\n・削除しない場合は[キャンセル]をクリックしてください。";
			DialogResult result = MessageBox.Show(this, message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
			if (result == DialogResult.Cancel)
				return;

			Cursor.Current = Cursors.WaitCursor;
			ArrayList channels = ((ChannelInfo)allChannels[tabControl1.SelectedIndex]).channel;
			object removeObj = null;
			foreach (ChannelInfo chan in channels)
			{
				string dateType = chan.info.dateType;
				Weekday.Days targetDay = Weekday.GetDay(dateType);
				if (day == targetDay)
				{
					removeObj = chan;
					// Leaving the loop before Remove matters: removing from an ArrayList while a
					// foreach is still enumerating it throws InvalidOperationException.
					break;
				}
			}
			if (removeObj != null)
				channels.Remove(removeObj);
			DisableSelectedTimeControl();
			RefreshBoldedDateOnCalendar(tabControl1.SelectedIndex);
			ChangeScheduleDayOfWeek(day);
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// All three items are disabled first, so state from an earlier opening never carries over.
		/// Copy and Delete need a selected button whose label is bold. Paste needs clipboard data
		/// in the ChannelInfoSerializable format.
		/// </summary>
		private void contextMenuStrip_Week_Opening(object sender, CancelEventArgs e)
		{
			SelectableButton button = GetSelectedWeekdayButton();
			ToolStripMenuItem_wCopy.Enabled = false;
			ToolStripMenuItem_wDelete.Enabled = false;
			ToolStripMenuItem_wPaste.Enabled = false;

			if (button == null)
				return;

			if (button.LabelBold)
			{
				ToolStripMenuItem_wDelete.Enabled = true;
				ToolStripMenuItem_wCopy.Enabled = true;
			}

			// GetDataObject can return null; an empty DataObject stands in so GetDataPresent
			// simply returns false.
			IDataObject data = Clipboard.GetDataObject() ?? new DataObject();
			if (data.GetDataPresent(typeof(ChannelInfoSerializable).FullName))
				ToolStripMenuItem_wPaste.Enabled = true;
		}

		private void CopySelectedScheduleDayOfWeek()
		{
			SelectableButton button = GetSelectedWeekdayButton();
			if (button == null)
				return;

			// Copies only the selected day, passed as a one-element array of its short name, from
			// the current tab.
			string day = Weekday.GetShortName(button.Day);
			CopyScheduleOfDaysToClipBoard(new string[] { day }, tabControl1.SelectedIndex);
		}

		private void ToolStripMenuItem_wCopy_Click(object sender, EventArgs e)
		{
			CopySelectedScheduleDayOfWeek();
		}

		/// <summary>
		/// Every non-blank clipboard entry is written to the selected weekday, whatever day it was
		/// copied from. For example, two non-blank entries mean the second pass finds the channel
		/// the first pass added and asks again.
		/// </summary>
		private void PasteScheduleToDayOfWeek()
		{
			IDataObject doj = Clipboard.GetDataObject() ?? new DataObject();
			if (!doj.GetDataPresent(typeof(ChannelInfoSerializable).FullName))
				return;

			Cursor.Current = Cursors.WaitCursor;
			ChannelInfoSerializable[] list = (ChannelInfoSerializable[])doj.GetData(typeof(ChannelInfoSerializable).FullName);
			Weekday.Days day = GetSelectedWeekday();
			string shortName = Weekday.GetShortName(day);
			string name = Weekday.GetJapaneseNameLong(day);
			foreach (ChannelInfoSerializable info in list)
			{
				if (info.blankSchedule)
					continue;

				ChannelInfo existChannel = FindChannel(shortName, tabControl1.SelectedIndex);
				if (existChannel != null)
				{
					string title = "NextScreen Editor";
					string message = name + "のスケジュールはすでに存在します。\r\n\r\n上書きで貼り付けますか？";
					DialogResult result = MessageBox.Show(this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
					// Answering No stops the whole loop, so entries already pasted in earlier
					// passes stay.
					if (result == DialogResult.No)
						break;
					((ChannelInfo)allChannels[tabControl1.SelectedIndex]).channel.Remove(existChannel);
				}

				// The new channel takes its removing duration from the current config, not from
				// the clipboard entry. Each schedule is cloned, so the pasted channel shares no
				// ScheduleInfo objects with the clipboard array.
				ChannelInfo channel = new ChannelInfo();
				channel.removingDuration = config.BasicSpec.RemovingDuration;
				channel.info.dateType = shortName;
				channel.info.defaultStage = info.defaultStage;
				foreach (ScheduleInfo sInfo in info.schedule)
				{
					ScheduleInfo newSInfo = new ScheduleInfo();
					newSInfo = sInfo.Clone();
					channel.schedule.Add(newSInfo);
				}
				((ChannelInfo)allChannels[tabControl1.SelectedIndex]).channel.Add(channel);
			}
			// This refresh runs even when nothing was pasted because the user declined to
			// overwrite.
			SetCurrentSchedule(shortName, tabControl1.SelectedIndex);
			RefreshBoldedDateOnCalendar(tabControl1.SelectedIndex);
			ChangeScheduleDayOfWeek(day);
			Cursor.Current = Cursors.Default;
		}

		private void ToolStripMenuItem_wPaste_Click(object sender, EventArgs e)
		{
			PasteScheduleToDayOfWeek();
		}

		/// <summary>
		/// Works the same way as the weekday paste but writes to the "default" entry. Afterwards it
		/// only resets the current schedule; the calendar and weekday buttons are not refreshed.
		/// </summary>
		private void PasteScheduleToDefault()
		{
			IDataObject doj = Clipboard.GetDataObject() ?? new DataObject();
			if (!doj.GetDataPresent(typeof(ChannelInfoSerializable).FullName))
				return;

			Cursor.Current = Cursors.WaitCursor;
			ChannelInfoSerializable[] list = (ChannelInfoSerializable[])doj.GetData(typeof(ChannelInfoSerializable).FullName);
			string shortName = "default";
			string name = "デフォルト";
			foreach (ChannelInfoSerializable info in list)
			{
				if (info.blankSchedule)
					continue;

				ChannelInfo existChannel = FindChannel(shortName, tabControl1.SelectedIndex);
				if (existChannel != null)
				{
					string title = "NextScreen Editor";
					string message = name + "のスケジュールはすでに存在します。\r\n\r\n上書きで貼り付けますか？";
					DialogResult result = MessageBox.Show(this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
					if (result == DialogResult.No)
						break;
					((ChannelInfo)allChannels[tabControl1.SelectedIndex]).channel.Remove(existChannel);
				}

				ChannelInfo channel = new ChannelInfo();
				channel.removingDuration = config.BasicSpec.RemovingDuration;
				channel.info.dateType = shortName;
				channel.info.defaultStage = info.defaultStage;
				foreach (ScheduleInfo sInfo in info.schedule)
				{
					ScheduleInfo newSInfo = new ScheduleInfo();
					newSInfo = sInfo.Clone();
					channel.schedule.Add(newSInfo);
				}
				((ChannelInfo)allChannels[tabControl1.SelectedIndex]).channel.Add(channel);
			}
			SetCurrentSchedule(shortName, tabControl1.SelectedIndex);
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Copy is enabled whenever the default panel is selected. Paste also needs
		/// ChannelInfoSerializable data on the clipboard.
		/// </summary>
		private void contextMenuStrip_Default_Opening(object sender, CancelEventArgs e)
		{
			ToolStripMenuItem_dCopy.Enabled = false;
			ToolStripMenuItem_dPaste.Enabled = false;

			if (!selectablePanel_Default.Selected)
				return;

			ToolStripMenuItem_dCopy.Enabled = true;

			IDataObject data = Clipboard.GetDataObject() ?? new DataObject();
			if (data.GetDataPresent(typeof(ChannelInfoSerializable).FullName))
				ToolStripMenuItem_dPaste.Enabled = true;
		}

		private void ToolStripMenuItem_dPaste_Click(object sender, EventArgs e)
		{
			PasteScheduleToDefault();
		}

		private void CopyDefaultSchedule()
		{
			string shortName = "default";
			CopyScheduleOfDaysToClipBoard(new string[] { shortName }, tabControl1.SelectedIndex);
		}

		private void ToolStripMenuItem_dCopy_Click(object sender, EventArgs e)
		{
			CopyDefaultSchedule();
		}

		/// <summary>
		/// Checks the default panel first, then the weekday panel. In every other case, including
		/// when no panel is selected, it copies the selected calendar days.
		/// </summary>
		internal void CopySelectedLeftPanelScheduleToClipBord()
		{
			if (selectablePanel_Default.Selected)
			{
				CopyDefaultSchedule();
				return;
			}

			if (selectablePanel_WeekDay.Selected)
			{
				CopySelectedScheduleDayOfWeek();
				return;
			}

			CopySelectedScheduleOfDays();

			return;
		}

		/// <summary>
		/// Uses the same precedence as the copy dispatcher, with the calendar paste as the
		/// fallback.
		/// </summary>
		internal void PasteFromClipBoardToLeftPanelSchedule()
		{
			if (selectablePanel_Default.Selected)
			{
				PasteScheduleToDefault();
				return;
			}

			if (selectablePanel_WeekDay.Selected)
			{
				PasteScheduleToDayOfWeek();
				return;
			}

			PasteScheduleOnCalendar();

			return;
		}

		/// <summary>
		/// There is no default branch, so nothing is removed while the default panel or no panel is
		/// selected.
		/// </summary>
		internal void RemoveSelectedLeftPanelSchedule()
		{
			if (selectablePanel_WeekDay.Selected)
			{
				Weekday.Days day = GetSelectedWeekday();
				RemoveScheduleDayOfWeek(day);
				return;
			}

			if (selectablePanel_Date.Selected)
			{
				DeleteScheduleOfDays();
				return;
			}

			return;
		}

		internal bool IsDefaultScheduleSelected()
		{
			return selectablePanel_Default.Selected;
		}

		private delegate void SetEnabledCallback(bool enabled);
		/// <summary>
		/// Keeps the default-stage controls and the remove button enabled exactly when the
		/// new-schedule button is disabled.
		/// </summary>
		private void button_NewSchedule_EnabledChanged(object sender, EventArgs e)
		{
			Button button = sender as Button;
			if (button == null)
				return;

			checkBox_defaultStage.Enabled = ! button.Enabled;
			panel_defaultStage.Enabled = !button.Enabled;
			button_RemoveSchedule.Enabled = !button.Enabled;
		}

		private void button_RemoveSchedule_Click(object sender, EventArgs e)
		{
			RemoveSelectedLeftPanelSchedule();
		}

		/// <summary>
		/// Shows the remove button in salmon when it is usable and gray when it is not.
		/// </summary>
		private void button_RemoveSchedule_EnabledChanged(object sender, EventArgs e)
		{
			Button button = sender as Button;
			if (button == null)
				return;

			if (button.Enabled)
			{
				button.BackColor = Color.LightSalmon;
			}
			else
			{
				button.BackColor = Color.Gray;
			}
		}

		/// <summary>
		/// F2 opens the rename box over the rectangle of the currently selected tab.
		/// </summary>
		private void tabControl1_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F2)
			{
				int index = tabControl1.SelectedIndex;
				Rectangle rect = tabControl1.GetTabRect(index);
				ShowTabRenameBox(rect, index);
			}
		}

		/// <summary>
		/// With nothing selected, minIndex is -1 and the target becomes 0. At the first item the
		/// target stays 0. For example, minIndex 3 gives 2.
		/// </summary>
		private void button_SelectPrevTime_Click(object sender, EventArgs e)
		{
			int minIndex, maxIndex;
			List<ScheduleInfo> list = GetSelectedScheduleInfo(out minIndex, out maxIndex);

			int next = minIndex > 0 ? minIndex - 1 : 0;
			SelectScheduleInfo(next);
		}

		/// <summary>
		/// With nothing selected, the last slot is chosen. Otherwise the target is maxIndex + 1;
		/// for example, five slots with maxIndex 4 gives 5, which SelectScheduleInfo clamps back to
		/// 4.
		/// </summary>
		private void button_SelectNextTime_Click(object sender, EventArgs e)
		{
			int minIndex, maxIndex;
			List<ScheduleInfo> list = GetSelectedScheduleInfo(out minIndex, out maxIndex);

			List<ScheduleInfo> allList = GetCurrentAllScheduleInfo();
			int next = maxIndex < 0 ? allList.Count - 1 : maxIndex + 1;
			SelectScheduleInfo(next);
		}

		/// <summary>
		/// Collects the selected slots of the current tab's schedule. minIndex is the first
		/// selected position and maxIndex the last. index advances for every element, including
		/// ones that are not ScheduleInfo. Selections at 2 and 5 give 2 and 5.
		/// </summary>
		private List<ScheduleInfo> GetSelectedScheduleInfo(out int minIndex, out int maxIndex)
		{
			List<ScheduleInfo> list = new List<ScheduleInfo>();
			minIndex = -1;
			maxIndex = -1;

			try
			{
				ChannelInfo selectedChannel = (ChannelInfo)channel[tabControl1.SelectedIndex];
				int index = 0;
				foreach (object obj in selectedChannel.schedule)
				{
					ScheduleInfo sInfo = obj as ScheduleInfo;
					if (sInfo != null)
					{
						// Tests the flag bit, so a slot counts as selected even when other status
						// bits are also set.
						if ((sInfo.Status & ScheduleInfo.OperateStatus.Selected) == ScheduleInfo.OperateStatus.Selected)
						{
							list.Add(sInfo);
							if (minIndex < 0)
								minIndex = index;
							else
								maxIndex = index;
						}
					}
					index++;
				}
			}
			catch { }
			// A single selection leaves maxIndex at -1, so it is copied from minIndex; selecting
			// only 2 gives 2 and 2.
			if (maxIndex < 0)
				maxIndex = minIndex;
			return list;
		}

		/// <summary>
		/// Returns every ScheduleInfo in the current tab's schedule, or an empty list if the lookup
		/// throws.
		/// </summary>
		private List<ScheduleInfo> GetCurrentAllScheduleInfo()
		{
			List<ScheduleInfo> list = new List<ScheduleInfo>();
			try
			{
				ChannelInfo selectedChannel = (ChannelInfo)channel[tabControl1.SelectedIndex];
				foreach (object obj in selectedChannel.schedule)
				{
					ScheduleInfo sInfo = obj as ScheduleInfo;
					if (sInfo != null)
						list.Add(sInfo);
				}
			}
			catch { }
			return list;
		}

		/// <summary>
		/// Makes exactly one slot selected and loads its times into the spin boxes. An empty
		/// schedule disables the time group instead.
		/// </summary>
		private void SelectScheduleInfo(int index)
		{
			List<ScheduleInfo> list = GetCurrentAllScheduleInfo();

			if (list.Count < 1)
			{
				groupBox_StageTime.Enabled = false;
				return;
			}

			// Clamps the index to the range 0 through Count-1; for example, -1 becomes 0 and
			// Count+3 becomes Count-1.
			if (index >= list.Count - 1)
				index = list.Count - 1;
			else if (index < 0)
				index = 0;

			string stageName = string.Empty;
			for (int cnt = 0; cnt < list.Count; cnt++)
			{
				if (cnt == index)
				{
					ScheduleInfo sInfo = list[cnt];
					// Assignment replaces every status bit instead of adding Selected to the
					// existing ones; all other slots are reset to Normal.
					sInfo.Status = ScheduleInfo.OperateStatus.Selected;
					stageName = sInfo.StageName;
					// scheduleClickFlag is true only while the four spin-box values are assigned
					// and is cleared right after.
					scheduleClickFlag = true;
					numericUpDown_StartHour.Value = sInfo.StartHour;
					numericUpDown_StartMin.Value = sInfo.StartMin;
					numericUpDown_EndHour.Value = sInfo.EndHour;
					numericUpDown_EndMin.Value = sInfo.EndMin;
					scheduleClickFlag = false;
				}
				else
					list[cnt].Status = ScheduleInfo.OperateStatus.Normal;
			}
			groupBox_StageTime.Enabled = true;
			label_StageFile.Text = stageName;
			// The tab control is repainted so the new selection highlight shows.
			tabControl1.Refresh();
			label_StageFile.Refresh();
			return;
		}

		/// <summary>
		/// Shows a hover tooltip for the previous-slot button.
		/// </summary>
		private void button_SelectPrevTime_MouseHover(object sender, EventArgs e)
		{
			Button button = sender as Button;
			if (button != null)
				toolTip1.Show("前を選択", button);
		}

		/// <summary>
		/// Shows a hover tooltip for the next-slot button.
		/// </summary>
		private void button_SelectNextTime_MouseHover(object sender, EventArgs e)
		{
			Button button = sender as Button;
			if (button != null)
				toolTip1.Show("次を選択", button);
		}
	}
}
