/*
 * Reads and writes the editor settings file beside the executable. The constructor and every read
 * start from built-in defaults, so elements missing from the file keep their defaults.
 * GetConfigAll shows an error and returns false when the file can't be read or lacks the root or
 * data element. SaveConfigFile loads the existing file, updates or adds only the data, basicspec
 * and allinone elements, and leaves all others in place.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// エディタの設定（Application.xml）を読み書きするクラス
	/// </summary>
	public class Config : DataDirectory
	{
		/// <summary>
		/// 基本仕様の設定（Application.xml の basicspec 要素）
		/// </summary>
		public struct BasicSpecInfo
		{
			public bool UseNewMultiScreen { get; set; }
			public bool CheckThumbnail { get; set; }
			public bool UseThumbnail { get; set; }
			public bool UsePlatformPlayer { get; set; }
			public bool OpenGLEnabledOnMultiScreen { get; set; }
			public bool OpenGLEnabledOnTelopScreen { get; set; }
			/// <summary>
			/// この日数より前の日付のスケジュールは読み込まない（0以下は100日）
			/// </summary>
			public int RemovingDuration { get; set; }
			/// <summary>
			/// アップロードの各段階の間の待ち時間（ミリ秒）
			/// </summary>
			public int UploadWait { get; set; }
		}

		/// <summary>
		/// チャネルごとのアップロード先の情報
		/// </summary>
		public class UploadInfo
		{
			public string DestinationId { get; set; }
			public string DestinationName { get; set; }
			public bool Selected { get; set; }
			public string Address { get; set; }
			public string Dir { get; set; }
			public string User { get; set; }
			public string Password { get; set; }
			// 空なら既定のポート（11929）を使う
			public string Port { get; set; }
			public bool UseOldUpload { get; set; }

			public UploadInfo()
			{
				DestinationId = string.Empty;
				DestinationName = string.Empty;
				Address = string.Empty;
				Dir = string.Empty;
				User = string.Empty;
				Password = string.Empty;
				Port = string.Empty;
			}
		}

		private BasicSpecInfo basicSpec;
		/// <summary>
		/// Set only by GetConfigAll; SaveConfigFile writes back the value read, or false if nothing
		/// was read.
		/// </summary>
		private bool allInOne;

		public Config()
		{
			// Defaults are in place before any file is read, so BasicSpec is usable even if
			// GetConfigAll fails.
			basicSpec = GetDefaultBasicSpec();
		}

		/// <summary>
		/// 設定ファイルのパス（実行ファイルと同じ場所の Application.xml）
		/// </summary>
		public static string ConfigFilePath
		{
			get { return Path.Combine( Application.StartupPath, "Application.xml" ); }
		}

		/// <summary>
		/// BasicSpecInfo is a struct, so the getter returns a copy; to change one setting, read it,
		/// change the copy and assign it back.
		/// </summary>
		public BasicSpecInfo BasicSpec
		{
			get { return basicSpec; }
			set { basicSpec = value; }
		}

		/// <summary>
		/// オールインワン構成か
		/// </summary>
		public bool AllInOne
		{
			get { return allInOne; }
		}

		private static BasicSpecInfo GetDefaultBasicSpec()
		{
			BasicSpecInfo spec = new BasicSpecInfo();
			spec.UseNewMultiScreen = false;
			spec.CheckThumbnail = true;
			spec.UseThumbnail = true;
			spec.UsePlatformPlayer = false;
			spec.OpenGLEnabledOnMultiScreen = false;
			spec.OpenGLEnabledOnTelopScreen = false;
			// These defaults apply when the file or an element is missing: thumbnail check and use
			// on, the other flags off, 100 days and a 1000 ms wait.
			spec.RemovingDuration = 100;
			spec.UploadWait = 1000;
			return spec;
		}

		/// <summary>
		/// 設定ファイルが無いときに既定の設定ファイルを作る。
		/// </summary>
		/// <param name="force">既存のファイルを上書きする</param>
		public bool Create( bool force )
		{
			// An existing file is kept unless force is true; true then means the file exists, not
			// that it was rewritten.
			if( File.Exists( ConfigFilePath ) && !force )
			{
				return true;
			}
			try
			{
				XmlDocument doc = new XmlDocument();
				// Directory.Exists is false for an empty path, so GetConfigAll falls back to
				// DefaultDataDir with this file.
				doc.LoadXml( "<NextScreen><data dir=\"\" /></NextScreen>" );
				doc.Save( ConfigFilePath );
			}
			catch
			{
				ShowError( "初期設定ファイルを作成できません。" );
				return false;
			}
			return true;
		}

		/// <summary>
		/// 設定ファイルからすべての設定を読み込む。
		/// </summary>
		public bool GetConfigAll()
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load( ConfigFilePath );
			}
			catch
			{
				ShowError( "初期設定ファイルを読めません。" );
				return false;
			}
			XmlElement root = doc.DocumentElement;
			if( root == null || root.Name != "NextScreen" )
			{
				ShowError( "初期設定ファイルが不正です。(001)" );
				return false;
			}
			XmlElement data = root["data"];
			if( data == null )
			{
				ShowError( "初期設定ファイルが不正です。(002)" );
				return false;
			}
			// データフォルダがなければ実行ファイルと同じ場所の「data」を使う（AppConfig と同じ）
			DataDir = data.GetAttribute( "dir" );
			if( !Directory.Exists( DataDir ) )
			{
				DataDir = DefaultDataDir;
			}

			allInOne = ReadBool( root, "allinone", false );

			// Starting from defaults means a missing basicspec element, a missing child or a
			// non-integer number leaves the default value.
			BasicSpecInfo spec = GetDefaultBasicSpec();
			XmlElement bs = root["basicspec"];
			if( bs != null )
			{
				spec.UseNewMultiScreen = ReadBool( bs, "usenewmultiscreen", spec.UseNewMultiScreen );
				spec.CheckThumbnail = ReadBool( bs, "checkthumbnail", spec.CheckThumbnail );
				spec.UseThumbnail = ReadBool( bs, "usethumbnail", spec.UseThumbnail );
				spec.UsePlatformPlayer = ReadBool( bs, "useplatformplayer", spec.UsePlatformPlayer );
				spec.OpenGLEnabledOnMultiScreen = ReadBool( bs, "openglenabledonmultiscreen", spec.OpenGLEnabledOnMultiScreen );
				spec.OpenGLEnabledOnTelopScreen = ReadBool( bs, "openglenabledontelopscreen", spec.OpenGLEnabledOnTelopScreen );
				spec.RemovingDuration = ReadInt( bs, "removingduration", spec.RemovingDuration );
				spec.UploadWait = ReadInt( bs, "uploadwait", spec.UploadWait );
			}
			basicSpec = spec;
			return true;
		}

		/// <summary>
		/// 現在の設定を設定ファイルに書き込む。ほかの要素（upload, addon など）はそのまま残す。
		/// </summary>
		public bool SaveConfigFile()
		{
			XmlDocument doc = new XmlDocument();
			// 空の要素（<user></user> など）の値が改行にならないよう、書式をそのまま残す
			doc.PreserveWhitespace = true;
			try
			{
				if( File.Exists( ConfigFilePath ) )
				{
					doc.Load( ConfigFilePath );
				}
				// A missing file leaves the document without a root, so a fresh root is created
				// and saving produces the file.
				if( doc.DocumentElement == null )
				{
					doc.LoadXml( "<NextScreen />" );
				}
				XmlElement root = doc.DocumentElement;
				XmlElement data = GetOrAdd( root, "data" );
				data.SetAttribute( "dir", DataDir );
				XmlElement bs = GetOrAdd( root, "basicspec" );
				SetValue( bs, "usenewmultiscreen", basicSpec.UseNewMultiScreen );
				SetValue( bs, "checkthumbnail", basicSpec.CheckThumbnail );
				SetValue( bs, "usethumbnail", basicSpec.UseThumbnail );
				SetValue( bs, "useplatformplayer", basicSpec.UsePlatformPlayer );
				SetValue( bs, "openglenabledonmultiscreen", basicSpec.OpenGLEnabledOnMultiScreen );
				SetValue( bs, "openglenabledontelopscreen", basicSpec.OpenGLEnabledOnTelopScreen );
				// Numbers are stored with int.ToString, which ReadInt parses back.
				SetValue( bs, "removingduration", basicSpec.RemovingDuration );
				SetValue( bs, "uploadwait", basicSpec.UploadWait );
				// allinone is written directly under the root, where GetConfigAll reads it, not
				// inside basicspec.
				SetValue( root, "allinone", allInOne );
				doc.Save( ConfigFilePath );
			}
			catch
			{
				// Any failure, including an unreadable existing file, shows a message and returns
				// false without saving.
				ShowError( "設定ファイルを保存できません。" );
				return false;
			}
			return true;
		}

		private static XmlElement GetOrAdd( XmlElement parent, string name )
		{
			// The indexer returns the first child element with this name; other children with the
			// same name are left untouched.
			XmlElement e = parent[name];
			if( e == null )
			{
				e = parent.OwnerDocument.CreateElement( name );
				parent.AppendChild( e );
			}
			return e;
		}

		private static void SetValue( XmlElement parent, string name, object value )
		{
			// bool.ToString would give "True", which ReadBool reads as false, so booleans are
			// spelled out in lowercase.
			string text = ( value is bool ) ? ( (bool)value ? "true" : "false" ) : value.ToString();
			GetOrAdd( parent, name ).InnerText = text;
		}

		// 「true」の文字列だけを真とする（NextScreenBasicSpec と同じ）
		private static bool ReadBool( XmlElement parent, string name, bool defaultValue )
		{
			XmlElement e = parent[name];
			return ( e == null ) ? defaultValue : ( e.InnerText == "true" );
		}

		private static int ReadInt( XmlElement parent, string name, int defaultValue )
		{
			XmlElement e = parent[name];
			int value;
			// Empty, non-numeric or out-of-range text falls back to the default rather than
			// throwing.
			if( e == null || !int.TryParse( e.InnerText, out value ) )
			{
				return defaultValue;
			}
			return value;
		}
	}
}
