/*
 * Property dialog for one flash timeline item. Before showing it, the caller sets TimeLineObj,
 * DataDirectoryPath and IsUseActiveX. Load copies show time, end detection and parameters into the
 * controls; OK writes them back into the same TimeLineObject and returns DialogResult.OK, while
 * Cancel leaves it unchanged. Parameter cells are edited through one EditParameterValueControl,
 * which is moved over the clicked cell.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// フラッシュのプレビューとプロパティ（表示時間、再生終了の検出、プレーヤーに渡すパラメータ）。
	/// Shockwave Flash プレーヤーはここでは使えないため、その絵の場所には無地のパネルを置く。
	/// </summary>
	public class FlashPreview : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_FileName;
		private System.Windows.Forms.TextBox textBox_FileName;
		private System.Windows.Forms.Panel panel_Player;
		private System.Windows.Forms.Label label_Time;
		private System.Windows.Forms.NumericUpDown numericUpDown_ShowTime;
		private System.Windows.Forms.Label label_Sec;
		private System.Windows.Forms.CheckBox checkBox_DetectPlaying;
		private System.Windows.Forms.Label label_Params;
		private System.Windows.Forms.ListView listView_Params;
		private System.Windows.Forms.ColumnHeader columnHeader_Name;
		private System.Windows.Forms.ColumnHeader columnHeader_Value;
		private System.Windows.Forms.Button button_AddParam;
		private System.Windows.Forms.Button button_RemoveParam;
		private System.Windows.Forms.Button button_Preview;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;
		private EditParameterValueControl editParameterValueControl;

		/// <summary>
		/// Stays false unless set, which leaves the Preview button enabled.
		/// </summary>
		private bool isUseActiveX = false;
		private string dataDirectoryPath = string.Empty;
		private TimeLineObject timeLineObj = null;
		/// <summary>
		/// The clamped value shown at load; OK compares against it so that a stored time outside
		/// the range is kept unless the user changes it.
		/// </summary>
		private decimal loadedShowTime;

		/// <summary>
		/// スクリーンのフラッシュプレーヤーが ActiveX 版なら、フォームの中で再生する（ここではパネル）。
		/// そうでなければ、プレビューはメディアプレーヤー（FdMediaPlayer）で行う。
		/// </summary>
		public bool IsUseActiveX
		{
			set { this.isUseActiveX = value; }
		}

		public string DataDirectoryPath
		{
			set { this.dataDirectoryPath = value; }
		}

		public TimeLineObject TimeLineObj
		{
			set { this.timeLineObj = value; }
		}

		public FlashPreview()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label_FileName = new System.Windows.Forms.Label();
			this.textBox_FileName = new System.Windows.Forms.TextBox();
			this.panel_Player = new System.Windows.Forms.Panel();
			this.label_Time = new System.Windows.Forms.Label();
			this.numericUpDown_ShowTime = new System.Windows.Forms.NumericUpDown();
			this.label_Sec = new System.Windows.Forms.Label();
			this.checkBox_DetectPlaying = new System.Windows.Forms.CheckBox();
			this.label_Params = new System.Windows.Forms.Label();
			this.listView_Params = new System.Windows.Forms.ListView();
			this.columnHeader_Name = new System.Windows.Forms.ColumnHeader();
			this.columnHeader_Value = new System.Windows.Forms.ColumnHeader();
			this.button_AddParam = new System.Windows.Forms.Button();
			this.button_RemoveParam = new System.Windows.Forms.Button();
			this.button_Preview = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.editParameterValueControl = new EditParameterValueControl();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ShowTime)).BeginInit();
			this.SuspendLayout();
			//
			// label_FileName
			//
			this.label_FileName.AutoSize = true;
			this.label_FileName.Location = new System.Drawing.Point(12, 15);
			this.label_FileName.Name = "label_FileName";
			this.label_FileName.Text = "ファイル名";
			//
			// textBox_FileName
			//
			this.textBox_FileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_FileName.Location = new System.Drawing.Point(80, 12);
			this.textBox_FileName.Name = "textBox_FileName";
			this.textBox_FileName.ReadOnly = true;
			this.textBox_FileName.Size = new System.Drawing.Size(460, 19);
			this.textBox_FileName.TabIndex = 0;
			//
			// panel_Player（Shockwave Flash プレーヤーの絵の代わり）
			//
			this.panel_Player.BackColor = System.Drawing.Color.Black;
			this.panel_Player.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_Player.Location = new System.Drawing.Point(12, 40);
			this.panel_Player.Name = "panel_Player";
			this.panel_Player.Size = new System.Drawing.Size(240, 180);
			this.panel_Player.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Player_Paint);
			//
			// label_Time
			//
			this.label_Time.AutoSize = true;
			this.label_Time.Location = new System.Drawing.Point(270, 42);
			this.label_Time.Name = "label_Time";
			this.label_Time.Text = "表示時間";
			//
			// numericUpDown_ShowTime
			//
			this.numericUpDown_ShowTime.DecimalPlaces = 1;
			this.numericUpDown_ShowTime.Location = new System.Drawing.Point(340, 40);
			this.numericUpDown_ShowTime.Maximum = new decimal(86400);
			this.numericUpDown_ShowTime.Minimum = new decimal(1);
			this.numericUpDown_ShowTime.Name = "numericUpDown_ShowTime";
			this.numericUpDown_ShowTime.Size = new System.Drawing.Size(64, 19);
			this.numericUpDown_ShowTime.TabIndex = 1;
			this.numericUpDown_ShowTime.Value = new decimal(5);
			//
			// label_Sec
			//
			this.label_Sec.AutoSize = true;
			this.label_Sec.Location = new System.Drawing.Point(410, 42);
			this.label_Sec.Name = "label_Sec";
			this.label_Sec.Text = "秒";
			//
			// checkBox_DetectPlaying
			//
			this.checkBox_DetectPlaying.AutoSize = true;
			this.checkBox_DetectPlaying.Location = new System.Drawing.Point(272, 66);
			this.checkBox_DetectPlaying.Name = "checkBox_DetectPlaying";
			this.checkBox_DetectPlaying.TabIndex = 2;
			this.checkBox_DetectPlaying.Text = "再生の終了を検出する";
			this.checkBox_DetectPlaying.CheckedChanged += new System.EventHandler(this.checkBox_DetectPlaying_CheckedChanged);
			//
			// label_Params
			//
			this.label_Params.AutoSize = true;
			this.label_Params.Location = new System.Drawing.Point(270, 96);
			this.label_Params.Name = "label_Params";
			this.label_Params.Text = "パラメータ";
			//
			// listView_Params
			//
			this.listView_Params.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.listView_Params.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader_Name,
			this.columnHeader_Value});
			this.listView_Params.FullRowSelect = true;
			this.listView_Params.GridLines = true;
			this.listView_Params.HideSelection = false;
			this.listView_Params.Location = new System.Drawing.Point(272, 114);
			this.listView_Params.MultiSelect = false;
			this.listView_Params.Name = "listView_Params";
			this.listView_Params.Size = new System.Drawing.Size(268, 106);
			this.listView_Params.TabIndex = 3;
			this.listView_Params.View = System.Windows.Forms.View.Details;
			this.listView_Params.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_Params_MouseUp);
			//
			// columnHeader_Name
			//
			this.columnHeader_Name.Text = "名前";
			this.columnHeader_Name.Width = 100;
			//
			// columnHeader_Value
			//
			this.columnHeader_Value.Text = "値";
			this.columnHeader_Value.Width = 160;
			//
			// button_AddParam
			//
			this.button_AddParam.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_AddParam.Location = new System.Drawing.Point(384, 226);
			this.button_AddParam.Name = "button_AddParam";
			this.button_AddParam.Size = new System.Drawing.Size(75, 23);
			this.button_AddParam.TabIndex = 4;
			this.button_AddParam.Text = "追加";
			this.button_AddParam.Click += new System.EventHandler(this.button_AddParam_Click);
			//
			// button_RemoveParam
			//
			this.button_RemoveParam.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_RemoveParam.Location = new System.Drawing.Point(465, 226);
			this.button_RemoveParam.Name = "button_RemoveParam";
			this.button_RemoveParam.Size = new System.Drawing.Size(75, 23);
			this.button_RemoveParam.TabIndex = 5;
			this.button_RemoveParam.Text = "削除";
			this.button_RemoveParam.Click += new System.EventHandler(this.button_RemoveParam_Click);
			//
			// button_Preview
			//
			this.button_Preview.Location = new System.Drawing.Point(12, 226);
			this.button_Preview.Name = "button_Preview";
			this.button_Preview.Size = new System.Drawing.Size(75, 23);
			this.button_Preview.TabIndex = 6;
			this.button_Preview.Text = "プレビュー";
			this.button_Preview.Click += new System.EventHandler(this.button_Preview_Click);
			//
			// button_OK
			//
			this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OK.Location = new System.Drawing.Point(384, 264);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 7;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			//
			// button_Cancel
			//
			this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(465, 264);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 8;
			this.button_Cancel.Text = "キャンセル";
			//
			// editParameterValueControl
			//
			this.editParameterValueControl.Name = "editParameterValueControl";
			this.editParameterValueControl.Visible = false;
			//
			// FlashPreview
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(552, 297);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Preview);
			this.Controls.Add(this.button_RemoveParam);
			this.Controls.Add(this.button_AddParam);
			this.Controls.Add(this.listView_Params);
			this.Controls.Add(this.label_Params);
			this.Controls.Add(this.checkBox_DetectPlaying);
			this.Controls.Add(this.label_Sec);
			this.Controls.Add(this.numericUpDown_ShowTime);
			this.Controls.Add(this.label_Time);
			this.Controls.Add(this.panel_Player);
			this.Controls.Add(this.textBox_FileName);
			this.Controls.Add(this.label_FileName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "FlashPreview";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "フラッシュのプロパティ";
			this.Load += new System.EventHandler(this.FlashPreview_Load);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ShowTime)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private string FilePath
		{
			// Path.Combine returns fileName alone when fileName is rooted.
			get { return Path.Combine(this.dataDirectoryPath, this.timeLineObj.fileName); }
		}

		private void FlashPreview_Load(object sender, EventArgs e)
		{
			if (this.timeLineObj == null)
			{
				// Without a timeline item there is nothing to edit, so the form closes before it
				// is shown.
				this.Close();
				return;
			}
			this.textBox_FileName.Text = this.timeLineObj.fileName;

			// 表示時間は入力欄の範囲に収める
			decimal showTime = (decimal)this.timeLineObj.showTime;
			// A stored 0.5 is shown as 1 and 100000 as 86400, the field's limits.
			showTime = Math.Max(this.numericUpDown_ShowTime.Minimum, Math.Min(this.numericUpDown_ShowTime.Maximum, showTime));
			this.numericUpDown_ShowTime.Value = showTime;
			this.loadedShowTime = showTime;
			this.checkBox_DetectPlaying.Checked = this.timeLineObj.detectPlaying;
			this.numericUpDown_ShowTime.Enabled = !this.timeLineObj.detectPlaying;

			// A null parameter list leaves the table empty.
			if (this.timeLineObj.parameters != null)
			{
				foreach (Parameter p in this.timeLineObj.parameters)
				{
					this.listView_Params.Items.Add(new ListViewItem(new string[] { p.Name, p.Value }));
				}
			}

			// ActiveX 版はフォームの中で再生する（パネルに再生中のファイルを示す）
			this.button_Preview.Enabled = !this.isUseActiveX;
		}

		private void panel_Player_Paint(object sender, PaintEventArgs e)
		{
			// Only the ActiveX case draws a file name; otherwise the panel stays plain black.
			if (!this.isUseActiveX || this.timeLineObj == null)
			{
				return;
			}
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			// Backslashes become '/' so the folder part is dropped whichever separator the stored
			// name uses; "media\a.swf" shows "a.swf".
			e.Graphics.DrawString(Path.GetFileName(this.timeLineObj.fileName.Replace('\\', '/')), this.Font, Brushes.White, this.panel_Player.ClientRectangle, sf);
		}

		private void checkBox_DetectPlaying_CheckedChanged(object sender, EventArgs e)
		{
			// 再生の終了を検出するときは、表示時間は使わない
			this.numericUpDown_ShowTime.Enabled = !this.checkBox_DetectPlaying.Checked;
		}

		/// <summary>
		/// クリックした欄（名前か値）の上に編集コントロールを置く
		/// </summary>
		private void listView_Params_MouseUp(object sender, MouseEventArgs e)
		{
			ListViewItem item = this.listView_Params.GetItemAt(e.X, e.Y);
			if (item == null)
			{
				return;
			}
			// The column is chosen by comparing the click's x with the name column's width; with a
			// width of 100, a click at x=120 edits the value.
			int column = (e.X < this.columnHeader_Name.Width) ? 0 : 1;
			EditParameter(item, column);
		}

		private void EditParameter(ListViewItem item, int column)
		{
			this.editParameterValueControl.Item = item;
			this.editParameterValueControl.SubItem = item.SubItems[column];
			this.editParameterValueControl.MovePositionOnItem();
			// 一覧の中に置いた部品は一覧の項目の下に隠れる（Mono）ので、同じ位置のままフォームの上に置き直す
			Point location = this.listView_Params.PointToScreen(this.editParameterValueControl.Location);
			this.Controls.Add(this.editParameterValueControl);
			// After the move, Location is relative to the form, so the screen point is converted
			// back.
			this.editParameterValueControl.Location = this.PointToClient(location);
			this.editParameterValueControl.Show();
			this.editParameterValueControl.BringToFront();
			this.editParameterValueControl.Edit();
		}

		private void button_AddParam_Click(object sender, EventArgs e)
		{
			ListViewItem item = this.listView_Params.Items.Add(new ListViewItem(new string[] { string.Empty, string.Empty }));
			item.Selected = true;
			// A new empty row is selected and its name cell opens for editing at once.
			EditParameter(item, 0);
		}

		private void button_RemoveParam_Click(object sender, EventArgs e)
		{
			// The editor is hidden first so it does not stay over a removed row.
			this.editParameterValueControl.Hide();
			foreach (ListViewItem item in this.listView_Params.SelectedItems)
			{
				this.listView_Params.Items.Remove(item);
			}
		}

		private void button_Preview_Click(object sender, EventArgs e)
		{
			((NsAuthor)this.Owner).LaunchFdMediaPlayer(this.FilePath, NsAuthor.FdMediaPlayerModes.Flash, this);
		}

		/// <summary>
		/// 入力をタイムラインの項目に書き戻す（ステージの保存で書き出される）
		/// </summary>
		private void button_OK_Click(object sender, EventArgs e)
		{
			if (this.editParameterValueControl.Visible)
			{
				// Applies a pending cell edit before the table is read below.
				this.editParameterValueControl.ApplyCurrentValue();
			}
			// 範囲に収めただけの値は書き戻さない
			if (this.numericUpDown_ShowTime.Value != this.loadedShowTime)
			{
				// With a stored 0.5 shown as 1, an unchanged field keeps 0.5, while choosing 3
				// writes 3.
				this.timeLineObj.showTime = (double)this.numericUpDown_ShowTime.Value;
			}
			this.timeLineObj.detectPlaying = this.checkBox_DetectPlaying.Checked;
			// The parameter list is replaced wholesale; names are trimmed and values are kept
			// exactly as typed.
			MediaParameters parameters = new MediaParameters();
			foreach (ListViewItem item in this.listView_Params.Items)
			{
				// 名前のない行は捨てる
				if (item.SubItems[0].Text.Trim().Length > 0)
				{
					parameters.Add(new Parameter(item.SubItems[0].Text.Trim(), item.SubItems[1].Text));
				}
			}
			this.timeLineObj.parameters = parameters;
			// The caller sees OK only through this path; Cancel gets its result from the button's
			// DialogResult.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
