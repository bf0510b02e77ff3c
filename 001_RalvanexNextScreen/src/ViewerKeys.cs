using System.Collections.Generic;

using Ralvanex.NextScreen;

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
			GetStdKeys(ref keys);
		}

		private static void GetStdKeys(ref Dictionary<string, NextScreenDefine.Grades> keys)
		{
			string[] sLicense = new string[]
			{
			};

			foreach(string sItem in sLicense)
			{	keys.Add(sItem, NextScreenDefine.Grades.Standard);	}
		}
	}
}
