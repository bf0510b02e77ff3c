/*
 * Drives the editor's startup path: the license check with its key-entry dialog, the startup menu
 * shown as an MDI child, and the configuration window whose values must survive a restart. License
 * state lives in two places, a key file and a per-user registry value holding the trial start
 * date. Each check therefore saves both first and puts them back, either in a finally block or,
 * through TestEnv.StoreKey, when the domain unloads. The modal key dialog is answered from a
 * WinForms timer whose Tick runs inside that dialog's message loop, so the blocking
 * CheckLicenseKey constructor returns once the dialog closes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;
using static NextScreen.Tests.Editor.LibraryKit;

namespace NextScreen.Tests.Editor
{
	/// <summary>
	/// 起動（ライセンスの確認からスタートアップメニューまで）と設定の保存
	/// </summary>
	public class StartupTests
	{
		/// <summary>
		/// LinkLabel has no public way to raise a click, so the protected OnLinkClicked is invoked
		/// through reflection with the label's first link; a label with no links would throw on
		/// Links[0].
		/// </summary>
		private static void ClickLink( LinkLabel link )
		{
			MethodInfo m = typeof( LinkLabel ).GetMethod( "OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance );
			m.Invoke( link, new object[]{ new LinkLabelLinkClickedEventArgs( link.Links[0] ) } );
		}

		/// <summary>
		/// Returns the first MDI child that is a StartUpMenu and not yet disposed, or null when
		/// there is none.
		/// </summary>
		private static StartUpMenu FindStartUpMenu( NsAuthor editor )
		{
			foreach( Form f in editor.MdiChildren )
			{
				if( f is StartUpMenu && !f.IsDisposed )
				{
					return (StartUpMenu)f;
				}
			}
			return null;
		}

		/// <summary>
		/// 保存されたキーと試用開始日を外して CheckLicenseKey を作り、表示された入力ダイアログを操作する。
		/// 終わったらキーと試用開始日を元に戻す。
		/// </summary>
		private static CheckLicenseKey CheckWithoutStoredKey( string startDate, bool storeTrialKey, Action<InputLicenseKeyForm> onDialog, out bool dialogShown, out string dateAfter )
		{
			// The current key file (null when absent) and trial date are captured before anything
			// changes, so the finally block can put back exactly the prior state.
			byte[] savedKey = File.Exists( TestEnv.KeyFile ) ? File.ReadAllBytes( TestEnv.KeyFile ) : null;
			RegistryKey reg = Registry.CurrentUser.CreateSubKey( TestEnv.InitKey );
			object savedDate = reg.GetValue( "iKey" );
			bool shown = false;
			Timer timer = new Timer();
			timer.Interval = 100;
			// The CheckLicenseKey constructor below is expected to block in the modal key dialog;
			// this Tick fires inside that dialog's loop, stops the timer so onDialog runs only
			// once, and records that the dialog appeared.
			timer.Tick += delegate
			{
				InputLicenseKeyForm f = TestEnv.FindForm<InputLicenseKeyForm>();
				if( f != null && f.Visible )
				{
					timer.Stop();
					shown = true;
					onDialog( f );
				}
			};
			try
			{
				// A null startDate means no trial has begun; otherwise the date is stored as
				// Base64 of its ASCII text, which ReadFromRegistry returns as the plain date
				// string.
				if( startDate == null )
				{
					reg.DeleteValue( "iKey", false );
				}
				else
				{
					reg.SetValue( "iKey", Convert.ToBase64String( Encoding.ASCII.GetBytes( startDate ) ) );
				}
				// With storeTrialKey the key file holds the trial key, so the check can fail on
				// the date alone; without it the file is removed and the check finds no key at
				// all.
				if( storeTrialKey )
				{
					new LicenseKey( LicenseKey.NextScreenApp.Editor ).CreateUserKeyFile( TestEnv.TrialKey );
				}
				else if( File.Exists( TestEnv.KeyFile ) )
				{
					File.Delete( TestEnv.KeyFile );
				}
				timer.Start();
				CheckLicenseKey cl = new CheckLicenseKey( LicenseKey.NextScreenApp.Editor, false );
				// shown is read only after the constructor returns, which is when the dialog has
				// been answered and closed.
				dialogShown = shown;
				// The trial start date after the check; it comes back as an empty string when none
				// was written, as the cancel case asserts.
				dateAfter = new LicenseKey( LicenseKey.NextScreenApp.Editor ).ReadFromRegistry();
				return cl;
			}
			finally
			{
				timer.Stop();
				TestEnv.PutBackKeyFile( savedKey );
				TestEnv.PutBackDate( reg, savedDate );
			}
		}

		[Fact]
		public void StartsFromBehindTheLicenceCheckToTheStartUpMenu()
		{
			// Every editor start needs a stored key; the first StoreKey also arranges for the
			// original key file and date to be put back at domain unload.
			TestEnv.StoreKey( TestEnv.TrialKey );
			string dir = TestEnv.NewDataDir();
			NsAuthor editor = TestEnv.StartEditor();
			try
			{
				StartUpMenu menu = FindStartUpMenu( editor );
				Assert.NotNull( menu );
				Assert.Equal( "Standard Edition", Find<Label>( menu, "label_Edition" ).Text );
				Assert.Equal( "NextScreen Editor 1.0 Standard Edition", editor.Text );
				Assert.Equal( dir, editor.Config.DataDir );
				Assert.True( File.Exists( Path.Combine( dir, "channel", "channel.xml" ) ) );
			}
			finally
			{
				editor.Close();
				editor.Dispose();
			}
		}

		[Fact]
		public void WindowsAreBroughtToTheFrontBeforeAnyStageIsOpened()
		{
			TestEnv.StoreKey( TestEnv.TrialKey );
			TestEnv.NewDataDir();
			NsAuthor editor = TestEnv.StartEditor();
			try
			{
				// ステージのツールウィンドウがまだ無いスタートアップメニューから
				Call( editor, "SetTopMostTemporary" );
				Assert.False( editor.TopMost );
			}
			finally
			{
				editor.Close();
				editor.Dispose();
			}
		}

		[Fact]
		public void NoStoredKeyShowsTheKeyDialogAndCancelLeavesAuthFalse()
		{
			bool shown;
			string date;
			CheckLicenseKey cl = CheckWithoutStoredKey( null, false, delegate( InputLicenseKeyForm f )
			{
				// Cancelling leaves Auth false and, as the empty date shows, does not start a
				// trial.
				Find<Button>( f, "button_Cancel" ).PerformClick();
			}, out shown, out date );
			Assert.True( shown );
			Assert.False( cl.Auth );
			Assert.Equal( string.Empty, date );
		}

		[Fact]
		public void ExpiredTrialKeyShowsTheKeyDialogWithTheReason()
		{
			string message = null;
			bool shown;
			string date;
			// A start date 31 days back with the trial key stored makes the key expired; the
			// message label is read before cancelling, while the dialog is still open.
			CheckLicenseKey cl = CheckWithoutStoredKey( DateTime.Now.AddDays( -31 ).ToString( "yyyy-MM-dd" ), true, delegate( InputLicenseKeyForm f )
			{
				message = Find<Label>( f, "label_Message" ).Text;
				Find<Button>( f, "button_Cancel" ).PerformClick();
			}, out shown, out date );
			Assert.True( shown );
			Assert.False( cl.Auth );
			Assert.Equal( "このライセンスキーは有効期限切れです。", message );
		}

		[Fact]
		public void WrongKeyIsRefusedAndTheTrialKeyStartsTheTrialOnce()
		{
			string refused = null;
			bool stillOpen = false;
			bool shown;
			string date;
			// 試用開始日がないとき: 間違ったキーは断られ、試用キーで今日が試用開始日になる
			CheckLicenseKey cl = CheckWithoutStoredKey( null, false, delegate( InputLicenseKeyForm f )
			{
				// The wrong key goes first and the dialog must stay open; its message and
				// visibility are captured between the two clicks, then the trial key is entered in
				// the same dialog.
				Find<TextBox>( f, "textBox_Key" ).Text = "NSETR-00000-00000-00000-00000";
				Find<Button>( f, "button_OK" ).PerformClick();
				refused = Find<Label>( f, "label_Message" ).Text;
				stillOpen = f.Visible;
				Find<TextBox>( f, "textBox_Key" ).Text = TestEnv.TrialKey;
				Find<Button>( f, "button_OK" ).PerformClick();
			}, out shown, out date );
			Assert.True( shown );
			Assert.Equal( "このライセンスキーは正しくありません。", refused );
			Assert.True( stillOpen );
			Assert.True( cl.Auth );
			Assert.Equal( NextScreenDefine.Grades.Standard, cl.Grade );
			Assert.Equal( DateTime.Now.ToString( "yyyy-MM-dd" ), date );

			// 試用開始日が既にあるとき: 書き換えない
			string earlier = DateTime.Now.AddDays( -5 ).ToString( "yyyy-MM-dd" );
			// With a start date already five days back, accepting the trial key again must keep
			// that date rather than reset it to today.
			cl = CheckWithoutStoredKey( earlier, false, delegate( InputLicenseKeyForm f )
			{
				Find<TextBox>( f, "textBox_Key" ).Text = TestEnv.TrialKey;
				Find<Button>( f, "button_OK" ).PerformClick();
			}, out shown, out date );
			Assert.True( cl.Auth );
			Assert.Equal( earlier, date );
		}

		[Fact]
		public void UnderATrialKeyOnlyAcceptedViewerKeysCountOnce()
		{
			const string viewerKey = "NSVTR-39U40-39U40-39U40-39U40";
			TestEnv.StoreKey( "NSETR-47U7F-47U7F-47U7F-47U7F", viewerKey );
			// キーファイルに手で書き足された、受け付けられないキーと重複したキー
			string xml = File.ReadAllText( TestEnv.KeyFile );
			// Three key elements are appended before the closing root tag: unparseable text, the
			// key the dialog refuses as incorrect, and a repeat of the viewer key already stored;
			// only the one accepted viewer key may count, giving ExKeyAmount 1.
			File.WriteAllText( TestEnv.KeyFile, xml.Replace( "</NextScreen>", "<key>JUNK</key><key>NSETR-00000-00000-00000-00000</key><key>" + viewerKey + "</key></NextScreen>" ) );

			CheckLicenseKey cl = new CheckLicenseKey( LicenseKey.NextScreenApp.Editor, false );
			Assert.True( cl.Auth );
			Assert.Equal( NextScreenDefine.Grades.MultiChannel, cl.Grade );
			Assert.Equal( 1, cl.ExKeyAmount );
		}

		[Fact]
		public void SettingsAreSavedAndReadBackOnTheNextStart()
		{
			TestEnv.StoreKey( TestEnv.TrialKey );
			string newDir = TestEnv.NewDataDir();
			// The second NewDataDir call is the one left in Application.xml, so the editor starts
			// on firstDir while newDir already has its folders.
			string firstDir = TestEnv.NewDataDir();
			NsAuthor editor = TestEnv.StartEditor();
			try
			{
				// スタートアップメニューの「設定」
				ClickLink( Find<LinkLabel>( FindStartUpMenu( editor ), "linkLabelConfig" ) );
				// DoEvents lets the link handler show the configuration window before it is looked
				// up among the open forms.
				Application.DoEvents();
				ConfigWindow cw = TestEnv.FindForm<ConfigWindow>();
				Assert.NotNull( cw );
				Assert.Equal( firstDir, Find<TextBox>( cw, "textBox_DataDir" ).Text );
				Find<TextBox>( cw, "textBox_DataDir" ).Text = newDir;
				Find<CheckBox>( cw, "checkBox_UseThumbnail" ).Checked = false;
				Find<Button>( cw, "button_OK" ).PerformClick();
				// After OK the window must be disposed and the startup menu still present, with
				// the new folder already applied to the running editor.
				Application.DoEvents();
				Assert.True( cw.IsDisposed );
				Assert.NotNull( FindStartUpMenu( editor ) );
				Assert.Equal( newDir, editor.Config.DataDir );
			}
			finally
			{
				editor.Close();
				editor.Dispose();
			}

			// A fresh editor reads Application.xml again, showing both values were written to the
			// file and not only held in memory.
			NsAuthor next = TestEnv.StartEditor();
			try
			{
				Assert.Equal( newDir, next.Config.DataDir );
				Assert.False( next.Config.BasicSpec.UseThumbnail );
			}
			finally
			{
				next.Close();
				next.Dispose();
				// UseThumbnail is set back to true and saved so editors started by later tests do
				// not inherit the false value.
				Config c = new Config();
				c.GetConfigAll();
				Config.BasicSpecInfo spec = c.BasicSpec;
				spec.UseThumbnail = true;
				c.BasicSpec = spec;
				c.SaveConfigFile();
			}
		}
	}
}
