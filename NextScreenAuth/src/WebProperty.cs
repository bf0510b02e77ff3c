/*
 * Edits the display settings of one web item on the timeline in a tool-window dialog: display time
 * or unlimited, preload, position offset and zoom percent. The caller must set Owner and
 * timeLineObj before the form loads. On Load the dialog centers itself over the owner, reads the
 * data folder from AppConfig and copies the item's values into the controls. OK writes the
 * controls back to the item and closes, while Cancel and the title bar close without writing.
 * Preview opens MoviePreview or WebPreview depending on the owner's config, and Closing clears the
 * owner's webPropWinFlag on every path.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Security;
using System.Text.RegularExpressions;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// Load, GetURL and Preview share fileName and dataFolder, and SetValueToControls and
	/// SetWebDataToObject both work on timeLineObj.
	/// </summary>
	public class WebProperty : System.Windows.Forms.Form
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;
    /// <summary>
    /// Internal so the caller can assign it before showing. SetValueToControls reads it on Load,
    /// and SetWebDataToObject writes into it on OK.
    /// </summary>
    internal TimeLineObject timeLineObj;
    /// <summary>
    /// Stays null unless the designer adds components, which is why Dispose checks it.
    /// </summary>
    private System.ComponentModel.Container components = null;

		/// <summary>
		/// The reordering loop runs after InitializeComponent because the spinners exist only from
		/// then on.
		/// </summary>
		public WebProperty()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Mono は数値欄を上下ボタンの下まで広げ、右寄せの数字が隠れるため、数値欄をボタンの横に並べ直す
			foreach (Control updown in new Control[] { numericUpDown_ShowTime, numericUpDown_OffsetY, numericUpDown_OffsetX, numericUpDown_ZoomFactor }) updown.Controls[1].BringToFront();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on the Dispose() path, not when called from a
			// finalizer.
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
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容をコード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebProperty));
      this.button_OK = new System.Windows.Forms.Button();
      this.button_Cancel = new System.Windows.Forms.Button();
      this.panel_Header = new System.Windows.Forms.Panel();
      this.label_Header = new System.Windows.Forms.Label();
      this.button_Preview = new System.Windows.Forms.Button();
      this.label_URL = new System.Windows.Forms.Label();
      this.label_URL_Display = new System.Windows.Forms.Label();
      this.numericUpDown_ShowTime = new System.Windows.Forms.NumericUpDown();
      this.label_Sec = new System.Windows.Forms.Label();
      this.label_ShowTime = new System.Windows.Forms.Label();
      this.checkBox_InfTime = new System.Windows.Forms.CheckBox();
      this.groupBox_Offset = new System.Windows.Forms.GroupBox();
      this.label_OffsetY_px = new System.Windows.Forms.Label();
      this.label_OffsetY = new System.Windows.Forms.Label();
      this.numericUpDown_OffsetY = new System.Windows.Forms.NumericUpDown();
      this.label_OffsetX_px = new System.Windows.Forms.Label();
      this.label_OffsetX = new System.Windows.Forms.Label();
      this.numericUpDown_OffsetX = new System.Windows.Forms.NumericUpDown();
      this.checkBox_Preload = new System.Windows.Forms.CheckBox();
      this.numericUpDown_ZoomFactor = new System.Windows.Forms.NumericUpDown();
      this.label_ZoomFactor = new System.Windows.Forms.Label();
      this.label_Percent = new System.Windows.Forms.Label();
      this.panel_Header.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ShowTime)).BeginInit();
      this.groupBox_Offset.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_OffsetY)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_OffsetX)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ZoomFactor)).BeginInit();
      this.SuspendLayout();
      // 
      // button_OK
      // 
      this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.button_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.button_OK.Location = new System.Drawing.Point(244, 252);
      this.button_OK.Name = "button_OK";
      this.button_OK.Size = new System.Drawing.Size(75, 23);
      this.button_OK.TabIndex = 0;
      this.button_OK.Text = "OK";
      this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
      // 
      // button_Cancel
      // 
      this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.button_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.button_Cancel.Location = new System.Drawing.Point(325, 252);
      this.button_Cancel.Name = "button_Cancel";
      this.button_Cancel.Size = new System.Drawing.Size(75, 23);
      this.button_Cancel.TabIndex = 1;
      this.button_Cancel.Text = "キャンセル";
      this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
      // 
      // panel_Header
      // 
      this.panel_Header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.panel_Header.BackColor = System.Drawing.Color.White;
      this.panel_Header.Controls.Add(this.label_Header);
      this.panel_Header.Location = new System.Drawing.Point(0, 0);
      this.panel_Header.Name = "panel_Header";
      this.panel_Header.Size = new System.Drawing.Size(408, 24);
      this.panel_Header.TabIndex = 3;
      // 
      // label_Header
      // 
      this.label_Header.Location = new System.Drawing.Point(8, 8);
      this.label_Header.Name = "label_Header";
      this.label_Header.Size = new System.Drawing.Size(176, 16);
      this.label_Header.TabIndex = 3;
      this.label_Header.Text = "表示時間を設定してください。";
      // 
      // button_Preview
      // 
      this.button_Preview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.button_Preview.Location = new System.Drawing.Point(304, 73);
      this.button_Preview.Name = "button_Preview";
      this.button_Preview.Size = new System.Drawing.Size(96, 23);
      this.button_Preview.TabIndex = 2;
      this.button_Preview.Text = "プレビュー....";
      this.button_Preview.Click += new System.EventHandler(this.button_Preview_Click);
      // 
      // label_URL
      // 
      this.label_URL.Location = new System.Drawing.Point(8, 32);
      this.label_URL.Name = "label_URL";
      this.label_URL.Size = new System.Drawing.Size(224, 16);
      this.label_URL.TabIndex = 6;
      this.label_URL.Text = "URL （変更はライブラリで行ってください。）";
      // 
      // label_URL_Display
      // 
      this.label_URL_Display.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.label_URL_Display.BackColor = System.Drawing.Color.White;
      this.label_URL_Display.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.label_URL_Display.Location = new System.Drawing.Point(8, 48);
      this.label_URL_Display.Name = "label_URL_Display";
      this.label_URL_Display.Size = new System.Drawing.Size(392, 20);
      this.label_URL_Display.TabIndex = 11;
      this.label_URL_Display.Text = "http://";
      this.label_URL_Display.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // numericUpDown_ShowTime
      // 
      this.numericUpDown_ShowTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.numericUpDown_ShowTime.DecimalPlaces = 1;
      this.numericUpDown_ShowTime.Location = new System.Drawing.Point(64, 198);
      this.numericUpDown_ShowTime.Maximum = new decimal(new int[] {
            86400,
            0,
            0,
            0});
      this.numericUpDown_ShowTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numericUpDown_ShowTime.Name = "numericUpDown_ShowTime";
      this.numericUpDown_ShowTime.Size = new System.Drawing.Size(72, 19);
      this.numericUpDown_ShowTime.TabIndex = 6;
      this.numericUpDown_ShowTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.numericUpDown_ShowTime.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      // 
      // label_Sec
      // 
      this.label_Sec.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label_Sec.Location = new System.Drawing.Point(138, 202);
      this.label_Sec.Name = "label_Sec";
      this.label_Sec.Size = new System.Drawing.Size(16, 16);
      this.label_Sec.TabIndex = 8;
      this.label_Sec.Text = "秒";
      // 
      // label_ShowTime
      // 
      this.label_ShowTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label_ShowTime.Location = new System.Drawing.Point(8, 202);
      this.label_ShowTime.Name = "label_ShowTime";
      this.label_ShowTime.Size = new System.Drawing.Size(56, 16);
      this.label_ShowTime.TabIndex = 9;
      this.label_ShowTime.Text = "表示時間";
      // 
      // checkBox_InfTime
      // 
      this.checkBox_InfTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.checkBox_InfTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBox_InfTime.Location = new System.Drawing.Point(8, 170);
      this.checkBox_InfTime.Name = "checkBox_InfTime";
      this.checkBox_InfTime.Size = new System.Drawing.Size(328, 24);
      this.checkBox_InfTime.TabIndex = 5;
      this.checkBox_InfTime.Text = "表示を無期限にする（このコンテンツ以降は表示されません。）";
      this.checkBox_InfTime.CheckedChanged += new System.EventHandler(this.checkBox_InfTime_CheckedChanged);
      // 
      // groupBox_Offset
      // 
      this.groupBox_Offset.Controls.Add(this.label_OffsetY_px);
      this.groupBox_Offset.Controls.Add(this.label_OffsetY);
      this.groupBox_Offset.Controls.Add(this.numericUpDown_OffsetY);
      this.groupBox_Offset.Controls.Add(this.label_OffsetX_px);
      this.groupBox_Offset.Controls.Add(this.label_OffsetX);
      this.groupBox_Offset.Controls.Add(this.numericUpDown_OffsetX);
      this.groupBox_Offset.Location = new System.Drawing.Point(8, 101);
      this.groupBox_Offset.Name = "groupBox_Offset";
      this.groupBox_Offset.Size = new System.Drawing.Size(250, 51);
      this.groupBox_Offset.TabIndex = 4;
      this.groupBox_Offset.TabStop = false;
      this.groupBox_Offset.Text = "表示位置オフセット";
      // 
      // label_OffsetY_px
      // 
      this.label_OffsetY_px.AutoSize = true;
      this.label_OffsetY_px.Location = new System.Drawing.Point(231, 24);
      this.label_OffsetY_px.Name = "label_OffsetY_px";
      this.label_OffsetY_px.Size = new System.Drawing.Size(17, 12);
      this.label_OffsetY_px.TabIndex = 5;
      this.label_OffsetY_px.Text = "px";
      // 
      // label_OffsetY
      // 
      this.label_OffsetY.AutoSize = true;
      this.label_OffsetY.Location = new System.Drawing.Point(128, 24);
      this.label_OffsetY.Name = "label_OffsetY";
      this.label_OffsetY.Size = new System.Drawing.Size(41, 12);
      this.label_OffsetY.TabIndex = 4;
      this.label_OffsetY.Text = "下方向";
      // 
      // numericUpDown_OffsetY
      // 
      this.numericUpDown_OffsetY.ImeMode = System.Windows.Forms.ImeMode.Off;
      this.numericUpDown_OffsetY.Location = new System.Drawing.Point(169, 22);
      this.numericUpDown_OffsetY.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
      this.numericUpDown_OffsetY.Name = "numericUpDown_OffsetY";
      this.numericUpDown_OffsetY.Size = new System.Drawing.Size(60, 19);
      this.numericUpDown_OffsetY.TabIndex = 1;
      this.numericUpDown_OffsetY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // label_OffsetX_px
      // 
      this.label_OffsetX_px.AutoSize = true;
      this.label_OffsetX_px.Location = new System.Drawing.Point(107, 24);
      this.label_OffsetX_px.Name = "label_OffsetX_px";
      this.label_OffsetX_px.Size = new System.Drawing.Size(17, 12);
      this.label_OffsetX_px.TabIndex = 2;
      this.label_OffsetX_px.Text = "px";
      // 
      // label_OffsetX
      // 
      this.label_OffsetX.AutoSize = true;
      this.label_OffsetX.Location = new System.Drawing.Point(5, 24);
      this.label_OffsetX.Name = "label_OffsetX";
      this.label_OffsetX.Size = new System.Drawing.Size(41, 12);
      this.label_OffsetX.TabIndex = 1;
      this.label_OffsetX.Text = "右方向";
      // 
      // numericUpDown_OffsetX
      // 
      this.numericUpDown_OffsetX.ImeMode = System.Windows.Forms.ImeMode.Off;
      this.numericUpDown_OffsetX.Location = new System.Drawing.Point(46, 22);
      this.numericUpDown_OffsetX.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
      this.numericUpDown_OffsetX.Name = "numericUpDown_OffsetX";
      this.numericUpDown_OffsetX.Size = new System.Drawing.Size(60, 19);
      this.numericUpDown_OffsetX.TabIndex = 0;
      this.numericUpDown_OffsetX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // checkBox_Preload
      // 
      this.checkBox_Preload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.checkBox_Preload.AutoSize = true;
      this.checkBox_Preload.Location = new System.Drawing.Point(8, 225);
      this.checkBox_Preload.Name = "checkBox_Preload";
      this.checkBox_Preload.Size = new System.Drawing.Size(68, 16);
      this.checkBox_Preload.TabIndex = 7;
      this.checkBox_Preload.Text = "プリロード";
      this.checkBox_Preload.UseVisualStyleBackColor = true;
      // 
      // numericUpDown_ZoomFactor
      // 
      this.numericUpDown_ZoomFactor.Location = new System.Drawing.Point(79, 76);
      this.numericUpDown_ZoomFactor.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
      this.numericUpDown_ZoomFactor.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
      this.numericUpDown_ZoomFactor.Name = "numericUpDown_ZoomFactor";
      this.numericUpDown_ZoomFactor.Size = new System.Drawing.Size(48, 19);
      this.numericUpDown_ZoomFactor.TabIndex = 3;
      this.numericUpDown_ZoomFactor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.numericUpDown_ZoomFactor.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
      // 
      // label_ZoomFactor
      // 
      this.label_ZoomFactor.AutoSize = true;
      this.label_ZoomFactor.Location = new System.Drawing.Point(8, 78);
      this.label_ZoomFactor.Name = "label_ZoomFactor";
      this.label_ZoomFactor.Size = new System.Drawing.Size(65, 12);
      this.label_ZoomFactor.TabIndex = 13;
      this.label_ZoomFactor.Text = "拡大縮小率";
      // 
      // label_Percent
      // 
      this.label_Percent.AutoSize = true;
      this.label_Percent.Location = new System.Drawing.Point(133, 78);
      this.label_Percent.Name = "label_Percent";
      this.label_Percent.Size = new System.Drawing.Size(11, 12);
      this.label_Percent.TabIndex = 14;
      this.label_Percent.Text = "%";
      // 
      // WebProperty
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
      this.ClientSize = new System.Drawing.Size(408, 287);
      this.Controls.Add(this.label_Percent);
      this.Controls.Add(this.label_ZoomFactor);
      this.Controls.Add(this.numericUpDown_ZoomFactor);
      this.Controls.Add(this.checkBox_Preload);
      this.Controls.Add(this.groupBox_Offset);
      this.Controls.Add(this.label_URL_Display);
      this.Controls.Add(this.checkBox_InfTime);
      this.Controls.Add(this.label_ShowTime);
      this.Controls.Add(this.label_Sec);
      this.Controls.Add(this.numericUpDown_ShowTime);
      this.Controls.Add(this.label_URL);
      this.Controls.Add(this.button_Preview);
      this.Controls.Add(this.panel_Header);
      this.Controls.Add(this.button_Cancel);
      this.Controls.Add(this.button_OK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "WebProperty";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Web表示のプロパティ";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.WebProperty_Closing);
      this.Load += new System.EventHandler(this.EditWeb_Load);
      this.panel_Header.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ShowTime)).EndInit();
      this.groupBox_Offset.ResumeLayout(false);
      this.groupBox_Offset.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_OffsetY)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_OffsetX)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ZoomFactor)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

		/// <summary>
		/// Closing here skips SetWebDataToObject, but WebProperty_Closing still runs.
		/// </summary>
		private void button_Cancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Empty until SetValueToControls copies it from timeLineObj. GetURL and Preview both join
		/// it to dataFolder.
		/// </summary>
		private string fileName = "";
		/// <summary>
		/// Filled in EditWeb_Load from AppConfig.dataDir.
		/// </summary>
		private string dataFolder = "";
    private System.Windows.Forms.Panel panel_Header;
    private System.Windows.Forms.Label label_Header;
    private System.Windows.Forms.Button button_Preview;
    private System.Windows.Forms.Label label_URL;
    private System.Windows.Forms.NumericUpDown numericUpDown_ShowTime;
    private System.Windows.Forms.Label label_Sec;
    private System.Windows.Forms.Label label_ShowTime;
    private System.Windows.Forms.CheckBox checkBox_InfTime;
    private System.Windows.Forms.Label label_URL_Display;
		private void EditWeb_Load(object sender, System.EventArgs e)
		{
      // Center the dialog over the owner by hand, since StartPosition is Manual. Owner must be set
      // before showing; other handlers also cast it to NsAuthor.
      int px = (Owner.Width - this.Width) / 2 + Owner.Location.X;
      // For example, with an owner 800 wide at X 100 and a dialog 400 wide, px is (800 - 400) / 2
      // + 100 = 300.
      int py = (Owner.Height - this.Height) / 2 + Owner.Location.Y;
      this.Location = new Point(px, py);
      this.Refresh();

			// dataFolder has to be loaded before SetValueToControls, because GetURL builds its
			// file path from it.
			AppConfig appconfig = new AppConfig();
			appconfig.GetConfig();
			dataFolder = appconfig.dataDir;

			SetValueToControls();
		}
    #region プロパティ処理
		/// <summary>
		/// Copies timeLineObj into the controls. timeLineObj must be assigned before the form
		/// loads.
		/// </summary>
		private void SetValueToControls()
		{
      fileName = this.timeLineObj.fileName;
      // With an empty name GetURL is not called, and the label keeps its designer text.
      if (fileName != "")
			{
				this.label_URL_Display.Text = GetURL();
			}
			// A showTime of zero or below means unlimited display. The spinner keeps its default
			// and is disabled through CheckedChanged.
			if (this.timeLineObj.showTime <= 0)
			{
				this.checkBox_InfTime.Checked = true;
			}
			else
			{
				// If the box is already unchecked, no CheckedChanged is raised, so the
				// display-time controls keep their enabled designer state.
				checkBox_InfTime.Checked = false;
        // Unlike zoom, this value is not clamped. The spinner allows 1 to 86400 with one decimal,
        // so a showTime of 0.5 or above 86400 makes the Value setter throw.
        this.numericUpDown_ShowTime.Value = (decimal)timeLineObj.showTime;
			}

      this.checkBox_Preload.Checked = timeLineObj.preload;

      // Offsets are stored negated and shown as positive right/down values. For example, a stored
      // offsetX of -20 shows as 20. SetWebDataToObject negates them back.
      this.numericUpDown_OffsetX.Value = timeLineObj.offsetX * -1;
      // The spinners accept 0 to 99999, so only stored offsets from -99999 to 0 fit. A positive
      // stored offset such as 20 becomes -20, and the setter throws.
      this.numericUpDown_OffsetY.Value = timeLineObj.offsetY * -1;

      // zoomFactor is a ratio but the spinner shows a percent. Setting Value outside
      // Minimum..Maximum throws, so the value is clamped first. For example, 0.05 becomes 5, which
      // is raised to 10.
      decimal zoom = (decimal)(this.timeLineObj.zoomFactor * 100);
      zoom = (zoom < this.numericUpDown_ZoomFactor.Minimum) ? this.numericUpDown_ZoomFactor.Minimum : zoom;
      zoom = (zoom > this.numericUpDown_ZoomFactor.Maximum) ? this.numericUpDown_ZoomFactor.Maximum : zoom;
      this.numericUpDown_ZoomFactor.Value = zoom;
		}

		/// <summary>
		/// The object is updated before Close, so WebProperty_Closing runs after the write.
		/// </summary>
		private void button_OK_Click(object sender, System.EventArgs e)
		{
      decimal showtime = this.numericUpDown_ShowTime.Value;
			SetWebDataToObject();
			this.Close();
		}

		/// <summary>
		/// Any exception outside the browser branch is caught and ignored, so a failed preview just
		/// does nothing.
		/// </summary>
		private void button_Preview_Click(object sender, System.EventArgs e)
    {
      try
      {
        // The raw file path goes to MoviePreview, while WebPreview gets the URI derived from it.
        string path = dataFolder + System.IO.Path.DirectorySeparatorChar + fileName;
        string uriWithFrameInner = Utilities.GetUriFromInnerFrame(path);

        // Fallback size used when no screen matches the item's screenID.
        Size size = new Size(540, 320);
        // The first screen with a matching screenID wins, and its size replaces the fallback.
        foreach (ScreenObject so in ((NsAuthor)Owner).swh.screenObjects)
        {
          if (so.screenID == this.timeLineObj.screenID)
          {

            size = new Size(so.Width, so.Height);
            break;
          }
        }

        // Same sign flip as the stored offsets, so the preview gets the value that would be saved.
        Point offsetPoint = new Point((int)(numericUpDown_OffsetX.Value * (-1)),
                                      (int)(numericUpDown_OffsetY.Value * (-1)));

        // Percent back to ratio. For example, 150 becomes 1.5.
        double webZoomFactor = (double)numericUpDown_ZoomFactor.Value;
        webZoomFactor /= 100;
        // The owner's UseNewMultiScreen setting picks the preview. MoviePreview takes the path and
        // the zoom ratio, while WebPreview takes only the URI, size and offset.
        if (((NsAuthor)Owner).Config.BasicSpec.UseNewMultiScreen)
        {
          bool bUsePlatformPlayer = ((NsAuthor)Owner).Config.BasicSpec.UsePlatformPlayer;
          MoviePreview moviePreview = new MoviePreview(path, true, true,
                                    offsetPoint.X, offsetPoint.Y,
                                    this.Left, this.Top,
                                    size.Width, size.Height,
                                    bUsePlatformPlayer, webZoomFactor);

          moviePreview.ShowDialog(this);
          // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
          moviePreview.Dispose();
          // Brings this dialog back to the front after the modal preview closes.
          Activate();
        }
        // IEブラウザで表示
        else
        {
          // This inner catch reports any failure to create or show WebPreview, so that branch is
          // not swallowed silently by the outer catch.
          try
          {
            WebPreview wp = new WebPreview(uriWithFrameInner, size, offsetPoint);
            wp.ShowDialog(this);
          }
          catch
          {
            MessageBox.Show("Internet Explorerの起動に失敗しました。\n\n適切にインストールされているか確認してください。",
              "ブラウザーの起動失敗",
              MessageBoxButtons.OK,
              MessageBoxIcon.Hand);
          }
        }
      }
      catch
      {
      }
		}
		/// <summary>
		/// Writes the controls back to timeLineObj. It runs only on OK, so Cancel leaves the object
		/// untouched.
		/// </summary>
		private void SetWebDataToObject()
		{
      // When unlimited is checked, the spinner value is discarded.
      if (checkBox_InfTime.Checked)
      {
        // 0 is the unlimited marker that SetValueToControls recognizes.
        timeLineObj.showTime = 0;
      }
      else
      {
        // The spinner has one decimal place, so for example 2.5 is stored as 2.5 seconds.
        timeLineObj.showTime = (double)numericUpDown_ShowTime.Value;
      }
      this.timeLineObj.preload = this.checkBox_Preload.Checked;

      // The offset spinners have no decimal places, so the cast drops nothing. For example, 20 is
      // stored as -20.
      this.timeLineObj.offsetX = (int)(numericUpDown_OffsetX.Value * (-1));
      this.timeLineObj.offsetY = (int)(numericUpDown_OffsetY.Value * (-1));

      // The division is in decimal before the cast. For example, 125 gives 1.25.
      this.timeLineObj.zoomFactor = (double)(numericUpDown_ZoomFactor.Value / 100);
		}

		/// <summary>
		/// Returns the src of the first iframe in the item's file. If there is no match, the group
		/// value is empty. A missing or unreadable file throws here.
		/// </summary>
		private string GetURL()
		{
			// The whole file is read on every call, and it runs once per Load when fileName is
			// non-empty.
			string path = dataFolder + @"\" + this.fileName;
			StreamReader sr = new StreamReader(path);
			string contents = sr.ReadToEnd();
			sr.Close();
			// For example, <iframe src="page.html"> yields page.html. Only a double-quoted src
			// that comes straight after iframe and whitespace matches, so <iframe width="100"
			// src="page.html"> gives an empty result.
			Regex regex = new Regex(@"(?:iframe\s+src=""(?<1>[^""]*)"")",
				RegexOptions.IgnoreCase);
			Match m = regex.Match(contents);
			return m.Groups[1].Value;
		}

		/// <summary>
		/// The display-time controls are usable only when display is not unlimited.
		/// </summary>
		private void checkBox_InfTime_CheckedChanged(object sender, System.EventArgs e)
		{
			// This also fires when SetValueToControls sets Checked to true on Load, which disables
			// the spinner for unlimited items.
			if (checkBox_InfTime.Checked)
			{
				label_Sec.Enabled = false;
				label_ShowTime.Enabled = false;
				numericUpDown_ShowTime.Enabled = false;
			}
			else
			{
				label_Sec.Enabled = true;
				label_ShowTime.Enabled = true;
				numericUpDown_ShowTime.Enabled = true;
			}
		}
		#endregion

		/// <summary>
		/// Clears the owner's flag for this window and returns focus to the timeline on every close
		/// path, whether OK, Cancel or the title bar.
		/// </summary>
		private void WebProperty_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			((NsAuthor)Owner).webPropWinFlag = false;
			((NsAuthor)Owner).tlh.BringToFront();
		}

    private System.Windows.Forms.NumericUpDown numericUpDown_OffsetY;
    private System.Windows.Forms.Label label_OffsetX_px;
    private System.Windows.Forms.Label label_OffsetX;
    private System.Windows.Forms.NumericUpDown numericUpDown_OffsetX;
    private System.Windows.Forms.CheckBox checkBox_Preload;
    private System.Windows.Forms.GroupBox groupBox_Offset;
    private System.Windows.Forms.Label label_OffsetY_px;
    private System.Windows.Forms.Label label_OffsetY;
    private System.Windows.Forms.NumericUpDown numericUpDown_ZoomFactor;
    private System.Windows.Forms.Label label_ZoomFactor;
    private System.Windows.Forms.Label label_Percent;

    /// <summary>
    /// Maps a transition name to a list index. An empty or unknown name maps to 0, the same as no
    /// transition.
    /// </summary>
    private int GetTransTypeToIndex(string type)
    {
      int index = 0;
      // A null type has no matching case, falls to default and gives 0.
      switch (type)
      {
      case "" :
        index = 0;
        break;
      case "fade" :
        index = 1;
        break;
      case "coverLeftToRight" :
        index = 2;
        break;
      case "coverUpToDown" :
        index = 3;
        break;
      default :
        index = 0;
        break;
      }
      return index; 
    }

    /// <summary>
    /// Inverse of GetTransTypeToIndex. Any index outside 1..3 yields an empty string.
    /// </summary>
    private string GetTransIndexToType(int index)
    {
      // Together with GetTransTypeToIndex, "fade" round-trips to "fade", while an unknown name
      // comes back as an empty string.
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
          type = "coverLeftToRight";
          break;
        case 3:
          type = "coverUpToDown";
          break;
        default:
          type = "";
          break;
      }
      return type;
    }

    #region トランジションイベント
    // トランジションIN
    private void comboBox_TransIn_Type_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }

    // トランジションOUT
    private void comboBox_TransOut_Type_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }
    #endregion

  }
}
