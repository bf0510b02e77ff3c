/*
 * Checks, and on request builds, the data folder layout: a root folder holding the movie, image,
 * flash, telop, web, channel and stage subfolders. CheckDataDir may replace DataDir with
 * DefaultDataDir, so DataDir afterwards names the folder actually checked. Errors become message
 * boxes only when ShowDialog is set.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// データフォルダとその中の各フォルダを管理するクラス
	/// </summary>
	public class DataDirectory
	{
		private string dataDir = string.Empty;
		private bool showDialog = false;

		/// <summary>
		/// エラーをメッセージボックスで表示するか
		/// </summary>
		public bool ShowDialog
		{
			get { return showDialog; }
			set { showDialog = value; }
		}

		/// <summary>
		/// データフォルダのパス
		/// </summary>
		public string DataDir
		{
			get { return dataDir; }
			set { dataDir = value; }
		}

		// データフォルダ内の各フォルダ名（相対）
		public string MovieDir { get { return "movie"; } }
		public string ImageDir { get { return "image"; } }
		public string FlashDir { get { return "flash"; } }
		public string TelopDir { get { return "telop"; } }
		public string WebDir { get { return "web"; } }
		public string StageDir { get { return "stage"; } }
		public string ChannelDir { get { return "channel"; } }

		/// <summary>
		/// 実行ファイルと同じ場所にある既定のデータフォルダ
		/// </summary>
		public static string DefaultDataDir
		{
			get { return Path.Combine( Application.StartupPath, "data" ); }
		}

		/// <summary>
		/// データフォルダとその中の各フォルダがあるか確認する。
		/// create が true のときは、無いフォルダと既定のチャネルファイルを作る。
		/// </summary>
		public bool CheckDataDir( bool create )
		{
			// データフォルダがなければ、実行ファイルと同じ場所の「data」を使う
			if( !Directory.Exists( dataDir ) )
			{
				// An empty or missing DataDir falls back to the default folder when creating or
				// when that folder already exists. With create true it need not exist yet, since
				// CreateDirectory below also builds missing parent folders.
				if( create || Directory.Exists( DefaultDataDir ) )
				{
					dataDir = DefaultDataDir;
				}
				else
				{
					ShowError( "データフォルダが存在しません。" );
					return false;
				}
			}
			string[] subDirs = new string[]{ MovieDir, ImageDir, FlashDir, TelopDir, WebDir, ChannelDir, StageDir };
			try
			{
				foreach( string sub in subDirs )
				{
					string path = Path.Combine( dataDir, sub );
					if( !Directory.Exists( path ) )
					{
						if( !create )
						{
							ShowError( "データフォルダの構成が間違っています。" );
							return false;
						}
						Directory.CreateDirectory( path );
					}
				}
				// Runs only after every subfolder exists, so channel.xml can be written into
				// channel.
				if( create )
				{
					Utilities.CreateDefaultChannelFile( Path.Combine( Path.Combine( dataDir, ChannelDir ), "channel.xml" ), false );
				}
			}
			catch
			{
				// Any exception while creating folders or the channel file is reported as a layout
				// error and yields false.
				ShowError( "データフォルダの構成が間違っています。" );
				return false;
			}
			return true;
		}

		protected void ShowError( string message )
		{
			if( showDialog )
			{
				MessageBox.Show( message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}
	}
}
