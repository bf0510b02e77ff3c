/*
 * Loads one channel file into a ChannelInfo, compares channels, and orders them. GetFromXml walks
 * the XML from NextScreen to channel to schedule and fills the channel's id, name and Index. Each
 * schedule element becomes a child ChannelInfo in channel, and that child holds one ScheduleInfo
 * per time element in its own schedule list. The scdX, scdWidth, scdOffsetY and removingDuration
 * fields must be set before GetFromXml, because it copies them into every slot it builds.
 * ChannelInfoSerializable carries a schedule's date type, default stage and slots as one
 * serializable object.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Collections;
using System.IO;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    /// <summary>
    /// チャンネル用情報
    /// </summary>
    public class ChannelInfo : IComparable
    {
        /// <summary>
        /// <schedule>要素内の属性
        /// </summary>
        public class Info
        {
            /// <summary>
            /// The type attribute is stored here as text. GetFromXml also parses it as a date to
            /// decide whether to skip an old schedule.
            /// </summary>
            public string dateType;
            public string defaultStage;
            public Info()
            {
            }

            //クローンを返します
            public ChannelInfo.Info Clone()
            {
                // Both fields are strings, so the copy holds the same values, and reassigning a
                // field on one copy leaves the other unchanged.
                return (Info)MemberwiseClone();
            }

            public bool IsMatch(ChannelInfo.Info target)
            {
                // The == operator on strings is an ordinal, case-sensitive test, and two nulls
                // count as equal.
                if (dateType != target.dateType) return false;
                if (defaultStage != target.defaultStage) return false;
                return true;
            }
        }
        
        /// <summary>
        /// GetFromXml reads this from the index attribute, and it is the first key in CompareById.
        /// </summary>
        public int Index;						//表示上での配置順。オート配置に使用する
        public string channelId = "";			//チャンネルID
        public string channelName = "";			//チャンネル名
        public string channelFile = "";			//チャンネルファイル。通称 Channel-YYYYMMDD.xml(フルパスではない)
        public string channelFilePath = "";		//NsTool用。フルパス。
        /// <summary>
        /// The schedule's date type and default stage, read from its &lt;schedule&gt; element.
        /// </summary>
        public Info info;						//<schedule>要素から得られた第1数
        public PictureBox pictBox;				//表示用数
        public Label label;						//表示用数
        public Panel headerPanel;				//　　〃　　
        public Panel mainPanel;					//　　〃	
        /// <summary>
        /// GetFromXml never fills this list on the parent; the time slots go into each child
        /// ChannelInfo in channel.
        /// </summary>
        public ArrayList schedule;				//このチャンネルに属する<schedule>オブジェクトへの参照
        public ArrayList channel;				//このチャンネルに属する子<channel>オブジェクトへの参照
        private XPathNavigator nav;
        /// <summary>
        /// These three values become X, Width and OffsetY of every ScheduleInfo that GetFromXml
        /// creates.
        /// </summary>
        public float scdX;						//<schedule>の表示領域を設定するための数値
        public float scdWidth;					// 　　〃　
        public float scdOffsetY;				//　　〃　
        public int removingDuration;			//この日数より前の日付のスケジュールは読み込まない(0以下は100日)
        //日付タイプにてチャンネルを比較する
        public int CompareTo(object obj)
        {
            // Ordering compares the dateType strings, which throws if either info has a null
            // dateType.
            if (obj is ChannelInfo) {
                ChannelInfo t = (ChannelInfo)obj;
                return this.info.dateType.CompareTo(t.info.dateType);
            }
            // Any other type, including null, throws ArgumentException.
            throw new ArgumentException("object is not a Temperature");
        }
        //static版
        public static int CompareById(ChannelInfo a, ChannelInfo b)
        {
            // The order is by Index, then shorter channelId first, then string order. So "9" sorts
            // before "10".
            if(a.Index < b.Index)
            {
                return -1;
            }
            else if (a.Index == b.Index)
            {
                
                if (a.channelId.Length < b.channelId.Length)
                {
                    return -1;
                }
                else if (a.channelId.Length == b.channelId.Length)
                {
                    //長さが同じ場合は文字列として比較する。
                    return string.Compare(a.channelId, b.channelId);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// After construction the lists are empty and both Info fields are null.
        /// </summary>
        public ChannelInfo()
        {
            this.info = new Info();
            this.schedule = new ArrayList();
            this.channel = new ArrayList();
            this.scdX = 0.0F;
            this.scdWidth = 0.0F;
            this.scdOffsetY = 0.0F;
        }
        /// <summary>
        /// fileNameの内容から再構成する。自体の情報が上書きされるので、渡すファイルに
        /// ずれがないかどうかは呼びだし側で管理すること
        /// </summary>
        public bool GetFromXml(string fileName)
        {
            // A missing file leaves every field as it was. After this point fields are overwritten
            // step by step, so a later false return leaves partly loaded state.
            if (!File.Exists(fileName))
            {
                return false;
            }
            //フルファスは保存
            this.channelFilePath = fileName;

            //ファイル名のみを切り出し保存
            FileInfo fi = new FileInfo(fileName);
            this.channelFile = fi.Name;

            bool flg = false;
            XmlDocument xdoc = new XmlDocument();
            // Malformed XML throws out of this method rather than returning false.
            xdoc.Load(fileName);
            nav = xdoc.CreateNavigator();
            // The first child of the document may be a declaration or a comment, so the top level
            // is scanned for the NextScreen element.
            nav.MoveToFirstChild();
            do
            {
                if (nav.Name == "NextScreen")
                {
                    flg = true;
                    break;
                }
            } while (nav.MoveToNext());
            if (!flg)
            {
                return false;
            }
            flg = false;
            // Only the first channel element under NextScreen is read.
            nav.MoveToFirstChild();
            do
            {
                if (nav.Name == "channel")
                {
                    this.channelId = nav.GetAttribute("id", "");
                    this.channelName = nav.GetAttribute("name", "");
                    string indexText = nav.GetAttribute("index", "");
                    //Indexの取得
                    int index;

                    // For example, "3" gives Index 3, and an empty or missing attribute gives 0.
                    if(int.TryParse(indexText, out index))
                    {
                        this.Index = index;
                    }
                    else
                    {
                        //数値化できない場合は0とする
                        this.Index = 0;
                    }



                    flg = true;
                    break;
                }
            } while (nav.MoveToNext());
            if (!flg)
            {
                return false;
            }
            flg = false;
            // This loop has no break, so every schedule sibling under the channel is processed.
            nav.MoveToFirstChild();
            do
            {
                if (nav.Name == "schedule")
                {
                    //このスケジュールの日付が removingDuration 日（0以下は100日）より前である場合はスルーする
                    string datestr = nav.GetAttribute("type", "");
                    DateTime scheduleDate;
                    DateTime dt;
                    TimeSpan ts;
                    try
                    {
                        // The type text is parsed with the current culture. If it is not a date,
                        // the exception is swallowed and the schedule is kept.
                        scheduleDate = DateTime.Parse(datestr);
                        dt = System.DateTime.Now;
                        // With removingDuration 30, the cutoff is now minus 30 days. With 0 or
                        // less, the cutoff is now minus 100 days.
                        ts = new TimeSpan(removingDuration > 0 ? removingDuration : 100, 0, 0, 0,0);

                        // Only a date strictly before the cutoff is skipped, so a schedule dated
                        // exactly at the cutoff is kept.
                        if(dt-ts > scheduleDate)
                        {
                            // continue jumps to the loop's while test, so the scan still advances
                            // to the next sibling.
                            continue;
                        }
                    }
                    catch
                    {
                    }

                    ChannelInfo ci = new ChannelInfo();
                    ci.info.dateType = nav.GetAttribute("type", "");
                    ci.info.defaultStage = nav.GetAttribute("defaultstage", "");

                    // si only serves as a cursor over the time elements. Its values are copied
                    // into a fresh ScheduleInfo on each pass, so the slots share no state with it.
                    ScheduleInfo si = new ScheduleInfo();
                    // The navigator is shared with si, so reading times moves this method's own
                    // position.
                    if (nav.MoveToFirstChild())
                    {
                        // ここから時刻情報を取得
                        si.Nav = nav;
                        // This stops when no further time element is found after the current
                        // position.
                        while (si.MoveToNext())
                        {
                            ScheduleInfo wk = new ScheduleInfo();
                            //原始領域
                            wk.X = scdX;
                            wk.Width = scdWidth;
                            wk.OffsetY = scdOffsetY;
                            //時刻関連
                            wk.StageName = si.StageName;
                            wk.StageFile = si.StageFile;
                            wk.StartHour = si.StartHour;
                            wk.StartMin = si.StartMin;
                            wk.EndHour = si.EndHour;
                            wk.EndMin = si.EndMin;
                            // OffsetY is assigned above, so this can place the slot correctly: Y
                            // becomes the start time code plus OffsetY.
                            wk.ChangeRectangleByTime();
                            ci.schedule.Add(wk);
                        }
                        nav = si.Nav;
                        // This returns from the time children to the schedule element so the outer
                        // sibling scan can continue.
                        nav.MoveToParent();
                    }
                    // Each schedule element becomes a child ChannelInfo, holding its date type and
                    // its time slots.
                    channel.Add(ci);
                    // flg is set only for schedules that pass the date filter. If every schedule
                    // is older than the cutoff, the method returns false even though the id and
                    // name were loaded.
                    flg = true;
                }
            } while (nav.MoveToNext());
            if (!flg)
            {
                return false;
            }
            // True means NextScreen, a channel and at least one kept schedule were found.
            return true;
        }

        public bool IsMatch(ChannelInfo target)
        {
            // All string fields are compared ordinally and case-sensitively.
            if (this.channelFile != target.channelFile) return false;
            if (this.channelFilePath != target.channelFilePath) return false;
            if (this.channelId != target.channelId) return false;
            if (this.channelName != target.channelName) return false;
            if (this.Index != target.Index) return false;
            // A null on only one side counts as a mismatch. Lists are compared in order, element
            // by element.
            if (this.info != null && target.info != null)
            {
                if (!this.info.IsMatch(target.info)) return false;
            }
            else if (this.info != null || target.info != null) return false;
            if (this.schedule != null && target.schedule != null)
            {
                if (this.schedule.Count != target.schedule.Count) return false;
                for (int i = 0; i < this.schedule.Count; i++)
                {
                    // Each item is cast to ScheduleInfo, so a list holding any other type throws
                    // InvalidCastException.
                    if (!((ScheduleInfo)this.schedule[i]).IsMatch((ScheduleInfo)target.schedule[i])) return false;
                }
            }
            else if (this.schedule != null || target.schedule != null) return false;
            if (this.channel != null && target.channel != null)
            {
                if (this.channel.Count != target.channel.Count) return false;
                for (int i = 0; i < this.channel.Count; i++)
                {
                    // Child channels are compared recursively with this same method, down through
                    // their own schedules.
                    if (!((ChannelInfo)this.channel[i]).IsMatch((ChannelInfo)target.channel[i])) return false;
                }
            }
            else if (this.channel != null || target.channel != null) return false;
            return true;
        }

        /// <summary>
        /// デバッグ用文字列化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This is empty until GetFromXml has read a channel name.
            return this.channelName;
        }
    }

    #region ChannelInfoSerializableクラス
    /// <summary>
    /// itemForCopyの持つ項目の一部分を、serialize可能な形にしたもの。<br />
    /// 以下の場合に使用する<br />
    /// ・コンピュータ間でのストレージコピーをする際に、クリップボード領域のデータが取れなくなるので、テンポラリファイルの形に書き出す場合。
    /// </summary>
    [Serializable]
    public class ChannelInfoSerializable
    {
        /// <summary>
        /// These two fields mirror Info, so a copied schedule keeps its date type and default
        /// stage.
        /// </summary>
        public string dateType;
        public string defaultStage;
        /// <summary>
        /// ScheduleInfo is marked Serializable with its navigator excluded, so this array can be
        /// written to a file.
        /// </summary>
        public ScheduleInfo[] schedule;
        /// <summary>
        /// 空スケジュールデータかどうかを示す
        /// </summary>
        public bool blankSchedule;
        /// <summary>
        /// コピーのタイプ
        /// </summary>
        public CopyType copyType;

        /// <summary>
        /// A new instance is a normal copy of a schedule that is not blank.
        /// </summary>
        public ChannelInfoSerializable()
        {
            blankSchedule = false;
            copyType = CopyType.Normal;
        }
    }
    #endregion
}
