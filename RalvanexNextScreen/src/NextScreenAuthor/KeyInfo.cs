/*
 * Checks a key stored in NextScreen.x in the Windows directory against the accepted keys in
 * validKeys. GetKey loads that file and looks for a top-level element named NextScreen, then for a
 * child of it named key. It compares that element's text with each accepted key. Each failure
 * shows an error message box and returns false. Auth stays false until a GetKey call finds a
 * match.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    public class KeyInfo
    {
        string windir;
        bool auth;
        string key;
        string[] validKeys;

        public KeyInfo()
        {
            windir = Environment.GetEnvironmentVariable("windir");
            auth = false;
            validKeys = new string[1] { "YOUR_LICENSE_KEY" };
        }

        public bool GetKey()
        {
            bool ret = false;
            XmlDocument xdoc = new XmlDocument();
            try
            {
                xdoc.Load(windir + @"\NextScreen.x");
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("必要なファイルを読めません。", "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            System.Xml.XPath.XPathNavigator nav = xdoc.CreateNavigator();
            // The first loop scans the document's top-level nodes, such as an XML declaration and
            // the root element, for one named NextScreen. The second loop steps into that
            // element's children to look for key.
            nav.MoveToFirstChild();
            do
            {
                if (nav.Name == "NextScreen")
                {
                    ret = true;
                    break;
                }
            } while (nav.MoveToNext());
            if (!ret)
            {
                System.Windows.Forms.MessageBox.Show("必要なファイルが不正です。(001)", "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            ret = false;
            nav.MoveToFirstChild();
            do
            {
                if (nav.Name == "key")
                {
                    ret = true;
                    break;
                }
            } while (nav.MoveToNext());
            if (!ret)
            {
                System.Windows.Forms.MessageBox.Show("必要なファイルが不正です。(001)", "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            // nav.Value is all the text inside the key element, and the comparison is exact and
            // case-sensitive. auth is never reset, so after one match a later failing call still
            // leaves Auth true.
            key = nav.Value;
            for (int i = 0; i < validKeys.Length; i++)
            {
                if (key == validKeys[i])
                {
                    auth = true;
                    break;
                }
            }
            return auth;
        }
        public bool Auth
        {
            get { return auth; }
        }
    }
}
