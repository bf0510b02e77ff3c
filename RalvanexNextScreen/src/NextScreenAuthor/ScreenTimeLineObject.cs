/*
 * A Panel pairing one screen's id, name, type and stacking order with its list of timeline
 * entries. ShallowCopy copies these fields and shares parentScreenObject, but builds a new list
 * holding each entry's own ShallowCopy, so adding or removing entries on the copy leaves the
 * original list unchanged.
 */
using System.Windows.Forms;

using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// 画面情報とタイムラインオブジェクトのセットです。
	/// </summary>
	public class ScreenTimeLineObject : Panel
	{
		public string screenID;
		public List<TimeLineObject> tlo;
		public string screenName;
		public int z = 0;

		public string screenType;
		public bool selected = false;

		public bool IsMouseEnter = false;

		/// <summary>
		/// このプレートのスクリーン
		/// </summary>
		public ScreenObject parentScreenObject;

		public ScreenTimeLineObject()
		{
			// The list is created here, so it is never null for a constructed instance.
			this.tlo = new List<TimeLineObject>();
			this.selected = false;
		}

		/// <summary>
		/// 浅いコピーを作成して返します。
		/// </summary>
		/// <returns></returns>
		public ScreenTimeLineObject ShallowCopy()
		{
			ScreenTimeLineObject stlo = new ScreenTimeLineObject();
			stlo.screenID = this.screenID;
			stlo.screenName = this.screenName;
			stlo.screenType = this.screenType;
			stlo.z = this.z;
			stlo.selected = this.selected;
			stlo.parentScreenObject = this.parentScreenObject;

			foreach (TimeLineObject tlo in this.tlo)
			{
				stlo.tlo.Add(tlo.ShallowCopy());
			}
			return stlo;
		}
	}

}
