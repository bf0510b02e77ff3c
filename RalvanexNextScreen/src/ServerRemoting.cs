using System;
using System.Threading;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// プロセス間でメッセージを受け渡すリモートオブジェクトです。
	/// </summary>
	public class ServerRemoting : MarshalByRefObject
	{
		// クライアントからのメッセージ
		private string clientMessage;
		// サーバーからのメッセージ
		private string serverMessage;

		/// <summary>
		/// Both slots start at the "!EMPTY!" marker, so a reader polling before any message is set
		/// gets that marker, not null.
		/// </summary>
		public ServerRemoting()
		{
			this.clientMessage = "!EMPTY!";
			this.serverMessage = "!EMPTY!";
		}

		/// <summary>
		/// クライアントのメッセージを取得し、空に戻します。
		/// </summary>
		/// <returns></returns>
		public string GetClientMessage()
		{
			// Reading consumes the message: the slot is reset to "!EMPTY!" in the same step, so each
			// message is seen by only one Get call and a second call returns the marker.
			return Interlocked.Exchange(ref this.clientMessage, "!EMPTY!");
		}

		/// <summary>
		/// クライアントのメッセージを設定します。
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public bool SetClientMessage(string message)
		{
			// A new message overwrites any unread one; there is no queue, so only the latest Set
			// before a Get survives. The return value is always true.
			this.clientMessage = message;
			return true;
		}

		/// <summary>
		/// サーバーのメッセージを取得し、空に戻します。
		/// </summary>
		/// <returns></returns>
		public string GetServerMessage()
		{
			// Same read-and-reset rule as the client slot: one Get per message, then "!EMPTY!".
			return Interlocked.Exchange(ref this.serverMessage, "!EMPTY!");
		}

		/// <summary>
		/// サーバーのメッセージを設定します。
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public bool SetServerMessage(string message)
		{
			// Overwrites an unread server message; always returns true.
			this.serverMessage = message;
			return true;
		}
	}
}
