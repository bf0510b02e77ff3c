/*
 * Shared setup for the editor tests: it stores license keys through the same LicenseKey calls the
 * key dialog uses, points Application.xml at a new temporary data folder, and starts NsAuthor
 * after the same checks as Main. StoreKey records the original key file and trial date once per
 * application domain and restores them at unload. PutBackKeyFile and PutBackDate are also called
 * directly by tests that change these values themselves.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor;

namespace NextScreen.Tests.Editor
{
	/// <summary>
	/// エディタのテストの共通準備。プログラムと同じ方法でライセンスキーを保存し、
	/// データフォルダを新しい一時フォルダに向け、NsAuthor を起動する。
	/// </summary>
	public static class TestEnv
	{
		/// <summary>
		/// 製品に含まれる試用キー（Standard）
		/// </summary>
		public const string TrialKey = "NSETR-37U7F-37U7F-37U7F-37U7F";

		/// <summary>
		/// LicenseKey のキーファイル（Mono ではマシン全体で共有）
		/// </summary>
		public static readonly string KeyFile = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + "\\Ralvanex\\NextScreen\\Editor\\UserKey.x";

		/// <summary>
		/// 試用の開始日（値 iKey）を置くユーザーの登録キー
		/// </summary>
		public const string InitKey = "SOFTWARE\\Ralvanex\\NextScreen\\Editor\\Init";

		/// <summary>
		/// Set by the first StoreKey so the originals are captured only once, before any key has
		/// been written.
		/// </summary>
		private static bool keyFileSaved;

		/// <summary>
		/// キーファイルを前の内容（または無いこと）に戻す
		/// </summary>
		public static void PutBackKeyFile( byte[] original )
		{
			// File.Delete does nothing when the file is already absent, so restoring a missing
			// file is harmless.
			if( original != null ) File.WriteAllBytes( KeyFile, original );
			else File.Delete( KeyFile );
		}

		/// <summary>
		/// 試用の開始日を前の値（または無いこと）に戻し、すぐファイルに書く（Mono は変更を後からタイマーで書く）
		/// </summary>
		public static void PutBackDate( RegistryKey reg, object date )
		{
			if( date != null ) reg.SetValue( "iKey", date );
			else reg.DeleteValue( "iKey", false );
			reg.Flush();
		}

		/// <summary>
		/// キーと追加の Viewer キーを入力画面と同じ方法で保存する。最初の呼び出しの前のキーファイルと試用の開始日（または無いこと）はテストの終わりに戻す。
		/// </summary>
		public static void StoreKey( string key, params string[] viewerKeys )
		{
			if( !keyFileSaved )
			{
				keyFileSaved = true;
				byte[] original = File.Exists( KeyFile ) ? File.ReadAllBytes( KeyFile ) : null;
				RegistryKey reg = Registry.CurrentUser.CreateSubKey( InitKey );
				object date = reg.GetValue( "iKey" );
				// The restore runs when the domain unloads, after all tests, so keys written by
				// later StoreKey calls need no cleanup of their own.
				AppDomain.CurrentDomain.DomainUnload += delegate
				{
					PutBackKeyFile( original );
					PutBackDate( reg, date );
				};
			}
			LicenseKey lk = new LicenseKey( LicenseKey.NextScreenApp.Editor );
			// Each key is checked before anything is written; a refused key throws with the
			// LicenseKey error message.
			if( !lk.CheckKey( key, true ) )
			{
				throw new InvalidOperationException( lk.ErrorMessage );
			}
			foreach( string v in viewerKeys )
			{
				if( !lk.CheckAddKey( v, LicenseKey.NextScreenApp.Viewer, true ) )
				{
					throw new InvalidOperationException( lk.ErrorMessage );
				}
			}
			if( !lk.CreateUserKeyFile( key ) )
			{
				throw new InvalidOperationException( lk.ErrorMessage );
			}
			// The trial start date is written only when none exists, so an existing date is kept.
			if( string.IsNullOrEmpty( lk.ReadFromRegistry() ) )
			{
				lk.WriteToRegistry();
			}
		}

		/// <summary>
		/// 新しい一時フォルダをデータフォルダとして Application.xml に保存し、各フォルダを作る
		/// </summary>
		/// <returns>データフォルダのパス</returns>
		public static string NewDataDir()
		{
			// A GUID in N format gives each call its own folder, so no two tests share data.
			string dir = Path.Combine( Path.GetTempPath(), "nstest-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( dir );
			Config c = new Config();
			// Create and GetConfigAll run in that order, and the first failure throws.
			if( !c.Create( false ) || !c.GetConfigAll() )
			{
				throw new InvalidOperationException( "Application.xml を読めません: " + Config.ConfigFilePath );
			}
			c.DataDir = dir;
			// サムネールの確認はテストが求めたときだけ
			Config.BasicSpecInfo spec = c.BasicSpec;
			spec.CheckThumbnail = false;
			c.BasicSpec = spec;
			if( !c.SaveConfigFile() || !c.CheckDataDir( true ) )
			{
				throw new InvalidOperationException( "データフォルダを設定できません: " + dir );
			}
			return dir;
		}

		/// <summary>
		/// Main と同じ確認をしてから NsAuthor を表示し、Load が済んだフォームを返す。
		/// ライセンスキーは先に StoreKey で保存しておくこと。
		/// </summary>
		public static NsAuthor StartEditor()
		{
			Config c = new Config();
			// The startup check, config creation, config reading and data folder check run in
			// Main's order and stop at the first failure.
			if( !new StartUpCheck().DoCheck( false ) || !c.Create( false ) || !c.GetConfigAll() || !( (DataDirectory)c ).CheckDataDir( true ) )
			{
				throw new InvalidOperationException( "初期化に失敗しました。" );
			}
			NsAuthor form = new NsAuthor();
			form.Show();
			// DoEvents lets the Load processing started by Show finish before the form is
			// returned.
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// 表示中のフォームのうち、型 T の最初のものを返す（なければ null）
		/// </summary>
		public static T FindForm<T>() where T : Form
		{
			foreach( Form f in Application.OpenForms )
			{
				if( f is T )
				{
					return (T)f;
				}
			}
			return null;
		}
	}
}
