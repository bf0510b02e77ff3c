using System;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// コンテンツの保存される値です。コピー／貼り付けではこの型の一覧をクリップボードに置きます。
	/// </summary>
	[Serializable]
	public class ContentObjectBase
	{
        /// <summary>
        /// オブジェクトURI
        /// </summary>
		public string uri;

        /// <summary>
        /// ScreenID
        /// </summary>
		public string screenID;

        /// <summary>
        /// メディアタイプ
        /// </summary>
		public string mediaType;

        /// <summary>
        /// 開始トリガー
        /// </summary>
		public string transInType;

        /// <summary>
        /// 終了トリガー 
        /// </summary>
		public string transOutType;

        /// <summary>
        /// 開始トリガー経過時間
        /// </summary>
		public double transInTime;

        /// <summary>
        /// 終了トリガー経過時間
        /// </summary>
		public double transOutTime;

        /// <summary>
        /// オブジェクトの表示時間
        /// </summary>
		public double showTime;

        /// <summary>
        /// オブジェクトのX方向オフセット
        /// </summary>
		public int offsetX;

        /// <summary>
        /// オブジェクトのY方向オフセット
        /// </summary>
		public int offsetY;

        /// <summary>
        /// 動画オブジェクト再生判定フラグ
        /// </summary>
		public bool detectPlaying;

        /// <summary>
        /// テロップ電掲再生方向
        /// </summary>
		public Direction.Directions playingDirection;


        /// <summary>
        /// フォントサイズ
        /// </summary>
		public float fontsize;

        /// <summary>
        /// テロップ文字（前景）色
        /// </summary>
		public string fgcolor;

        /// <summary>
        /// テロップ文字（背景）色
        /// </summary>
		public string bgcolor;

        /// <summary>
        /// 文字の背景透過フラグ
        /// </summary>
		public bool transparent;
		public string image;

        /// <summary>
        /// 1文字描画する間隔[ミリ秒]
        /// </summary>
		public int wait;

        /// <summary>
        /// 一度に描画する幅[ピクセル]。
        /// </summary>
		public int step;

        /// <summary>
        /// 文字スタイル
        /// </summary>
		public string fontname;

        /// <summary>
        /// 文字スタイル用フラグ
        /// </summary>
		public bool bold;

        /// <summary>
        /// 文字スタイル用フラグ
        /// </summary>
		public bool italic;

        /// <summary>
        /// テロップ描画アンチエイリアスフラグ
        /// </summary>
		public bool antialias;

        /// <summary>
        /// テロップの描画間隔を自動調整する(1/60秒)
        /// </summary>
		public bool waitAuto;

        /// <summary>
        /// 動画・Webのプリロード
        /// </summary>
		public bool preload;

        /// <summary>
        /// Webの拡大率
        /// </summary>
		public double zoomFactor;

        /// <summary>
        /// 静止テロップの表示時間[秒] (-1は無制限)
        /// </summary>
		public double playingDuration;

        /// <summary>
        /// テロップ文字の位置
        /// </summary>
		public int left;
		public int top;

        /// <summary>
        /// プレーヤー用パラメーター（無ければnull）
        /// </summary>
		public MediaParameters parameters;

		public ContentObjectBase()
		{
			this.transInType = "";
			this.transOutType = "";
			this.transInTime = 0.0;
			this.transOutTime = 0.0;
			this.showTime = 10.0;
			this.fontsize = 32;
			this.fgcolor = "#FFFFFF";
			this.bgcolor = "#000000";
			this.transparent = false;
			this.image = string.Empty;
			// Constructor defaults (wait 16, showTime 10) differ from the values MoveToNext uses
			// for missing attributes (wait 17, showTime 5).
			this.wait = 16;
			this.step = 2;
			this.fontname = "MS UI Gothic";
			this.bold = false;
			this.italic = false;
			this.antialias = true;
			this.zoomFactor = 1.0;
		}

		/// <summary>
		/// 保存される値を渡されたオブジェクトへ複製します。パラメーターは複製します。
		/// </summary>
		protected internal void CopyBaseTo(ContentObjectBase dest)
		{
			dest.uri = this.uri;
			dest.screenID = this.screenID;
			dest.mediaType = this.mediaType;
			dest.transInType = this.transInType;
			dest.transOutType = this.transOutType;
			dest.transInTime = this.transInTime;
			dest.transOutTime = this.transOutTime;
			dest.showTime = this.showTime;
			dest.offsetX = this.offsetX;
			dest.offsetY = this.offsetY;
			dest.detectPlaying = this.detectPlaying;
			dest.playingDirection = this.playingDirection;
			dest.fontsize = this.fontsize;
			dest.fgcolor = this.fgcolor;
			dest.bgcolor = this.bgcolor;
			dest.transparent = this.transparent;
			dest.image = this.image;
			dest.wait = this.wait;
			dest.step = this.step;
			dest.fontname = this.fontname;
			dest.bold = this.bold;
			dest.italic = this.italic;
			dest.antialias = this.antialias;
			dest.waitAuto = this.waitAuto;
			dest.preload = this.preload;
			dest.zoomFactor = this.zoomFactor;
			dest.playingDuration = this.playingDuration;
			dest.left = this.left;
			dest.top = this.top;
			dest.parameters = null;
			if (this.parameters != null)
			{
				dest.parameters = new MediaParameters();
				this.parameters.CopyTo(dest.parameters);
			}
		}

		/// <summary>
		/// ContentObjectBase 型そのものの複製を返します（クリップボード用）。
		/// </summary>
		public ContentObjectBase CopyBaseObject()
		{
			ContentObjectBase b = new ContentObjectBase();
			this.CopyBaseTo(b);
			return b;
		}
	}
}
