/*
 * Splits the string on ';', then cuts each piece at its first ':' into a trimmed name and value;
 * names match without regard to case.
 */
using System;
using System.Collections.Generic;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// スクリーンのパラメータ文字列（"名前:値;名前:値;" の形。例 "Channel:TDP1;"）を読む。
	/// </summary>
	public class FdParams
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public FdParams(string parameters)
		{
			if (string.IsNullOrEmpty(parameters))
			{
				return;
			}
			foreach (string pair in parameters.Split(';'))
			{
				int colon = pair.IndexOf(':');
				// Pieces without a colon or with an empty name, such as the empty piece after a
				// trailing ';', are skipped. "A:b:c" gives the value "b:c", and a repeated name
				// keeps its last value.
				if (colon > 0)
				{
					values[pair.Substring(0, colon).Trim()] = pair.Substring(colon + 1).Trim();
				}
			}
		}

		/// <summary>
		/// 名前の値を返す。ない名前は空文字列。
		/// </summary>
		public string getValue(string name)
		{
			string value;
			return values.TryGetValue(name, out value) ? value : string.Empty;
		}
	}
}
