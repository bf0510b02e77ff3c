/*
 * Checks the stored license key for an app when constructed and exposes the outcome through Auth,
 * Grade and ExKeyAmount. The entry dialog is shown when no valid key is stored or when showDialog
 * is true. Afterwards the key is read from storage again, so the result reflects what the dialog
 * saved. Grade and ExKeyAmount keep their defaults when Auth is false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// 保存されているライセンスキーを確認し、必要ならライセンスキーの入力ダイアログを表示するクラス
	/// </summary>
	public class CheckLicenseKey
	{
		private bool auth;
		private NextScreenDefine.Grades grade;
		private int exKeyAmount;

		/// <summary>
		/// ライセンスキーの入力ダイアログを必ず表示する（メニュー「ライセンスキーの入力」）
		/// </summary>
		public CheckLicenseKey( LicenseKey.NextScreenApp app ) : this( app, true )
		{
		}

		/// <summary>
		/// 保存されているキーを確認する。有効なキーがないとき、または showDialog が true のときは入力ダイアログを表示する。
		/// </summary>
		public CheckLicenseKey( LicenseKey.NextScreenApp app, bool showDialog )
		{
			LicenseKey lk;
			auth = ReadStoredKey( app, out lk );
			if( !auth || showDialog )
			{
				// 入力されたキーはダイアログが保存するので、保存されたキーを読み直す
				InputLicenseKeyForm form = new InputLicenseKeyForm( lk, auth );
				form.ShowDialog();
				form.Dispose();
				auth = ReadStoredKey( app, out lk );
			}
			if( auth )
			{
				grade = lk.Grade;
				// A full key grants KeyAmount minus the main key, never below zero: KeyAmount 3
				// gives 2, and 0 gives 0. A trial key instead counts its accepted extra keys.
				exKeyAmount = lk.Trial ? CountViewerKeys( lk ) : Math.Max( 0, lk.KeyAmount - 1 );
			}
		}

		/// <summary>
		/// 試用版の追加キーのうち、Viewer のキーとして受け付けられるもの（CheckAddKey と同じ確認）を、重複を除いて数える。
		/// </summary>
		private static int CountViewerKeys( LicenseKey lk )
		{
			LicenseKey viewer = new LicenseKey( LicenseKey.NextScreenApp.Viewer );
			List<string> accepted = new List<string>();
			// Index 0 is the main key, so counting starts at 1, and a repeated key counts once.
			for( int i = 1; i < lk.Keys.Count; i++ )
			{
				string k = lk.Keys[i];
				if( !accepted.Contains( k ) && ( viewer.AuthTrialKey( k, false ) || viewer.AuthKey( k, false, false ) ) )
				{
					accepted.Add( k );
				}
			}
			return accepted.Count;
		}

		/// <summary>
		/// 保存されているキーを読み込んで確認する。
		/// </summary>
		/// <returns>保存されているキーが有効か（試用版は期間内か）</returns>
		private static bool ReadStoredKey( LicenseKey.NextScreenApp app, out LicenseKey lk )
		{
			lk = new LicenseKey( app );
			// A missing or invalid key ends here, before any registry write.
			if( !lk.GetUserKey() || !lk.CheckKey( lk.Key, true ) )
			{
				return false;
			}
			if( lk.Trial )
			{
				// 試用期間は初めて使った日から数えるので、開始日がまだなければ記録する
				if( string.IsNullOrEmpty( lk.ReadFromRegistry() ) )
				{
					lk.WriteToRegistry();
				}
			}
			else
			{
				// 製品版は登録済以外の追加キーを取り除く
				lk.AuthKey( lk.Key );
			}
			return true;
		}

		/// <summary>
		/// 認証に成功したか
		/// </summary>
		public bool Auth
		{
			get { return auth; }
		}

		/// <summary>
		/// ライセンスのグレード
		/// </summary>
		public NextScreenDefine.Grades Grade
		{
			get { return grade; }
		}

		/// <summary>
		/// 追加されたViewerのライセンス数
		/// </summary>
		public int ExKeyAmount
		{
			get { return exKeyAmount; }
		}
	}
}
