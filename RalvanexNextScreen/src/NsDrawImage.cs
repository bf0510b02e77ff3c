/*
 * Draws one still image onto a caller's Graphics in up to three phases: an optional in-transition
 * from a start image to the main image, the main image held and repainted, and an optional
 * out-transition to an end image. An Init overload or matching constructor loads or takes the
 * images, resizes them to the destination rectangle, builds the two EffectImage objects and sets
 * initializeFlag. The caller then calls DoDraw repeatedly, and each call draws one frame until it
 * returns false. Frames go either straight to the target or through an off-screen bitmap copied
 * with BitBlt. Dispose releases the images, the effects and the target Graphics.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;


using Ralvanex.NextScreen;
using Ralvanex.Utilites;

namespace Ralvanex.NextScreen
{
	public class NsDrawImage : IDisposable
	{
		/// <summary>
		/// Each value selects an EffectImage mode and direction in Constractor1; none, or a
		/// duration of zero or less, skips the in phase.
		/// </summary>
		public enum TransInTypes
		{
			fade = 0,
			blindUp = 1,
			blindDown = 2,
			coverLeftToRight = 3,
			none = 9999,
		}

		public enum TransOutTypes
		{
			fade = 0,
			blindUp = 1,
			blindDown = 2,
			coverLeftToRight = 3,
			none = 9999,
		}

		/// <summary>
		/// Milliseconds between repaints of the main image when DoDraw is not forced.
		/// </summary>
		private const int DefaultDrawTimerWaitTick = 100;	// 静止画単価描画周期
		/// <summary>
		/// GetImageFromFile tries a file at most this many times and sleeps RetrySleep milliseconds
		/// after each failure, the last one included, so an unreadable file costs about 1.5
		/// seconds.
		/// </summary>
		private const int RetryCount = 3;		// リトライする回数
		private const int RetrySleep = 500;		// リトライまで待つ時間

		// 画像
		private Image inImage;
		private Image mainImage;
		private Image outImage;
		/// <summary>
		/// Both types also serve as state: DoDraw sets transInType to none once the in effect ends,
		/// so later calls go straight to the main phase.
		/// </summary>
		private TransInTypes transInType;
		private TransOutTypes transOutType;

		//描画エフェクトのdouble型の秒数。主に静止画用。
		private double inDuration;
		/// <summary>
		/// Durations are in seconds; DoDraw multiplies them by 1000 for the millisecond timers.
		/// </summary>
		private double mainDuration;
		private double outDuration;

		/// <summary>
		/// Purge disposes this Graphics, so the caller must not use it after Dispose.
		/// </summary>
		private Graphics destGraphics;

		//描画エリアを指定以下同様。主に動画用
		private Rectangle destRect;

		// BitBltによる描画を行う
		private bool useBitBltFlag;

		// BitBltの時に透明部分を黒く塗り、描画毎の黒四角を描画する時間を短縮するために
		// 一枚の画像にいったん描画しておく用のビットマップ
		private Bitmap offScreenBmp;

		// 描画エフェクト部分１
		private EffectImage inEffectImage;

		// 描画エフェクト部分２
		private EffectImage outEffectImage;

		// 描画処理の状態
		private bool processStatusFlag;

		// 初期化状態
		private bool initializeFlag;

		// 静止画用タイマー
		private TimerWait mainImageTimer;

		// 静止画描画用タイマー
		private TimerWait mainImageDrawTimer;

		// 初回処理か
		private bool firstProccessFlag;

		/// <summary>
		/// Each load failure appends its message and nothing clears it, so the text gathers every
		/// failure since construction.
		/// </summary>
		private string errorMessage;

		private NsLog log;

		// 経過時間測定用
		private int initTick;

		/// <summary>
		/// True while the main-image countdown runs; before any successful Init the timer is null,
		/// and the catch turns that into false.
		/// </summary>
		public bool MainImageStatus
		{
			get
			{
				bool result = false;
				try
				{
					result = this.mainImageTimer.IsWaitting();
				}
				catch
				{
					result = false;
				}

				return result;
			}
		}

		/// <summary>
		/// True while DoDraw is inside a phase; false after Init and once DoDraw has finished every
		/// phase.
		/// </summary>
		public bool ProccessStatus
		{
			get {return this.processStatusFlag;}
		}

		public bool InitializeStatus
		{
			get {return this.initializeFlag;}
		}

		/// <summary>
		/// 描画時にBitBltを使うかどうか。
		/// BlitBltを使う場合;
		/// 黒四角を描く時間が解消される。
		/// 描画がチラつかないため、ぎりぎりの速度でとんとん動画の場合や、奥からスライドインするエフェクトの場合に"必ず使うこと"
		/// 処理速度が幾分か遅くなる。
		/// ロジック：
		/// オフスクリーンに画像を描き、オフスクリーンDCを描画対象のDCにBitBltする。
		/// </summary>
		public bool UseBitBlt
		{
			// Takes effect on the next DrawImage; the off-screen buffer exists after any
			// successful Init whether or not this flag is set.
			set{this.useBitBltFlag = value;}
			get{return this.useBitBltFlag;}
		}

		public string ErrorMessage
		{
			get	{return this.errorMessage;}
		}

		/// <summary>
		/// DoDraw holds this lock for a whole frame so two threads cannot draw at once; Init and
		/// Dispose do not take it.
		/// </summary>
		private object drawLock = new object();
		//#################################### コンストラクタ ###################################

		///<summary>
		///<para>コンストラクタ</para>
		///<para></para>
		///<para>後からInitメソッドで初期化する場合に用いるコンストラクタです。</para>
		///<para></para>
		///<para>デストラクタは無いのでDisposeメソッドを必ず呼んでください。</para>
		///</summary>
		///<param name="log">ログ出力先</param>
		public NsDrawImage(NsLog log)
		{
			// Only this constructor sets the log; objects built by the other constructors log
			// nothing.
			this.log = log;
		}

		///<summary>
		///<para>表示エフェクトとして使う画像を録画しない場合に呼ぶinit。</para>
		///<para></para>
		///<para>デストラクタは無いのでDisposeメソッドを必ず呼んでください。</para>
		///</summary>
		///<param name="inImagePath">
		///表示時エフェクトに使う画像のフルパス。
		///表示時エフェクト名を指定しないか、持続時間が無い場合は空文字を入れる。
		///</param>
		///<param name="mainImagePath">
		///静止画のフルパス。動画の場合は終了画像。
		///</param>
		///<param name="outImagePath">
		///終了時エフェクトに使う画像のフルパス。
		///表示時終了名を指定しないか、持続時間が無い場合は空文字を入れる。
		///</param>
		///<param name="transInType">
		///表示時エフェクト。
		///エフェクトの種類ではなく動画効果の種類を引数に入れること
		///</param>
		///<param name="transOutType">
		///終了時エフェクト。
		///表示時エフェクトと同様
		///</param>
		///<param name="inDuration">表示時エフェクトとしての描画秒数</param>
		///<param name="mainDuration">静止画としての描画秒数</param>
		///<param name="outDuration">終了時エフェクトとしての描画秒数</param>
		///<param name="destGraphics">描画対象のGraphics</param>
		///<param name="destRect">描画対象のDest矩形</param>
		public NsDrawImage(string inImagePath, string mainImagePath, string outImagePath, TransInTypes transInType, TransOutTypes transOutType, double inDuration, double mainDuration, double outDuration, Graphics destGraphics, Rectangle destRect)
		{
			Init(inImagePath, mainImagePath, outImagePath, transInType, transOutType, inDuration, mainDuration, outDuration, destGraphics, destRect);
		}

		///<summary>
		///<para>表示エフェクトとして使う画像を録画しない場合に呼ぶinit。</para>
		///<para></para>
		///<para>デストラクタは無いのでDisposeメソッドを必ず呼んでください。</para>
		///</summary>
		///<param name="inImagePath">
		///表示時エフェクトに使う画像のフルパス。
		///表示時エフェクト名を指定しないか、持続時間が無い場合は空文字を入れる。
		///</param>
		///<param name="mainImagePath">
		///静止画のフルパス。動画の場合は終了画像。
		///</param>
		///<param name="outImagePath">
		///終了時エフェクトに使う画像のフルパス。
		///表示時終了名を指定しないか、持続時間が無い場合は空文字を入れる。
		///</param>
		///<param name="transInType">
		///表示時エフェクト。
		///エフェクトの種類ではなく動画効果の種類を引数に入れること
		///</param>
		///<param name="transOutType">
		///終了時エフェクト。
		///表示時エフェクトと同様
		///</param>
		///<param name="inDuration">表示時エフェクトとしての描画秒数</param>
		///<param name="mainDuration">静止画としての描画秒数</param>
		///<param name="outDuration">終了時エフェクトとしての描画秒数</param>
		///<param name="destGraphics">描画対象のGraphics</param>
		///<param name="destRect">描画対象のDest矩形</param>
		public void Init(string inImagePath, string mainImagePath, string outImagePath, TransInTypes transInType, TransOutTypes transOutType, double inDuration, double mainDuration, double outDuration, Graphics destGraphics, Rectangle destRect)
		{
			// initTick is taken before loading, so the load time counts against the main duration
			// worked out in DoDraw.
			initTick = Environment.TickCount;
			processStatusFlag = false;
			// This image is resized here and again in Constractor1, so it is drawn into the target
			// size twice; the copies loaded here are disposed once Constractor1 has made its own.
			this.mainImage = GetImageFromFile(mainImagePath, destRect);
			// GetImageFromFile falls back to an error image, so null here means that fallback
			// failed too.
			if(this.mainImage == null)
			{
				initializeFlag = false;
				if(log != null)
				{
					log.Write(NsLog.Types.Error, "画像の取得に失敗しました。mainImagePath:" + mainImagePath);
				}
				return;
			}

			// An empty path loads nothing; Constractor1 then puts a black 320 by 240 bitmap in its
			// place.
			if(inImagePath == "")
			{
				this.inImage = null;
			}
			else
			{
				this.inImage = GetImageFromFile(inImagePath, destRect);
			}

			if(outImagePath == "")
			{
				this.outImage = null;
			}
			else
			{
				this.outImage = GetImageFromFile(outImagePath, destRect);
			}
			// Constractor1 replaces the fields with resized copies. Each loaded image the fields
			// no longer point to is disposed, while one kept because ResizeImage failed and
			// returned it unchanged stays alive.
			Image[] loadedImages = new Image[] {inImage, mainImage, outImage};
			Constractor1(inImage, mainImage, outImage, transInType, transOutType, inDuration, mainDuration, outDuration, destGraphics, destRect);
			foreach(Image loadedImage in loadedImages)
			{
				if(loadedImage != null && loadedImage != this.inImage && loadedImage != this.mainImage && loadedImage != this.outImage)
				{
					loadedImage.Dispose();
				}
			}
		}

		///<summary>
		///<para>録画したエフェクト画像を使う時に呼ぶコンストラクタ。</para>
		///<para></para>
		///<para>デストラクタは無いのでDisposeメソッドを必ず呼んでください。</para>
		///</summary>
		///<param name="inImage">
		///表示時エフェクトに使う画像。
		///表示時エフェクト名を指定しないか、持続時間が無い場合はnullを入れる。
		///</param>
		///<param name="mainImage">
		///静止画のフルパス。動画の場合は終了画像。
		///</param>
		///<param name="outImage">
		///終了時エフェクトに使う画像。
		///終了時終了名を指定しないか、持続時間が無い場合はnullを入れる。
		///</param>
		///<param name="transInType">
		///表示時エフェクト。
		///エフェクトの種類ではなく動画効果の種類を引数に入れること
		///</param>
		///<param name="transOutType">
		///終了時エフェクト。
		///表示時エフェクトと同様
		///</param>
		///<param name="inDuration">表示時エフェクトとしての描画秒数</param>
		///<param name="mainDuration">静止画としての描画秒数</param>
		///<param name="outDuration">終了時エフェクトとしての描画秒数</param>
		///<param name="destGraphics">描画対象のGraphics</param>
		///<param name="destRect">描画対象のDest矩形</param>
		public NsDrawImage(Image inImage, Image mainImage, Image outImage, TransInTypes transInType, TransOutTypes transOutType, double inDuration, double mainDuration, double outDuration, Graphics destGraphics, Rectangle destRect)
		{
			Init(inImage, mainImage, outImage, transInType, transOutType, inDuration, mainDuration, outDuration, destGraphics, destRect);
		}

		///<summary>
		///<para>録画したエフェクト画像を使う時に呼ぶinit。</para>
		///<para></para>
		///<para>デストラクタは無いのでDisposeメソッドを必ず呼んでください。</para>
		///</summary>
		///<param name="inImage">
		///表示時エフェクトに使う画像。
		///表示時エフェクト名を指定しないか、持続時間が無い場合はnullを入れる。
		///</param>
		///<param name="mainImage">
		///静止画のフルパス。動画の場合は終了画像。
		///</param>
		///<param name="outImage">
		///終了時エフェクトに使う画像。
		///終了時終了名を指定しないか、持続時間が無い場合はnullを入れる。
		///</param>
		///<param name="transInType">
		///表示時エフェクト。
		///エフェクトの種類ではなく動画効果の種類を引数に入れること
		///</param>
		///<param name="transOutType">
		///終了時エフェクト。
		///表示時エフェクトと同様
		///</param>
		///<param name="inDuration">表示時エフェクトとしての描画秒数</param>
		///<param name="mainDuration">静止画としての描画秒数</param>
		///<param name="outDuration">終了時エフェクトとしての描画秒数</param>
		///<param name="destGraphics">描画対象のGraphics</param>
		///<param name="destRect">描画対象のDest矩形</param>
		public void Init(Image inImage, Image mainImage, Image outImage, TransInTypes transInType, TransOutTypes transOutType, double inDuration, double mainDuration, double outDuration, Graphics destGraphics, Rectangle destRect)
		{
			// The caller's images are resized into new bitmaps and are not disposed here, so the
			// caller still owns them; if resizing fails, a field keeps the caller's image and
			// Dispose releases it.
			initTick = Environment.TickCount;
			processStatusFlag = false;
			if(mainImage == null)
			{
				initializeFlag = false;
				return;
			}
			Constractor1(inImage, mainImage, outImage, transInType, transOutType, inDuration, mainDuration, outDuration, destGraphics, destRect);
		}

		/// <summary>
		/// Shared tail of the two three-phase Init overloads: it resizes the images, fills in
		/// missing start and end images, configures both effects and resets the timers. Resizing a
		/// null image yields null, which is how a missing in or out image reaches the black-bitmap
		/// steps.
		/// </summary>
		public void Constractor1(Image inImage, Image mainImage, Image outImage, TransInTypes transInType, TransOutTypes transOutType, double inDuration, double mainDuration, double outDuration, Graphics destGraphics, Rectangle destRect)
		{
			this.processStatusFlag = false;

			// ResizeImage returns null only for a null input, so this check catches a null
			// mainImage even when Constractor1 is called directly.
			this.mainImage = ResizeImage(mainImage, destRect);
			if(this.mainImage == null)
			{
				this.initializeFlag = false;
				return;
			}

			this.inImage  = ResizeImage(inImage, destRect);
			this.outImage = ResizeImage(outImage, destRect);
			this.transInType = transInType;
			this.transOutType = transOutType;
			this.inDuration = inDuration;
			this.mainDuration = mainDuration;
			this.outDuration = outDuration;
			this.destGraphics = destGraphics;
			this.destRect = destRect;

			// 描画エフェクト部分初期化
			this.inEffectImage = new EffectImage();
			if(this.inImage == null)
			{
				// A missing start image is replaced by a black 320 by 240 bitmap, so the in effect
				// always has two images to work between.
				Image tmpBk = new Bitmap(320, 240);
				Brush brush = new System.Drawing.SolidBrush(Color.Black);
				Graphics graphics = Graphics.FromImage(tmpBk);
				graphics.FillRectangle(brush, 0, 0, 320, 240);
				this.inImage = tmpBk;
				graphics.Dispose();
			}
			this.inEffectImage.ImageStart = this.inImage;
			this.inEffectImage.ImageEnd = this.mainImage;
			this.inEffectImage.DestRect = this.destRect;
			// A duration of zero or less forces none, whose default case sets the Null mode and a
			// zero duration.
			if(this.inDuration <= 0)
			{
				this.transInType = NsDrawImage.TransInTypes.none;
			}
			switch(this.transInType)
			{
				case NsDrawImage.TransInTypes.fade:
					this.inEffectImage.EffectMode = EffectImage.EffectModes.Fade;
					this.inEffectImage.Direction = EffectImage.Directions.In;
					break;
				case NsDrawImage.TransInTypes.blindUp:
					this.inEffectImage.EffectMode = EffectImage.EffectModes.Blinds;
					this.inEffectImage.Direction = EffectImage.Directions.Up;
					break;
				case NsDrawImage.TransInTypes.blindDown:
					this.inEffectImage.EffectMode = EffectImage.EffectModes.Blinds;
					this.inEffectImage.Direction = EffectImage.Directions.Down;
					break;
				case NsDrawImage.TransInTypes.coverLeftToRight:
					this.inEffectImage.EffectMode = EffectImage.EffectModes.Cover;
					this.inEffectImage.Direction = EffectImage.Directions.Right;
					break;
				default:
					this.inEffectImage.EffectMode = EffectImage.EffectModes.Null;
					this.inDuration = 0;
					break;
			}
			this.inEffectImage.Duration = this.inDuration;

			// 描画エフェクト部分初期化
			this.outEffectImage = new EffectImage();
			if(this.outImage == null)
			{
				Image tmpBk = new Bitmap(320, 240);
				Brush brush = new System.Drawing.SolidBrush(Color.Black);
				Graphics graphics = Graphics.FromImage(tmpBk);
				graphics.FillRectangle(brush, 0, 0, 320, 240);
				this.outImage = tmpBk;
				graphics.Dispose();
			}
			// The out effect runs from the main image to the end image, the reverse of the in
			// effect's start-to-main order.
			this.outEffectImage.ImageStart = this.mainImage;
			this.outEffectImage.ImageEnd = this.outImage;
			this.outEffectImage.DestRect = this.destRect;
			if(this.outDuration <= 0)
			{
				this.transOutType = NsDrawImage.TransOutTypes.none;
			}
			switch(this.transOutType)
			{
				case NsDrawImage.TransOutTypes.fade:
					this.outEffectImage.EffectMode = EffectImage.EffectModes.Fade;
					this.outEffectImage.Direction = EffectImage.Directions.Out;
					break;
				case NsDrawImage.TransOutTypes.blindUp:
					this.outEffectImage.EffectMode = EffectImage.EffectModes.Blinds;
					this.outEffectImage.Direction = EffectImage.Directions.Up;
					break;
				case NsDrawImage.TransOutTypes.blindDown:
					this.outEffectImage.EffectMode = EffectImage.EffectModes.Blinds;
					this.outEffectImage.Direction = EffectImage.Directions.Down;
					break;
				default:
					this.outEffectImage.EffectMode = EffectImage.EffectModes.Null;
					this.outDuration = 0;
					break;
			}
			this.outEffectImage.Duration = this.outDuration;

			// 静止画タイマー初期化
			this.initializeFlag = true;
			// firstProccessFlag and a fresh timer make the next DoDraw that reaches the main phase
			// start its timing from scratch; the off-screen buffer is then made if it does not
			// exist yet.
			this.processStatusFlag = false;
			this.firstProccessFlag = true;
			this.mainImageTimer = new TimerWait();

			// 出力バッファ初期化
			this.InitillizeBitBlt();
		}

		//##################################### コンストラクタ その２ #############################

		///<summary>
		///コンストラクタ
		///
		///javascriptから画像を表示する時に用いるコンストラクタです。
		///
		///デストラクタは無いのでDisposeメソッドを必ず呼んでください。
		///</summary>
		///<param name="mainImagePath">
		///<para>静止画のフルパス。</para>
		///</param>
		///<param name="mainDuration">
		///<para>静止画としての描画秒数</para>
		///</param>
		///<param name="destGraphics">
		///<para>描画対象のGraphics</para>
		///</param>
		///<param name="destRect">
		///<para>描画対象のDest矩形</para>
		///</param>
		public NsDrawImage(string mainImagePath, double mainDuration, Graphics destGraphics, Rectangle destRect)
		{
			Init(mainImagePath, mainDuration, destGraphics, destRect);
		}

		///<summary>
		///<para>コンストラクタ</para>
		///<para></para>
		///<para>javascriptから画像を表示する時に用いるコンストラクタです。</para>
		///<para></para>
		///<para>デストラクタは無いのでDisposeメソッドを必ず呼んでください。</para>
		///</summary>
		///<param name="mainImagePath">
		///静止画のフルパス。
		///</param>
		///<param name="mainDuration">
		///静止画としての描画秒数
		///</param>
		///<param name="destGraphics">
		///描画対象のGraphics
		///</param>
		///<param name="destRect">
		///描画対象のDest矩形
		///</param>
		public void Init(string mainImagePath, double mainDuration, Graphics destGraphics, Rectangle destRect)
		{
			// Constractor2 resizes the already resized image again; the loaded copy is disposed
			// unless ResizeImage returned it unchanged and the field now holds it.
			initTick = Environment.TickCount;
			processStatusFlag = false;
			Image mainImage = GetImageFromFile(mainImagePath, destRect);
			if(mainImage == null)
			{
				initializeFlag = false;
				return;
			}
			Constractor2(mainImage, mainDuration, destGraphics, destRect);
			if(this.mainImage != mainImage)
			{
				mainImage.Dispose();
			}
		}

		///<summary>
		///<para>コンストラクタ</para>
		///<para></para>
		///<para>javascriptから画像を表示する時に用いるコンストラクタです。</para>
		///<para></para>
		///<para>デストラクタは無いのでDisposeメソッドを必ず呼んでください。</para>
		///</summary>
		///<param name="mainImage">
		///静止画。
		///</param>
		///<param name="mainDuration">
		///静止画としての描画秒数
		///</param>
		///<param name="destGraphics">
		///描画対象のGraphics
		///</param>
		///<param name="destRect">
		///描画対象のDest矩形
		///</param>
		public NsDrawImage(Image mainImage, double mainDuration, Graphics destGraphics, Rectangle destRect)
		{
			Init(mainImage, mainDuration, destGraphics, destRect);
		}

		///<summary>
		///<para>コンストラクタ</para>
		///<para></para>
		///<para>javascriptから画像を表示する時に用いるコンストラクタです。</para>
		///<para></para>
		///<para>デストラクタは無いのでDisposeメソッドを必ず呼んでください。</para>
		///</summary>
		///<param name="mainImage">
		///静止画。
		///</param>
		///<param name="mainDuration">
		///静止画としての描画秒数
		///</param>
		///<param name="destGraphics">
		///描画対象のGraphics
		///</param>
		///<param name="destRect">
		///描画対象のDest矩形
		///</param>
		public void Init(Image mainImage, double mainDuration, Graphics destGraphics, Rectangle destRect)
		{
			// The caller's image is copied by the resize and stays owned by the caller unless
			// resizing fails.
			initTick = Environment.TickCount;
			processStatusFlag = false;
			if(mainImage == null)
			{
				initializeFlag = false;
				return;
			}
			Constractor2(mainImage, mainDuration, destGraphics, destRect);
		}

		// コンストラクタその２
		private void Constractor2(Image mainImage, double mainDuration, Graphics destGraphics, Rectangle destRect)
		{
			// Single-image setup: both transitions are none and their durations zero, so DoDraw
			// never reaches the effect objects, which this path does not build.
			this.processStatusFlag = false;

			this.mainImage = ResizeImage(mainImage, destRect);
			if(this.mainImage == null)
			{
				this.initializeFlag = false;
				return;
			}
			this.destGraphics = destGraphics;
			this.destRect = destRect;
			this.mainDuration = mainDuration;
			this.transInType = NsDrawImage.TransInTypes.none;
			this.transOutType = NsDrawImage.TransOutTypes.none;
			this.inDuration = 0;
			this.outDuration = 0;

			// 静止画タイマー初期化
			this.initializeFlag = true;
			this.processStatusFlag = false;
			this.firstProccessFlag = true;
			this.mainImageTimer = new TimerWait();

			// 出力バッファ初期化
			this.InitillizeBitBlt();
		}
		///<summary>
		///オフスクリーンバッファを初期化する。再描画に必ず呼ぶ
		///</summary>
		private void InitillizeBitBlt()
		{
			// The buffer is made only when none exists, so it keeps the rectangle size of the
			// first successful Init on this object.
			if(this.offScreenBmp == null)
			{
				this.offScreenBmp = new Bitmap(this.destRect.Width, this.destRect.Height);
			}
		}
		private void DrawByBitBlt()
		{
			// The target DC is held only for the copy and is released before the memory DC is
			// cleaned up, because GDI+ calls on destGraphics fail while its HDC is taken.
			IntPtr targetDC = this.destGraphics.GetHdc();
			IntPtr memoryDC = WinGDI.CreateCompatibleDC(targetDC);
			// GetHbitmap makes a new GDI bitmap from the off-screen buffer on every frame; it is
			// deleted at the end of this method.
			IntPtr hBmp = this.offScreenBmp.GetHbitmap();
			IntPtr oldBmp = WinGDI.SelectObject(memoryDC,hBmp);
			WinGDI.BitBlt(targetDC, this.destRect.X, this.destRect.Y, this.destRect.Width, this.destRect.Height, memoryDC, 0, 0, WinGDI.SRCCOPY);
			this.destGraphics.ReleaseHdc(targetDC);

			// 選択中のビットマップは削除できないので、元のオブジェクトに戻してから削除する
			WinGDI.SelectObject(memoryDC, oldBmp);
			WinGDI.DeleteObject(hBmp);
			WinGDI.DeleteDC(memoryDC);
		}

		///<summary>
		///<para>静止画、エフェクトを実際に描画する。</para>
		///</summary>
		///<param name="force">ture:強制描画</param>
		///<returns>
		///<para>true : OK。</para>
		///<para>false : NG。</para>
		///<para>再描画をする場合はperformLayoutメソッドを呼ぶこと</para>
		///</returns>
		///NsEpgViewerの場合は再描画処理を入れないこと
		///IMEを最初に押した段階で自プロセスのActiveがfalseになるので再描画処理で処理が帰ってこなくなる
		public bool DoDraw(bool force)
		{
			// Returns false at once when Init failed; otherwise each call draws at most one frame
			// and returns true while a phase is still running, and the first false means all
			// phases are done.
			if(this.initializeFlag == false)
			{
				return false;
			}

			bool ret;
			int tickSpan;
			lock(this.drawLock)
			{
				// 開始エフェクト処理
				if(this.transInType != NsDrawImage.TransInTypes.none)
				{
					this.processStatusFlag = true;
					// While DoEffect returns true, its CurrntImage is drawn as this frame. On its
					// first false the in phase is switched off, and the same call goes on to start
					// the main phase.
					ret = this.inEffectImage.DoEffect();
					if(ret == true)
					{
						DrawImage(this.inEffectImage.CurrntImage, "表示開始時のエフェクト描画");
						return true;
					}
					this.transInType = NsDrawImage.TransInTypes.none;
				}

				// 静止画開始時
				if(firstProccessFlag == true)
				{
					// 経過時間の取得
					tickSpan = Environment.TickCount - this.initTick;
					// 静止画表示秒数を引く（エフェクト秒数がその後ろにくっつく）
					this.mainImageTimer.WaitTick = ((int)(this.mainDuration * 1000.0 - this.outDuration * 1000.0)) - tickSpan;
					// With mainDuration 10 s, outDuration 2 s and 300 ms spent since Init,
					// including any in effect, the wait just set is 10000 − 2000 − 300 = 7700 ms.
					// Main phase plus out effect therefore fill the main duration.
					this.firstProccessFlag = false;
					this.processStatusFlag = true;
					DrawImage(this.mainImage, "静止画表示開始時のエフェクト描画");
					// 次回の描画目標待ち時間　通常処理に任せる
					this.mainImageDrawTimer = new TimerWait();
					this.mainImageDrawTimer.WaitTick = NsDrawImage.DefaultDrawTimerWaitTick;
					return true;
				}

				// 静止画継続処理
				else if(this.mainImageTimer.IsWaitting() == true)
				{
					// Forced calls repaint every time; otherwise the main image is repainted only
					// when the 100 ms draw timer has run out, and that repaint restarts the timer.
					this.processStatusFlag = true;
					// 強制的に描画
					if(force == true)
					{
						DrawImage(this.mainImage, "静止画の通常描画");
					}

					// 前回描画から一定時間経過後に描画
					else if(this.mainImageDrawTimer.IsWaitting() == false)
					{
						DrawImage(this.mainImage, "静止画の通常描画");
						this.mainImageDrawTimer.WaitTick = NsDrawImage.DefaultDrawTimerWaitTick;
					}
					return true;
				}

				// 終了エフェクト処理
				else if(this.transOutType != NsDrawImage.TransOutTypes.none)
				{
					// When the out effect stops producing frames, the end image is drawn once and
					// this call falls through to return false.
					this.processStatusFlag = true;
					ret = this.outEffectImage.DoEffect();
					if(ret == true)
					{
						DrawImage(this.outEffectImage.CurrntImage, "静止画終了時のエフェクト描画");
						return true;
					}
					else if(this.outImage != null)
					{
						DrawImage(this.outImage, "静止画終了時のエフェクト描画");
					}
				}

				// すべて終了したら
				this.processStatusFlag = false;
				// Reached directly when no out effect is set, on the first call after the main
				// timer runs out.
				return false;
			}
		}

		// 実際に描画する
		private void DrawImage(Image image, string errMsgCaption)
		{
			// Drawing errors are logged and swallowed, so DoDraw still reports success for a frame
			// that failed to draw.
			if(this.useBitBltFlag == false)
			{
				try
				{
					this.destGraphics.DrawImage(image, destRect);
				}
				catch(Exception ex)
				{
					if(this.log != null)
					{
						this.log.Write(NsLog.Types.Error, string.Format("{0}に失敗しました。{1}", errMsgCaption, ex.Message));
					}
				}
			}
			else
			{
				Graphics offScreenGraphics = null;
				try
				{
					// A Graphics is made for the buffer on each frame and is disposed on both the
					// success path and the failure path.
					offScreenGraphics = Graphics.FromImage(this.offScreenBmp);
					offScreenGraphics.DrawImage(image, 0, 0, this.destRect.Width, this.destRect.Height);
					// The off-screen bitmap has the rectangle's size and is copied to the
					// rectangle's position in the target.
					this.DrawByBitBlt();
					offScreenGraphics.Dispose();
				}
				catch(Exception ex)
				{
					if(this.log != null)
					{
						this.log.Write(NsLog.Types.Error, string.Format("{0}に失敗しました。{1}", errMsgCaption, ex.Message));
					}
					if(offScreenGraphics != null)
					{
						try{offScreenGraphics.Dispose();}catch{}
					}
				}
			}
		}

		// 拡張子を見てファイルから画像を取得する
		public Image GetImageFromFile(string imagePath, Rectangle rect)
		{
			// Returns a new image already resized to rect. After three failed tries or a missing
			// file it returns the error image at its own size, or null if that cannot be read
			// either.
			Image result = null;
			if(File.Exists(imagePath))
			{
				FileStream fs = null;

				// 失敗したらRETRY_COUNT回リトライする
				bool errorOccurred = false;
				for(int i = 0; i < NsDrawImage.RetryCount; i++)
				{
					try
					{
						// Opening for reading with the default share mode fails while another
						// process writes the file, which is what the retries wait out.
						fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read);
						Image tmpImage = System.Drawing.Image.FromStream(fs);

						// サイズ変更。描画対象の矩形に合わせる
						// 読み込んだ画像はストリームを閉じる前に描き写し、描き写した後に解放する
						result = ResizeImage(tmpImage, rect);
						// If ResizeImage failed, it returned tmpImage itself, which is then kept
						// and returned rather than disposed.
						if(result != tmpImage)
						{
							tmpImage.Dispose();
						}
						fs.Close();
						fs = null;

						errorOccurred = false;
						break;
					}catch(Exception ex)
					{
						errorOccurred = true;
						result = null;
						errorMessage = errorMessage + ex.Message + "\r\n";

						// The sleep also follows the third failure, before the loop ends.
						Thread.Sleep(NsDrawImage.RetrySleep);
						continue;
					}
					finally{
						try
						{
							if(fs != null)
							{
								fs.Close();
							}
						}catch{
							
						}
					}
				}

				// リトライ回数を超えてもダメだったら
				if(errorOccurred == true)
				{
					// Only a third consecutive failure gets here; any earlier success breaks out
					// with errorOccurred false.
					if(this.log != null)
					{
						this.log.Write(NsLog.Types.Error, "画像ファイルの読み込みに失敗しました。" + imagePath);
					}
					result = this.GetErrorImage();
				}
			}
			// 指定されたファイルがなかった場合
			else
			{
				// A missing file is not retried and goes straight to the error image.
				this.errorMessage = this.errorMessage + "画像ファイル:" + imagePath + "が見つかりません。";
				if(log != null)
				{
					log.Write(NsLog.Types.Error, errorMessage);
				}
				result = this.GetErrorImage();
			}
			return result;
		}

		// エラー時用の画像を取得する
		private Image GetErrorImage()
		{
			// Looks for ErrorImage.png and then background.png in the startup folder; it returns
			// null, and logs it, only when neither can be read.
			Image result = null;
			string imagePath = Application.StartupPath  + "\\ErrorImage.png";
			if(File.Exists(imagePath) == false)
			{
				imagePath = Application.StartupPath + "\\background.png";
			}

			if(File.Exists(imagePath))
			{
				FileStream fs = null;
				try
				{
					fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read);
					// ストリームを閉じた後も使えるように、読み込んだ画像の複製を返す
					using(Image tmpImage = System.Drawing.Image.FromStream(fs))
					{
						result = new Bitmap(tmpImage);
					}
					fs.Close();
				}
				catch
				{
					result = null;
				}
				finally
				{
					try
					{
						if(fs != null)
						{
							fs.Close();
						}
					}catch{
					}
				}
			}
			else
			{
				result = null;
			}

			// この場合は予期せぬエラーなので処理継続不能
			if(result == null)
			{
				if(log != null)
				{
					log.Write(NsLog.Types.Error, "エラー画像の読み込みに失敗しました。深刻なエラーです。");
				}
			}
			return result;
		}

		// 画像をリサイズする
		public static Image ResizeImage(Image img, Rectangle rect)
		{
			// Always draws into a new bitmap of the rectangle's size. Any exception, such as a
			// null image or a zero or negative width or height, returns the input unchanged, and
			// callers compare references to tell the two cases apart.
			try
			{
				// The image is stretched to the rectangle's size from (0,0); the rectangle's
				// position is used only when the result is drawn.
				Image resizedImg = new Bitmap(rect.Width, rect.Height);
				Graphics graphics = Graphics.FromImage(resizedImg);
				graphics.DrawImage(img, 0, 0, rect.Width, rect.Height);
				graphics.Dispose();
			
				return resizedImg;
			}
			catch
			{
				return img;
			}
		}
	
		public void Dispose()
		{
			Purge();
		}

		// 画像とGraphicsを解放する
		private void Purge()
		{
			// The try covers a null destGraphics when Init failed early. Each image and effect is
			// then disposed if present and its field cleared, so a second Dispose does not dispose
			// them again.
			try{
				this.destGraphics.Dispose();
				this.destGraphics = null;
			}catch{
			}

			if(inImage != null)
			{
				inImage.Dispose();
			}
			inImage = null;
			if(outImage != null)
			{
				outImage.Dispose();
			}
			outImage = null;
			if(mainImage != null)
			{
				mainImage.Dispose();
			}
			mainImage = null;
			if(this.inEffectImage != null)
			{
				this.inEffectImage.Dispose();
				this.inEffectImage = null;
			}
			if (this.outEffectImage != null)
			{
				this.outEffectImage.Dispose();
				this.outEffectImage = null;
			}
		}
	}
}
