/*
 * Tracks a selection rectangle and eight small square grab handles around its edge. Assigning Rect
 * rebuilds all the handles. InHandle reports which handle a point falls in and remembers that
 * index as the current handle. The public selected, doResize and screenIndex fields and the Cursor
 * property are only stored here.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    public class SelectedRect
    {
        private Rectangle rect;				//選択矩形領域
        private Rectangle[] handleRect;		//ハンドル用矩形領域
        public bool selected;				//選択状態
        public bool doResize;				//リサイズ状態
        public int screenIndex;				//配置画面
        private int currentHandle;			//カレントのハンドル
        private Cursor cursor;				//カーソル

        public SelectedRect()
        {
            //ハンドルを8個用意
            handleRect = new Rectangle[8];
            // Until Rect is first assigned, all eight handles are empty rectangles at the origin,
            // so InHandle can match none of them.
            selected = false;
            doResize = false;
            currentHandle = -1;
        }

        //指定した座標がどのハンドルの領域に入っているかを判定
        public int InHandle(int x, int y){
            int i;
            int ret = -1;
            
            // Bounds are half-open, so a 5-pixel handle at X 8 covers 8 through 12. The loop does
            // not stop at a hit, so where handles overlap on a small rectangle the highest index
            // wins. -1 means no handle.
            for (i = 0; i < handleRect.Length; i++){
                if (x >= handleRect[i].X && x < handleRect[i].X + handleRect[i].Width
                    && y >= handleRect[i].Y && y < handleRect[i].Y + handleRect[i].Height
                    ){
                        ret = i;
                }
            }
            // The result is stored even when it is -1, so a miss clears the current handle.
            currentHandle = ret;
            return ret;
        }
        //カレントのハンドル
        public int CurrentHandle{
            get {
                return currentHandle;
            }
            set {
                currentHandle = value;
            }
        }

        /// <summary>
        /// ハンドル上のカーソル
        /// </summary>
        public Cursor Cursor{
            get {
                return cursor;
            }
            set {
                cursor = value;
            }
        }
        /// <summary>
        /// 選択矩形領域
        /// </summary>
        public Rectangle Rect{
            get {
                return rect;
            }
            set {
                rect = value;
                // Handles are numbered clockwise from the top-left corner, 0 to 7, each 5 by 5
                // around its point. Left and top handles start 2 pixels before their point, right
                // and bottom ones 3 pixels before. For rect (10, 20, 100, 50), handle 0 is at (8,
                // 18) and handle 4 is at (107, 67).
                int x, y;

                //左上
                handleRect[0] = new Rectangle(rect.X - 2, rect.Y - 2, 5, 5);
                //中央上
                x = (rect.X + (rect.Width / 2));
                handleRect[1] = new Rectangle(x - 2, rect.Y - 2, 5, 5);
                //右上
                x = (rect.X + rect.Width);
                handleRect[2] = new Rectangle(x - 3, rect.Y - 2, 5, 5);
                //右中
                y = (rect.Y + (rect.Height / 2));
                handleRect[3] = new Rectangle(x - 3, y - 2, 5, 5);
                //右下
                y = (rect.Y + rect.Height);
                handleRect[4] = new Rectangle(x - 3, y - 3, 5, 5);
                //中央下
                x = (rect.X + rect.Width / 2);
                handleRect[5] = new Rectangle(x - 2, y - 3, 5, 5);
                //左下
                handleRect[6] = new Rectangle(rect.X - 2, y - 3, 5, 5);
                //左中央
                y = (rect.Y + (rect.Height / 2));
                handleRect[7] = new Rectangle(rect.X - 2, y - 2, 5, 5);
            }
        }
        /// <summary>
        /// ハンドル用矩形領域
        /// </summary>
        public Rectangle[] HandleRect{
            // Returns the internal array itself, so changing its elements changes what InHandle
            // tests.
            get {
                return handleRect;
            }
        }
    }
}
