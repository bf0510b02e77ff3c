// PowerPoint→画像変換ライブラリ（Fnppt, PowerPoint を COM で操作する）の代替（stand-in）。
// PowerPoint はここでは手に入らないため、LibreOffice（libreoffice --headless --convert-to pdf）で PDF にし、
// pdftoppm でスライドごとの画像にする。PptToImageForm が呼ぶメンバーだけを持つ。
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Ralvanex.Utilities
{
	public class Fnppt
	{
		public enum FileTypes
		{
			Png,
			Jpg,
			Bmp,
			Gif
		}

		private string _lastErrorMessage = string.Empty;

		public string LastErrorMessage
		{
			get { return _lastErrorMessage; }
		}

		public static FileTypes GetFileType(string name)
		{
			return (FileTypes)Enum.Parse(typeof(FileTypes), name, true);
		}

		/// <summary>
		/// pptPath の各スライドを destDirFullPath に 001.png, 002.png ... として書く（同名は上書き）。
		/// width, height が 0 のときは元の大きさ（96dpi）。失敗したら false を返し、理由は LastErrorMessage。
		/// </summary>
		public bool WriteToFile(string pptPath, string destDirFullPath, FileTypes type, int width, int height)
		{
			_lastErrorMessage = string.Empty;
			string work = Path.Combine(Path.GetTempPath(), "fnppt_" + Guid.NewGuid().ToString("N"));
			try
			{
				pptPath = ToLocalPath(pptPath);
				destDirFullPath = ToLocalPath(destDirFullPath);
				if (!File.Exists(pptPath))
				{
					_lastErrorMessage = "ファイルが見つかりません。" + pptPath;
					return false;
				}
				Directory.CreateDirectory(work);

				// プレゼンテーションとして開けたものだけを PDF にする（impress_pdf_Export）
				string output;
				string args = string.Format("-env:UserInstallation=\"file://{0}\" --headless --convert-to pdf:impress_pdf_Export --outdir \"{1}\" \"{2}\"",
					Path.Combine(work, "profile"), work, pptPath);
				if (!Run("libreoffice", args, 300000, out output))
				{
					_lastErrorMessage = "PowerPointファイルを開けませんでした。" + Environment.NewLine + output;
					return false;
				}
				string pdf = Path.Combine(work, Path.GetFileNameWithoutExtension(pptPath) + ".pdf");
				if (!File.Exists(pdf))
				{
					_lastErrorMessage = "PowerPointファイルとして開けませんでした。" + Environment.NewLine + output;
					return false;
				}

				string size = (width > 0 && height > 0)
					? string.Format("-scale-to-x {0} -scale-to-y {1}", width, height)
					: "-r 96";
				string prefix = Path.Combine(work, "slide");
				if (!Run("pdftoppm", string.Format("-png {0} \"{1}\" \"{2}\"", size, pdf, prefix), 300000, out output))
				{
					_lastErrorMessage = "スライドを画像にできませんでした。" + Environment.NewLine + output;
					return false;
				}
				string[] pages = Directory.GetFiles(work, "slide-*.png");
				if (pages.Length < 1)
				{
					_lastErrorMessage = "スライドがありません。" + Environment.NewLine + output;
					return false;
				}
				// pdftoppm はページ数の桁に合わせて 0 を詰めるので、名前順がスライド順になる
				Array.Sort(pages, StringComparer.Ordinal);

				Directory.CreateDirectory(destDirFullPath);
				string ext;
				ImageFormat format = GetFormat(type, out ext);
				for (int i = 0; i < pages.Length; i++)
				{
					string dest = Path.Combine(destDirFullPath, string.Format("{0:000}{1}", i + 1, ext));
					using (Image img = Image.FromFile(pages[i]))
					{
						img.Save(dest, format);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				_lastErrorMessage = ex.Message;
				return false;
			}
			finally
			{
				try
				{
					Directory.Delete(work, true);
				}
				catch
				{
				}
			}
		}

		private static ImageFormat GetFormat(FileTypes type, out string ext)
		{
			switch (type)
			{
				case FileTypes.Jpg:
					ext = ".jpg";
					return ImageFormat.Jpeg;
				case FileTypes.Bmp:
					ext = ".bmp";
					return ImageFormat.Bmp;
				case FileTypes.Gif:
					ext = ".gif";
					return ImageFormat.Gif;
				default:
					ext = ".png";
					return ImageFormat.Png;
			}
		}

		// Windows 形式の区切り（\）をこの環境の区切りにする
		private static string ToLocalPath(string path)
		{
			if (Path.DirectorySeparatorChar == '/')
			{
				return path.Replace('\\', '/');
			}
			return path;
		}

		// 外部コマンドを実行し、終了コード 0 なら true。出力（標準出力＋エラー）を返す
		private static bool Run(string file, string args, int timeout, out string output)
		{
			StringBuilder sb = new StringBuilder();
			ProcessStartInfo psi = new ProcessStartInfo(file, args);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			psi.CreateNoWindow = true;
			try
			{
				using (Process p = Process.Start(psi))
				{
					// LibreOffice の警告（Java がないなど）は理由にならないので外す
					DataReceivedEventHandler append = delegate(object s, DataReceivedEventArgs e)
					{
						if (e.Data != null && !e.Data.StartsWith("Warning:")) lock (sb) sb.AppendLine(e.Data);
					};
					p.OutputDataReceived += append;
					p.ErrorDataReceived += append;
					p.BeginOutputReadLine();
					p.BeginErrorReadLine();
					if (!p.WaitForExit(timeout))
					{
						p.Kill();
						output = file + ": timeout";
						return false;
					}
					p.WaitForExit();
					output = sb.ToString().Trim();
					return p.ExitCode == 0;
				}
			}
			catch (Exception ex)
			{
				output = file + ": " + ex.Message;
				return false;
			}
		}
	}
}
