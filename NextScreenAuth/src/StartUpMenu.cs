/*
 * Start-up menu form that runs inside an NsAuthor MDI parent and hands every action back to that
 * parent. Load reads the edition and an extra background image from the parent, and the link
 * handlers open the parent's stage, schedule, telop or config windows and then close or dispose
 * the menu. The parent's startWinFlag is the shared state, cleared on each way the menu goes away.
 * Painting draws dotted link underlines and a rule under the edition label. ExProductInfo is a
 * separate holder of five strings.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using static Ralvanex.NextScreen.NextScreenDefine;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	public class StartUpMenu : Form
	{
		/// <summary>
		/// Copied from the parent in StartUpMenu_Load and drawn in OnPaintBackground; it stays null
		/// until Load runs, so earlier paints show only the designer background.
		/// </summary>
		private Image exBkImage;
		private Container components = null;
		private System.Windows.Forms.LinkLabel linkLabelStage;
		private System.Windows.Forms.LinkLabel linkLabelSchedule;
		private System.Windows.Forms.LinkLabel linkLabelConfig;
		private System.Windows.Forms.LinkLabel linkLabelEmgTelop;
		private System.Windows.Forms.Label label_Edition;
		private System.Windows.Forms.LinkLabel linkLabel_SelectDataFolder;
		private LinkLabel linkLabelQuit;


		public StartUpMenu()
		{
			InitializeComponent();
		}
	
		protected override void Dispose( bool disposing )
		{
			// Clears the parent's start-window flag on every disposal path; the empty catch
			// absorbs a missing or non-NsAuthor MdiParent so disposal still completes.
			try{ ((NsAuthor)this.MdiParent).startWinFlag = false;}catch{}
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// The form's Paint and linkLabelStage's Paint both route to DrawWhiteUnderLine; no other
		/// label has a Paint handler.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartUpMenu));
			this.linkLabelStage = new System.Windows.Forms.LinkLabel();
			this.linkLabelSchedule = new System.Windows.Forms.LinkLabel();
			this.linkLabelQuit = new System.Windows.Forms.LinkLabel();
			this.linkLabelConfig = new System.Windows.Forms.LinkLabel();
			this.linkLabelEmgTelop = new System.Windows.Forms.LinkLabel();
			this.label_Edition = new System.Windows.Forms.Label();
			this.linkLabel_SelectDataFolder = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// linkLabelStage
			//
			this.linkLabelStage.BackColor = System.Drawing.Color.Transparent;
			this.linkLabelStage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.linkLabelStage.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.linkLabelStage.ForeColor = System.Drawing.Color.White;
			this.linkLabelStage.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.linkLabelStage.LinkColor = System.Drawing.Color.White;
			this.linkLabelStage.Location = new System.Drawing.Point(24, 96);
			this.linkLabelStage.Name = "linkLabelStage";
			this.linkLabelStage.Size = new System.Drawing.Size(200, 16);
			this.linkLabelStage.TabIndex = 1;
			this.linkLabelStage.TabStop = true;
			this.linkLabelStage.Text = "ステージの編集";
			this.linkLabelStage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkLabelStage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelStage_LinkClicked);
			this.linkLabelStage.Paint += new System.Windows.Forms.PaintEventHandler(this.DrawWhiteUnderLine);

			// 
			// linkLabelSchedule
			//
			this.linkLabelSchedule.BackColor = System.Drawing.Color.Transparent;
			this.linkLabelSchedule.Font = new System.Drawing.Font("MS UI Gothic", 10f,System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.linkLabelSchedule.ForeColor = System.Drawing.Color.White;
			this.linkLabelSchedule.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.linkLabelSchedule.LinkColor = System.Drawing.Color.White;
			this.linkLabelSchedule.Location = new System.Drawing.Point(24, 136);
			this.linkLabelSchedule.Name = "linkLabelSchedule";
			this.linkLabelSchedule.Size = new System.Drawing.Size(200, 16);
			this.linkLabelSchedule.TabIndex = 2;
			this.linkLabelSchedule.TabStop = true;
			this.linkLabelSchedule.Text = "スケジュールの編集";
			this.linkLabelSchedule.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkLabelSchedule.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelSchedule_LinkClicked);
			// 
			// linkLabelQuit
			//
			this.linkLabelQuit.BackColor = System.Drawing.Color.Transparent;
			this.linkLabelQuit.Font = new System.Drawing.Font("MS UI Gothic", 10f,System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.linkLabelQuit.ForeColor = System.Drawing.Color.White;
			this.linkLabelQuit.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.linkLabelQuit.LinkColor = System.Drawing.Color.White;
			this.linkLabelQuit.Location = new System.Drawing.Point(282, 239);
			this.linkLabelQuit.Name = "linkLabelQuit";
			this.linkLabelQuit.Size = new System.Drawing.Size(200, 16);
			this.linkLabelQuit.TabIndex = 5;
			this.linkLabelQuit.TabStop = true;
			this.linkLabelQuit.Text = "終了";
			this.linkLabelQuit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkLabelQuit.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelQuit_LinkClicked);
			// 
			// linkLabelConfig
			//
			this.linkLabelConfig.BackColor = System.Drawing.Color.Transparent;
			this.linkLabelConfig.Font = new System.Drawing.Font("MS UI Gothic", 10F,System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.linkLabelConfig.ForeColor = System.Drawing.Color.White;
			this.linkLabelConfig.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.linkLabelConfig.LinkColor = System.Drawing.Color.White;
			this.linkLabelConfig.Location = new System.Drawing.Point(24, 177);
			this.linkLabelConfig.Name = "linkLabelConfig";
			this.linkLabelConfig.Size = new System.Drawing.Size(200, 16);
			this.linkLabelConfig.TabIndex = 3;
			this.linkLabelConfig.TabStop = true;
			this.linkLabelConfig.Text = "設定";
			this.linkLabelConfig.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkLabelConfig.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelConfig_LinkClicked);
			// 
			// linkLabelEmgTelop
			//
			this.linkLabelEmgTelop.BackColor = System.Drawing.Color.Transparent;
			this.linkLabelEmgTelop.Font = new System.Drawing.Font("MS UI Gothic", 10F,System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.linkLabelEmgTelop.ForeColor = System.Drawing.Color.White;
			this.linkLabelEmgTelop.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.linkLabelEmgTelop.LinkColor = System.Drawing.Color.White;
			this.linkLabelEmgTelop.Location = new System.Drawing.Point(24, 217);
			this.linkLabelEmgTelop.Name = "linkLabelEmgTelop";
			this.linkLabelEmgTelop.Size = new System.Drawing.Size(200, 16);
			this.linkLabelEmgTelop.TabIndex = 4;
			this.linkLabelEmgTelop.TabStop = true;
			this.linkLabelEmgTelop.Text = "緊急告知テロップの設定";
			this.linkLabelEmgTelop.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkLabelEmgTelop.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelEmgTelop_LinkClicked);
			// 
			// label_Edition
			//
			this.label_Edition.Anchor = ((System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Right));
			this.label_Edition.BackColor = System.Drawing.Color.Transparent;
			this.label_Edition.ForeColor = System.Drawing.Color.White;
			this.label_Edition.Location = new System.Drawing.Point(292, 63);
			this.label_Edition.Name = "label_Edition";
			this.label_Edition.Size = new System.Drawing.Size(212, 13);
			this.label_Edition.TabIndex = 0;
			this.label_Edition.Text = "Edition";
			this.label_Edition.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// linkLabel_SelectDataFolder
			//
			this.linkLabel_SelectDataFolder.BackColor = System.Drawing.Color.Transparent;
			this.linkLabel_SelectDataFolder.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.linkLabel_SelectDataFolder.Font = new System.Drawing.Font("MS UI Gothic", 10f,System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.linkLabel_SelectDataFolder.ForeColor = System.Drawing.Color.White;
			this.linkLabel_SelectDataFolder.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.linkLabel_SelectDataFolder.LinkColor = System.Drawing.Color.White;
			this.linkLabel_SelectDataFolder.Location = new System.Drawing.Point(282, 96);
			this.linkLabel_SelectDataFolder.Name = "linkLabel_SelectDataFolder";
			this.linkLabel_SelectDataFolder.Size = new System.Drawing.Size(200, 16);
			this.linkLabel_SelectDataFolder.TabIndex = 6;
			this.linkLabel_SelectDataFolder.TabStop = true;
			this.linkLabel_SelectDataFolder.Text = "データフォルダの選択";
			this.linkLabel_SelectDataFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkLabel_SelectDataFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_SelectDataFolder_LinkClicked);
			// 
			// StartUpMenu
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.BackColor = System.Drawing.Color.MidnightBlue;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(506, 264);
			this.Controls.Add(this.linkLabel_SelectDataFolder);
			this.Controls.Add(this.label_Edition);
			this.Controls.Add(this.linkLabelConfig);
			this.Controls.Add(this.linkLabelEmgTelop);
			this.Controls.Add(this.linkLabelQuit);
			this.Controls.Add(this.linkLabelSchedule);
			this.Controls.Add(this.linkLabelStage);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "StartUpMenu";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "スタートメニュー";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.StartUpMenu_Closing);
			this.Load += new System.EventHandler(this.StartUpMenu_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.DrawWhiteUnderLine);
			this.ResumeLayout(false);
		}
		#endregion


		private void linkLabelStage_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			((NsAuthor)this.MdiParent).ShowSelectStage();
			((NsAuthor)this.MdiParent).startWinFlag = false;
			// Dispose, not Close, so StartUpMenu_Closing does not run here; the flag is cleared
			// just above and again in Dispose.
			this.Dispose();
		}

		private void linkLabelSchedule_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			((NsAuthor)this.MdiParent).ShowSchedule();
			// Dispose skips the Closing handler; startWinFlag is cleared only by Dispose itself on
			// this path.
			this.Dispose();
		}
		private void linkLabelQuit_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (((NsAuthor)this.MdiParent).stageWinFlag)
			{
				((NsAuthor)this.MdiParent).SaveStage();
			}
			// Exits only after SaveStage returns, so open stage work is written before the message
			// loops stop; stageWinFlag false skips saving.
			System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// Runs for Close calls (telop and config links) and for the window's own close box, but
		/// not for the Dispose calls in the stage and schedule handlers.
		/// </summary>
		private void StartUpMenu_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			((NsAuthor)this.MdiParent).startWinFlag = false;
		}

		private void StartUpMenu_Load(object sender, System.EventArgs e)
		{
			Grades grade = ((NsAuthor)this.MdiParent).grade;
			// Shows the enum member name, e.g. "blackboard Edition"; a value outside the enum
			// gives a null name and just " Edition".
			label_Edition.Text = string.Format("{0} Edition", Enum.GetName(typeof(Ralvanex.NextScreen.NextScreenDefine.Grades), grade));
			// These two editions get no schedule link, so only stage, config, telop and quit stay
			// reachable.
			if (grade == Grades.blackboard || grade == Grades.whiteboard)
			{
				this.linkLabelSchedule.Visible = false;
			}
			// Hidden for every edition, so its click handler is never reached from this menu.
			linkLabel_SelectDataFolder.Visible = false;
			exBkImage = ((NsAuthor)this.MdiParent).ExBkImage;
			// Forces Normal so the menu keeps its fixed 506x264 client size even if the MDI parent
			// would otherwise maximize it; the parent is then refreshed to repaint.
			this.WindowState = FormWindowState.Normal;
			((NsAuthor)this.MdiParent).Refresh();
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);
			// The extra image is drawn over the designer background, clipped to the client area
			// without scaling; when null only the base background shows.
			if (this.exBkImage != null)
			{
				Graphics g = pevent.Graphics;
				g.DrawImageUnscaledAndClipped(this.exBkImage, new Rectangle(0, 0, ClientSize.Width, ClientSize.Height));
			}
		}


		/// <summary>
		/// Uses Close, so StartUpMenu_Closing clears startWinFlag before disposal.
		/// </summary>
		private void linkLabelEmgTelop_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			((NsAuthor)this.MdiParent).ShowEmgTelop();
			this.Close();
		}

		private void linkLabelConfig_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// A config window is created only when none is in use; otherwise the existing one is
			// brought forward, so at most one is opened from here.
			if (!((NsAuthor)this.MdiParent).UseWindowFlag.Config)
			{
				ConfigWindow cw = new ConfigWindow();
				// Owned by the parent, not the menu, so the config window outlives this menu,
				// which closes at the end of the handler.
				cw.Owner = this.MdiParent;
				cw.SourceType = typeof(StartUpMenu);
				cw.Show();
				((NsAuthor)this.MdiParent).WindowHnd.Config = cw;
			}
			else
			{
				((NsAuthor)this.MdiParent).WindowHnd.Config.Activate();
			}
			this.Close();
		}

		/// <summary>
		/// The empty catch swallows any drawing error, so a paint pass never throws out of this
		/// handler.
		/// </summary>
		private void DrawWhiteUnderLine(object sender, PaintEventArgs e)
		{
			try
			{
			Graphics g = e.Graphics;
			Pen p = new Pen(Color.Silver, 0.5f);
			p.DashStyle = DashStyle.Dot;
			//linkLabel毎のライン
			foreach (Control c in this.Controls)
			{
				// Links with empty text get no underline.
				if ((c) is LinkLabel && c.Text!=string.Empty)
				{
					// Dotted line runs from 5 px inside the left edge to 20 px short of the right,
					// e.g. a 200 px link at x=24 gives 29..204.
					g.DrawLine(p, c.Left + 5, c.Top + c.Height, c.Left + c.Width - 20, c.Top + c.Height);
				}
			}
			p.Dispose();
			//タイトル下のライン
			{
				// Solid line from x=40 to the right edge of the client area, e.g. 40..506 at the
				// designer width of 506.
				int sx = 40;
				// Underline sits at the bottom of the edition label, e.g. 63+13 = 76.
				int sy = label_Edition.Top + label_Edition.Height;
				Point pt1 = new Point(sx, sy);
				Point pt2 = new Point(this.ClientSize.Width, sy);
				Pen p2 = new Pen(Color.Silver, 0.5f);
				g.DrawLine(p2, pt1, pt2);
				p2.Dispose();
			}
			}
			catch { }
		}

		/// <summary>
		/// ShowDialog blocks until the folder form closes, with this menu as owner; the menu itself
		/// stays open afterward.
		/// </summary>
		private void linkLabel_SelectDataFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			SelectDataFolderForm win = new SelectDataFolderForm();
			win.AppConfig = (((NsAuthor)this.MdiParent).Config);
			win.ShowDialog(this);


		}

	}
	/// <summary>
	/// Plain holder of five strings, each starting as string.Empty, so a fresh instance returns
	/// empty text rather than null until a setter is called.
	/// </summary>
	class ExProductInfo
	{
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Support
		{
			get { return support; }
			set { support = value; }
		}

		public string SupportUrl
		{
			get { return supportUrl; }
			set { supportUrl = value; }
		}

		public string Resaler
		{
			get { return resaler; }
			set { resaler = value; }
		}

		public string ResalerUrl
		{
			get { return resalerUrl; }
			set { resalerUrl = value; }
		}

		private string name = string.Empty;
		private string support = string.Empty;
		private string supportUrl = string.Empty;
		private string resaler = string.Empty;
		private string resalerUrl = string.Empty;

		public ExProductInfo() { }
	}
}
