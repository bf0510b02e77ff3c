/*
 * Holds a time of day as hour, minute and a count of minutes since midnight. Seconds are stored
 * separately and are not part of that count. Setting Hour or Min recomputes the count, and setting
 * LongMin splits it back into parts. SetFromCursorPos turns a vertical pixel distance into a time
 * at one pixel per minute.
 */
using System.Drawing;
namespace Ralvanex.NextScreen.NextScreenAuthor
{
    public class ScheduleTime
    {
        private int hour;
        private int min;
        private int sec;
        private int longMin;

        public ScheduleTime()
        {
            hour = 0;
            min = 0;
            sec = 0;
            longMin = 0;
        }
        /// <summary>
        /// cursorPos の位置と backGroundPos の位置から、
        /// 時刻を逆算するメソッド
        /// </summary>
        /// <param name="cursorPos">マウスカーソルの座標</param>
        /// <param name="backGroundPos">矩形領域の左上の座標</param>
        public void SetFromCursorPos(Point cursorPos, Point backGroundPos)
        {
            // A cursor 570 pixels below the top gives 570 / 60 = 9 and 570 % 60 = 30, so 9:30. A
            // distance of 1500 gives hour 25, which is clamped to 23:59.
            int timeH = (cursorPos.Y - backGroundPos.Y) / 60;	//時
            int timeM = (cursorPos.Y - backGroundPos.Y) % 60;	//分
            if (timeH < 0)
            {
                timeH = 0;
            }
            else if (timeH > 23)
            {
                timeH = 23;
                timeM = 59;
            }
            // C# division truncates toward zero, so a distance of -30 gives hour 0 and minute -30,
            // which is raised to 0, giving 0:00.
            if (timeM < 0)
            {
                timeM = 0;
            }
            else if (timeM > 59)
            {
                timeM = 59;
            }
            //基礎情報の生成//
            Hour = timeH;
            Min = timeM;
        }

        private void SetLongMin()
        {
            this.longMin = this.hour * 60 + this.min;
        }
        /// <summary>
        /// 1日の最初の時，分からのオフセット時間取得・設定
        /// </summary>
        public int LongMin
        {
            set
            {
                this.longMin = value;
                try
                {
                    // No range is checked here, so 1500 gives hour 25, and a negative count gives
                    // a negative minute.
                    this.hour = this.longMin / 60;
                    this.min = this.longMin % 60;
                }
                catch
                {
                }
            }
            get
            {
                return this.longMin;
            }
        }
        /// <summary>
        /// 時刻（時）
        /// </summary>
        public int Hour
        {
            set
            {
                this.hour = value;
                SetLongMin();
            }
            get
            {
                return this.hour;
            }
        }
        /// <summary>
        /// 時刻（分）
        /// </summary>
        public int Min
        {
            set
            {
                this.min = value;
                SetLongMin();
            }
            get
            {
                return this.min;
            }
        }
        /// <summary>
        /// 時刻（秒）
        /// </summary>
        public int Sec
        {
            set
            {
                this.sec = value;
            }
            get
            {
                return this.sec;
            }
        }
    }
}
