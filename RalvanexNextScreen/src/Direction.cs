/*
 * Converts the telop display's playback direction between an enum value, the text saved in files
 * and a Japanese display name. GetDirection parses saved text without regard to case, GetString
 * writes it back, and GetStringJP gives the label that a Direction instance caches in Name each
 * time DirectionType is set. Several enum members share one number, so they save and parse as the
 * same value.
 */
namespace Ralvanex.NextScreen
{
	/// <summary>
	/// テロップ電掲の再生方向です。
	/// </summary>
	public class Direction
	{
		/// <summary>
		/// The empty string is what GetString returns for Undefined, and GetDirection maps it back
		/// to Undefined, so Undefined survives a save and reload.
		/// </summary>
		public const string undefined = "";
		public const string none = "None";
		public const string rightToLeft = "RightToLeft";
		public const string bottomToTop = "BottomToTop";
		public const string leftToRight = "LeftToRight";
		public const string topToBottom = "TopToBottom";
		public const string staticScreen = "Static";
		public const string theSame = "TheSame";
		public const string scalingStatic = "ScalingStatic";

		private Direction.Directions _directionType;
		/// <summary>
		/// _name is written only by the DirectionType setter, so after the parameterless
		/// constructor Name and ToString return null until DirectionType is assigned.
		/// </summary>
		private string _name;

		/// <summary>
		/// 方向の種類(設定すると表示名も更新される)
		/// </summary>
		public Direction.Directions DirectionType
		{
			get
			{
				return this._directionType;
			}
			set
			{
				this._directionType = value;
				// The name is derived from the value just stored, which keeps Name in step with
				// DirectionType on every assignment.
				this._name = GetStringJP(this._directionType);
			}
		}

		/// <summary>
		/// 表示名
		/// </summary>
		public string Name
		{
			get
			{
				return this._name;
			}
		}

		public Direction()
		{
		}

		public Direction(Direction.Directions direction)
		{
			// Going through the property, not the field, fills the display name as well.
			this.DirectionType = direction;
		}

		public override string ToString()
		{
			return this._name;
		}

		/// <summary>
		/// 文字列から方向を取得します。
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Direction.Directions GetDirection(string value)
		{
			// Null and empty text both give Undefined before any comparison is made.
			if (string.IsNullOrEmpty(value))
				return Direction.Directions.Undefined;
			// The true argument makes each comparison ignore case, so "righttoleft" and
			// "RIGHTTOLEFT" both give RightToLeft.
			if (string.Compare(value, none, true) == 0)
				return Direction.Directions.None;
			if (string.Compare(value, rightToLeft, true) == 0)
				return Direction.Directions.RightToLeft;
			if (string.Compare(value, bottomToTop, true) == 0)
				return Direction.Directions.BottomToTop;
			if (string.Compare(value, leftToRight, true) == 0)
				return Direction.Directions.LeftToRight;
			if (string.Compare(value, topToBottom, true) == 0)
				return Direction.Directions.TopToBottom;
			if (string.Compare(value, staticScreen, true) == 0)
				return Direction.Directions.StaticScreen;
			if (string.Compare(value, theSame, true) == 0)
				return Direction.Directions.TheSame;
			if (string.Compare(value, scalingStatic, true) == 0)
				return Direction.Directions.ScalingStatic;
			// Any text that matches none of the names also ends as Undefined, the same result as
			// empty input.
			return Direction.Directions.Undefined;
		}

		/// <summary>
		/// 方向から保存用の文字列を取得します。
		/// </summary>
		/// <param name="direction"></param>
		/// <returns></returns>
		public static string GetString(Direction.Directions direction)
		{
			// Alias members have no case of their own: UserDefine and Horizontal equal
			// StaticScreen and yield "Static", and each Streaming member yields the plain
			// direction's string.
			switch (direction)
			{
				case Direction.Directions.None:
					return none;
				case Direction.Directions.RightToLeft:
					return rightToLeft;
				case Direction.Directions.BottomToTop:
					return bottomToTop;
				case Direction.Directions.LeftToRight:
					return leftToRight;
				case Direction.Directions.TopToBottom:
					return topToBottom;
				case Direction.Directions.StaticScreen:
					return staticScreen;
				case Direction.Directions.TheSame:
					return theSame;
				case Direction.Directions.ScalingStatic:
					return scalingStatic;
				default:
					// Reached for Undefined and for any out-of-range cast such as (Directions)9.
					return "";
			}
		}

		/// <summary>
		/// 方向から表示用の日本語文字列を取得します。
		/// </summary>
		/// <param name="direction"></param>
		/// <returns></returns>
		public static string GetStringJP(Direction.Directions direction)
		{
			switch (direction)
			{
				case Direction.Directions.None:
					return "なし";
				case Direction.Directions.RightToLeft:
					return "右から左";
				case Direction.Directions.BottomToTop:
					return "下から上";
				case Direction.Directions.LeftToRight:
					return "左から右";
				case Direction.Directions.TopToBottom:
					return "上から下";
				case Direction.Directions.StaticScreen:
					return "静止";
				case Direction.Directions.TheSame:
					return "ファイルと同じ";
				case Direction.Directions.ScalingStatic:
					return "拡大静止";
				default:
					// Label used for Undefined and for any value outside the listed cases.
					return "未定義";
			}
		}

		/// <summary>
		/// 方向の種類
		/// </summary>
		public enum Directions : int
		{
			/// <summary>
			/// Undefined is 0, so default(Directions) and an unassigned field of this type read as
			/// Undefined.
			/// </summary>
			Undefined = 0,
			None = 1,
			RightToLeft = 2,
			BottomToTop = 3,
			LeftToRight = 4,
			TopToBottom = 5,
			/// <summary>
			/// 静止表示（表示時間はユーザー指定）。UserDefine と Horizontal は同じ値の別名です。
			/// </summary>
			StaticScreen = 6,
			/// <summary>
			/// Both aliases have the value 6, so nothing saved can tell them apart from
			/// StaticScreen.
			/// </summary>
			UserDefine = StaticScreen,
			Horizontal = StaticScreen,
			/// <summary>
			/// テロップファイルの設定と同じ
			/// </summary>
			TheSame = 7,
			ScalingStatic = 8,
			// 流れるテロップは既存の値の別名です（保存文字列は従来どおり）。
			StreamingRightToLeft = RightToLeft,
			StreamingLeftToRight = LeftToRight,
			StreamingBottomToTop = BottomToTop,
			StreamingTopToBottom = TopToBottom,
		}
	}
}
