/*
 * Names a new web page (.html in the web folder, default Web) and opens it in the owner's web
 * editor.
 */
namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// 新規Webコンテンツの名前を入力させ、Webエディタ（EditWeb）を開くダイアログです。
	/// </summary>
	public class DialogInputWebName : DialogInputContentName
	{
		public DialogInputWebName()
			: base("Web", "web", ".html", "Web")
		{
		}

		protected override void OpenEditor(NsAuthor owner, string relativePath)
		{
			owner.ShowEditWeb(relativePath);
		}
	}
}
