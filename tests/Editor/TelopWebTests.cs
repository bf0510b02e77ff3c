/*
 * Exercises creating and editing telop text and web pages through the editor's own modal dialogs,
 * and checks that telop and web property values reach the saved stage XML. Each test gets a fresh
 * data folder with media, plus a web page whose iframe points at a fixed URL, and opens stage
 * tw.xml on it; xUnit builds a new instance per test and calls Dispose to close the editor. Run
 * installs a DialogAnswerer around an action, while Click and Fill queue button presses. The
 * shared clicking flag keeps the answerer from handling another form until a queued press has run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;
using static NextScreen.Tests.Editor.LibraryKit;

namespace NextScreen.Tests.Editor
{
	/// <summary>
	/// テロップとWebコンテンツ：新規作成、エディタ、名前の確認、テロップ・Webのプロパティ
	/// </summary>
	public class TelopWebTests : IDisposable
	{
		private readonly string dataDir;
		private readonly NsAuthor author;

		private const string SiteHtml = "<html><body><iframe src=\"http://example.com/top\" width=\"100%\" height=\"100%\"></iframe></body></html>";

		public TelopWebTests()
		{
			this.dataDir = LibraryKit.NewDataWithMedia( false );
			// site.html gives the name check an existing web page to refuse, and gives EditWeb and
			// WebProperty a known URL to display.
			File.WriteAllText( Path.Combine( this.dataDir, "web", "site.html" ), SiteHtml );
			this.author = LibraryKit.OpenStage( this.dataDir, "tw.xml" );
		}

		public void Dispose()
		{
			LibraryKit.Close( this.author );
		}

		/// <summary>
		/// action が開くモーダル画面に answer で答える。メッセージボックスは本文を記録して OK で閉じる
		/// </summary>
		private static DialogAnswerer Run( Action action, Func<Form, bool> answer )
		{
			// Cleared so a press left pending by an earlier Run cannot hold up this one.
			clicking = false;
			DialogAnswerer d = new DialogAnswerer( ( f, self ) =>
			{
				// Message boxes are checked before anything else and answered with OK, so their
				// text is recorded before the next dialog is handled.
				if( self.AnswerMessageBox( f, DialogResult.OK ) )
				{
					return true;
				}
				// 押したボタンの処理が済み、メッセージボックスが閉じてから次の画面に答える
				if( clicking || Application.OpenForms.Cast().Any( DialogAnswerer.IsMessageBox ) )
				{
					// Returning false declines the form for now; answer sees it only when no press
					// is pending and no message box is open, so a name dialog is not filled again
					// while its error box is still showing.
					return false;
				}
				return answer( f );
			} );
			try
			{
				// The answerer is in place before action runs, because action blocks in the first
				// modal dialog; the DoEvents afterwards drains presses still queued by BeginInvoke
				// before the answerer is disposed.
				action();
				Application.DoEvents();
			}
			finally
			{
				d.Dispose();
			}
			// Returned after disposal so callers can still read the message texts it collected.
			return d;
		}

		/// <summary>
		/// ボタンを押す。次の画面がモーダルで開いてもタイマーが止まらないよう、タイマーの処理の後で押す
		/// </summary>
		private static bool clicking;

		private static bool Click( Form f, string button )
		{
			Button b = Find<Button>( f, button );
			// Setting clicking before queuing tells Run to hold off until the delegate runs; the
			// delegate clears it just before pressing, because PerformClick may open another modal
			// dialog and not return until that one closes.
			clicking = true;
			f.BeginInvoke( (MethodInvoker)delegate
			{
				clicking = false;
				b.PerformClick();
			} );
			// Returns true so an answer lambda can end with Click or Fill to report the form as
			// handled.
			return true;
		}

		private static bool Fill( Form f, string box, string text, string button )
		{
			// TextBoxBase lets the same helper fill both plain text boxes and rich text boxes.
			Find<TextBoxBase>( f, box ).Text = text;
			return Click( f, button );
		}

		private TreeNode Node( string path )
		{
			return LibraryKit.Node( this.author.lwh, path );
		}

		[Fact]
		public void NewTelopIsSavedAndShownInTheLibrary()
		{
			// The first dialog names the telop and the second edits its text; any other form makes
			// the conditional fall through to false.
			Run( this.author.NewTelop, f =>
				f is DialogInputTelopName ? Fill( f, "textBox_name", "news", "button_OK" ) :
				f is EditPlainText && Fill( f, "textBox_Text", "本日のお知らせ", "button_OK" ) );

			Assert.Equal( "本日のお知らせ", File.ReadAllText( Path.Combine( this.dataDir, "telop", "news.txt" ) ) );
			Assert.NotNull( Node( "telop\\news.txt" ) );
			// The flag is expected to be cleared once the plain-text editor has closed.
			Assert.False( this.author.edPlainTextFlag );
		}

		[Fact]
		public void NewWebKeepsItsUrlInTheFormTheReadersUse()
		{
			Run( this.author.NewWeb, f =>
				f is DialogInputWebName ? Fill( f, "textBox_name", "page.html", "button_OK" ) :
				f is EditWeb && Fill( f, "textBox_URL", "http://example.com/a?b=1", "button_OK" ) );

			string path = Path.Combine( this.dataDir, "web", "page.html" );
			// The URL is read back through GetUriFromInnerFrame, and a WebTransition built from
			// the page must write a transition file containing the Page-Enter effect.
			Assert.Equal( "http://example.com/a?b=1", Utilities.GetUriFromInnerFrame( path ) );
			WebTransition wt = new WebTransition( path, "fade", 1, "", 0, new Size( 640, 400 ) );
			Assert.True( wt.CreateFile() );
			string trans = File.ReadAllText( wt.TransFilePath );
			Assert.Contains( "Page-Enter", trans );
			Assert.Contains( "height=\"500\"", trans );
			Assert.NotNull( Node( "web\\page.html" ) );
			Assert.False( this.author.edwebFlag );
		}

		[Fact]
		public void EmptyBadAndExistingNamesAreRefusedWithTheMessage()
		{
			// Trace: the empty name and the name with a space each get their own message; hello
			// and hello.txt both resolve to hello.txt, which the media set already holds, so that
			// message appears twice. After the four names the dialog is cancelled, and no text
			// editor may have opened.
			string[] names = { "", "a b", "hello", "hello.txt" };
			int next = 0;
			DialogAnswerer d = Run( this.author.NewTelop, f =>
			{
				if( !( f is DialogInputTelopName ) )
				{
					return false;
				}
				if( next < names.Length )
				{
					return Fill( f, "textBox_name", names[next++], "button_OK" );
				}
				return Click( f, "button_cancel" );
			} );
			Assert.Equal( new string[] {
				"テロップ名を入力してください。",
				"テロップ名に使用できる文字は英数字と _- のみです。",
				"hello.txtはすでに存在しています。別の名前を指定してください。",
				"hello.txtはすでに存在しています。別の名前を指定してください。" }, d.Messages.ToArray() );
			Assert.Null( TestEnv.FindForm<EditPlainText>() );

			bool asked = false;
			// The name site gets .html added and collides with the page written in the
			// constructor; the second visit cancels, and the existing page must be unchanged.
			d = Run( this.author.NewWeb, f =>
			{
				if( !( f is DialogInputWebName ) )
				{
					return false;
				}
				if( !asked )
				{
					asked = true;
					return Fill( f, "textBox_name", "site", "button_OK" );
				}
				return Click( f, "button_cancel" );
			} );
			Assert.Equal( new string[] { "site.htmlはすでに存在しています。別の名前を指定してください。" }, d.Messages.ToArray() );
			Assert.Equal( SiteHtml, File.ReadAllText( Path.Combine( this.dataDir, "web", "site.html" ) ) );
		}

		[Fact]
		public void DoubleClickInTheLibraryOpensTheEditorsWithTheirContent()
		{
			// EmgTelopWindow と同じ telopinfo 形式、text 要素が2つ
			File.WriteAllText( Path.Combine( this.dataDir, "telop", "rich.xml" ),
				"<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?><NextScreen><telopinfo wait=\"30\" step=\"4\">" +
				"<text fontsize=\"24\" fgcolor=\"#FF0000\" bgcolor=\"#000000\" fontname=\"MS UI Gothic\" bold=\"true\" italic=\"false\" transparent=\"false\" image=\"\">一行目</text>" +
				"<text fontsize=\"24\" fgcolor=\"#FF0000\" bgcolor=\"#000000\" fontname=\"MS UI Gothic\" bold=\"true\" italic=\"false\" transparent=\"false\" image=\"\">二行目</text>" +
				"</telopinfo></NextScreen>" );
			// RefreshTree makes the library list rich.xml, which was written after the stage
			// opened; without it Node would not find the file.
			LibraryKit.Call( this.author.lwh, "RefreshTree" );
			MultiSelectTreeViewFor( "telop\\rich.xml" );

			string seen = null;
			// The double-click handler is invoked directly with the library window as sender;
			// EditText must show the two text elements joined by a newline, and three lines then
			// replace them.
			Run( () => LibraryKit.Call( this.author.lwh, "treeView1_DoubleClick", this.author.lwh, EventArgs.Empty ), f =>
			{
				if( !( f is EditText ) )
				{
					return false;
				}
				RichTextBox box = Find<RichTextBox>( f, "richTextBox1" );
				seen = box.Text;
				box.Text = "一行目\n三行目\n四行目";
				return Click( f, "button_OK" );
			} );
			Assert.Equal( "一行目\n二行目", seen );
			// On reading the file back, wait and step must survive, and every text element must
			// carry the red bold formatting, including the lines that were not in the file before.
			TelopObject telop = new TelopObject();
			Assert.True( telop.GetFromFile( Path.Combine( this.dataDir, "telop", "rich.xml" ) ) );
			Assert.Equal( 30, telop.wait );
			Assert.Equal( 4, telop.step );
			string read = "";
			// MoveToNext advances one text element at a time and returns false after the last, so
			// read ends with one slash per line.
			while( telop.MoveToNext() )
			{
				Assert.Equal( "#FF0000", telop.fgcolor );
				Assert.True( telop.bold );
				read += telop.text + "/";
			}
			Assert.Equal( "一行目/三行目/四行目/", read );
			Assert.False( this.author.edtextFlag );

			MultiSelectTreeViewFor( "telop\\hello.txt" );
			Run( () => LibraryKit.Call( this.author.lwh, "treeView1_DoubleClick", this.author.lwh, EventArgs.Empty ), f =>
			{
				if( !( f is EditPlainText ) )
				{
					return false;
				}
				seen = Find<TextBox>( f, "textBox_Text" ).Text;
				return Click( f, "button_Cancel" );
			} );
			Assert.Equal( "こんにちは", seen );
			Assert.False( this.author.edPlainTextFlag );

			MultiSelectTreeViewFor( "web\\site.html" );
			Run( () => LibraryKit.Call( this.author.lwh, "treeView1_DoubleClick", this.author.lwh, EventArgs.Empty ), f =>
			{
				if( !( f is EditWeb ) )
				{
					return false;
				}
				seen = Find<TextBox>( f, "textBox_URL" ).Text;
				return Fill( f, "textBox_URL", "http://example.com/changed", "button_OK" );
			} );
			Assert.Equal( "http://example.com/top", seen );
			Assert.Equal( "http://example.com/changed", Utilities.GetUriFromInnerFrame( Path.Combine( this.dataDir, "web", "site.html" ) ) );
		}

		private void MultiSelectTreeViewFor( string path )
		{
			TreeNode node = Node( path );
			Assert.NotNull( node );
			// SelectSingleNode makes this the only selected node, which the double-click handler
			// then acts on.
			LibraryKit.Tree( this.author.lwh ).SelectSingleNode( node );
		}

		/// <summary>
		/// ステージを保存し、スクリーンの最初の object 要素を返す
		/// </summary>
		private XmlElement SavedObject( string screenId )
		{
			// 空のスクリーンがあるステージは保存できないので、もう一方にも置く
			if( LibraryKit.Items( this.author, "1" ).Count == 0 )
			{
				LibraryKit.Drop( this.author, "1", Node( "image\\a.png" ) );
			}
			if( LibraryKit.Items( this.author, "2" ).Count == 0 )
			{
				LibraryKit.Drop( this.author, "2", Node( "telop\\hello.txt" ) );
			}
			// SaveStage must return true; the saved tw.xml is reloaded and the first object of the
			// given screen is returned, or null if that screen has none.
			Assert.True( (bool)LibraryKit.Call( this.author, "SaveStage" ) );
			XmlDocument doc = new XmlDocument();
			doc.Load( Path.Combine( this.dataDir, "stage", "tw.xml" ) );
			return (XmlElement)doc.SelectSingleNode( "/NextScreen/stage/contents/screen[@id='" + screenId + "']/object" );
		}

		[Fact]
		public void TelopPropertyValuesAreSavedInTheStage()
		{
			LibraryKit.Drop( this.author, "2", Node( "telop\\hello.txt" ) );
			TimeLineObject obj = LibraryKit.Items( this.author, "2" )[0];

			Run( () => this.author.ShowTelopProperty( obj ), f =>
			{
				if( !( f is TelopProperty ) )
				{
					return false;
				}
				Find<NumericUpDown>( f, "numericUpDown_Step" ).Value = 7;
				ComboBox directions = Find<ComboBox>( f, "comboBox_Directions" );
				// Scans the direction items for the StaticScreen one; if none matches, the
				// selection stays as it was.
				foreach( Direction d in directions.Items )
				{
					if( d.DirectionType == Direction.Directions.StaticScreen )
					{
						directions.SelectedItem = d;
					}
				}
				Find<CheckBox>( f, "checkBox_Infinity" ).Checked = false;
				Find<NumericUpDown>( f, "numericUpDown_Duration" ).Value = 12;
				return Click( f, "button_OK" );
			} );
			Assert.False( this.author.telopPropertyFlag );

			// Screen 2 already holds the telop, so SavedObject only places an image on screen 1
			// before saving; StaticScreen is written as Static.
			XmlElement saved = SavedObject( "2" );
			Assert.Equal( "telop\\hello.txt", saved.GetAttribute( "uri" ) );
			Assert.Equal( "7", saved.GetAttribute( "step" ) );
			Assert.Equal( "Static", saved.GetAttribute( "playingDirection" ) );
		}

		[Fact]
		public void WebPropertyShowsTheUrlAndItsValuesAreSavedInTheStage()
		{
			LibraryKit.Drop( this.author, "1", Node( "web\\site.html" ) );
			TimeLineObject obj = LibraryKit.Items( this.author, "1" )[0];

			string url = null;
			Run( () => this.author.ShowWebProperty( obj ), f =>
			{
				if( !( f is WebProperty ) )
				{
					return false;
				}
				url = Find<Label>( f, "label_URL_Display" ).Text;
				Find<NumericUpDown>( f, "numericUpDown_ShowTime" ).Value = 25;
				Find<NumericUpDown>( f, "numericUpDown_OffsetX" ).Value = 20;
				Find<NumericUpDown>( f, "numericUpDown_ZoomFactor" ).Value = 150;
				Find<CheckBox>( f, "checkBox_Preload" ).Checked = true;
				return Click( f, "button_OK" );
			} );
			Assert.Equal( "http://example.com/top", url );

			// The zoom entered as 150 percent is saved as the factor 1.5, and the X offset of 20
			// comes back negated as -20; the zoom attribute is parsed with the current culture's
			// number format.
			XmlElement saved = SavedObject( "1" );
			Assert.Equal( "web\\site.html", saved.GetAttribute( "uri" ) );
			Assert.Equal( "25", saved.GetAttribute( "showTime" ) );
			Assert.Equal( "-20", saved.GetAttribute( "offsetX" ) );
			Assert.Equal( "true", saved.GetAttribute( "Preload" ) );
			Assert.Equal( 1.5, double.Parse( saved.GetAttribute( "ZoomFactor" ) ) );
		}

		[Fact]
		public void TelopPropertyWarnsWhenTheTextIsLongerThanTheDrawingLimit()
		{
			// A 5000-character text must exceed the drawing limit, so the warning label is visible
			// and the displayable count differs from the text length.
			File.WriteAllText( Path.Combine( this.dataDir, "telop", "long.txt" ), new string( 'W', 5000 ) );
			LibraryKit.Call( this.author.lwh, "RefreshTree" );
			LibraryKit.Drop( this.author, "2", Node( "telop\\long.txt" ) );
			TimeLineObject obj = LibraryKit.Items( this.author, "2" )[0];

			bool warned = false;
			string length = null;
			Run( () => this.author.ShowTelopProperty( obj ), f =>
			{
				if( !( f is TelopProperty ) )
				{
					return false;
				}
				warned = Find<Label>( f, "label_Warring" ).Visible;
				length = Find<Label>( f, "label_TextLength" ).Text;
				return Click( f, "button_Cancel" );
			} );
			Assert.True( warned );
			Assert.StartsWith( "文字数：5000  表示可数：", length );
			Assert.NotEqual( "文字数：5000  表示可数：5000", length );
		}
	}
}
