/*
 * Reads two on/off switches from the basicspec element under the NextScreen root of an XML file,
 * by default Application.xml in the startup folder. Both start false in the constructor and become
 * true only when the element text is exactly "true". GetFromXml must run before the properties
 * give values from the file. Its bool tells whether the path down to a basicspec element with
 * children was found.
 */
using System.Xml;
using System.Windows.Forms;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// NSの独自仕様をまとめるクラス。
	/// NsAuthorKeyから独自仕様を使う時点でインスタンス生成すること
	/// </summary>
	public class NextScreenBasicSpec
	{
		private bool calendar;
		private bool defaultScheduleUsedFirst;

		public NextScreenBasicSpec()
		{
			this.calendar = false;
			this.defaultScheduleUsedFirst = false;
		}

		public bool GetFromXml()
		{
			string fileName = Application.StartupPath + "\\Application.xml";
			return GetFromXml(fileName);
		}

		public bool GetFromXml(string fileName)
		{
			bool result = false;
			if(System.IO.File.Exists(fileName) == false)
			{
				return false;
			}

			// ドキュメントを開いて、基本仕様仕様を取得する
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched; a malformed file makes
			// Load throw to the caller.
			doc.XmlResolver = null;
			doc.Load(fileName);
			System.Xml.XPath.XPathNavigator nav = doc.CreateNavigator();

			// ルートノード
			if(nav.MoveToFirstChild() == false)
			{
				return false;
			}
			// The document's first child can be a declaration or a comment, so siblings are
			// scanned until the element named NextScreen is found.
			do
			{
				if(nav.Name == "NextScreen")
				{
					result = true;
					break;
				}
			}while(nav.MoveToNext());
			if(result == false)
			{
				return false;
			}

			// ルートの子ノード
			result = false;
			if(nav.MoveToFirstChild() == false)
			{
				return false;
			}
			do
			{
				if(nav.LocalName == "basicspec")
				{
					result = true;
					break;
				}
			}while(nav.MoveToNext());
			if(result == false)
			{
				return false;
			}

			// basicspecノードの子ノード
			if(nav.MoveToFirstChild() == false)
			{
				return false;
			}
			do
			{
				if(nav.LocalName == "calendar")
				{
					string val = nav.Value;
					// Value is the element's whole text, so "True" or " true " leave the switch
					// false.
					this.calendar = (val == "true") ? true : false;
					result = true;
				}
				else if(nav.LocalName == "defaultscheduleusedfirst")
				{
					string val = nav.Value;
					this.defaultScheduleUsedFirst = (val == "true") ? true : false;
					result = true;
				}
			}while(nav.MoveToNext());
			if(result == false)
			{
				return false;
			}

			return result;
		}

		/// <summary>
		/// CPで「カレンダー内容を取得し必要に応じて更新する」機能を使う
		/// </summary>
		public bool Calendar
		{
			get{return this.calendar;}
		}

		/// <summary>
		/// 通常ジャンルで実行中のスケジュールがないとき、defaultジャンルよりも先にデフォルトスケジュールを使う
		/// </summary>
		public bool DefaultScheduleUsedFirst
		{
			get{return this.defaultScheduleUsedFirst;}
		}
	}
}
