/*
 * Covers thumbnail creation in the editor: the startup question, rebuilding thumbnails for
 * selected library nodes, and the hover popup on sequence items. It also covers PowerPoint import
 * and how LaunchEXE reads a program's long output. Players.exe from the build output is copied
 * under the name FdCreateThumbs.exe to the place Thumbnail looks for its tool. Thumbnails are
 * looked up at folder\._fdthumb\file.thumb, dialogs are answered through DialogAnswerer, and waits
 * poll with LibraryKit.WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;

namespace NextScreen.Tests.Editor
{
	public class ThumbnailTests
	{
		/// <summary>
		/// サムネール作成プログラムの代替を、Thumbnail が探す場所（起動フォルダ\Melnotix\x86）に置く
		/// </summary>
		private static void PlaceThumbnailTool()
		{
			string dest = Path.Combine( Application.StartupPath, "Melnotix", "x86" );
			string testDir = Path.GetDirectoryName( typeof( ThumbnailTests ).Assembly.Location );
			// NS_BUILD のとき <NS_BUILD>/bin/NextScreen.Tests/Debug/net48、そうでなければ tests/bin/Debug/net48
			string[] candidates = new string[] {
				Path.Combine( testDir, "..", "..", "..", "Players", "Debug", "net48" ),
				Path.Combine( testDir, "..", "..", "..", "..", "stubs", "Players", "bin", "Debug", "net48" ) };
			// The first candidate folder holding Players.exe is used and the copy overwrites any
			// earlier one; with no candidate the test fails with FileNotFoundException.
			foreach( string dir in candidates )
			{
				if( File.Exists( Path.Combine( dir, "Players.exe" ) ) )
				{
					Directory.CreateDirectory( dest );
					File.Copy( Path.Combine( dir, "Players.exe" ), Path.Combine( dest, "FdCreateThumbs.exe" ), true );
					return;
				}
			}
			throw new FileNotFoundException( "Players.exe (stubs/Players) が見つかりません" );
		}

		private static string Thumb( string dataDir, string folder, string file )
		{
			// Example: dataDir, image, a.png gives dataDir\image\._fdthumb\a.png.thumb.
			return Path.Combine( dataDir, folder, "._fdthumb", file + ".thumb" );
		}

		private static Size ImageSize( string path )
		{
			// Disposing the Image releases its lock on the file, so a later rebuild or folder
			// delete is not blocked.
			using( Image img = Image.FromFile( path ) )
			{
				return img.Size;
			}
		}

		[Fact]
		public void StartupQuestionCreatesThumbnailsOnOkAndIsNotAskedAgainAfterCancel()
		{
			string dataDir = LibraryKit.NewDataWithMedia( true );
			PlaceThumbnailTool();
			int asked = 0;
			DialogResult answer = DialogResult.OK;
			// Counts how often the question appears and answers with whatever answer holds at that
			// moment: OK on the first start, Cancel on the second.
			using( new DialogAnswerer( ( f, a ) =>
			{
				if( !( f is AskCreateThumbsForm ) ) return false;
				asked++;
				f.DialogResult = answer;
				return true;
			} ) )
			{
				NsAuthor author = TestEnv.StartEditor();
				try
				{
					// Answering OK opens the progress window, and thumbnails for the top folders
					// and the image\sub subfolder must all appear within the wait limit.
					Assert.Equal( 1, asked );
					Assert.NotNull( TestEnv.FindForm<CreateThumbnailProgress>() );
					Assert.True( LibraryKit.WaitFor( () => File.Exists( Thumb( dataDir, "image", "a.png" ) ) && File.Exists( Thumb( dataDir, "movie", "clip.mp4" ) )
						&& File.Exists( Thumb( dataDir, Path.Combine( "image", "sub" ), "c.jpg" ) ) && File.Exists( Thumb( dataDir, "telop", "hello.txt" ) ), 60 ) );
					// 作成が終わると進行表示は自分で閉じる
					Assert.True( LibraryKit.WaitFor( () => TestEnv.FindForm<CreateThumbnailProgress>() == null, 30 ) );
					Assert.Equal( new Size( 256, 192 ), ImageSize( Thumb( dataDir, "image", "a.png" ) ) );
					// 動画は 1 コマ（160×120 なので縮小しない）
					Assert.Equal( new Size( 160, 120 ), ImageSize( Thumb( dataDir, "movie", "clip.mp4" ) ) );
				}
				finally
				{
					LibraryKit.Close( author );
				}

				// サムネールがなくなっても、キャンセルしたあとは尋ねない
				foreach( string folder in new string[] { "movie", "image", "telop" } )
				{
					// With every thumbnail folder removed, the second start asks again; the Cancel
					// answer saves CheckThumbnail as false, so a third start asks nothing, asked
					// stays at 2, and no thumbnail is made.
					Directory.Delete( Path.Combine( dataDir, folder, "._fdthumb" ), true );
				}
				answer = DialogResult.Cancel;
				LibraryKit.Close( TestEnv.StartEditor() );
				Assert.Equal( 2, asked );
				Config c = new Config();
				c.GetConfigAll();
				Assert.False( c.BasicSpec.CheckThumbnail );
				LibraryKit.Close( TestEnv.StartEditor() );
				Assert.Equal( 2, asked );
				Assert.False( File.Exists( Thumb( dataDir, "image", "a.png" ) ) );
			}
		}

		[Fact]
		public void SelectedLibraryNodesGetTheirThumbnailsRemade()
		{
			string dataDir = LibraryKit.NewDataWithMedia( false );
			PlaceThumbnailTool();
			// 古いサムネール（1×1）は作り直される
			Directory.CreateDirectory( Path.Combine( dataDir, "image", "._fdthumb" ) );
			// A 1×1 bitmap is saved as a stale thumbnail, so a rebuilt one can be told apart by
			// its size.
			using( Bitmap tiny = new Bitmap( 1, 1 ) )
			{
				tiny.Save( Thumb( dataDir, "image", "a.png" ) );
			}
			NsAuthor author = LibraryKit.OpenStage( dataDir, "thumbs.xml" );
			try
			{
				LibraryWindow lib = author.lwh;
				// A single file and a whole folder are selected together, and the rebuild asks one
				// question, answered Yes.
				LibraryKit.Tree( lib ).SelectNodes( new TreeNode[] { LibraryKit.Node( lib, "image\\a.png" ), LibraryKit.Node( lib, "movie" ) } );
				using( DialogAnswerer answerer = new DialogAnswerer( ( f, a ) => a.AnswerMessageBox( f, DialogResult.Yes ) ) )
				{
					LibraryKit.Call( author, "menuItem_RebuildThumbnail_Click", null, EventArgs.Empty );
					Assert.Single( answerer.Messages );
				}
				// Waiting for the tool process to end as well means a.png's thumbnail is measured
				// only after the tool has finished with it.
				Assert.True( LibraryKit.WaitFor( () => File.Exists( Thumb( dataDir, "movie", "clip.mp4" ) ) && !Thumbnail.IsProcessAlive(), 60 ) );
				Assert.Equal( new Size( 256, 192 ), ImageSize( Thumb( dataDir, "image", "a.png" ) ) );
				// 選ばなかったものは作らない
				Assert.False( File.Exists( Thumb( dataDir, Path.Combine( "image", "sub" ), "b.png" ) ) );
			}
			finally
			{
				LibraryKit.Close( author );
			}
		}

		[Fact]
		public void LaunchedProgramsLongOutputIsReadWithinTheTimeout()
		{
			// LaunchEXE.Run is private and static, so it is fetched by reflection; it gets the
			// program name, its argument string and 20 as the timeout.
			MethodInfo run = typeof( LaunchEXE ).GetMethod( "Run", BindingFlags.Static | BindingFlags.NonPublic );
			// パイプに入りきらない出力（約 590 KB）
			string output = (string)run.Invoke( null, new object[] { "seq", "1 100000", 20 } );
			// seq prints 1 to 100000 with a newline each: 9×2 + 90×3 + 900×4 + 9000×5 + 90000×6 +
			// 7 = 588,895 bytes. That is more than a pipe buffer holds, so output must be read
			// while the program runs, or the program blocks writing; all 100000 lines must arrive.
			string[] lines = output.Split( new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries );
			Assert.Equal( 100000, lines.Length );
			Assert.Equal( "100000", lines[lines.Length - 1] );
		}

		[Fact]
		public void HoveringASequenceItemShowsItsThumbnailOnlyWhenChecked()
		{
			string dataDir = LibraryKit.NewDataWithMedia( false );
			PlaceThumbnailTool();
			NsAuthor author = LibraryKit.OpenStage( dataDir, "hover.xml" );
			try
			{
				// Thumbnails for the image folder are made first and the tool process is awaited,
				// so the popup has a file to show.
				new Thumbnail( new List<string> { "image" }, author.Config, true, false ).Create();
				Assert.True( LibraryKit.WaitFor( () => !Thumbnail.IsProcessAlive(), 60 ) );
				LibraryKit.Drop( author, "1", LibraryKit.Node( author.lwh, "image\\a.png" ) );
				TimeLineObject item = LibraryKit.Items( author, "1" )[0];
				CheckBox check = LibraryKit.Get<CheckBox>( author.tlh, "checkBox_showThumbnail" );
				// A move with no button pressed at (3, 3) over the item is passed straight to the
				// timeline's MouseMove handler.
				MouseEventArgs move = new MouseEventArgs( MouseButtons.None, 0, 3, 3, 0 );

				// With the check off, the popup either does not exist yet or stays hidden.
				check.Checked = false;
				LibraryKit.Call( author.tlh, "TimeLineObj_MouseMove", item, move );
				ThumbnailForm popup = LibraryKit.Get<ThumbnailForm>( author, "thumbsForm" );
				Assert.True( popup == null || !popup.Visible );

				check.Checked = true;
				LibraryKit.Call( author.tlh, "TimeLineObj_MouseMove", item, move );
				Application.DoEvents();
				popup = LibraryKit.Get<ThumbnailForm>( author, "thumbsForm" );
				Assert.True( popup.Visible );
				PictureBox picture = (PictureBox)popup.Controls[0];
				Assert.Equal( new Size( 256, 192 ), picture.Image.Size );
				// The popup must not take activation away from the editor.
				Assert.NotSame( popup, Form.ActiveForm );
			}
			finally
			{
				LibraryKit.Close( author );
			}
		}

		[Fact]
		public void PowerPointSlidesBecomeALibraryFolderAndOtherFilesGiveTheConverterError()
		{
			string dataDir = LibraryKit.NewDataWithMedia( false );
			string work = Path.Combine( Path.GetTempPath(), "nstest-ppt-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( work );
			// LibreOffice で 2 枚のスライドのプレゼンテーションを作る
			string page = "<draw:page draw:name=\"p{0}\"><draw:frame svg:x=\"2cm\" svg:y=\"2cm\" svg:width=\"20cm\" svg:height=\"3cm\"><draw:text-box><text:p>Slide {0}</text:p></draw:text-box></draw:frame></draw:page>";
			File.WriteAllText( Path.Combine( work, "Sales.fodp" ),
				"<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" " +
				"xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" xmlns:svg=\"urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0\" office:version=\"1.2\" " +
				"office:mimetype=\"application/vnd.oasis.opendocument.presentation\"><office:body><office:presentation>" + string.Format( page, 1 ) + string.Format( page, 2 ) +
				"</office:presentation></office:body></office:document>" );
			LibraryKit.Run( "libreoffice", string.Format( "-env:UserInstallation=file://{0}/profile --headless --convert-to pptx --outdir \"{0}\" \"{0}/Sales.fodp\"", work ) );
			// Memo.pptx carries a .pptx name but holds plain text, so its conversion must fail.
			File.WriteAllText( Path.Combine( work, "Memo.pptx" ), "これはプレゼンテーションではありません" );

			NsAuthor author = LibraryKit.OpenStage( dataDir, "ppt.xml" );
			try
			{
				// convert opens the conversion form for a file, presses Execute once, closes the
				// form after the first message box has been answered and recorded, and returns the
				// recorded messages.
				Func<string, List<string>> convert = path =>
				{
					bool started = false;
					using( DialogAnswerer answerer = new DialogAnswerer( ( f, a ) =>
					{
						if( a.AnswerMessageBox( f, DialogResult.OK ) ) return true;
						if( !( f is PptToImageForm ) ) return false;
						if( !started )
						{
							started = true;
							LibraryKit.Call( f, "button_Execute_Click", null, EventArgs.Empty );
						}
						else if( a.Messages.Count > 0 )
						{
							f.Close();
						}
						return true;
					} ) )
					{
						LibraryKit.Call( author, "ShowPptToImageForm", path );
						return answerer.Messages;
					}
				};

				List<string> messages = convert( Path.Combine( work, "Sales.pptx" ) );
				Assert.Equal( new string[] { "変換処理が完了しました。" }, messages.ToArray() );
				string slides = Path.Combine( dataDir, "image", "PowerPoint", "Sales_ppt" );
				// Each slide becomes a numbered PNG inside image\PowerPoint\name_ppt.
				Assert.Equal( new string[] { "001.png", "002.png" }, Array.ConvertAll( Directory.GetFiles( slides ), Path.GetFileName ) );
				// ライブラリではフォルダとして選ばれ、そのままシーケンスに置ける
				TreeNode node = author.lwh.SelectedTreeViewNodes[0];
				Assert.Equal( "image\\PowerPoint\\Sales_ppt", node.FullPath );
				LibraryKit.Drop( author, "1", node );
				Assert.Equal( "folder", LibraryKit.Items( author, "1" )[0].mediaType );
				// The folder item's duration is its per-image showTime times the two slides.
				Assert.Equal( LibraryKit.Items( author, "1" )[0].showTime * 2, LibraryKit.Items( author, "1" )[0].CalculatedDuration );

				messages = convert( Path.Combine( work, "Memo.pptx" ) );
				Assert.Single( messages );
				Assert.StartsWith( "変換処理でエラーが発生しました。", messages[0] );
				// A failed conversion leaves no output folder behind.
				Assert.False( Directory.Exists( Path.Combine( dataDir, "image", "PowerPoint", "Memo_ppt" ) ) );
			}
			finally
			{
				LibraryKit.Close( author );
			}
		}
	}
}
