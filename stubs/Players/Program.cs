// 外部プログラムの代替（stand-in）。本物の各プログラムはここでは手に入らない。
// ひとつの exe を各プログラムの名前でコピーし、起動された名前で動作を選ぶ。
using System;
using System.IO;
using System.Windows.Forms;

namespace Players
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			string name = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
			if(args.Length > 0 && args[0].StartsWith("--as="))
			{
				name = args[0].Substring(5);
				string[] rest = new string[args.Length - 1];
				Array.Copy(args, 1, rest, 0, rest.Length);
				args = rest;
			}
			switch(name)
			{
				case "ManualMan":
				case "FdManual":
					return Manual.Run(args);
				case "FdStageScreen":
					return StageScreen.Run(args);
				case "FdTelopScreen":
					return TelopScreen.Run(args);
				case "FdMediaPlayerStd":
					return MediaPlayer.Run(args);
				case "FdCreateThumbs":
					return CreateThumbs.Run(args);
				case "FdExport":
					return Export.Run(args);
				case "FdUploadManager":
					return UploadManager.Run(args);
				case "Viewer":
					return Viewer.Run(args);
				case "explorer":
					return Explorer.Run(args);
			}
			Console.Error.WriteLine("unknown stand-in: " + name);
			return 1;
		}
	}
}
