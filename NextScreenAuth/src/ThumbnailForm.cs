/*
 * A borderless, topmost 176×176 popup that shows one image zoomed on black and does not take focus
 * when shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// マウスの横に出すサムネールの小窓。表示してもフォーカスは取らない。
	/// 位置と表示・非表示は NsAuthor（ShowThumbnailWindow など）が決める。
	/// </summary>
	public class ThumbnailForm : Form
	{
		private PictureBox pictureBox1;

		public ThumbnailForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.pictureBox1 = new PictureBox();
			this.SuspendLayout();
			//
			// pictureBox1
			//
			this.pictureBox1.Dock = DockStyle.Fill;
			this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
			this.pictureBox1.BackColor = Color.Black;
			this.pictureBox1.Name = "pictureBox1";
			//
			// ThumbnailForm
			//
			this.ClientSize = new Size(176, 176);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "ThumbnailForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.TopMost = true;
			this.Text = "サムネール";
			this.ResumeLayout(false);
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		/// <summary>
		/// 表示する画像を替える（前の画像は破棄する）
		/// </summary>
		public void SetImage(Image img)
		{
			Image old = pictureBox1.Image;
			pictureBox1.Image = img;
			// Skipping disposal when the same image is passed again keeps the displayed image
			// valid.
			if (old != null && old != img)
			{
				old.Dispose();
			}
		}
	}
}
