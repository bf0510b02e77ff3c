using System;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// 外部exeファイルを起動して終了を待つクラス
	/// </summary>
	public class LaunchEXE
	{
		/// <summary>
		/// 外部exeファイルを起動して終了を待つ
		/// </summary>
		/// <param name="exeName">実行するファイル名</param>
		/// <param name="argsLine">起動オプション</param>
		/// <param name="timeoutSeconds">終了待ちタイムアウト</param>
		/// <returns>外部exeファイルからの出力</returns>
		internal static string Run(string exeName, string argsLine, int timeoutSeconds)
		{
			// This starts as StreamReader.Null so the finally block can always call Close, even if
			// Start throws.
			StreamReader reader = StreamReader.Null;
			Process pc = null;
			string outputText = "";
			bool exited = false;
			try
			{
				// 起動する Process の情報を Process.StartInfo プロパティで設定
				pc = new Process();
				pc.StartInfo.FileName = exeName;
				pc.StartInfo.Arguments = argsLine;
				pc.StartInfo.UseShellExecute = false;
				pc.StartInfo.CreateNoWindow = true;
				pc.StartInfo.RedirectStandardOutput = true;
				pc.Start();

				// A timeout of 0 means wait forever. Reading the output to the end before
				// WaitForExit keeps a full stdout pipe from blocking the child.
				if (timeoutSeconds == 0)
				{
					// 無制限待ち
					reader = pc.StandardOutput;
					outputText = reader.ReadToEnd();
					pc.WaitForExit();
				}
				else
				{
					// 指定秒数待ち
					// The output is read while waiting, so a full stdout pipe cannot block the child.
					reader = pc.StandardOutput;
					Task<string> reading = reader.ReadToEndAsync();
					exited = pc.WaitForExit(timeoutSeconds * 1000);
					if (exited)
					{
						outputText = reading.Result;
					}
					else
					{
						// ここではKillしないで戻る
						outputText = exeName + " の終了待ちで " + timeoutSeconds + " 秒でタイム アウトしました。";
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a missing file, is rethrown wrapped with the exe name.
				throw new Exception(exeName + " の実行中にエラーが発生しました。", ex);
			}
			finally
			{
				// リソースを解放する
				reader.Close();
				if (pc != null)
				{
					pc.Dispose();
				}
			}
			return outputText;
		}
	}
}
