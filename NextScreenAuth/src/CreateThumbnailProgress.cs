/*
 * Shows a marquee progress box while the thumbnail process runs and closes itself once that
 * process is gone. Load places the box over the owner and starts a 500 ms timer. Each tick is
 * ignored for the first START_WAIT milliseconds; after that, the box closes as soon as
 * Thumbnail.IsProcessAlive returns false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// サムネール作成中を示す小窓。作成プログラム（Thumbnail）が終わったら自分で閉じる。
	/// </summary>
	public class CreateThumbnailProgress : Form
	{
		// 作成プログラムが起動するまで待つ時間（ミリ秒）
		private const int START_WAIT = 2000;

		private Label label_message;
		private ProgressBar progressBar1;
		private Button button_close;
		private Timer timer1;
		private DateTime _shownTime;

		public CreateThumbnailProgress()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label_message = new Label();
			this.progressBar1 = new ProgressBar();
			this.button_close = new Button();
			this.timer1 = new Timer();
			this.SuspendLayout();
			//
			// label_message
			//
			this.label_message.Location = new Point(12, 12);
			this.label_message.Size = new Size(296, 20);
			this.label_message.Name = "label_message";
			this.label_message.Text = "サムネールを作成しています...";
			//
			// progressBar1
			//
			this.progressBar1.Location = new Point(12, 36);
			this.progressBar1.Size = new Size(296, 18);
			this.progressBar1.Style = ProgressBarStyle.Marquee;
			this.progressBar1.MarqueeAnimationSpeed = 50;
			this.progressBar1.Name = "progressBar1";
			//
			// button_close
			//
			this.button_close.Location = new Point(212, 62);
			this.button_close.Size = new Size(96, 24);
			this.button_close.Name = "button_close";
			this.button_close.Text = "閉じる";
			this.button_close.Click += new EventHandler(this.button_close_Click);
			//
			// timer1
			//
			this.timer1.Interval = 500;
			this.timer1.Tick += new EventHandler(this.timer1_Tick);
			//
			// CreateThumbnailProgress
			//
			this.ClientSize = new Size(320, 96);
			this.Controls.Add(this.label_message);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.button_close);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "CreateThumbnailProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "サムネールの作成";
			this.Load += new EventHandler(this.CreateThumbnailProgress_Load);
			this.ResumeLayout(false);
		}

		private void CreateThumbnailProgress_Load(object sender, EventArgs e)
		{
			// 非モーダルで CenterParent は効かないので、Owner の中央に置く
			if (this.Owner != null)
			{
				// Example: an owner with Left 100 and Width 800, and this form with Width 320,
				// give x = 100 + (800 - 320) / 2 = 340.
				this.Location = new Point(this.Owner.Left + (this.Owner.Width - this.Width) / 2, this.Owner.Top + (this.Owner.Height - this.Height) / 2);
			}
			_shownTime = DateTime.Now;
			timer1.Start();
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			if ((DateTime.Now - _shownTime).TotalMilliseconds < START_WAIT)
			{
				return;
			}
			if (!Thumbnail.IsProcessAlive())
			{
				timer1.Stop();
				this.Close();
			}
		}

		private void button_close_Click(object sender, EventArgs e)
		{
			timer1.Stop();
			this.Close();
		}
	}
}
