/*
 * Classifies a file name or extension by how it ends, into a media type string and a coarser
 * screen type. GetMediaType and GetScreenType test the patterns built by GetRegexString in the
 * same order, telop first, and return on the first match. An empty string counts as telop, and
 * anything that matches no pattern gives none.
 */
using System.Xml.XPath;
using System.Text.RegularExpressions;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    /// <summary>
    /// 拡張子から種類判定するクラスです。
    /// </summary>
    public class NsExtension
    {
        /// <summary>
        /// 何のメディアか
        /// </summary>
        public class MediaTypes
        {
            public const string Movie = "movie";
            public const string Image = "image";
            public const string Flash = "flash";
            public const string Telop = "telop";
            public const string Web = "web";
            public const string Folder = "folder";
            public const string None = "none";
        }

        /// <summary>
        /// The telop value here is the same text as MediaTypes.Telop.
        /// </summary>
        public class ScreenTypes
        {
            public const string Telop = "telop";
            public const string Multi = "multi";
            public const string None = "none";
        }

        public NsExtension()
        {
        }

        /// <summary>
        /// 拡張子からメディアの種類を判定して、種類を返します。
        /// 拡張子の種類
        /// telop
        /// movie
        /// image
        /// flash
        /// web
        /// none
        /// </summary>
        /// <param name="extention"></param>
        /// <returns></returns>
        public static string GetMediaType(string extention)
        {
            // ret starts as none and is returned unchanged when nothing matches, for example for
            // ".doc".
            string ret = NsExtension.MediaTypes.None;
            Regex r = NsExtension.GetRegexString(NsExtension.MediaTypes.Telop);
            // The patterns are anchored with $ and test only the end, so a whole file name works
            // too: "clip.mp4" and ".mp4" both match, "clip.mp4.bak" does not.
            if (r.IsMatch(extention))
            {
                ret = NsExtension.MediaTypes.Telop;
                return ret;
            }

            // Tested after the telop pattern; a null argument would already have made IsMatch
            // throw ArgumentNullException above.
            if (extention == string.Empty)
            {
                ret = NsExtension.MediaTypes.Telop;
                return ret;
            }

            // .mp3 and .wma are in the movie pattern, so audio files are classed as movie.
            r = NsExtension.GetRegexString(NsExtension.MediaTypes.Movie);
            if (r.IsMatch(extention))
            {
                ret = NsExtension.MediaTypes.Movie;
                return ret;
            }

            r = NsExtension.GetRegexString(NsExtension.MediaTypes.Image);
            if (r.IsMatch(extention))
            {
                ret = NsExtension.MediaTypes.Image;
                return ret;
            }

            r = NsExtension.GetRegexString(NsExtension.MediaTypes.Flash);
            if (r.IsMatch(extention))
            {
                ret = NsExtension.MediaTypes.Flash;
                return ret;
            }

            r = NsExtension.GetRegexString(NsExtension.MediaTypes.Web);
            if (r.IsMatch(extention))
            {
                ret = NsExtension.MediaTypes.Web;
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// 拡張子からスクリーンタイプを判定して返します。
        /// スクリーンタイプの種類
        /// telop
        /// multi
        /// none
        /// </summary>
        /// <param name="extention"></param>
        /// <returns></returns>
        public static string GetScreenType(string extention)
        {
            // Same tests and order as GetMediaType, but movie, image, flash and web all collapse
            // to multi: "x.png" gives multi, "x.txt" and "" give telop.
            string ret = NsExtension.ScreenTypes.None;
            Regex r = NsExtension.GetRegexString(NsExtension.MediaTypes.Telop);
            if (r.IsMatch(extention))
            {
                ret = NsExtension.ScreenTypes.Telop;
                return ret;
            }

            if (extention == string.Empty)
            {
                ret = NsExtension.ScreenTypes.Telop;
                return ret;
            }

            r = NsExtension.GetRegexString(NsExtension.MediaTypes.Movie);
            if (r.IsMatch(extention))
            {
                ret = NsExtension.ScreenTypes.Multi;
                return ret;
            }

            r = NsExtension.GetRegexString(NsExtension.MediaTypes.Image);
            if (r.IsMatch(extention))
            {
                ret = NsExtension.ScreenTypes.Multi;
                return ret;
            }

            r = NsExtension.GetRegexString(NsExtension.MediaTypes.Flash);
            if (r.IsMatch(extention))
            {
                ret = NsExtension.ScreenTypes.Multi;
                return ret;
            }

            r = NsExtension.GetRegexString(NsExtension.MediaTypes.Web);
            if (r.IsMatch(extention))
            {
                ret = NsExtension.ScreenTypes.Multi;
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// 拡張子からメディアの種類を判定するため、
        /// 正規表現を作成し返します
        /// 
        /// telop : .xml .txt
        /// movie : .wmv .avi .mpg .mpeg .asf .m2p .m4v .mov .mp4 .mp3 .wma
        /// image : .jpg .jpeg .bmp .png .gif
        /// flash : .swf
        /// web   : .html .htm
        ///
        /// </summary>
        /// <param name="mediaType">メディアの種類</param>
        /// <returns></returns>
        public static Regex GetRegexString(string mediaType)
        {
            // A type with no case here, such as folder or none, leaves ret null, and calling
            // IsMatch on that result would throw NullReferenceException.
            Regex ret = null;
            switch (mediaType)
            {
                case NsExtension.MediaTypes.Telop:
                    // A new Regex is built on every call; IgnoreCase lets ".XML" match, and in
                    // .NET $ also matches just before a final newline.
                    ret = new Regex(
                    "(?:\\.xml$)|(?:\\.txt$)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    break;
                case NsExtension.MediaTypes.Movie:
                    // .mpg and .mpeg are listed separately because the pattern uses fixed
                    // alternatives.
                    ret = new Regex(
                    "(?:\\.wmv$)|(?:\\.avi$)|(?:\\.mpg$)|(?:\\.mpeg$)|(?:\\.asf$)|(?:\\.m2p$)|(?:\\.m4v$)|(?:\\.mov$)|(?:\\.mp4$)|(?:\\.mp3$)|(?:\\.wma$)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    break;
                case NsExtension.MediaTypes.Image:
                    ret = new Regex(
                     "(?:\\.jpg$)|(?:\\.jpeg$)|(?:\\.bmp$)|(?:\\.png$)|(?:\\.gif$)",
                     RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    break;
                case NsExtension.MediaTypes.Flash:
                    ret = new Regex(
                    "(?:\\.swf$)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    break;
                case NsExtension.MediaTypes.Web:
                    ret = new Regex(
                    "(?:\\.html$)|(?:\\.htm$)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    break;
            }

            return ret;
        }
    }
}
