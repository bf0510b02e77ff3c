/*
 * Converts between the Days enum and the names used for schedules. GetDay matches "default" or one
 * of the seven short names, ignoring case. GetShortName and GetJapaneseNameLong go the other way.
 * Both arrays are indexed by the numeric value of Sunday through Saturday, so the enum order and
 * the array order must stay in step.
 */
using System;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// 曜日スケジュールの名前と変換。
	/// チャネルファイルの &lt;schedule type="..."&gt; には GetShortName の名前が入る。
	/// </summary>
	public static class Weekday
	{
		public enum Days
		{
			Sunday = 0,
			Monday = 1,
			Tuesday = 2,
			Wednesday = 3,
			Thursday = 4,
			Friday = 5,
			Saturday = 6,
			/// <summary>
			/// Implicitly 7, just past Saturday, so the Sunday..Saturday range checks below leave
			/// out this value, None (8) and UNDEFINED (9).
			/// </summary>
			Everyday,	// デフォルトのスケジュール
			None,		// 曜日が選ばれていない
			UNDEFINED,	// 曜日ではない（日付など）
		}

		private static readonly string[] shortNames = { "sun", "mon", "tue", "wed", "thu", "fri", "sat" };
		private static readonly string[] japaneseNames = { "日曜日", "月曜日", "火曜日", "水曜日", "木曜日", "金曜日", "土曜日" };

		/// <summary>
		/// dateType から曜日を得る。"default" は Everyday、曜日でなければ UNDEFINED。
		/// </summary>
		public static Days GetDay(string dateType)
		{
			// A null dateType compares as less than "default" instead of throwing, so it falls
			// through to UNDEFINED.
			if(string.Compare(dateType, "default", true) == 0)
			{
				return Days.Everyday;
			}
			for(int i = 0; i < shortNames.Length; i++)
			{
				if(string.Compare(dateType, shortNames[i], true) == 0)
				{
					// The loop index is the enum value; e.g. "WED" matches at i = 3 and gives
					// Wednesday.
					return (Days)i;
				}
			}
			return Days.UNDEFINED;
		}

		/// <summary>
		/// チャネルファイルに書く名前。Everyday は "default"。
		/// </summary>
		public static string GetShortName(Days day)
		{
			if(day == Days.Everyday)
			{
				return "default";
			}
			if(day >= Days.Sunday && day <= Days.Saturday)
			{
				return shortNames[(int)day];
			}
			// None, UNDEFINED and any value outside the enum give an empty string.
			return "";
		}

		/// <summary>
		/// 画面に出す名前（日曜日…土曜日）。
		/// </summary>
		public static string GetJapaneseNameLong(Days day)
		{
			if(day == Days.Everyday)
			{
				return "デフォルト";
			}
			if(day >= Days.Sunday && day <= Days.Saturday)
			{
				return japaneseNames[(int)day];
			}
			return "";
		}
	}
}
