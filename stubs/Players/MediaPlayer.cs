// 外部プログラムの代替（stand-in）: FdMediaPlayerStd.exe（動画・静止画・Flash・Web を再生するメディアプレーヤー）。
// 本物はここでは手に入らないため、再生するファイルの名前を窓に表示するだけ（静止画は絵も表示する）。
//   -f "<ファイル>" [-x -y -w -h] [-tm true] : そのファイルを表示する窓を開き、閉じられるまで動く。
//   -cd "<制御フォルダ>" : 常駐する（窓は play まで出さない）。制御フォルダの command.fdc を読み、答えを response.fdc（UTF-8）に書く。
//     コマンド "play <ファイル>" / "stop" / "exit"、答え "OK" または "NG"。
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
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
			if(opt.TryGetValue("-cd", out v))
			{
				// 常駐: 窓は play を受けるまで出さない
				form.WatchControlFolder(v);
				Application.Run();
			}
			else
			{
				Application.Run(form);
			}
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
			private readonly Timer timer = new Timer();
			private string controlFolder;

			public PlayerForm()
			{
				this.Text = "FdMediaPlayer";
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
				this.timer.Interval = 200;
				this.timer.Tick += new EventHandler(this.timer_Tick);
			}

			/// <summary>ファイルを表示する。.url（インターネットショートカット）は中の URL を表示する。</summary>
			public bool Play(string path)
			{
				string file = path.Replace('\\', Path.DirectorySeparatorChar);
				if(!File.Exists(file))
				{
					return false;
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
				Image old = this.picture.Image;
				this.picture.Image = null;
				if(old != null)
				{
					old.Dispose();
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
				this.Text = "FdMediaPlayer - " + Path.GetFileName(file);
				return true;
			}

			public void Stop()
			{
				this.picture.Image = null;
				this.label.Text = "停止";
				this.Text = "FdMediaPlayer";
			}

			public void WatchControlFolder(string folder)
			{
				this.controlFolder = folder;
				this.timer.Start();
			}

			protected override void OnFormClosing(FormClosingEventArgs e)
			{
				// 常駐中は閉じずに隠す
				if(this.controlFolder != null && e.CloseReason == CloseReason.UserClosing)
				{
					e.Cancel = true;
					this.Hide();
				}
				base.OnFormClosing(e);
			}

			private void timer_Tick(object sender, EventArgs e)
			{
				string cmdPath = Path.Combine(this.controlFolder, "command.fdc");
				string command;
				try
				{
					if(!File.Exists(cmdPath))
					{
						return;
					}
					command = File.ReadAllText(cmdPath).Trim();
					if(command.Length == 0)
					{
						// 書き込み中。次の周期で読む
						return;
					}
					File.Delete(cmdPath);
				}
				catch
				{
					// 書き込み中。次の周期で読む
					return;
				}
				string word = command;
				string rest = string.Empty;
				int sp = command.IndexOf(' ');
				if(sp > 0)
				{
					word = command.Substring(0, sp);
					rest = command.Substring(sp + 1).Trim().Trim('"');
				}
				bool ok = true;
				bool exit = false;
				switch(word.ToLower())
				{
					case "play":
						ok = this.Play(rest);
						if(ok)
						{
							this.Show();
						}
						break;
					case "stop":
						this.Stop();
						break;
					case "exit":
						exit = true;
						break;
					default:
						ok = false;
						break;
				}
				try
				{
					File.WriteAllText(Path.Combine(this.controlFolder, "response.fdc"), ok ? "OK" : "NG", new UTF8Encoding(false));
				}
				catch
				{
				}
				if(exit)
				{
					Application.ExitThread();
				}
			}
		}
	}
}
