/*
 * Builds a lookup from key strings to license grades: GetKeys starts a new dictionary, then adds
 * every multi-channel key and then every standard key, each taken from its own string array.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Ralvanex.NextScreen;

namespace Ralvanex.NextScreen
{
	internal class AuthorKeys
	{
		internal static void GetKeys(out Dictionary<string, NextScreenDefine.Grades> keys)
		{
			keys = new Dictionary<string, NextScreenDefine.Grades>();
			// Multi-channel keys go in first, so a string listed in both arrays makes the later
			// standard Add throw ArgumentException.
			GetMltKeys(ref keys);
			GetStdKeys(ref keys);
		}

		private static void GetMltKeys(ref Dictionary<string, NextScreenDefine.Grades> keys)
		{
			string[] mLicense = new string[]
			{
			};

			if(keys == null)
			{
				keys = new Dictionary<string, NextScreenDefine.Grades>();
			}
			foreach(string mItem in mLicense)
			{	keys.Add(mItem, NextScreenDefine.Grades.MultiChannel);	}
		}

		private static void GetStdKeys(ref Dictionary<string, NextScreenDefine.Grades> keys)
		{
			string[] sLicense = new string[]
			{
			};

			if(keys == null)
			{
				keys = new Dictionary<string, NextScreenDefine.Grades>();
			}
			foreach(string sItem in sLicense)
			{	keys.Add(sItem, NextScreenDefine.Grades.Standard);	}
		}
	}
}
