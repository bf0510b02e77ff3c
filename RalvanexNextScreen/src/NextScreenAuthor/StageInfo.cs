/*
 * Holds one stage's size, position, background and display options, keeping the actual size
 * (Width, Height) and the edit-view size (VWidth, VHeight) in step through the ratio Rait. Setting
 * either size recomputes the other, and setting Rait recomputes the view size from the actual
 * size. GetFromXml fills the values from the stage element of an XML file and reports problems in
 * message boxes. Setting BgImage loads the picture from DataDir, or draws a placeholder when
 * loading fails. ShallowCopy copies the value fields directly, so no recomputation or image
 * loading takes place.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;

using System.Drawing;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// ステージ情報
	/// </summary>
	public class StageInfo
	{
		#region フィールド

		private int width;
		private int height;
		private int x;
		private int y;
		private int vWidth;
		private int vHeight;

		private string dataDir = String.Empty;

		private bool zoomToDesktop;
		private bool screenCorrection;

		/// <summary>
		/// Ratio of the edit view to the actual screen; the constructor sets it to 1.0.
		/// </summary>
		private double rait;

        /// <summary>
        /// ステージの種類
        /// </summary>
        private StageTypes stageType;


        /// <summary>
        /// ステージの種類
        /// </summary>
        public enum StageTypes
        {
            /// <summary>
            /// 通常ステージ
            /// </summary>
            Normal,
            /// <summary>
            /// ブロードキャストレイアウト左側
            /// </summary>
            BroadCastLayout_L,
        }

		#endregion
		
		#region 外部公開プロパティ

		/// <summary>
		/// データディレクトリ情報
		/// </summary>
		public string DataDir
		{
			set { this.dataDir = value; }
			get { return this.dataDir; }
		}

		/// <summary>
		/// 実際の画面幅
		/// </summary>
		public int Width
		{
			set
			{
				this.width = value;
				// The cast truncates, e.g. width 1001 at ratio 0.5 gives a view width of 500.
				this.vWidth = (int)(this.width * this.rait);
			}
			get { return this.width; }
		}

		/// <summary>
		/// 実際の画面高さ
		/// </summary>
		public int Height
		{
			set 
			{
				this.height = value;
				this.vHeight = (int)(this.height * this.rait);
			}
			get { return this.height; }
		}

		/// <summary>
		/// 画面位置 横
		/// </summary>
		public int X
		{
			set { this.x = value; }
			get { return this.x; }
		}

		/// <summary>
		/// 画面位置 縦
		/// </summary>
		public int Y
		{
			set { this.y = value; }
			get { return this.y; }
		}

		/// <summary>
		/// 編集画面幅
		/// </summary>
		public int VWidth
		{
			set 
			{
				this.vWidth = value;
				// A view width of 0 skips the division. Round trips can lose a pixel, e.g. 1001
				// becomes 500 and then 1000 again.
				this.width = vWidth == 0 ? 0 : (int)(this.vWidth / this.rait);
			}
			get { return this.vWidth; }
		}

		/// <summary>
		/// 編集画面高さ
		/// </summary>
		public int VHeight
		{
			set 
			{
				this.vHeight = value;
				this.height = vHeight == 0 ? 0 : (int)(this.vHeight / this.rait);
			}
			get { return this.vHeight; }
		}

		/// <summary>
		/// 編集画面のサイズの度合
		/// </summary>
		public double Rait
		{
			set 
			{
				this.rait = value;
				// 編集画面のサイズは再設定
				this.Width = this.width;
				this.Height = this.height;
			}
			get { return this.rait; } 
		}

		/// <summary>
		/// 背景色
		/// </summary>
		public string BgColor
		{
			set { this.bgColor = value; }
			get { return this.bgColor; }
		}
		private string bgColor;	//背景色

		/// <summary>
		/// 背景画像
		/// </summary>
		public string BgImage
		{
			set 
			{
				this.bgImage = value;
				// 背景画像が指定されていたら、画像オブジェクトを作る
				if((!String.IsNullOrEmpty(this.bgImage)) && 
					(!String.IsNullOrEmpty(this.dataDir)))
				{
					string path = Path.Combine(this.dataDir, this.bgImage);
					if(File.Exists(path))
					{
						try
						{
							// 読み取り専用で開き、ストリームを閉じた後も使えるように複製を持つ
							using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
							using (Image fileImage = Image.FromStream(fs))
							{
								this.image = new Bitmap(fileImage);
								fs.Close();
							}
						}
						catch
						{
							// An unreadable or non-image file gets the same placeholder as a
							// missing one.
							this.SetNullImage();
						}
					}
					else
					{
						this.SetNullImage();
					}
				}
			}
			get { return this.bgImage; }
		}
		private string bgImage;		//背景画像

		/// <summary>
		/// 背景画像オブジェクト
		/// </summary>
		public Image Image
		{
			set { this.image = value; }
			get { return this.image; }
		}
		private Image image;


		/// <summary>
		/// デスクトップに合わせて拡大
		/// </summary>
		public bool ZoomToDesktop
		{
			set { this.zoomToDesktop = value; }
			get { return this.zoomToDesktop; }
		}

        /// <summary>
        /// ステージの種類
        /// </summary>
        public StageTypes StageType
        {
            set { this.stageType = value; }
            get { return this.stageType; }
        }

		/// <summary>
		/// 縦長補正情報
		/// </summary>
		public bool ScreenCoreection
		{
			set { this.screenCorrection = value; }
			get { return this.screenCorrection; }
		}

		#endregion

		#region 標準メソッド

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StageInfo()
		{
			this.rait = 1.0;
            this.stageType = StageTypes.Normal;
		}

		/// <summary>
		/// シャロ－コピーを生成する
		/// </summary>
		/// <returns></returns>
		public StageInfo ShallowCopy()
		{
			// Fields are assigned directly, bypassing the setters. dataDir and image are not
			// copied, so the copy's Image is null until set.
			StageInfo si = new StageInfo();
			si.bgColor = this.bgColor;
			si.bgImage = this.bgImage;
			si.width = this.width;
			si.height = this.height;
			si.x = this.x;
			si.y = this.y;
			si.vWidth = this.vWidth;
			si.vHeight = this.vHeight;
			si.zoomToDesktop = this.zoomToDesktop;
			si.rait = this.rait;
            si.stageType = this.stageType;
            si.screenCorrection = screenCorrection;
			return si;
		}

		#endregion

		#region その他メソッド

		/// <summary>
		/// XMLファイルから補足設定のステージ情報を取得し、内部変数に設定する。
		/// </summary>
		/// <param name="fineName">対象ファイルパス</param>
		public void GetFromXml( string fineName ) {
			bool exist = false;

			// XML
			XmlDocument doc = new XmlDocument();

			// ファイル読込
			try
			{
				// A load failure shows a message and returns with all fields unchanged.
				doc.Load(fineName);
			}
			catch
			{
				MessageBox.Show("ステージファイルを読めません。", "エラー", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			XPathNavigator nav = doc.CreateNavigator();

			// Navigat document content
			nav.MoveToFirstChild();
			// find "NextScreen"
			exist = false;

			do {
				if( nav.Name == "NextScreen" ) {
					exist = true;
					break;
				}
			}while( nav.MoveToNext() );


			// error process
			if( exist == false ) 
            {
				MessageBox.Show("ステージファイルが不正です。(001)", "エラー", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Navigat NextScreen content
			nav.MoveToFirstChild();
			// find "stage"
			exist = false;
			do {
				if( nav.Name == "stage" ) {
					exist = true;
					break;
				}
			}while( nav.MoveToNext() );

			if( exist == false ) {
				MessageBox.Show("ステージファイルが不正です。(001)", "エラー", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// get stage info 
			StageTypes stageTypeTemp;
			// A missing or unknown type gives Normal. Enum.TryParse matches names case-sensitively
			// and also accepts numeric strings.
			this.StageType		= Enum.TryParse(nav.GetAttribute("type", ""), out stageTypeTemp) ? stageTypeTemp : StageTypes.Normal;
			this.BgColor		= nav.GetAttribute("bgcolor", "");
			this.BgImage		= nav.GetAttribute("bgimage", "");
			// width and height are required. A missing attribute reads as an empty string and
			// int.Parse throws, which is not caught here, and the fields set above keep their new
			// values. The setters also rebuild the view size with the current Rait.
			this.Width			= int.Parse(nav.GetAttribute("width", ""));
			this.Height			= int.Parse(nav.GetAttribute("height", ""));
			// 横位置と縦位置は初期号に設定しない
			int intTemp;
			this.X				= int.TryParse(nav.GetAttribute("x-position", ""), out intTemp) ? intTemp : 0;
			this.Y				= int.TryParse(nav.GetAttribute("y-position", ""), out intTemp) ? intTemp : 0;
			// Only the exact lowercase string true turns these options on.
			this.ZoomToDesktop	= nav.GetAttribute("zoom-to-desktop", "") == "true" ? true : false;
			this.ScreenCoreection	= nav.GetAttribute("screenCorrection", "") == "true" ? true : false;
		}

		private void SetNullImage()
		{
			// Draws a 640 by 400 pale box with an orange-red border and both diagonals, used as
			// the placeholder for an image that is missing or unreadable.
			Bitmap bitmap = new Bitmap(640, 400);
			Graphics g = Graphics.FromImage(bitmap);
				
			System.Drawing.Brush b;
			b = new SolidBrush(System.Drawing.Color.AliceBlue);

			g.FillRectangle( b, new Rectangle(0, 0, bitmap.Width, bitmap.Height) );
			System.Drawing.Pen p = new Pen(System.Drawing.Color.OrangeRed, 5.0f);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// Insetting by 2 and shrinking by 5 keeps the 5-pixel pen inside the bitmap.
			g.DrawRectangle(p, new Rectangle(2, 2, bitmap.Width - 5, bitmap.Height - 5));
			g.DrawLine(p, 0, 0, bitmap.Width, bitmap.Height);
			g.DrawLine(p, 0, bitmap.Height, bitmap.Width, 0);
			this.image = bitmap;

			p.Dispose();
			b.Dispose();
			g.Dispose();
		}

		#endregion
	}
}
