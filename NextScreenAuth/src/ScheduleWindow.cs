/*
 * Loads, edits and saves per-channel day schedules and writes them to XML files. ReadAllChannels
 * makes sure the channel files exist and opens one tab per file through AddChannel. The privileged
 * grades get several numbered files; every other grade gets a single channel.xml. SaveChannel
 * writes one ChannelInfo whose channel list holds one entry per date type, each with its time
 * slots. The lists channel, allChannels and scdBackGround are indexed by tab, and
 * SetCurrentSchedule points channel[i]'s info and schedule at the matching entry in
 * allChannels[i]. Copy, cut, paste, delete, select-all and a one-step undo work on the selected
 * tab's schedule list, treating an odd Status as selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Security.Cryptography;
using Ralvanex.NextScreen;
using static Ralvanex.NextScreen.NextScreenDefine;


namespace Ralvanex.NextScreen.NextScreenAuthor
{
    public partial class ScheduleWindow : System.Windows.Forms.Form {

		#region 保存処理

		/// <summary>
		/// Writes one channel to XML: a root element holding a channel element, with one schedule
		/// element per date-type entry and one time child per slot. The channel's list is sorted in
		/// place first, so the caller sees the new order too. The wait cursor is reset on both the
		/// early-failure return and the normal end.
		/// </summary>
		internal void SaveChannel(ChannelInfo currentChannel)
		{
			Cursor.Current = Cursors.WaitCursor;

			string channelDir = this._channelDirectory;
			// The directory is created on demand; if that fails, the user sees the exception text
			// and nothing is written.
			if (Directory.Exists(channelDir) == false)
			{
				try
				{
					Directory.CreateDirectory(channelDir);
				}
				catch (Exception ex)
				{
					//メッセージ
					string message = "スケジュールの保存に失敗しました。\r\n" + ex.Message;
					string caption = this.Text;
					MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					Cursor.Current = Cursors.Default;
					return;
				}
			}

			string channelFile;
			// An empty channelFilePath means a file that has not been loaded from disk yet, such
			// as one built by CreateMinimumChannelFile, which sets only channelFile. Its path is
			// then the channel directory joined with that file name.
			if (currentChannel.channelFilePath == "")
			{
				channelFile= Path.Combine(channelDir, currentChannel.channelFile);
			}
			else
			{
				channelFile = currentChannel.channelFilePath;
			}

			// 読み取り専用のファイルを書き込みできるように変更
			if (File.Exists(channelFile))
			{
				FileAttributes fileAttributes = File.GetAttributes(channelFile);

				// The read-only bit is cleared before opening the writer, because the writer
				// cannot overwrite a read-only file. XOR is safe here because the bit is known to
				// be set inside this branch.
				if ((fileAttributes & FileAttributes.ReadOnly) > 0)
				{
					File.SetAttributes(
						channelFile, 
						fileAttributes ^ FileAttributes.ReadOnly);
				}
			}

			XmlTextWriter xmlTextWriter = 
				new XmlTextWriter(channelFile, System.Text.Encoding.UTF8);
			xmlTextWriter.Formatting = Formatting.Indented;

			// Passing true writes standalone="yes" into the XML declaration.
			xmlTextWriter.WriteStartDocument(true);
			xmlTextWriter.WriteStartElement("NextScreen");

			xmlTextWriter.WriteStartElement("channel");
			// The id attribute is left out when channelId is empty, which is the case for the
			// single channel.xml created by the parameterless CreateMinimumChannelFile.
			if (currentChannel.channelId != string.Empty)
				xmlTextWriter.WriteAttributeString("id", currentChannel.channelId);
			xmlTextWriter.WriteAttributeString("name", currentChannel.channelName);
			// The channel's Index is written out so the tab position is kept in the file.
			xmlTextWriter.WriteAttributeString("index", currentChannel.Index.ToString());

			//datetimeでソート
			currentChannel.channel.Sort();

			// Each entry in currentChannel.channel is one date type (default, a weekday key or a
			// date) with its own default stage and slot list.
			foreach(ChannelInfo c in currentChannel.channel)
			{
				xmlTextWriter.WriteStartElement("schedule");

				xmlTextWriter.WriteAttributeString(
					"type", 
					c.info.dateType);

				xmlTextWriter.WriteAttributeString(
					"defaultstage", 
					c.info.defaultStage);

				ArrayList scd = c.schedule;
				if (scd.Count > 0)
				{
					foreach(ScheduleInfo s in scd)
					{
						// Hours and minutes are zero-padded to two digits, so StartHour 9 and
						// StartMin 5 are written as "09:05".
						string start = s.StartHour.ToString("00") + ":" + s.StartMin.ToString("00");
						string end = s.EndHour.ToString("00") + ":" +  s.EndMin.ToString("00");
						string stage = s.StageName;

						xmlTextWriter.WriteStartElement("time");
						xmlTextWriter.WriteAttributeString("start", start);
						xmlTextWriter.WriteAttributeString("end", end);
						xmlTextWriter.WriteAttributeString("stage", stage);
						xmlTextWriter.WriteEndElement();
					}
				}

				xmlTextWriter.WriteEndElement();
			}

			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteEndElement();

			xmlTextWriter.WriteEndDocument();
			xmlTextWriter.Flush();
			xmlTextWriter.Close();

			Cursor.Current = Cursors.Default;
		}
		#endregion

		private void button_Save_Click(object sender, System.EventArgs e)
		{
			SaveChannel();
		}


		/// <summary>
		/// Appends the slots of DataDir\channel\channel.xml to the first tab's schedule list and
		/// does not clear what is already there. It returns quietly when the file is missing or
		/// GetFromXml fails.
		/// </summary>
		private void ReadSchedule()
		{
			ChannelInfo c = (ChannelInfo)channel[0];
			ArrayList scd = c.schedule;
			ScheduleInfo sbg = (ScheduleInfo)scdBackGround[0];
			PictureBox pc = c.pictBox;

			string fname = ((NsAuthor)MdiParent).Config.DataDir + "\\channel\\channel.xml";
			if(!File.Exists(fname))
			{
				return;
			}

			// The reader takes X, Width and vertical offset from the first tab's background slot,
			// so the loaded slots are placed within the same drawing area.
			ScheduleInfo file = new ScheduleInfo();
			file.X = sbg.X;
			file.Width = sbg.Width;
			file.OffsetY = sbg.Y;

			if(!file.GetFromXml(fname))
			{
				return;
			}

			c.info.defaultStage = file.DefaultStage;
			// A non-empty default stage in the file ticks the default-stage checkbox.
			if(c.info.defaultStage != "")
			{
				checkBox_defaultStage.Checked = true;
			}

			// MoveToNext steps the reader through the file's slots. Each slot is copied into a
			// fresh ScheduleInfo, and ChangeRectangleByTime runs last, after all time fields are
			// set.
			while(file.MoveToNext())
			{
				scd.Add(new ScheduleInfo());

				((ScheduleInfo)scd[scd.Count-1]).X = file.X;
				((ScheduleInfo)scd[scd.Count-1]).Width = file.Width;
				((ScheduleInfo)scd[scd.Count-1]).OffsetY = file.OffsetY;
				((ScheduleInfo)scd[scd.Count-1]).StageName = file.StageName;
				((ScheduleInfo)scd[scd.Count-1]).StartHour = file.StartHour;
				((ScheduleInfo)scd[scd.Count-1]).StartMin = file.StartMin;
				((ScheduleInfo)scd[scd.Count-1]).EndHour = file.EndHour;
				((ScheduleInfo)scd[scd.Count-1]).EndMin = file.EndMin;
				((ScheduleInfo)scd[scd.Count-1]).ChangeRectangleByTime();
			}

			pc.Refresh();
		}

		#region 読み込み処理
		/// <summary>
		/// Builds the tabs. Privileged grades get one tab per numbered channel file, sorted by
		/// channel id. Every other grade gets one tab backed by channel.xml, which is created first
		/// if it is absent.
		/// </summary>
		private void ReadAllChannels()
		{
			#region 学校
			string channelDir = this._channelDirectory;
			if (this.Grade == Grades.NURSERY_SCHOOL_PRIVILEGED || 
				this.Grade == Grades.JUNIOR_HIGH_SCHOOL_PRIVILEGED || 
				this.Grade == Grades.HIGH_SCHOOL_PRIVILEGED)
			{
				DirectoryInfo di = new DirectoryInfo(channelDir);
				string channel0 = Path.Combine(channelDir, "channel0.xml");
				// channel0Created is true only when channel0.xml did not exist before this call;
				// the one-time migration below depends on it.
				bool channel0Created = !File.Exists(channel0);

				// スケジュールファイルがなければ作成する
				if (!File.Exists(channel0))
				{
					// The file list is read once, before any files are created. A numbered file is
					// created only when no existing name matches it (case-insensitively). For
					// example, maxChannel 3 with only channel1.xml present creates channel0.xml
					// and channel2.xml, named "Ch.0" and "Ch.2".
					FileInfo[] files = di.GetFiles("channel*.xml");

					for (int i = 0; i < ((NsAuthor)this.MdiParent).maxChannel; i++)
					{
						string name = "channel" + i.ToString() + ".xml";
						bool exist = false;

						foreach (FileInfo f in files)
						{
							if (String.Compare(f.Name, name, true) == 0)
							{
								exist = true;
								break;
							}
						}
						if (!exist)
						{
							CreateMinimumChannelFile(i.ToString(), name, "Ch." + i.ToString());
						}
					}
				}

				// If an old single channel.xml exists when channel0.xml is first created, its
				// schedules are copied into channel0.xml once; later opens keep channel0.xml's own
				// edits. channel.xml itself is skipped when tabs are added below.
				string channel = Path.Combine(channelDir, "channel.xml");
				// The channel.xml entries replace channel0.xml's channel list, while channel0's
				// own id, name and file name are kept for the save.
				if (channel0Created && File.Exists(channel))
				{
					ChannelInfo chInfo = new ChannelInfo();
					chInfo.removingDuration = this.config.BasicSpec.RemovingDuration;
					if (chInfo.GetFromXml(channel))
					{
						ChannelInfo ch0Info = new ChannelInfo();
						ch0Info.removingDuration = this.config.BasicSpec.RemovingDuration;
						if (ch0Info.GetFromXml(channel0))
						{
							ch0Info.channel = chInfo.channel;
							SaveChannel(ch0Info);
						}
					}
				}
				// The pattern "channel*.xml" also matches channel.xml, since the wildcard can
				// match nothing, and every file is loaded whether or not GetFromXml succeeds.
				FileInfo[] afiles = di.GetFiles("channel*.xml");
				List<ChannelInfo> channels = new List<ChannelInfo>();
				foreach (FileInfo f in afiles)
				{
					ChannelInfo chInfo = new ChannelInfo(); 
					chInfo.removingDuration = this.config.BasicSpec.RemovingDuration;
					chInfo.GetFromXml(f.FullName);
					channels.Add(chInfo);
				}
				// チャンネルIDでソートする
				channels.Sort(ChannelInfo.CompareById);
				// Files are sorted by channel id rather than by directory order, so tabs appear in
				// id order.
				int index = 0;
				foreach (ChannelInfo chInfo in channels)
				{
					// channel.xml is left out here because its content was already migrated into
					// channel0.xml.
					if (String.Compare(chInfo.channelFile, "channel.xml", true) != 0)
					{
						AddChannel(chInfo.channelName, chInfo.channelFilePath, "default");
						++index;
					}

				}
			}
			#endregion
			else
			{
				string file = Path.Combine(this._channelDirectory, "channel.xml");
				// スケジュールファイルがなければ作成する
				if (!File.Exists(file))
				{
					CreateMinimumChannelFile();
				}
				AddChannel("基本", file, "default");
			}
		}

		// スケジュールファイルがなければ作成する
		private void CreateMinimumChannelFile()
		{
			ChannelInfo cInfo = new ChannelInfo();
			cInfo.removingDuration = this.config.BasicSpec.RemovingDuration;
			cInfo.channelFile = "channel.xml";
			cInfo.channelName = "基本";
			cInfo.channelId = "";

			ChannelInfo cnInfo = new ChannelInfo();
			cnInfo.removingDuration = this.config.BasicSpec.RemovingDuration;
			cnInfo.info.dateType = "default";
			cnInfo.info.defaultStage = "";

			cInfo.channel.Add(cnInfo);

			SaveChannel(cInfo);
		}


		/// <summary>
		/// Writes a file for one numbered channel holding a single empty "default" date entry. The
		/// file name is joined to the channel directory by SaveChannel, because channelFilePath is
		/// not set.
		/// </summary>
		private void CreateMinimumChannelFile(string channelId, string fileName, string channelName)
		{
			ChannelInfo cInfo = new ChannelInfo();
			cInfo.removingDuration = this.config.BasicSpec.RemovingDuration;
			cInfo.channelId = channelId;
			cInfo.channelFile = fileName;
			cInfo.channelName = channelName;

			ChannelInfo cnInfo = new ChannelInfo();
			cnInfo.removingDuration = this.config.BasicSpec.RemovingDuration;
			cnInfo.info.dateType = "default";
			cnInfo.info.defaultStage = "";

			cInfo.channel.Add(cnInfo);

			SaveChannel(cInfo);
		}
		#endregion

		/// <summary>
		/// Switches the tab at channelIndex to the entry for dateType, matched case-insensitively,
		/// and returns whether that entry exists. When it is found, the tab shares the stored info
		/// and schedule objects rather than copying them, so later edits and saves act on the same
		/// data. The label, panel highlights, buttons, the default-stage checkbox and the tab menu
		/// items are all updated to match.
		/// </summary>
		private bool SetCurrentSchedule(string dateType, int channelIndex)
		{
			ChannelInfo currentChannel = (ChannelInfo)channel[channelIndex];
			ArrayList currentScd = currentChannel.schedule;
			ScheduleInfo currentSbg = (ScheduleInfo)scdBackGround[channelIndex];
			PictureBox currentPbox = currentChannel.pictBox;
			bool existScd = false;

			ChannelInfo c = (ChannelInfo)allChannels[channelIndex];
			foreach(ChannelInfo ci in c.channel)
			{
				if(String.Compare(ci.info.dateType, dateType, true) == 0)
				{
					currentChannel.info = ci.info;
					currentChannel.schedule = ci.schedule;
					existScd = true;
					break;
				}
			}

			selectablePanel_Default.Selected = false;
			selectablePanel_Date.Selected = false;
			selectablePanel_WeekDay.Selected = false;

			if(existScd)
			{
				bool isWeekDay = IsDateTypeWeekDay(currentChannel.info.dateType);
				button_NewSchedule.Enabled = false;
				button_NewSchedule.BackColor = Color.Gray;
				currentChannel.pictBox.Enabled = true;
				// The default schedule cannot be removed, so the remove button is disabled only
				// for it.
				if(currentChannel.info.dateType == "default")
				{
					currentChannel.label.Text = "デフォルトのスケジュール";
					selectablePanel_Default.Selected = true;
					button_RemoveSchedule.Enabled = false;

				}
				else if(isWeekDay)
				{
					Weekday.Days day = Weekday.GetDay(currentChannel.info.dateType);
					string japaneseName = Weekday.GetJapaneseNameLong(day);
					currentChannel.label.Text = japaneseName + "のスケジュール";
					selectablePanel_WeekDay.Selected = true;
					button_RemoveSchedule.Enabled = true;
				}
				else
				{
					// A date key of the form yyyy-mm-dd is split on '-' and shown as year, month
					// and day joined with the kanji markers; this branch expects exactly three
					// parts.
					char[] delimiter = {'-'};
					string t = currentChannel.info.dateType;
					string[] array_dateType = t.Split(delimiter);
					t = array_dateType[0] + "年" + array_dateType[1] + "月" + array_dateType[2] + "日";
					currentChannel.label.Text = t + "のスケジュール";
					selectablePanel_Date.Selected = true;
					button_RemoveSchedule.Enabled = true;
				}
			}
			else
			{
				button_NewSchedule.Enabled = true;
				button_NewSchedule.BackColor = Color.DarkSeaGreen;
				string label = "";

				// The pattern is not anchored, so any string that contains a yyyy-mm-dd run counts
				// as a date.
				Regex regex = new Regex(@"\d\d\d\d-\d\d-\d\d", RegexOptions.IgnoreCase);
				Match match = regex.Match(dateType);

				if(match.Success)
				{
					char[] delimiter = {'-'};
					string[] array_dateType = dateType.Split(delimiter);
					label = array_dateType[0] + "年" + array_dateType[1] + "月" + array_dateType[2] + "日";
					selectablePanel_Date.Selected = true;
				}
				else if(Weekday.GetDay(dateType) != Weekday.Days.UNDEFINED)
				{
					label = Weekday.GetJapaneseNameLong(Weekday.GetDay(dateType));
					selectablePanel_WeekDay.Selected = true;
				}
				else
				{
					label = dateType;
				}

				currentChannel.label.Text = label + "のスケジュール - なし -";
				currentChannel.pictBox.Enabled = false;

				// With no matching entry, the tab drops its schedule list and gets a fresh Info.
				// The picture box is disabled, so nothing is drawn or edited until a new schedule
				// is created.
				currentChannel.schedule = null;
				currentChannel.info = null;
				currentChannel.info = new ChannelInfo.Info();

				// "MultiSelect" comes from range selections such as SelectScheduleOfWeek. It falls
				// through to the plain-label case above, and its text is then replaced here, with
				// new-schedule creation disabled.
				if(label == "MultiSelect")
				{
					currentChannel.label.Text = "複数の日付が選択されています";
					button_NewSchedule.Enabled = false;
					button_NewSchedule.BackColor = Color.Gray;
					selectablePanel_Date.Selected = true;
				}
			}

			currentChannel.label.Refresh();
			currentPbox.Refresh();
			selectablePanel_WeekDay.Refresh();
			selectablePanel_Date.Refresh();

			// A null check is needed as well as the empty check, because the fresh Info made above
			// may not set defaultStage.
			if(currentChannel.info.defaultStage == null || currentChannel.info.defaultStage == "")
			{
				checkBox_defaultStage.Checked = false;
			}
			else
			{
				checkBox_defaultStage.Checked = true;
			}
			panel_defaultStage.Refresh();
			checkBox_defaultStage.Refresh();
			label_StageFile.Text = "";
			label_StageFile.Refresh();

			// The first tab (index 0) can never be deleted or moved, so its delete and move
			// commands are disabled both here and in the parent window's menu.
			if(channelIndex < 1)
			{
				button_DeleteChannel.Enabled = false;
				menuItem_Tab_Delete.Enabled = false;
				menuItem_Tab_Move.Enabled = false;
				((NsAuthor)MdiParent).menuItem_scDeleteChannel.Enabled = false;
				((NsAuthor)MdiParent).menuItem_scMoveChannel.Enabled = false;
			}
			else
			{
				button_DeleteChannel.Enabled = true;
				menuItem_Tab_Delete.Enabled = true;
				menuItem_Tab_Move.Enabled = true;
				((NsAuthor)MdiParent).menuItem_scDeleteChannel.Enabled = true;
				((NsAuthor)MdiParent).menuItem_scMoveChannel.Enabled = true;
			}

			return existScd;
		}

		private bool IsDateTypeWeekDay(string dateType)
		{
			if(Weekday.GetDay(dateType) == Weekday.Days.UNDEFINED)
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// Accepts any drop effect and turns on the blue frame flag that the Paint handler checks.
		/// </summary>
		private void panel_defaultStage_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Effect = DragDropEffects.All;
			panelDefaultStageDndFlag = true;
			panel_defaultStage.Refresh();
		}

		/// <summary>
		/// Fills the panel with its back colour, insets the size by 3 pixels so the frame fits
		/// inside, draws the frame while a drag hovers, and then draws the selected tab's default
		/// stage name at y = 4.
		/// </summary>
		private void panel_defaultStage_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Color color;
			Color dragFrameColor = Color.Blue;

			//位置計算
			int px = 0,
				py = 0,
				w = panel_defaultStage.Width - 3,
				h = panel_defaultStage.Height - 3;

			Rectangle r = new Rectangle(px, py, w, h);

			//形の描画
			color = panel_defaultStage.BackColor;
			Brush brush = new SolidBrush(color);
			g.FillRectangle(brush, r);
			brush.Dispose();

			if(panelDefaultStageDndFlag)
			{
				Pen pen = new Pen(dragFrameColor);
				g.DrawRectangle(pen, r);
				pen.Dispose();
			}

			// スケジュールタブ切り替え時にスケジュールのタブ毎の
			// デフォルトステージを表示できるように変更
			string defaultStage = 
				((ChannelInfo)channel[this.tabControl1.SelectedIndex]).info.defaultStage;

			//文字列の描画
			if(defaultStage != "")
			{
				Font font = new Font("MS UI Gothic", (float)(9.0));
				brush = new SolidBrush(Color.Black);
				g.DrawString(defaultStage, font, brush , 0.0f, 4.0f);
				font.Dispose();
				brush.Dispose();
			}
		}


		private void panel_defaultStage_DragLeave(object sender, System.EventArgs e)
		{
			panelDefaultStageDndFlag = false;
			panel_defaultStage.Refresh();
		}

		/// <summary>
		/// Only Unicode text is taken as a stage name, and it is stored on the selected tab's info.
		/// The frame flag is cleared whether or not text was present.
		/// </summary>
		private void panel_defaultStage_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			IDataObject data = e.Data;
			string str = "";

			if(data.GetDataPresent(DataFormats.UnicodeText))
			{
				str = (string)(data.GetData(DataFormats.UnicodeText));

				//ドラッグドロップ時に保存されるデフォルトステージを各タブに保存
				((ChannelInfo)channel[this.tabControl1.SelectedIndex]).info.defaultStage = str;
			}

			panelDefaultStageDndFlag = false;
			panel_defaultStage.Refresh();

			checkBox_defaultStage.Checked = true;
		}

		/// <summary>
		/// Checked has already been toggled when Click fires. Unticking clears the tab's default
		/// stage. Ticking only shows a hint and untick again, so the box becomes ticked only
		/// through a drop on the panel.
		/// </summary>
		private void checkBox_defaultStage_Click(object sender, System.EventArgs e)
		{
			if(checkBox_defaultStage.Checked == false)
			{
				((ChannelInfo)channel[this.tabControl1.SelectedIndex]).info.defaultStage = "";
				panel_defaultStage.Refresh();
			}
			else
			{
				MessageBox.Show(
					"デフォルトのステージとして使用するステージを上のリストから" +
					"ドラッグ＆ドロップしてください。",
					"デフォルトのステージ指定",
					MessageBoxButtons.OK, 
					MessageBoxIcon.Information);

				checkBox_defaultStage.Checked = false;
			}
		}

		private void buttonUpload_Click(object sender, System.EventArgs e)
		{
			Upload();
		}

		/// <summary>
		/// Unsaved changes must be saved before uploading; answering No cancels the upload.
		/// Scheduler-only mode opens its own modal dialog and returns. Otherwise the upload dialog
		/// is shown modally with this window as owner and disposed afterwards.
		/// </summary>
		internal void Upload() 
		{
			if(IsChangedSchedule())
			{
				string caption = "アップロード前の確認";
				string message = "スケジュールは変更されています。\r\n" +
							"アップロードの前にはスケジュールを保存する必要があります。\r\n" +
							"スケジュールを保存しますか？";

				DialogResult result = 
					MessageBox.Show(message, caption, 
										MessageBoxButtons.YesNo, 
										MessageBoxIcon.Question);

				if(result == DialogResult.No)
				{
					return;
				}

				SaveChannel();
			}

			NsAuthor main = (NsAuthor)this.MdiParent; 
			if (main.IsSchedulerOnlyMode() ) 
			{ 
				MelnotixUploaderDialog f = new MelnotixUploaderDialog(); 
				f.ShowDialog(this); 
				return; 
			} 

			UploadProcess dialog = new UploadProcess();

			dialog.Owner = this;
			dialog.ShowDialog();
			dialog.Dispose();
		}

		private void ScheduleWindow_Activated(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Works out which Edit menu commands apply. Cut, Copy and Delete need at least one
		/// selected slot. Paste needs ScheduleInfo data on the clipboard and a mouse-up point that
		/// is not over a slot. SelectAll is offered unless every slot is already selected, so an
		/// empty list disables it. Undo needs a pending undo record.
		/// </summary>
		internal EditMenuStatus GetEditMenuStatus()
		{
			EditMenuStatus eStatus = new EditMenuStatus();

			if (!editMenuEnabled)
			{
				eStatus.Copy = false;
				eStatus.Cut = false;
				eStatus.Delete = false;
				eStatus.Paste = false;
				eStatus.SelectAll = false;
				eStatus.Undo = false;

				return eStatus;
			}

			ArrayList scd = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).schedule;

			bool cursorOnSchedule = false;
			int selectedScd = 0;

			//Cut/Copy/Deleteの設定
			foreach(ScheduleInfo s in scd)
			{
				// A slot counts as selected when its Status is odd, meaning the lowest flag bit is
				// set; SelectAllSchedule sets it with the Selected flag.
				if((int)s.Status % 2 == 1)
				{
					selectedScd++;
				}
				if(s.InRect(this.cursorMouseUpPoint))
				{
					cursorOnSchedule = true;
				}
			}

			if(selectedScd > 0)
			{
				eStatus.Cut = true;
				eStatus.Copy = true;
				eStatus.Delete = true;
			}

			//Pasteの設定
			IDataObject data = Clipboard.GetDataObject() ?? new DataObject();
			if(data.GetDataPresent(typeof(ScheduleInfo).FullName))
			{
				eStatus.Paste = true;
				if(cursorOnSchedule)
				{
					eStatus.Paste = false;
				}
			}

			//SelectAllの設定
			if(selectedScd != scd.Count)
			{
				eStatus.SelectAll = true;
			}

			//Undoの設定
			if(undoInfo.Type != UndoInfo.ObjectTypes.Undefined)
			{
				eStatus.Undo = true;
			}

			return eStatus;
		}

		/// <summary>
		/// Records the current list as the undo target before removing the selected slots. Removal
		/// runs in a second pass because changing an ArrayList while a foreach is enumerating it
		/// throws.
		/// </summary>
		internal void DeleteSchedule()
		{
			PictureBox pc = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).pictBox;

			ArrayList scd = ((ChannelInfo)channel[tabControl1.SelectedIndex]).schedule;

			undoInfo = new UndoInfo();
			undoInfo.SetObject(UndoInfo.ObjectTypes.ArrayListObject ,((ChannelInfo)channel[tabControl1.SelectedIndex]).schedule);

			ArrayList deleteItems = new ArrayList();
			foreach(ScheduleInfo s  in scd)
			{
				if((int)s.Status % 2 == 1)
				{
					deleteItems.Add(s);
				}
			}
			foreach(ScheduleInfo s  in deleteItems)
			{
				scd.Remove(s);
			}
			DisableSelectedTimeControl();
			pc.Refresh();
		}

		internal void SelectAllSchedule()
		{
			// EditMenu = SELECT ALL (Ctrl ＋ A)
			ArrayList scd = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).schedule;
			foreach(ScheduleInfo s in scd)
			{
				s.Status = s.Status | ScheduleInfo.OperateStatus.Selected;
			}

			PictureBox pc = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).pictBox;
			pc.Refresh();
		}

		/// <summary>
		/// Puts clones of the selected slots on the clipboard as a ScheduleInfo array, under the
		/// type's full name as the format. The false flag means the data is not kept after the
		/// application exits.
		/// </summary>
		internal void CopySchedule()
		{
			// EditMenu = COPY (Ctrl ＋ C)
			ArrayList scd = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).schedule;
			ArrayList copied = new ArrayList();
			foreach(ScheduleInfo s in scd)
			{
				if(((int)s.Status % 2) == 1)
				{
					ScheduleInfo newScd = new ScheduleInfo();
					newScd = s.Clone();
					copied.Add(newScd);
				}
			}
			ScheduleInfo[] item = new ScheduleInfo[copied.Count];
			for(int i = 0;i < copied.Count; ++ i)
			{
				item[i] = (ScheduleInfo)copied[i];
			}
			DataObject data = new DataObject();
			data.SetData(typeof(ScheduleInfo).FullName, false, item);
			Clipboard.SetDataObject(data, false);
		}

		/// <summary>
		/// Copy must run before delete, because deletion removes the selected slots that copy
		/// reads.
		/// </summary>
		internal void CutSchedule()
		{
			// EditMenu = CUT (Ctrl ＋ X) 
			CopySchedule();
			DeleteSchedule();
		}

		/// <summary>
		/// Pastes the clipboard slots into the gap around the last mouse-up point, keeping their
		/// relative spacing. All existing slots are deselected first. If the clipboard span is
		/// longer than the gap, an error is shown and nothing is inserted.
		/// </summary>
		internal void PasteSchedule()
		{
			// EditMenu = PASTE (Ctrl ＋ V disable if can)
			ArrayList scd = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).schedule;
			foreach(ScheduleInfo s in scd)
			{
				s.Status = s.Status & (~ScheduleInfo.OperateStatus.Selected);
			}
			IDataObject data = Clipboard.GetDataObject() ?? new DataObject();
			if(!data.GetDataPresent(typeof(ScheduleInfo).FullName))
			{
				return;
			}
			ScheduleInfo sMiMax = new ScheduleInfo();
			ScheduleInfo[] curr = (ScheduleInfo[])data.GetData(typeof(ScheduleInfo).FullName);
			// The span starts from the extremes of a 1440-minute day and is narrowed to the
			// earliest start and latest end among the clipboard slots.
			sMiMax.StartLongMin = 1440;
			sMiMax.EndLongMin = 0;
			foreach(ScheduleInfo c in curr)
			{
				if(sMiMax.StartLongMin > c.StartLongMin)
				{
					sMiMax.StartLongMin = c.StartLongMin;
				}
				if(sMiMax.EndLongMin < c.EndLongMin)
				{
					sMiMax.EndLongMin = c.EndLongMin;
				}
			}
			int offsetY = (int)((ScheduleInfo)this.scdBackGround[tabControl1.SelectedIndex]).Y;
			Point scdPoint = this.cursorMouseUpPoint;
			// Subtracting the background's top Y turns the pixel position into minutes, one pixel
			// per minute.
			int cursorY = scdPoint.Y - offsetY;//カーソル位置を時刻に変換
			int beforeScd = -1, afterScd = -1, before = 0, after = 1440;
			bool trigger = false;
			int position = 0;
			// In list order, the last slot ending before the cursor sets before, and the first
			// slot starting after it sets after. Example: slots 60–120 and 300–400 with the cursor
			// at 200 give before 120, after 300 and a gap of 180.
			foreach(ScheduleInfo sd in scd)
			{
				if(cursorY > sd.EndLongMin)
				{
					beforeScd = position;
					before = ((ScheduleInfo)scd[beforeScd]).EndLongMin;//開始値はカーソルが含まれていない一番近い時刻
				}
				if(!trigger && cursorY < sd.StartLongMin)
				{
					afterScd = position;
					after = ((ScheduleInfo)scd[position]).StartLongMin;//終了値はカーソルが含まれている配置情報かその配置位置より大きいはじめの配置情報
					trigger = true;
				}
				position ++;
			}
			int dataLength = sMiMax.EndLongMin - sMiMax.StartLongMin;//挿入するデータの長さ
			if(dataLength > (after - before))
			{
				string title = "NextScreen Editor";
				string message = "スケジュールを貼り付ける領域が足りません。";
				MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The paste is shifted up when it would run past after. Example: a gap ending at 300,
			// a span of 60 and the cursor at 260 moves the start to 240.
			if(cursorY + dataLength > after)//カーソルを起点とした場合、終値がはみ出るようなら・・・
			{
				cursorY = after - dataLength;//終値に終値-挿入するデータの長さを代入
			}
			// Every clipboard slot moves by the same amount, so their spacing is kept. With the
			// cursor at 200 and curr[0] starting at 30, dif is 170, and a 30–90 slot becomes
			// 200–260.
			int dif = cursorY - curr[0].StartLongMin; //カーソルY値と複製した配置情報との開始値の差
			foreach(ScheduleInfo pData in curr)
			{
				pData.StartLongMin += dif;
				pData.EndLongMin += dif;			
				pData.Y += dif;　//添付情報の場所を変更
			}
			// Inserting before the first later slot keeps the list in time order; with no later
			// slot, the items go at the end.
			if(afterScd == -1)
			{

				scd.AddRange(curr); //後ろにスケジュールが無い場合は末尾に追加

			}
			else
			{
				scd.InsertRange(afterScd, curr); //それ以外の場合
			}
			PictureBox pc = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).pictBox;
			pc.Refresh();
		}

		/// <summary>
		/// Everything starts disabled. A right-click on a selected slot enables cut, copy, delete
		/// and cancel and stops there. Otherwise paste and cancel are enabled when ScheduleInfo
		/// data is on the clipboard.
		/// </summary>
		private void contextMenu_scdObj_Popup(object sender, System.EventArgs e)
		{
			menuItem_Cut.Enabled = false;
			menuItem_Copy.Enabled = false;
			menuItem_Paste.Enabled = false;

			menuItem_Delete.Enabled = false;
			menuItem_Cancel.Enabled = false;

			//右クリック地点が選択されていればCUT、COPY
			PictureBox pc = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).pictBox;
			// The screen cursor position is turned into picture box coordinates so it can be
			// compared with slot rectangles.
			Point cMousePoint = pc.PointToClient(Cursor.Position);
			ArrayList scd = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).schedule;

			foreach(ScheduleInfo s in scd)
			{
				if(s.InRect(cMousePoint) && (int)s.Status % 2 == 1)
				{
					menuItem_Cut.Enabled = true;
					menuItem_Copy.Enabled = true;
					menuItem_Paste.Enabled = false;

					menuItem_Delete.Enabled = true;
					menuItem_Cancel.Enabled = true;
					return;
				}
			}

			//クリップボードにデータがあればPASTE
			IDataObject data = Clipboard.GetDataObject() ?? new DataObject();
			if(data.GetDataPresent(typeof(ScheduleInfo).FullName))
			{
				menuItem_Paste.Enabled = true;
				menuItem_Cancel.Enabled = true;
			}

		}

		private void menuItem_Copy_Click(object sender, System.EventArgs e)
		{
			CopySchedule();
		}

		private void menuItem_Cut_Click(object sender, System.EventArgs e)
		{
			CutSchedule();
		}

		private void menuItem_Paste_Click(object sender, System.EventArgs e)
		{
			PasteSchedule();
		}

		private void menuItem_Delete_Click(object sender, System.EventArgs e)
		{
			DeleteSchedule();
		}

		/// <summary>
		/// The flag makes GetEditMenuStatus report every command as disabled, and the parent
		/// window's edit menu is switched to match.
		/// </summary>
		private void DisableEditMenu()
		{
			editMenuEnabled = false;
			((NsAuthor)MdiParent).scDisableEditMenu();
		}

		private void ActiveEditMenu()
		{
			editMenuEnabled = true;
			((NsAuthor)MdiParent).scActiveEditMenu();
		}

		#region Undo処理
		/// <summary>
		/// Only schedule-list undo records are handled; any other type does nothing.
		/// </summary>
		internal void Undo()
		{
			switch(undoInfo.Type)
			{
				case UndoInfo.ObjectTypes.ArrayListObject:
					UndoScheduleInfo();
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Swaps the current list with the saved one. The current list becomes the new undo record,
		/// so a second Undo brings it back.
		/// </summary>
		private void UndoScheduleInfo()
		{
			ArrayList scd = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).schedule;

			//作業中の予定をUNDO情報に一時退避
			UndoInfo currentUndoInfo = new UndoInfo();
			currentUndoInfo.SetObject(UndoInfo.ObjectTypes.ArrayListObject ,((ChannelInfo)channel[tabControl1.SelectedIndex]).schedule);

			//UNDO
			((ChannelInfo)channel[this.tabControl1.SelectedIndex]).schedule = (ArrayList)undoInfo.PreservedObject;
			// 保存されるチャネルデータの方も戻す
			foreach(ChannelInfo ci in ((ChannelInfo)allChannels[this.tabControl1.SelectedIndex]).channel)
				if(ci.info == ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).info)
					ci.schedule = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).schedule;

			//UNDO情報の更新
			undoInfo = new UndoInfo();
			undoInfo = currentUndoInfo;

			PictureBox pc = ((ChannelInfo)channel[this.tabControl1.SelectedIndex]).pictBox;
			pc.Refresh();
		}
		#endregion

		/// <summary>
		/// Calendar paste is offered only when the clipboard holds data in the
		/// ChannelInfoSerializable format.
		/// </summary>
		private void contextMenu_MonthCalendar_Popup(object sender, System.EventArgs e)
		{
			//クリップボードにデータがあればPASTE
			IDataObject data = Clipboard.GetDataObject() ?? new DataObject();
			if(data.GetDataPresent(typeof(ChannelInfoSerializable).FullName))
			{
				menuItem_mcPaste.Enabled = true;
			}
			else
			{
				menuItem_mcPaste.Enabled = false;
			}
		}

		private void menuItem_mcCopy_Click(object sender, System.EventArgs e)
		{
			CopySelectedScheduleOfDays();
		}

		private void menuItem_mcPaste_Click(object sender, System.EventArgs e)
		{
			PasteScheduleOnCalendar();
		}

		private void menuItem_mcDelete_Click(object sender, System.EventArgs e)
		{
			DeleteScheduleOfDays();
		}

		private void menuItem_mcGoToToday_Click(object sender, System.EventArgs e)
		{
			ChangeScheduleToToday();
		}

		private void menuItem_mcSelectWeek_Click(object sender, System.EventArgs e)
		{
			SelectScheduleOfWeek();
		}

		/// <summary>
		/// Selects the Sunday-to-Saturday week around the calendar's selection start. DayOfWeek
		/// counts Sunday as 0, so for a Wednesday t is 3, giving 3 days back and 3 days forward.
		/// The maximum is set to 7 first so the seven-day range fits. The "MultiSelect" key shows
		/// the multiple-dates label, and copyType records a week copy.
		/// </summary>
		internal void SelectScheduleOfWeek()
		{
			DateTime now = this.monthCalendar1.SelectionStart;

			double t = (double)now.DayOfWeek;
			DateTime oneWeekAgo = now.AddDays(-t);
			DateTime nextWeek = now.AddDays(6 - t);

			//monthCalendar1.MaxSelectionCount取得できなかったので便宜的に設定しておく。
			this.monthCalendar1.MaxSelectionCount = 7;
			this.monthCalendar1.SetSelectionRange(oneWeekAgo, nextWeek);
			SetCurrentSchedule("MultiSelect", tabControl1.SelectedIndex);

			this.copyType = CopyType.Week;
		}

		private void menuItem_mcSelectMonth_Click(object sender, System.EventArgs e)
		{
			SelectScheduleOfMonth();
		}
	}

}
