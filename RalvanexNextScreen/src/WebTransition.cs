using System;
using System.IO;
using System.Text;

namespace Ralvanex.NextScreen
{
    /// <summary>
    /// WebTransition class
    /// </summary>
    public class WebTransition
    {
        private const string transExtention = "_trans.html";


        /// <summary>
        /// Transition type of transinition
        /// </summary>
        public enum TransInTypes
        {
            /// <summary>
            /// Fade
            /// </summary>
            fade = 12,
            /// <summary>
            /// Cover left to right
            /// </summary>
            coverLeftToRight = 6,
            /// <summary>
            /// Cover up to down
            /// </summary>
            coverUpToDown = 5,
            /// <summary>
            /// none
            /// </summary>
            none = 9999,
        }

        /// <summary>
        /// Transition type of transout
        /// </summary>
        public enum TransOutTypes
        {
            /// <summary>
            /// Fade
            /// </summary>
            fade = 12,
            /// <summary>
            /// Cover left to right
            /// </summary>
            coverLeftToRight = 6,
            /// <summary>
            /// Cover up to down
            /// </summary>
            coverUpToDown = 5,
            /// <summary>
            /// none
            /// </summary>
            none = 9999,
        }


        private FileInfo orgFile;
        private string transFilePath;
        private string transFileName;
        private string webTempDir;

        private string transHtml;
        private bool isInitialized = false;

        private string errorMessage;


        /// <summary>
        /// Walk through file path of original
        /// </summary>
        public string OrgFilePath
        {
            get { return this.orgFile.FullName; }
        }

        /// <summary>
        /// Walk through file path of transition
        /// </summary>
        public string TransFilePath
        {
            get { return this.transFilePath; }
        }

        /// <summary>
        /// Is transition created or none?
        /// </summary>
        public bool IsInitialized
        {
            get { return this.isInitialized; }
        }

        /// <summary>
        /// Error message
        /// </summary>
        public string ErrorMessage
        {
            get { return this.errorMessage; }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public WebTransition(
            string filePath, string transInType, int transInTime, string transOutType, int transOutTime,
            System.Drawing.Size screenSize)
        {
            this.isInitialized = false;

            if (!File.Exists(filePath))
            {
                return;
            }

            this.orgFile = new FileInfo(filePath);
            StreamReader sr = new StreamReader(this.orgFile.FullName, Encoding.UTF8);
            string orgHtml = sr.ReadToEnd();
            sr.Close();


            // Create temp folder
            this.webTempDir = this.orgFile.DirectoryName + @"\temp";
            if (!Directory.Exists(this.webTempDir))
            {
                try
                {
                    Directory.CreateDirectory(this.webTempDir);
                }
                catch (Exception ex)
                {
                    this.errorMessage = ex.Message;
                    return;
                }
            }

            // Create transition html
            this.transFileName = this.orgFile.Name.Replace(this.orgFile.Extension, transExtention);
            this.transFilePath = this.webTempDir + @"\" + this.transFileName;
            int trInType = (int)TransInTypes.none;
            // Matches the enum member name exactly and case-sensitively; an unknown name leaves
            // none, so no meta tag is written.
            foreach (TransInTypes type in Enum.GetValues(typeof(WebTransition.TransInTypes)))
            {
                if (type.ToString() == transInType)
                {
                    trInType = (int)type;
                    break;
                }
                else
                {
                    trInType = (int)TransInTypes.none;
                }
            }

            string transMeta = "";
            if (trInType != (int)TransInTypes.none)
            {
                // The value written for Transition is the enum's numeric value, so changing those
                // numbers changes the transition effect that is produced.
                transMeta = "<meta http-equiv=\"Page-Enter\"" +
                "content=\"revealTrans(Duration=" + transInTime + ",Transition=" + trInType + ")\">\r\n";

            }

            int trOutType = (int)TransOutTypes.none;
            foreach (TransOutTypes type in Enum.GetValues(typeof(WebTransition.TransOutTypes)))
            {
                if (type.ToString() == transOutType)
                {
                    trOutType = (int)type;
                    break;
                }
                else
                {
                    trOutType = (int)TransOutTypes.none;
                }
            }
            if (trOutType != (int)TransOutTypes.none)
            {
                transMeta = transMeta + "<meta http-equiv=\"Page-Exit\"" +
                "content=\"revealTrans(Duration=" + transOutTime + ",Transition=" + trOutType + ")\">\r\n";

            }

            // The meta tags are placed only where this exact marker comment appears in the source
            // page; without it the page is unchanged apart from the height.
            this.transHtml = orgHtml.Replace("<!--  web transition area -->", transMeta);
            // Every height="100%" is replaced by a fixed pixel value 100 above the screen height,
            // for example 1080 gives height="1180".
            this.transHtml = this.transHtml.Replace("height=\"100%\"",
                string.Format("height=\"{0}\"", screenSize.Height + 100));

            this.isInitialized = true;
        }



        /// <summary>
        /// Create transition html file
        /// </summary>
        /// <returns>is success</returns>
        public bool CreateFile()
        {
            // The StreamWriter is opened inside the try, so a failure to open, or a null
            // transFilePath after the constructor returned early, returns false.
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(this.transFilePath, false, Encoding.UTF8);
                // Write file
                sw.Write(this.transHtml);
                sw.Flush();
            }
            catch (Exception ex)
            {
                this.errorMessage = ex.Message;
                return false;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Delete transition html file
        /// </summary>
        /// <returns>is success</returns>
        public bool DeleteFile()
        {
            // delete transition file
            try
            {
                // File.Delete does nothing when the file is absent, so deleting twice still
                // returns true.
                File.Delete(this.transFilePath);
            }
            catch (Exception ex)
            {
                this.errorMessage = ex.Message;
                return false;
            }

            return true;
        }

    }
}
