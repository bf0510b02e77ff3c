/*
 * Names a new telop file (.txt in the telop folder, default Telop) and opens it in the owner's
 * plain-text editor.
 */
namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// 新規テロップの名前を入力させ、テロップエディタ（EditPlainText）を開くダイアログです。
	/// </summary>
	public class DialogInputTelopName : DialogInputContentName
	{
		public DialogInputTelopName()
			: base("テロップ", "telop", ".txt", "Telop")
		{
		}

		protected override void OpenEditor(NsAuthor owner, string relativePath)
		{
			owner.ShowEditPlainText(relativePath);
		}
	}
}
