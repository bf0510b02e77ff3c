// 外部プログラムの代替（stand-in）: FdMediaPlayerStd.exe（動画・静止画・Flash・Web を再生するメディアプレーヤー）。
// 本物はここでは手に入らないため、再生するファイルの名前を窓に表示するだけ（静止画は絵も表示する）。
//   -f "<ファイル>" [-x -y -w -h] [-tm true] : そのファイルを表示する窓を開き、閉じられるまで動く。
//   -cd "<制御フォルダ>" : エディタが起動時に常駐させる。窓は出さず、エディタが終わるときに閉じられるまで動く。
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralvanex.NextScreen.NextScreenAuthor;

namespace Players
{
	static class MediaPlayer
	{
		public static int Run(string[] args)
		{
			Dictionary<string, string> opt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for(int i = 0; i + 1 < args.Length; i += 2)
			{
				opt[args[i]] = args[i + 1];
			}
			if(opt.ContainsKey("-cd"))
			{
				// 常駐: エディタはコマンドを送らないので、閉じられるまで待つだけ
				Application.Run();
				return 0;
			}
			PlayerForm form = new PlayerForm();
			int x, y, w, h;
			if(Get(opt, "-x", out x) && Get(opt, "-y", out y) && Get(opt, "-w", out w) && Get(opt, "-h", out h))
			{
				form.StartPosition = FormStartPosition.Manual;
				form.Bounds = new Rectangle(x, y, w, h);
			}
			string v;
			form.TopMost = opt.TryGetValue("-tm", out v) && v == "true";
			if(opt.TryGetValue("-f", out v))
			{
				form.Play(v);
			}
			Application.Run(form);
			return 0;
		}

		static bool Get(Dictionary<string, string> opt, string key, out int value)
		{
			value = 0;
			string s;
			return opt.TryGetValue(key, out s) && int.TryParse(s, out value);
		}

		class PlayerForm : Form
		{
			private readonly Label label = new Label();
			private readonly PictureBox picture = new PictureBox();

			public PlayerForm()
			{
				this.Text = "メディアプレーヤー（代替）";
				this.ClientSize = new Size(480, 320);
				this.BackColor = Color.Black;
				this.label.Dock = DockStyle.Top;
				this.label.Height = 40;
				this.label.ForeColor = Color.White;
				this.label.Text = "停止";
				this.picture.Dock = DockStyle.Fill;
				this.picture.SizeMode = PictureBoxSizeMode.Zoom;
				this.Controls.Add(this.picture);
				this.Controls.Add(this.label);
			}

			/// <summary>ファイルを表示する。.url（インターネットショートカット）は中の URL を表示する。</summary>
			public void Play(string path)
			{
				string file = path.Replace('\\', Path.DirectorySeparatorChar);
				if(!File.Exists(file))
				{
					return;
				}
				string shown = path;
				if(string.Compare(Path.GetExtension(file), ".url", true) == 0)
				{
					foreach(string line in File.ReadAllLines(file))
					{
						if(line.StartsWith("url=", StringComparison.OrdinalIgnoreCase))
						{
							shown = line.Substring(4);
						}
					}
				}
				if(NsExtension.GetMediaType(file) == "image")
				{
					try
					{
						using(Image img = Image.FromFile(file))
						{
							this.picture.Image = new Bitmap(img);
						}
					}
					catch
					{
					}
				}
				this.label.Text = "再生中: " + shown;
				this.Text = "メディアプレーヤー（代替） - " + Path.GetFileName(file);
			}
		}
	}
}
