// 外部プログラムの代替（stand-in）: マニュアルビューア ManualMan.exe（-scdmode では Melnotix\x86\FdManual.exe）。
// 本物のマニュアルはここでは手に入らないので、どのマニュアルを開くよう頼まれたかを小さなウィンドウに表示する。
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Players
{
	static class Manual
	{
		public static int Run(string[] args)
		{
			// エディタは引数なしで起動するので、起動された名前のマニュアルを開く
			string manual = Path.GetFileNameWithoutExtension(Application.ExecutablePath) + " の既定のマニュアル";
			Form form = new Form();
			form.Text = "マニュアル（代替）";
			form.ClientSize = new Size(360, 80);
			form.StartPosition = FormStartPosition.CenterScreen;
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Text = "次のマニュアルを開くよう指示されました：\r\n" + manual;
			form.Controls.Add(label);
			Console.WriteLine("Manual: " + manual);
			Application.Run(form);
			return 0;
		}
	}
}
