/*
 * Drives the editor's item property dialogs the way a user would and checks that changed values
 * reach the timeline items, the saved stage XML and the reopened stage. The constructor fills a
 * fresh data folder with the picture, movie, flash and folder files that the stage refers to. Each
 * test writes a stage, opens it into ns, and double-clicks an item through reflection. WhenShown
 * then runs the checks on the dialog from a timer tick, since the dialog holds the UI thread until
 * it closes. SaveAndReopen saves, closes and reopens the same file, so later Item calls read the
 * reloaded objects.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;
using static NextScreen.Tests.Editor.LibraryKit;

namespace NextScreen.Tests.Editor
{
	/// <summary>
	/// シーケンスの項目をダブルクリックして開くプロパティ（静止画・動画・フラッシュ・フォルダ・TV）。
	/// 変えた値はステージを保存すると書かれ、開き直しても残る。
	/// </summary>
	public class ItemPropertyTests : IDisposable
	{
		/// <summary>
		/// Stage file name under the data folder's stage directory; SaveAndReopen sets
		/// currentStageFile back to it so the reopen loads the file that was just saved.
		/// </summary>
		private const string StageName = "items.xml";
		private readonly string dataDir;
		/// <summary>
		/// Stays null until a test opens a stage, which is why Dispose checks it before closing.
		/// </summary>
		private NsAuthor ns;

		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets its own data folder and
		/// its own copies of these files.
		/// </summary>
		public ItemPropertyTests()
		{
			// The TV test relies on this trial key being the Standard grade that refuses the TV
			// property dialog.
			TestEnv.StoreKey( TestEnv.TrialKey );
			this.dataDir = TestEnv.NewDataDir();
			// The preview test reads this picture's red channel, so a.png must stay pure red.
			LibraryKit.MakePicture( Path.Combine( this.dataDir, "image", "a.png" ), Color.Red );
			LibraryKit.MakePicture( Path.Combine( this.dataDir, "image", "b.png" ), Color.Blue );
			Directory.CreateDirectory( Path.Combine( this.dataDir, "image", "slides" ) );
			LibraryKit.MakePicture( Path.Combine( this.dataDir, "image", "slides", "1.png" ), Color.Green );
			LibraryKit.MakePicture( Path.Combine( this.dataDir, "image", "slides", "2.png" ), Color.Yellow );
			LibraryKit.MakeMovie( Path.Combine( this.dataDir, "movie", "clip.mp4" ), 1 );
			File.WriteAllBytes( Path.Combine( this.dataDir, "flash", "anim.swf" ), new byte[] { (byte)'F', (byte)'W', (byte)'S', 6, 8, 0, 0, 0 } );
		}

		/// <summary>
		/// xUnit calls this after each test; a test that never opened a stage leaves nothing to
		/// close.
		/// </summary>
		public void Dispose()
		{
			if( this.ns != null )
			{
				LibraryKit.Close( this.ns );
			}
		}

		#region 手順

		/// <summary>
		/// 項目を並べたステージを書いて開く（0:a.png 1:b.png 2:clip.mp4 3:anim.swf 4:slides フォルダ）
		/// </summary>
		private void OpenItemsStage()
		{
			// One 320x240 multi screen holding five objects; their order here is the index used by
			// Item and Object. The images start at showTime 7 with empty transitions, which the
			// refusal test expects to find unchanged.
			File.WriteAllText( Path.Combine( this.dataDir, "stage", StageName ),
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><NextScreen version=\"1.5\"><stage bgcolor=\"#000000\" width=\"800\" height=\"600\"><layout>" +
				"<screen id=\"1\" type=\"multi\" name=\"マルチ1\" x-position=\"0\" y-position=\"0\" z-index=\"1\" width=\"320\" height=\"240\" bkcolor=\"#000000\" lockScreen=\"false\"/>" +
				"</layout><contents><screen id=\"1\">" +
				"<object type=\"image\" uri=\"image\\a.png\" showTime=\"7\" transInType=\"\" transInTime=\"0\" transOutType=\"\" transOutTime=\"0\"/>" +
				"<object type=\"image\" uri=\"image\\b.png\" showTime=\"7\" transInType=\"\" transInTime=\"0\" transOutType=\"\" transOutTime=\"0\"/>" +
				"<object type=\"movie\" uri=\"movie\\clip.mp4\" Preload=\"false\" ZoomFactor=\"1\"/>" +
				"<object type=\"flash\" uri=\"flash\\anim.swf\" showTime=\"10\" detectPlaying=\"false\"/>" +
				"<object type=\"folder\" uri=\"image\\slides\" showTime=\"5\" transInType=\"\" transInTime=\"0\" transOutType=\"\" transOutTime=\"0\"/>" +
				"</screen></contents></stage></NextScreen>" );
			this.ns = LibraryKit.OpenStage( this.dataDir, StageName );
		}

		/// <summary>
		/// Reads through ns on every call, so after SaveAndReopen it returns the reloaded item
		/// rather than the one the dialog edited.
		/// </summary>
		private TimeLineObject Item( int index )
		{
			return this.ns.swh.screenTimeLineObjs[0].tlo[index];
		}

		/// <summary>
		/// 利用者が項目をダブルクリックしたのと同じ（TimeLine.TimeLineObj_DoubleClick に届く）
		/// </summary>
		private static void DoubleClick( TimeLineObject item )
		{
			// OnDoubleClick is protected, so it is invoked by reflection to raise DoubleClick
			// exactly as a real double-click does. DoEvents then lets any queued window messages
			// run.
			typeof( Control ).GetMethod( "OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( item, new object[] { EventArgs.Empty } );
			Application.DoEvents();
		}

		/// <summary>
		/// open が型 T のフォームを出したら act を一度だけ呼ぶ（act の中で閉じること）。出なければ失敗。
		/// </summary>
		private static void WhenShown<T>( Action open, Action<T> act ) where T : Form
		{
			// The caller's open may not return until the dialog closes, so act runs from a 50 ms
			// WinForms timer whose ticks are handled inside the dialog's own message loop.
			bool shown = false;
			Exception error = null;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				T form = TestEnv.FindForm<T>();
				// Ticks that arrive before the form exists and is visible are ignored; shown makes
				// sure act runs at most once.
				if( shown || form == null || !form.Visible )
				{
					return;
				}
				shown = true;
				timer.Stop();
				try
				{
					act( form );
				}
				catch( Exception e )
				{
					error = e;
					// Closing the form after a failure lets open return, so the error is rethrown
					// below instead of the test hanging on a modal dialog.
					form.Close();
				}
			};
			timer.Start();
			try
			{
				open();
				Application.DoEvents();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			if( error != null )
			{
				// Wraps the failure with the form's type name and keeps the original exception as
				// the inner exception.
				throw new Exception( typeof( T ).Name, error );
			}
			// Reached only when no tick ever found the form; this covers a dialog that was refused
			// or never opened.
			Assert.True( shown, typeof( T ).Name + " が開かない" );
		}

		/// <summary>
		/// 一覧から選ぶ（利用者が選んだときと同じく SelectionChangeCommitted も起こす）
		/// </summary>
		private static void Choose( Control parent, string combo, int index )
		{
			// Setting SelectedIndex in code does not raise SelectionChangeCommitted, because
			// WinForms raises it only for user choices, so it is raised by reflection. Here index
			// 1 of the transition list gives "fade" and index 2 gives "blindUp".
			ComboBox box = Find<ComboBox>( parent, combo );
			box.SelectedIndex = index;
			typeof( ComboBox ).GetMethod( "OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( box, new object[] { EventArgs.Empty } );
		}

		private static void Click( Control parent, string button )
		{
			Find<Button>( parent, button ).PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// ファイル › ステージの保存 のあと、ステージを閉じて開き直す
		/// </summary>
		private XmlDocument SaveAndReopen()
		{
			// The lookup takes public and non-public methods but only the parameterless overload;
			// its bool result is asserted true before the stage is closed and shown again.
			MethodInfo save = typeof( NsAuthor ).GetMethod( "SaveStage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null );
			Assert.True( (bool)save.Invoke( this.ns, null ) );
			this.ns.swh.Close();
			Application.DoEvents();
			this.ns.currentStageFile = StageName;
			this.ns.ShowStage();
			Application.DoEvents();
			XmlDocument doc = new XmlDocument();
			// The XML is read after the reopen, but its content is what the save wrote.
			doc.Load( Path.Combine( this.dataDir, "stage", StageName ) );
			return doc;
		}

		private static XmlElement Object( XmlDocument doc, int index )
		{
			// Counts objects across all content screens in document order; with one screen this
			// matches the index that Item uses.
			return (XmlElement)doc.SelectNodes( "/NextScreen/stage/contents/screen/object" )[index];
		}

		#endregion

		[Fact]
		public void ImagePropertyChangeIsSavedInTheStage()
		{
			this.OpenItemsStage();
			WhenShown<ImageProperty>( () => DoubleClick( this.Item( 0 ) ), f =>
			{
				Assert.Equal( "image\\a.png", Find<TextBox>( f, "textBox_FileName" ).Text );
				Find<NumericUpDown>( f, "numericUpDown_Image_Sec" ).Value = 9;
				Choose( f, "comboBox_TransIn_Type", 1 );
				Find<NumericUpDown>( f, "numericUpDown_TransIn_Sec" ).Value = 2;
				Click( f, "button_OK" );
			} );
			// The in-memory item is checked before saving so that an error in the dialog and an
			// error in the save show up separately.
			Assert.Equal( new object[] { 9.0, "fade", 2.0 }, new object[] { this.Item( 0 ).showTime, this.Item( 0 ).transInType, this.Item( 0 ).transInTime } );

			XmlElement saved = Object( this.SaveAndReopen(), 0 );
			// The file holds "9" as text, while the item holds 9.0.
			Assert.Equal( "9", saved.GetAttribute( "showTime" ) );
			Assert.Equal( "fade", saved.GetAttribute( "transInType" ) );
			// Checking again after the reopen shows the values were read back from the file, not
			// kept from the earlier session.
			Assert.Equal( new object[] { 9.0, "fade", 2.0 }, new object[] { this.Item( 0 ).showTime, this.Item( 0 ).transInType, this.Item( 0 ).transInTime } );
		}

		[Fact]
		public void ImageTransitionsLongerThanTheShowTimeAreRefused()
		{
			this.OpenItemsStage();
			using( DialogAnswerer answerer = new DialogAnswerer( ( f, a ) => a.AnswerMessageBox( f, DialogResult.OK ) ) )
			{
				WhenShown<ImageProperty>( () => DoubleClick( this.Item( 0 ) ), f =>
				{
					// The show time is 3 s, but the transitions in and out are 2 s each, 4 s in
					// total, so OK must be refused.
					Find<NumericUpDown>( f, "numericUpDown_Image_Sec" ).Value = 3;
					Choose( f, "comboBox_TransIn_Type", 1 );
					Find<NumericUpDown>( f, "numericUpDown_TransIn_Sec" ).Value = 2;
					Choose( f, "comboBox_TransOut_Type", 2 );
					Find<NumericUpDown>( f, "numericUpDown_TransOut_Sec" ).Value = 2;
					Click( f, "button_OK" );
					// 断られたのでまだ開いている
					Assert.True( f.Visible );
					Click( f, "button_Cancel" );
				} );
				// Exactly one message box must appear, and its text must name the total transition
				// time.
				Assert.Contains( "トランジッションの合計時間", Assert.Single( answerer.Messages ) );
			}
			// Cancel leaves the item as loaded: 7 s and no transition-in.
			Assert.Equal( new object[] { 7.0, "" }, new object[] { this.Item( 0 ).showTime, this.Item( 0 ).transInType } );
		}

		[Fact]
		public void ImageTransitionPreviewDrawsTheFade()
		{
			this.OpenItemsStage();
			WhenShown<ImageProperty>( () => DoubleClick( this.Item( 0 ) ), f =>
			{
				// Timing for this case: a 1 s fade-in followed by a 2 s display, about 3 s of
				// preview in all.
				Find<NumericUpDown>( f, "numericUpDown_Image_Sec" ).Value = 2;
				Choose( f, "comboBox_TransIn_Type", 1 );
				Find<NumericUpDown>( f, "numericUpDown_TransIn_Sec" ).Value = 1;
				PictureBox picture = Find<PictureBox>( f, "pictureBox_Picture" );
				Button preview = Find<Button>( f, "button_Preview" );
				preview.PerformClick();
				Assert.Equal( "停止", preview.Text );

				// 前の項目はないので黒からフェードインし、表示中は a.png の赤になる
				Stopwatch watch = Stopwatch.StartNew();
				int midRed = -1;
				int shownRed = -1;
				// DoEvents lets the preview's timer draw; the loop stops when the button text
				// returns to "プレビュー", or after 15 s.
				while( preview.Text != "プレビュー" && watch.ElapsedMilliseconds < 15000 )
				{
					Application.DoEvents();
					Thread.Sleep( 20 );
					long ms = watch.ElapsedMilliseconds;
					// Past 400 ms the first sample falls inside the fade, so red should lie
					// between black and full (20 to 230). The sample past 1700 ms falls in the
					// display phase, so red should be near 255.
					if( midRed < 0 && ms > 400 )
					{
						midRed = CenterRed( picture );
					}
					if( shownRed < 0 && ms > 1700 )
					{
						shownRed = CenterRed( picture );
					}
				}
				Assert.Equal( "プレビュー", preview.Text );
				// フェード 1 秒と表示 2 秒のあいだ描き続けた
				Assert.True( watch.ElapsedMilliseconds >= 2500, watch.ElapsedMilliseconds.ToString() );
				Assert.InRange( midRed, 20, 230 );
				Assert.InRange( shownRed, 240, 255 );
				Click( f, "button_Cancel" );
			} );
		}

		private static int CenterRed( Control c )
		{
			// Reads the pixel from the screen at the control's centre, so the dialog must be
			// visible and uncovered at that moment.
			Point p = c.PointToScreen( new Point( c.Width / 2, c.Height / 2 ) );
			using( Bitmap bmp = new Bitmap( 1, 1 ) )
			{
				using( Graphics g = Graphics.FromImage( bmp ) )
				{
					g.CopyFromScreen( p, Point.Empty, new Size( 1, 1 ) );
				}
				return bmp.GetPixel( 0, 0 ).R;
			}
		}

		[Fact]
		public void MoviePreviewOpensWithTheItemsFile()
		{
			this.OpenItemsStage();
			WhenShown<MoviePreview>( () => DoubleClick( this.Item( 2 ) ), f =>
			{
				AxWMPLib.AxWindowsMediaPlayer player = Find<AxWMPLib.AxWindowsMediaPlayer>( f, "axWindowsMediaPlayer1" );
				// The expected URL joins the data folder with the uri exactly as written in the
				// stage, backslash included.
				Assert.Equal( Path.Combine( this.dataDir, "movie\\clip.mp4" ), player.URL );
				Assert.EndsWith( "clip.mp4", f.Text );
				f.Close();
			} );
		}

		[Fact]
		public void FlashParametersAreEditedAndSavedInTheStage()
		{
			this.OpenItemsStage();
			WhenShown<FlashPreview>( () => DoubleClick( this.Item( 3 ) ), f =>
			{
				Assert.Equal( "flash\\anim.swf", Find<TextBox>( f, "textBox_FileName" ).Text );
				Find<NumericUpDown>( f, "numericUpDown_ShowTime" ).Value = 12;
				ListView list = Find<ListView>( f, "listView_Params" );

				// 追加 → 名前を入力して Enter
				Click( f, "button_AddParam" );
				EditParameterValueControl editor = Find<EditParameterValueControl>( f, "editParameterValueControl" );
				TextBox box = Find<TextBox>( editor, "textBox_Value" );
				Assert.True( editor.Visible );
				box.Text = "quality";
				// Raising OnKeyDown with Return commits the typed name as if Enter were pressed;
				// the editor hiding shows that the name was taken.
				typeof( Control ).GetMethod( "OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( box, new object[] { new KeyEventArgs( Keys.Return ) } );
				Assert.False( editor.Visible );

				// 値の欄をクリック → 値のメニューから選ぶ
				Rectangle row = list.Items[0].Bounds;
				// The click point is 10 px past the first column, so it hits the value column at
				// the middle of the first row.
				typeof( Control ).GetMethod( "OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( list,
					new object[] { new MouseEventArgs( MouseButtons.Left, 1, list.Columns[0].Width + 10, row.Top + row.Height / 2, 0 ) } );
				Assert.True( editor.Visible );
				box.SelectAll();
				// The menu item is a private field, so it is fetched by reflection to click it.
				ToolStripMenuItem best = (ToolStripMenuItem)typeof( EditParameterValueControl ).GetField( "menuItemValue_best", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( editor );
				best.PerformClick();
				Assert.Equal( "best", box.Text );
				Click( f, "button_OK" );
			} );
			Assert.Equal( 12.0, this.Item( 3 ).showTime );
			Parameter p = Assert.Single( this.Item( 3 ).parameters );
			Assert.Equal( new[] { "quality", "best" }, new[] { p.Name, p.Value } );

			XmlDocument doc = this.SaveAndReopen();
			// The parameter is saved as a Param child of the flash object, with Name and Value
			// attributes.
			XmlElement param = (XmlElement)Object( doc, 3 ).SelectSingleNode( "Param" );
			Assert.Equal( new[] { "quality", "best" }, new[] { param.GetAttribute( "Name" ), param.GetAttribute( "Value" ) } );
			p = Assert.Single( this.Item( 3 ).parameters );
			Assert.Equal( new[] { "quality", "best" }, new[] { p.Name, p.Value } );
			Assert.Equal( 12.0, this.Item( 3 ).showTime );
		}

		[Fact]
		public void FolderPropertyListsItsFilesAndSavesTheTimes()
		{
			this.OpenItemsStage();
			WhenShown<FolderPropertyForm>( () => DoubleClick( this.Item( 4 ) ), f =>
			{
				ListView files = Find<ListView>( f, "listView1" );
				string[] names = { files.Items[0].Text, files.Items[1].Text };
				// The file list's order is not asserted, so the names are sorted before they are
				// compared.
				Array.Sort( names );
				Assert.Equal( new[] { "1.png", "2.png" }, names );
				Find<NumericUpDown>( f, "numericUpDown_Image_Sec" ).Value = 4;
				Choose( f, "comboBox_TransIn_Type", 2 );
				Click( f, "button_OK" );
			} );

			XmlElement saved = Object( this.SaveAndReopen(), 4 );
			Assert.Equal( new[] { "4", "blindUp" }, new[] { saved.GetAttribute( "showTime" ), saved.GetAttribute( "transInType" ) } );
			Assert.Equal( new object[] { 4.0, "blindUp" }, new object[] { this.Item( 4 ).showTime, this.Item( 4 ).transInType } );
		}

		[Fact]
		public void FolderAndImagePropertiesOpenWithCoverTransitionsAndKeepThem()
		{
			this.OpenItemsStage();
			// 一覧にないカバーのトランジション（ステージのファイルから読んだ値）
			foreach( int i in new[] { 0, 4 } )
			{
				// Cover transitions are not in the dialog's lists. This stands in for values read
				// from a stage file, and OK must not drop them when only the time changes.
				this.Item( i ).transInType = "coverUpToDown";
				this.Item( i ).transOutType = "coverLeftToRight";
			}
			WhenShown<FolderPropertyForm>( () => DoubleClick( this.Item( 4 ) ), f =>
			{
				Find<NumericUpDown>( f, "numericUpDown_Image_Sec" ).Value = 6;
				Click( f, "button_OK" );
			} );
			Assert.Equal( new object[] { 6.0, "coverUpToDown", "coverLeftToRight" }, new object[] { this.Item( 4 ).showTime, this.Item( 4 ).transInType, this.Item( 4 ).transOutType } );
			WhenShown<ImageProperty>( () => DoubleClick( this.Item( 0 ) ), f =>
			{
				Find<NumericUpDown>( f, "numericUpDown_Image_Sec" ).Value = 9;
				Click( f, "button_OK" );
			} );
			Assert.Equal( new object[] { 9.0, "coverUpToDown", "coverLeftToRight" }, new object[] { this.Item( 0 ).showTime, this.Item( 0 ).transInType, this.Item( 0 ).transOutType } );
		}

		[Fact]
		public void TvItemNeedsTheGradeAndItsChannelIsSavedInTheScreen()
		{
			// TV を使えるライセンスで作られたステージ
			File.WriteAllText( Path.Combine( this.dataDir, "stage", StageName ),
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><NextScreen><stage bgcolor=\"#000000\" width=\"800\" height=\"600\"><layout>" +
				"<screen id=\"1\" type=\"Extended\" subType=\"FdTvScreen\" name=\"TVスクリーン\" x-position=\"50\" y-position=\"50\" z-index=\"1\" width=\"640\" height=\"360\" bkcolor=\"#8B008B\" lockScreen=\"false\" Params=\"Channel:TDP1;\"/>" +
				"</layout><contents/></stage></NextScreen>" );
			this.ns = LibraryKit.OpenStage( this.dataDir, StageName );
			ScreenObject tv = this.ns.swh.screenObjects[0];

			// 試用キー（Standard）では TV の項目のプロパティは開かない
			using( DialogAnswerer answerer = new DialogAnswerer( ( f, a ) => a.AnswerMessageBox( f, DialogResult.OK ) ) )
			{
				DoubleClick( this.Item( 0 ) );
				Application.DoEvents();
				// With the trial key, the double-click gives a single message naming Standard
				// Edition instead of the dialog.
				Assert.Contains( "Standard Edition", Assert.Single( answerer.Messages ) );
			}
			Assert.Null( TestEnv.FindForm<TvPropertyForm>() );

			// TV を使えるグレードで TimeLine が開くのと同じ形で開き、チャンネル番号 12 にする
			WhenShown<TvPropertyForm>( () => new TvPropertyForm( tv ).ShowDialog( this.ns.tlh ), f =>
			{
				Assert.True( Find<RadioButton>( f, "radioButton_UsePreset" ).Checked );
				Assert.Equal( "1", Find<ComboBox>( f, "comboBox_PresetNumber" ).SelectedItem );
				Find<RadioButton>( f, "radioButton_UseChannelNumber" ).Checked = true;
				NumericUpDown channel = Find<NumericUpDown>( f, "numericUpDown_ChannelNumber" );
				channel.Value = 12;
				// The number is shown padded to three digits, so 12 reads "012", and OK stores it
				// as "Channel:TDN12;".
				Assert.Equal( "012", channel.Text );
				Click( f, "button_OK" );
			} );
			Assert.Equal( "Channel:TDN12;", tv.parameters );

			XmlDocument doc = this.SaveAndReopen();
			Assert.Equal( "Channel:TDN12;", ( (XmlElement)doc.SelectSingleNode( "/NextScreen/stage/layout/screen" ) ).GetAttribute( "Params" ) );
			// The reopened screen object is used here, because tv still refers to the object from
			// before the reopen.
			WhenShown<TvPropertyForm>( () => new TvPropertyForm( this.ns.swh.screenObjects[0] ).ShowDialog( this.ns.tlh ), f =>
			{
				Assert.True( Find<RadioButton>( f, "radioButton_UseChannelNumber" ).Checked );
				Assert.Equal( 12, Find<NumericUpDown>( f, "numericUpDown_ChannelNumber" ).Value );
				Click( f, "button_Cancel" );
			} );
		}
	}
}
