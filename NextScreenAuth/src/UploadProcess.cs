/*
 * Dialog that confirms a schedule and stage upload, lets the user set upload options and, for some
 * grades, choose which channels and destinations receive the upload. On load it takes the Config
 * and channel list from the owning ScheduleWindow and its NsAuthor MDI parent. It then reads
 * channel destinations into a ChannelConfig and builds a two-level tree of channels and their
 * destinations. A check change in the tree goes through SetTreeNodeChecked, which first updates
 * the Selected flags in that ChannelConfig and then redraws the checks from them, while selecting
 * a node fills the detail list. The upload button saves the owner's channels and opens an
 * UploadProgress window modally, and closing the dialog writes the option checkboxes back to the
 * user settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Ralvanex.NextScreen;
using static Ralvanex.NextScreen.NextScreenDefine;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    /// <summary>
    /// UploadProcess の概要の説明です。
    /// </summary>
    public class UploadProcess : System.Windows.Forms.Form
    {
        /// <summary>
        /// Channel and destination model built in Load; the tree handlers read and change its
        /// Selected flags, so they depend on Load having run first.
        /// </summary>
        internal ChannelConfig chConfig;
        /// <summary>
        /// All channels taken from the owner in Load and handed to the ChannelConfig constructor.
        /// </summary>
        internal ArrayList channel;

        /// <summary>
        /// Settings object whose DataDir gives the folder holding the channel data; taken from the
        /// MDI parent in Load, or loaded fresh there when the parent has none.
        /// </summary>
        internal Config config;

        private System.Windows.Forms.Panel panelInformation;
        private System.Windows.Forms.Label labelInformation;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonUpload;
        private System.Windows.Forms.GroupBox groupBoxLine1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelConfigUpload;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// These three option checkboxes are internal, so other types in the assembly can read
        /// them; their starting states come from the user settings in Load.
        /// </summary>
        internal System.Windows.Forms.CheckBox checkBoxSoonUpdate;
        internal System.Windows.Forms.CheckBox checkBoxUploadForce;
        private System.Windows.Forms.Label label_SelectChannel;
        private System.Windows.Forms.TreeView treeView_ChannelList;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ListView listView_Detail;
        private System.Windows.Forms.ColumnHeader columnHeader_Item;
        private System.Windows.Forms.ColumnHeader columnHeader_Value;
        private System.Windows.Forms.Label label_Detail;
        internal System.Windows.Forms.CheckBox checkBoxNotCreateFolderList;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Read from the owning ScheduleWindow on every access, so it can't be used before Owner is
        /// set, and the cast fails if the owner is another kind of form.
        /// </summary>
        internal Grades Grade
        {
            get { return ((ScheduleWindow)this.Owner).Grade; }
        }

        /// <summary>
        /// The information text is assigned after InitializeComponent, because the label only
        /// exists once that has run.
        /// </summary>
        public UploadProcess()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            this.labelInformation.Text =
              "スケジュールとステージをアップロードします。\n" +
              "アップロードは時間がかかります。途中でキャンセルするとシステムに障害が出る可能性があります。ご注意ください。\n\n" +
              "アップロードされたスケジュールおよびステージは、次にNextScreen Viewerが起動するときに更新されます。\n" +
              "アップロード後、すぐに更新させるには、下のアップロード・オプションで「アップロード後すぐに更新」にチェックを入れてください。\n" +
              "更新には時間がかかることがあります。更新中はバックグラウンドが表示されます。\n" +
              "※アップロード時にすべてのスケジュールが自動的に保存されます。\n";
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ((ScheduleWindow)this.Owner).Enabled = true;
            // The owner's Enabled is set to true above on every Dispose call, including when
            // disposing is false; the designer container is released only when disposing is true.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base class runs last, so the owner and components are dealt with while the form
            // is still intact.
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploadProcess));
            this.panelInformation = new System.Windows.Forms.Panel();
            this.labelInformation = new System.Windows.Forms.Label();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonUpload = new System.Windows.Forms.Button();
            this.groupBoxLine1 = new System.Windows.Forms.GroupBox();
            this.labelConfigUpload = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxSoonUpdate = new System.Windows.Forms.CheckBox();
            this.checkBoxUploadForce = new System.Windows.Forms.CheckBox();
            this.label_SelectChannel = new System.Windows.Forms.Label();
            this.treeView_ChannelList = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.listView_Detail = new System.Windows.Forms.ListView();
            this.columnHeader_Item = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader_Value = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.label_Detail = new System.Windows.Forms.Label();
            this.checkBoxNotCreateFolderList = new System.Windows.Forms.CheckBox();
            this.panelInformation.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelInformation
            // 
            this.panelInformation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelInformation.BackColor = System.Drawing.Color.White;
            this.panelInformation.Controls.Add(this.labelInformation);
            this.panelInformation.Location = new System.Drawing.Point(0, 0);
            this.panelInformation.Name = "panelInformation";
            this.panelInformation.Size = new System.Drawing.Size(511, 138);
            this.panelInformation.TabIndex = 0;
            // 
            // labelInformation
            // 
            this.labelInformation.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInformation.Location = new System.Drawing.Point(8, 8);
            this.labelInformation.Name = "labelInformation";
            this.labelInformation.Size = new System.Drawing.Size(495, 130);
            this.labelInformation.TabIndex = 0;
            // 
            // panelButtons
            // 
            this.panelButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonUpload);
            this.panelButtons.Location = new System.Drawing.Point(0, 415);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(511, 32);
            this.panelButtons.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(424, 4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonUpload
            // 
            this.buttonUpload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUpload.Location = new System.Drawing.Point(343, 4);
            this.buttonUpload.Name = "buttonUpload";
            this.buttonUpload.Size = new System.Drawing.Size(75, 23);
            this.buttonUpload.TabIndex = 0;
            this.buttonUpload.Text = "アップロード";
            this.buttonUpload.Click += new System.EventHandler(this.buttonUpload_Click);
            // 
            // groupBoxLine1
            // 
            this.groupBoxLine1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxLine1.Location = new System.Drawing.Point(0, 407);
            this.groupBoxLine1.Name = "groupBoxLine1";
            this.groupBoxLine1.Size = new System.Drawing.Size(511, 2);
            this.groupBoxLine1.TabIndex = 2;
            this.groupBoxLine1.TabStop = false;
            // 
            // labelConfigUpload
            // 
            this.labelConfigUpload.Location = new System.Drawing.Point(2, 149);
            this.labelConfigUpload.Name = "labelConfigUpload";
            this.labelConfigUpload.Size = new System.Drawing.Size(128, 16);
            this.labelConfigUpload.TabIndex = 3;
            this.labelConfigUpload.Text = "アップロード・オプション";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(122, 153);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(367, 2);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            // 
            // checkBoxSoonUpdate
            // 
            this.checkBoxSoonUpdate.AutoSize = true;
            this.checkBoxSoonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxSoonUpdate.Location = new System.Drawing.Point(4, 168);
            this.checkBoxSoonUpdate.Name = "checkBoxSoonUpdate";
            this.checkBoxSoonUpdate.Size = new System.Drawing.Size(146, 17);
            this.checkBoxSoonUpdate.TabIndex = 5;
            this.checkBoxSoonUpdate.Text = "アップロード後すぐに更新";
            // 
            // checkBoxUploadForce
            // 
            this.checkBoxUploadForce.AutoSize = true;
            this.checkBoxUploadForce.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxUploadForce.Location = new System.Drawing.Point(156, 168);
            this.checkBoxUploadForce.Name = "checkBoxUploadForce";
            this.checkBoxUploadForce.Size = new System.Drawing.Size(191, 17);
            this.checkBoxUploadForce.TabIndex = 6;
            this.checkBoxUploadForce.Text = "ファイルの更新時間をチェックしない";
            // 
            // label_SelectChannel
            // 
            this.label_SelectChannel.AutoSize = true;
            this.label_SelectChannel.Location = new System.Drawing.Point(16, 206);
            this.label_SelectChannel.Name = "label_SelectChannel";
            this.label_SelectChannel.Size = new System.Drawing.Size(153, 12);
            this.label_SelectChannel.TabIndex = 8;
            this.label_SelectChannel.Text = "アップロード対象チャネルの選択";
            // 
            // treeView_ChannelList
            // 
            this.treeView_ChannelList.CheckBoxes = true;
            this.treeView_ChannelList.ImageIndex = 0;
            this.treeView_ChannelList.ImageList = this.imageList1;
            this.treeView_ChannelList.Location = new System.Drawing.Point(18, 221);
            this.treeView_ChannelList.Name = "treeView_ChannelList";
            this.treeView_ChannelList.SelectedImageIndex = 0;
            this.treeView_ChannelList.Size = new System.Drawing.Size(239, 179);
            this.treeView_ChannelList.TabIndex = 9;
            this.treeView_ChannelList.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_ChannelList_AfterCheck);
            this.treeView_ChannelList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_ChannelList_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "servers.ico");
            this.imageList1.Images.SetKeyName(1, "Computer.ico");
            // 
            // listView_Detail
            // 
            this.listView_Detail.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                        this.columnHeader_Item,
                        this.columnHeader_Value});
            this.listView_Detail.FullRowSelect = true;
            this.listView_Detail.GridLines = true;
            this.listView_Detail.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_Detail.Location = new System.Drawing.Point(274, 221);
            this.listView_Detail.Name = "listView_Detail";
            this.listView_Detail.Size = new System.Drawing.Size(225, 179);
            this.listView_Detail.TabIndex = 10;
            this.listView_Detail.UseCompatibleStateImageBehavior = false;
            this.listView_Detail.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader_Item
            // 
            this.columnHeader_Item.Text = "項目";
            this.columnHeader_Item.Width = 62;
            // 
            // columnHeader_Value
            // 
            this.columnHeader_Value.Text = "内容";
            this.columnHeader_Value.Width = 134;
            // 
            // label_Detail
            // 
            this.label_Detail.AutoSize = true;
            this.label_Detail.BackColor = System.Drawing.Color.Transparent;
            this.label_Detail.Location = new System.Drawing.Point(272, 206);
            this.label_Detail.Name = "label_Detail";
            this.label_Detail.Size = new System.Drawing.Size(29, 12);
            this.label_Detail.TabIndex = 11;
            this.label_Detail.Text = "詳細";
            // 
            // checkBoxNotCreateFolderList
            // 
            this.checkBoxNotCreateFolderList.AutoSize = true;
            this.checkBoxNotCreateFolderList.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxNotCreateFolderList.Location = new System.Drawing.Point(353, 168);
            this.checkBoxNotCreateFolderList.Name = "checkBoxNotCreateFolderList";
            this.checkBoxNotCreateFolderList.Size = new System.Drawing.Size(151, 17);
            this.checkBoxNotCreateFolderList.TabIndex = 12;
            this.checkBoxNotCreateFolderList.Text = "フォルダリストを生成しない";
            // 
            // UploadProcess
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(511, 448);
            this.Controls.Add(this.checkBoxNotCreateFolderList);
            this.Controls.Add(this.listView_Detail);
            this.Controls.Add(this.label_Detail);
            this.Controls.Add(this.treeView_ChannelList);
            this.Controls.Add(this.label_SelectChannel);
            this.Controls.Add(this.checkBoxUploadForce);
            this.Controls.Add(this.checkBoxSoonUpdate);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labelConfigUpload);
            this.Controls.Add(this.groupBoxLine1);
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.panelInformation);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UploadProcess";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "アップロード";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UploadProcess_FormClosing);
            this.Load += new System.EventHandler(this.UploadProcess_Load);
            this.panelInformation.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Close raises FormClosing, so the option states are written to the settings even when the
        /// user cancels.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The owner's channel settings are saved before the progress window starts, so the upload
        /// works from the latest saved state.
        /// </summary>
        private void buttonUpload_Click(object sender, System.EventArgs e)
        {
            // 最新のチャネル設定を保存しておく
            ((ScheduleWindow)this.Owner).SaveChannel();

            // A new progress window is made on every click.
            UploadProgress progress = new UploadProgress();
            // Owning the progress window lets it reach this dialog, for example through DoClose.
            // ShowDialog blocks this handler until the progress window closes.
            progress.Owner = this;
            // The folder-list option is the only one handed to the progress window as a property
            // here.
            progress.NotCreateFolderListFile = this.checkBoxNotCreateFolderList.Checked;
            // The progress window is modal, and this handler does not return until that window has
            // closed.
            progress.ShowDialog();
        }

        /// <summary>
        /// Has the same signature as DoClose so DoClose can be wrapped and passed to Invoke.
        /// </summary>
        delegate void DoCloseCallback();

        /// <summary>
        /// クローズさせます。
        /// </summary>
        internal void DoClose()
        {
            // invokeが必要かどうか
            if (this.InvokeRequired)
            {
                // Invoke runs DoClose again on the UI thread, where InvokeRequired is false and
                // the form closes. The calling thread blocks until that has finished.
                DoCloseCallback callBack = new DoCloseCallback(DoClose);
                this.Invoke(callBack);
            }
            else
            {
                // On the UI thread the form closes directly, which also runs FormClosing and saves
                // the options.
                Close();
            }
        }

        /// <summary>
        /// チャネルのロードを行う
        /// </summary>
        private void UploadProcess_Load(object sender, System.EventArgs e)
        {
            // 簡易版だった場合は、チャネルの設定を無効にする
            if (this.Grade == Grades.Full ||
                this.Grade == Grades.Standard ||
                this.Grade == Grades.Premium)
            {
                // The channel tree and detail list appear only for these grades. The form height
                // changes with them, 472 with the section and 271 without it, so the lower
                // controls are cut off when hidden.
                this.label_SelectChannel.Visible = true;
                this.treeView_ChannelList.Visible = true;
                this.label_Detail.Visible = true;
                this.listView_Detail.Visible = true;
                // 位置調整
                this.Height = 472;
            }
            else
            {
                this.label_SelectChannel.Visible = false;
                this.treeView_ChannelList.Visible = false;
                this.label_Detail.Visible = false;
                this.listView_Detail.Visible = false;
                // 位置調整
                this.Height = 271;
            }

            // 親ウィンドウから、Configを取得する。
            this.config = ((NsAuthor)((ScheduleWindow)Owner).MdiParent).Config;
            // If the main window holds no Config, a fresh one is loaded here so that DataDir below
            // is always available.
            if (this.config == null)
            {
                // でも、ロードできてない
                this.config = new Config();
                // GetConfigAll fills the new Config, which is then kept in the config field for
                // the rest of the dialog's life.
                this.config.GetConfigAll();
            }

            // 全チャネルリストを取得
            this.channel = ((ScheduleWindow)Owner).AllChannels;

            // チャネルを作成する親ディレクトリを取得
            string dataDir = config.DataDir;

            // channel名のディレクトリを取得
            string channelDir = dataDir + @"\" + "channel";

            // The destination limit comes from the MDI parent and is passed to ReadFromXml when
            // the channel data is read.
            int MaxDestination = ((NsAuthor)((ScheduleWindow)this.Owner).MdiParent).maxDestination;

            // コストラクタを読んで
            this.chConfig = new ChannelConfig(channelDir, this.channel, this.config);
            // チャネル情報を取得
            this.chConfig.ReadFromXml(MaxDestination);
            // The tree is filled only for the grades that show it. For other grades the channel
            // data is still read, but it is not displayed.
            if (this.Grade == Grades.Full ||
                this.Grade == Grades.Standard ||
                this.Grade == Grades.Premium)
            {
                // 一覧を更新
                SetChannelList();
            }

            // オプションを取得
            this.checkBoxSoonUpdate.Checked = global::Ralvanex.NextScreen.NextScreenAuthor.Properties.Settings.Default.UpdateAsSoonAs;
            // The upload options are read back from the user settings on each load. FormClosing
            // writes them back, so they carry over between sessions.
            this.checkBoxUploadForce.Checked = global::Ralvanex.NextScreen.NextScreenAuthor.Properties.Settings.Default.UncheckFileTime;
            // All three checkboxes are set here after the channel data, so their states do not
            // depend on the grade.
            this.checkBoxNotCreateFolderList.Checked = global::Ralvanex.NextScreen.NextScreenAuthor.Properties.Settings.Default.NotCreateFolderList;
        }

        /// <summary>
        /// Builds the channel tree from chConfig and also adjusts the model: a channel with no
        /// selected destination has its stored Selected flag cleared. Channel nodes use image 0 and
        /// destination nodes image 1 of imageList1. Example: a channel whose three destinations are
        /// all unselected ends with count 0, so its Selected becomes false and its node is shown
        /// unchecked.
        /// </summary>
        private void SetChannelList()
        {
            // The tree is rebuilt from scratch each time. If there is no destination data, it is
            // left empty.
            this.treeView_ChannelList.Nodes.Clear();

            // チャネル情報がなければ、リクエスト失敗
            if (this.chConfig.ChannelDestinaions == null)
            {
                // With no destination data the tree stays empty after the Clear above.
                return;
            }

            // 入っているチャネルをすべて確認しノードを作成する
            foreach (ChannelConfig.ChannelDestinaion destination in this.chConfig.ChannelDestinaions)
            {
                // Nodes show the channel name rather than its ID; the tree handlers turn this text
                // back into an ID with GetChannelIdByName.
                string channelName = chConfig.GetChannelNameById(destination.ChannelId);
                // Destinations whose channel ID has no name are skipped, so they get no tree node
                // and cannot be selected here.
                if (channelName == string.Empty)
                    continue;

                // チャネルのルートノードを作成
                TreeNode channelNode = new TreeNode(channelName, 0, 0);
                
                // Counts selected destinations. If there are none, the channel is shown unchecked
                // even if its stored flag was set.
                int count = 0;
                // アップロードの項目ごとにノードを作成
                foreach (Config.UploadInfo upinfo in destination.Destination)
                {
                    // The node text is the DestinationName, which SetTreeNodeChecked and
                    // AfterSelect later use to find this UploadInfo again through
                    // GetDestinationByName.
                    TreeNode node = new TreeNode(upinfo.DestinationName, 1, 1);
                    if ( upinfo.Selected )
                        count++;
                    // Any AfterCheck raised by this assignment carries no mouse or keyboard
                    // action, so the handler ignores it and the model is not touched.
                    node.Checked = upinfo.Selected;
                    channelNode.Nodes.Add(node);
                }

                // アップロード先が設定されていなかったらチェックを外す。
                if (channelNode.Nodes.Count < 1)
                {
                    // A channel with no destinations is forced unselected and greyed. The Selected
                    // flag on the model object changes too, not only the display.
                    destination.Selected = false;
                    // The greyed node can still be clicked; the AfterCheck handler unchecks a root
                    // without children again.
                    channelNode.ForeColor = SystemColors.GrayText;
                }

                // 項目なしの場合は親も未チェック
                if (count < 1)
                    destination.Selected = false;             


                // 親ノードのチェックを行う
                channelNode.Checked = destination.Selected;

                // Channels are added in the order of ChannelDestinaions, skipping the ones with no
                // name.
                this.treeView_ChannelList.Nodes.Add(channelNode);
            }
        }

        /// <summary>
        /// Only checks made by the user are handled; checks set in code arrive with the Unknown
        /// action and are skipped, which keeps SetTreeNodeChecked from triggering itself.
        /// </summary>
        private void treeView_ChannelList_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // チェックされたノードがアクションなら
            if ( e.Action == TreeViewAction.ByMouse 
                || e.Action == TreeViewAction.ByKeyboard ){

                // 親がルートだったら
                if ( e.Node.Parent == null && e.Node.LastNode == null) {
                    // 親はチェックしない
                    e.Node.Checked = false;
                    // The Checked assignment above raises AfterCheck again with an Unknown action,
                    // which this handler skips, so nothing loops and the model is left unchanged.
                    return;
                }

                // ステータスをノードに反映する
                SetTreeNodeChecked(e.Node, e.Node.Checked);
            }
        }

        /// <summary>
        /// ノードをチェックする。Configとも反映させる
        /// </summary>
        /// <param name="node"></param>
        private void SetTreeNodeChecked(TreeNode node, bool flag)
        {
            // True when the clicked node is a root, that is a channel; false for a destination
            // under a channel.
            bool isChannelNode = false;

            // A destination node is resolved through its parent's text, so channel names must be
            // unique in the tree for the ID lookup to find the right channel.
            string nodeName = node.Text;
            if (node.Parent == null)
            {
                isChannelNode = true;
            }
            else
            {
                // アップロード先を設定した場合は、チャネルもチェックを入れる
                nodeName = node.Parent.Text;
            }

            // チャネルに対して、アップロード先IDをもらい
            string channelId = this.chConfig.GetChannelIdByName(nodeName);
            // チャネルIDを渡すと、依存するアップロード先の情報を持ったChannelDestinaionが返ってくる
            ChannelConfig.ChannelDestinaion destinationInfo = this.chConfig.GetDestinationsByChannelId(channelId);

            // チャネルのチェックなら
            if (isChannelNode)
            {
                // Checking or unchecking a channel sets every one of its destinations to the same
                // flag.
                destinationInfo.Selected = flag;
                // チャネルのアップロード先リストをチェックする
                foreach (Config.UploadInfo upinfo in destinationInfo.Destination)
                {
                    // アップロード先と
                    upinfo.Selected = flag;
                }
            }
            // アップロード先のチェックなら
            else
            {
                // Node にフラグの状態を更新
                Config.UploadInfo nodeInfo = destinationInfo.GetDestinationByName(node.Text);
                // The clicked destination's flag is stored first, so the count in the clear branch
                // below already sees it as unselected.
                nodeInfo.Selected = flag;

                // Checking any one destination always selects its channel, because a channel
                // counts as selected while at least one destination is selected.
                if (flag)
                {
                    // 親がまだ選択されていなかったら
                    // 親を反映しなおす
                    destinationInfo.Selected = true;
                }
                else
                {
                    // １つ以上アップロード先にチェックが入っていたら
                    // チャネルはチェックしておく
                    int count = 0;
                    // This counts the unselected destinations. When that equals the total, none is
                    // selected and the channel is cleared. With zero destinations both counts are
                    // 0, so the channel is also cleared.
                    foreach (Config.UploadInfo upinfo in destinationInfo.Destination)
                    {
                        if (upinfo.Selected == false)
                            count++;
                    }

                    // チェックされているものが１つもなかったら falseにする
                    if (count == destinationInfo.Destination.Count)
                    {
                        // Example: unchecking one of three destinations while the other two are
                        // already unselected gives count 3, equal to Count 3, so the channel is
                        // cleared; if one other is still selected, count is 2 and the channel
                        // stays selected.
                        destinationInfo.Selected = false;
                    }
                }
            }

            {
                // The channel node is always the one redrawn, whether a channel or one of its
                // destinations was clicked.
                TreeNode nodeToCheck = null;
                if (isChannelNode)
                {
                    nodeToCheck = node;
                }
                else
                {
                    nodeToCheck = node.Parent;
                }

                // The tree is rewritten from the model rather than from the clicked state, so the
                // parent and all siblings match the Selected flags worked out above. These
                // programmatic Checked changes raise AfterCheck with an Unknown action, which the
                // handler ignores.
                nodeToCheck.Checked = destinationInfo.Selected;
                foreach (TreeNode nd in nodeToCheck.Nodes)
                {
                    Config.UploadInfo childInfo = destinationInfo.GetDestinationByName(nd.Text);
                    // For a channel click every child takes the channel's flag; for a destination
                    // click the siblings keep the flags the model already held.
                    nd.Checked = childInfo.Selected;
                }
            }
        }




        /// <summary>
        /// Fills the detail list for the selected node with type, ID and name for a channel, or
        /// with type, ID, name, address, share name and upload method for a destination.
        /// </summary>
        private void treeView_ChannelList_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            bool isChannelNode = false;
            TreeNode node = e.Node;
            string nodeName = node.Text;

            // 親がルートだったらチャネル名
            if (node.Parent == null)
            {
                // チャネル名
                isChannelNode = true;
            }
            else
            {
                // 親がルートでないなら、親がチャネル名
                nodeName = node.Parent.Text;
            }

            // チャネルIDとそれについている先をもらう
            System.Collections.Generic.List<NodeInfo> infoStrings = new List<NodeInfo>();

            // チャネル
            // IDを表示
            string channelId = this.chConfig.GetChannelIdByName(nodeName);
            

            // チャネルなら
            if ( isChannelNode )
            {
                NodeInfo nodeInfo = new NodeInfo(); 

                nodeInfo.Item = "タイプ";
                nodeInfo.Value = "チャネル";
                infoStrings.Add(nodeInfo);

                // NodeInfo is a struct, so each Add stores a copy. Reusing the same variable for
                // the following rows does not change rows already added to the list.
                nodeInfo = new NodeInfo();
                nodeInfo.Item = "ID";
                // The ID shown is resolved from the node text through chConfig, not stored on the
                // node itself.
                nodeInfo.Value = channelId;
                infoStrings.Add(nodeInfo);

                // チャネル名を表示
                nodeInfo.Item = "名前";
                // The name is looked up again from the ID, so this row shows the stored channel
                // name for that ID.
                nodeInfo.Value = this.chConfig.GetChannelNameById(channelId);
                infoStrings.Add(nodeInfo);

            }
            else
            {
                // チャネルに依存しているアップロード先を取得
                ChannelConfig.ChannelDestinaion destination = this.chConfig.GetDestinationsByChannelId(channelId);

                // アップロード先それぞれの情報をえる
                Config.UploadInfo upinfo;
                // The destination is found by its name among the destinations of the parent
                // channel.
                upinfo = destination.GetDestinationByName(node.Text);

                NodeInfo nodeInfo = new NodeInfo();

                nodeInfo.Item = "タイプ";
                nodeInfo.Value = "アップロード先";
                infoStrings.Add(nodeInfo);

                nodeInfo = new NodeInfo();
                nodeInfo.Item = "ID";
                nodeInfo.Value = upinfo.DestinationId;
                infoStrings.Add(nodeInfo);

                // 名前
                nodeInfo.Item = "名前";
                nodeInfo.Value = upinfo.DestinationName;
                infoStrings.Add(nodeInfo);

                // アドレス、サーバ
                nodeInfo.Item = "アドレス";
                nodeInfo.Value = upinfo.Address;
                infoStrings.Add(nodeInfo);

                // 共有名。ボリューム名、フォルダ
                nodeInfo.Item = "共有名";
                nodeInfo.Value = upinfo.Dir;
                infoStrings.Add(nodeInfo);

                nodeInfo.Item = "アップロード方式";
                // UseOldUpload picks which of the two upload method labels is shown.
                if (upinfo.UseOldUpload)
                {
                    nodeInfo.Value = "旧タイプ";
                }
                else
                {
                    nodeInfo.Value = "新タイプ";
                }
                infoStrings.Add(nodeInfo);
            }

            // 一覧を更新
            this.listView_Detail.Items.Clear();

            // The list was cleared just above, so each selection shows only its own rows, one per
            // NodeInfo in the order they were added.
            foreach (NodeInfo node_string in infoStrings)
            {
                string[] info ={
                                         node_string.Item,
                                         node_string.Value
                    };
                // The two-element array becomes the item text and its subitem, matching the 項目 and
                // 内容 columns.
                ListViewItem item = new ListViewItem(info);
                this.listView_Detail.Items.Add(item);

            }
        }

        /// <summary>
        /// Row type used only to gather the detail rows before they are turned into ListViewItems.
        /// </summary>
        struct NodeInfo
        {
            public string Item;
            public string Value;
        }

        /// <summary>
        /// Mirrors the end of UploadProcess_Load: each of the three settings receives the state of
        /// its matching checkbox.
        /// </summary>
        private void UploadProcess_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The checkbox states are copied into the settings on every close, whether or not an
            // upload was done.
            Ralvanex.NextScreen.NextScreenAuthor.Properties.Settings.Default.UpdateAsSoonAs = this.checkBoxSoonUpdate.Checked;
            Ralvanex.NextScreen.NextScreenAuthor.Properties.Settings.Default.UncheckFileTime = this.checkBoxUploadForce.Checked;
            Ralvanex.NextScreen.NextScreenAuthor.Properties.Settings.Default.NotCreateFolderList = this.checkBoxNotCreateFolderList.Checked;
        }
    }
}
