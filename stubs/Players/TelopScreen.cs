// 外部プログラムの代替（stand-in）: テロッププレイヤー Melnotix\x86\FdTelopScreen.exe。
// 本物は手に入らないので、渡されたステージファイルのテロップ（スクリーンの位置と大きさ、色、フォント）を
// ひとつのウィンドウで右から左へ流して見せるだけのもの。
// 引数（TelopProperty.cs）: -i <スクリーンID> -s "<ステージファイル>" -a true -t false -l false
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Ralvanex.NextScreen.NextScreenAuthor;

namespace Players
{
	static class TelopScreen
	{
		public static int Run(string[] args)
		{
			string screenId = null;
			string stagePath = null;
			for(int i = 0; i + 1 < args.Length; i++)
			{
				if(args[i] == "-i") screenId = args[i + 1];
				if(args[i] == "-s") stagePath = args[i + 1];
			}
			if(stagePath == null)
			{
				Console.Error.WriteLine("FdTelopScreen: -s <stage file> is required");
				return 1;
			}
			// ステージファイルは <データフォルダ>\stage\ にあり、テロップの uri はデータフォルダからの相対パス
			stagePath = stagePath.Replace('\\', Path.DirectorySeparatorChar);
			string dataDir = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(stagePath)));

			XmlDocument doc = new XmlDocument();
			doc.Load(stagePath);
			string sel = screenId == null ? "" : "[@id='" + screenId + "']";
			XmlElement screen = (XmlElement)doc.SelectSingleNode("/NextScreen/stage/layout/screen" + sel);
			XmlElement obj = (XmlElement)doc.SelectSingleNode("/NextScreen/stage/contents/screen" + sel + "/object[@type='telop']");
			if(screen == null || obj == null)
			{
				Console.Error.WriteLine("FdTelopScreen: no telop in " + stagePath);
				return 1;
			}

			Form form = new Form();
			form.Text = "テロッププレビュー（代替） - " + obj.GetAttribute("uri");
			form.StartPosition = FormStartPosition.Manual;
			form.Location = new Point(int.Parse(screen.GetAttribute("x-position")), int.Parse(screen.GetAttribute("y-position")));
			form.ClientSize = new Size(int.Parse(screen.GetAttribute("width")), int.Parse(screen.GetAttribute("height")));
			form.BackColor = ColorTranslator.FromHtml(obj.GetAttribute("bgcolor"));
			form.ForeColor = ColorTranslator.FromHtml(obj.GetAttribute("fgcolor"));
			FontStyle style = FontStyle.Regular;
			if(obj.GetAttribute("bold") == "true") style |= FontStyle.Bold;
			if(obj.GetAttribute("italic") == "true") style |= FontStyle.Italic;
			form.Font = new Font(obj.GetAttribute("fontname"), float.Parse(obj.GetAttribute("fontsize")), style);

			string text = ReadTelopText(Path.Combine(dataDir, obj.GetAttribute("uri").Replace('\\', Path.DirectorySeparatorChar)));
			bool staticScreen = obj.GetAttribute("playingDirection") == "Static";
			int step = Math.Max(1, int.Parse(obj.GetAttribute("step")));
			int x = form.ClientSize.Width;
			if(staticScreen)
			{
				x = 0;
			}
			form.Paint += delegate(object sender, PaintEventArgs e)
			{
				SizeF size = e.Graphics.MeasureString(text, form.Font);
				e.Graphics.DrawString(text, form.Font, new SolidBrush(form.ForeColor), x, (form.ClientSize.Height - size.Height) / 2);
			};
			Timer timer = new Timer();
			timer.Interval = Math.Max(1, int.Parse(obj.GetAttribute("wait")));
			timer.Tick += delegate
			{
				if(staticScreen)
				{
					return;
				}
				x -= step;
				int width;
				using(Graphics g = form.CreateGraphics())
				{
					width = (int)g.MeasureString(text, form.Font).Width;
				}
				if(x < -width)
				{
					x = form.ClientSize.Width;
				}
				form.Invalidate();
			};
			timer.Start();
			Application.Run(form);
			return 0;
		}

		/// <summary>
		/// テロップファイルの文字。.xml（telopinfo 形式）は text 要素をつなげ、それ以外はファイル全体を1行にする。
		/// </summary>
		static string ReadTelopText(string path)
		{
			if(string.Compare(Path.GetExtension(path), ".xml", true) == 0)
			{
				TelopObject telop = new TelopObject();
				StringBuilder sb = new StringBuilder();
				if(telop.GetFromFile(path))
				{
					while(telop.MoveToNext())
					{
						sb.Append(telop.text).Append("  ");
					}
				}
				return sb.ToString();
			}
			return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8).Replace("\r", "").Replace("\n", " ") : "";
		}
	}
}
