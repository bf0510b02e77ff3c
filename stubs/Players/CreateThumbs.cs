// 外部プログラムの代替（stand-in）: FdCreateThumbs.exe（コンテンツのサムネール作成）。
// 本物はここでは手に入らないため、同じ引数で同じ場所にサムネールを書く。
//   -t "<フォルダまたはファイル>" [-r] [-f] : <フォルダ>\._fdthumb\<ファイル名>.thumb（PNG）を作る。
//   -r でサブフォルダも、-f で既にあるサムネールも作り直す。
// 静止画は縮小、動画は ffmpeg で 1 コマを取り出して縮小、それ以外（テロップ・Web・フラッシュ・音声）は無地の絵。
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Players
{
	static class CreateThumbs
	{
		private const string THUMB_DIR = "._fdthumb";
		private const int MAX_WIDTH = 256;
		private const int MAX_HEIGHT = 192;
		// コンテンツの拡張子（エディタの NsExtension と同じ。テロップは拡張子なしも）。
		// エディタは Melnotix\x86\FdCreateThumbs.exe の形で起動し、Mono ではそのとき横の共通部の dll を探せないので、ここに持つ
		private static readonly string[] IMAGE_EXT = { ".jpg", ".jpeg", ".bmp", ".png", ".gif" };
		private static readonly string[] MOVIE_EXT = { ".wmv", ".avi", ".mpg", ".mpeg", ".asf", ".m2p", ".m4v", ".mov", ".mp4", ".mp3", ".wma" };
		private static readonly string[] OTHER_EXT = { ".swf", ".txt", ".xml", ".html", ".htm", "" };

		public static int Run(string[] args)
		{
			string target = null;
			bool recursive = false;
			bool force = false;
			for(int i = 0; i < args.Length; i++)
			{
				if(args[i] == "-t" && i + 1 < args.Length)
				{
					target = args[++i];
				}
				else if(args[i] == "-r")
				{
					recursive = true;
				}
				else if(args[i] == "-f")
				{
					force = true;
				}
			}
			if(target == null)
			{
				return 1;
			}
			if(Path.DirectorySeparatorChar == '/')
			{
				target = target.Replace('\\', '/');
			}
			if(File.Exists(target))
			{
				CreateThumb(target, force);
			}
			else if(Directory.Exists(target))
			{
				CreateInFolder(target, recursive, force);
			}
			else
			{
				return 1;
			}
			return 0;
		}

		private static void CreateInFolder(string dir, bool recursive, bool force)
		{
			foreach(string file in Directory.GetFiles(dir))
			{
				CreateThumb(file, force);
			}
			if(!recursive)
			{
				return;
			}
			foreach(string sub in Directory.GetDirectories(dir))
			{
				if(Path.GetFileName(sub) != THUMB_DIR)
				{
					CreateInFolder(sub, true, force);
				}
			}
		}

		private static void CreateThumb(string file, bool force)
		{
			string name = Path.GetFileName(file);
			string ext = Path.GetExtension(name).ToLower();
			bool isImage = Array.IndexOf(IMAGE_EXT, ext) >= 0;
			bool isMovie = Array.IndexOf(MOVIE_EXT, ext) >= 0;
			if(name.StartsWith(".") || !(isImage || isMovie || Array.IndexOf(OTHER_EXT, ext) >= 0))
			{
				return;
			}
			string thumbDir = Path.Combine(Path.GetDirectoryName(file), THUMB_DIR);
			string thumb = Path.Combine(thumbDir, name + ".thumb");
			if(!force && File.Exists(thumb) && File.GetLastWriteTimeUtc(thumb) >= File.GetLastWriteTimeUtc(file))
			{
				return;
			}
			try
			{
				Directory.CreateDirectory(thumbDir);
				Image src = null;
				if(isImage)
				{
					src = LoadImage(file);
				}
				else if(isMovie)
				{
					src = GetMovieFrame(file);
				}
				using(Image img = src != null ? Scale(src) : CreatePlaceholder())
				{
					img.Save(thumb, ImageFormat.Png);
				}
				if(src != null)
				{
					src.Dispose();
				}
			}
			catch(Exception ex)
			{
				Console.Error.WriteLine(file + ": " + ex.Message);
			}
		}

		// ファイルを開いたままにしないよう、読み込んで複製する
		private static Image LoadImage(string file)
		{
			try
			{
				using(FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
				using(Image img = Image.FromStream(fs))
				{
					return new Bitmap(img);
				}
			}
			catch
			{
				return null;
			}
		}

		// ffmpeg で 1 秒目（短い動画は先頭）のコマを取り出す。取れなければ null
		private static Image GetMovieFrame(string file)
		{
			string png = Path.Combine(Path.GetTempPath(), "fdthumb_" + Guid.NewGuid().ToString("N") + ".png");
			try
			{
				foreach(string pos in new string[] { "1", "0" })
				{
					ProcessStartInfo psi = new ProcessStartInfo("ffmpeg",
						string.Format("-v error -y -ss {0} -i \"{1}\" -frames:v 1 \"{2}\"", pos, file, png));
					psi.UseShellExecute = false;
					psi.CreateNoWindow = true;
					using(Process p = Process.Start(psi))
					{
						if(!p.WaitForExit(60000))
						{
							p.Kill();
						}
					}
					if(File.Exists(png) && new FileInfo(png).Length > 0)
					{
						return LoadImage(png);
					}
				}
			}
			catch
			{
			}
			finally
			{
				if(File.Exists(png))
				{
					File.Delete(png);
				}
			}
			return null;
		}

		// 縦横比を保って MAX_WIDTH × MAX_HEIGHT に収める
		private static Image Scale(Image src)
		{
			double r = Math.Min(1.0, Math.Min((double)MAX_WIDTH / src.Width, (double)MAX_HEIGHT / src.Height));
			int w = Math.Max(1, (int)(src.Width * r));
			int h = Math.Max(1, (int)(src.Height * r));
			Bitmap bmp = new Bitmap(w, h);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g.DrawImage(src, 0, 0, w, h);
			}
			return bmp;
		}

		// 絵にできない種類は無地の絵
		private static Image CreatePlaceholder()
		{
			Bitmap bmp = new Bitmap(MAX_WIDTH, MAX_HEIGHT);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.DimGray);
			}
			return bmp;
		}
	}
}
