/*
 * Reads the emgtelop and zanseki switches under the NextScreen root of a config file into
 * read-only flags, and any failure leaves a flag false. EmgTelopProc only stores a process handed
 * in by the caller.
 */
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	public class AddOnInfo
	{
		private bool emgTelop;
		private Process emgTelopProc;
		private bool zanseki;

		public AddOnInfo()
		{
			Constractor("");
		}

		public AddOnInfo(string configFile)
		{
			Constractor(configFile);
		}

		// 設定ファイルからアドオンの有効/無効を取得する
		private void Constractor(string configFile)
		{
			// A missing file, including the empty name from the default constructor, falls back to
			// Application.xml relative to the current directory.
			if(File.Exists(configFile) == false)
			{
				configFile = "Application.xml";
			}

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try
			{
				doc.Load(configFile);
			}
			catch
			{
				this.emgTelop = false;
				this.zanseki = false;
			}

			try
			{
				// An absent node gives null here, and the call on it throws into the catch, so a
				// missing or unloaded setting reads as false.
				XmlNode emgTelopNode = doc.SelectSingleNode("/NextScreen/emgtelop");
				XPathNavigator nav = emgTelopNode.CreateNavigator();
				this.emgTelop = (nav.Value == "true") ? true : false;
			}
			catch
			{
				this.emgTelop = false;
			}

			try
			{
				XmlNode zansekiNode = doc.SelectSingleNode("/NextScreen/zanseki");
				XPathNavigator nav = zansekiNode.CreateNavigator();
				this.zanseki = (nav.Value == "true") ? true : false;
			}
			catch
			{
				this.zanseki = false;
			}
		}

		public bool EmgTelop
		{
			get {return this.emgTelop;}
		}

		public Process EmgTelopProc
		{
			get {return this.emgTelopProc;}
			set {this.emgTelopProc = value;}
		}

		public bool Zanseki
		{
			get {return this.zanseki;}
		}
	}
}
