// 外部プログラムの代替（stand-in）: NextScreen Viewer（アップロード先のPCで動く再生プログラム）。
// 本物はここでは手に入らないため、エディタのアップロードに答える部分だけを行う。
//   mono Players.exe --as=Viewer <共有フォルダ> [ポート]
// ・ServerRemoting を tcp://<このPC>:<ポート、既定 11929>/NextScreen で公開し、旧方式のメッセージに答える。
// ・共有フォルダの Control フォルダのコマンドファイル（<cid>.cmd）に <cid>.res で答える（新方式）。
// ・受け取った内容と、アップロード後に共有フォルダにあるファイルを表示する。
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using System.Threading;
using Ralvanex.NextScreen;

namespace Players
{
	static class Viewer
	{
		// 旧方式のアップロード状態（uploadstatus の応答）
		static string state = "ready";
		// 新方式でアップロード中か
		static bool uploading = false;

		public static int Run(string[] args)
		{
			if(args.Length < 1)
			{
				Console.Error.WriteLine("usage: Players.exe --as=Viewer <share folder> [port]");
				return 1;
			}
			string share = Path.GetFullPath(args[0]);
			int port = args.Length > 1 ? int.Parse(args[1]) : 11929;
			string control = Path.Combine(share, "Control");
			Directory.CreateDirectory(control);
			foreach(string f in Directory.GetFiles(control))
				File.Delete(f);

			ServerRemoting remote = new ViewerRemoting();
			ChannelServices.RegisterChannel(new TcpChannel(port), false);
			RemotingServices.Marshal(remote, "NextScreen", typeof(ServerRemoting));
			Console.WriteLine("Viewer（代替）: tcp://localhost:{0}/NextScreen, 共有フォルダ {1}", port, share);

			while(true)
			{
				string message = remote.GetClientMessage();
				if(message != "!EMPTY!")
				{
					string reply = AnswerRemoting(message, share);
					Console.WriteLine("remoting: {0} -> {1}", message, reply);
					remote.SetServerMessage(reply);
				}
				foreach(string cmd in Directory.GetFiles(control, "*.cmd"))
				{
					AnswerCommandFile(cmd, share);
				}
				Thread.Sleep(50);
			}
		}

		static string AnswerRemoting(string message, string share)
		{
			switch(message)
			{
				case "hello":
					return "Welcome to NextScreen Server";
				case "connect":
					return "OK. Ready.";
				case "uploadstatus":
					return state;
				case "upload":
					state = "start";
					return "OK. Upload is accepted.";
				case "uploadstart":
					state = "start";
					return "OK.";
				case "uploadding":
					state = "uploadding";
					return "OK.";
				case "uploadabort":
					state = "abort";
					return "OK. Aborted.";
				case "update":
					PrintShare(share);
					return "OK. Start Update....";
				case "quit":
					PrintShare(share);
					return "OK. Bye.";
			}
			return "ERROR";
		}

		static void AnswerCommandFile(string cmdFile, string share)
		{
			string command;
			try
			{
				command = File.ReadAllText(cmdFile, Encoding.UTF8).Trim();
				File.Delete(cmdFile);
			}
			catch(IOException)
			{
				return;
			}
			string reply;
			switch(command)
			{
				case "Status":
					reply = uploading ? "Uploading" : "Ready";
					break;
				case "UploadStart":
					reply = uploading ? "Uploading" : "OK";
					uploading = true;
					break;
				case "UploadEnd":
					uploading = false;
					reply = "OK";
					PrintShare(share);
					break;
				case "Update":
					reply = "OK";
					break;
				default:
					reply = "Unknown";
					break;
			}
			Console.WriteLine("command: {0} -> {1}", command, reply);
			string res = Path.ChangeExtension(cmdFile, ".res");
			string tmp = Path.ChangeExtension(cmdFile, ".rtmp");
			File.WriteAllText(tmp, reply, Encoding.UTF8);
			File.Move(tmp, res);
		}

		// 待ち受けている間に接続が切れないよう、リース期限なしで公開する
		class ViewerRemoting : ServerRemoting
		{
			public override object InitializeLifetimeService()
			{
				return null;
			}
		}

		// 共有フォルダの中身（Control を除く）を表示する
		static void PrintShare(string share)
		{
			Console.WriteLine("共有フォルダの内容:");
			foreach(string f in Directory.GetFiles(share, "*", SearchOption.AllDirectories))
			{
				string rel = f.Substring(share.Length).TrimStart(Path.DirectorySeparatorChar);
				if(rel.StartsWith("Control" + Path.DirectorySeparatorChar))
					continue;
				Console.WriteLine("  {0} ({1} bytes)", rel, new FileInfo(f).Length);
			}
			string status = Path.Combine(share, "status");
			if(File.Exists(status))
				Console.WriteLine("status: {0}", File.ReadAllText(status).Trim());
		}
	}
}
