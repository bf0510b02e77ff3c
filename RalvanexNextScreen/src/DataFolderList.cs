/*
 * Keeps a list of named folders in memory and loads it from, or saves it to, a UTF-8 text file
 * with one tab-separated name and path per line. The file path is either the program's startup
 * folder joined with DefaultFileName or the one given to the constructor. Read appends the valid
 * lines of the file to Items, and Write rewrites the whole file from Items. The lookup methods
 * search Items by name or path without regard to case. The selection methods treat the Selected
 * flags of the items as a single choice.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using System.IO;

namespace Ralvanex.NextScreen
{
    /// <summary>
    /// ShowManagerにて、作業フォルダの選択に使用。
    /// キャッシュフォルダの設定ファイルには使用できない。
    /// </summary>
    public class DataFolderList
    {
        /// <summary>
        /// デフォルトの保存ファイル名
        /// </summary>
        public const string DefaultFileName = "datafolderlist.cfg";

        /// <summary>
        /// Both constructors create this list empty. The Items setter can replace it, and a null
        /// value would make the other members throw.
        /// </summary>
        List<FolderItem> items;

        /// <summary>
        /// 構成するアイテムのリスト
        /// </summary>
        public List<FolderItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// 読み書きする場所
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        string filePath = string.Empty;

        /// <summary>
        /// 普通のコンストラクタ。相対パスでファイルにアクセスする
        /// </summary>
        public DataFolderList()
        {
            // Application.StartupPath is the folder of the running executable, so the default file
            // sits next to it whatever the current directory is.
            filePath = Path.Combine(Application.StartupPath, DefaultFileName);
            items = new List<FolderItem>();
        }

        /// <summary>
        /// 指定したファイル名で初期化する場合のコンストラクタ
        /// </summary>
        /// <param name="filePath"></param>
        public DataFolderList(string filePath)
        {
            this.filePath = filePath;
            items = new List<FolderItem>();
        }

        /// <summary>
        /// 設定ファイルから読み込む。ファイルがない場合は例外は起こさず、読み込みはスルーする
        /// </summary>
        public void Read()
        {
            // A missing file leaves Items unchanged and raises no error. Read does not clear Items
            // first, so calling it twice adds each valid entry of the file twice.
            if(!File.Exists(filePath))
            {
                //無い場合はスルー
                return;
            }
            StreamReader sr = null;
            try
            {
                string sepchar = "\t";
                char[] sep = sepchar.ToCharArray();
                sr = new StreamReader(filePath, Encoding.UTF8);

                while (sr.Peek() >= 0)
                {
                    string line = sr.ReadLine();
                    // Each line must hold at least one tab. A line without one, an empty line
                    // included, splits into a single element, so parsed[1] throws. The catch below
                    // then wraps that exception, and the items added before it stay in the list.
                    string[] parsed = line.Split(sep);

                    FolderItem item = new FolderItem();

                    item.Name = parsed[0];
                    item.Path = parsed[1];

                    //正しくない項目を排除
                    if ((item.Name != string.Empty) && (item.Path != string.Empty)
                        &&(Directory.Exists(item.Path)))
                    {
                        // An entry is dropped without notice if its name or path is empty or if
                        // the path is not an existing directory, so a folder removed since the
                        // last Write disappears from the list.
                        items.Add(item);
                    }
                }
               
            }
            catch (Exception e)
            {
                // Any failure, from opening the file to a short line, reaches the caller as a new
                // Exception with the original as InnerException.
                throw new Exception("ファイルの書き込みに失敗しました。", e);
            }
            finally
            {
                // sr stays null if the StreamReader constructor failed, leaving nothing to close.
                // An error while closing is discarded so that it cannot replace the exception from
                // the try block.
                if (sr != null)
                {
                    try
                    {
                        sr.Close();
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// 設定ファイルへ書き込む
        /// </summary>
        public void Write()
        {
            StreamWriter sw = null;
            try
            {
                // append is false, so the file is replaced, and an empty Items list leaves an
                // empty file.
                sw = new StreamWriter(filePath, false, Encoding.UTF8);
                foreach (FolderItem item in items)
                {
                    // Name and path are joined by one tab, the separator Read splits on, so
                    // neither value may contain a tab if Read is to get the same pair back.
                    string line = item.Name + "\t" + item.Path;
                    sw.WriteLine(line);
                }
                sw.Flush();
            }
            catch (Exception e)
            {
                throw new Exception("ファイルへの書き込みに失敗しました。", e);
            }
            finally
            {
                if (sw != null)
                {
                    try
                    {
                        sw.Close();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// <paramref name="path"/>改名文字列に一致するIndex番号を探す
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public int GetIndexMatchPath(string path)
        {
            // -1 is never a list index, so no item is skipped.
            return GetIndexMatchPath(path, -1);
        }
        /// <summary>
        /// <paramref name="path"/>改名文字列に一致する<paramref name="excepted"/>のIndex番号を探す
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public int GetIndexMatchPath(string path,int excepted)
        {
            // Returns the first index whose Path equals path ignoring case, passing over the index
            // excepted. For C:\Data and c:\data at indexes 0 and 1, a call with excepted 0 returns
            // 1 and a call with -1 returns 0. No match gives -1.
            int c = 0;
            foreach (FolderItem item in items)
            {
                if ((string.Compare(item.Path, path, true) == 0)&&(c!=excepted))
                {
                    return c;
                }
                c++;
            }
            return -1;
        }
        /// <summary>
        /// <paramref name="name"/>改名文字列に一致するIndex番号を探す
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetIndexMatchName(string name)
        {
            return GetIndexMatchName(name, -1);
        }

        /// <summary>
        /// <paramref name="name"/>改名文字列に一致するIndex番号を探す
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetIndexMatchName(string name, int excepted)
        {
            // Same search as GetIndexMatchPath but on Name, again ignoring case and skipping the
            // index excepted.
            int c = 0;
            foreach (FolderItem item in items)
            {
                if ((string.Compare(item.Name, name, true) == 0)&&(c!=excepted))
                {
                    return c;
                }
                c++;
            }
            return -1;
        }

        /// <summary>
        /// すべての選択状態を解除
        /// </summary>
        public void ClearAllSelected()
        {
            if (items.Count < 1)
            {
                return;
            }
            //最後まで忘れずに解除して帰る
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Selected = false;
            }
        }

        /// <summary>
        /// Marks only the item at index as selected and clears every other one. An index outside 0
        /// to Count-1 leaves every item unselected.
        /// </summary>
        public void SetSelected(int index)
        {
            if (items.Count < 1)
            {
                return;
            }
            //一つのアイテムを選択状態にし、他をすべて解除して帰る
            for (int i = 0; i < items.Count; i++)
            {
                if (i == index)
                {
                    items[i].Selected = true;
                }
                else
                {
                    items[i].Selected = false;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first selected item, or -1 when the list is empty or nothing is
        /// selected. If several items were set directly, only the lowest index is reported.
        /// </summary>
        public int GetSelectedIndex()
        {
            if (items.Count < 1)
            {
                return -1;
            }
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Selected)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 名前とパスを記録するノード
        /// </summary>
        public class FolderItem : IComparable
        {
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            string name = string.Empty;



            public string Path
            {
                get { return path; }
                set
                {
                    path = value;
                }
            }
            string path = string.Empty;


            public bool Selected
            {
                get { return selected; }
                set { selected = value; }
            }
            bool selected = false;



            /// <summary>
            /// Orders items by Name alone with the culture-sensitive, case-sensitive
            /// string.Compare, so List.Sort arranges them by name. obj must be a FolderItem or the
            /// cast throws InvalidCastException.
            /// </summary>
            public int CompareTo(object obj)
            {
                FolderItem other = (FolderItem)obj;
                return string.Compare(this.name, other.name);
            }
        }
    }
}
