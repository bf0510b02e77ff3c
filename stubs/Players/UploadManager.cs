// 外部プログラムの代替（stand-in）: FdUploadManager.exe（-scdmode でのアップロード／アップロード先の割り当て）。
// 本物はここでは手に入らないため、頼まれた内容（-im upload|assign|assignonly -wh <ウィンドウ>）を表示し、
// エディタの「アップロードログの表示」が開くログ（<データフォルダ>\Log\Editor\UploadLog.txt）に書いて終わる。
// 終了するとエディタの MelnotixUploaderDialog が閉じる。
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Players
{
	static class UploadManager
	{
		public static int Run(string[] args)
		{
			string asked = string.Join(" ", args);
			Console.WriteLine("UploadManager: " + asked);
			WriteLog(asked);

			Form form = new Form();
			form.Text = "FdUploadManager（代替）";
			form.ClientSize = new Size(360, 90);
			form.StartPosition = FormStartPosition.CenterScreen;
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Text = "アップロードマネージャ（代替）が呼ばれました。\n" + asked;
			form.Controls.Add(label);
			// 数秒で閉じる
			Timer timer = new Timer();
			timer.Interval = 3000;
			timer.Tick += delegate { form.Close(); };
			timer.Start();
			Application.Run(form);
			return 0;
		}

		// エディタ（<エディタ>\Melnotix\x86 の2つ上）の Application.xml のデータフォルダにログを書く
		static void WriteLog(string asked)
		{
			// エディタからは「\」区切りのパスで起動される
			string exe = System.Reflection.Assembly.GetEntryAssembly().Location.Replace('\\', Path.DirectorySeparatorChar);
			string baseDir = Path.GetDirectoryName(exe);
			string editorDir = Path.GetFullPath(Path.Combine(baseDir, "..", ".."));
			string dataDir = Path.Combine(editorDir, "data");
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(editorDir, "Application.xml"));
				XmlElement data = doc.DocumentElement["data"];
				if(data != null && Directory.Exists(data.GetAttribute("dir")))
					dataDir = data.GetAttribute("dir");
			}
			catch(Exception)
			{
			}
			string logDir = Path.Combine(dataDir, "Log", "Editor");
			Directory.CreateDirectory(logDir);
			File.AppendAllText(Path.Combine(logDir, "UploadLog.txt"),
				string.Format("{0:yyyy/MM/dd HH:mm:ss} FdUploadManager（代替）: {1}{2}", DateTime.Now, asked, Environment.NewLine));
		}
	}
}
