/*
 * Three static helpers that share no state. One writes a default channel settings XML file, one
 * pulls the src of the first matching iframe from an HTML file, and one finds how much of a telop
 * string fits on one line within 32,768 pixels each way.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using Ralvanex.NextScreen;

namespace Ralvanex.NextScreen
{
	public class Utilities
	{
		public Utilities()
		{
		}

		/// <summary>
		///デフォルトのチャンネル設定XMLファイルを作成する 
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="force">既存のファイルを上書きする</param>
		/// <returns></returns>
		public static bool CreateDefaultChannelFile(string fileName, bool force)
		{
			// すでにあった場合
			if(File.Exists(fileName))
			{
				// An existing file is kept and counts as success unless force is set.
				if(force == false)
				{
					return true;
				}
			}

			try
			{
				// 読み取り専用属性を外す
				if(File.Exists(fileName))
				{
					FileAttributes fa = File.GetAttributes(fileName);
					if((fa & FileAttributes.ReadOnly) > 0)
					{
						// The flag is known to be set here, so XOR clears it and keeps the other
						// attributes; without this step the writer could not open the file for
						// writing.
						File.SetAttributes(fileName, fa ^ FileAttributes.ReadOnly);
					}
				}

				// XML生成
				XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				
				// The file gets a standalone declaration and one NextScreen root holding a channel
				// named 基本 with a single default schedule whose defaultstage is blank.
				writer.WriteStartDocument(true);

				// ドキュメントのエレメント
				writer.WriteStartElement("NextScreen");

				// channel要素
				writer.WriteStartElement("channel");
				writer.WriteAttributeString("name", "基本");

				// schedule要素
				writer.WriteStartElement("schedule");
				writer.WriteAttributeString("type", "default");
				writer.WriteAttributeString("defaultstage", "");
				writer.WriteEndElement();

				writer.WriteEndElement();

				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();
				writer.Close();
			}
			catch
			{
				// Any I/O or XML exception reports false.
				return false;
			}
			return true;
		}

		/// <summary>
		/// iframeで指定されたファイルのURIを取得する
		/// </summary>
		/// <param name="htmlFile">フルパスのHtmlファイル名</param>
		/// <returns>URI文字列（ファイルの場合はパスのみ取得）</returns>
		public static string GetUriFromInnerFrame(string htmlFile)
		{
			string result = string.Empty;

			StreamReader sr = null;
			string html = string.Empty;

			try
			{
				// A read failure leaves html empty. Close on a null reader then throws into the
				// empty catch, and the empty html makes the result empty.
				sr = new StreamReader(htmlFile);
				html = sr.ReadToEnd();
			}catch{
			}finally{
				try{
					sr.Close();
				}catch{ };
			}

			// Matches only a double-quoted src that directly follows iframe and whitespace; the
			// first such match wins, and its text is returned undecoded.
			Regex regIframe = new Regex(
									@"(?:iframe\s+src=""(?<1>[^""]*)"")",
									RegexOptions.IgnoreCase
									);

			result = regIframe.Match(html).Groups[1].Value;
		
			return result;
		}

		/// <summary>
		/// テロップの文字列を1行で描画したとき、縦横ともに32,768ピクセル以内に収まるかを調べる
		/// </summary>
		/// <param name="text">テロップの文字列</param>
		/// <param name="font">描画に使うフォント</param>
		/// <param name="maxLength">収まる先頭からの文字数</param>
		/// <returns>すべての文字が収まればtrue</returns>
		public static bool CheckTextMaxLength(string text, System.Drawing.Font font, out long maxLength)
		{
			const float limit = 32768f;
			using(System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(1, 1))
			using(System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
			{
				// GenericTypographic measures without the extra padding that the default format
				// adds.
				System.Drawing.StringFormat format = System.Drawing.StringFormat.GenericTypographic;
				// 先頭n文字を改行を除いて1行で描画したとき収まるかどうか
				System.Func<int, bool> fits = delegate(int n)
				{
					// Line breaks are removed before measuring, so they count toward n but add no
					// width or height.
					string line = text.Substring(0, n).Replace("\r", "").Replace("\n", "");
					System.Drawing.SizeF size = g.MeasureString(line, font, System.Drawing.PointF.Empty, format);
					return size.Width <= limit && size.Height <= limit;
				};
				if(fits(text.Length))
				{
					maxLength = text.Length;
					return true;
				}
				// 収まる最大の文字数を二分探索で求める
				int ok = 0;
				// ok holds a length taken to fit, starting at 0, and ng a length known not to fit;
				// the loop narrows the gap until they are adjacent. For 10 characters where 6 fit
				// and 7 do not: mid 5 fits, 7 fails, 6 fits, giving 6.
				int ng = text.Length;
				while(ng - ok > 1)
				{
					int mid = (ok + ng) / 2;
					if(fits(mid))
					{
						ok = mid;
					}
					else
					{
						ng = mid;
					}
				}
				maxLength = ok;
				return false;
			}
		}
	}
}
