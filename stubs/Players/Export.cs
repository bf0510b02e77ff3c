// 外部プログラムの代替（stand-in）: FdExport.exe（チャネルデータの出力）。
// 本物はここでは手に入らないため、渡されたチャネルファイルを exe と同じフォルダの export\ にコピーし、
// export\export.log に日時と引数を1行追記して終わる。
using System;
using System.IO;

namespace Players
{
	static class Export
	{
		public static int Run(string[] args)
		{
			string exeDir = AppDomain.CurrentDomain.BaseDirectory;
			string outDir = Path.Combine(exeDir, "export");
			Directory.CreateDirectory(outDir);
			File.AppendAllText(Path.Combine(outDir, "export.log"),
				DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + string.Join(" ", args) + Environment.NewLine);
			Console.WriteLine("Export: " + string.Join(" ", args));
			if(args.Length < 1 || !File.Exists(args[0]))
			{
				Console.Error.WriteLine("Export: channel file not found");
				return 1;
			}
			File.Copy(args[0], Path.Combine(outDir, Path.GetFileName(args[0])), true);
			return 0;
		}
	}
}
