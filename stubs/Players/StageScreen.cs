// 外部プログラムの代替（stand-in）: ステージプレーヤー FdStageScreen.exe。
// 本物のプレーヤーはここでは手に入らないので、渡されたステージファイル（-s "パス"）を読み、
// ステージと各スクリーンの枠と名前を描いたウィンドウを開くだけ。ESC で終了する。
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralvanex.NextScreen.NextScreenAuthor;

namespace Players
{
	static class StageScreen
	{
		public static int Run(string[] args)
		{
			string file = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "-s")
					file = args[i + 1];
			}
			if (file == null || !File.Exists(file))
			{
				Console.Error.WriteLine("StageScreen: stage file not found: " + file);
				return 1;
			}
			Application.EnableVisualStyles();
			Application.Run(new StageScreenForm(file));
			return 0;
		}
	}

	class StageScreenForm : Form
	{
		private StageInfo stage = new StageInfo();
		private List<ScreenObject> screens = new List<ScreenObject>();

		public StageScreenForm(string file)
		{
			this.stage.DataDir = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(file)));
			this.stage.GetFromXml(file);
			ScreenObject r = new ScreenObject();
			r.GetFromXml(file);
			while (r.MoveToNext())
				this.screens.Add(r.ShallowCopy());
			this.screens.Sort((a, b) => a.Z.CompareTo(b.Z));

			this.Text = "ステージプレビュー（代替） - " + file;
			this.ClientSize = new Size(960, 600);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.DoubleBuffered = true;
			this.KeyPreview = true;
			this.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) this.Close(); };
			this.Resize += (s, e) => this.Invalidate();
		}

		private static Color ToColor(string html, Color def)
		{
			try
			{
				return string.IsNullOrEmpty(html) ? def : ColorTranslator.FromHtml(html);
			}
			catch
			{
				return def;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(Color.DimGray);
			if (this.stage.Width <= 0 || this.stage.Height <= 0)
				return;
			// ウィンドウに収まる倍率で描く
			double rait = Math.Min((double)(ClientSize.Width - 20) / stage.Width, (double)(ClientSize.Height - 40) / stage.Height);
			Rectangle sr = new Rectangle(10, 30, (int)(stage.Width * rait), (int)(stage.Height * rait));
			using (Brush b = new SolidBrush(ToColor(stage.BgColor, Color.Black)))
				g.FillRectangle(b, sr);
			if (stage.Image != null)
				g.DrawImage(stage.Image, sr);
			g.DrawString(string.Format("{0} x {1}  スクリーン {2}", stage.Width, stage.Height, screens.Count), this.Font, Brushes.White, 10, 8);
			foreach (ScreenObject so in screens)
			{
				Rectangle r = new Rectangle(sr.X + (int)(so.X * rait), sr.Y + (int)(so.Y * rait), (int)(so.Width * rait), (int)(so.Height * rait));
				using (Brush b = new SolidBrush(ToColor(so.BackColor, Color.Black)))
					g.FillRectangle(b, r);
				g.DrawRectangle(Pens.White, r);
				g.DrawString(string.Format("{0} ({1}) {2}x{3}", so.name, so.screenType, so.Width, so.Height), this.Font, Brushes.White, r.X + 3, r.Y + 3);
			}
		}
	}
}
