/*
 * A TextBox that BeginEdit shows over a tab and EndEdit hides again. It raises Committed on Enter
 * or loss of focus, but not on Escape, and the owner reads TargetIndex and Text in the handler.
 */
using System;
using System.Windows.Forms;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// タブの上に重ねて名前を変更するテキストボックス。
	/// Enter またはフォーカス移動で確定（Committed）、Esc で取り消し。
	/// </summary>
	public class RenameBox : TextBox
	{
		public event EventHandler Committed;

		private int targetIndex = -1;
		/// <summary>
		/// Guards EndEdit so that hiding the box, which can move focus and raise Leave, neither
		/// ends the edit a second time nor commits after Escape.
		/// </summary>
		private bool editing;

		/// <summary>
		/// 名前を変更するタブの位置
		/// </summary>
		public int TargetIndex
		{
			get { return targetIndex; }
		}

		public RenameBox()
		{
			Visible = false;
		}

		public void BeginEdit(int index, string text)
		{
			targetIndex = index;
			Text = text;
			editing = true;
			Visible = true;
			BringToFront();
			Focus();
			SelectAll();
		}

		private void EndEdit(bool commit)
		{
			if(!editing)
			{
				return;
			}
			editing = false;
			Visible = false;
			if(commit && Committed != null)
			{
				Committed(this, EventArgs.Empty);
			}
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Claiming Enter and Escape as input keys stops the form from using them as its accept
			// or cancel keys, so they reach OnKeyDown.
			if(keyData == Keys.Enter || keyData == Keys.Escape)
			{
				return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				EndEdit(e.KeyCode == Keys.Enter);
				return;
			}
			base.OnKeyDown(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			EndEdit(true);
		}
	}
}
