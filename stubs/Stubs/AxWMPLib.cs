// Windows Media Player ActiveX コントロール（AxWMPLib.AxWindowsMediaPlayer）の代替（stand-in）。
// 本物（AxHost）はここでは手に入らないため、ふつうのコントロールとして、再生するファイル名と状態を表示するだけ。
// MoviePreview が使うメンバー（URL, stretchToFit, Ctlcontrols.play/stop, OcxState）だけを持つ。
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AxWMPLib
{
	public class AxWindowsMediaPlayer : Control, ISupportInitialize
	{
		private string url = string.Empty;
		private bool playing = false;
		private readonly PlayerControls controls;

		public AxWindowsMediaPlayer()
		{
			this.controls = new PlayerControls(this);
			this.BackColor = Color.Black;
			this.ForeColor = Color.White;
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
		}

		/// <summary>本物ではコントロールの保存状態。ここでは使わない（null でよい）。</summary>
		public AxHost.State OcxState { get; set; }

		public bool stretchToFit { get; set; }

		/// <summary>再生するファイル。変えると停止する（本物と同じく play で再生を始める）。</summary>
		public string URL
		{
			get { return this.url; }
			set
			{
				// Setting URL only stops playback in this stub. The real player, with autoStart on
				// by default, begins playing the new file.
				this.url = value ?? string.Empty;
				this.playing = false;
				this.Invalidate();
			}
		}

		public WMPLib.IWMPControls Ctlcontrols
		{
			get { return this.controls; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			string state = this.playing ? "再生中" : "停止";
			string text = string.IsNullOrEmpty(this.url) ? "(ファイルなし)" : Path.GetFileName(this.url.Replace('\\', '/')) + "\n" + this.url;
			using (SolidBrush brush = new SolidBrush(this.ForeColor))
			{
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				e.Graphics.DrawString(state + "\n" + text, this.Font, brush, this.ClientRectangle, sf);
			}
		}

		private class PlayerControls : WMPLib.IWMPControls
		{
			private readonly AxWindowsMediaPlayer owner;

			public PlayerControls(AxWindowsMediaPlayer owner)
			{
				this.owner = owner;
			}

			public void play()
			{
				this.owner.playing = !string.IsNullOrEmpty(this.owner.url);
				this.owner.Invalidate();
			}

			public void stop()
			{
				this.owner.playing = false;
				this.owner.Invalidate();
			}
		}
	}
}
