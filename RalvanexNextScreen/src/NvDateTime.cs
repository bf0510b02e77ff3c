using System;
using System.Text.RegularExpressions;

namespace Ralvanex.NextScreen
{
	public class NvDateTime
	{
		public NvDateTime()
		{
		}

		public static int GetTimeLongMinNow()
		{
			// The invariant short time pattern is "HH:mm", whatever the current culture, so the hour
			// is 0 to 23 and the minutes have no AM/PM designator.
			string time = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:t}", DateTime.Now);
			char[] regChar;
			string[] token;
			int h;
			int m;

			regChar = new char[]{':'};
			token = time.Split(regChar);

			h = Int32.Parse(token[0]);
			m = Int32.Parse(token[1]);

			// Minutes since midnight, for example 13:05 gives 13*60+5 = 785.
			return h * 60 + m;
		}
		/// <summary>
		/// DateTime型をnv-dateTime型に変換する
		/// </summary>
		public static string ConvertDateTimeToDateType(DateTime dateTime)
		{
			// The "u" format is "yyyy-MM-dd HH:mm:ssZ", so keeping the first 10 characters leaves
			// the date, for example 2020-03-07.
			string result = dateTime.ToString("u");
			result = result.Remove(10, result.Length - 10);
			return result;
		}

		/// <summary>
		/// nv-dateTime型をDateTime型に変換する
		/// </summary>
		public static DateTime ConvertDateTypeToDateTime(string dateType)
		{
			DateTime retDateTime = new DateTime();
			// The pattern is not anchored, so text with a date inside still matches; only the
			// matched date is split, so a following time or zone is ignored.
			Regex regexDateTime = new Regex(@"\d\d\d\d-\d\d-\d\d",RegexOptions.IgnoreCase);
			Match mat = regexDateTime.Match(dateType);
			if(mat.Success)
			{
				char[] regChar;
				string[] token;
				int year;
				int month;
				int day;

				regChar = new char[]{'-'};
				token = mat.Value.Split(regChar);

				try
				{
					year  = Int32.Parse(token[0]);
					month = Int32.Parse(token[1]);
					day   = Int32.Parse(token[2]);
					retDateTime = new DateTime(year, month, day);
					return retDateTime;
				}
				catch
				{
					// An invalid date such as month 13 returns DateTime.MinValue, the same as text
					// that does not match.
					return retDateTime;
				}
			}
			return retDateTime;
		}
	}
}
