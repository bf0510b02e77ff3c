/*
 * Holds one media entry on a screen's timeline as a Panel control, carrying its triggers, timing,
 * telop styling and player settings. GetContentObject turns the entry into a ContentObject, the
 * same shape that ContentObject.MoveToNext fills from a stage file. ShallowCopy duplicates the
 * entry. Both methods pass the parameter collection through CopyParameters, so a result never
 * shares a MediaParameters instance with this entry. Every other field is copied by plain
 * assignment.
 */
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

		/// <summary>
		/// These styling fields mirror the ContentObject fields of the same names, and
		/// GetContentObject copies them across one for one.
		/// </summary>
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

        // テロップの描画間隔の自動調整(1/60秒)
		public bool waitAuto;
        // 動画・Webのプリロード
		public bool preload;
        // Webの拡大率
		public double zoomFactor = 1.0;
        // 静止テロップの表示時間[秒] (-1は無制限、流れるテロップは0)
		public double playingDuration;
        // テロップ文字の位置
		public int left;
		public int top;
        // プレーヤー用パラメーター（無ければnull）
		public MediaParameters parameters;

		/// <summary>
		/// 計算した再生時間[秒]。未計算は -1
		/// </summary>
		public double CalculatedDuration = -1;

		/// <summary>
		/// All other fields keep their declared defaults: zoomFactor 1.0, CalculatedDuration -1,
		/// parameters null, and playingDirection Undefined, the enum's 0 value.
		/// </summary>
		public TimeLineObject()
		{
			this.selected = false;
		}

		/// <summary>
		/// 保存される値を ContentObject にして返します（fileName は uri になります）。
		/// </summary>
		public ContentObject GetContentObject()
		{
			ContentObject c = new ContentObject();
			// fileName is stored as uri, the attribute that ContentObject.Search compares against
			// an object name. localName, screenType, selected, telop and CalculatedDuration have
			// no place in the result and are dropped.
			c.uri = this.fileName;
			c.screenID = this.screenID;
			c.mediaType = this.mediaType;
			c.transInType = this.transInType;
			c.transOutType = this.transOutType;
			c.transInTime = this.transInTime;
			c.transOutTime = this.transOutTime;
			c.showTime = this.showTime;
			c.offsetX = this.offsetX;
			c.offsetY = this.offsetY;
			c.detectPlaying = this.detectPlaying;
			c.playingDirection = this.playingDirection;
			c.fontsize = this.fontsize;
			c.fgcolor = this.fgcolor;
			c.bgcolor = this.bgcolor;
			c.transparent = this.transparent;
			c.image = this.image;
			c.wait = this.wait;
			c.step = this.step;
			c.fontname = this.fontname;
			c.bold = this.bold;
			c.italic = this.italic;
			c.antialias = this.antialias;
			c.waitAuto = this.waitAuto;
			c.preload = this.preload;
			c.zoomFactor = this.zoomFactor;
			c.playingDuration = this.playingDuration;
			c.left = this.left;
			c.top = this.top;
			// Parameters go into a fresh collection, so editing the returned object's parameters
			// leaves this entry's own set untouched.
			c.parameters = CopyParameters(this.parameters);
			return c;
		}

		private static MediaParameters CopyParameters(MediaParameters src)
		{
			// A null collection stays null. ContentObject.MoveToNext uses the same rule when an
			// object element has no Param children.
			if (src == null)
				return null;
			MediaParameters p = new MediaParameters();
			src.CopyTo(p);
			return p;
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
			// Fields are copied one by one. A field added to the class must also be added here and
			// in GetContentObject, or copies will silently reset it to its default.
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
			tlo.waitAuto = this.waitAuto;
			tlo.preload = this.preload;
			tlo.zoomFactor = this.zoomFactor;
			tlo.playingDuration = this.playingDuration;
			tlo.left = this.left;
			tlo.top = this.top;
			tlo.parameters = CopyParameters(this.parameters);
			// The cached duration carries over, so the copy keeps a computed value instead of
			// falling back to -1, which marks it as not yet computed.
			tlo.CalculatedDuration = this.CalculatedDuration;

			return tlo;
		}
	}
}
