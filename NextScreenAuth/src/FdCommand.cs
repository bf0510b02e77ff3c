/*
 * Exchanges one request and reply with a Viewer through files in a shared folder, keyed by a cid
 * from CreateCid. A caller sends once, then polls Receive until it returns true; each miss sleeps
 * 50 ms, so a polling loop does not spin. Both methods swallow IO errors and report the outcome as
 * a bool.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// アップロード先の Control フォルダを通して NextScreen Viewer へコマンドを送ります。
	/// 送信は「&lt;cid&gt;.cmd」（内容はコマンド）、Viewer の応答は「&lt;cid&gt;.res」（内容は応答文字列）です。
	/// </summary>
	public class FdCommand
	{
		private string controlDir;

		public FdCommand(string controlDir)
		{
			this.controlDir = controlDir;
		}

		/// <summary>
		/// 要求ごとに一意のIDを作ります。
		/// </summary>
		public static string CreateCid()
		{
			// The "N" format gives 32 hex digits without hyphens, which suits a file name.
			return Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// コマンドファイルを書き込みます。書き込めなければ false です。
		/// </summary>
		public bool Send(string cid, string command)
		{
			string tmp = Path.Combine(this.controlDir, cid + ".tmp");
			string cmd = Path.Combine(this.controlDir, cid + ".cmd");
			try
			{
				// 書きかけのファイルを Viewer が読まないよう、別名で書いてから名前を変える
				File.WriteAllText(tmp, command, Encoding.UTF8);
				// File.Move fails when the target exists, so an older .cmd with the same cid is
				// removed first.
				if (File.Exists(cmd))
					File.Delete(cmd);
				File.Move(tmp, cmd);
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Viewer の応答があれば読み取り、true を返します。まだなければ少し待って false を返します。
		/// </summary>
		public bool Receive(string cid, out string response)
		{
			response = string.Empty;
			string res = Path.Combine(this.controlDir, cid + ".res");
			try
			{
				if (File.Exists(res))
				{
					response = File.ReadAllText(res, Encoding.UTF8).Trim();
					// Both the reply and any leftover command are deleted, leaving no files for
					// this cid.
					File.Delete(res);
					string cmd = Path.Combine(this.controlDir, cid + ".cmd");
					if (File.Exists(cmd))
						File.Delete(cmd);
					return true;
				}
			}
			catch
			{
			}
			Thread.Sleep(50);
			return false;
		}
	}
}
