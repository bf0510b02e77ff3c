using System.Windows.Forms;

using System.Drawing.Drawing2D;
using System.Xml.XPath;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// タイムラインオブジェクトです
	/// </summary>
	public class TimeLineObject : Panel
	{
        // ファイル名
		public string fileName;
        // ファイル名(表示用))
		public string localName;
        // 選択フラグ
		public bool selected = false;
        // スクリーンタイプ
		public string screenType;
        // メディアタイプ
		public string mediaType;
        // スクリーンID
		public string screenID;

        // 開始トリガータイプ
		public string transInType;
        // 終了トリガータイプ
		public string transOutType;

        // 開始トリガーの経過時間
		public double transInTime;
        // 終了トリガーの経過時間
		public double transOutTime;

        // オブジェクトの表示時間
		public double showTime;

        // テロップ／電光掲示板オブジェクトの詳細情報。
		public TelopObject telop;

        // 動画オブジェクト再生判定フラグ
		public bool detectPlaying;

        // オブジェクトのX方向オフセット
		public int offsetX;
        // オブジェクトのY方向オフセット
		public int offsetY;

		/// <summary>
		/// マウスポインタがこのオブジェクトの上に在る場合はtrue
		/// そうでない場合はfalse
		/// </summary>
		public bool isMouseEnter = false;

        // テロップ電掲再生方向
		public Direction.Directions playingDirection;

		public float fontsize;
		public string fgcolor;
		public string bgcolor;
		public bool transparent;
		public string image;
		public int wait;
		public int step;
		public string fontname;
		public bool bold;
		public bool italic;

        // アンチエイリアス設定フラグ
		public bool antialias;

		public TimeLineObject()
		{
			this.selected = false;
		}

		/// <summary>
		/// 選択フラグを反転します
		/// </summary>
		public void toggleFlag()
		{
			// Flips the selection state.
			this.selected = this.selected ? false : true;
		}


		/// <summary>
		/// 浅いコピーを作成して返します。
		/// </summary>
		/// <returns></returns>
		public TimeLineObject ShallowCopy()
		{
			// The copy is a new Panel, so control state, isMouseEnter and the telop reference are
			// not carried over.
			TimeLineObject tlo = new TimeLineObject();
			tlo.screenID = this.screenID;
			tlo.fileName = this.fileName;
			tlo.localName = this.localName;
			tlo.selected = this.selected;
			tlo.screenType = this.screenType;
			tlo.mediaType = this.mediaType;

			tlo.transInTime = this.transInTime;
			tlo.transInType = this.transInType;
			tlo.transOutTime = this.transOutTime;
			tlo.transOutType = this.transOutType;
			// These telop settings are copied by value, so changing them on the copy does not
			// affect the original.
			tlo.transparent = this.transparent;

			tlo.showTime = this.showTime;
			tlo.detectPlaying = this.detectPlaying;

			tlo.fontname = this.fontname;
			tlo.fontsize = this.fontsize;
			tlo.antialias = this.antialias;
			tlo.fgcolor = this.fgcolor;
			tlo.bgcolor = this.bgcolor;
			tlo.image = this.image;
			tlo.wait = this.wait;
			tlo.step = this.step;
			tlo.bold = this.bold;
			tlo.italic = this.italic;
			tlo.offsetX = this.offsetX;
			tlo.offsetY = this.offsetY;
			tlo.playingDirection = this.playingDirection;

			return tlo;
		}
	}
}
