/*
 * Each GetKeys call creates a new, empty dictionary of key strings to NextScreenDefine.Grades, so
 * callers never share a table.
 */
using System.Collections.Generic;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// Viewer の製品キー一覧。製品キーはソースに無いため、一覧は空のまま。
	/// </summary>
	internal class ViewerKeys
	{
		internal static void GetKeys(out Dictionary<string, NextScreenDefine.Grades> keys)
		{
			keys = new Dictionary<string, NextScreenDefine.Grades>();
		}
	}
}
