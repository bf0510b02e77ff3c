/*
 * A dialog that edits one timeline folder entry in place: how long it is shown, and the type and
 * length of its entry and exit transitions. It also lists the media files found in that folder on
 * disk. The constructor stores the object and the data folder, and Load copies the stored values
 * into the controls and builds the file list. OK writes the control values back into the same
 * object and closes; Cancel closes without writing. Transition type strings map to combo positions
 * through two matching switch tables, and the combo change handlers enable or disable the duration
 * boxes. Pointer moves over the list ask the owning NsAuthor window to show or hide a thumbnail
 * preview.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// FolderPropertyForm の概要の説明です。
	/// </summary>
	public class FolderPropertyForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label_Name;
		private System.Windows.Forms.TextBox textBox_Name;
		/// <summary>
		/// Display time, from 1 to 86400 seconds with one decimal place, starting at 5.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDown_Image_Sec;
		private System.Windows.Forms.GroupBox groupBox_Transition;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Both transition duration boxes run from 0.1 to 10 seconds in steps of 0.5 and start at
		/// 1.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDown_TransOut_Sec;
		private System.Windows.Forms.ComboBox comboBox_TransOut_Type;
		private System.Windows.Forms.GroupBox groupBox_Trans_In;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label_TransIn_Sec;
		private System.Windows.Forms.NumericUpDown numericUpDown_TransIn_Sec;
		private System.Windows.Forms.ComboBox comboBox_TransIn_Type;
		private System.Windows.Forms.Label label_Time;
		private System.Windows.Forms.Label label_InFolderList;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;

		/// <summary>
		/// The object being edited. OK writes straight into it, so the caller sees changes through
		/// its own reference.
		/// </summary>
		private TimeLineObject _timeLineObject;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		/// <summary>
		/// Base folder. The folder whose files are listed is this path joined with the object's
		/// fileName.
		/// </summary>
		private string _dataFolder;

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。この内容をコード エディタで
		/// 変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderPropertyForm));
			this.label_Name = new System.Windows.Forms.Label();
			this.textBox_Name = new System.Windows.Forms.TextBox();
			this.numericUpDown_Image_Sec = new System.Windows.Forms.NumericUpDown();
			this.groupBox_Transition = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.numericUpDown_TransOut_Sec = new System.Windows.Forms.NumericUpDown();
			this.comboBox_TransOut_Type = new System.Windows.Forms.ComboBox();
			this.groupBox_Trans_In = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label_TransIn_Sec = new System.Windows.Forms.Label();
			this.numericUpDown_TransIn_Sec = new System.Windows.Forms.NumericUpDown();
			this.comboBox_TransIn_Type = new System.Windows.Forms.ComboBox();
			this.label_Time = new System.Windows.Forms.Label();
			this.label_InFolderList = new System.Windows.Forms.Label();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Image_Sec)).BeginInit();
			this.groupBox_Transition.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TransOut_Sec)).BeginInit();
			this.groupBox_Trans_In.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TransIn_Sec)).BeginInit();
			this.SuspendLayout();
			// 
			// label_Name
			// 
			this.label_Name.AutoSize = true;
			this.label_Name.Location = new System.Drawing.Point(13, 13);
			this.label_Name.Name = "label_Name";
			this.label_Name.Size = new System.Drawing.Size(52, 12);
			this.label_Name.TabIndex = 0;
			this.label_Name.Text = "フォルダ名";
			// 
			// textBox_Name
			// 
			this.textBox_Name.Location = new System.Drawing.Point(15, 28);
			this.textBox_Name.Name = "textBox_Name";
			this.textBox_Name.ReadOnly = true;
			this.textBox_Name.Size = new System.Drawing.Size(206, 19);
			this.textBox_Name.TabIndex = 1;
			this.textBox_Name.TabStop = false;
			// 
			// numericUpDown_Image_Sec
			// 
			this.numericUpDown_Image_Sec.DecimalPlaces = 1;
			this.numericUpDown_Image_Sec.Location = new System.Drawing.Point(21, 71);
			this.numericUpDown_Image_Sec.Maximum = new decimal(new int[] {
                86400,
                0,
                0,
                0});
			this.numericUpDown_Image_Sec.Minimum = new decimal(new int[] {
                1,
                0,
                0,
                0});
			this.numericUpDown_Image_Sec.Name = "numericUpDown_Image_Sec";
			this.numericUpDown_Image_Sec.Size = new System.Drawing.Size(64, 19);
			this.numericUpDown_Image_Sec.TabIndex = 4;
			this.numericUpDown_Image_Sec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDown_Image_Sec.Value = new decimal(new int[] {
                5,
                0,
                0,
                0});
			// 
			// groupBox_Transition
			// 
			this.groupBox_Transition.Controls.Add(this.groupBox1);
			this.groupBox_Transition.Controls.Add(this.groupBox_Trans_In);
			this.groupBox_Transition.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox_Transition.Location = new System.Drawing.Point(21, 97);
			this.groupBox_Transition.Name = "groupBox_Transition";
			this.groupBox_Transition.Size = new System.Drawing.Size(200, 176);
			this.groupBox_Transition.TabIndex = 6;
			this.groupBox_Transition.TabStop = false;
			this.groupBox_Transition.Text = "トランジッション";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.numericUpDown_TransOut_Sec);
			this.groupBox1.Controls.Add(this.comboBox_TransOut_Type);
			this.groupBox1.Location = new System.Drawing.Point(8, 96);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(184, 72);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "終了時";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(32, 16);
			this.label4.TabIndex = 5;
			this.label4.Text = "時間";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 22);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(32, 16);
			this.label5.TabIndex = 4;
			this.label5.Text = "種類";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(118, 49);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(25, 16);
			this.label6.TabIndex = 3;
			this.label6.Text = "秒";
			// 
			// numericUpDown_TransOut_Sec
			// 
			this.numericUpDown_TransOut_Sec.DecimalPlaces = 1;
			this.numericUpDown_TransOut_Sec.Increment = new decimal(new int[] {
                5,
                0,
                0,
                65536});
			this.numericUpDown_TransOut_Sec.Location = new System.Drawing.Point(48, 46);
			this.numericUpDown_TransOut_Sec.Maximum = new decimal(new int[] {
                10,
                0,
                0,
                0});
			this.numericUpDown_TransOut_Sec.Minimum = new decimal(new int[] {
                1,
                0,
                0,
                65536});
			this.numericUpDown_TransOut_Sec.Name = "numericUpDown_TransOut_Sec";
			this.numericUpDown_TransOut_Sec.Size = new System.Drawing.Size(64, 19);
			this.numericUpDown_TransOut_Sec.TabIndex = 5;
			this.numericUpDown_TransOut_Sec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDown_TransOut_Sec.Value = new decimal(new int[] {
                1,
                0,
                0,
                0});
			// 
			// comboBox_TransOut_Type
			// 
			this.comboBox_TransOut_Type.Items.AddRange(new object[] {
            "なし",
            "フェードアウト",
            "ブラインド（上）",
            "ブラインド（下）"});
			this.comboBox_TransOut_Type.Location = new System.Drawing.Point(48, 18);
			this.comboBox_TransOut_Type.Name = "comboBox_TransOut_Type";
			this.comboBox_TransOut_Type.Size = new System.Drawing.Size(121, 20);
			this.comboBox_TransOut_Type.TabIndex = 4;
			this.comboBox_TransOut_Type.Text = "なし";
			this.comboBox_TransOut_Type.SelectedIndexChanged += new System.EventHandler(this.comboBox_TransOut_Type_SelectedIndexChanged);
			// 
			// groupBox_Trans_In
			// 
			this.groupBox_Trans_In.Controls.Add(this.label3);
			this.groupBox_Trans_In.Controls.Add(this.label2);
			this.groupBox_Trans_In.Controls.Add(this.label_TransIn_Sec);
			this.groupBox_Trans_In.Controls.Add(this.numericUpDown_TransIn_Sec);
			this.groupBox_Trans_In.Controls.Add(this.comboBox_TransIn_Type);
			this.groupBox_Trans_In.Location = new System.Drawing.Point(8, 16);
			this.groupBox_Trans_In.Name = "groupBox_Trans_In";
			this.groupBox_Trans_In.Size = new System.Drawing.Size(184, 72);
			this.groupBox_Trans_In.TabIndex = 2;
			this.groupBox_Trans_In.TabStop = false;
			this.groupBox_Trans_In.Text = "開始時";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(32, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "時間";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 22);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(32, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "種類";
			// 
			// label_TransIn_Sec
			// 
			this.label_TransIn_Sec.Location = new System.Drawing.Point(118, 48);
			this.label_TransIn_Sec.Name = "label_TransIn_Sec";
			this.label_TransIn_Sec.Size = new System.Drawing.Size(25, 16);
			this.label_TransIn_Sec.TabIndex = 3;
			this.label_TransIn_Sec.Text = "秒";
			// 
			// numericUpDown_TransIn_Sec
			// 
			this.numericUpDown_TransIn_Sec.DecimalPlaces = 1;
			this.numericUpDown_TransIn_Sec.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.numericUpDown_TransIn_Sec.Increment = new decimal(new int[] {
                5,
                0,
                0,
                65536});
			this.numericUpDown_TransIn_Sec.Location = new System.Drawing.Point(48, 46);
			this.numericUpDown_TransIn_Sec.Maximum = new decimal(new int[] {
                10,
                0,
                0,
                0});
			this.numericUpDown_TransIn_Sec.Minimum = new decimal(new int[] {
                1,
                0,
                0,
                65536});
			this.numericUpDown_TransIn_Sec.Name = "numericUpDown_TransIn_Sec";
			this.numericUpDown_TransIn_Sec.Size = new System.Drawing.Size(64, 19);
			this.numericUpDown_TransIn_Sec.TabIndex = 3;
			this.numericUpDown_TransIn_Sec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDown_TransIn_Sec.Value = new decimal(new int[] {
                1,
                0,
                0,
                0});
			// 
			// comboBox_TransIn_Type
			// 
			this.comboBox_TransIn_Type.Items.AddRange(new object[] {
            "なし",
            "フェードイン",
            "ブラインド（上）",
            "ブラインド（下）",
            "カバー（左から右）"});
			this.comboBox_TransIn_Type.Location = new System.Drawing.Point(48, 18);
			this.comboBox_TransIn_Type.Name = "comboBox_TransIn_Type";
			this.comboBox_TransIn_Type.Size = new System.Drawing.Size(121, 20);
			this.comboBox_TransIn_Type.TabIndex = 2;
			this.comboBox_TransIn_Type.Text = "なし";
			this.comboBox_TransIn_Type.SelectedIndexChanged += new System.EventHandler(this.comboBox_TransIn_Type_SelectedIndexChanged);
			// 
			// label_Time
			// 
			this.label_Time.Location = new System.Drawing.Point(13, 57);
			this.label_Time.Name = "label_Time";
			this.label_Time.Size = new System.Drawing.Size(100, 16);
			this.label_Time.TabIndex = 5;
			this.label_Time.Text = "表示時間";
			// 
			// label_InFolderList
			// 
			this.label_InFolderList.AutoSize = true;
			this.label_InFolderList.Location = new System.Drawing.Point(245, 13);
			this.label_InFolderList.Name = "label_InFolderList";
			this.label_InFolderList.Size = new System.Drawing.Size(96, 12);
			this.label_InFolderList.TabIndex = 7;
			this.label_InFolderList.Text = "フォルダ内のファイル";
			// 
			// listView1
			// 
			this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView1.Location = new System.Drawing.Point(247, 28);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(293, 245);
			this.listView1.TabIndex = 8;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.MouseLeave += new System.EventHandler(this.listView1_MouseLeave);
			this.listView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseMove);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 263;
			// 
			// button_OK
			// 
			this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OK.Location = new System.Drawing.Point(384, 283);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 9;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(465, 283);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.button_Cancel.TabIndex = 10;
			this.button_Cancel.Text = "キャンセル";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// FolderPropertyForm
			// 
            this.AcceptButton = this.button_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(552, 318);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.label_InFolderList);
			this.Controls.Add(this.numericUpDown_Image_Sec);
			this.Controls.Add(this.groupBox_Transition);
			this.Controls.Add(this.label_Time);
			this.Controls.Add(this.textBox_Name);
			this.Controls.Add(this.label_Name);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FolderPropertyForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "フォルダのプロパティ";
			this.Load += new System.EventHandler(this.FolderPropertyForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Image_Sec)).EndInit();
			this.groupBox_Transition.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TransOut_Sec)).EndInit();
			this.groupBox_Trans_In.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TransIn_Sec)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// Replacing the object after Load does not refresh the controls, but OK writes into
		/// whichever object is current at that moment.
		/// </summary>
		public TimeLineObject TimeLineObject
		{
			set { _timeLineObject = value; }
			get { return _timeLineObject; }
		}
		public string DataFolder
		{
			set { _dataFolder = value; }
			get { return _dataFolder; }
		}
		public FolderPropertyForm(TimeLineObject obj,string dataFolder)
		{
			_timeLineObject = obj;
			_dataFolder = dataFolder;

			// The loop below reaches into the NumericUpDown child controls, so it can only run
			// after InitializeComponent has created them.
			InitializeComponent();
			// Mono は数値欄を上下ボタンの下まで広げ、右寄せの数字が隠れるため、数値欄をボタンの横に並べ直す
			foreach (Control updown in new Control[] { numericUpDown_Image_Sec, numericUpDown_TransOut_Sec, numericUpDown_TransIn_Sec }) updown.Controls[1].BringToFront();
		}

		/// <summary>
		/// このフォームが表示されたときに呼び出されます。
		/// </summary>
		private void FolderPropertyForm_Load(object sender, System.EventArgs e)
		{
			// With no object there is nothing to edit, so the form closes as soon as it loads.
			if( _timeLineObject == null )
			{
				this.Close();
				return;
			}

			//ラベルタイトル表示
			this.textBox_Name.Text = _timeLineObject.fileName;
		
			//値を編集画面へセット
			this.SetObjectValueToControls();

			//中のファイルを表示
			this.CreateFileList();
		}

		#region EditorValueToObject
		/// <summary>
		/// オブジェクトの値をコントロールに設定
		/// </summary>
		private void SetObjectValueToControls()
		{
			//弾く地させる
			decimal showtime = (decimal)_timeLineObject.showTime;
			// A NaN or infinite stored time makes the decimal cast throw OverflowException, and
			// nothing in this method catches it.
			decimal transInTime = (decimal)_timeLineObject.transInTime;
			decimal transOutTime = (decimal)_timeLineObject.transOutTime;

			//枠内に収める
			showtime		= numericUpDown_Image_Sec.Minimum > showtime ? numericUpDown_Image_Sec.Minimum : showtime;
			// Clamped into the box's 1–86400 range, so 0.5 becomes 1 and 90000 becomes 86400.
			// Assigning a Value outside Minimum or Maximum would throw.
			showtime		= numericUpDown_Image_Sec.Maximum < showtime ? numericUpDown_Image_Sec.Maximum : showtime;

			// Values under the 0.1 minimum become 1 second rather than 0.1, so 0.05 turns into
			// 1.0. Only the upper bound clamps to the control's limit.
			transInTime		= numericUpDown_TransIn_Sec.Minimum > transInTime ? 1 : transInTime;
			transInTime		= numericUpDown_TransIn_Sec.Maximum < transInTime ? numericUpDown_TransIn_Sec.Maximum : transInTime;

			transOutTime	= numericUpDown_TransOut_Sec.Minimum > transOutTime ? 1 : transOutTime;
			transOutTime	= numericUpDown_TransOut_Sec.Maximum < transOutTime ? numericUpDown_TransOut_Sec.Maximum : transOutTime;

			//セット
			numericUpDown_Image_Sec.Value		= showtime;
			// These assignments are safe only because of the clamping above. The Value setter
			// rejects anything outside the control's range.
			numericUpDown_TransIn_Sec.Value		= transInTime;
			numericUpDown_TransOut_Sec.Value	= transOutTime;

			//トランジション種類
			if( String.IsNullOrEmpty( _timeLineObject.transInType ) )
			{
				// With no type the combo index is never set, so the change handler does not run
				// and the box has to be disabled here.
				numericUpDown_TransIn_Sec.Enabled = false;
			}
			else
			{
				// Setting SelectedIndex fires SelectedIndexChanged, which enables or disables the
				// duration box. An unknown type maps to 0 and disables it. A type the list does not
				// hold leaves the combo unselected (-1) and the box enabled.
				int index = this.GetTransTypeToIndex( _timeLineObject.transInType );
				this.comboBox_TransIn_Type.SelectedIndex = index < this.comboBox_TransIn_Type.Items.Count ? index : -1;
			}

			if (String.IsNullOrEmpty(_timeLineObject.transOutType))
			{
				// Same handling as the entry transition, applied to the exit controls.
				numericUpDown_TransOut_Sec.Enabled = false;
			}
			else
			{
				int index = this.GetTransTypeToIndex( _timeLineObject.transOutType );
				// For example, "coverLeftToRight" maps to 4, but the exit list holds only indexes
				// 0–3, so the exit combo is left unselected.
				this.comboBox_TransOut_Type.SelectedIndex = index < this.comboBox_TransOut_Type.Items.Count ? index : -1;
			}
		}
		/// <summary>
		/// 値をオブジェクトに設定
		/// </summary>
		private void SetControlValueToObject()
		{
			// The catch swallows errors, and fields assigned before a failure keep their new
			// values.
			try
			{
				// The decimal values go back as doubles, so a stored 0.05 that loaded as 1 is
				// saved as 1.
				_timeLineObject.showTime = (double)this.numericUpDown_Image_Sec.Value;
				// Durations are saved even when their box is disabled.
				_timeLineObject.transInTime = (double)this.numericUpDown_TransIn_Sec.Value;
				_timeLineObject.transOutTime = (double)this.numericUpDown_TransOut_Sec.Value;

				// An unselected combo (index -1, a type the list does not hold) keeps the stored
				// type.
				if (comboBox_TransIn_Type.SelectedIndex != -1)
				{
					// Index 0 maps back to an empty string. On the next load that takes the
					// IsNullOrEmpty branch and the duration box starts disabled.
					_timeLineObject.transInType = this.GetTransIndexToType(comboBox_TransIn_Type.SelectedIndex);
				}
				if (comboBox_TransOut_Type.SelectedIndex != -1)
				{
					_timeLineObject.transOutType = this.GetTransIndexToType(comboBox_TransOut_Type.SelectedIndex);
				}
			}
			catch { }
		}

		private void CreateFileList()
		{
			// Failures here, such as a null folder path or an unreadable directory, are swallowed,
			// and the list keeps whatever it already held.
			try
			{
				//フォルダの中を見つける
				string targetFolder = System.IO.Path.Combine(_dataFolder, _timeLineObject.fileName);

				//処理
				DirectoryInfo d = new DirectoryInfo(targetFolder);
				// A missing folder leaves the list as it was.
				if (d.Exists)
				{
					//クリアリング
					this.listView1.Items.Clear();

					//ファイル一覧
					ListViewItem item;
					// Only files directly inside the folder are listed, not files in subfolders.
					// Files whose media type is reported as "none" are skipped.
					foreach (FileInfo f in d.GetFiles())
					{
						//素材タイプによって違う
						if (NsExtension.GetMediaType(f.Name) != "none")
						{
							// The item shows only the bare file name. The mouse-move handler
							// relies on this and joins it with fileName to build the preview path.
							item = new ListViewItem(f.Name);
							this.listView1.Items.Add(item);
						}
					}
				}

			}
			catch { }
		}
		#endregion

		//終了時
		private void button_OK_Click(object sender, System.EventArgs e)
		{
			//保存
			this.SetControlValueToObject();

			//閉じる
			this.Close();
		}

		//キャンセル
		private void button_Cancel_Click(object sender, System.EventArgs e)
		{
			//閉じる
			this.Close();
		}

		/// <summary>
		/// trans区分
		/// </summary>
		private int GetTransTypeToIndex(string type)
		{
			// Indexes follow the combo item order. The entry list has five items (0–4) and the
			// exit list has four (0–3), so the caller leaves the combo unselected for an index it
			// does not hold.
			int index = 0;
			// An empty string and any unrecognised string both give 0. "coverUpToDown" gives 5,
			// which neither combo holds, so both callers leave their combo unselected for it.
			switch (type) 
			{
				case "":
					index = 0;
					break;
				case "fade":
					index = 1;
					break;
				case "blindUp":
					index = 2;
					break;
				case "blindDown":
					index = 3;
					break;
				case "coverLeftToRight":
					index = 4;
					break;
				case "coverUpToDown":
					index = 5;
					break;
				default:
					index = 0;
					break;
			}
			return index;
		}

		/// <summary>
		/// This is the reverse of GetTransTypeToIndex, and indexes 0–5 round-trip exactly. Any
		/// other index gives an empty string.
		/// </summary>
		private string GetTransIndexToType(int index)
		{
			string type = "";

			switch (index)
			{
				case 0:
					type = "";
					break;
				case 1:
					type = "fade";
					break;
				case 2:
					type = "blindUp";
					break;
				case 3:
					type = "blindDown";
					break;
				case 4:
					type = "coverLeftToRight";
					break;
				case 5:
					type = "coverUpToDown";
					break;
				default:
					type = "";
					break;
			}

			return type;
		}

		private void comboBox_TransIn_Type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ComboBox cb = sender as ComboBox;
			if (cb == null)
			{ return; }

			// An index of -1 (nothing selected) falls into the default branch and enables the box.
			switch (cb.SelectedIndex)
			{
				case 0:	//なし
					this.numericUpDown_TransIn_Sec.Enabled = false;
					break;
				default:
					this.numericUpDown_TransIn_Sec.Enabled = true;
					break;
			}
		}

		private void comboBox_TransOut_Type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ComboBox cb = sender as ComboBox;
			if (cb == null)
			{ return; }

			switch (cb.SelectedIndex)
			{
				case 0:	//なし
					this.numericUpDown_TransOut_Sec.Enabled = false;
					break;
				default:
					this.numericUpDown_TransOut_Sec.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// Owner is cast to NsAuthor on every event, so this form has to be shown with an NsAuthor
		/// window as its owner.
		/// </summary>
		private void listView1_MouseLeave(object sender, System.EventArgs e)
		{
			((NsAuthor)this.Owner).HideThumbnailWindow();
		}

		private void listView1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ListView lv = sender as ListView;
			if (lv == null)
			{
				return;
			}

			// The hit test uses client coordinates. For each move over an item, the preview is
			// asked for again at the pointer's screen position. The path sent is fileName plus the
			// item text, for example "folderA" and "b.png", and it is not joined with _dataFolder
			// the way CreateFileList builds its path.
			ListViewItem item = lv.GetItemAt(e.X, e.Y);
			// When the pointer is over empty list space, any preview is hidden.
			if (item == null)
			{
				((NsAuthor)this.Owner).HideThumbnailWindow();
				return;
			}

			//画像素材のサムネイルを作成する
			string imgfilepath = System.IO.Path.Combine(_timeLineObject.fileName, item.Text);

			//スクリーンポイントに変更する
			Point pt = lv.PointToScreen(new Point(e.X, e.Y));

			((NsAuthor)this.Owner).ShowThumbnailWindow(imgfilepath, pt, -1, false);
		}
	}
}
