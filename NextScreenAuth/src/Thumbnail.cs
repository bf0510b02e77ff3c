/*
 * Runs an external thumbnail-creation program from the application's startup folder, once per
 * target directory, on the calling thread or on a background thread. Every launched process goes
 * into a static list shared by all instances, so IsProcessAlive sees processes started by any
 * Thumbnail object. GetThumbnailImage reads the generated file from a "._fdthumb" folder next to
 * the source file. If that fails, it returns a drawn placeholder instead. Relative paths are
 * resolved against the config's DataDir.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor {
	public class Thumbnail {
		////////////////////////////
		//Constant
		private const string CREATE_THUMBS_NAME = @"Melnotix\x86\FdCreateThumbs.exe";

		////////////////////////////
		//Private Variable
		private List<string> _targetFileList;
		/// <summary>
		/// This lock only guards swapping the list reference, not reading or changing the list's
		/// contents.
		/// </summary>
		private object _tagetFileListLock = new object();
		private Config _config;
		private bool _force;
		private bool _recursive;
		// 起動した作成プロセス（Mono では名前で探せないため、起動したものを覚えておく）
		private static List<Process> _startedProcesses = new List<Process>();

		////////////////////////////
		//Property
		private List<string> TargetFileList {
			get {
				lock (_tagetFileListLock) {
					return _targetFileList;
				}
			}
			set {
				lock (_tagetFileListLock) {
					_targetFileList = value;
				}
			}
		}

		////////////////////////////
		//Constructor
		public Thumbnail(List<string> targetFileList, Config config, bool force, bool recursive) {
			// The list is copied, so later changes to the caller's list do not change the targets.
			_targetFileList = new List<string>(targetFileList);
			_config = config;
			_force = force;
			_recursive = recursive;
		}

		/// <summary>
		/// This constructor leaves the list null, so Create falls back to the default folders,
		/// recursive and not forced.
		/// </summary>
		public Thumbnail(Config config) {
			_config = config;
			_force = false;
			_recursive = true;
		}


		////////////////////////////
		//Public Method

		///<summary>外部コマンドを使用して非同期にサムネイルを作成する</summary>
		public void CreateASync() {
			ThreadStart th = new ThreadStart(Create);
			Thread thread = new Thread(th);
			thread.IsBackground = true;
			thread.Start();
		}

		///<summary>外部コマンドを使用してサムネイルを作成する</summary>
		public void Create() {
			try {
				string cmd = Path.Combine(Application.StartupPath, CREATE_THUMBS_NAME);
				// If the executable is missing, nothing is started and no error reaches the
				// caller.
				if (!File.Exists(cmd)) { return; }

				List<string> dirs = TargetFileList;
				string dataPath = _config.DataDir;
				if (dirs == null) { dirs = new List<string>(); }
				// A null or empty list means all five default subfolders of DataDir are processed.
				if (dirs.Count < 1) {
					dirs.Add(Path.Combine(dataPath, @"movie"));
					dirs.Add(Path.Combine(dataPath, @"image"));
					dirs.Add(Path.Combine(dataPath, @"flash"));
					dirs.Add(Path.Combine(dataPath, @"telop"));
					dirs.Add(Path.Combine(dataPath, @"web"));
				}
				string recursive = _recursive ? " -r" : string.Empty;
				string force = _force ? "  -f" : string.Empty;

				string targetPath;
				string arg;
				ProcessStartInfo startInfo;
				foreach (string dir in dirs) {
					targetPath = dir;
					if (!IsAbsolutePath(dir)) {
						targetPath = Path.Combine(dataPath, dir);
					}

					// Example: dir "movie" with recursive and force both set gives -t
					// "<DataDir>\movie" -r  -f as the arguments.
					arg = string.Format(@"-t ""{0}""{1}{2}", targetPath, recursive, force);
					startInfo = new ProcessStartInfo(cmd, arg);
					Process started = Process.Start(startInfo);
					// If an exception ends the loop early, processes already started stay in the
					// list and the rest are skipped.
					lock (_startedProcesses) { _startedProcesses.Add(started); }
				}
			}
			catch { }
			finally { }
		}


		///<summary>パスから絶対パスを判定する</summary>
		public static bool IsAbsolutePath(string path) {
			//UNCパス
			if (path.StartsWith(@"\\")) {
				return true;
			}
			//ローカルパス
			Regex re = new Regex(@"^[a-zA-Z]:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
			// A drive-letter prefix such as "C:" counts as absolute; "\dir" or "/dir" counts as
			// relative.
			if (re.IsMatch(path)) {
				return true;
			}
			//他の場合は、すべて相対パス。
			return false;
		}

		///<summary>サムネイル作成プロセスが実行中かを判定する</summary>
		public static bool IsProcessAlive() {
			try {
				// Null or exited entries are removed and disposed under the lock, so any remaining
				// entry is a live process.
				lock (_startedProcesses) {
					// Finished ones are dropped from the list and released.
					_startedProcesses.RemoveAll(p => { bool done = p == null || p.HasExited; if (done) { p?.Dispose(); } return done; });
					if (_startedProcesses.Count > 0) { return true; }
				}
				// As a fallback, processes with the executable's name are counted only if their
				// main module path matches the expected path, ignoring case. If reading MainModule
				// throws, the outer catch makes the result false.
				Process[] pss = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(CREATE_THUMBS_NAME));
				if (pss.Length < 1) { return false; }
				string rightPath = Path.Combine(Application.StartupPath, CREATE_THUMBS_NAME);
				try {
					foreach (Process p in pss) {
						if (string.Compare(p.MainModule.FileName, rightPath, true) == 0) {
							return true;
						}
					}
				}
				finally {
					// All fetched Process objects are disposed, whether or not one matched.
					foreach (Process p in pss) { p.Dispose(); }
				}
			}
			catch { }
			finally { }

			return false;
		}


		/// <summary>
		/// Example: "image/a.png" resolves to DataDir\image\._fdthumb\a.png.thumb.
		/// </summary>
		public Image GetThumbnailImage(string filePath) {
			try { 
				if (!IsAbsolutePath(filePath)) {
					filePath = Path.Combine(_config.DataDir, filePath);
				}

				if (!File.Exists(filePath)) { throw new Exception("File is not found"); }
				string tmbPath = Path.GetDirectoryName(filePath);
				tmbPath = Path.Combine(tmbPath, "._fdthumb");
				tmbPath = Path.Combine(tmbPath, Path.GetFileName(filePath) + ".thumb");
				if (!File.Exists(tmbPath)) { throw new Exception("Thumbnail File is not found"); }

				using (FileStream fs = new FileStream(tmbPath, FileMode.Open, FileAccess.Read)) {
					using (Image src = Image.FromStream(fs)) {
						// The image is copied so the result no longer depends on the stream that
						// the using block closes.
						return new Bitmap(src);
					}
				}
			} catch {
				// The placeholder is 256x256, with a dark band from y 32 to 224 and white text;
				// the caller owns and disposes it.
				Image tmpImg = new Bitmap(256, 256);
				Graphics g = Graphics.FromImage(tmpImg);
				System.Drawing.SolidBrush br1 = new System.Drawing.SolidBrush(Color.DarkSlateGray);
				System.Drawing.SolidBrush br2 = new System.Drawing.SolidBrush(Color.White);
				g.FillRectangle(br1, new System.Drawing.Rectangle(0, 32, 256, 192));
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				System.Drawing.Font fnt = new System.Drawing.Font("MS Gothic", 24);
				g.DrawString("サムネールなし", fnt, br2, 5.0F, 64.0F);
				g.Dispose();
				br1.Dispose();
				br2.Dispose();
				fnt.Dispose();
				return tmpImg;
			} finally { }
		}


	}
}
