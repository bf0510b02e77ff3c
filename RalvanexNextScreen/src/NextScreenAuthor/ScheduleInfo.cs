/*
 * Holds one schedule item for a time-line editor: a drawn rectangle, a start and end time, a stage
 * name and an edit state. Each time is kept both as hour and minute and as a count of minutes
 * since midnight, and the property setters recompute one form from the other.
 * ChangeRectangleByTime maps minutes to vertical units one to one, and the hit-test methods
 * compare points, rectangles and minute counts against that layout. GetFromXml positions a
 * navigator inside a file's schedule element, and each later MoveToNext call fills this same
 * object from the next time element.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;
using System.IO;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    /// <summary>
    /// スケジュール用の情報
    /// </summary>
    [Serializable]
    public class ScheduleInfo
    {
        /// <summary>
        /// The values are separate bits, so states can be combined with | and tested with &amp;.
        /// Normal is only another name for None.
        /// </summary>
        public enum OperateStatus : ushort
        {
            None = 0,
            Normal = None,
            Selected = 1,
            SizeU = 2,
            SizeL = 4,
            DoMove = 8,
            DragEnter = 16,
            DragLeave = 32,
            DragDrop = 64,
        }
        private float x;						//領域左上のX座標
        private float y;						//領域左上のY座標
        private float width;					//領域幅
        private float height;					//領域高さ
        private int startHour;					//開始時刻(時)
        private int startMin;					//開始時刻(分)
        private int endHour;					//終了時刻(時)
        private int endMin;						//終了時刻(分)
        private string stageName;				//ステージ名
        private string stageFile;				//ステージファイル(xmlファイル名のみ/フルパスではない。)
        private string command;					//コマンド番号
        /// <summary>
        /// Kept equal to startHour * 60 + startMin by the setters, so 9:30 is 570.
        /// </summary>
        private int startLongMin;				//開始時刻のタイコード
        private int endLongMin;					//終了時刻のタイムコード
        private float offsetY;					//チャンネル情報を表す矩形領域とのY座標のオフセット
        private Point cursorOffsetPoint;		//マウスカーソルとのオフセットを計算するための保存領域。
        private int prevScheduleOffsetLongMin;	//差替スケジュールを算出するタイムコード。
        private OperateStatus status;			//選択状態
        private string defaultStage;			//このスケジュールが含まれるチャンネルXMLのデフォルトステージファイル（表示用）

        private string fileName;					//該当するNS-XMLファイルのファイル名
        /// <summary>
        /// Excluded from serialization, so a deserialized copy has nav null.
        /// </summary>
        [NonSerialized]
        private XPathNavigator nav;					//該当XMLのナビゲータ
        /// <summary>
        /// True while MoveToNext may still find a time element. GetFromXml and the Nav setter set
        /// it, and MoveToNext clears it after reading the last sibling.
        /// </summary>
        private bool nextFlag;						//次要素の有無

        /// <summary>
        /// Only the layout is preset, to a 200 by 60 box at the origin. Strings stay null and times
        /// zero until they are set.
        /// </summary>
        public ScheduleInfo()
        {
            x = 0.0F;
            y = 0.0F;
            width = 200.0F;
            height = 60.0F;
            offsetY = 0.0F;
        }

        /// <summary>
        /// MemberwiseClone copies each field, so later changes to values and strings in one copy do
        /// not affect the other. nav, however, refers to the same navigator object, so moving it
        /// through one copy moves it for the other as well.
        /// </summary>
        public ScheduleInfo Clone()
        {
            return (ScheduleInfo)MemberwiseClone();
        }

        /// <summary>
        /// point の位置が、自己の矩形領域内かどうかを調べる。
        /// </summary>
        /// <param name="point">対象の座標</param>
        /// <returns></returns>
        public bool InRect(Point point)
        {
            // Edges count as inside: with x 10 and width 200, point X values 10 through 210 pass.
            if (point.X < this.x || point.X > this.width + this.x) return false;
            if (point.Y < this.y || point.Y > height + this.y) return false;
            return true;
        }

        /// <summary>
        /// rect が、自己の矩形領域内かどうかを調べる。
        /// </summary>
        /// <param name="rect">判定対象の矩形</param>
        /// <returns></returns>
        public bool OverRect(Rectangle rect)
        {
            // The float layout is truncated to whole pixels before Rectangle.IntersectsWith tests
            // for overlap, and rectangles that only share an edge do not count.
            Rectangle mine = new Rectangle((int)this.x, (int)this.y, (int)this.width, (int)this.height);

            return rect.IntersectsWith(mine);
        }

        /// <summary>
        /// 時刻が自分の開始時刻と終了時刻の間に入っているかどうかを調べる。
        /// </summary>
        /// <param name="longMin">判定対象のタイムコード</param>
        /// <returns></returns>
        public bool InTime(int longMin)
        {
            // Both ends are inclusive, so a schedule from 570 to 615 contains 570 and 615
            // themselves.
            if (longMin < this.startLongMin) return false;
            if (longMin > this.endLongMin) return false;
            return true;
        }

        /// <summary>
        /// point の座標が矩形の上端の線上にあるかどうかを調べる。
        /// </summary>
        /// <param name="point">対象の座標</param>
        /// <returns></returns>
        public bool OnUpperLine(Point point)
        {
            if (point.X < this.x || point.X > this.x + this.width) return false;
            // The integer Y must equal the float top edge exactly, so a fractional y never
            // matches. X uses the same inclusive range as InRect.
            if (point.Y != this.y) return false;
            return true;
        }
        /// <summary>
        /// point の座標が矩形の下端の線上にあるかどうかを調べる。
        /// </summary>
        /// <param name="point">対象の座標</param>
        /// <returns></returns>
        public bool OnLowerLine(Point point)
        {
            if (point.X < this.x || point.X > this.x + this.width) return false;
            if (point.Y != this.y + this.height) return false;
            return true;
        }

        //自信の時刻情報をもとに、矩形領域座標情報を修正する。
        public bool ChangeRectangleByTime()
        {
            try
            {
                // One minute is one vertical unit: 9:30 to 10:15 with offsetY 40 gives y 610 and
                // height 45.
                this.y = this.startLongMin + this.offsetY;
                this.height = (this.endLongMin + this.offsetY) - this.y;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 渡されたファイル名の内容から自信を再構成する
        /// </summary>
        /// <param name="fileName">対象となるシェジュールNS-XMLのファイルパス</param>
        /// <returns></returns>
        public bool GetFromXml(string fileName)
        {
            //引数で渡されたファイル名の検証
            if (!File.Exists(fileName))
            {
                //渡されたファイルがない時だけは、処理を抜ける。
                return true;
            }
            // fileName is recorded before loading, so it is kept even if the structure checks
            // below fail. XmlDocument.Load is not guarded here, and its exceptions reach the
            // caller.
            this.fileName = fileName;

            bool flag = false;
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(fileName);

            //ナビゲータのインスタンスを生成し、ファイルの構造をチェック
            this.nav = xdoc.CreateNavigator();
            // Each of the three loops steps into the current node and scans its siblings for one
            // name: NextScreen, then channel, then schedule. A missing level returns false and
            // leaves nav where the scan stopped.
            nav.MoveToFirstChild();
            do
            {
                if (nav.Name == "NextScreen")
                {
                    flag = true;
                    break;
                }
            } while (nav.MoveToNext());
            if (!flag)
            {
                return false;
            }
            flag = false;
            nav.MoveToFirstChild();
            do
            {
                if (nav.Name == "channel")
                {
                    flag = true;
                    break;
                }
            } while (nav.MoveToNext());
            if (!flag)
            {
                return false;
            }
            flag = false;
            nav.MoveToFirstChild();
            do
            {
                if (nav.Name == "schedule")
                {
                    // GetAttribute gives an empty string when the schedule element has no
                    // defaultstage attribute.
                    this.defaultStage = nav.GetAttribute("defaultstage", "");
                    flag = true;
                    break;
                }
            } while (nav.MoveToNext());
            if (!flag)
            {
                return false;
            }
            // nav is left on the first child of schedule, so the first MoveToNext starts its
            // search there.
            nav.MoveToFirstChild(); //time要素有無チェックのための下準備
            this.nextFlag = true;

            return true;
        }

        /// <summary>
        /// GetFromXMLで渡された、各ファイルを内容を再構成する
        /// </summary>
        /// <returns></returns>
        public bool MoveToNext()
        {
            // Once the last time element has been read, later calls return false at once without
            // touching nav.
            if (!this.nextFlag) return false;

            bool flag = false;
            char[] timespl = { ':' };

            do
            {
                // Nodes other than time are skipped until a time element or the end of the
                // siblings is reached. Reaching the end returns false with the fields unchanged.
                if (this.nav.Name == "time")
                {
                    this.stageName = nav.GetAttribute("stage", "");
                    this.stageFile = this.stageName; //対照チェック用にとっておく

                    //開始時刻の処理
                    string stime = nav.GetAttribute("start", "");
                    //終了時刻の処理
                    string etime = nav.GetAttribute("end", "");
                    //分解
                    string[] star = stime.Split(timespl);
                    string[] end = etime.Split(timespl);
                    // start and end must read as hour:minute, such as 09:30. A value without a
                    // colon makes index 1 throw IndexOutOfRangeException, and non-digits make
                    // int.Parse throw FormatException. Neither exception is caught here.
                    this.startHour = int.Parse(star[0]);
                    // The hour goes straight into the field and the minute through the property,
                    // whose setter then computes the minute count from both parts. So 09:30 gives
                    // startLongMin 570, and an end of 10:15 gives endLongMin 615.
                    this.StartMin = int.Parse(star[1]);
                    this.endHour = int.Parse(end[0]);
                    this.EndMin = int.Parse(end[1]);

                    // After a match, nav moves one sibling on and nextFlag records whether such a
                    // sibling exists, so the next call resumes from there.
                    flag = true;

                    //次要素の有無チェック
                    nextFlag = nav.MoveToNext();

                    break;
                }
            } while (this.nav.MoveToNext());

            return flag;
        }

        //あらゆるプロパティを比較し、一致したかどうかを調べる
        public bool IsMatch(ScheduleInfo target)
        {
            // Compares only the file, stage and time fields. Position, size, offsets, command and
            // status are ignored, so the same item drawn elsewhere still matches.
            if (this.defaultStage != target.defaultStage) return false;
            if (this.endHour != target.endHour) return false;
            if (this.endLongMin != target.endLongMin) return false;
            if (this.endMin != target.endMin) return false;
            if (this.fileName != target.fileName) return false;
            if (this.stageFile != target.stageFile) return false;
            if (this.stageName != target.stageName) return false;
            if (this.startHour != target.startHour) return false;
            if (this.startLongMin != target.startLongMin) return false;
            if (this.startMin != target.startMin) return false;
            return true;
        }

        //プロパティ定義
        public float X { set { this.x = value; } get { return this.x; } }					//表示用領域左上のX座標
        public float Y { set { this.y = value; } get { return this.y; } }					//表示用領域左上のY座標
        public float Width { set { this.width = value; } get { return this.width; } }		//表示用領域の幅
        public float Height { set { this.height = value; } get { return this.height; } }	//表示用領域の高さ
        public int StartHour						//開始時刻（時）
        {
            set
            {
                this.startHour = value;
                // Each hour or minute setter rebuilds the minute count from both parts, so setting
                // StartHour to 10 while startMin is 15 gives startLongMin 615.
                this.startLongMin = this.startHour * 60 + this.startMin;
            }
            get
            {
                return this.startHour;
            }
        }
        public int StartMin							//開始時刻（分）
        {
            set
            {
                this.startMin = value;
                this.startLongMin = this.startHour * 60 + this.startMin;
            }
            get
            {
                return this.startMin;
            }
        }
        public int EndHour							//終了時刻（時）
        {
            set
            {
                this.endHour = value;
                this.endLongMin = this.endHour * 60 + this.endMin;
            }
            get
            {
                return this.endHour;
            }
        }
        public int EndMin							//終了時刻（分）
        {
            set
            {
                this.endMin = value;
                this.endLongMin = this.endHour * 60 + this.endMin;
            }
            get
            {
                return this.endMin;
            }
        }
        public int StartLongMin						//開始時刻のタイコード
        {
            set
            {
                this.startLongMin = value;
                // Splits the count with integer division and remainder: 615 gives 10 and 15. No
                // range is enforced, so 1500 gives hour 25.
                this.startHour = this.startLongMin / 60;
                this.startMin = this.startLongMin % 60;
            }
            get
            {
                return this.startLongMin;
            }
        }
        public int EndLongMin						//終了時刻のタイコード
        {
            set
            {
                this.endLongMin = value;
                this.endHour = this.endLongMin / 60;
                this.endMin = this.endLongMin % 60;
            }
            get
            {
                return this.endLongMin;
            }
        }
        public string StageName						//ステージ名
        {
            set
            {
                this.stageName = value;
            }
            get
            {
                return this.stageName;
            }
        }
        public string StageFile						//ステージファイル名
        {
            set
            {
                this.stageFile = value;
            }
            get
            {
                return this.stageFile;
            }
        }
        public string DefaultStage					//デフォルトステージ名
        {
            set { this.defaultStage = value; }
            get { return this.defaultStage; }
        }
        public string Command						//コマンド番号
        {
            set
            {
                this.command = value;
            }
            get
            {
                return this.command;
            }
        }
        public OperateStatus Status					//選択状態
        {
            set
            {
                this.status = value;
            }
            get
            {
                return this.status;
            }
        }
        public float OffsetY						//チャンネル表示用の矩形領域に対するオフセット値
        {
            set
            {
                this.offsetY = value;
            }
            get
            {
                return this.offsetY;
            }
        }
        public Point CursorOffsetPoint				//マウスカーソルとのオフセットを計算する際の一時退避
        {
            set
            {
                this.cursorOffsetPoint = value;
            }
            get
            {
                return this.cursorOffsetPoint;
            }
        }
        public int PrevScheduleOffsetLongMin		//差替スケジュールを算出するためのタイムコード表示上での移動量
        {
            set
            {
                this.prevScheduleOffsetLongMin = value;
            }
            get
            {
                return this.prevScheduleOffsetLongMin;
            }
        }
        /// <summary>
        /// 該当する<schedule>のオブジェクト
        /// </summary>
        public XPathNavigator Nav
        {
            set
            {
                // Assigning a navigator sets nextFlag again, so MoveToNext reads time elements
                // from that navigator's position.
                this.nav = value;
                this.nextFlag = true;
            }
            get { return this.nav; }
        }

    }
}
