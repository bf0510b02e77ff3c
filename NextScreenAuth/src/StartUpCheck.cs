/*
 * Checks at startup that the config file exists or that the executable's folder accepts a new
 * file, and can show an error box when neither holds.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// 起動前に、エディタが動作できる環境かどうかを確認するクラス
	/// </summary>
	public class StartUpCheck
	{
		/// <summary>
		/// 実行ファイルのフォルダに設定ファイルを置ける（または既にある）か確認する。
		/// </summary>
		/// <param name="showDialog">失敗したときにメッセージを表示する</param>
		public bool DoCheck( bool showDialog )
		{
			// An existing config file short-circuits the check, so no write probe runs.
			if( File.Exists( Config.ConfigFilePath ) || IsWritable( Application.StartupPath ) )
			{
				return true;
			}
			if( showDialog )
			{
				MessageBox.Show( "インストールフォルダに初期設定ファイルがなく、作成することもできません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			return false;
		}

		private static bool IsWritable( string dir )
		{
			try
			{
				string path = Path.Combine( dir, Path.GetRandomFileName() );
				// Any exception while writing or deleting the probe file counts as not writable.
				File.WriteAllText( path, string.Empty );
				File.Delete( path );
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
