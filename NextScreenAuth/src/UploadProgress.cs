/*
 * Uploads the selected channels' stage and media files to shared-folder destinations on a
 * background thread, while this dialog shows progress and status. The first Shown or Activated
 * event starts UploadMainLoop. For each selected destination it collects the files
 * (GetUploadInfo), then connects to the share and the viewer (ConnectServer). It then creates the
 * destination folders, writes "abort" to the status file, copies everything (DoUpload) and marks
 * the destination's row. Worker code reaches controls only through the Invoke wrappers near the
 * end. The cancel button clears uploadThreadFlag, which the copy loops poll, and aborts the
 * thread. Grades Professional, Basic and Personal get a per-destination list and logging; other
 * grades upload one default destination and report through message boxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
#region Using Directives


#endregion
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using System.Text;
using System.Runtime.Remoting.Channels;

namespace Ralvanex.NextScreen.NextScreenAuthor {
  #region UploadProgress

  /// <summary>
  /// The owner must be an UploadProcess: config, channel settings, the force and update checkboxes,
  /// and Grade are read from it through casts. That form's own owner is a ScheduleWindow, which
  /// this form re-enables before closing after completion or an error.
  /// </summary>
  public class UploadProgress : System.Windows.Forms.Form
  {
    /// <summary>
    /// Used only as the destination name of the single channel-file entry built in DoUpload.
    /// </summary>
    private const string channelDestFile = "channel.xml";
    
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Read on the worker thread in RemoveFilesInUploadFolderAtFolderMode and settable from any
    /// thread, so both accessors go through _lockNotCreateFolderListFile. When true, folder.lst is
    /// deleted after a folder-mode upload but not written again.
    /// </summary>
    public bool NotCreateFolderListFile
    {
      get
      {
        bool retVal;
        lock (_lockNotCreateFolderListFile)
        {
          retVal = notCreateFolderListFile;
        }

        return retVal;
      }
      set
      {
        lock (_lockNotCreateFolderListFile)
        {
          notCreateFolderListFile = value;
        }
      }
    }
    /// <summary>
    /// Not cached: each read casts Owner to UploadProcess and asks it again, both from the UI
    /// thread and from the worker. A different owner type makes the cast throw.
    /// </summary>
    internal NextScreenDefine.Grades Grade
    {
      get
      {
        return ((UploadProcess)Owner).Grade;
      }
    }

    /// <summary>
    /// Taken from the owner in UploadProgress_Load; every use of DataDir, the folder names or
    /// BasicSpec needs Load to have run first.
    /// </summary>
    private Config config;
    private ChannelConfig chConfig;
    /// <summary>
    /// Channels to upload, shared with the owner. UploadMainLoop replaces this field with a single
    /// default channel for grades other than Professional, Basic and Personal.
    /// </summary>
    private ArrayList channel;
    /// <summary>
    /// Percentage, normally 0 to 100, drawn by panelProgress_Paint. Written by both
    /// RefreshProgressBar overloads, InitializePreUpload and the success path of DoUpload.
    /// </summary>
    private double prog;
    /// <summary>
    /// Address, folder, account, port and protocol choice for the destination in progress; rebuilt
    /// by GetUploadInfo for each destination.
    /// </summary>
    private UploadInfo upload;
    private ScheduleInfo schedule;
    /// <summary>
    /// Distinct stage file names for the current destination, in first-seen order, built by
    /// GetUploadInfo.
    /// </summary>
    private ArrayList stageFile;
    /// <summary>
    /// This and the four lists below hold paths relative to DataDir, filled by GetUploadInfo and
    /// copied by DoUpload in the order image, movie, flash, telop, web.
    /// </summary>
    private ArrayList movieFile;
    private ArrayList imageFile;
    private ArrayList flashFile;
    private ArrayList telopFile;
    private ArrayList webFile;
    /// <summary>
    /// Folder-type media: directories copied one level deep and then pruned by
    /// RemoveFilesInUploadFolderAtFolderMode.
    /// </summary>
    private ArrayList folderList;
    /// <summary>
    /// Denominator of the percentage. GetFileBytes sums the image, movie, flash, telop, stage and
    /// channel files into it; InitializePreUpload resets it for each destination.
    /// </summary>
    private long totalFileBytes;
    /// <summary>
    /// Sum of the sizes of files CopyContents has handled so far, counting files skipped as up to
    /// date.
    /// </summary>
    private long progFileBytes;
    /// <summary>
    /// Re-entry guard shared by both RefreshProgressBar overloads; while it is set, another update
    /// returns at once.
    /// </summary>
    private bool progressFlag;
    /// <summary>
    /// Ticks at the moment the worker thread was started; the timer handler measures throughput
    /// from here.
    /// </summary>
    private long progressStartTicks;
    /// <summary>
    /// Full local path of the channel file for the current destination; read for stages, sized and
    /// copied.
    /// </summary>
    private string channelFile;
    /// <summary>
    /// Second key, with the destination name, that GetIndexOfUploadListByName uses to find a row.
    /// </summary>
    private string uploadingChannelName;
    /// <summary>
    /// The file CopyContents is working on, read by the timer handler for an in-between estimate.
    /// Its fileName stays null until the first copy begins.
    /// </summary>
    private ProgressFile currentProgress;
    private bool first = true;
    /// <summary>
    /// When true, the button closes this form and its owner instead of cancelling. Set by DoUpload
    /// on success and by the failure summary; cleared before each destination.
    /// </summary>
    private bool uploadCompleteFlag;
    /// <summary>
    /// Worker running UploadMainLoop; aborted by the cancel button.
    /// </summary>
    private Thread uploadThreadHandle;
    /// <summary>
    /// Remoting proxy for the viewer, set in ConnectToOldServer and used by SendToServer; only used
    /// when UseOldUpload is true.
    /// </summary>
    private ServerRemoting serverObj;
    /// <summary>
    /// Starts true and is cleared only by the cancel button. CopyContents, DoUpload and
    /// UploadMainLoop test it to stop early and to keep error dialogs from appearing after a
    /// cancel.
    /// </summary>
    private bool uploadThreadFlag = true;
    /// <summary>
    /// Keeps the timer handler idle until DoUpload has finished the start handshake and begins
    /// copying.
    /// </summary>
    private bool uploadStartFlag;
    /// <summary>
    /// Cleared when the user chooses to go on without a responding viewer; from then on no start,
    /// end, update or quit command is sent for that destination. InitializePreUpload sets it back
    /// to true.
    /// </summary>
    private bool aliveServerFlag = true;
    /// <summary>
    /// Text of the last failure, written by the step that failed and logged or shown by its caller.
    /// </summary>
    private string lastErrorMessage = string.Empty;
    /// <summary>
    /// Created in UploadProgress_Load; the worker's log.Write calls depend on Load having run
    /// first.
    /// </summary>
    private NsLog log;
    private bool notCreateFolderListFile = false;

    /// <summary>
    /// Per-file snapshot that lets the timer handler estimate how far the file being copied has
    /// got.
    /// </summary>
    struct ProgressFile
    {
      public string fileName;             // 処理中ファイル
      public long progressBytes;          // 進捗バイト数
      public long startTicks;             //　処理開始時刻
    }

    /// <summary>
    /// Row states drawn by SetUploadStatus; None falls to the default case, which clears the icon
    /// and shows "---".
    /// </summary>
    enum UploadStatus
    {
      Exec,
      OK,
      NG,
      None,
    }

    private System.Windows.Forms.Panel panelProgress;
    private System.Windows.Forms.Label labelInfo1;
    private System.Windows.Forms.Label labelInfo2;
    private System.Windows.Forms.Timer timerProgressBar;
    private ListView listView_UploadList;
    private ColumnHeader columnHeader_Icon;
    private ColumnHeader ColumnHeader_Name;
    private ColumnHeader columnHeader_Channel;
    private ColumnHeader columnHeader_Status;
    private ImageList imageList1;
    private System.ComponentModel.IContainer components;


    public UploadProgress()
    {
      //
      // Windows フォーム デザイナ サポートに必要です。
      //
      InitializeComponent();
      // ウィンドウマネージャのない X では Activated が来ないので、表示されたときにも開始する（開始は一度だけ）
      this.Shown += new System.EventHandler(this.UploadProgress_Activated);

      // The bar therefore paints as an empty 0% until the first update.
      prog = 0.0;
    }

    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows フォーム デザイナで生成されたコード
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploadProgress));
      this.buttonCancel = new System.Windows.Forms.Button();
      this.panelProgress = new System.Windows.Forms.Panel();
      this.labelInfo1 = new System.Windows.Forms.Label();
      this.labelInfo2 = new System.Windows.Forms.Label();
      this.timerProgressBar = new System.Windows.Forms.Timer(this.components);
      this.listView_UploadList = new System.Windows.Forms.ListView();
      this.columnHeader_Icon = new System.Windows.Forms.ColumnHeader();
      this.ColumnHeader_Name = new System.Windows.Forms.ColumnHeader();
      this.columnHeader_Channel = new System.Windows.Forms.ColumnHeader();
      this.columnHeader_Status = new System.Windows.Forms.ColumnHeader();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.SuspendLayout();
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
      this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonCancel.Location = new System.Drawing.Point(160, 305);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 1;
      this.buttonCancel.Text = "キャンセル";
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // panelProgress
      // 
      this.panelProgress.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this.panelProgress.BackColor = System.Drawing.Color.LightGray;
      this.panelProgress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelProgress.Location = new System.Drawing.Point(8, 60);
      this.panelProgress.Name = "panelProgress";
      this.panelProgress.Size = new System.Drawing.Size(384, 18);
      this.panelProgress.TabIndex = 2;
      this.panelProgress.Paint += new System.Windows.Forms.PaintEventHandler(this.panelProgress_Paint);
      // 
      // labelInfo1
      // 
      this.labelInfo1.Location = new System.Drawing.Point(8, 8);
      this.labelInfo1.Name = "labelInfo1";
      this.labelInfo1.Size = new System.Drawing.Size(376, 16);
      this.labelInfo1.TabIndex = 3;
      // 
      // labelInfo2
      // 
      this.labelInfo2.Location = new System.Drawing.Point(8, 32);
      this.labelInfo2.Name = "labelInfo2";
      this.labelInfo2.Size = new System.Drawing.Size(376, 16);
      this.labelInfo2.TabIndex = 4;
      // 
      // timerProgressBar
      // 
      this.timerProgressBar.Interval = 2000;
      // 
      // listView_UploadList
      // 
      this.listView_UploadList.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom)
                  | AnchorStyles.Left)
                  | AnchorStyles.Right);
      this.listView_UploadList.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader_Icon,
            this.ColumnHeader_Name,
            this.columnHeader_Channel,
            this.columnHeader_Status});
      this.listView_UploadList.FullRowSelect = true;
      this.listView_UploadList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
      this.listView_UploadList.HideSelection = false;
      this.listView_UploadList.Location = new Point(8, 103);
      this.listView_UploadList.MultiSelect = false;
      this.listView_UploadList.Name = "listView_UploadList";
      this.listView_UploadList.Size = new System.Drawing.Size(384, 196);
      this.listView_UploadList.SmallImageList = this.imageList1;
      this.listView_UploadList.TabIndex = 5;
      this.listView_UploadList.UseCompatibleStateImageBehavior = false;
      this.listView_UploadList.View = System.Windows.Forms.View.Details;
      // 
      // columnHeader_Icon
      // 
      this.columnHeader_Icon.Text = "";
      this.columnHeader_Icon.Width = 21;
      // 
      // ColumnHeader_Name
      // 
      this.ColumnHeader_Name.Text = "アップロード先";
      this.ColumnHeader_Name.Width = 195;
      // 
      // columnHeader_Channel
      // 
      this.columnHeader_Channel.Text = "チャネル";
      this.columnHeader_Channel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // columnHeader_Status
      // 
      this.columnHeader_Status.Text = "ステータス";
      this.columnHeader_Status.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.columnHeader_Status.Width = 66;
      // 
      // imageList1
      // 
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "Right.png");
      this.imageList1.Images.SetKeyName(1, "OK.png");
      this.imageList1.Images.SetKeyName(2, "Critical.png");
      // 
      // UploadProgress
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
      this.BackColor = System.Drawing.SystemColors.Control;
      this.ClientSize = new System.Drawing.Size(400, 334);
      this.ControlBox = false;
      this.Controls.Add(this.listView_UploadList);
      this.Controls.Add(this.labelInfo2);
      this.Controls.Add(this.labelInfo1);
      this.Controls.Add(this.panelProgress);
      this.Controls.Add(this.buttonCancel);
      this.Cursor = System.Windows.Forms.Cursors.AppStarting;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "UploadProgress";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "アップロード処理";
      this.Activated += new System.EventHandler(this.UploadProgress_Activated);
      this.Load += new System.EventHandler(this.UploadProgress_Load);
      this.ResumeLayout(false);

    }
    #endregion

    // キャンセルボタンが押された時の処理
    private void buttonCancel_Click(object sender, System.EventArgs e)
    {
      // Stopped on every click, whether the click closes, cancels or only dismisses the form.
      timerProgressBar.Stop();
      timerProgressBar.Enabled = false;

      // Grades Professional, Basic and Personal get the list view and logging; all others get the
      // compact window and message boxes instead.
      if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
      {
        // The button text tells a real cancel from a click on the "close" text; only the cancel
        // text is logged as a user cancel.
        if (buttonCancel.Text == "キャンセル")
        {
          // アップロードをキャンセルしました
          log.Write(NsLog.Types.Normal, "ユーザーによりキャンセルが選択されました。");
        }
      }

      // Once the upload is complete, the button closes this form and its owner and re-enables the
      // schedule window.
      if (uploadCompleteFlag)
      {
        ((ScheduleWindow)((UploadProcess)this.Owner).Owner).Enabled = true;
        ((ScheduleWindow)((UploadProcess)this.Owner).Owner).Activate();
        // 上に開いている進捗画面を先に閉じる（Mono では無効の親画面は閉じられない）
        UploadProcess parent = (UploadProcess)this.Owner;
        Close();
        parent.Close();
      }
      else
      {
        // Still true while the worker runs and no cancel has been made. When it is already false,
        // a later click only re-enables the owner and closes this form.
        if (uploadThreadFlag)
        {
          uploadThreadFlag = false;

          // Disabled so the cancel cannot be started twice while the thread is being stopped.
          buttonCancel.Enabled = false;
          labelInfo1.Text = "アップロードをキャンセルしています....";
          labelInfo2.Text = "";
          // Refresh paints the labels now, because the UI thread sleeps below and would not
          // repaint them until afterwards.
          labelInfo1.Refresh();
          labelInfo2.Refresh();

          // The thread is aborted and given one second before the cancel message is shown.
          // uploadThreadFlag was cleared first, so copy loops that see it stop on their own.
          uploadThreadHandle.Abort();

          // This sleep runs on the UI thread, so the form does not respond during that second.
          Thread.Sleep(1000);

          // Shows the cancel notice, re-enables the owner and closes only this form; the owner
          // stays open.
          CanceledUpload();
        }
        else
        {
          ((UploadProcess)this.Owner).Enabled = true;
          Close();
        }
      }
    }

    // フォームがロードされた時の処理
    private void UploadProgress_Load(object sender, System.EventArgs e)
    {
      // 設定ファイルから各データを取得
      config = ((UploadProcess)Owner).config;
      // The owner's objects are shared by reference, not reloaded; only this form's channel field
      // may later be swapped for the default list.
      chConfig = ((UploadProcess)Owner).chConfig;
      channel = ((UploadProcess)Owner).channel;

      // ログの取得
      string logPath = this.config.DataDir + "\\Log\\Editor\\EditorLog.txt";
      // Built after config is read, because the log path comes from DataDir.
      log = new NsLog(logPath, 30);

      // Both layouts keep the same width. Only the list grades get the taller form that shows the
      // list view; the others get a compact window with labels, bar and button.
      if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
      {
        listView_UploadList.Visible = true;
        Width = 406;
        Height = 358;
      }
      else
      {
        listView_UploadList.Visible = false;
        Width = 406;
        Height = 139;
      }
    }

    // フォームがアクティブになった時の処理
    private void UploadProgress_Activated(object sender, System.EventArgs e)
    {
      // Activated fires again each time the window regains focus; the flag makes the upload thread
      // start only once.
      if (first != true)
        return;
      first = false;

      // Rows are added on the UI thread before the worker starts, so they exist before the worker
      // first marks one.
      if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
      {
        this.SetUploadList();
      }

      // Throughput estimates in the timer handler measure from this moment.
      progressStartTicks = DateTime.Now.Ticks;

      // Background thread, so it does not keep the process alive after the forms close.
      uploadThreadHandle = new Thread(new ThreadStart(UploadMainLoop));
      uploadThreadHandle.IsBackground = true;
      uploadThreadHandle.Start();
    }

    /// <summary>
    /// Adds one row for each selected destination of each selected channel, in the same order and
    /// with the same filters the upload loop uses. Rows are later matched by destination and channel name.
    /// </summary>
    private void SetUploadList()
    {
      foreach (ChannelInfo ch in this.channel)
      {
        ChannelConfig.ChannelDestinaion dest = chConfig.GetDestinationsByChannelId(ch.channelId);

        if (dest == null) continue;
        if (!dest.Selected) continue;
        if (dest.Destination.Count < 1) continue;
        foreach (Config.UploadInfo upload in dest.Destination)
        {
          if (!upload.Selected) continue;
          // Columns are icon, destination name, channel name and status; the status starts as
          // "---", the same text UploadStatus.None shows.
          string[] lvString = new string[] { "", upload.DestinationName, ch.channelName, "---" };
          ListViewItem lv = new ListViewItem(lvString);
          listView_UploadList.Items.Add(lv);
        }
      }
    }

    // アップロードリストの中から、アップロード中のチャネルのアップロード先名に該当するindexを返す（名前はチャネルの中でだけ重ならない）
    private int GetIndexOfUploadListByName(string name)
    {
      // An empty list, as in the grades that never fill it, returns -1, and SetUploadStatus then
      // changes nothing.
      if (listView_UploadList.Items.Count < 1) return -1;

      for (int i = 0; i < listView_UploadList.Items.Count; i++)
      {
        // SubItems 1 and 2 are the destination and channel columns set up in SetUploadList; the
        // first row matching both is returned.
        if (listView_UploadList.Items[i].SubItems[1].Text == name && listView_UploadList.Items[i].SubItems[2].Text == uploadingChannelName)
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Resets per-destination state before each destination, so progress and flags do not carry
    /// over from the previous one.
    /// </summary>
    private void InitializePreUpload()
    {
      totalFileBytes = 0;
      progFileBytes = 0;
      progressFlag = false;
      uploadCompleteFlag = false;
      aliveServerFlag = true;
      uploadStartFlag = false;
      prog = 0.0;
      // Repaints the bar at 0% before the new destination's work starts; from the worker this goes
      // through Invoke.
      DoRefreshPanelProgress();
    }

    // アップロード実行
    private void UploadMainLoop()
    {

      log.Write(NsLog.Types.Event, "アップロード処理を開始しました。");

      // Counts destinations that failed; only the list grades use it, in the summary after the
      // loops.
      int errorCount = 0;
      // Other grades get one channel with id "0" and one empty destination, so the loops below run
      // exactly once.
      if (Grade != NextScreenDefine.Grades.Professional && Grade != NextScreenDefine.Grades.Basic && Grade != NextScreenDefine.Grades.Personal)
      {
        // 無償版はデフォルト値でループする
        ChannelInfo chan = new ChannelInfo();
        // The default channel has no name or file path. For these grades GetUploadInfo reads
        // channel\channel.xml under DataDir instead.
        chan.removingDuration = config.BasicSpec.RemovingDuration;
        chan.channelId = "0";
        // Replaces the list taken from the owner for the rest of this run.
        this.channel = new ArrayList();
        this.channel.Add(chan);
      }

      foreach (ChannelInfo chn in this.channel)
      {
        // Set before any row update, so that SetUploadStatus looks for rows of this channel.
        uploadingChannelName = chn.channelName;

        // For the other grades this lookup is replaced below by a one-entry destination list.
        ChannelConfig.ChannelDestinaion dest = chConfig.GetDestinationsByChannelId(chn.channelId);

        if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
        {
          if (dest == null) continue;
          if (!dest.Selected) continue;
          if (dest.Destination == null) continue;
          if (dest.Destination.Count < 1) continue;
        }
        else
        {
          // One empty entry gives the inner loop exactly one pass; its fields are not read,
          // because GetUploadInfo takes the other grades' settings from XML.
          Config.UploadInfo chanInfo = new Config.UploadInfo();
          dest = new ChannelConfig.ChannelDestinaion();
          dest.Destination = new List<Config.UploadInfo>();
          dest.Destination.Add(chanInfo);
        }
      
        foreach (Config.UploadInfo upl in dest.Destination)
        {
          // Ids from the configuration, passed to GetUploadInfo so it can find this destination's
          // settings.
          string chanId = chn.channelId;
          string destId = upl.DestinationId;
          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            if (upl.Selected != true) continue;
            // The row shows "running" before any work, so it stays visible even if the first step
            // fails.
            SetUploadStatus(upl.DestinationName, UploadStatus.Exec);
            log.Write(NsLog.Types.Event, string.Format("\"{0}\"へのアップロード処理を開始しました。", upl.DestinationName));
          }
          else
          {
            // The ids "0" make GetUploadInfo read settings from XML instead of the channel config.
            chanId = "0";
            destId = "0";
          }

          // The button stays disabled through preparation and connection; DoUpload enables it once
          // copying starts.
          SetEnabledOfCancelButton(false);
          // 前のアップロード先の完了で「閉じる」にしたボタンを、次のアップロード中はキャンセルに戻す
          SetTextOfButtonCancel("キャンセル");

          InitializePreUpload();

          // アップロード設定を取得
          if (GetUploadInfo(chanId, destId) != true)
          {
            // Stops the timer. For the other grades it also shows an error and closes the forms,
            // which is why that branch returns right after.
            UploadError();
            if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
            {
              errorCount++;
              SetUploadStatus(upl.DestinationName, UploadStatus.NG);
              log.Write(NsLog.Types.Error, lastErrorMessage);
              log.Write(NsLog.Types.Normal,
                        string.Format("\"{0}\"へのアップロードは実行されません。(1) アップロード情報の取得に失敗しました。", upl.DestinationName));
              // A failure skips only this destination; the loop moves on to the next one.
              continue;

            }
            else
            {
              return;
            }
          }

          // サーバへ接続
          if (ConnectServer() != true)
          {
            if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
            {
              errorCount++;
              SetUploadStatus(upl.DestinationName, UploadStatus.NG);
              log.Write(NsLog.Types.Normal,
                        string.Format("\"{0}\"へのアップロードは実行されません。(2)　{1}", upl.DestinationName, lastErrorMessage));
              continue;
            }
            else
            {
              // For these grades a failed connection closes both forms without UploadError's
              // dialog and ends the thread.
              DoCloseForm();
              DoCloseParentForm();
              return;
            }
          }

          // Creates the media, web, stage and channel folders on the share when they are missing.
          if (ChechUploadDirectory() != true)
          {
            if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
            {
              errorCount++;
              SetUploadStatus(upl.DestinationName, UploadStatus.NG);
              log.Write(NsLog.Types.Error, "アップロード先ディレクトリのチェックでエラーが発生しました。" + lastErrorMessage);
              log.Write(NsLog.Types.Normal, string.Format("\"{0}\"へのアップロードは実行されません。(3)", upl.DestinationName));
              continue;
            }
            else
            {
              UploadError();
              return;
            }
          }


          // アップロードフォルダのステータスファイルをアボートにする
          if (SetStatusFileToAbort() != true)
          {
            if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
            {
              errorCount++;
              SetUploadStatus(upl.DestinationName, UploadStatus.NG);
              log.Write(NsLog.Types.Error, "ステータスファイルの更新でエラーが発生しました。" + lastErrorMessage);
              log.Write(NsLog.Types.Normal,
                        string.Format("\"{0}\"へのアップロードは実行されません。(4)", upl.DestinationName));
              continue;
            }
            else
            {
              UploadError();
              return;
            }
          }

          // 1秒ごとにプログレスバーを更新開始
          timerProgressBar.Tick += new EventHandler(RefreshProgressBar);
          timerProgressBar.Interval = 1000;
          // The timer keeps running while DoUpload works; DoUpload, UploadError and the copy error
          // path stop it.
          timerProgressBar.Enabled = true;
          timerProgressBar.Start();

          // アップロード処理の実行
          bool ret = DoUpload();

          // 終了処理
          timerProgressBar.Stop();
          // True means the handshake, every copy, the status write and any update request all
          // succeeded.
          if (ret == true)
          {
            if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
            {
              SetUploadStatus(upl.DestinationName, UploadStatus.OK);
              log.Write(NsLog.Types.Event, string.Format("\"{0}\"へのアップロード処理が完了しました。", upl.DestinationName));
            }
            // Each success overwrites the form text and labels, so after the last destination they
            // show success unless the failure summary below replaces them.
            SetText("アップロード完了");
            SetTextOfLabelInfo1("アップロードが成功しました。");
            SetTextOfLabelInfo2("");
            SetTextOfButtonCancel("閉じる");
            DoRefreshOfLabelInfo1();
            DoRefreshOfLabelInfo2();

            DoRefresh();
          }
          else
          {
            // A false result from DoUpload counts as a failure, whether it came from a copy error,
            // a rejected handshake or a failed update request.
            errorCount++;
            // After a cancel, the thread stops without marking the row or showing the summary; the
            // cancel handler reports to the user.
            if (!uploadThreadFlag) return;
            if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
            {
              SetUploadStatus(upl.DestinationName, UploadStatus.NG);
            }
          }
        }
      }

      if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
      {
        // Any failure switches the button to "Close" and points the user to the log. The
        // all-success case already set the text inside the loop.
        if (errorCount > 0)
        {
          SetCursor(Cursors.Default);

          // From here the next button click closes both forms instead of cancelling.
          uploadCompleteFlag = true;
          SetText("アップロード終了");
          SetTextOfLabelInfo1("アップロードは終了しましたが、いくつかのアップロードは失敗しています。");
          SetTextOfLabelInfo2("詳細はログを参照してください。");
          SetEnabledOfCancelButton(true);
          SetTextOfButtonCancel("閉じる");
          DoRefreshOfLabelInfo1();
          DoRefreshOfLabelInfo2();
          DoRefresh();
        }
      }

      // Reached after full success and after partial failure; the early returns above skip it.
      log.Write(NsLog.Types.Event, "アップロード処理を終了しました。");
    }

    // プログレスバーの描画
    private void panelProgress_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
      System.Windows.Forms.Panel panel = (System.Windows.Forms.Panel)sender;
      Graphics g = e.Graphics;

      System.Drawing.Color color = System.Drawing.Color.LightSteelBlue;
      Brush brushBlue = new System.Drawing.SolidBrush(color);

      int panelWidth = panel.Width;
      int panelHeight = panel.Height;
      double progWidth = 0;
      try
      {
        // prog is expected to run from 0 to 100. The bar width is Width × prog / 100. For example,
        // 50% on the 384-pixel panel fills 192 pixels.
        progWidth = panelWidth * (prog / 100.0);
      }
      catch
      {
        progWidth = 0;
      }


      // The cast truncates. For example, 49.9% of 384 is 191.6, which gives a 191-pixel bar.
      Rectangle rect = new Rectangle(0, 0, (int)progWidth, panelHeight);
      g.FillRectangle(brushBlue, rect);

      // 文字のセット
      int intProg = (int)prog;
      // Also truncated, so the text shows 99% until prog reaches exactly 100.
      string prog_text = intProg.ToString() + "%";
      Brush blackBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
      Font boldFont = new System.Drawing.Font(Font.Name, 9);

      SizeF strWidth = g.MeasureString(prog_text, boldFont);
      // Centres the text. For example, a 30-pixel-wide text on the 384-pixel panel starts at x =
      // (384 − 30) / 2 = 177.
      int x_pos = (int)(panel.Width - strWidth.Width) / 2;
      int y_pos = (int)(panel.Height - strWidth.Height) / 2;

      g.DrawString(prog_text, boldFont, blackBrush, x_pos, y_pos);
    }

    // チャンネル情報を探す
    private ChannelInfo GetChannelInfoById(string Id)
    {
      // Linear search by exact id: the first match wins, and a null list, an empty list or no
      // match gives null.
      if (channel == null) return null;
      if (channel.Count < 1) return null;
      foreach (ChannelInfo ch in channel)
      {
        if (ch.channelId == Id)
        {
          return ch;
        }
      }

      return null;
    }

    // アップロード情報の取得
    private bool GetUploadInfo(string channelId, string destinationId)
    {


      // Runs on the worker thread, so labels and dialogs go through the Invoke wrappers.
      SetText("アップロードの準備をしています....");
      SetTextOfLabelInfo1("アップロードするローカルファイル情報を取得しています。");

      // A fresh UploadInfo for each destination, so no setting carries over from the previous one.
      upload = new UploadInfo();
      if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
      {
        ChannelConfig.ChannelDestinaion dest = chConfig.GetDestinationsByChannelId(channelId);
        // Copies the chosen destination's address, folder, account, port and protocol choice into
        // the UploadInfo used by the connect and copy steps.
        Config.UploadInfo up = dest.GetDestinationById(destinationId);
        upload.Name = up.DestinationName;
        upload.Address = up.Address;
        upload.Dir = up.Dir;
        upload.User = up.User;
        upload.Password = up.Password;
        // Kept as text; ConnectToOldServer treats an empty string as the default port.
        upload.Port = up.Port.ToString();
        upload.UseOldUpload = up.UseOldUpload;
      }
      else
      {
        // Other grades take their single destination from UploadInfo's own XML, moved to its first
        // entry with MoveToNext.
        upload.GetFromXml();
        upload.MoveToNext();
      }

      // The list grades use each channel's own file; the other grades use the fixed
      // channel\channel.xml under DataDir.
      if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
      {
        ChannelInfo chan = GetChannelInfoById(channelId); 
        this.channelFile = chan.channelFilePath;
      }
      else
      {
        this.channelFile = this.config.DataDir + "\\channel\\channel.xml";
      }

      // スケジュール情報の取得
      schedule = new ScheduleInfo();
      schedule.GetFromXml(this.channelFile);

      // A local list that hides the field of the same name. It collects every stage reference,
      // with repeats; the field gets the distinct set further down.
      ArrayList stageFile = new ArrayList();
      ChannelInfo ci = new ChannelInfo();
      // ci reads the channel file, and each of its channels is then walked for its default stage
      // and its scheduled stages.
      ci.removingDuration = config.BasicSpec.RemovingDuration;

      ci.GetFromXml(this.channelFile);

      // スケジュールで設定されているステージファイル一覧取得
      foreach (ChannelInfo chn in ci.channel)
      {
        //デフォルトステージ
        string DefStageId = chn.info.defaultStage;
        // An empty default stage id means no default stage is set.
        if (DefStageId != "")
          stageFile.Add(DefStageId);
        // Every schedule entry adds its stage, so a stage used by many entries appears here many
        // times.
        foreach (ScheduleInfo s in chn.schedule)
        {
          stageFile.Add(s.StageFile);
        }
      }
      // Having no default stage and no schedule entries is an error. The list grades only see it
      // in the log written by the caller.
      if (stageFile.Count < 1)
      {
        lastErrorMessage = "スケジュールにステージの設定がありません。";
        SetTextOfLabelInfo1(lastErrorMessage);
        if (Grade != NextScreenDefine.Grades.Professional && Grade != NextScreenDefine.Grades.Basic && Grade != NextScreenDefine.Grades.Personal)
        {
          ShowMessageBox(lastErrorMessage, "アップロード",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        return false;
      }

      // 重複をなくす
      this.stageFile = new ArrayList();
      // The first stage is added before the loop, so the Contains check keeps it only once.
      this.stageFile.Add(stageFile[0]);
      // First occurrences keep their order. For example, A, B, A, C becomes A, B, C.
      foreach (string stg in stageFile)
      {
        if (!this.stageFile.Contains(stg))
          this.stageFile.Add(stg);
      }

      // 各ファイルの取得
      this.movieFile = new ArrayList();
      // All six lists are rebuilt from scratch for each destination.
      this.imageFile = new ArrayList();
      this.flashFile = new ArrayList();
      this.telopFile = new ArrayList();
      this.webFile = new ArrayList();
      this.folderList = new ArrayList();

      {
        // Missing files are collected per stage name, so one message can report all of them
        // instead of stopping at the first.
        var notExistFilesDic = new Dictionary<string, List<string>>();
        foreach (string stageItem in this.stageFile)
        {
          // Stage paths are built with the fixed folder name "stage" under DataDir.
          string stageFilePath = this.config.DataDir + "\\stage\\" + stageItem;
          if (!File.Exists(stageFilePath))
          {
            // ファイルがない場合の処理
            SetValueToNotExistFiles(ref notExistFilesDic, stageItem, Path.Combine("stage", stageItem));
            // A missing stage is recorded under its own name, and its contents are not read.
            continue;
          }

          StageInfo stage = new StageInfo();
          stage.GetFromXml(stageFilePath);

          // 背景画像
          if (stage.BgImage != "")
          {
            string bgImagePath = stage.BgImage;
            // The background path is relative to DataDir; a missing one is recorded here and fails
            // the destination below.
            if (!File.Exists(Path.Combine(this.config.DataDir, bgImagePath)))
            {
              // ファイルがない場合の処理
              SetValueToNotExistFiles(ref notExistFilesDic, stageItem, bgImagePath);
            }

            // The background image is added without a duplicate check, so a background shared by
            // several stages is listed, and copied, once for each of them.
            this.imageFile.Add(stage.BgImage);
          }

          // Media of type "tv" have no file and are skipped.
          string[] sound = new string[] { "tv" };
          // スクリーンの読み込み 
          ScreenObject screen = new ScreenObject();
          // Screens and their contents are both read from the same stage file; each screen's
          // contents are looked up by its screenID.
          screen.GetFromXml(stageFilePath);
          while (screen.MoveToNext())
          {
            // コンテンツの読み込み
            ContentObject mediaObj = new ContentObject();
            mediaObj.GetFromXml(stageFilePath, screen.screenID);
            while (mediaObj.MoveToNext())
            {
              // The type is lowercased, so "Movie" and "movie" both reach the same case in the
              // switch below.
              string uri = mediaObj.uri;
              string type = mediaObj.mediaType.ToLower();
              // file タグのファイルのみアップする
              bool isSound = false;
              // Checks the type against the skip list, which holds only "tv".
              foreach (string sd in sound)
              {
                if (sd == type)
                {
                  isSound = true;
                  break;
                }
              }
              if (!isSound)
              {
                // The uri is relative to DataDir, the same root CopyContents later copies from.
                string mediaFilePath = Path.Combine(this.config.DataDir, uri);
                // Folder-type media are directories, so a directory also counts as present.
                if (!File.Exists(mediaFilePath)
                  && !Directory.Exists(mediaFilePath))
                {
                  // ファイルがない場合の処理
                  SetValueToNotExistFiles(ref notExistFilesDic, stageItem, uri);
                }
                else
                {
                  // Any other type passes the existence check but is added to no list, so it is
                  // not uploaded.
                  switch (type)
                  {
                    case "movie":
                      // IsSameFile keeps each uri only once per list.
                      if (!IsSameFile(this.movieFile, mediaObj.uri))
                        this.movieFile.Add(mediaObj.uri);
                      break;
                    case "folder":
                      if (!IsSameFile(this.folderList, mediaObj.uri))
                        this.folderList.Add(mediaObj.uri);
                      break;
                    case "image":
                      if (!IsSameFile(this.imageFile, mediaObj.uri))
                        this.imageFile.Add(mediaObj.uri);
                      break;
                    case "flash":
                      if (!IsSameFile(this.flashFile, mediaObj.uri))
                        this.flashFile.Add(mediaObj.uri);
                      break;
                    case "telop":
                      if (!IsSameFile(this.telopFile, mediaObj.uri))
                        this.telopFile.Add(mediaObj.uri);
                      break;
                    case "web":
                      if (!IsSameFile(this.webFile, mediaObj.uri))
                        this.webFile.Add(mediaObj.uri);
                      break;
                  }
                }
              }
            }
          }
        }

        // A single missing file fails the whole destination, even if only one stage is affected.
        if (notExistFilesDic.Count > 0)
        {
          this.lastErrorMessage = "次のステージで使用されているファイルが見つかりません。"
                          + Environment.NewLine;
          foreach (string key in notExistFilesDic.Keys)
          {
            List<string> files;
            if (notExistFilesDic.TryGetValue(key, out files))
            {
              foreach (var file in files)
              {
                // Produces one line per missing file, the stage name in 【】 followed by the path,
                // grouped by stage.
                this.lastErrorMessage += string.Format("【{0}】{1}{2}",
                                  key, file, Environment.NewLine);
              }
            }
          }

          SetTextOfLabelInfo1(this.lastErrorMessage);
          if (Grade != NextScreenDefine.Grades.Professional && Grade != NextScreenDefine.Grades.Basic && Grade != NextScreenDefine.Grades.Personal)
          {
            ShowMessageBox(lastErrorMessage, "アップロード",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
          }

          return false;
        }

        // Sizes are summed only once every file is known to exist.
        GetFileBytes();
        return true;
      }
    }

    /// <summary>
    /// Records a missing file under its stage, creating that stage's list on first use and ignoring
    /// case-insensitive repeats.
    /// </summary>
    private void SetValueToNotExistFiles(ref Dictionary<string, List<string>> notExistFiles,
                                          string stageName, string fileName)
    {
      if (!notExistFiles.ContainsKey(stageName))
      {
        notExistFiles.Add(stageName, new List<string>());
      }

      List<string> files;
      // Always succeeds, because the key was added above when it was absent.
      if (notExistFiles.TryGetValue(stageName, out files))
      {
        bool isSame = false;
        foreach (var file in files)
        {
          // Case-insensitive, so "A.png" and "a.png" count as one entry.
          if (string.Compare(file, fileName, true) == 0)
          {
            isSame = true;
            break;
          }
        }

        if (!isSame)
        {
          files.Add(fileName);
        }
      }
    }

    /// <summary>
    /// Exact, case-sensitive match, so paths that differ only in case are both kept.
    /// </summary>
    private bool IsSameFile(ArrayList arrayFile, string file)
    {
      bool same = false;

      foreach (string fl in arrayFile)
      {
        if (file == fl)
        {
          same = true;
          break;
        }
      }

      return same;
    }

    // サーバーへ接続
    private bool ConnectServer()
    {
      // The share is tried first; the viewer is contacted only when the share connects.
      SetTextOfLabelInfo1("NextScreen Viewerへ接続しています。しばらくお待ちください....");

      //共有フォルダへ接続
      string ret = Net.ConnectFileServer(upload.Address, upload.Dir, upload.User, upload.Password, true);
      // An empty string from Net.ConnectFileServer means success. The returned text is shown only
      // in the other grades' dialog.
      if (ret != String.Empty)
      {
        // ﾈｯﾄﾜｰｸﾌｫﾙﾀﾞへの接続失敗
        if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
        {
          // The list grades keep the message for the caller to log, and nothing is shown.
          lastErrorMessage = "アップロードフォルダへの接続に失敗しました。"
                                 + "ネットワークへ接続されているかどうか確認してください。"
                                 + "また、ネットワークアドレス、共有フォルダ名、ユーザー名、およびパスワードの設定を確認してください。";
        }
        else
        {
          ShowMessageBox("アップロードフォルダへの接続に失敗しました。\r\n"
                             + "ネットワークへ接続されているかどうか確認してください。\r\n"
                             + "また、ネットワークアドレス、共有フォルダ名、ユーザー名、およびパスワードの設定を確認してください。\r\n"
                             + ret, "接続エラー",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        return false;
      }

      // UseOldUpload selects the Remoting handshake; otherwise the viewer is reached through the
      // control folder.
      if (upload.UseOldUpload == true)
      {
        // 旧方式
        if (ConnectToOldServer() != true) return false;
      }
      else
      {
        // .Net Remoting 方式
        if (ConnectToNewServer() != true) return false;
      }

      SetTextOfLabelInfo1("NextScreen Viewerへ接続ました。");
      return true;
    }

    /// <summary>
    /// The file-command control folder is Control under the upload folder: \\Address\Dir\Control, or
    /// Dir\Control when Dir is already a full UNC path (as in DoUpload).
    /// </summary>
    private string GetCurrentUploadControlDirectory()
    {
      string ret;
      if (upload.Dir.StartsWith(@"\\"))
        ret = upload.Dir + @"\Control";
      else
        ret = string.Format(@"\\{0}\{1}\{2}", upload.Address, upload.Dir, "Control");
      return ret;
    }

    /// <summary>
    /// Checks that the viewer answers a "Status" command through the file-based control folder. If
    /// there is no reply within 30 seconds, the user may choose to go on anyway; aliveServerFlag is
    /// then cleared so that no further commands are sent to this viewer.
    /// </summary>
    private bool ConnectToNewServer()
    {
      string controlDir = GetCurrentUploadControlDirectory();

      // One FdCommand on the control folder serves every attempt below.
      var command = new FdCommand(controlDir);
      // This first cid is replaced at the top of each pass of the loop.
      string cid = FdCommand.CreateCid();

      // 30秒以内にViewerからの応答を待つ
      int uploadTimeLimit = Environment.TickCount + 30000;
      bool recieved = false;

      while (Environment.TickCount < uploadTimeLimit)
      {
        // A new cid on each attempt means only a reply to the latest "Status" send is accepted.
        cid = FdCommand.CreateCid();

        // A failed send waits UploadWait and tries again with a new cid until the 30 seconds run
        // out.
        bool sent = command.Send(cid, "Status");
        // This UploadWait pause follows every send, successful or not; a successful send then
        // waits another 500 ms before polling.
        System.Threading.Thread.Sleep(this.config.BasicSpec.UploadWait);
        if (sent)
        {
          System.Threading.Thread.Sleep(500);

          // Each wait for a reply is capped at 10 seconds, and the whole attempt at 30 seconds.
          // For example, three sends that each get no reply use up the outer limit.
          int watingTimeLimit = Environment.TickCount + 10000;
          string response;
          // This inner wait calls Receive again right away, without a pause between polls.
          while (Environment.TickCount < watingTimeLimit)
          {
            recieved = command.Receive(cid, out response);
            if (recieved)
              break;
          }
          if (recieved)
            break;
        }
      }

      // With no reply, the user decides: "No" fails this destination, while "Yes" goes on with
      // aliveServerFlag cleared.
      if (!recieved)
      {
        // ビューワと接続できませんでした
        if (!ContinueUpload())
        {
          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Error, "NextScreen Viewerが動作していない可能性があります。");
          }
          return false;
        }
        else
        {
          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Alert, "NextScreen Viewerとの接続に失敗しましたが、ユーザーにより強制アップロードが選択されました。");
          }
          aliveServerFlag = false;	// サーバとの接続は断念する
        }
      }
      return true;
    }

    /// <summary>
    /// Connects to the viewer by .NET Remoting over TCP. Only one TCP channel named "tcp" can be
    /// registered per process, so a second registration throws. In that case the existing channel
    /// is unregistered and this one registered in its place.
    /// </summary>
    private bool ConnectToOldServer()
    {
      string host = upload.Address;
      // An empty configured port falls back to 11929.
      string port = upload.Port == "" ? "11929" : upload.Port;

      // A new TcpChannel with default settings is created on every call.
      TcpChannel chan;
      chan = new TcpChannel();
      try
      {
        // The second argument, false, registers the channel without security.
        ChannelServices.RegisterChannel(chan, false);
      }
      catch
      {
        // エディタの二重起動の場合
        try
        {
          IChannel rc;
          // Looks up the channel already registered under the name "tcp", the default name of a
          // TcpChannel.
          rc = ChannelServices.GetChannel("tcp");
          ChannelServices.UnregisterChannel(rc);
          ChannelServices.RegisterChannel(chan, false);
        }
        catch (Exception ex)
        {
          // When registration fails a second time, the destination fails after the message is
          // logged or shown.
          this.lastErrorMessage = ex.Message;
          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Error, this.lastErrorMessage);
          }
          else
          {
            ShowMessageBox(this.lastErrorMessage, "接続エラー",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
          return false;
        }
      }

      string retMessage = "";
      try
      {
        // Activator.GetObject only builds a proxy and does not contact the server. A dead viewer
        // therefore usually shows up later, in the "hello" exchange below, rather than in this
        // catch.
        serverObj = (ServerRemoting)Activator.GetObject(typeof(ServerRemoting), "tcp://" + host + ":" + port + "/NextScreen");
      }
      catch
      {
        // ビューワと接続できませんでした
        if (!ContinueUpload())
        {
          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Error, "NextScreen Viewerが動作していないか他のEditorと接続中です。");
          }
          return false;
        }
        else
        {
          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Alert, "NextScreen Viewerとの接続に失敗しましたが、ユーザーにより強制アップロードが選択されました。");
          }
          aliveServerFlag = false;	// サーバとの接続は断念する
        }
      }

      try
      {
        // SendToServer waits and polls for the reply, and turns its own exceptions into "ERROR".
        retMessage = this.SendToServer("hello");
        // Only this exact greeting counts as a live viewer. Any other text, including "ERROR" from
        // SendToServer, leads to the continue-or-stop prompt.
        if (retMessage != "Welcome to NextScreen Server")
        {
          // The reply text is kept in the message, so the log or dialog shows what actually came
          // back.
          this.lastErrorMessage = string.Format("タイムアウト({0})", retMessage);
          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Error, "NextScreen Viewerとの接続がタイムアウトです。");
          }
          else
          {
            ShowMessageBox(this.lastErrorMessage, "接続エラー",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
          }

          // Declining here fails the destination; accepting goes on with no further viewer
          // commands.
          if (!ContinueUpload()) return false;

          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Alert, "NextScreen Viewerとの接続に失敗しましたが、ユーザーにより強制アップロードが選択されました。");
          }
          aliveServerFlag = false;	// サーバとの接続は断念する
        }
      }
      catch (Exception ex)
      {
        this.lastErrorMessage = "接続中にエラーが発生しました。" + ex.Message;
        if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
        {
          log.Write(NsLog.Types.Error, this.lastErrorMessage);
        }
        else
        {
          ShowMessageBox(this.lastErrorMessage, "接続エラー",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // The same continue-or-stop choice as above, offered after an exception during the
        // greeting.
        if (!ContinueUpload()) return false;

        if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
        {
          log.Write(NsLog.Types.Alert, "NextScreen Viewerとの接続に失敗しましたが、ユーザーにより強制アップロードが選択されました。");
        }
        aliveServerFlag = false;	// サーバとの接続は断念する
      }

      return true;
    }

    // アップロード本体
    private bool DoUpload()
    {
      // ビューワへアップロード開始を通知する
      if (upload.UseOldUpload)
      {
        // The start handshake must succeed before any file is copied; on each failure both helpers
        // have already called UploadError.
        bool ret = this.SendStartUploadCommandOld();
        if (ret != true) return false;
      }
      else
      {
        bool ret = this.SendStartUploadCommandNew();
        if (ret != true) return false;
      }


      // True copies every file regardless of timestamps; false copies only missing or newer files.
      bool forceCopy = ((UploadProcess)this.Owner).checkBoxUploadForce.Checked;

      string dir;
      // A Dir that already starts with \\ is used as a full UNC path. Otherwise the path is built
      // as \\Address\Dir. SetStatusFileToAbort and ChechUploadDirectory build the same path in the
      // same way.
      if (upload.Dir.StartsWith(@"\\"))
        dir = upload.Dir;
      else
        dir = @"\\" + upload.Address + @"\" + upload.Dir;

      // 画像
      var image = new SourceDestinationFile[imageFile.Count];
      for (int loop = 0; loop < imageFile.Count; loop++)
      {
        image[loop].sourceFile = (string)imageFile[loop];
        image[loop].destinationFile = (string)imageFile[loop];
      }

      // 動画
      var movie = new SourceDestinationFile[movieFile.Count];
      for (int loop = 0; loop < movieFile.Count; loop++)
      {
        movie[loop].sourceFile = (string)movieFile[loop];
        movie[loop].destinationFile = (string)movieFile[loop];
      }

      // フラッシュ
      var flash = new SourceDestinationFile[flashFile.Count];
      for (int loop = 0; loop < flashFile.Count; loop++)
      {
        flash[loop].sourceFile = (string)flashFile[loop];
        flash[loop].destinationFile = (string)flashFile[loop];
      }

      // テロップ
      var telop = new SourceDestinationFile[telopFile.Count];
      for (int loop = 0; loop < telopFile.Count; loop++)
      {
        telop[loop].sourceFile = (string)telopFile[loop];
        telop[loop].destinationFile = (string)telopFile[loop];
      }

      // ウェブブラウザ
      var web = new SourceDestinationFile[webFile.Count];
      for (int loop = 0; loop < webFile.Count; loop++)
      {
        web[loop].sourceFile = (string)webFile[loop];
        web[loop].destinationFile = (string)webFile[loop];
      }

      // フォルダモード
      var folders = new SourceDestinationFile[folderList.Count];
      for (int loop = 0; loop < folderList.Count; loop++)
      {
        folders[loop].sourceFile = (string)folderList[loop];
        folders[loop].destinationFile = (string)folderList[loop];
      }

      // ステージ
      var stages = new SourceDestinationFile[this.stageFile.Count];
      for (int loop = 0; loop < this.stageFile.Count; loop++)
      {
        stages[loop].sourceFile = (string)this.stageFile[loop];
        stages[loop].destinationFile = (string)this.stageFile[loop];
      }

      // アップロード開始
      SetText("アップロード中....");
      SetTextOfLabelInfo1("ファイルをアップロードしています。");
      DoRefresh();
      // The timer handler ignores ticks until this flag is set, so the bar does not move during
      // the handshake.
      uploadStartFlag = true;		// この変数がTrueになるまでプログレスバーを更新しない
      SetEnabledOfCancelButton(true);	// Cancel ボタンを押せるようにする

      // Only the Remoting viewer is told "uploadding"; the file-command viewer was told through
      // UploadStart.
      if (aliveServerFlag == true && upload.UseOldUpload == true)
        this.SendToServer("uploadding"); // アップロード中フラグをViewerへ送る

      // 画像ファイル　「imageDir」へコピー
      if ((image.Length > 0) && (!this.CopyContents(this.config.DataDir, dir,
          image, forceCopy)))
      {
        // On any copy failure: mark the destination status as "abort", tell a live viewer that the
        // upload ended, and return false. UploadError is skipped when the user cancelled, because
        // the cancel path shows its own message.
        this.SetStatusFileToAbort();
        // アップロード失敗フラグをViewerへ送る
        if (this.aliveServerFlag)
        {
          if (this.upload.UseOldUpload)
          {
            this.SendToServer("uploadabort");
          }
          else
          {
            this.SendFinishUploadCommandNew();
          }
        }

        if (uploadThreadFlag)
        {
          UploadError();
          return false;
        }
        else
          return false;
      }

      // 動画ファイル　「movieDir」へコピー
      if ((movie.Length > 0) && (!this.CopyContents(this.config.DataDir, dir,
          movie, forceCopy)))
      {
        // Same cleanup as for images: status set to abort, end signal sent to a live viewer, and
        // UploadError unless cancelled.
        this.SetStatusFileToAbort();
        // アップロード失敗フラグをViewerへ送る
        if (this.aliveServerFlag)
        {
          if (this.upload.UseOldUpload)
          {
            this.SendToServer("uploadabort");
          }
          else
          {
            this.SendFinishUploadCommandNew();
          }
        }

        if (uploadThreadFlag)
        {
          UploadError();
          return false;
        }
        else
          return false;
      }

      // フラッシュファイル　「flashDir」へコピー
      if ((flash.Length > 0) && (!this.CopyContents(this.config.DataDir, dir,
          flash, forceCopy)))
      {
        this.SetStatusFileToAbort();
        // アップロード失敗フラグをViewerへ送る
        if (this.aliveServerFlag)
        {
          if (this.upload.UseOldUpload)
          {
            this.SendToServer("uploadabort");
          }
          else
          {
            this.SendFinishUploadCommandNew();
          }
        }

        if (uploadThreadFlag)
        {
          UploadError();
          return false;
        }
        else
          return false;
      }

      // テロップファイル　「telopDir」へコピー
      if ((telop.Length > 0) && (!this.CopyContents(this.config.DataDir, dir,
          telop, forceCopy)))
      {
        this.SetStatusFileToAbort();
        // アップロード失敗フラグをViewerへ送る
        if (this.aliveServerFlag)
        {
          if (this.upload.UseOldUpload)
          {
            this.SendToServer("uploadabort");
          }
          else
          {
            this.SendFinishUploadCommandNew();
          }
        }

        if (uploadThreadFlag)
        {
          UploadError();
          return false;
        }
        else
          return false;
      }

      // Web file 「webDir」へコピー
      if ((web.Length > 0) && (!this.CopyContents(this.config.DataDir, dir,
          web, forceCopy)))
      {
        this.SetStatusFileToAbort();
        // アップロード失敗フラグをViewerへ送る
        if (this.aliveServerFlag)
        {
          if (this.upload.UseOldUpload)
          {
            this.SendToServer("uploadabort");
          }
          else
          {
            this.SendFinishUploadCommandNew();
          }
        }

        if (uploadThreadFlag)
        {
          UploadError();
          return false;
        }
        else
          return false;
      }

      // フォルダ内をアップロードする場合
      if (folders.Length > 0)
      {
        // Each folder is copied one level deep, then uploaded files that no longer exist locally
        // are removed.
        bool retVal = this.CopyContents(this.config.DataDir, dir,
                                        folders, forceCopy);
        if (!retVal)
        {
          this.SetStatusFileToAbort();
          // アップロード失敗フラグをViewerへ送る
          if (this.aliveServerFlag)
          {
            if (this.upload.UseOldUpload)
            {
              this.SendToServer("uploadabort");
            }
            else
            {
              this.SendFinishUploadCommandNew();
            }
          }

          if (uploadThreadFlag)
          {
            UploadError();
            return false;
          }
          else
            return false;
        }
        else
        {
          // アップロード先からフォルダ内にファイルがなくなっている場合は削除する
          this.RemoveFilesInUploadFolderAtFolderMode(this.config.DataDir, dir, folders);
        }
      }

      // ステージファイル　「stageDir」へコピー
      if ((stages.Length > 0) && (!this.CopyContents(this.config.DataDir + "\\" + this.config.StageDir,
            dir + "\\" + this.config.StageDir, stages, forceCopy)))
      {
        SetStatusFileToAbort();
        // アップロード失敗フラグをViewerへ送る
        if (this.aliveServerFlag)
        {
          if (this.upload.UseOldUpload)
          {
            this.SendToServer("uploadabort");
          }
          else
          {
            this.SendFinishUploadCommandNew();
          }
        }

        if (uploadThreadFlag)
        {
          UploadError();
          return false;
        }
        else
          return false;

      }

      // チャンネルファイル　「channelDir」へコピー
      string fileName = Path.GetFileName(this.channelFile);
      // Whatever the local channel file is named, it is always stored on the destination as
      // channel.xml.
      SourceDestinationFile[] cf = new SourceDestinationFile[1];
      // Only the file name is kept, and the source root becomes DataDir\ChannelDir. The channel
      // file is therefore read from that folder by name, wherever channelFile points.
      cf[0].sourceFile = fileName;
      cf[0].destinationFile = channelDestFile;
      if (!this.CopyContents(this.config.DataDir + "\\" + this.config.ChannelDir,
            dir + "\\" + this.config.ChannelDir, cf, forceCopy))
      {
        SetStatusFileToAbort();
        // アップロード失敗フラグをViewerへ送る
        if (this.aliveServerFlag)
        {
          if (this.upload.UseOldUpload)
          {
            this.SendToServer("uploadabort");
          }
          else
          {
            this.SendFinishUploadCommandNew();
          }
        }

        if (uploadThreadFlag)
        {
          UploadError();
          return false;
        }
        else
          return false;
      }

      // Copying is over, so the estimating timer stops here.
      timerProgressBar.Stop();
      timerProgressBar.Enabled = false;

      // 中断ボタンが押されていたらここまでの処理をしない
      if (!uploadThreadFlag)
      {
        // Viewerへアップロードの中止を通知する
        if (aliveServerFlag)
        {
          if (this.upload.UseOldUpload)
          {
            this.SendToServer("uploadabort");
          }
          else
          {
            this.SendFinishUploadCommandNew();
          }
        }
        return false;
      }

      // アップロード先のステータスファイルをアップロードに変更する
      try
      {
        // The status file at the destination root is overwritten, replacing the "abort" written
        // before copying.
        using (StreamWriter sw = new StreamWriter(dir + "\\status"))
        {
          SetTextOfLabelInfo1("ステータスファイルの更新中....");
          SetTextOfLabelInfo2("");
          DoRefreshOfLabelInfo1();
          DoRefreshOfLabelInfo2();
          // The force checkbox decides which end marker the viewer reads: "uploadendF" when
          // forced, "uploadend" otherwise.
          if (((UploadProcess)this.Owner).checkBoxUploadForce.Checked)
          {
            sw.WriteLine("uploadendF");
            sw.Flush();
            sw.Close();
          }
          else
          {
            sw.WriteLine("uploadend");
            sw.Flush();
            sw.Close();
          }
        }
      }
      catch
      {
        // A failed status write counts as a failed upload.
        UploadError();
        return false;
      }


      // Only a responding viewer gets the end signal and the optional update request.
      if (aliveServerFlag)
      {
        if (this.upload.UseOldUpload)
        {
          // With the Remoting viewer, "uploadabort" is sent here even after a successful upload,
          // so the viewer leaves its uploading state before "update" and "quit" are sent.
          this.SendToServer("uploadabort");
        }
        else
        {
          this.SendFinishUploadCommandNew();
        }

        // The owner's checkbox asks the viewer to update right after the upload.
        if (((UploadProcess)this.Owner).checkBoxSoonUpdate.Checked)
        {
          // 更新指示
          string ret = string.Empty;
          int count = 0;
          // Update request: up to three attempts, with a one-second pause before each retry. On
          // the fourth pass the loop gives up and returns false, even though the files were
          // copied. The loop ends only on the reply "OK. Start Update...." (case-insensitive). For
          // the file-command viewer, any non-empty reply is mapped to that text.
          do
          {
            count++;
            // count reaches 4 only after three passes that ended without the expected reply.
            if (count > 3)
            {
              string message = string.Format("{0}の更新指示に失敗しました。コンテンツの更新はViewerを再起動する必要があります。", upload.Name);
              log.Write(NsLog.Types.Alert, message);
              SetText("更新エラー");
              SetTextOfLabelInfo1(message);
              DoRefresh();
              return false;
            }
            if (count > 1)
            {
              Thread.Sleep(1000);	// 1秒待つ
            }

            if (upload.UseOldUpload)
            {
              ret = this.SendToServer("update");
            }
            else
            {
              // A false result leaves ret as it was, which is empty on the first pass, so the loop
              // tries again.
              if (SendUpdateCommandNew())
                ret = "OK. Start Update....";
            }

            SetText("更新しています");
            SetTextOfLabelInfo1("Viewerへ更新の指示を送りました。");
            DoRefresh();
          } while (string.Compare(ret, "OK. Start Update....", true) != 0);
        }
        
        // "quit" is sent only to the Remoting viewer.
        if (upload.UseOldUpload)
          this.SendToServer("quit");	// Viewerへ送信
      }

      //終了処理
      prog = 100.0;

      // Forces the bar to 100% whatever the byte counts reached.
      DoRefreshPanelProgress();


      SetCursor(Cursors.Default);
      // Makes the next button click close both forms.
      uploadCompleteFlag = true;

      return true;
    }

    /// <summary>
    /// Any non-empty reply counts as success; its text is discarded.
    /// </summary>
    private bool SendUpdateCommandNew()
    {
      string response;
      return SendCommandNew("Update", out response);
    }

    /// <summary>
    /// Sends one command through the control folder and waits for the viewer's reply. The outer
    /// loop retries for up to 30 seconds. Each send that succeeds gets its own 10-second wait for a
    /// reply, polled every UploadWait milliseconds. Success means only that some non-empty reply
    /// arrived; callers compare the text themselves.
    /// </summary>
    private bool SendCommandNew(string command, out string response)
    {
      string controlDir = GetCurrentUploadControlDirectory();

      var fileCommand = new FdCommand(controlDir);
      // The same cid is reused for every retry in this method, so a late reply to an earlier
      // attempt still matches. ConnectToNewServer instead creates a fresh cid on each attempt.
      string cid = FdCommand.CreateCid();

      response = string.Empty;
      // 30秒以内にViewerからの応答を待つ
      int uploadTimeLimit = Environment.TickCount + 30000;

      while (Environment.TickCount < uploadTimeLimit)
      {
        // A failed send waits UploadWait and retries with the same cid until the 30 seconds run
        // out.
        if (fileCommand.Send(cid, command))
        {
          System.Threading.Thread.Sleep(500);

          int watingTimeLimit = Environment.TickCount + 10000;
          bool recieved = false;
          while (Environment.TickCount < watingTimeLimit)
          {
            recieved = fileCommand.Receive(cid, out response);
            if (recieved)
              break;
            // Between polls this loop sleeps UploadWait, unlike the inner loop in
            // ConnectToNewServer.
            System.Threading.Thread.Sleep(this.config.BasicSpec.UploadWait);
          }
          if (recieved)
            break;
        }
        else
        {
          System.Threading.Thread.Sleep(this.config.BasicSpec.UploadWait);
        }
      }

      // A reply that never came leaves response as string.Empty, so an empty reply and a timeout
      // both return false.
      if (string.IsNullOrEmpty(response))
        return false;

      return true;
    }

    /// <summary>
    /// Sends UploadEnd. Every caller in this class ignores the result.
    /// </summary>
    private bool SendFinishUploadCommandNew()
    {
      string response;
      return SendCommandNew("UploadEnd", out response);
    }

    /// <summary>
    /// Start handshake for the file-command viewer. Only the reply "OK" (compared
    /// case-insensitively) means the viewer accepted. Any other reply is taken as a possibly
    /// running upload, and the user decides whether to force it. When aliveServerFlag is false,
    /// nothing is sent and the method returns true.
    /// </summary>
    private bool SendStartUploadCommandNew()
    {
      if (aliveServerFlag == true)
      {
        string response;
        // No reply, or an empty one, within the time limit fails the start through UploadError.
        if (!SendCommandNew("UploadStart", out response))
        {
          this.lastErrorMessage = "ビューワの応答がありません。";
          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Error, this.lastErrorMessage);
          }
          UploadError();
          return false;
        }
        
        // "OK" in any letter case counts as accepted.
        if (string.Compare(response, "OK", true) == 0)
          return true;

        string message = "他のエディタによりアップロードが開始されている可能性があります。\r\n"
                        + "他で使用中でない場合は、前回のアップロードに失敗している可能性があります。\r\n\r\n"
                        + "強制的にアップロードを行いますか？";
        string caption = "アップロードの中断";
        DialogResult result = ShowMessageBox(message, caption,
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question);
        if (result == DialogResult.No)
        {
          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Error, "ビューワはアップロード拒否のステータスを返しました。");
          }
          UploadError();
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Start handshake for the Remoting viewer: "connect", then "uploadstatus". If another upload
    /// appears active, the user is asked whether to force it; if so, "uploadabort" is sent. Then
    /// "upload" is sent, and finally "uploadstart". When aliveServerFlag is false, the whole
    /// handshake is skipped and the method returns true.
    /// </summary>
    private bool SendStartUploadCommandOld()
    {
      if (aliveServerFlag == true)
      {
        // 他のNextScreen Editorがアップロード中でないか調べる
        uploadStartFlag = false;	// この変数がTrueになるまでエラーの場合は書かない
        SetTextOfLabelInfo1("Viewerのアップロード準備中です....");

        // Each reply in this handshake must match its expected text exactly, including case.
        string ret = SendToServer("connect");
        // OK. connectが返されたかどうか
        if (ret != "OK. Ready.")
        {
          this.lastErrorMessage = "Viewerへの接続失敗。(Connect Fail)";
          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Error, this.lastErrorMessage);
          }
          UploadError();
          return false;
        }

        ret = SendToServer("uploadstatus");
        // "start" or "uploadding" means the viewer believes an upload is already running.
        if (ret == "start" || ret == "uploadding")
        {
          // 他のNextScreen Editorが使用中
          string message = "他のNextScreen Editorによりアップロードが開始されている可能性があります。\r\n"
                          + "他で使用中でない場合は、前回のアップロードに失敗している可能性があります。\r\n\r\n"
                          + "強制的にアップロードを行いますか？";
          string caption = "アップロードの中断";
          DialogResult result = ShowMessageBox(message, caption,
                                                  MessageBoxButtons.YesNo,
                                                  MessageBoxIcon.Question);
          if (result == DialogResult.No)
          {
            if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
            {
              log.Write(NsLog.Types.Error, "Viewerはアップロード中のステータスを返しました。");
            }
            UploadError();
            return false;
          }

          // アップロードを一応中断する
          ret = SendToServer("uploadabort");
          // If the abort reply is unexpected, the status is read again. Only "abort" lets the
          // forced upload go ahead.
          if (ret != "OK. Aborted.")
          {
            ret = SendToServer("uploadstatus");
            if (ret != "abort")
            {
              this.lastErrorMessage = "強制アップロード失敗。";
              // This dialog appears for every grade, unlike most errors here, which are only
              // logged for the list grades.
              ShowMessageBox(lastErrorMessage, "アップロードエラー",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
              UploadError();
              return false;
            }
          }

          if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
          {
            log.Write(NsLog.Types.Alert, "Viewerへの接続に失敗しましたが、ユーザーにより強制アップロードが選択されました。");
          }
        }

        // アップロード開始コマンドを送る
        ret = SendToServer("upload");
        // When "upload" is not accepted, the status is polled up to three times. Either the
        // accepted text or "ready" counts as success. If loop reaches countMax, all three polls
        // failed.
        if (ret != "OK. Upload is accepted.")
        {
          int loop = 0;
          int countMax = 3;
          // For example, replies "busy", "busy", "ready" leave the loop with loop = 2, below
          // countMax, so the upload goes on.
          for (; loop < countMax; loop++)
          {
            ret = SendToServer("uploadstatus");
            if (ret == "OK. Upload is accepted." || ret == "ready")
            {
              break;
            }
          }
          if (loop >= countMax)
          {
            this.lastErrorMessage = "Viewerのステータスをアップロードへ変更できません。" + ret;
            if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
            {
              log.Write(NsLog.Types.Alert, this.lastErrorMessage);
            }
            else
            {
              ShowMessageBox(lastErrorMessage, "アップロードエラー",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            UploadError();
            return false;
          }
        }

        // NextScreen Viewerのステータスを「ファイルのアップロード中」へ変更
        SendToServer("uploadstart");
        // The reply to "uploadstart" is not checked.
        return true;
      }

      return true;
    }

    // フォルダモード用 アップロード終了後のファイル削除処理
    private void RemoveFilesInUploadFolderAtFolderMode(string dataDir, string uploadDir, SourceDestinationFile[] folders)
    {
      //フォルダリストのクリア
      string folderList = Path.Combine(uploadDir, "folder.lst");
      try
      {
        // The old list is removed first, so a failed write below leaves no list at all rather than
        // a stale one.
        File.Delete(folderList);
      }
      catch { }

      // Full paths on the share of files to delete once the list has been written.
      List<string> folderListing = new List<string>();
      // Text of folder.lst: each folder's destination path on its own line, with a newline before
      // the first one. For example, folders A and B give a newline, A, a newline, B.
      string listContents = string.Empty;

      foreach (SourceDestinationFile file in folders)
      {
        try
        {
          listContents = string.Format("{0}{1}{2}", listContents, Environment.NewLine, file.destinationFile);

          // Only top-level files are compared, matching the one-level copy done by CopyContents.
          DirectoryInfo uploadedContents = new DirectoryInfo(Path.Combine(uploadDir, file.destinationFile));
          FileInfo[] uploadedFiles = uploadedContents.GetFiles();
          DirectoryInfo originalContents = new DirectoryInfo(Path.Combine(dataDir, file.sourceFile));
          FileInfo[] originalFiles = originalContents.GetFiles();

          foreach (FileInfo upFile in uploadedFiles)
          {
            bool fileNotExist = true;
            foreach (FileInfo orgFile in originalFiles)
            {
              // Names compare case-insensitively; an uploaded file with no same-named local file
              // becomes a delete candidate.
              if (string.Compare(upFile.Name, orgFile.Name, true) == 0)
              {
                fileNotExist = false; // orgFile not deleted
                break;
              }
            }

            if (fileNotExist)
            {
              // delete candidate
              folderListing.Add(upFile.FullName);
            }
          }
        }
        catch (Exception ex)
        {
          // A folder that cannot be listed is logged and skipped; its path is already in the list
          // text.
          if (log != null)
          {
            log.Write(NsLog.Types.Error, string.Format("フォルダモード用処理エラー。{0}", ex.Message));
          }
        }
      }

      try
      {
        // When NotCreateFolderListFile is set, the list is deleted above but not written again.
        if (this.NotCreateFolderListFile != true)
        {
          // folder.lstをコンテントのあるフォルダごとに作成する
          using (var sw = new StreamWriter(folderList, false, Encoding.UTF8))
          {
            sw.Write(listContents);
            sw.Flush();
            sw.Close();
          }
        }
      }
      catch (Exception ex)
      {
        if (log != null)
        {
          log.Write(NsLog.Types.Error, string.Format("フォルダモードリストの書き込みエラー。{0}", ex.Message));
        }

      }

      // The deletions happen after the list is written, and each failure is logged on its own.
      foreach (string filePath in folderListing)
      {
        try
        {
          File.Delete(filePath);
        }
        catch (Exception ex)
        {
          if (log != null)
          {
            log.Write(NsLog.Types.Error, string.Format("フォルダモードのファイル削除エラー。{0}", ex.Message));
          }
        }
      }
    }

    // アップロードフォルダ以下のステータスファイルに中止したことを書き込む
    private bool SetStatusFileToAbort()
    {
      string uploadDir;

      if (upload.Dir.StartsWith(@"\\"))
        uploadDir = upload.Dir;
      else
        uploadDir = @"\\" + upload.Address + @"\" + upload.Dir;

      // An unreachable share also returns false, like a failed write.
      try
      {
        // The status file at the destination root is overwritten with "abort", which stays until
        // DoUpload writes an end marker after a full copy.
        using (StreamWriter sw = new StreamWriter(uploadDir + "\\status"))
        {
          sw.WriteLine("abort");
          sw.Flush();
          sw.Close();
        }
      }
      catch (Exception ex)
      {
        // The exception text is left for the caller to log; nothing is shown here.
        lastErrorMessage = ex.Message;
        return false;
      }

      return true;
    }

    /// <summary>
    /// Copies each entry in order. A directory is created on the destination and its top-level
    /// files are copied by a recursive call; subfolders inside it are not listed. Without force, a
    /// file is copied only when it is missing on the destination or the source is newer. A source
    /// that is neither a file nor a directory counts as an error. Returns false on the first error
    /// or as soon as uploadThreadFlag is cleared.
    /// </summary>
    private bool CopyContents(string sourceDir, string destDir, SourceDestinationFile[] fileNames, bool force)
    {
      // sourceDir	コピー元ディレクトリ名
      // destDir	コピー先ディレクトリ名

      // fileNamesの各ファイル・ディレクトリを順にコピーする
      // ディレクトリなら再帰呼び出ししてコピー
      // ファイルならFile.Copyメソッドを使用してコピー

      foreach (var fileName in fileNames)
      {
        // Only the name, used for the label and the error text.
        string currentFile = Path.GetFileName(fileName.sourceFile);
        string sourceFile = Path.Combine(sourceDir, fileName.sourceFile);
        // 共有フォルダのパスを正規化しておく（Mono では \\server\share と / が混ざると GetDirectoryName の結果が使えない）
        string desttFile = Path.GetFullPath(Path.Combine(destDir, fileName.destinationFile));

        SetTextOfLabelInfo2(currentFile);
        DoRefreshOfLabelInfo2();

        // Recorded before the copy, so the timer handler can estimate progress within this file.
        currentProgress.fileName = sourceFile;
        currentProgress.startTicks = DateTime.Now.Ticks;
        currentProgress.progressBytes = 0;

        try
        {
          // ディレクトリの場合
          if (Directory.Exists(sourceFile))
          {
            // フォルダが存在していなかったら作成する
            if (!Directory.Exists(desttFile))
            {
              Directory.CreateDirectory(desttFile);
            }

            var dirInfo = new DirectoryInfo(sourceFile);

            List<SourceDestinationFile> fileList = new List<SourceDestinationFile>();
            foreach (var ent in dirInfo.GetFiles())
            {
              SourceDestinationFile sfiles = new SourceDestinationFile();
              // Entries stay relative to the original roots. For example, folder "m" and file
              // "a.jpg" give "m\a.jpg" as both source and destination.
              sfiles.sourceFile = Path.Combine(fileName.sourceFile, ent.Name);
              sfiles.destinationFile = Path.Combine(fileName.destinationFile, ent.Name);
              fileList.Add(sfiles);
            }

            // An empty directory is still created on the destination, but nothing is copied into
            // it.
            if (fileList.Count < 1) continue;

            // フォルダの中をループし、コピーする
            if (!uploadThreadFlag) return false;

            var fl = fileList.ToArray();
            // The recursive call gets the same roots, because the entries were already joined with
            // the folder's relative path.
            bool retVal = CopyContents(sourceDir, destDir,
                                        fl, force);

            if (retVal == false)
            {
              return false;
            }
          }
          else if (File.Exists(sourceFile))
          {
            // With force, every file is copied, overwriting any copy on the share.
            if (force)
            {
              if (!Directory.Exists(Path.GetDirectoryName(desttFile)))
              {
                // ディレクトリが存在していなかったら作る
                Directory.CreateDirectory(Path.GetDirectoryName(desttFile));
              }
              File.Copy(sourceFile, desttFile, true);
              RefreshProgressBar(sourceFile);  // コピー後にプログレスバーを更新
            }
            else
            {
              if (File.Exists(desttFile))
              {
                // Newer means a later last-write time on the local file than on the share's copy.
                DateTime sWriteTime = File.GetLastWriteTime(sourceFile);
                DateTime dWriteTime = File.GetLastWriteTime(desttFile);

                // A source that is not newer is left alone, but its size still counts toward
                // progress, so the bar still reaches the total.
                if (sWriteTime > dWriteTime)
                {
                  if (!Directory.Exists(Path.GetDirectoryName(desttFile)))
                  {
                    // ディレクトリが存在していなかったら作る
                    Directory.CreateDirectory(Path.GetDirectoryName(desttFile));
                  }
                  File.Copy(sourceFile, desttFile, true);
                  RefreshProgressBar(sourceFile); // コピー後にプログレスバーを更新
                }
                else
                {
                  RefreshProgressBar(sourceFile); // 更新されていない場合はスキップする
                }
              }
              else
              {
                if (!Directory.Exists(Path.GetDirectoryName(desttFile)))
                {
                  // ディレクトリが存在していなかったら作る
                  Directory.CreateDirectory(Path.GetDirectoryName(desttFile));
                }
                File.Copy(sourceFile, desttFile, true);
                RefreshProgressBar(sourceFile); // コピー後にプログレスバーを更新
              }
            }
          }
          else
          {
            // A missing source is thrown, so it goes through the same catch as copy errors.
            throw new Exception("転送元のファイルが存在しません。");
          }
        }
        catch (Exception ex)
        {
          // Every error stops the timer, whether or not the upload was cancelled.
          this.timerProgressBar.Stop();
          this.timerProgressBar.Enabled = false;
          // After a cancel, exceptions are swallowed here, and the uploadThreadFlag check below
          // returns false.
          if (uploadThreadFlag)
          {
            lastErrorMessage = "ファイル\""
                            + currentFile + "\"をアップロード中にエラーが発生しました。"
                            + ex.Message;
            if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
            {
              log.Write(NsLog.Types.Error, this.lastErrorMessage);
            }
            else
            {
              ShowMessageBox(lastErrorMessage, "アップロードエラー",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
          }
        }

        // Checked after each entry, so a cancel stops the copy between files.
        if (!uploadThreadFlag) return false;
      }

      return true;
    }

    // アップロードフォルダのチェックあるなければディレクトリ作成
    private bool ChechUploadDirectory()
    {
      string uploadDir;

      if (upload.Dir.StartsWith(@"\\"))
        uploadDir = upload.Dir;
      else
        uploadDir = @"\\" + upload.Address + @"\" + upload.Dir;

      string movieDstDir = uploadDir + "\\" + this.config.MovieDir;
      string imageDstDir = uploadDir + "\\" + this.config.ImageDir;
      string flashDstDir = uploadDir + "\\" + this.config.FlashDir;
      string telopDstDir = uploadDir + "\\" + this.config.TelopDir;
      string stageDstDir = uploadDir + "\\" + this.config.StageDir;
      string webDstDir = uploadDir + "\\" + this.config.WebDir;
      string channelDstDir = uploadDir + "\\" + this.config.ChannelDir;

      // Same root as in DoUpload. Each folder is created only when missing, and the first failure
      // stops and leaves its message for the caller.
      try
      {
        if (!Directory.Exists(movieDstDir))
        {
          Directory.CreateDirectory(movieDstDir);
        }
        if (!Directory.Exists(imageDstDir))
        {
          Directory.CreateDirectory(imageDstDir);
        }
        if (!Directory.Exists(flashDstDir))
        {
          Directory.CreateDirectory(flashDstDir);
        }
        if (!Directory.Exists(telopDstDir))
        {
          Directory.CreateDirectory(telopDstDir);
        }
        if (!Directory.Exists(webDstDir))
        {
          Directory.CreateDirectory(webDstDir);
        }
        if (!Directory.Exists(stageDstDir))
        {
          Directory.CreateDirectory(stageDstDir);
        }
        if (!Directory.Exists(channelDstDir))
        {
          Directory.CreateDirectory(channelDstDir);
        }
      }
      catch (Exception ex)
      {
        lastErrorMessage = ex.Message;
        return false;
      }

      return true;
    }

    // アップロードするファイルのサイズを取得
    private bool GetFileBytes()
    {
      FileInfo fileInfo;

      // Only these four media lists are sized; web and folder media are left out of the total.
      object[] fileLists = { this.imageFile, this.movieFile, this.flashFile, this.telopFile };

      foreach (ArrayList files in fileLists)
      {
        foreach (string s in files)
        {
          fileInfo = new FileInfo(config.DataDir + "\\" + s);
          // A missing file adds nothing.
          if (fileInfo.Exists)
          {
            totalFileBytes += fileInfo.Length;
          }
        }
      }

      // Stages sit under DataDir\StageDir, matching the copy source used in DoUpload.
      foreach (string stg in this.stageFile)
      {

        fileInfo = new FileInfo(config.DataDir + "\\" + config.StageDir + "\\"
                                                  + stg);
        if (fileInfo.Exists)
        {
          totalFileBytes += fileInfo.Length;
        }
      }

      // channelFile is already a full path, unlike the relative entries above.
      fileInfo = new FileInfo(this.channelFile);
      if (fileInfo.Exists)
      {
        totalFileBytes += fileInfo.Length;
      }
      // Always returns true; the sums add onto the zero set by InitializePreUpload.
      return true;
    }

    // プログレスバーを更新
    private bool RefreshProgressBar(string sourceFile)
    {
      // While the timer handler is updating, this call returns false and this file's size is not
      // added.
      if (progressFlag)
      {
        return false;
      }

      progressFlag = true;

      FileInfo fileInfo = new FileInfo(sourceFile);
      progFileBytes += fileInfo.Length;

      // Running percentage. For example, 30 MB copied of a 120 MB total gives 25.
      prog = (double)progFileBytes / totalFileBytes * 100.0;

      DoRefreshPanelProgress();
      // Also refreshes the whole form, through Invoke when called from the worker.
      DoRefresh();

      progressFlag = false;

      return true;
    }

    // タイマーイベント発生のたびにプログレスバーを更新
    private void RefreshProgressBar(object sender, System.EventArgs e)
    {
      // Ticks are ignored before copying starts, during another update, and before any file has
      // been recorded.
      if (!uploadStartFlag) return;
      if (progressFlag) return;
      if (currentProgress.fileName == null) return;
      progressFlag = true;

      // byte保存用変数
      FileInfo fileInfo = new FileInfo(currentProgress.fileName);
      // The estimate below works in units of 1000 ticks (0.1 ms). For example, 10,000,000 bytes
      // done when the current file started 10 s (100,000,000 ticks) after the thread gives 100
      // bytes per unit; 2 s into that file, 20,000 units give 2,000,000 bytes.
      long sourceFileBytes = fileInfo.Length;

      // 現在時刻を取得
      DateTime now = DateTime.Now;
      // 単位時間あたりの転送バイト数を求める
      long timeBytes = progFileBytes / ((currentProgress.startTicks - progressStartTicks) / 1000);

      // 処理中の開始からの時間で、転送されているであろうバイト数
      currentProgress.progressBytes = (now.Ticks - currentProgress.startTicks) / 1000 * timeBytes;
      // When the estimate would pass the whole current file, the bar is left alone until the next
      // file finishes.
      if (progFileBytes + sourceFileBytes < progFileBytes + currentProgress.progressBytes)
      {
        // 計測バイト数が現在のファイルの容量を超えてしまった場合は
        // 次のファイル転送まで計測を見送る
        progressFlag = false;
        return;
      }

      // プログレスバーを転送済み合計バイト数と処理中のバイト数で計算して、更新する
      prog = ((double)(progFileBytes + currentProgress.progressBytes) / totalFileBytes) * 100.0;

      // Repaints only the bar, through Invoke when needed.
      DoRefreshPanelProgress();

      progressFlag = false;
    }


    // アップロードに失敗した時の後処理
    private void UploadError()
    {
      // For the list grades this only stops the timer; the caller logs the failure and goes on.
      this.timerProgressBar.Stop();
      this.timerProgressBar.Enabled = false;
      if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
        return;

      string message = "アップロード中にエラーが発生しました。\r\n"
                          + "アップロードを中止します。";
      string caption = "アップロードエラー";
      ShowMessageBox(message, caption,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);

      ((ScheduleWindow)((UploadProcess)this.Owner).Owner).SetEnabled(true);
      ((ScheduleWindow)((UploadProcess)this.Owner).Owner).DoActivate();
      // The schedule window is re-enabled and activated first, then this form closes, then the
      // owner.
      DoCloseForm(); // 進捗フォームを閉じる
      ((UploadProcess)this.Owner).DoClose();
    }

    // アップロードがキャンセルされた時の後処理
    private void CanceledUpload()
    {
      string message = "アップロードはキャンセルされました。\r\nViewerが正常に表示されない場合は、再度アップロードをしてください。";
      string caption = "アップロードの中断";
      // The dialog shows for every grade; only the list grades also write the log entry.
      if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
      {
        log.Write(NsLog.Types.Normal, "アップロードはキャンセルされました。Viewerが正常に表示されない場合は、再度アップロードをしてください。");
      }
      ShowMessageBox(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      ((UploadProcess)this.Owner).Enabled = true;
      // Only this form closes; the owner is re-enabled and stays open.
      Close();
    }

    // サーバと接続できない時処理を続けるかどうか
    private bool ContinueUpload()
    {
      string message = "Viewerへの接続に失敗しました。Viewerが動作していない可能性があります。";
      message += "\r\nこのままアップロードを続けることができますが、複数のNextScreen Editorを使用している場合、システムを壊す恐れがあります。";
      message += "\r\n\r\nアップロードを続けますか？";
      string caption = "接続失敗";
      DialogResult result = ShowMessageBox(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
      // "Yes" goes on without the viewer; any other result stops.
      if (result == DialogResult.Yes)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    // サーバーにメッセージを送る
    private string SendToServer(string clientMessage)
    {
      string serverMessage = "";
      int cWait = config.BasicSpec.UploadWait;
      // UploadWait outside 1 to 10000 ms is replaced by 100 ms. For example, 0 gives a 100 ms wait
      // and 500 stays 500.
      if (cWait < 1 || cWait > 10000) cWait = 100;

      try
      {
        bool retStatus = false;
        // One exchange through the Remoting proxy: set the message, wait cWait, then read the
        // reply.
        serverObj.SetClientMessage(clientMessage);
        System.Threading.Thread.Sleep(cWait);
        serverMessage = serverObj.GetServerMessage();
        // "!EMPTY!" means no reply yet. Up to 60 more reads follow, 500 ms apart, so about 30
        // seconds at most.
        if (serverMessage == "!EMPTY!")
        {
          for (int i = 0; i < 60; i++)
          {
            serverMessage = serverObj.GetServerMessage();
            if (serverMessage == "!EMPTY!")
            {
              Thread.Sleep(500); //　0.5秒だけスリープ
            }
            else
            {
              retStatus = true;
              break;
            }
          }
          if (!retStatus)
          {
            // "ERROR" is also what the catch below returns, so the text alone does not tell a
            // timeout from an exception.
            return "ERROR";
          }
          else
          {
            return serverMessage;
          }
        }
      }
      catch (Exception ex)
      {
        this.lastErrorMessage = "サーバーへの接続中に例外エラーが発生しました。" + ex.Message;
        if (Grade == NextScreenDefine.Grades.Professional || Grade == NextScreenDefine.Grades.Basic || Grade == NextScreenDefine.Grades.Personal)
        {
          log.Write(NsLog.Types.Error, this.lastErrorMessage);
        }
        else
        {
          ShowMessageBox(this.lastErrorMessage, "接続エラー",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        return "ERROR";
      }
      // A first reply other than "!EMPTY!" is returned unchanged.
      return serverMessage;
    }


    //
    // スレッド実行中はコントロールを直接呼んではいけないので
    // Invoke で呼ぶためのDelegate processing
    //
    private delegate void SetTextCallback(string text);
    /// <summary>
    /// The wrappers from here on share one pattern. Called from the worker, each calls itself again
    /// on the UI thread through Invoke, which blocks until it is done. On the UI thread it updates
    /// the control directly.
    /// </summary>
    private void SetText(string text)
    {
      // メインスレッドから呼ばれ場合はそのまま処理を実行する
      if (this.InvokeRequired)
      {
        SetTextCallback d = new SetTextCallback(SetText);
        this.Invoke(d, new object[] { text });
      }
      else
        this.Text = text;
    }

    private delegate void DoRefreshCallback();
    private void DoRefresh()
    {
      if (this.InvokeRequired)
      {
        DoRefreshCallback d = new DoRefreshCallback(DoRefresh);
        this.Invoke(d);
      }
      else
        this.Refresh();
    }

    private delegate void SetTextOfLabelInfo1Callback(string text);
    private void SetTextOfLabelInfo1(string text)
    {
      // InvokeRequired is checked on the label but Invoke runs on the form; both were created on
      // the same thread in InitializeComponent.
      if (this.labelInfo1.InvokeRequired)
      {
        SetTextOfLabelInfo1Callback d = new SetTextOfLabelInfo1Callback(SetTextOfLabelInfo1);
        this.Invoke(d, new object[] { text });
      }
      else
        this.labelInfo1.Text = text;
    }

    private delegate void SetTextOfLabelInfo2Callback(string text);
    private void SetTextOfLabelInfo2(string text)
    {
      if (this.labelInfo2.InvokeRequired)
      {
        SetTextOfLabelInfo2Callback d = new SetTextOfLabelInfo2Callback(SetTextOfLabelInfo2);
        this.Invoke(d, new object[] { text });
      }
      else
        this.labelInfo2.Text = text;
    }

    private delegate void SetTextOfButtonCancelCallback(string text);
    private void SetTextOfButtonCancel(string text)
    {
      if (this.buttonCancel.InvokeRequired)
      {
        SetTextOfButtonCancelCallback d = new SetTextOfButtonCancelCallback(SetTextOfButtonCancel);
        this.Invoke(d, new object[] { text });
      }
      else
        this.buttonCancel.Text = text;
    }

    private delegate void DoRefreshOfLabelInfo1Callback();
    private void DoRefreshOfLabelInfo1()
    {
      if (this.labelInfo1.InvokeRequired)
      {
        DoRefreshOfLabelInfo1Callback d = new DoRefreshOfLabelInfo1Callback(DoRefreshOfLabelInfo1);
        this.Invoke(d);
      }
      else
        this.labelInfo1.Refresh();
    }

    private delegate void DoRefreshOfLabelInfo2Callback();
    private void DoRefreshOfLabelInfo2()
    {
      if (this.labelInfo2.InvokeRequired)
      {
        DoRefreshOfLabelInfo2Callback d = new DoRefreshOfLabelInfo2Callback(DoRefreshOfLabelInfo2);
        this.Invoke(d);
      }
      else
        this.labelInfo2.Refresh();
    }

    private delegate void SetEnabledOfCancelButtonCallback(bool enabled);
    private void SetEnabledOfCancelButton(bool enabled)
    {
      if (this.buttonCancel.InvokeRequired)
      {
        SetEnabledOfCancelButtonCallback d = new SetEnabledOfCancelButtonCallback(SetEnabledOfCancelButton);
        this.Invoke(d, new object[] { enabled });
      }
      else
        this.buttonCancel.Enabled = enabled;
    }

    private delegate void DoRefreshPanelProgressCallback();
    private void DoRefreshPanelProgress()
    {
      if (this.panelProgress.InvokeRequired)
      {
        DoRefreshPanelProgressCallback d = new DoRefreshPanelProgressCallback(DoRefreshPanelProgress);
        this.Invoke(d);
      }
      else
        this.panelProgress.Refresh();
    }

    private delegate void SetCursorCallback(System.Windows.Forms.Cursor cursor);
    private void SetCursor(System.Windows.Forms.Cursor cursor)
    {
      // メインスレッドから呼ばれ場合はそのまま処理を実行する
      if (this.InvokeRequired)
      {
        SetCursorCallback d = new SetCursorCallback(SetCursor);
        this.Invoke(d, new object[] { cursor });
      }
      else
        this.Cursor = cursor;
    }

    private delegate void DoCloseFormCallback();
    private void DoCloseForm()
    {

      if (this.InvokeRequired)
      {
        DoCloseFormCallback d = new DoCloseFormCallback(DoCloseForm);
        this.Invoke(d);
      }
      else
        Close();
    }

    private delegate void DoCloseParentFormCallback();
    private void DoCloseParentForm()
    {
      // 進捗フォームは先に閉じられているので、まだ開いているアップロード画面を通して呼ぶ
      if (this.Owner.InvokeRequired)
      {
        DoCloseParentFormCallback d = new DoCloseParentFormCallback(DoCloseParentForm);
        this.Owner.Invoke(d);
      }
      else
        ((UploadProcess)this.Owner).Close();
    }

    private delegate DialogResult ShowMessageBoxCallback(string text, string caption,
                                                      MessageBoxButtons buttons, MessageBoxIcon icon);

    /// <summary>
    /// Marshals the dialog to the UI thread and returns the user's choice to the worker thread that
    /// asked.
    /// </summary>
    private DialogResult ShowMessageBox(string text, string caption,
                                        MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      if (this.InvokeRequired)
      {
        ShowMessageBoxCallback d = new ShowMessageBoxCallback(ShowMessageBox);
        // The boxed result from Invoke is unboxed back to a DialogResult for the worker.
        return (DialogResult)this.Invoke(d, new object[] { text, caption, buttons, icon });
      }
      else
        return MessageBox.Show(this, text, caption, buttons, icon);
    }

    private delegate void SetUploadStatusCallback(string name, UploadStatus status);
    /// <summary>
    /// Updates one row's icon and status text on the UI thread. Image indexes 0, 1 and 2 are Right,
    /// OK and Critical in imageList1. The running row is selected so it stays highlighted.
    /// </summary>
    private void SetUploadStatus(string name, UploadStatus status)
    {
      // メインスレッドから呼ばれ場合はそのまま処理を実行する
      if (this.listView_UploadList.InvokeRequired)
      {
        SetUploadStatusCallback d = new SetUploadStatusCallback(SetUploadStatus);
        this.Invoke(d, new object[] { name, status });
        return;
      }

      // Looks the row up by name together with the current channel name, which the worker sets
      // before each channel.
      int index = GetIndexOfUploadListByName(name);
      // No matching row, as in the grades without a list, leaves the list unchanged.
      if (index < 0) return;

      switch (status)
      {
        case UploadStatus.Exec:
          listView_UploadList.Items[index].ImageIndex = 0;
          listView_UploadList.Items[index].SubItems[3].Text = "実行中";
          listView_UploadList.Items[index].Selected = true;
          break;
        case UploadStatus.OK:
          listView_UploadList.Items[index].ImageIndex = 1;
          listView_UploadList.Items[index].SubItems[3].Text = "OK";
          listView_UploadList.Items[index].Selected = false;
          break;
        case UploadStatus.NG:
          listView_UploadList.Items[index].ImageIndex = 2;
          listView_UploadList.Items[index].SubItems[3].Text = "NG";
          listView_UploadList.Items[index].Selected = false;
          break;
        default:
          // Index -1 clears the icon.
          listView_UploadList.Items[index].ImageIndex = -1;
          listView_UploadList.Items[index].SubItems[3].Text = "---";
          listView_UploadList.Items[index].Selected = false;
          break;
      }
    }

    /// <summary>
    /// A relative source path and its relative destination path. They are equal for all media and
    /// differ only for the channel file.
    /// </summary>
    struct SourceDestinationFile
    {
      public string sourceFile;
      public string destinationFile;
    }

    #region object lock

    /// <summary>
    /// Guards only notCreateFolderListFile; no other field in this class is read or written under a
    /// lock.
    /// </summary>
    private object _lockNotCreateFolderListFile = new object();
    #endregion object lock
  }
  #endregion
}
