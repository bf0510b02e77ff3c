using System.Windows.Forms;

using System.Drawing.Drawing2D;


namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// タイムラインオブジェクトです
	/// </summary>
	public class TimeLineBackGroundObject : Panel
	{
		/// <summary>
		/// ID
		/// </summary>
		public string screenID;

        /// <summary>
        /// 背景画面タイプ
        /// </summary>
		public string type;

        /// <summary>
        /// 選択フラグ
        /// </summary>
		public bool selected;

		/// <summary>
		/// このオブジェクトの選択フラグを反転する。
		/// </summary>
		public void toggleFlag()
		{
			// Flips the selection state; the object starts unselected.
			this.selected = this.selected ? false : true;
		}

		public TimeLineBackGroundObject()
		{
			this.selected = false;
		}
	}
}
