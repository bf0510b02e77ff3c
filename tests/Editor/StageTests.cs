/*
 * Drives the stage editor through its own forms and methods: it creates stages, saves and reopens
 * them, saves under another name, copies and pastes screens, changes stage properties, and checks
 * the TV screen's licence gate. Each test gets a fresh data folder and a freshly started editor
 * holding the trial key, and library files are written first so that reopened stages find them.
 * The helpers open the stage through the start menu or call the editor's non-public save and
 * change-check methods. Message boxes are answered while the action runs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;
using static NextScreen.Tests.Editor.LibraryKit;

namespace NextScreen.Tests.Editor
{
	/// <summary>
	/// ステージ：新規作成、保存して開き直す、別名で保存、スクリーンのコピー／貼り付け、イベント、
	/// ステージのプロパティー、TVスクリーン（ライセンスの確認の後ろ）
	/// </summary>
	public class StageTests : IDisposable
	{
		private readonly string dataDir;
		private readonly NsAuthor ns;

		public StageTests()
		{
			// The trial key sets the licence grade, and the TV test depends on that grade.
			TestEnv.StoreKey( TestEnv.TrialKey );
			this.dataDir = TestEnv.NewDataDir();
			this.ns = TestEnv.StartEditor();
			// ライブラリの実ファイル（無いと開き直したときに警告が出る）
			using( Bitmap bmp = new Bitmap( 8, 8 ) )
			{
				bmp.Save( Path.Combine( this.dataDir, "image", "a.png" ), ImageFormat.Png );
			}
			File.WriteAllText( Path.Combine( this.dataDir, "telop", "t.txt" ), "テロップ" );
		}

		public void Dispose()
		{
			// 持ち主より先に、ツールウィンドウなど他のフォームを破棄する
			foreach( Form f in new System.Collections.ArrayList( Application.OpenForms ) )
			{
				// The editor itself is disposed last, after the forms it may own.
				if( f != this.ns )
				{
					f.Dispose();
				}
			}
			this.ns.Dispose();
			Application.DoEvents();
		}

		#region 手順

		/// <summary>
		/// メッセージボックスが出たら answer で閉じ、その本文を返す（出なければ null）
		/// </summary>
		private static string AnswerMessageBox( DialogResult answer, Action action )
		{
			using( DialogAnswerer d = new DialogAnswerer( ( f, a ) => a.AnswerMessageBox( f, answer ) ) )
			{
				action();
				// Pending window messages run before the answerer is disposed, so a box raised
				// late in the action is still answered and recorded.
				Application.DoEvents();
				return d.Messages.Count > 0 ? string.Join( "\n", d.Messages ) : null;
			}
		}

		/// <summary>
		/// スタートメニューの「ステージ」→ 新規作成 → 名前を入れて OK
		/// </summary>
		private void NewStage( string name )
		{
			this.ns.ShowSelectStage();
			Application.DoEvents();
			SelectStage select = TestEnv.FindForm<SelectStage>();
			Find<Button>( select, "button_new" ).PerformClick();
			Application.DoEvents();
			// The name dialog is reached through the editor's field rather than by searching the
			// open forms.
			DialogInputStageName dlg = this.ns.disnHandle;
			Find<TextBox>( dlg, "textBox_name" ).Text = name;
			Find<Button>( dlg, "button_OK" ).PerformClick();
			Application.DoEvents();
		}

		private void AddContent( string screenID, string uri, string mediaType )
		{
			ContentObject c = new ContentObject();
			c.screenID = screenID;
			c.uri = uri;
			c.mediaType = mediaType;
			// Seven seconds is checked again after the stage is reopened.
			c.showTime = 7;
			// AddTimeLineObject is not public, so it is called by name; the content lands on the
			// row whose screen ID matches.
			Call( this.ns.tlh, "AddTimeLineObject", c );
		}

		private bool IsChanged()
		{
			// IsChangedStageValues is non-public; it compares the current stage with the last
			// loaded or saved state.
			return (bool)Call( this.ns, "IsChangedStageValues" );
		}

		private void CloseStage()
		{
			this.ns.swh.Close();
			Application.DoEvents();
		}

		/// <summary>
		/// スタートメニューの「ステージ」→ 一覧から選んで開く
		/// </summary>
		private void OpenStage( string file )
		{
			this.ns.ShowSelectStage();
			Application.DoEvents();
			SelectStage select = TestEnv.FindForm<SelectStage>();
			ListBox list = Find<ListBox>( select, "listBox_stage" );
			list.SelectedItem = file;
			// This fails early if the file is missing from the list, because SelectedItem then
			// stays unset and the open button would act on nothing.
			Assert.Equal( file, list.SelectedItem );
			Find<Button>( select, "button_open" ).PerformClick();
			Application.DoEvents();
		}

		private string StagePath( string file )
		{
			return Path.Combine( this.dataDir, "stage", file );
		}

		#endregion

		[Fact]
		public void NewStageWritesTemplateAndOpensIt()
		{
			this.NewStage( "first" );

			Assert.True( File.Exists( this.StagePath( "first.xml" ) ) );
			Assert.Equal( "first.xml", this.ns.currentStageFile );
			Assert.Equal( "ステージ - first.xml", this.ns.swh.Text );
			Assert.Empty( this.ns.swh.screenObjects );
			// A new stage comes from a template of 800 by 600 with no screens.
			Assert.Equal( 800, this.ns.swh.stage.Width );
			Assert.Equal( 600, this.ns.swh.stage.Height );
			// A successful create closes the selection form and counts as unchanged.
			Assert.Null( TestEnv.FindForm<SelectStage>() );
			Assert.False( this.IsChanged() );
		}

		[Fact]
		public void NewStageWithEmptyNameIsRefused()
		{
			string text = AnswerMessageBox( DialogResult.OK, () => this.NewStage( "" ) );

			Assert.Contains( "ステージ名を入力してください。", text );
			// An empty name would have produced the file ".xml", so its absence and the closed
			// stage window show that creation was refused.
			Assert.False( File.Exists( this.StagePath( ".xml" ) ) );
			Assert.False( this.ns.stageWinFlag );
		}

		[Fact]
		public void SavedStageOpensAgainWithTheSameScreensContentsAndEvents()
		{
			this.NewStage( "round" );
			this.ns.AddMultimediaScreen();
			this.ns.AddTelopScreen();
			// Screens get IDs "1" and "2" in the order they are added, and AddContent targets them
			// by those IDs.
			this.AddContent( "1", "image\\a.png", "image" );
			this.AddContent( "2", "telop\\t.txt", "telop" );
			ScreenObject multi = this.ns.swh.screenObjects[0];
			ScreenObject telop = this.ns.swh.screenObjects[1];
			multi.X = 30;
			multi.moviePlayer = ScreenObject.PlayerTypes.WMP;
			telop.graphicsType = ScreenObject.GraphicsTypes.DirectX;
			ScreenEvent ev = new ScreenEvent();
			ev.EventType = ScreenEvent.EventTypes.ContentFinished;
			multi.raiseEventList.Add( ev );
			// The telop screen waits on the multimedia screen's event, so the save must write both
			// the raising side and the waiting side.
			telop.InsertWaitEvent( ev, multi.screenID );
			Assert.True( this.IsChanged() );

			Assert.True( (bool)Call( this.ns, "SaveStage" ) );
			Assert.False( this.IsChanged() );
			this.CloseStage();
			Assert.False( this.ns.stageWinFlag );

			this.OpenStage( "round.xml" );

			Assert.Equal( 2, this.ns.swh.screenObjects.Count );
			ScreenObject m = this.ns.swh.screenObjects[0];
			ScreenObject t = this.ns.swh.screenObjects[1];
			// Only X was set, so Y 200 and size 320 by 240 are the defaults for a new multimedia
			// screen, and the name is the type label followed by the ID.
			Assert.Equal( new object[] { "1", "multi", "マルチ1", 30, 200, 320, 240, ScreenObject.PlayerTypes.WMP },
				new object[] { m.screenID, m.screenType, m.name, m.X, m.Y, m.Width, m.Height, m.moviePlayer } );
			Assert.Equal( new object[] { "2", "telop", "テロップ2", ScreenObject.GraphicsTypes.DirectX },
				new object[] { t.screenID, t.screenType, t.name, t.graphicsType } );
			Assert.Equal( ScreenEvent.EventTypes.ContentFinished, Assert.Single( m.raiseEventList ).EventType );
			// Wait events are looked up by the ID of the screen that raises them.
			Assert.Equal( "1", Assert.Single( t.getWaitEvent( "1" ) ).ScreenID );
			TimeLineObject item = Assert.Single( this.ns.swh.screenTimeLineObjs[0].tlo );
			Assert.Equal( "image\\a.png", item.fileName );
			Assert.Equal( 7.0, item.showTime );
			Assert.Equal( "telop\\t.txt", Assert.Single( this.ns.swh.screenTimeLineObjs[1].tlo ).fileName );
			Assert.False( this.IsChanged() );

			// イベントの変更も「変更あり」になる
			t.RemoveWaitEvent( m.raiseEventList, m.screenID );
			// Change tracking covers events too, not only geometry and contents.
			Assert.True( this.IsChanged() );
		}

		[Fact]
		public void SaveAsWritesNewFileAndAsksBeforeOverwriting()
		{
			this.NewStage( "orig" );
			this.ns.AddMultimediaScreen();
			this.AddContent( "1", "image\\a.png", "image" );
			// The write time proves later that saving under another name leaves the original file
			// untouched.
			DateTime origTime = File.GetLastWriteTimeUtc( this.StagePath( "orig.xml" ) );

			SaveStageAs form = new SaveStageAs();
			this.ns.AddOwnedForm( form );
			form.changePosition();
			form.Show();
			Application.DoEvents();
			// The form is filled in with the current file name, and "copy" is entered without an
			// extension, which the save adds.
			Assert.Equal( "orig.xml", Find<TextBox>( form, "textBox_name" ).Text );
			Find<TextBox>( form, "textBox_name" ).Text = "copy";
			Find<Button>( form, "button_OK" ).PerformClick();
			Application.DoEvents();

			Assert.True( form.IsDisposed );
			Assert.Equal( "copy.xml", this.ns.currentStageFile );
			Assert.Equal( "ステージ - copy.xml", this.ns.swh.Text );
			Assert.Contains( "マルチ1", File.ReadAllText( this.StagePath( "copy.xml" ) ) );
			Assert.Equal( origTime, File.GetLastWriteTimeUtc( this.StagePath( "orig.xml" ) ) );

			// 既にある名前：「いいえ」なら書かない、「はい」なら上書きする
			this.ns.swh.screenObjects[0].name = "変更後";
			// Saving over an existing file asks first; "No" makes SaveStage return false and keeps
			// both the file and the current file name.
			string text = AnswerMessageBox( DialogResult.No, () => Assert.False( (bool)Call( this.ns, "SaveStage", "orig.xml" ) ) );
			Assert.Contains( "上書き", text );
			Assert.DoesNotContain( "変更後", File.ReadAllText( this.StagePath( "orig.xml" ) ) );
			Assert.Equal( "copy.xml", this.ns.currentStageFile );
			// "Yes" overwrites, and the current file switches back to orig.xml.
			AnswerMessageBox( DialogResult.Yes, () => Assert.True( (bool)Call( this.ns, "SaveStage", "orig.xml" ) ) );
			Assert.Contains( "変更後", File.ReadAllText( this.StagePath( "orig.xml" ) ) );
			Assert.Equal( "orig.xml", this.ns.currentStageFile );
		}

		[Fact]
		public void EmptyScreenBlocksSave()
		{
			this.NewStage( "empty" );
			this.ns.AddTelopScreen();
			// A screen without contents blocks the save; the message names the screen, and the
			// file keeps the template written at creation.
			string text = AnswerMessageBox( DialogResult.OK, () => Assert.False( (bool)Call( this.ns, "SaveStage" ) ) );
			Assert.Contains( "テロップ1", text );
			Assert.DoesNotContain( "テロップ1", File.ReadAllText( this.StagePath( "empty.xml" ) ) );
		}

		[Fact]
		public void CopiedScreenIsPastedWithNewIdAndItsContents()
		{
			this.NewStage( "paste" );
			this.ns.AddMultimediaScreen();
			this.AddContent( "1", "image\\a.png", "image" );
			this.ns.swh.screenObjects[0].raiseEventList.Add( new ScreenEvent() );
			// Activating the row selects screen 0, and the copy acts on the selected screen.
			this.ns.tlh.ScreenTimeLineObj_Activate( this.ns.swh.screenTimeLineObjs[0] );
			Assert.Equal( 0, this.ns.swh.GetSelectedScreenIndex() );

			this.ns.swh.CopyScreenObject();
			this.ns.swh.PasteScreenObject();

			Assert.Equal( 2, this.ns.swh.screenObjects.Count );
			ScreenObject pasted = this.ns.swh.screenObjects[1];
			// The paste takes the next free ID, keeps the name and size, drops raised events, and
			// copies the contents with their screen ID changed to "2".
			Assert.Equal( "2", pasted.screenID );
			Assert.Equal( "マルチ1", pasted.name );
			Assert.Equal( 320, pasted.Width );
			Assert.Empty( pasted.raiseEventList );
			Assert.Equal( "image\\a.png", Assert.Single( this.ns.swh.screenTimeLineObjs[1].tlo ).fileName );
			Assert.Equal( "2", this.ns.swh.screenTimeLineObjs[1].tlo[0].screenID );
		}

		[Fact]
		public void StagePropertyChangesStageWithUndo()
		{
			this.NewStage( "prop" );
			NumericUpDown width = Find<NumericUpDown>( this.ns.stgPropHnd, "numericUpDown_width" );
			Assert.Equal( 800, width.Value );

			// Setting the control writes through to the stage and pushes an undo step.
			width.Value = 1024;
			Assert.Equal( 1024, this.ns.swh.stage.Width );
			Assert.True( this.IsChanged() );

			this.ns.swh.Undo();
			Assert.Equal( 800, this.ns.swh.stage.Width );
			// Undo updates the property control as well as the stage.
			Assert.Equal( 800, width.Value );
			this.ns.swh.Redo();
			Assert.Equal( 1024, this.ns.swh.stage.Width );
		}

		[Fact]
		public void TvScreenNeedsLicenceGradeAndIsReadFromExtendedScreen()
		{
			this.NewStage( "tv" );
			// 試用キー（Standard）では TV スクリーンは使えない
			this.ns.AddTvScreen();
			// Under the trial key the add does nothing.
			Assert.Empty( this.ns.swh.screenObjects );
			// The stage is closed before its file is overwritten, so the reopen reads the new XML.
			this.CloseStage();

			// TV を使えるライセンスで作られたステージは読めて、保存し直しても TV のまま
			File.WriteAllText( this.StagePath( "tv.xml" ),
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><NextScreen><stage bgcolor=\"#000000\" width=\"800\" height=\"600\"><layout>" +
				"<screen id=\"1\" type=\"Extended\" subType=\"FdTvScreen\" name=\"TVスクリーン\" x-position=\"50\" y-position=\"50\" z-index=\"1\" width=\"640\" height=\"360\" bkcolor=\"#8B008B\" lockScreen=\"false\" Params=\"Channel:TDP1;\"/>" +
				"</layout><contents/></stage></NextScreen>" );
			this.OpenStage( "tv.xml" );
			ScreenObject tv = Assert.Single( this.ns.swh.screenObjects );
			Assert.Equal( "tv", tv.screenType );
			Assert.Equal( "Channel:TDP1;", tv.parameters );
			// The stored contents are empty, but opening still gives the TV screen one timeline
			// item.
			Assert.Single( this.ns.swh.screenTimeLineObjs[0].tlo );

			Assert.True( (bool)Call( this.ns, "SaveStage" ) );
			XmlDocument doc = new XmlDocument();
			doc.Load( this.StagePath( "tv.xml" ) );
			XmlElement screen = (XmlElement)doc.SelectSingleNode( "/NextScreen/stage/layout/screen" );
			Assert.Equal( "Extended", screen.GetAttribute( "type" ) );
			Assert.Equal( "FdTvScreen", screen.GetAttribute( "subType" ) );
			Assert.Equal( "Channel:TDP1;", screen.GetAttribute( "Params" ) );
			// That item is not written back as contents, while the Extended type, subType and
			// Params survive the save unchanged.
			Assert.Null( doc.SelectSingleNode( "/NextScreen/stage/contents/screen" ) );
		}
	}
}
