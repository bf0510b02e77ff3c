/*
 * Builds a fresh data folder with generated media and opens the editor on a two-screen stage. It
 * then drives the library tree and the sequence timeline by calling their non-public event
 * handlers through reflection, with the arguments real input would carry. LibraryKit holds the
 * shared steps: NewDataWithMedia must run before OpenStage, because OpenStage writes into that
 * folder. Node and Row locate the targets that Drop and Call act on. DialogAnswerer closes modal
 * message boxes from a UI-thread timer, so a handler that blocks on one can return. Each test
 * opens one editor inside try and releases it with Close in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ralvanex.Component.MultiSelectTreeView;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;

namespace NextScreen.Tests.Editor
{
	/// <summary>
	/// ライブラリとシーケンスのテストの準備（メディアの作成、ステージを開く、非公開のイベント処理の呼び出し）
	/// </summary>
	internal static class LibraryKit
	{
		/// <summary>
		/// Covers public and non-public, instance and static members, so Call and Get can reach
		/// private handlers and fields; private members declared only on a base class are not
		/// returned with these flags.
		/// </summary>
		private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		/// <summary>
		/// 試用キーを保存し、新しいデータフォルダにメディアを作る（movie\clip.mp4 2 秒、image\a.png、image\sub\ の 2 枚、telop\hello.txt）
		/// </summary>
		public static string NewDataWithMedia( bool checkThumbnail )
		{
			// The config is loaded, changed only in its thumbnail settings and saved back to the
			// file, so the editor that OpenStage starts later reads CheckThumbnail and
			// UseThumbnail from it.
			TestEnv.StoreKey( TestEnv.TrialKey );
			string dir = TestEnv.NewDataDir();
			Config c = new Config();
			c.GetConfigAll();
			// BasicSpec is read into a local, edited and assigned back on 36, which keeps the
			// change even when the property hands out a copy.
			Config.BasicSpecInfo spec = c.BasicSpec;
			spec.CheckThumbnail = checkThumbnail;
			spec.UseThumbnail = true;
			c.BasicSpec = spec;
			c.SaveConfigFile();

			// The two-second clip is what lets the drop test expect a duration between 1.9 and
			// 2.1, and the two files in image\sub make a folder item last showTime × 2.
			MakeMovie( Path.Combine( dir, "movie", "clip.mp4" ), 2 );
			Directory.CreateDirectory( Path.Combine( dir, "image", "sub" ) );
			MakePicture( Path.Combine( dir, "image", "a.png" ), Color.Red );
			MakePicture( Path.Combine( dir, "image", "sub", "b.png" ), Color.Green );
			MakePicture( Path.Combine( dir, "image", "sub", "c.jpg" ), Color.Blue );
			// Only movie (through MakeMovie) and image\sub are created here, so this write needs
			// the telop folder to exist already in the new data folder.
			File.WriteAllText( Path.Combine( dir, "telop", "hello.txt" ), "こんにちは" );
			return dir;
		}

		public static void MakeMovie( string path, int seconds )
		{
			Directory.CreateDirectory( Path.GetDirectoryName( path ) );
			// ffmpeg's lavfi testsrc input renders a 160x120, 10 fps test pattern of the given
			// length; -y overwrites an existing file and -v error limits output to errors.
			Run( "ffmpeg", string.Format( "-v error -y -f lavfi -i testsrc=duration={0}:size=160x120:rate=10 -pix_fmt yuv420p \"{1}\"", seconds, path ) );
		}

		public static void MakePicture( string path, Color color )
		{
			using( Bitmap bmp = new Bitmap( 320, 240 ) )
			{
				using( Graphics g = Graphics.FromImage( bmp ) )
				{
					g.Clear( color );
				}
				// The format follows the extension only for ".jpg"; every other path, ".jpeg"
				// included, is saved as PNG.
				bmp.Save( path, path.EndsWith( ".jpg" ) ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Png );
			}
		}

		public static void Run( string file, string args )
		{
			// Blocks until the process exits and fails the test through Assert on any non-zero
			// exit code, so a media file that could not be made fails where it is made.
			ProcessStartInfo psi = new ProcessStartInfo( file, args );
			psi.UseShellExecute = false;
			using( Process p = Process.Start( psi ) )
			{
				p.WaitForExit();
				Assert.Equal( 0, p.ExitCode );
			}
		}

		/// <summary>
		/// マルチスクリーン(id 1)とテロップスクリーン(id 2)のステージを書いて、エディタで開く
		/// </summary>
		public static NsAuthor OpenStage( string dataDir, string stageName )
		{
			// The stage file is written only when absent, so a second call with the same name
			// reuses what is there; screen ids "1" and "2" are the screenId values that Drop, Row
			// and Items take.
			string path = Path.Combine( dataDir, "stage", stageName );
			if( !File.Exists( path ) )
			{
				File.WriteAllText( path,
					"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<NextScreen version=\"1.5\"><stage type=\"Normal\" bgcolor=\"Black\" bgimage=\"\" width=\"640\" height=\"480\" zoom-to-desktop=\"true\"><layout>\n" +
					"<screen id=\"1\" type=\"multi\" name=\"main\" x-position=\"0\" y-position=\"0\" z-index=\"1\" width=\"640\" height=\"400\" bkcolor=\"Black\" lockScreen=\"false\" />\n" +
					"<screen id=\"2\" type=\"telop\" name=\"telop\" x-position=\"0\" y-position=\"400\" z-index=\"2\" width=\"640\" height=\"80\" bkcolor=\"Black\" lockScreen=\"false\" GraphicsType=\"GDI\" />\n" +
					"</layout></stage><contents /></NextScreen>" );
			}
			NsAuthor author = TestEnv.StartEditor();
			// The editor is pointed at the stage by file name and then shown; one DoEvents lets
			// pending messages run before tests read the library and timeline.
			author.currentStageFile = stageName;
			author.ShowStage();
			Application.DoEvents();
			return author;
		}

		public static void Close( NsAuthor author )
		{
			// Owned forms are disposed before the editor itself, and the final DoEvents flushes
			// messages the disposal queued.
			foreach( Form f in author.OwnedForms )
			{
				f.Dispose();
			}
			author.Dispose();
			Application.DoEvents();
		}

		public static MultiSelectTreeView Tree( LibraryWindow lib )
		{
			// Looks only at lib's direct child controls and returns the first tree view, or null;
			// Node and the tests then fail on the null.
			foreach( Control c in lib.Controls )
			{
				if( c is MultiSelectTreeView )
				{
					return (MultiSelectTreeView)c;
				}
			}
			return null;
		}

		/// <summary>
		/// ライブラリのノードを相対パス（movie\clip.mp4）で探す
		/// </summary>
		public static TreeNode Node( LibraryWindow lib, string relativePath )
		{
			TreeNodeCollection nodes = Tree( lib ).Nodes;
			TreeNode found = null;
			// Each backslash-separated segment is matched against Text at the current level only,
			// and the loop keeps going after a match, so with duplicate names the last node wins.
			// Example: "image\sub\p1.png" finds image at the root, sub under it, then p1.png under
			// sub. A missing segment returns null.
			foreach( string name in relativePath.Split( '\\' ) )
			{
				found = null;
				foreach( TreeNode tn in nodes )
				{
					if( tn.Text == name )
					{
						found = tn;
					}
				}
				if( found == null )
				{
					return null;
				}
				nodes = found.Nodes;
			}
			return found;
		}

		/// <summary>
		/// シーケンスの行（screenID）にライブラリのノードをドロップする。DragEnter の結果を返す
		/// </summary>
		public static DragDropEffects Drop( NsAuthor author, string screenId, params TreeNode[] nodes )
		{
			TimeLineBackGroundObject row = Row( author, screenId );
			// The nodes travel in a MultiTreeNodeCollection inside a DataObject, the shape a drag
			// from the tree carries; Copy is the allowed effect and Effect starts as None.
			MultiTreeNodeCollection data = new MultiTreeNodeCollection();
			data.AddRange( nodes );
			DragEventArgs e = new DragEventArgs( new DataObject( data ), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None );
			// Effect is read between DragEnter and DragDrop, so the returned value is what
			// DragEnter decided even if DragDrop later changes it; the row is passed as sender.
			Call( author.tlh, "main_bg_panel_DragEnter", row, e );
			DragDropEffects effect = e.Effect;
			Call( author.tlh, "main_bg_panel_DragDrop", row, e );
			return effect;
		}

		public static TimeLineBackGroundObject Row( NsAuthor author, string screenId )
		{
			// Returns null when no row has the id, and Drop then passes a null sender to the
			// handlers.
			foreach( TimeLineBackGroundObject row in author.tlh.main_bg_panelList )
			{
				if( row.screenID == screenId )
				{
					return row;
				}
			}
			return null;
		}

		public static List<TimeLineObject> Items( NsAuthor author, string screenId )
		{
			// Returns the live list s.tlo rather than a copy, so a caller holding it sees later
			// edits unless a handler replaces the list; the tests fetch it again after undo,
			// delete and paste for that reason.
			foreach( ScreenTimeLineObject s in author.swh.screenTimeLineObjs )
			{
				if( s.screenID == screenId )
				{
					return s.tlo;
				}
			}
			return null;
		}

		public static object Call( object target, string method, params object[] args )
		{
			// Picks the first method whose name and parameter count match, with no check on
			// parameter types, so among same-count overloads the one GetMethods lists first is
			// invoked. Exceptions thrown inside arrive wrapped in TargetInvocationException.
			foreach( MethodInfo m in target.GetType().GetMethods( ANY ) )
			{
				if( m.Name == method && m.GetParameters().Length == args.Length )
				{
					return m.Invoke( target, args );
				}
			}
			// Reached only when no method of that name takes args.Length parameters.
			throw new MissingMethodException( target.GetType().Name, method );
		}

		public static T Get<T>( object target, string field )
		{
			// A missing field makes GetField return null and this throws NullReferenceException;
			// for value types T must be the field's exact type to unbox.
			return (T)target.GetType().GetField( field, ANY ).GetValue( target );
		}

		public static T Find<T>( Control parent, string name ) where T : Control
		{
			// Searches all descendants and takes the first control with that name; none found
			// throws IndexOutOfRangeException.
			return (T)parent.Controls.Find( name, true )[0];
		}

		/// <summary>
		/// 条件が満たされるまで画面の処理を回しながら待つ
		/// </summary>
		public static bool WaitFor( Func<bool> condition, int seconds )
		{
			// Polls every 50 ms while pumping messages and checks once more after the deadline, so
			// a condition that became true during the last sleep is still reported; with seconds 0
			// only that final check runs.
			DateTime end = DateTime.Now.AddSeconds( seconds );
			while( DateTime.Now < end )
			{
				Application.DoEvents();
				if( condition() )
				{
					return true;
				}
				Thread.Sleep( 50 );
			}
			return condition();
		}
	}

	/// <summary>
	/// モーダルで開いたダイアログ（メッセージボックスを含む）に、タイマーで答える
	/// </summary>
	internal sealed class DialogAnswerer : IDisposable
	{
		/// <summary>
		/// A Windows Forms timer ticks on the UI thread, so it only fires while that thread pumps
		/// messages, for example inside the message loop of a modal dialog opened by the call under
		/// test.
		/// </summary>
		private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
		private readonly Func<Form, DialogAnswerer, bool> _handle;
		public readonly List<string> Messages = new List<string>();

		/// <param name="handle">表示中のモーダルフォームごとに呼ばれる。true を返すとそのフォームの処理は済み</param>
		public DialogAnswerer( Func<Form, DialogAnswerer, bool> handle )
		{
			_handle = handle;
			_timer.Interval = 100;
			_timer.Tick += delegate
			{
				// OpenForms is copied first because the handler may close forms while the loop
				// runs. The handler's return value is ignored, and a form still open at the next
				// tick is passed to it again.
				foreach( Form f in new List<Form>( Application.OpenForms.Cast() ) )
				{
					if( f.Visible && f.Modal )
					{
						_handle( f, this );
					}
				}
			};
			_timer.Start();
		}

		/// <summary>
		/// メッセージボックスの本文（Mono の MessageBoxForm）、それ以外はタイトル
		/// </summary>
		public static string TextOf( Form f )
		{
			// The field exists only on a form that keeps its message in msgbox_text; every other
			// form falls back to its title bar text.
			FieldInfo fi = f.GetType().GetField( "msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance );
			return fi != null ? (string)fi.GetValue( f ) : f.Text;
		}

		public static bool IsMessageBox( Form f )
		{
			// Recognises a message box by type name alone.
			return f.GetType().Name == "MessageBoxForm";
		}

		/// <summary>
		/// メッセージボックスなら本文を記録して result で閉じる
		/// </summary>
		public bool AnswerMessageBox( Form f, DialogResult result )
		{
			if( !IsMessageBox( f ) )
			{
				return false;
			}
			Messages.Add( TextOf( f ) );
			// Setting DialogResult on a modal form closes it and makes ShowDialog return that
			// result.
			f.DialogResult = result;
			return true;
		}

		public void Dispose()
		{
			_timer.Stop();
			_timer.Dispose();
		}
	}

	internal static class FormCollectionExtensions
	{
		/// <summary>
		/// Turns the non-generic FormCollection into an IEnumerable&lt;Form&gt;, so it can be
		/// copied into a List&lt;Form&gt; before forms start closing.
		/// </summary>
		public static IEnumerable<Form> Cast( this FormCollection forms )
		{
			foreach( Form f in forms )
			{
				yield return f;
			}
		}
	}

	public class LibraryTests
	{
		[Fact]
		public void AddedFilesAreCopiedIntoTheDataFolderAndShownInTheTree()
		{
			string dataDir = LibraryKit.NewDataWithMedia( false );
			// A Guid-named temp folder puts the source files outside the data folder, so the test
			// sees a real copy rather than a file already in place.
			string outside = Path.Combine( Path.GetTempPath(), "nstest-src-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( outside );
			LibraryKit.MakeMovie( Path.Combine( outside, "new.mp4" ), 1 );
			LibraryKit.MakePicture( Path.Combine( outside, "p1.png" ), Color.Yellow );
			NsAuthor author = LibraryKit.OpenStage( dataDir, "add.xml" );
			try
			{
				LibraryWindow lib = author.lwh;
				// The first argument is the kind folder. After the copy the file must be in
				// dataDir\movie, appear as a node, and be the only selected node.
				LibraryKit.Call( lib, "CopyFilesToLibrary", "movie", new string[] { Path.Combine( outside, "new.mp4" ) } );
				Assert.True( File.Exists( Path.Combine( dataDir, "movie", "new.mp4" ) ) );
				TreeNode node = LibraryKit.Node( lib, "movie\\new.mp4" );
				Assert.NotNull( node );
				Assert.Equal( new TreeNode[] { node }, lib.SelectedTreeViewNodes.ToArray() );

				// 同じ種類のサブフォルダを選んでいれば、そこに入る
				LibraryKit.Tree( lib ).SelectSingleNode( LibraryKit.Node( lib, "image\\sub" ) );
				// With image\sub selected, an image copy lands in the subfolder instead of the
				// kind's root.
				LibraryKit.Call( lib, "CopyFilesToLibrary", "image", new string[] { Path.Combine( outside, "p1.png" ) } );
				Assert.True( File.Exists( Path.Combine( dataDir, "image", "sub", "p1.png" ) ) );
				Assert.NotNull( LibraryKit.Node( lib, "image\\sub\\p1.png" ) );

				// フォルダの種類でないファイルは、メッセージを出して入れない
				File.WriteAllText( Path.Combine( outside, "note.txt" ), "x" );
				// A .txt into the image kind must raise exactly one message box, which the
				// answerer presses OK on; its recorded text has to name the file.
				using( DialogAnswerer answerer = new DialogAnswerer( ( f, a ) => a.AnswerMessageBox( f, DialogResult.OK ) ) )
				{
					LibraryKit.Call( lib, "CopyFilesToLibrary", "image", new string[] { Path.Combine( outside, "note.txt" ) } );
					Assert.Contains( "note.txt", Assert.Single( answerer.Messages ) );
				}
				// Searching all subdirectories checks that neither image nor image\sub received
				// the file.
				Assert.Empty( Directory.GetFiles( Path.Combine( dataDir, "image" ), "note.txt", SearchOption.AllDirectories ) );

				// ライブラリの外で作られたファイルは、再読み込みで現れる。サムネールの置き場は出ない
				File.WriteAllText( Path.Combine( dataDir, "web", "w.html" ), "<html></html>" );
				// The thumbnail folder and the html file are made directly on disk; selecting a
				// path has to reload the tree so w.html is found, while ._fdthumb stays hidden.
				Directory.CreateDirectory( Path.Combine( dataDir, "web", "._fdthumb" ) );
				lib.SelectTreeNodeAtPath( "web\\w.html" );
				Assert.Equal( "web\\w.html", lib.SelectedTreeViewNodes[0].FullPath );
				Assert.Null( LibraryKit.Node( lib, "web\\._fdthumb" ) );
			}
			finally
			{
				LibraryKit.Close( author );
			}
		}

		[Fact]
		public void DroppedFilesAndFoldersGetTheirDurationsAndWrongKindsAreRefused()
		{
			string dataDir = LibraryKit.NewDataWithMedia( false );
			NsAuthor author = LibraryKit.OpenStage( dataDir, "drop.xml" );
			try
			{
				LibraryWindow lib = author.lwh;
				TreeNode movie = LibraryKit.Node( lib, "movie\\clip.mp4" );
				TreeNode picture = LibraryKit.Node( lib, "image\\a.png" );
				TreeNode folder = LibraryKit.Node( lib, "image\\sub" );
				TreeNode telop = LibraryKit.Node( lib, "telop\\hello.txt" );

				// One drop of movie, picture and folder onto multi row 1 is accepted with All and
				// adds three items in drop order, the folder with mediaType "folder".
				Assert.Equal( DragDropEffects.All, LibraryKit.Drop( author, "1", movie, picture, folder ) );
				List<TimeLineObject> items = LibraryKit.Items( author, "1" );
				Assert.Equal( new string[] { "movie\\clip.mp4", "image\\a.png", "image\\sub" }, items.ConvertAll( o => o.fileName ).ToArray() );
				Assert.Equal( new string[] { "movie", "image", "folder" }, items.ConvertAll( o => o.mediaType ).ToArray() );
				// 動画の長さはファイルから、フォルダは表示時間×枚数
				Assert.InRange( items[0].CalculatedDuration, 1.9, 2.1 );
				Assert.Equal( items[1].showTime, items[1].CalculatedDuration );
				// image\sub holds b.png and c.jpg, hence twice the per-picture showTime.
				Assert.Equal( items[2].showTime * 2, items[2].CalculatedDuration );

				// 種類の違う行には置けない
				Assert.Equal( DragDropEffects.None, LibraryKit.Drop( author, "1", telop ) );
				Assert.Equal( DragDropEffects.None, LibraryKit.Drop( author, "2", picture ) );
				LibraryKit.Drop( author, "2", folder );
				// items is still the list fetched on 361, so an unchanged count shows row 1 was
				// not touched.
				Assert.Equal( 3, items.Count );
				Assert.Empty( LibraryKit.Items( author, "2" ) );

				Assert.Equal( DragDropEffects.All, LibraryKit.Drop( author, "2", telop ) );
				Assert.Equal( "telop", LibraryKit.Items( author, "2" )[0].mediaType );
				// A dropped telop item comes with waitAuto turned on.
				Assert.True( LibraryKit.Items( author, "2" )[0].waitAuto );
			}
			finally
			{
				LibraryKit.Close( author );
			}
		}

		[Fact]
		public void SequenceItemsAreMovedDeletedCopiedAndUndone()
		{
			string dataDir = LibraryKit.NewDataWithMedia( false );
			NsAuthor author = LibraryKit.OpenStage( dataDir, "seq.xml" );
			try
			{
				LibraryWindow lib = author.lwh;
				TimeLine tl = author.tlh;
				LibraryKit.Drop( author, "1", LibraryKit.Node( lib, "movie\\clip.mp4" ), LibraryKit.Node( lib, "image\\a.png" ), LibraryKit.Node( lib, "image\\sub" ) );
				List<TimeLineObject> items = LibraryKit.Items( author, "1" );
				// The lambda captures the variable items, so after items is reassigned it reads
				// the new list.
				Func<string> order = () => string.Join( ",", items.ConvertAll( o => Path.GetFileName( o.fileName ) ).ToArray() );
				Action<int> click = i =>
				{
					TimeLineObject o = items[i];
					// MouseDown followed by MouseUp on the item, as a left click would, makes it
					// the selection the key handler acts on.
					LibraryKit.Call( tl, "TimeLineObj_MouseDown", o, new MouseEventArgs( MouseButtons.Left, 1, 2, 2, 0 ) );
					LibraryKit.Call( tl, "TimeLineObj_MouseUp", o, new MouseEventArgs( MouseButtons.Left, 1, 2, 2, 0 ) );
				};
				// Keys go to the timeline's PreviewKeyDown with the timeline itself as sender.
				Action<Keys> key = k => LibraryKit.Call( tl, "TimeLine_PreviewKeyDown", tl, new PreviewKeyDownEventArgs( k ) );

				// a.png (index 1) is selected. Left moves it to the front: clip,a,sub becomes
				// a,clip,sub. Two Rights then take it to the end: clip,a,sub and then clip,sub,a.
				click( 1 );
				key( Keys.Left );
				Assert.Equal( "a.png,clip.mp4,sub", order() );
				key( Keys.Right );
				key( Keys.Right );
				Assert.Equal( "clip.mp4,sub,a.png", order() );

				// 並べ替え（先頭の動画を最後の項目へドラッグ）
				TimeLine.TimeLineDragData drag = new TimeLine.TimeLineDragData();
				// The drag data names timeline 0 and item index 0 (clip.mp4); dropping it on
				// items[2] (a.png) moves it after that item, giving sub,a.png,clip.mp4.
				drag.ScreenTimeLineIndex = 0;
				drag.TimeLineIndecsies.Add( 0 );
				LibraryKit.Call( tl, "TimeLineObj_DragDrop", items[2], new DragEventArgs( new DataObject( drag ), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move ) );
				Assert.Equal( "sub,a.png,clip.mp4", order() );

				// Undo restores the order from before the drag; items is fetched again because
				// undo may leave a different list object behind.
				LibraryKit.Call( tl, "button_Undo_Click", tl, EventArgs.Empty );
				items = LibraryKit.Items( author, "1" );
				Assert.Equal( "clip.mp4,sub,a.png", order() );

				// 削除と元に戻す
				click( 0 );
				// clip.mp4 is selected at index 0 and deleted; the following undo brings it back
				// to the front.
				key( Keys.Delete );
				items = LibraryKit.Items( author, "1" );
				Assert.Equal( "sub,a.png", order() );
				LibraryKit.Call( tl, "button_Undo_Click", tl, EventArgs.Empty );
				items = LibraryKit.Items( author, "1" );
				Assert.Equal( "clip.mp4,sub,a.png", order() );

				// コピーして行に貼り付ける
				click( 0 );
				// Ctrl+C copies the selected clip. A click on the row background makes that row
				// the paste target, and Ctrl+V appends the copy at the end with its duration
				// worked out again.
				key( Keys.Control | Keys.C );
				LibraryKit.Call( tl, "main_bg_panel_MouseClick", LibraryKit.Row( author, "1" ), new MouseEventArgs( MouseButtons.Left, 1, 2, 2, 0 ) );
				key( Keys.Control | Keys.V );
				items = LibraryKit.Items( author, "1" );
				Assert.Equal( "clip.mp4,sub,a.png,clip.mp4", order() );
				Assert.InRange( items[3].CalculatedDuration, 1.9, 2.1 );

				// 先読みの切り替え（項目のメニューから。開いた項目をメニューの SourceControl にする）
				ContextMenu menu = LibraryKit.Get<ContextMenu>( tl, "contextMenu_tlo" );
				// The private field behind SourceControl is named src_control or sourceControl
				// depending on the framework implementation; whichever exists is set, so the
				// handler sees items[0] as the item the menu was opened on.
				FieldInfo source = typeof( ContextMenu ).GetField( "src_control", BindingFlags.NonPublic | BindingFlags.Instance ) ?? typeof( ContextMenu ).GetField( "sourceControl", BindingFlags.NonPublic | BindingFlags.Instance );
				source.SetValue( menu, items[0] );
				// The sender is the menu item object read from the timeline's menuItem_Preload
				// field.
				LibraryKit.Call( tl, "menuItem_Preload_Click", LibraryKit.Get<object>( tl, "menuItem_Preload" ), EventArgs.Empty );
				Assert.True( items[0].preload );
			}
			finally
			{
				LibraryKit.Close( author );
			}
		}
	}
}
