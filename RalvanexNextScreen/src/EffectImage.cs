/*
 * Paints a timed transition from ImageStart to ImageEnd into a bitmap this object owns. The caller
 * sets the images, DestRect, Duration and mode, then calls DoEffect repeatedly. The first call
 * creates a TimerWait, and each later call turns the elapsed ticks into a rate from 0 to 1 that
 * Draw uses to overlay part of the end image on the start image. DoEffect returns false once the
 * timer has stopped waiting; Dispose releases the bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// 静止画の切り替えエフェクト。ImageStart から ImageEnd へ Duration 秒かけて描画する。
	/// DoEffect を呼ぶたびに経過時間分だけ進め、その時点の画像を CurrntImage に作る。
	/// </summary>
	public class EffectImage : IDisposable
	{
		public enum EffectModes
		{
			Null,
			Fade,
			Blinds,
			Cover,
		}

		public enum Directions
		{
			In,
			Out,
			Up,
			Down,
			Right,
		}

		// ブラインドの羽根の数
		private const int BlindCount = 10;

		private Bitmap currentImage;
		private TimerWait timer;

		public Image ImageStart { get; set; }
		public Image ImageEnd { get; set; }
		public Rectangle DestRect { get; set; }
		/// <summary>エフェクトの秒数</summary>
		public double Duration { get; set; }
		public EffectModes EffectMode { get; set; }
		public Directions Direction { get; set; }

		/// <summary>直前の DoEffect で作った画像</summary>
		public Image CurrntImage
		{
			get { return this.currentImage; }
		}

		/// <summary>
		/// エフェクトを一段進める。
		/// </summary>
		/// <returns>true : 描画した。false : エフェクトは終了している。</returns>
		public bool DoEffect()
		{
			if(this.EffectMode == EffectModes.Null || this.Duration <= 0 || this.ImageStart == null || this.ImageEnd == null)
			{
				return false;
			}

			// Duration in milliseconds; e.g. 1.5 seconds gives 1500.
			int total = (int)(this.Duration * 1000.0);
			if(this.timer == null)
			{
				this.timer = new TimerWait();
				this.timer.WaitTick = total;
			}
			else if(this.timer.IsWaitting() == false)
			{
				return false;
			}

			// For example, 750 ticks elapsed of 1500 gives 0.5. The rate is clamped so a late tick
			// never draws past the full end image.
			double rate = (double)(this.timer.CurrentTick - this.timer.StartTick) / total;
			this.Draw(Math.Max(0.0, Math.Min(1.0, rate)));
			return true;
		}

		// rate(0～1)の画像を作る
		private void Draw(double rate)
		{
			int width = Math.Max(1, this.DestRect.Width);
			int height = Math.Max(1, this.DestRect.Height);
			// The bitmap takes the DestRect size at the first Draw and is reused afterwards; a
			// later DestRect change does not resize it.
			if(this.currentImage == null)
			{
				this.currentImage = new Bitmap(width, height);
			}
			Rectangle all = new Rectangle(0, 0, width, height);

			using(Graphics g = Graphics.FromImage(this.currentImage))
			{
				// The start image always fills the bitmap first, and each mode overlays the end
				// image on it. The Null mode never reaches here because DoEffect returns early for
				// it.
				g.DrawImage(this.ImageStart, all);
				switch(this.EffectMode)
				{
					case EffectModes.Fade:
						ColorMatrix matrix = new ColorMatrix();
						// Matrix33 scales alpha, so the end image is drawn with an opacity equal
						// to rate.
						matrix.Matrix33 = (float)rate;
						using(ImageAttributes attr = new ImageAttributes())
						{
							attr.SetColorMatrix(matrix);
							g.DrawImage(this.ImageEnd, all, 0, 0, this.ImageEnd.Width, this.ImageEnd.Height, GraphicsUnit.Pixel, attr);
						}
						break;
					case EffectModes.Blinds:
						// For example, height 200 gives ten 20-pixel strips. At rate 0.5, each
						// strip shows 10 pixels of the end image, growing from the strip's top, or
						// from its bottom when Direction is Up.
						float blind = (float)height / BlindCount;
						float open = (float)(blind * rate);
						for(int i = 0; i < BlindCount; i++)
						{
							float top = (this.Direction == Directions.Up) ? (i + 1) * blind - open : i * blind;
							g.SetClip(new RectangleF(0, top, width, open));
							g.DrawImage(this.ImageEnd, all);
						}
						g.ResetClip();
						break;
					case EffectModes.Cover:
						// Slides the end image in from the left: x runs from -width at rate 0 to 0
						// at rate 1. For example, width 800 at rate 0.25 gives x = -600.
						int x = (int)(width * rate) - width;
						g.DrawImage(this.ImageEnd, new Rectangle(x, 0, width, height));
						break;
				}
			}
		}

		public void Dispose()
		{
			if(this.currentImage != null)
			{
				this.currentImage.Dispose();
				// Clearing the field makes a second Dispose do nothing, and lets a later Draw
				// create a new bitmap.
				this.currentImage = null;
			}
		}
	}
}
