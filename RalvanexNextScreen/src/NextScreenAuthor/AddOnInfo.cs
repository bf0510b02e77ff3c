/*
 * Reads two on/off add-on switches, emgtelop and zanseki, from the NextScreen/addon section of an
 * XML file. When the given file does not exist, it uses Application.xml in the current directory
 * instead. All the work happens in the constructors, and the properties only return the results.
 * Any load or lookup failure leaves a switch false.
 */
using System.Xml;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    /// <summary>
    /// Application.xml から、アドオン要素の取得を行う
    /// </summary>
    public class AddOnInfo
    {
        private bool emgTelop;
        private bool zanseki;

        public AddOnInfo()
        {
            Constractor("");
        }
        public AddOnInfo(string configFile)
        {
            Constractor(configFile);
        }
        private void Constractor(string configFile)
        {

            // The parameterless constructor passes an empty string, which File.Exists reports as
            // missing, so that constructor always uses the fallback file.
            if (!System.IO.File.Exists(configFile))
            {
                configFile = "Application.xml";//カレントディレクトリを使用
            }

            XmlDocument xdoc = new XmlDocument();
            try
            {
                xdoc.Load(configFile);
            }
            catch
            {
                //戻り値は全てデフォルト表示。
                this.emgTelop = false;
                this.zanseki = false;
                return;
            }

            #region 緊急テロップの取得
            try
            {
                XmlNode n = xdoc.SelectSingleNode("/NextScreen/addon/emgtelop");
                System.Xml.XPath.XPathNavigator nav = n.CreateNavigator();
                // A missing node makes n null and CreateNavigator throw, and the catch turns that
                // into false. Only the exact lower-case text true turns the switch on.
                this.emgTelop = (nav.Value == "true") ? true : false;
            }
            catch
            {
                this.emgTelop = false;
            }
            #endregion

            #region 残席の取得
            try
            {
                XmlNode n = xdoc.SelectSingleNode("/NextScreen/addon/zanseki");
                System.Xml.XPath.XPathNavigator nav = n.CreateNavigator();
                this.zanseki = (nav.Value == "true") ? true : false;
            }
            catch
            {
                this.zanseki = false;
            }
            #endregion
        }
        //プロパティ
        public bool EmgTelop
        {
            get { return emgTelop; }
        }
        public bool Zanseki
        {
            get { return zanseki; }
        }
    }
}
