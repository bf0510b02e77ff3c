/*
 * Holds a content's ordered name/value parameters. CopyTo gives a deep copy, and IsMatch compares
 * the lists position by position using ordinal string equality.
 */
using System;
using System.Collections.Generic;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// コンテンツごとのプレーヤー用パラメーター（ステージファイルの &lt;Param Name Value&gt;）の一覧です。
	/// </summary>
	[Serializable]
	public class MediaParameters : List<Parameter>
	{
		/// <summary>
		/// 渡された一覧を空にして、この一覧の複製を入れます。
		/// </summary>
		public void CopyTo(MediaParameters dest)
		{
			dest.Clear();
			foreach (Parameter p in this)
			{
				// New Parameter objects, so an edit to one list's entries never reaches the other
				// list.
				dest.Add(new Parameter(p.Name, p.Value));
			}
		}

		/// <summary>
		/// 同じ数で、同じ順に同じ名前と値なら true
		/// </summary>
		public bool IsMatch(MediaParameters other)
		{
			if (other == null || other.Count != this.Count)
				return false;
			for (int i = 0; i < this.Count; i++)
			{
				// The same pairs in a different order do not match.
				if (this[i].Name != other[i].Name || this[i].Value != other[i].Value)
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// 名前と値の組
	/// </summary>
	[Serializable]
	public class Parameter
	{
		public string Name { get; set; }
		public string Value { get; set; }

		public Parameter(string name, string value)
		{
			this.Name = name;
			this.Value = value;
		}
	}
}
