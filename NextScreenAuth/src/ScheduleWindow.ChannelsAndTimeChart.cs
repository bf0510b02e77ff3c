/*
 * Builds the schedule editor's channel tabs and handles each channel's time chart, where one pixel
 * down the chart is one minute, from 0:00 at chartOffsetY to 24:00 at 1440 pixels below it. Each
 * channel lives in three index-aligned lists plus a tab page: allChannels holds the data that is
 * saved, channel holds the display objects with their PictureBox, and scdBackGround holds the
 * chart origin. Mouse, drag-and-drop and time-box handlers change the frames in the shown
 * channel's schedule list. Before each edit they replace undoInfo with one set up from that list.
 * orgAllChannels is a deep copy taken after loading and after saving, and IsChangedSchedule
 * compares against it when the window closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor.Properties;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// ScheduleWindow の読み込み・終了、チャネル（タブ）、タイムチャートのマウス操作と時刻入力。
	/// タイムチャートは 1 ピクセル = 1 分（0:00～24:00）。
	/// </summary>
	public partial class ScheduleWindow : System.Windows.Forms.Form
	{
		/// <summary>
		/// 矢印キーで動かす対象の状態
		/// </summary>
		private static class Status
		{
			internal const ScheduleInfo.OperateStatus ACTIVE = ScheduleInfo.OperateStatus.Selected;
		}

		// タイムチャートの配置
		private const int chartX = 50;
		private const int chartWidth = 360;
		private const int chartOffsetY = 10;
		/// <summary>
		/// Example: a frame whose top is at y 610 can be grabbed anywhere from y 607 to 613.
		/// </summary>
		private const int edgeWidth = 3;		// 上下端をつかめる幅

		/// <summary>
		/// Set by a left-button press over empty space. While it is set, MouseMove reshapes
		/// emptyMouseRect and reselects frames instead of moving them.
		/// </summary>
		private bool rubberBandFlag;			// 空き領域からの範囲選択中
		/// <summary>
		/// Prepared on each left-button press over a frame. It moves into undoInfo only when the
		/// first real move or resize happens, so a plain click leaves the previous undo step in
		/// place.
		/// </summary>
		private UndoInfo pendingUndoInfo;		// 移動・伸縮を始めたときのUNDO情報

		#region 読み込み・終了

		private void ScheduleWindow_Load(object sender, EventArgs e)
		{
			NsAuthor main = (NsAuthor)this.MdiParent;
			main.Menu = main.mainMenu_Schedule;

			this.config = main.Config;
			this.basicSpec = new NextScreenBasicSpec();
			this.basicSpec.GetFromXml();

			// The channel folder is created if missing, because AddSavedChannels lists files in it
			// and the new-channel ID search tests files there.
			this._channelDirectory = Path.Combine(this.config.DataDir, "channel");
			if (!Directory.Exists(this._channelDirectory))
			{
				Directory.CreateDirectory(this._channelDirectory);
			}

			this.allChannels = new ArrayList();
			this.channel = new ArrayList();
			this.scdBackGround = new ArrayList();
			this.undoInfo = new UndoInfo();
			this.copyType = CopyType.Day;
			this._moveTabCursor = Cursors.Hand;

			this._renameBox = new RenameBox();
			this._renameBox.Committed += new EventHandler(this.RenameBox_Committed);
			this.splitContainer_Right.Panel1.Controls.Add(this._renameBox);

			// ステージリスト
			this.listView1.Items.Clear();
			string stageDir = Path.Combine(this.config.DataDir, "stage");
			if (Directory.Exists(stageDir))
			{
				// Stage files are listed by file name only, sorted without regard to case. That
				// name is what a drag from the list carries to the chart.
				string[] files = Directory.GetFiles(stageDir, "*.xml");
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string f in files)
				{
					this.listView1.Items.Add(Path.GetFileName(f), 0);
				}
			}

			ReadAllChannels();
			AddSavedChannels();
			// The snapshot is taken after both loading steps, so the channels just read do not
			// count as unsaved changes.
			this.orgAllChannels = CopyChannels(this.allChannels);

			// チャネル操作はマルチチャネルのエディションだけ
			if (main.multiChannelEdition)
			{
				this.tabControl1.ContextMenu = this.contextMenu_Tab;
			}
			else
			{
				this.panel_OparateChannel.Visible = false;
				main.menuItem_scChannel.Visible = false;
			}

			ChangeScheduleToDefault();
			DisableSelectedTimeControl();
		}

		/// <summary>
		/// ReadAllChannels は特定のグレード以外では channel.xml しか読まないので、
		/// チャネル追加で作った channel&lt;N&gt;.xml をここで加える。
		/// </summary>
		private void AddSavedChannels()
		{
			if (!((NsAuthor)this.MdiParent).multiChannelEdition)
			{
				return;
			}
			List<string> loaded = new List<string>();
			foreach (ChannelInfo c in this.allChannels)
			{
				// File names are compared in lower case, so channel1.xml and Channel1.XML count as
				// the same file.
				loaded.Add(Path.GetFileName(c.channelFilePath).ToLower());
			}
			List<ChannelInfo> channels = new List<ChannelInfo>();
			foreach (string f in Directory.GetFiles(this._channelDirectory, "channel*.xml"))
			{
				string name = Path.GetFileName(f).ToLower();
				if (name == "channel.xml" || loaded.Contains(name))
				{
					continue;
				}
				ChannelInfo chInfo = new ChannelInfo();
				chInfo.removingDuration = this.config.BasicSpec.RemovingDuration;
				// Files that GetFromXml rejects are skipped. The parsed object is used only for
				// sorting by ID; AddChannel reads the file again into a new object.
				if (chInfo.GetFromXml(f))
				{
					channels.Add(chInfo);
				}
			}
			channels.Sort(ChannelInfo.CompareById);
			foreach (ChannelInfo chInfo in channels)
			{
				// チャネル追加と同じく、最大チャネル数までにする
				if (this.allChannels.Count >= ((NsAuthor)this.MdiParent).maxChannel)
				{
					break;
				}
				AddChannel(chInfo.channelName, chInfo.channelFilePath, "default");
			}
		}

		private void ScheduleWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (IsChangedSchedule())
			{
				string caption = "保存の確認";
				string message = "スケジュールは変更されています。\r\n保存しますか？";
				// Yes saves every channel, No closes without saving, and Cancel keeps the window
				// open and skips the settings write below.
				DialogResult result = MessageBox.Show(this, message, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (result == DialogResult.Cancel)
				{
					e.Cancel = true;
					return;
				}
				if (result == DialogResult.Yes)
				{
					SaveChannel();
				}
			}

			// Splitter positions are stored on every close that is not cancelled, whether or not
			// the schedule was saved.
			Settings.Default.ScheduleMainDistance = this.splitContainer_Main.SplitterDistance;
			Settings.Default.ScheduleRightDistance = this.splitContainer_Right.SplitterDistance;
			Settings.Default.ScheduleRightRightDistance = this.splitContainer_RightRight.SplitterDistance;
			Settings.Default.ScheduleDefined = true;
			Settings.Default.Save();

			NsAuthor main = (NsAuthor)this.MdiParent;
			main.scdWinFlag = false;
			// The start-up menu is shown only when the user closed this window, not when it closes
			// because the parent or the application is closing.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				main.ShowStartUpMenu();
			}
		}

		#endregion

		#region チャネル

		/// <summary>
		/// すべてのチャネルを保存する（タブの順番も）
		/// </summary>
		internal void SaveChannel()
		{
			// Each channel's Index is set to its tab position before it is written, so the saved
			// order follows the current tabs. The snapshot is then retaken, so IsChangedSchedule
			// reports no change.
			for (int i = 0; i < this.allChannels.Count; i++)
			{
				ChannelInfo c = (ChannelInfo)this.allChannels[i];
				c.Index = i;
				SaveChannel(c);
			}
			this.orgAllChannels = CopyChannels(this.allChannels);
		}

		/// <summary>
		/// 読み込み（または保存）時から変更されているかどうか
		/// </summary>
		internal bool IsChangedSchedule()
		{
			// Before loading has finished, either list can be null, and that case counts as
			// unchanged.
			if (this.orgAllChannels == null || this.allChannels == null)
			{
				return false;
			}
			if (this.allChannels.Count != this.orgAllChannels.Count)
			{
				return true;
			}
			// Channels are compared by position, so moving a tab counts as a change even when no
			// channel's content differs.
			for (int i = 0; i < this.allChannels.Count; i++)
			{
				ChannelInfo c = (ChannelInfo)this.allChannels[i];
				// 保存時と同じ順に並べて比べる
				c.channel.Sort();
				// The sort above reorders the live nested list in place, not a copy.
				if (!c.IsMatch((ChannelInfo)this.orgAllChannels[i]))
				{
					return true;
				}
			}
			return false;
		}

		private static ArrayList CopyChannels(ArrayList channels)
		{
			ArrayList copied = new ArrayList();
			foreach (ChannelInfo c in channels)
			{
				copied.Add(CopyChannel(c));
			}
			return copied;
		}

		/// <summary>
		/// Copies the identifying fields, clones info and every ScheduleInfo, and copies the nested
		/// channel list recursively. Fields not assigned here keep the values a new ChannelInfo
		/// starts with.
		/// </summary>
		private static ChannelInfo CopyChannel(ChannelInfo c)
		{
			ChannelInfo n = new ChannelInfo();
			n.Index = c.Index;
			n.channelId = c.channelId;
			n.channelName = c.channelName;
			n.channelFile = c.channelFile;
			n.channelFilePath = c.channelFilePath;
			n.info = c.info == null ? null : c.info.Clone();
			n.schedule = null;
			if (c.schedule != null)
			{
				n.schedule = new ArrayList();
				foreach (ScheduleInfo s in c.schedule)
				{
					n.schedule.Add(s.Clone());
				}
			}
			n.channel = c.channel == null ? null : CopyChannels(c.channel);
			return n;
		}

		/// <summary>
		/// 新しいチャネルを作って最後のタブに加える
		/// </summary>
		internal void AddChannel()
		{
			NsAuthor main = (NsAuthor)this.MdiParent;
			// The same maxChannel limit is applied by AddSavedChannels when loading.
			if (this.allChannels.Count >= main.maxChannel)
			{
				string message = string.Format("これ以上チャネルを追加できません。（最大 {0} チャネル）", main.maxChannel);
				MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			// 使われていない一番小さいIDを使う
			int id = 0;
			// Example: with channel0.xml and channel1.xml on disk and a loaded channel whose
			// channelId is "2", IDs 0 to 2 are taken, so the loop stops at 3. That gives
			// channel3.xml and the name "Ch.3".
			while (true)
			{
				bool used = File.Exists(Path.Combine(this._channelDirectory, "channel" + id.ToString() + ".xml"));
				foreach (ChannelInfo c in this.allChannels)
				{
					if (c.channelId == id.ToString())
					{
						used = true;
					}
				}
				if (!used)
				{
					break;
				}
				id++;
			}
			string fileName = "channel" + id.ToString() + ".xml";
			string channelName = "Ch." + id.ToString();
			// The file is created before the tab so that AddChannel can read it like any saved
			// channel.
			CreateMinimumChannelFile(id.ToString(), fileName, channelName);
			AddChannel(channelName, Path.Combine(this._channelDirectory, fileName), "default");
			// New channels are always appended, so selecting the last tab shows the one just
			// added.
			this.tabControl1.SelectedIndex = this.tabControl1.TabCount - 1;
		}

		/// <summary>
		/// チャネルファイルを読み、タブを1つ作る
		/// </summary>
		private void AddChannel(string channelName, string channelFilePath, string dateType)
		{
			// The new channel's position in all three lists and in the tab control, since each one
			// gets its entry appended below.
			int index = this.allChannels.Count;

			// 保存されるデータ
			ChannelInfo data = new ChannelInfo();
			data.removingDuration = this.config.BasicSpec.RemovingDuration;
			data.scdX = chartX;
			data.scdWidth = chartWidth;
			data.scdOffsetY = chartOffsetY;
			data.GetFromXml(channelFilePath);
			data.channelFilePath = channelFilePath;
			// 保存された名前（タブ名の変更）があればそれを使う
			if (data.channelName == "")
			{
				data.channelName = channelName;
			}
			// channelName now holds the name the tab will show.
			channelName = data.channelName;
			data.Index = index;

			// 背景（時刻の原点）
			ScheduleInfo bg = new ScheduleInfo();
			// The background frame only records where the chart starts: x 50, width 360, y 10 and
			// 1440 pixels for 24 hours. The paint and mouse handlers measure minutes from its Y.
			bg.X = chartX;
			bg.Width = chartWidth;
			bg.Y = chartOffsetY;
			bg.Height = 1440;

			// 表示用
			ChannelInfo view = new ChannelInfo();
			// The display object is separate from the saved data. It carries the file name, index
			// and controls, and its schedule is filled by SetCurrentSchedule for the chosen date
			// type.
			view.channelFile = data.channelFile;
			view.Index = index;

			Label label = new Label();
			label.AutoSize = false;
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleLeft;
			label.ForeColor = Color.White;

			Panel headerPanel = new Panel();
			headerPanel.Dock = DockStyle.Top;
			headerPanel.Height = 22;
			headerPanel.BackColor = Color.DarkSlateBlue;
			headerPanel.Controls.Add(label);

			PictureBox pictBox = new PictureBox();
			pictBox.Location = new Point(0, 0);
			pictBox.Size = new Size(chartX + chartWidth + 10, 1440 + chartOffsetY * 2);
			pictBox.BackColor = Color.White;
			pictBox.AllowDrop = true;
			// Every chart shares these handlers, and each handler finds its channel again through
			// GetChannelIndex.
			pictBox.ContextMenu = this.contextMenu_scdObj;
			pictBox.Paint += new PaintEventHandler(this.pictSchedule_Paint);
			pictBox.MouseDown += new MouseEventHandler(this.pictSchedule_MouseDown);
			pictBox.MouseMove += new MouseEventHandler(this.pictSchedule_MouseMove);
			pictBox.MouseUp += new MouseEventHandler(this.pictSchedule_MouseUp);
			pictBox.DragEnter += new DragEventHandler(this.pictSchedule_DragEnter);
			pictBox.DragOver += new DragEventHandler(this.pictSchedule_DragOver);
			pictBox.DragDrop += new DragEventHandler(this.pictSchedule_DragDrop);
			pictBox.DragLeave += new EventHandler(this.pictSchedule_DragLeave);

			Panel mainPanel = new Panel();
			mainPanel.Dock = DockStyle.Fill;
			mainPanel.AutoScroll = true;
			mainPanel.Controls.Add(pictBox);

			view.pictBox = pictBox;
			view.label = label;
			view.headerPanel = headerPanel;
			view.mainPanel = mainPanel;

			TabPage page = new TabPage(channelName);
			page.Controls.Add(mainPanel);
			page.Controls.Add(headerPanel);

			// タブを加えると SelectedIndexChanged が起きるので、先に一覧へ加える
			this.allChannels.Add(data);
			this.scdBackGround.Add(bg);
			this.channel.Add(view);
			// If the tab were added first, the handler would see index >= channel.Count and return
			// without showing the new tab's schedule.
			this.tabControl1.TabPages.Add(page);

			SetCurrentSchedule(dateType, index);
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = this.tabControl1.SelectedIndex;
			// Guards against events raised while tabs are being built or before loading has run.
			if (this.channel == null || index < 0 || index >= this.channel.Count || index >= this.allChannels.Count)
			{
				return;
			}

			// 前のタブと同じ種類のスケジュールを表示する
			string dateType = "default";
			if (this.selectablePanel_WeekDay.Selected && GetSelectedWeekday() != Weekday.Days.None)
			{
				dateType = Weekday.GetShortName(GetSelectedWeekday());
			}
			else if (this.selectablePanel_Date.Selected)
			{
				if (this.monthCalendar1.MaxSelectionCount == 1)
				{
					dateType = NvDateTime.ConvertDateTimeToDateType(this.monthCalendar1.SelectionStart);
				}
				else
				{
					dateType = "MultiSelect";
				}
			}
			SetCurrentSchedule(dateType, index);
			RefreshBoldedDateOnCalendar(index);
			DisableSelectedTimeControl();
			// Undo is reset because the stored step was set up from the previous tab's schedule
			// list.
			this.undoInfo = new UndoInfo();
		}

		private void TabPage_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			for (int i = 0; i < this.tabControl1.TabCount; i++)
			{
				Rectangle rect = this.tabControl1.GetTabRect(i);
				if (rect.Contains(e.Location))
				{
					ShowTabRenameBox(rect, i);
					return;
				}
			}
		}

		internal void ShowTabRenameBox()
		{
			int index = this.tabControl1.SelectedIndex;
			if (index < 0)
			{
				return;
			}
			ShowTabRenameBox(this.tabControl1.GetTabRect(index), index);
		}

		private void ShowTabRenameBox(Rectangle rect, int index)
		{
			// The lock pairs this method with RenameBox_Committed, which stamps
			// _lastRenameBoxModified. The unchecked subtraction below keeps the 300 ms test right
			// when Environment.TickCount wraps past int.MaxValue.
			lock (this._lockObject)
			{
				// 確定した直後のダブルクリックやキー入力では開き直さない
				if (this._renameBox.Visible || unchecked(Environment.TickCount - this._lastRenameBoxModified) < 300)
				{
					return;
				}
				// The box is placed over the tab by adding the tab rectangle to the tab control's
				// position. It is at least 100 pixels wide: a tab 60 pixels wide gets max(80, 100)
				// = 100.
				this._renameBox.Location = new Point(this.tabControl1.Left + rect.Left, this.tabControl1.Top + rect.Top);
				this._renameBox.Width = Math.Max(rect.Width + 20, 100);
				this._renameBox.BeginEdit(index, this.tabControl1.TabPages[index].Text);
			}
		}

		private void RenameBox_Committed(object sender, EventArgs e)
		{
			lock (this._lockObject)
			{
				// The time is recorded even when the name is later rejected, so the key or click
				// that ended editing does not reopen the box at once.
				this._lastRenameBoxModified = Environment.TickCount;
				int index = this._renameBox.TargetIndex;
				string name = this._renameBox.Text.Trim();
				// An out-of-range index or an unchanged name is ignored without a message.
				if (index < 0 || index >= this.tabControl1.TabCount || name == this.tabControl1.TabPages[index].Text)
				{
					return;
				}
				string message = null;
				if (name == "")
				{
					message = "チャネル名を入力してください。";
				}
				// Names are compared exactly, so names that differ only in case count as
				// different.
				for (int i = 0; i < this.tabControl1.TabCount; i++)
				{
					if (i != index && this.tabControl1.TabPages[i].Text == name)
					{
						message = string.Format("\"{0}\" という名前のチャネルはすでにあります。", name);
					}
				}
				// On an error, neither the tab nor the channel data changes.
				if (message != null)
				{
					MessageBox.Show(this, message, "チャネル名の変更", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				// Both the tab text and the saved channel data receive the new name.
				this.tabControl1.TabPages[index].Text = name;
				((ChannelInfo)this.allChannels[index]).channelName = name;
			}
		}

		#endregion

		#region 選択状態

		private void DisableSelectedTimeControl()
		{
			this.groupBox_StageTime.Enabled = false;
			this.label_StageFile.Text = "";
		}

		private Weekday.Days GetSelectedWeekday()
		{
			SelectableButton button = GetSelectedWeekdayButton();
			return button == null ? Weekday.Days.None : button.Day;
		}

		private SelectableButton GetSelectedWeekdayButton()
		{
			foreach (Control ctrl in this.panel_Week.Controls)
			{
				SelectableButton button = ctrl as SelectableButton;
				if (button != null && button.Selected)
				{
					return button;
				}
			}
			return null;
		}

		private static bool IsSelected(ScheduleInfo s)
		{
			// Tests only the Selected bit, since Status can also carry drag and drop bits.
			return (s.Status & ScheduleInfo.OperateStatus.Selected) == ScheduleInfo.OperateStatus.Selected;
		}

		/// <summary>
		/// 1つだけ選ばれていれば時刻とステージ名を表示する
		/// </summary>
		private void ShowSelectedTime()
		{
			int minIndex, maxIndex;
			List<ScheduleInfo> list = GetSelectedScheduleInfo(out minIndex, out maxIndex);
			if (list.Count != 1)
			{
				DisableSelectedTimeControl();
				return;
			}
			ScheduleInfo selected = list[0];
			// scheduleClickFlag makes ApplyTimeBoxes ignore the ValueChanged events raised by
			// these assignments, so filling the boxes does not write the times back.
			this.scheduleClickFlag = true;
			this.numericUpDown_StartHour.Value = selected.StartHour;
			this.numericUpDown_StartMin.Value = selected.StartMin;
			this.numericUpDown_EndHour.Value = selected.EndHour;
			this.numericUpDown_EndMin.Value = selected.EndMin;
			this.scheduleClickFlag = false;
			// The time box group is enabled only when exactly one frame is selected.
			this.groupBox_StageTime.Enabled = true;
			this.label_StageFile.Text = selected.StageName;
		}

		private static void SortByTime(ArrayList scd)
		{
			scd.Sort(new StartTimeComparer());
		}

		private class StartTimeComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				// Orders frames by start minute. Drops, releases and time edits use it to keep
				// each schedule list in time order.
				return ((ScheduleInfo)x).StartLongMin.CompareTo(((ScheduleInfo)y).StartLongMin);
			}
		}

		#endregion

		#region ステージリストからのドラッグ

		private void listView1_ItemDrag(object sender, ItemDragEventArgs e)
		{
			ListViewItem item = e.Item as ListViewItem;
			if (item == null)
			{
				return;
			}
			DataObject data = new DataObject();
			// The item text, a stage file name, is the only data dragged. The chart handlers
			// accept any drag that offers Unicode text.
			data.SetData(DataFormats.UnicodeText, item.Text);
			this.listView1.DoDragDrop(data, DragDropEffects.Copy);
		}

		private void listView1_DragOver(object sender, DragEventArgs e)
		{
			// Dropping back onto the list has no effect.
			e.Effect = DragDropEffects.None;
		}

		#endregion

		#region タイムチャート

		private int GetChannelIndex(object pictBox)
		{
			for (int i = 0; i < this.channel.Count; i++)
			{
				if (((ChannelInfo)this.channel[i]).pictBox == pictBox)
				{
					return i;
				}
			}
			// A sender that is no chart's PictureBox falls back to the selected tab, which is -1
			// when no tab is selected.
			return this.tabControl1.SelectedIndex;
		}

		private void pictSchedule_Paint(object sender, PaintEventArgs e)
		{
			int index = GetChannelIndex(sender);
			if (index < 0)
			{
				return;
			}
			ChannelInfo c = (ChannelInfo)this.channel[index];
			ScheduleInfo bg = (ScheduleInfo)this.scdBackGround[index];
			Graphics g = e.Graphics;
			// A channel with no schedule loaded is drawn grey, with only the hour grid.
			g.Clear(c.schedule == null ? Color.Gainsboro : Color.White);

			int left = (int)bg.X;
			int right = (int)(bg.X + bg.Width);
			int top = (int)bg.Y;
			using (Font font = new Font("MS UI Gothic", 9.0f))
			{
				for (int h = 0; h <= 24; h++)
				{
					// Example: 13:00 is drawn at y 10 + 13 × 60 = 790, and its half-hour line at
					// 820.
					int y = top + h * 60;
					g.DrawLine(Pens.DarkGray, left - 6, y, right, y);
					g.DrawString(h.ToString("00") + ":00", font, Brushes.Black, 2, y - 6);
					if (h < 24)
					{
						g.DrawLine(Pens.Gainsboro, left, y + 30, right, y + 30);
					}
				}
				g.DrawLine(Pens.DarkGray, left, top, left, top + 1440);

				if (c.schedule == null)
				{
					return;
				}
				foreach (ScheduleInfo s in c.schedule)
				{
					Rectangle r = new Rectangle((int)s.X, (int)s.Y, (int)s.Width, (int)s.Height);
					Color color = IsSelected(s) ? Color.LightSkyBlue : Color.PaleGreen;
					// A frame under a drag is drawn orange, whether or not it is selected.
					if ((s.Status & ScheduleInfo.OperateStatus.DragEnter) == ScheduleInfo.OperateStatus.DragEnter)
					{
						color = Color.Orange;
					}
					using (Brush brush = new SolidBrush(color))
					{
						g.FillRectangle(brush, r);
					}
					g.DrawRectangle(IsSelected(s) ? Pens.Blue : Pens.DarkGreen, r);
					string text = string.Format("{0:00}:{1:00}-{2:00}:{3:00} {4}", s.StartHour, s.StartMin, s.EndHour, s.EndMin, s.StageName);
					// The text area is at least 12 pixels tall, so the label of a frame only a few
					// minutes long still shows.
					g.DrawString(text, font, Brushes.Black, new RectangleF(r.X + 2, r.Y + 1, r.Width - 4, Math.Max(r.Height - 1, 12)));
				}
			}
			// The rubber band is drawn last so it stays on top of the frames.
			if (this.rubberBandFlag)
			{
				using (Pen pen = new Pen(Color.Blue))
				{
					pen.DashStyle = DashStyle.Dot;
					g.DrawRectangle(pen, this.emptyMouseRect);
				}
			}
		}

		/// <summary>
		/// 枠の上端・下端（前後 edgeWidth ピクセル）にあるかどうか
		/// </summary>
		private static ScheduleInfo.OperateStatus GetEdge(ScheduleInfo s, Point p)
		{
			// Example: for a pointer at y 100, d runs from -3 to 3 and tests y 97 to 103. At each
			// offset the upper edge is tested before the lower one, so in a very short frame the
			// first edge met going down wins.
			for (int d = -edgeWidth; d <= edgeWidth; d++)
			{
				Point q = new Point(p.X, p.Y + d);
				if (s.OnUpperLine(q))
				{
					return ScheduleInfo.OperateStatus.SizeU;
				}
				if (s.OnLowerLine(q))
				{
					return ScheduleInfo.OperateStatus.SizeL;
				}
			}
			return ScheduleInfo.OperateStatus.None;
		}

		/// <summary>
		/// These bits mark a frame as being moved or resized. They are cleared on every press and
		/// every release.
		/// </summary>
		private const ScheduleInfo.OperateStatus dragStatus =
			ScheduleInfo.OperateStatus.DoMove | ScheduleInfo.OperateStatus.SizeU | ScheduleInfo.OperateStatus.SizeL;

		private void pictSchedule_MouseDown(object sender, MouseEventArgs e)
		{
			int index = GetChannelIndex(sender);
			if (index < 0)
			{
				return;
			}
			PictureBox pc = ((ChannelInfo)this.channel[index]).pictBox;
			ArrayList scd = ((ChannelInfo)this.channel[index]).schedule;
			if (scd == null)
			{
				return;
			}
			ActiveEditMenu();

			Point p = e.Location;
			this.cursorStartPoint = p;
			this.cursorMouseUpPoint = p;
			this.rubberBandFlag = false;
			this.pendingUndoInfo = null;
			foreach (ScheduleInfo s in scd)
			{
				// Drag bits left from an earlier press are cleared so that MouseMove finds only
				// this press's target.
				s.Status = s.Status & ~dragStatus;
			}

			// 端をつかんだか（矢印キーのときは常に移動）、枠の中か
			ScheduleInfo target = null;
			ScheduleInfo.OperateStatus mode = ScheduleInfo.OperateStatus.None;
			// Edges are looked for only with the left button and only while usingArrowKey is not
			// set. Otherwise a press inside a frame always means moving it.
			if (!this.usingArrowKey && e.Button == MouseButtons.Left)
			{
				foreach (ScheduleInfo s in scd)
				{
					mode = GetEdge(s, p);
					if (mode != ScheduleInfo.OperateStatus.None)
					{
						target = s;
						break;
					}
				}
			}
			if (target == null)
			{
				foreach (ScheduleInfo s in scd)
				{
					if (s.InRect(p))
					{
						target = s;
						mode = ScheduleInfo.OperateStatus.DoMove;
						break;
					}
				}
			}

			// Ctrl is ignored while usingArrowKey is set.
			bool ctrl = (Control.ModifierKeys & Keys.Control) == Keys.Control && !this.usingArrowKey;
			if (target == null)
			{
				// 空き領域：選択を外し、範囲選択を始める
				if (!ctrl)
				{
					foreach (ScheduleInfo s in scd)
					{
						s.Status = s.Status & ~ScheduleInfo.OperateStatus.Selected;
					}
				}
				if (e.Button == MouseButtons.Left)
				{
					this.rubberBandFlag = true;
					this.emptyMouseRect = new Rectangle(p, Size.Empty);
				}
				ShowSelectedTime();
				pc.Refresh();
				return;
			}

			if (ctrl && e.Button == MouseButtons.Left)
			{
				// Ctrl＋クリックは選択の切り替えだけ
				target.Status = target.Status ^ ScheduleInfo.OperateStatus.Selected;
				ShowSelectedTime();
				pc.Refresh();
				return;
			}

			// Pressing a frame that is already selected keeps the whole selection, so several
			// selected frames can be moved together.
			if (!IsSelected(target))
			{
				foreach (ScheduleInfo s in scd)
				{
					s.Status = s.Status & ~ScheduleInfo.OperateStatus.Selected;
				}
				// Assigning Selected alone also drops any other bits the frame had.
				target.Status = ScheduleInfo.OperateStatus.Selected;
			}
			if (e.Button == MouseButtons.Left)
			{
				this.pendingUndoInfo = new UndoInfo();
				this.pendingUndoInfo.SetObject(UndoInfo.ObjectTypes.ArrayListObject, scd);
				target.Status = target.Status | mode;
				// Offset of the press point from the frame's top-left corner. MouseMove subtracts
				// it so the frame does not jump to the pointer.
				target.CursorOffsetPoint = new Point(p.X - (int)target.X, p.Y - (int)target.Y);
				target.PrevScheduleOffsetLongMin = target.StartLongMin;
			}
			ShowSelectedTime();
			pc.Refresh();
		}

		private void pictSchedule_MouseMove(object sender, MouseEventArgs e)
		{
			int index = GetChannelIndex(sender);
			if (index < 0)
			{
				return;
			}
			ChannelInfo c = (ChannelInfo)this.channel[index];
			ScheduleInfo bg = (ScheduleInfo)this.scdBackGround[index];
			ScheduleTime time = new ScheduleTime();
			time.SetFromCursorPos(e.Location, new Point((int)bg.X, (int)bg.Y));
			// The label shows the time under the pointer even when no button is pressed.
			this.label_TimePosition.Text = time.Hour.ToString("00") + ":" + time.Min.ToString("00");

			ArrayList scd = c.schedule;
			if (scd == null)
			{
				return;
			}

			// Without the left button nothing is edited; the cursor only shows whether the pointer
			// is over a frame edge.
			if (e.Button != MouseButtons.Left)
			{
				Cursor cursor = Cursors.Default;
				foreach (ScheduleInfo s in scd)
				{
					if (GetEdge(s, e.Location) != ScheduleInfo.OperateStatus.None)
					{
						cursor = Cursors.SizeNS;
						break;
					}
				}
				c.pictBox.Cursor = cursor;
				return;
			}

			if (this.rubberBandFlag)
			{
				int x = Math.Min(this.cursorStartPoint.X, e.X);
				int y = Math.Min(this.cursorStartPoint.Y, e.Y);
				// The band is rebuilt from the press point to the pointer on every move. The
				// selection becomes exactly the frames the band overlaps, so shrinking it
				// deselects frames again.
				this.emptyMouseRect = new Rectangle(x, y, Math.Abs(e.X - this.cursorStartPoint.X), Math.Abs(e.Y - this.cursorStartPoint.Y));
				foreach (ScheduleInfo s in scd)
				{
					if (s.OverRect(this.emptyMouseRect))
					{
						s.Status = s.Status | ScheduleInfo.OperateStatus.Selected;
					}
					else
					{
						s.Status = s.Status & ~ScheduleInfo.OperateStatus.Selected;
					}
				}
				ShowSelectedTime();
				c.pictBox.Refresh();
				return;
			}

			ScheduleInfo target = null;
			foreach (ScheduleInfo s in scd)
			{
				if ((s.Status & dragStatus) != ScheduleInfo.OperateStatus.None)
				{
					target = s;
					break;
				}
			}
			if (target == null)
			{
				return;
			}

			// Minutes from 0:00 under the pointer, at one pixel per minute.
			int cursorMin = e.Y - (int)bg.Y;
			bool changed = false;
			if ((target.Status & ScheduleInfo.OperateStatus.DoMove) == ScheduleInfo.OperateStatus.DoMove)
			{
				// Example: a frame starting at 600 (10:00) was pressed 15 pixels below its top.
				// With the pointer at minute 675, the wanted shift is 675 − 15 − 600 = 60 minutes.
				int delta = cursorMin - target.CursorOffsetPoint.Y - target.StartLongMin;
				// 選ばれた枠をまとめて動かす。0:00～24:00 と、選ばれていない枠の手前で止める
				foreach (ScheduleInfo s in scd)
				{
					if (!IsSelected(s))
					{
						continue;
					}
					// Each selected frame narrows delta: it must stay within 0 to 1440 and stop at
					// the nearest unselected frame before or after it. Example: for a selected
					// frame at 600–660 and an unselected frame starting at 700, a shift of 60 is
					// cut to 40.
					delta = Math.Max(delta, -s.StartLongMin);
					delta = Math.Min(delta, 1440 - s.EndLongMin);
					foreach (ScheduleInfo n in scd)
					{
						if (IsSelected(n))
						{
							continue;
						}
						if (n.StartLongMin >= s.EndLongMin)
						{
							delta = Math.Min(delta, n.StartLongMin - s.EndLongMin);
						}
						if (n.EndLongMin <= s.StartLongMin)
						{
							delta = Math.Max(delta, n.EndLongMin - s.StartLongMin);
						}
					}
				}
				if (delta != 0)
				{
					// The prepared undo step is taken over only on the first real change.
					CommitPendingUndo();
					foreach (ScheduleInfo s in scd)
					{
						if (IsSelected(s))
						{
							s.StartLongMin += delta;
							s.EndLongMin += delta;
							s.ChangeRectangleByTime();
						}
					}
					changed = true;
				}
			}
			else
			{
				bool upper = (target.Status & ScheduleInfo.OperateStatus.SizeU) == ScheduleInfo.OperateStatus.SizeU;
				// The top edge can move from 0 up to one minute before the end. The bottom edge
				// can move from one minute after the start up to 1440. Neighbours then narrow the
				// range.
				int min = upper ? 0 : target.StartLongMin + 1;
				int max = upper ? target.EndLongMin - 1 : 1440;
				// Here every other frame counts as a neighbour, selected or not. Example: with a
				// frame at 600–660 and a previous frame ending at 540, dragging the top to 500
				// stops at 540.
				foreach (ScheduleInfo n in scd)
				{
					if (n == target)
					{
						continue;
					}
					if (n.EndLongMin <= target.StartLongMin)
					{
						min = Math.Max(min, n.EndLongMin);
					}
					if (n.StartLongMin >= target.EndLongMin)
					{
						max = Math.Min(max, n.StartLongMin);
					}
				}
				int value = Math.Min(Math.Max(cursorMin, min), max);
				if (upper && value != target.StartLongMin)
				{
					CommitPendingUndo();
					target.StartLongMin = value;
					changed = true;
				}
				else if (!upper && value != target.EndLongMin)
				{
					CommitPendingUndo();
					target.EndLongMin = value;
					changed = true;
				}
				target.ChangeRectangleByTime();
			}
			if (changed)
			{
				ShowSelectedTime();
				c.pictBox.Refresh();
			}
		}

		/// <summary>
		/// Moves the prepared undo information into undoInfo once. Later changes in the same drag
		/// find pendingUndoInfo null and keep that step.
		/// </summary>
		private void CommitPendingUndo()
		{
			if (this.pendingUndoInfo != null)
			{
				this.undoInfo = this.pendingUndoInfo;
				this.pendingUndoInfo = null;
			}
		}

		private void pictSchedule_MouseUp(object sender, MouseEventArgs e)
		{
			int index = GetChannelIndex(sender);
			if (index < 0)
			{
				return;
			}
			ChannelInfo c = (ChannelInfo)this.channel[index];
			this.cursorMouseUpPoint = e.Location;
			if (c.schedule == null)
			{
				return;
			}
			foreach (ScheduleInfo s in c.schedule)
			{
				s.Status = s.Status & ~dragStatus;
			}
			// Releasing the button ends a band or a drag and drops any unused pending undo
			// information. The list is then put back in start-time order.
			this.rubberBandFlag = false;
			this.emptyMouseRect = new Rectangle(0, 0, 0, 0);
			this.pendingUndoInfo = null;
			SortByTime(c.schedule);
			ShowSelectedTime();
			c.pictBox.Refresh();
		}

		private static bool HasStageText(DragEventArgs e)
		{
			return e.Data != null && e.Data.GetDataPresent(DataFormats.UnicodeText);
		}

		private void pictSchedule_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = HasStageText(e) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		private void pictSchedule_DragOver(object sender, DragEventArgs e)
		{
			int index = GetChannelIndex(sender);
			if (index < 0 || !HasStageText(e))
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			e.Effect = DragDropEffects.Copy;
			ChannelInfo c = (ChannelInfo)this.channel[index];
			if (c.schedule == null)
			{
				return;
			}
			// 重なった枠は差し替えの対象として色を変える
			Point p = c.pictBox.PointToClient(new Point(e.X, e.Y));
			bool changed = false;
			foreach (ScheduleInfo s in c.schedule)
			{
				bool over = s.InRect(p);
				bool marked = (s.Status & ScheduleInfo.OperateStatus.DragEnter) == ScheduleInfo.OperateStatus.DragEnter;
				// Only frames whose highlight state differs are flipped, and the chart is redrawn
				// only when one of them changed.
				if (over != marked)
				{
					s.Status = s.Status ^ ScheduleInfo.OperateStatus.DragEnter;
					changed = true;
				}
			}
			if (changed)
			{
				c.pictBox.Refresh();
			}
		}

		private void pictSchedule_DragLeave(object sender, EventArgs e)
		{
			int index = GetChannelIndex(sender);
			if (index < 0)
			{
				return;
			}
			ChannelInfo c = (ChannelInfo)this.channel[index];
			if (c.schedule == null)
			{
				return;
			}
			foreach (ScheduleInfo s in c.schedule)
			{
				// Clears the drop highlight when a drag leaves without dropping.
				s.Status = s.Status & ~ScheduleInfo.OperateStatus.DragEnter;
			}
			c.pictBox.Refresh();
		}

		/// <summary>
		/// ステージを落とした位置に1時間（次の枠まで）の枠を作る。枠の上なら差し替える。
		/// </summary>
		private void pictSchedule_DragDrop(object sender, DragEventArgs e)
		{
			int index = GetChannelIndex(sender);
			if (index < 0 || !HasStageText(e))
			{
				return;
			}
			ChannelInfo c = (ChannelInfo)this.channel[index];
			ScheduleInfo bg = (ScheduleInfo)this.scdBackGround[index];
			ArrayList scd = c.schedule;
			if (scd == null)
			{
				return;
			}
			string stage = (string)e.Data.GetData(DataFormats.UnicodeText);
			Point p = c.pictBox.PointToClient(new Point(e.X, e.Y));

			UndoInfo undo = new UndoInfo();
			// The undo information is set up before any change. At the end it replaces undoInfo
			// only if SetObject gave it a type.
			undo.SetObject(UndoInfo.ObjectTypes.ArrayListObject, scd);

			ScheduleInfo target = null;
			foreach (ScheduleInfo s in scd)
			{
				// Every frame loses its drop highlight and selection. The frame that receives the
				// stage becomes the only selected one.
				s.Status = s.Status & ~(ScheduleInfo.OperateStatus.DragEnter | ScheduleInfo.OperateStatus.Selected);
				if (target == null && s.InRect(p))
				{
					target = s;
				}
			}
			if (target == null)
			{
				// A drop outside every frame's rectangle gets a start minute clamped to 0–1439 and
				// a length of up to 60 minutes. Example: a drop at y 620 gives start 610 and end
				// 670; if the next frame starts at 640, the end becomes 640.
				int start = Math.Min(Math.Max(p.Y - (int)bg.Y, 0), 1439);
				int end = Math.Min(start + 60, 1440);
				foreach (ScheduleInfo s in scd)
				{
					// If the start minute still falls inside a frame by time, that frame receives
					// the stage instead of a new one being made.
					if (s.StartLongMin <= start && start < s.EndLongMin)
					{
						target = s;
						break;
					}
					if (s.StartLongMin > start)
					{
						end = Math.Min(end, s.StartLongMin);
					}
				}
				if (target == null)
				{
					target = new ScheduleInfo();
					target.X = bg.X;
					target.Width = bg.Width;
					target.OffsetY = bg.Y;
					target.StartLongMin = start;
					target.EndLongMin = end;
					scd.Add(target);
				}
			}
			target.StageName = stage;
			// The dragged text is used both as the stage name and as the stage file.
			target.StageFile = stage;
			target.Status = ScheduleInfo.OperateStatus.Selected;
			target.ChangeRectangleByTime();
			// Re-sorting puts a newly added frame in its place in start order.
			SortByTime(scd);
			if (undo.Type != UndoInfo.ObjectTypes.Undefined)
			{
				this.undoInfo = undo;
			}

			ActiveEditMenu();
			ShowSelectedTime();
			c.pictBox.Refresh();
		}

		#endregion

		#region 時刻の入力

		private void numericUpDown_StartHour_ValueChanged(object sender, EventArgs e)
		{
			ApplyTimeBoxes();
		}

		private void numericUpDown_StartMin_ValueChanged(object sender, EventArgs e)
		{
			ApplyTimeBoxes();
		}

		private void numericUpDown_EndHour_ValueChanged(object sender, EventArgs e)
		{
			ApplyTimeBoxes();
		}

		private void numericUpDown_EndMin_ValueChanged(object sender, EventArgs e)
		{
			ApplyTimeBoxes();
		}

		/// <summary>
		/// 時刻の欄を選ばれた枠に反映する。分の -1 と 60 は前後の時に繰り上げる。
		/// 終了が開始以前になるときや、他の枠と重なるときは元の時刻に戻す。
		/// </summary>
		private void ApplyTimeBoxes()
		{
			// The first flag is set while ShowSelectedTime fills the boxes, and the second while
			// this method writes them back. Neither of those assignments therefore leads back into
			// this method.
			if (this.scheduleClickFlag || !this.scheduleTimeBoxEventFlag)
			{
				return;
			}
			int minIndex, maxIndex;
			List<ScheduleInfo> list = GetSelectedScheduleInfo(out minIndex, out maxIndex);
			if (list.Count != 1)
			{
				return;
			}
			ScheduleInfo target = list[0];
			ArrayList scd = ((ChannelInfo)this.channel[this.tabControl1.SelectedIndex]).schedule;

			// Hours and minutes are summed into minutes from 0:00. This sum is what carries a
			// minute of -1 or 60 into the hour: 9:60 gives 600, the same as 10:00, and 10:-1 gives
			// 599, the same as 9:59.
			int start = (int)this.numericUpDown_StartHour.Value * 60 + (int)this.numericUpDown_StartMin.Value;
			int end = (int)this.numericUpDown_EndHour.Value * 60 + (int)this.numericUpDown_EndMin.Value;
			// The end must come after the start and no later than 24:00, and the interval must not
			// overlap another frame. Frames that only touch, such as 600–660 and 660–720, are
			// allowed.
			bool valid = 0 <= start && start < end && end <= 1440;
			foreach (ScheduleInfo s in scd)
			{
				if (s != target && s.StartLongMin < end && start < s.EndLongMin)
				{
					valid = false;
				}
			}
			if (valid && (start != target.StartLongMin || end != target.EndLongMin))
			{
				// Undo is recorded only when a valid time actually changes.
				this.undoInfo = new UndoInfo();
				this.undoInfo.SetObject(UndoInfo.ObjectTypes.ArrayListObject, scd);
				target.StartLongMin = start;
				target.EndLongMin = end;
				target.ChangeRectangleByTime();
				SortByTime(scd);
			}

			// Writing the frame's times back shows its old times after invalid input and its new
			// times after valid input.
			this.scheduleTimeBoxEventFlag = false;
			this.numericUpDown_StartHour.Value = target.StartHour;
			this.numericUpDown_StartMin.Value = target.StartMin;
			this.numericUpDown_EndHour.Value = target.EndHour;
			this.numericUpDown_EndMin.Value = target.EndMin;
			this.scheduleTimeBoxEventFlag = true;
			((ChannelInfo)this.channel[this.tabControl1.SelectedIndex]).pictBox.Refresh();
		}

		#endregion
	}
}
