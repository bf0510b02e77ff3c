// 外部プログラムの代替（stand-in）: Windows のエクスプローラー explorer.exe。
// エクスプローラーはここでは手に入らないので、渡されたフォルダの中身（フォルダとファイル）を一覧するウィンドウを開くだけ。
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Players
{
	static class Explorer
	{
		public static int Run(string[] args)
		{
			string dir = args.Length > 0 ? args[0].Replace('\\', Path.DirectorySeparatorChar) : Environment.CurrentDirectory;
			if (!Directory.Exists(dir))
			{
				Console.Error.WriteLine("Explorer: folder not found: " + dir);
				return 1;
			}
			Form form = new Form();
			form.Text = dir + " - エクスプローラー（代替）";
			form.ClientSize = new Size(480, 320);
			form.StartPosition = FormStartPosition.CenterScreen;
			ListView list = new ListView();
			list.Dock = DockStyle.Fill;
			list.View = View.Details;
			list.Columns.Add("名前", 260);
			list.Columns.Add("種類", 80);
			list.Columns.Add("サイズ", 100, HorizontalAlignment.Right);
			// Unlike explorer.exe's browsable window, this only lists the folder's subfolders,
			// then files; nothing can be opened or navigated.
			foreach (string d in Directory.GetDirectories(dir))
				list.Items.Add(new ListViewItem(new string[] { Path.GetFileName(d), "フォルダ", "" }));
			foreach (string f in Directory.GetFiles(dir))
				list.Items.Add(new ListViewItem(new string[] { Path.GetFileName(f), "ファイル", new FileInfo(f).Length.ToString("#,0") + " バイト" }));
			form.Controls.Add(list);
			Console.WriteLine("Explorer: " + dir);
			Application.Run(form);
			return 0;
		}
	}
}
