/*
 * Keeps one saved object for undo, tagged with its kind. SetObject stores a copy of a schedule
 * list, or stores a channel object as given. Type and PreservedObject hand them back.
 */
using System;
using System.Collections;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    /// <summary>
    /// UndoInfoクラス
    /// </summary>
    public class UndoInfo
    {
        /// <summary>
        /// ArrayListObject and Undefined are aliases for 0 and 2, so they behave exactly like
        /// ScheduleInfo and None in the switch.
        /// </summary>
        public enum ObjectTypes
        {
            ScheduleInfo = 0,
            ChannelInfo = 1,
            None = 2,
            ArrayListObject = ScheduleInfo,	//スケジュール(ScheduleInfo)のArrayList
            Undefined = None,
        }
        private ObjectTypes type;		//退避するデータのタイプ
        private object preservedObject;	//退避オブジェクト

        public UndoInfo()
        {
            this.type = UndoInfo.ObjectTypes.None;
            this.preservedObject = null;
        }

        //型を決めて、退避オブジェクトをセットする。
        public bool SetObject(UndoInfo.ObjectTypes type, object obj)
        {
            switch (type)
            {
                case ObjectTypes.ScheduleInfo:
                    // Only schedule lists are copied; a channel is kept as it is given.
                    this.preservedObject = this.ProcScheduleInfo(obj);
                    this.type = ObjectTypes.ScheduleInfo;
                    break;
                case ObjectTypes.ChannelInfo:
                    this.preservedObject = obj;
                    this.type = ObjectTypes.ChannelInfo;
                    break;
                default:
                    this.type = ObjectTypes.None;
                    break;
            }
            // A null result, from an empty schedule list or a null channel object, resets the type
            // to None and reports false.
            if (this.preservedObject == null)
            {
                this.type = ObjectTypes.None;
                return false;
            }
            return true;
        }
        //スケジュール情報を複製する
        private object ProcScheduleInfo(object obj)
        {
            ArrayList ary = new ArrayList();
            // obj must be an ArrayList holding only ScheduleInfo items, or the cast throws. Each
            // item is copied with Clone, so the saved entries have their own field values but
            // share navigators with the originals.
            foreach (ScheduleInfo si in (ArrayList)obj)
            {
                ScheduleInfo si2 = new ScheduleInfo();
                si2 = si.Clone();
                ary.Add(si2);
            }
            if (ary.Count < 1)
            {
                return null;
            }
            return ary;
        }

        //プロパティ
        public ObjectTypes Type
        {
            get { return this.type; }
        }
        public object PreservedObject
        {
            get { return this.preservedObject; }
        }
    }
}
