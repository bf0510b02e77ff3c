/*
 * Tests the stage editing window with mouse input fed straight to its drawing surface. This covers
 * selecting, moving and resizing screens, undo and redo, z-order, locking, removal, the grid and
 * the save prompt on close. Each test starts from the same stage file: one multimedia screen at
 * (100,200) sized 320 by 240 with one image, opened the way the start menu opens it, and drawn at
 * half scale. Ids() checks after each step that the screen list, the timeline rows and the
 * background panels stay aligned. A polling timer answers any message box while a close or other
 * action runs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;

namespace NextScreen.Tests.Editor
{
	/// <summary>
	/// ステージの編集画面：マウスでの選択・移動・リサイズ、元に戻す／やり直し、重なり順、ロック、削除、
	/// グリッド、閉じるときの保存の確認
	/// </summary>
	public class StageWindowTests : IDisposable
	{
		private readonly string dataDir;
		private readonly NsAuthor ns;

		public StageWindowTests()
		{
			TestEnv.StoreKey( TestEnv.TrialKey );
			this.dataDir = TestEnv.NewDataDir();
			this.ns = TestEnv.StartEditor();
			using( Bitmap bmp = new Bitmap( 8, 8 ) )
			{
				bmp.Save( Path.Combine( this.dataDir, "image", "a.png" ), ImageFormat.Png );
			}
			// 1つのマルチメディアスクリーン(内容は静止画1つ)のステージを、スタートメニューから開くのと同じ方法で開く
			File.WriteAllText( Path.Combine( this.dataDir, "stage", "canvas.xml" ),
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><NextScreen version=\"1.5\">" +
				"<stage bgcolor=\"#000080\" bgimage=\"\" width=\"800\" height=\"600\" zoom-to-desktop=\"true\"><layout>" +
				"<screen id=\"1\" type=\"multi\" name=\"マルチ1\" x-position=\"100\" y-position=\"200\" z-index=\"1\" width=\"320\" height=\"240\" bkcolor=\"#000000\" lockScreen=\"false\"/>" +
				"</layout><contents><screen id=\"1\"><object type=\"image\" uri=\"image\\a.png\" showTime=\"5\"/></screen></contents></stage></NextScreen>" );
			this.ns.currentStageFile = "canvas.xml";
			this.ns.ShowStage();
			Application.DoEvents();
		}

		public void Dispose()
		{
			// A test may leave the stage changed, so the close answers "No" to the save prompt and
			// the shared file is not rewritten.
			if( this.ns.stageWinFlag )
			{
				AnswerMessageBox( DialogResult.No, () => this.Swh.Close() );
			}
			this.ns.Dispose();
			Application.DoEvents();
		}

		#region 手順

		private StageWindow Swh
		{
			get { return this.ns.swh; }
		}

		private Control Canvas
		{
			// The first child control is the drawing surface that receives the mouse handlers.
			get { return this.Swh.Controls[0]; }
		}

		private void Mouse( string what, int x, int y, MouseButtons button )
		{
			// The protected On* handlers are invoked directly, so the editor's mouse logic runs
			// without real input or a visible window.
			MethodInfo mi = typeof( Control ).GetMethod( "On" + what, BindingFlags.Instance | BindingFlags.NonPublic );
			mi.Invoke( this.Canvas, new object[] { new MouseEventArgs( button, 1, x, y, 0 ) } );
		}

		/// <summary>
		/// 編集画面の座標でドラッグする
		/// </summary>
		private void Drag( int x0, int y0, int x1, int y1 )
		{
			this.Mouse( "MouseDown", x0, y0, MouseButtons.Left );
			// The midpoint move gives the handlers two move steps, as a real drag would.
			this.Mouse( "MouseMove", ( x0 + x1 ) / 2, ( y0 + y1 ) / 2, MouseButtons.Left );
			this.Mouse( "MouseMove", x1, y1, MouseButtons.Left );
			this.Mouse( "MouseUp", x1, y1, MouseButtons.Left );
		}

		private string Ids()
		{
			string s = "";
			for( int i = 0; i < this.Swh.screenObjects.Count; i++ )
			{
				// 2つのリストは同じ添字で同じスクリーン、行は 27 ピクセルおき
				Assert.Equal( this.Swh.screenObjects[i].screenID, this.Swh.screenTimeLineObjs[i].screenID );
				Assert.Equal( this.Swh.screenObjects[i].screenID, this.ns.tlh.main_bg_panelList[i].screenID );
				// Row Y is 27 times the index, so a reorder that moves a screen without its row
				// fails here; the result joins the IDs, for example "312".
				Assert.Equal( 27 * i, this.Swh.screenTimeLineObjs[i].Location.Y );
				s += this.Swh.screenObjects[i].screenID;
			}
			return s;
		}

		private bool IsChanged()
		{
			return (bool)typeof( NsAuthor ).GetMethod( "IsChangedStageValues", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( this.ns, null );
		}

		/// <summary>
		/// メッセージボックスが出たら answer で閉じる。出たかどうかを返す
		/// </summary>
		private static bool AnswerMessageBox( DialogResult answer, Action action )
		{
			bool shown = false;
			// A Windows Forms timer ticks on the UI thread, so it keeps firing inside the modal
			// loop of a box opened by the action.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach( Form f in Application.OpenForms )
				{
					if( f.GetType().Name.Contains( "MessageBox" ) )
					{
						shown = true;
						// Setting DialogResult closes the modal form with that answer.
						f.DialogResult = answer;
						return;
					}
				}
			};
			timer.Start();
			try
			{
				action();
				Application.DoEvents();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			return shown;
		}

		#endregion

		[Fact]
		public void LoadedStageIsDrawnAtRaitWithOnePlatePerScreen()
		{
			Assert.Equal( "ステージ - canvas.xml", this.Swh.Text );
			// A scale of 0.5 shows the 800-wide stage as 400, so the screen at (100,200) sized 320
			// by 240 is drawn at (50,100) sized 160 by 120.
			Assert.Equal( 0.5, this.Swh.Rait );
			Assert.Equal( 400, this.Swh.stage.VWidth );
			Assert.Equal( 1, this.Swh.lastID );
			Assert.Equal( "1", this.Ids() );
			Assert.Single( this.Swh.screenTimeLineObjs[0].tlo );
			Assert.Same( this.Swh.screenObjects[0], this.Swh.screenTimeLineObjs[0].parentScreenObject );
			Assert.False( this.IsChanged() );
		}

		[Fact]
		public void MouseSelectsMovesAndResizesAScreenAndScreenPropertyFollows()
		{
			ScreenObject so = this.Swh.screenObjects[0];   // 編集画面では (50,100) 160x120

			// (60,110) lies inside the drawn screen.
			this.Mouse( "MouseDown", 60, 110, MouseButtons.Left );
			this.Mouse( "MouseUp", 60, 110, MouseButtons.Left );
			Assert.Equal( 0, this.Swh.GetSelectedScreenIndex() );
			Assert.True( this.Swh.selectedRect.selected );
			Assert.True( this.Swh.screenTimeLineObjs[0].selected );
			Assert.Equal( "マルチ1", this.ns.scrPropHnd.Controls.Find( "textBox_screenName", true )[0].Text );

			// Moving 20 and 30 on screen is 40 and 60 at full size: 100+40=140 and 200+60=260,
			// drawn at (70,130).
			this.Drag( 60, 110, 80, 140 );
			Assert.Equal( new Point( 140, 260 ), new Point( so.X, so.Y ) );
			Assert.Equal( 140m, this.ns.scrPropHnd.numericUpDown_x.Value );
			Assert.Equal( new Rectangle( 70, 130, 160, 120 ), this.Swh.selectedRect.Rect );

			// 右下のハンドル(4)をつかんで広げる
			this.Drag( 70 + 160 - 1, 130 + 120 - 1, 70 + 160 + 19, 130 + 120 + 9 );
			Assert.Equal( new Size( 360, 260 ), new Size( so.Width, so.Height ) );
			Assert.Equal( new Point( 140, 260 ), new Point( so.X, so.Y ) );
			Assert.Equal( 360m, this.ns.scrPropHnd.numericUpDown_width.Value );

			// 左上のハンドル(0)は左上を動かし、最小の大きさより小さくはならない
			this.Drag( 70, 130, 70 + 500, 130 + 500 );
			Assert.True( so.VWidth >= 8 && so.VHeight >= 8 );
			// The top-left handle is dragged far past the far corner; the size stops at 8 and the
			// right edge stays at 70+180=250.
			Assert.Equal( 70 + 180, so.VX + so.VWidth );

			// プロパティーの編集でスクリーンと選択枠が動く
			this.ns.scrPropHnd.numericUpDown_x.Value = 400;
			Assert.Equal( 400, so.X );
			// A full-size X of 400 is drawn at 200.
			Assert.Equal( 200, this.Swh.selectedRect.Rect.X );

			// 何もない所をクリックすると選択が外れる
			this.Mouse( "MouseDown", 390, 290, MouseButtons.Left );
			Assert.Equal( -1, this.Swh.GetSelectedScreenIndex() );
			Assert.False( this.Swh.screenTimeLineObjs[0].selected );
		}

		[Fact]
		public void UndoAndRedoRestoreAddsAndMoves()
		{
			Assert.False( this.Swh.undoStack.IsUndoPossible() );
			this.ns.AddTelopScreen();
			Assert.Equal( "12", this.Ids() );
			// Ten pixels on screen is 20 at full size, so X goes from 100 to 120.
			this.Drag( 60, 110, 70, 110 );
			Assert.Equal( 120, this.Swh.screenObjects[0].X );
			Assert.True( this.IsChanged() );

			this.Swh.Undo();
			Assert.Equal( 100, this.Swh.screenObjects[0].X );
			Assert.Equal( "12", this.Ids() );
			// The second undo removes the added telop screen and its row.
			this.Swh.Undo();
			Assert.Equal( "1", this.Ids() );
			// 内容も戻り、スクリーンは選択されていない
			Assert.Single( this.Swh.screenTimeLineObjs[0].tlo );
			Assert.Equal( "image\\a.png", this.Swh.screenTimeLineObjs[0].tlo[0].fileName );
			Assert.Equal( -1, this.Swh.GetSelectedScreenIndex() );
			Assert.False( this.Swh.undoStack.IsUndoPossible() );
			// Undoing back to the loaded state counts as unchanged.
			Assert.False( this.IsChanged() );

			this.Swh.Redo();
			this.Swh.Redo();
			Assert.Equal( "12", this.Ids() );
			Assert.Equal( 120, this.Swh.screenObjects[0].X );
			Assert.False( this.Swh.undoStack.IsRedoPossible() );

			// 新しい変更はやり直しの履歴を消す
			this.Swh.Undo();
			Assert.True( this.Swh.undoStack.IsRedoPossible() );
			this.ns.AddMultimediaScreen();
			Assert.False( this.Swh.undoStack.IsRedoPossible() );
		}

		[Fact]
		public void ZOrderMovesReorderScreensAndTimeLineRowsTogether()
		{
			this.ns.AddTelopScreen();
			this.ns.AddMultimediaScreen();
			Assert.Equal( "123", this.Ids() );

			this.Swh.MoveScreenObjectToMostBack( "3" );
			Assert.Equal( "312", this.Ids() );
			// Z values are renumbered 1 to 3 in list order after each move.
			Assert.Equal( new[] { 1, 2, 3 }, this.Swh.screenObjects.ConvertAll( s => s.Z ).ToArray() );
			// MoveScreenObjectToFront moves one step up: 312 becomes 132.
			this.Swh.MoveScreenObjectToFront( "3" );
			Assert.Equal( "132", this.Ids() );
			this.Swh.MoveScreenObjectToMostFront( "1" );
			Assert.Equal( "321", this.Ids() );
			this.Swh.MoveScreenObjectToBack( "1" );
			Assert.Equal( "312", this.Ids() );
			Assert.Equal( 3, this.Swh.lastZindex );
			// 内容は自分のスクリーンの行に付いていく
			Assert.Equal( 27, this.Swh.screenTimeLineObjs[1].tlo[0].Location.Y );

			this.Swh.Undo();
			// Undo reverses only the last move, from 312 back to 321.
			Assert.Equal( "321", this.Ids() );
		}

		[Fact]
		public void LockedScreenIsNotMovedReorderedOrRemoved()
		{
			this.ns.AddTelopScreen();
			this.Mouse( "MouseDown", 60, 110, MouseButtons.Left );
			this.Mouse( "MouseUp", 60, 110, MouseButtons.Left );
			( (CheckBox)this.ns.scrPropHnd.Controls.Find( "checkBox_LockScreen", true )[0] ).Checked = true;
			ScreenObject so = this.Swh.screenObjects[0];
			Assert.True( so.lockScreen );

			this.Drag( 60, 110, 90, 130 );
			// The drawn bottom-right handle of the locked screen is dragged, and neither a move
			// nor a resize may change the full-size rectangle.
			this.Drag( 50 + 160 - 1, 100 + 120 - 1, 300, 300 );
			Assert.Equal( new Rectangle( 100, 200, 320, 240 ), new Rectangle( so.X, so.Y, so.Width, so.Height ) );
			this.Swh.MoveScreenObjectToMostFront( "1" );
			this.Swh.RemoveScreenObject( "1" );
			Assert.Equal( "12", this.Ids() );
		}

		[Fact]
		public void RemoveDeletesScreenRowAndEventsWaitingOnIt()
		{
			this.ns.AddTelopScreen();
			ScreenEvent ev = new ScreenEvent();
			this.Swh.screenObjects[0].raiseEventList.Add( ev );
			// Screen 2 waits on the event raised by screen 1.
			this.Swh.screenObjects[1].InsertWaitEvent( ev, "1" );

			this.Swh.RemoveScreenObject( "1" );
			Assert.Equal( "2", this.Ids() );
			Assert.Single( this.ns.tlh.main_bg_panelList );
			Assert.Empty( this.Swh.screenObjects[0].waitEventList );
			// The remaining row moves up to Y 0 and keeps no wait on the removed screen.
			Assert.Equal( 0, this.Swh.screenTimeLineObjs[0].Location.Y );

			this.Swh.Undo();
			Assert.Equal( "12", this.Ids() );
			// Undo restores the wait event along with the screen.
			Assert.Single( this.Swh.screenObjects[1].waitEventList );
		}

		[Fact]
		public void GridIsDrawnOnlyWhenUsed()
		{
			// グリッドは実際の 20 ピクセルおき(拡大率 0.5 で 10 ピクセルおき)
			Func<Color> pixel = delegate
			{
				using( Bitmap bmp = new Bitmap( this.Canvas.Width, this.Canvas.Height ) )
				{
					this.Canvas.DrawToBitmap( bmp, new Rectangle( 0, 0, bmp.Width, bmp.Height ) );
					// (10,5) lies on a grid column at half scale and outside the screen, so
					// without the grid it shows the stage background #000080 from the file.
					return bmp.GetPixel( 10, 5 );
				}
			};
			Color without = pixel();
			this.Swh.UseGrid = true;
			Color with = pixel();
			Assert.Equal( Color.FromArgb( 0, 0, 0x80 ).ToArgb(), without.ToArgb() );
			Assert.NotEqual( without.ToArgb(), with.ToArgb() );
		}

		[Fact]
		public void ClosingAChangedStageAsksToSaveAndReturnsToTheStartUpMenu()
		{
			string path = Path.Combine( this.dataDir, "stage", "canvas.xml" );
			string before = File.ReadAllText( path );
			this.Drag( 60, 110, 70, 110 );

			// キャンセル：開いたまま
			Assert.True( AnswerMessageBox( DialogResult.Cancel, () => this.Swh.Close() ) );
			Assert.True( this.ns.stageWinFlag );
			Assert.False( this.Swh.IsDisposed );

			// はい：保存して閉じ、ツールウィンドウも閉じてスタートメニューへ
			TimeLine tl = this.ns.tlh;
			Assert.True( AnswerMessageBox( DialogResult.Yes, () => this.Swh.Close() ) );
			Assert.NotEqual( before, File.ReadAllText( path ) );
			Assert.False( this.ns.stageWinFlag );
			Assert.False( this.ns.timeWinFlag );
			Assert.True( tl.IsDisposed );
			Assert.True( this.ns.startWinFlag );

			// 開き直すと保存した位置にある。変更がなければ尋ねずに閉じる
			this.ns.currentStageFile = "canvas.xml";
			this.ns.ShowStage();
			Application.DoEvents();
			// The reopened stage has the saved X of 120.
			Assert.Equal( 120, this.Swh.screenObjects[0].X );
			// An unchanged stage closes without a box, so AnswerMessageBox returns false.
			Assert.False( AnswerMessageBox( DialogResult.Cancel, () => this.Swh.Close() ) );
			Assert.False( this.ns.stageWinFlag );
		}
	}
}
