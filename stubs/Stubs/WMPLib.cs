// Windows Media Player ライブラリ（WMPLib, COM）の代替（stand-in）。
// 本物はここでは手に入らないため、TimeLine.GetMovieDuration が使う newMedia / duration だけを持ち、
// 長さは ffprobe（ffmpeg）で実ファイルから読む。読めないときは -1（不明）を返し、例外は出さない。
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace WMPLib
{
	public interface IWMPMedia
	{
		double duration { get; }
	}

	public interface IWMPControls
	{
		void play();
		void stop();
	}

	public interface WindowsMediaPlayer
	{
		IWMPMedia newMedia(string bstrURL);
	}

	public class WindowsMediaPlayerClass : WindowsMediaPlayer
	{
		// ファイルパスと更新日時ごとに長さを覚えておく（同じファイルで ffprobe を繰り返さない）
		private static readonly Dictionary<string, double> _cache = new Dictionary<string, double>();

		public IWMPMedia newMedia(string bstrURL)
		{
			return new Media(GetDuration(bstrURL));
		}

		private static double GetDuration(string url)
		{
			try
			{
				string path = url;
				if (Path.DirectorySeparatorChar == '/')
				{
					path = path.Replace('\\', '/');
				}
				if (!File.Exists(path))
				{
					return -1;
				}
				string key = path + "|" + File.GetLastWriteTimeUtc(path).Ticks;
				lock (_cache)
				{
					double cached;
					if (_cache.TryGetValue(key, out cached))
					{
						return cached;
					}
				}
				double result = -1;
				ProcessStartInfo psi = new ProcessStartInfo("ffprobe",
					"-v error -show_entries format=duration -of default=noprint_wrappers=1:nokey=1 \"" + path + "\"");
				psi.UseShellExecute = false;
				psi.RedirectStandardOutput = true;
				psi.RedirectStandardError = true;
				psi.CreateNoWindow = true;
				using (Process p = Process.Start(psi))
				{
					p.ErrorDataReceived += delegate { };
					p.BeginErrorReadLine();
					string output = p.StandardOutput.ReadToEnd();
					p.WaitForExit(10000);
					double d;
					if (double.TryParse(output.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d >= 0)
					{
						result = d;
					}
				}
				lock (_cache)
				{
					_cache[key] = result;
				}
				return result;
			}
			catch
			{
				return -1;
			}
		}

		private class Media : IWMPMedia
		{
			private readonly double _duration;

			public Media(double duration)
			{
				_duration = duration;
			}

			public double duration
			{
				get { return _duration; }
			}
		}
	}
}
