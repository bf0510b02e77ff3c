/*
 * Connects to a Windows file share through the WNet wrappers and checks that the share can be
 * used. ConnectFileServer builds the UNC path and returns at once if TryReadAndWrite already
 * succeeds. Otherwise it cancels any connection to that path, adds the connection again with the
 * given account, and tests once more. It returns an empty string on success and an error text
 * otherwise, so callers test for an empty result rather than a bool.
 */
using System;

namespace Ralvanex.NextScreen
{
	public class Net
	{
		public static string ConnectFileServer(string server, string share, string userId, string password, bool IsWrittingTest)
		{
			string uri;
			// A share already given as a UNC path is used as is and server is ignored; otherwise
			// server "srv" and share "data" give \\srv\data.
			if(share.StartsWith(@"\\"))
			{
				uri = share;
			}
			else
			{
				uri = @"\\" + server + @"\" + share;
			}

			string errMessage = string.Empty;
			if(Net.TryReadAndWrite(uri, out errMessage, IsWrittingTest))
			{
				return string.Empty;			// 共有フォルダがすでに使用できている場合は終了
			}
			else
			{
				Utilites.Winnetwk.WNetCancelConnection2(uri, Utilites.Winnetwk.CONNECT_UPDATE_PROFILE, true);
			}

			Utilites.Winnetwk.NETRESOURCE res = new Utilites.Winnetwk.NETRESOURCE();
			res.dwType = Utilites.Winnetwk.RESOURCETYPE_DISK;
			res.LocalName = "";
			res.RemoteName = uri;
			res.Provider = "";

			int errorCode = Utilites.Winnetwk.WNetAddConnection2(ref res, password, userId, 0);

			if(errorCode != Utilites.Winnetwk.NO_ERROR)
			{
				string er = string.Empty;
				switch(errorCode)
				{
					case Utilites.Winnetwk.ERROR_BAD_NET_NAME:
						er = "コンピュータ名または共有名が間違っています。";
						break;
					case 1219:
						er = "ユーザー名またはパスワードが間違っています。";
						break;
					case 1312:
						er = "アクセスが拒否されました。アクセス可能なアカウントを使用してください。";
						break;
					// Codes without a message here are returned as their decimal text.
					default:
						er = errorCode.ToString();
						break;
				}
				return er;
			}

			// LAN共有フォルダに書き込めるか
			if(Net.TryReadAndWrite(uri, out errMessage, IsWrittingTest))
			{
				return string.Empty;
			}
			else
			{
				errMessage = (errMessage == string.Empty) ? "UNKNOWN_ERROR" : errMessage;
				return errMessage;
			}
		}
	
		// ネットワークパスが読み書きできるかをチェックする。
		// ネットワークパスは既に接続済みであること。
		public static bool TryReadAndWrite(string remoteDir, out string errorMessage, bool IsWrittingTest)
		{
			bool result = false;
			errorMessage = string.Empty;

			try
			{
				System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(remoteDir);
				System.IO.FileInfo[] fileInfoes = dirInfo.GetFiles();
				result = true;
				if(IsWrittingTest == false)	//DocuShareで「書き込み」不可なため書き込みテストはしない
				{
					return result;	
				}
				else
				{
					// The write test creates or overwrites netack.nv in the share; any exception
					// from listing or writing ends in the catch and carries its message out.
					using(System.IO.StreamWriter sw = new System.IO.StreamWriter(remoteDir + @"\netack.nv", false))
					{
						sw.WriteLine("NetAccess OK.");
						sw.Flush();
						result = true;
					}
				}
			}
			catch(Exception e)
			{
				errorMessage = e.Message;
				result = false;
			}

			return result;
		}
	}
}
