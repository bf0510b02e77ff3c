using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// ステージの編集画面(MDI子ウィンドウ)です。
	/// ステージを拡大率 Rait で描き、スクリーンを矩形で表示します。マウスで選択・移動・リサイズします。
	/// screenObjects と screenTimeLineObjs は同じ添字で対応し、添字 0 が最背面です。
	/// </summary>
	public class StageWindow : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private StageCanvas panel_canvas;

		private Size defaultSize;
		/// <summary>
		/// InitializeComponent 直後のサイズ(既定の配置で使う)
		/// </summary>
		public new Size DefaultSize
		{
			get { return defaultSize; }
		}

		/// <summary>
		/// ステージ情報
		/// </summary>
		public StageInfo stage;
		/// <summary>
		/// スクリーン(Z順、0が最背面)
		/// </summary>
		public List<ScreenObject> screenObjects = new List<ScreenObject>();
		/// <summary>
		/// スクリーンごとのシーケンス(screenObjects と同じ添字)
		/// </summary>
		public List<ScreenTimeLineObject> screenTimeLineObjs = new List<ScreenTimeLineObject>();
		/// <summary>
		/// 選択枠(編集画面の座標)
		/// </summary>
		public SelectedRect selectedRect = new SelectedRect();
		/// <summary>
		/// 元に戻す／やり直し
		/// </summary>
		public StageUndoStack undoStack = new StageUndoStack();

		// 変更されたかどうかを調べるための、読込時・保存時の値
		public StageInfo orgStageObj;
		public List<ScreenObject> orgScreenObjects = new List<ScreenObject>();
		public List<ScreenTimeLineObject> orgScreenTimeLineObjs = new List<ScreenTimeLineObject>();

		/// <summary>
		/// 使用済みの最大スクリーンID
		/// </summary>
		public int lastID = 0;
		/// <summary>
		/// 使用済みの最大Z
		/// </summary>
		public int lastZindex = 0;

		private double rait = 0.5;
		private bool useGrid = false;

		// マウス操作
		private Point dragStart;
		private Rectangle dragOrgRect;
		private bool undoPushedOnDrag = false;

		// グリッドの間隔(実際の画面のピクセル)
		private const int GridSize = 20;
		// タイムラインの1行の高さ
		private const int PlateStep = 27;

		public StageWindow()
		{
			InitializeComponent();
			this.defaultSize = this.Size;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.panel_canvas = new StageCanvas();
			this.SuspendLayout();
			//
			// panel_canvas
			//
			this.panel_canvas.BackColor = System.Drawing.Color.Gray;
			this.panel_canvas.Location = new System.Drawing.Point(0, 0);
			this.panel_canvas.Name = "panel_canvas";
			this.panel_canvas.Size = new System.Drawing.Size(980, 560);
			this.panel_canvas.TabIndex = 0;
			this.panel_canvas.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_canvas_Paint);
			this.panel_canvas.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_canvas_MouseDown);
			this.panel_canvas.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel_canvas_MouseMove);
			this.panel_canvas.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel_canvas_MouseUp);
			//
			// StageWindow
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.Gray;
			this.ClientSize = new System.Drawing.Size(640, 400);
			this.Controls.Add(this.panel_canvas);
			this.Name = "StageWindow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ステージ";
			this.Load += new System.EventHandler(this.StageWindow_Load);
			this.Activated += new System.EventHandler(this.StageWindow_Activated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StageWindow_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.StageWindow_FormClosed);
			this.ResumeLayout(false);
		}
		#endregion

		private NsAuthor ns
		{
			get { return (NsAuthor)this.MdiParent; }
		}

		#region 読込
		/// <summary>
		/// 現在のステージファイルを読み込みます。TimeLine より先に表示されるので、ここで読みます。
		/// </summary>
		private void StageWindow_Load(object sender, EventArgs e)
		{
			this.rait = ns.rait;
			string dataDir = ns.Config.DataDir;
			string path = Path.Combine(Path.Combine(dataDir, "stage"), ns.currentStageFile);

			// 背景画像は DataDir から読むので、先に DataDir を設定する
			stage = new StageInfo();
			stage.DataDir = dataDir;
			stage.Rait = this.rait;
			stage.GetFromXml(path);

			try
			{
				ScreenObject reader = new ScreenObject();
				reader.GetFromXml(path);
				while (reader.MoveToNext())
				{
					ScreenObject so = reader.ShallowCopy();
					so.Rait = this.rait;
					screenObjects.Add(so);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "スクリーン情報を読めません。\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			screenObjects.Sort(delegate(ScreenObject a, ScreenObject b) { return a.Z.CompareTo(b.Z); });

			foreach (ScreenObject so in screenObjects)
			{
				int id;
				if (int.TryParse(so.screenID, out id) && id > lastID)
				{
					lastID = id;
				}
				if (so.Z > lastZindex)
				{
					lastZindex = so.Z;
				}
			}
			for (int i = 0; i < screenObjects.Count; i++)
			{
				screenTimeLineObjs.Add(CreateScreenTimeLineObject(screenObjects[i], i));
			}

			this.Text = "ステージ - " + ns.currentStageFile;
			ResizeCanvas();
		}

		private void StageWindow_Activated(object sender, EventArgs e)
		{
			ns.lastActivateWindow = this;
		}
		#endregion

		#region 拡大率・グリッド
		/// <summary>
		/// 拡大率(実際の画面のピクセルから編集画面のピクセルへの比率)
		/// </summary>
		public double Rait
		{
			get { return rait; }
			set
			{
				rait = value;
				if (stage != null)
				{
					stage.Rait = value;
				}
				foreach (ScreenObject so in screenObjects)
				{
					so.Rait = value;
				}
				UpdateSelectedRect();
				ResizeCanvas();
				this.Invalidate(true);
			}
		}

		/// <summary>
		/// グリッドを表示するか
		/// </summary>
		public bool UseGrid
		{
			get { return useGrid; }
			set
			{
				useGrid = value;
				this.panel_canvas.Invalidate();
			}
		}

		/// <summary>
		/// 描画領域をステージ(とはみ出したスクリーン)の大きさにする
		/// </summary>
		private void ResizeCanvas()
		{
			if (stage == null)
				return;
			int w = stage.VWidth;
			int h = stage.VHeight;
			foreach (ScreenObject so in screenObjects)
			{
				w = Math.Max(w, so.VX + so.VWidth);
				h = Math.Max(h, so.VY + so.VHeight);
			}
			this.panel_canvas.Size = new Size(w + 20, h + 20);
		}

		private void UpdateSelectedRect()
		{
			int i = GetSelectedScreenIndex();
			if (i < 0)
				return;
			ScreenObject so = screenObjects[i];
			selectedRect.Rect = new Rectangle(so.VX, so.VY, so.VWidth, so.VHeight);
		}
		#endregion

		#region 描画
		private void panel_canvas_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(Color.Gray);
			if (stage == null)
				return;

			Rectangle stageRect = new Rectangle(0, 0, stage.VWidth, stage.VHeight);
			using (SolidBrush b = new SolidBrush(ToColor(stage.BgColor, Color.Black)))
			{
				g.FillRectangle(b, stageRect);
			}
			if (stage.Image != null && !string.IsNullOrEmpty(stage.BgImage))
			{
				g.DrawImage(stage.Image, stageRect);
			}
			g.DrawRectangle(Pens.Black, 0, 0, stage.VWidth, stage.VHeight);

			if (useGrid)
			{
				using (Pen p = new Pen(Color.FromArgb(96, Color.White)))
				{
					double step = GridSize * rait;
					for (double x = step; x < stage.VWidth; x += step)
					{
						g.DrawLine(p, (int)x, 0, (int)x, stage.VHeight);
					}
					for (double y = step; y < stage.VHeight; y += step)
					{
						g.DrawLine(p, 0, (int)y, stage.VWidth, (int)y);
					}
				}
			}

			// 最前面が最後に描かれるよう、リストの順に描く
			foreach (ScreenObject so in screenObjects)
			{
				Rectangle r = new Rectangle(so.VX, so.VY, so.VWidth, so.VHeight);
				Color back = ToColor(so.BackColor, string.Compare(so.screenType, "tv", true) == 0 ? Color.DarkMagenta : Color.Black);
				using (SolidBrush b = new SolidBrush(back))
				{
					g.FillRectangle(b, r);
				}
				g.DrawRectangle(Pens.White, r.X, r.Y, r.Width - 1, r.Height - 1);
				string text = so.name + "\r\n" + GetScreenTypeName(so.screenType) + "\r\n" + so.Width + " x " + so.Height;
				if (so.lockScreen)
				{
					text += "\r\n(ロック)";
				}
				Color fore = (back.GetBrightness() > 0.6f) ? Color.Black : Color.White;
				using (SolidBrush fb = new SolidBrush(fore))
				{
					g.DrawString(text, this.Font, fb, new RectangleF(r.X + 3, r.Y + 3, Math.Max(r.Width - 6, 1), Math.Max(r.Height - 6, 1)));
				}
			}

			if (selectedRect.selected && GetSelectedScreenIndex() >= 0)
			{
				using (Pen p = new Pen(Color.Tomato, 1))
				{
					Rectangle r = selectedRect.Rect;
					g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
				}
				bool locked = screenObjects[GetSelectedScreenIndex()].lockScreen;
				foreach (Rectangle h in selectedRect.HandleRect)
				{
					g.FillRectangle(locked ? Brushes.Gray : Brushes.White, h);
					g.DrawRectangle(Pens.Black, h.X, h.Y, h.Width - 1, h.Height - 1);
				}
			}
		}

		private static string GetScreenTypeName(string screenType)
		{
			if (string.Compare(screenType, "multi", true) == 0)
				return "マルチメディア";
			if (string.Compare(screenType, "telop", true) == 0)
				return "テロップ";
			if (string.Compare(screenType, "tv", true) == 0)
				return "TV";
			return screenType;
		}

		internal static Color ToColor(string html, Color defaultColor)
		{
			if (string.IsNullOrEmpty(html))
				return defaultColor;
			try
			{
				return ColorTranslator.FromHtml(html);
			}
			catch
			{
				return defaultColor;
			}
		}
		#endregion

		#region マウス操作
		private void panel_canvas_MouseDown(object sender, MouseEventArgs e)
		{
			ns.lastActivateWindow = this;
			int index = GetSelectedScreenIndex();

			// 選択中のスクリーンのハンドル上ならリサイズを始める
			if (e.Button == MouseButtons.Left && index >= 0 && selectedRect.selected
				&& !screenObjects[index].lockScreen && selectedRect.InHandle(e.X, e.Y) >= 0)
			{
				PushUndoStack(false, true, false);
				selectedRect.doResize = true;
				ns.scrPropHnd.doDragResize = true;
				dragStart = e.Location;
				dragOrgRect = selectedRect.Rect;
				return;
			}

			// 前面のスクリーンから順に当たり判定
			for (int i = screenObjects.Count - 1; i >= 0; i--)
			{
				ScreenObject so = screenObjects[i];
				if (so.InRect(e.X, e.Y))
				{
					ns.tlh.ScreenTimeLineObj_Activate(screenTimeLineObjs[i]);
					ns.tlh.UnSelectAllTimeLineObjects();
					if (e.Button == MouseButtons.Left)
					{
						so.doDrag = !so.lockScreen;
						undoPushedOnDrag = false;
						dragStart = e.Location;
						dragOrgRect = new Rectangle(so.VX, so.VY, so.VWidth, so.VHeight);
						ns.scrPropHnd.doDragResize = so.doDrag;
					}
					this.panel_canvas.Invalidate();
					return;
				}
			}

			// 何もない所なら選択を解除
			UnSelectAll();
			ns.scrPropHnd.propertyDisable();
			this.panel_canvas.Invalidate();
		}

		private void panel_canvas_MouseMove(object sender, MouseEventArgs e)
		{
			int index = GetSelectedScreenIndex();
			if (index >= 0 && selectedRect.doResize)
			{
				ResizeScreen(screenObjects[index], e.X - dragStart.X, e.Y - dragStart.Y);
				ShowValuesWhileDragging(screenObjects[index]);
				return;
			}
			if (index >= 0 && screenObjects[index].doDrag && e.Button == MouseButtons.Left)
			{
				int dx = e.X - dragStart.X;
				int dy = e.Y - dragStart.Y;
				if (dx == 0 && dy == 0)
					return;
				if (!undoPushedOnDrag)
				{
					PushUndoStack(false, true, false);
					undoPushedOnDrag = true;
				}
				ScreenObject so = screenObjects[index];
				so.VX = Math.Max(0, dragOrgRect.X + dx);
				so.VY = Math.Max(0, dragOrgRect.Y + dy);
				ShowValuesWhileDragging(so);
				return;
			}
			if (e.Button == MouseButtons.None)
			{
				SetCursor(e.X, e.Y);
			}
		}

		private void panel_canvas_MouseUp(object sender, MouseEventArgs e)
		{
			int index = GetSelectedScreenIndex();
			bool dragged = selectedRect.doResize;
			selectedRect.doResize = false;
			foreach (ScreenObject so in screenObjects)
			{
				dragged |= so.doDrag;
				so.doDrag = false;
			}
			ns.scrPropHnd.doDragResize = false;
			if (dragged && index >= 0)
			{
				ScreenObject so = screenObjects[index];
				ns.scrPropHnd.propertyActivate(so);
				ChangeScreenTimeLineObject(so.screenID);
				ResizeCanvas();
				this.panel_canvas.Invalidate();
			}
		}

		/// <summary>
		/// つかんだハンドルに合わせて大きさを変える(最小 8 ピクセル)
		/// </summary>
		private void ResizeScreen(ScreenObject so, int dx, int dy)
		{
			const int min = 8;
			int left = dragOrgRect.Left;
			int top = dragOrgRect.Top;
			int right = dragOrgRect.Right;
			int bottom = dragOrgRect.Bottom;
			switch (selectedRect.CurrentHandle)
			{
				case 0: left += dx; top += dy; break;
				case 1: top += dy; break;
				case 2: right += dx; top += dy; break;
				case 3: right += dx; break;
				case 4: right += dx; bottom += dy; break;
				case 5: bottom += dy; break;
				case 6: left += dx; bottom += dy; break;
				case 7: left += dx; break;
			}
			left = Math.Max(0, Math.Min(left, dragOrgRect.Right - min));
			top = Math.Max(0, Math.Min(top, dragOrgRect.Bottom - min));
			right = Math.Max(right, left + min);
			bottom = Math.Max(bottom, top + min);
			so.VX = left;
			so.VY = top;
			so.VWidth = right - left;
			so.VHeight = bottom - top;
		}

		/// <summary>
		/// ドラッグ中の値を選択枠とスクリーンのプロパティーに表示する
		/// </summary>
		private void ShowValuesWhileDragging(ScreenObject so)
		{
			selectedRect.Rect = new Rectangle(so.VX, so.VY, so.VWidth, so.VHeight);
			ScreenProperty sp = ns.scrPropHnd;
			sp.numericUpDown_x.Value = so.X;
			sp.numericUpDown_y.Value = so.Y;
			sp.numericUpDown_width.Value = so.Width;
			sp.numericUpDown_height.Value = so.Height;
			this.panel_canvas.Invalidate();
		}

		private void SetCursor(int x, int y)
		{
			int index = GetSelectedScreenIndex();
			Cursor c = Cursors.Default;
			if (index >= 0 && selectedRect.selected && !screenObjects[index].lockScreen)
			{
				switch (selectedRect.InHandle(x, y))
				{
					case 0: case 4: c = Cursors.SizeNWSE; break;
					case 2: case 6: c = Cursors.SizeNESW; break;
					case 1: case 5: c = Cursors.SizeNS; break;
					case 3: case 7: c = Cursors.SizeWE; break;
				}
			}
			if (c == Cursors.Default)
			{
				foreach (ScreenObject so in screenObjects)
				{
					if (so.InRect(x, y) && !so.lockScreen)
					{
						c = Cursors.SizeAll;
						break;
					}
				}
			}
			this.panel_canvas.Cursor = c;
		}

		private void UnSelectAll()
		{
			foreach (ScreenObject so in screenObjects)
			{
				so.selected = false;
				so.doDrag = false;
			}
			foreach (ScreenTimeLineObject stlo in screenTimeLineObjs)
			{
				stlo.selected = false;
				stlo.Refresh();
			}
			selectedRect.selected = false;
		}
		#endregion

		#region スクリーンの追加・削除
		/// <summary>
		/// スクリーンと対応するシーケンスの行を末尾(最前面)に加えます。
		/// TimeLine への追加と元に戻す情報は呼び出し元が行います。
		/// </summary>
		public void AddScreenObject(ScreenObject so)
		{
			screenObjects.Add(so);
			screenTimeLineObjs.Add(CreateScreenTimeLineObject(so, screenObjects.Count - 1));
			ResizeCanvas();
		}

		private ScreenTimeLineObject CreateScreenTimeLineObject(ScreenObject so, int index)
		{
			ScreenTimeLineObject stlo = new ScreenTimeLineObject();
			stlo.screenID = so.screenID;
			stlo.screenName = so.name;
			stlo.screenType = so.screenType;
			stlo.z = so.Z;
			stlo.parentScreenObject = so;
			stlo.BackColor = ToColor(so.BackColor, Color.Black);
			stlo.Location = new Point(0, PlateStep * index);
			stlo.Size = new Size(102, 26);
			return stlo;
		}

		/// <summary>
		/// スクリーンを削除します。ロックされたスクリーンは削除しません。
		/// </summary>
		public void RemoveScreenObject(string screenID)
		{
			int index = GetScreenObjectIndex(screenID);
			if (index < 0 || screenObjects[index].lockScreen)
				return;

			PushUndoStack(false, true, true);
			ScreenObject removed = screenObjects[index];
			foreach (ScreenObject other in screenObjects)
			{
				if (other != removed)
				{
					other.RemoveWaitEvent(removed.raiseEventList, screenID);
				}
			}

			ScreenTimeLineObject stlo = screenTimeLineObjs[index];
			screenObjects.RemoveAt(index);
			screenTimeLineObjs.RemoveAt(index);
			foreach (TimeLineObject tlo in stlo.tlo)
			{
				tlo.Dispose();
			}
			stlo.Dispose();
			// 行は位置で並ぶので最後の背景行を外し、残りは CorrectScreenTimeLineObject で合わせる
			List<TimeLineBackGroundObject> rows = ns.tlh.main_bg_panelList;
			if (rows != null && rows.Count > screenObjects.Count)
			{
				TimeLineBackGroundObject last = rows[rows.Count - 1];
				rows.RemoveAt(rows.Count - 1);
				last.Dispose();
			}

			UnSelectAll();
			ns.scrPropHnd.propertyDisable();
			CorrectScreenTimeLineObject();
			ResizeCanvas();
			this.Refresh();
		}
		#endregion

		#region コピー・貼り付け
		/// <summary>
		/// 選択中のスクリーンを、そのコンテンツと一緒にクリップボードに置きます。
		/// </summary>
		public void CopyScreenObject()
		{
			int index = GetSelectedScreenIndex();
			if (index < 0)
				return;
			ScreenObjectBase b = screenObjects[index].CopyBaseObject();
			b.contents = new List<ContentObjectBase>();
			foreach (TimeLineObject tlo in screenTimeLineObjs[index].tlo)
			{
				b.contents.Add(tlo.GetContentObject().CopyBaseObject());
			}
			// DataObject に包むと、型名の形式で置かれる(Mono でも型で取り出せる)
			Clipboard.SetDataObject(new DataObject(b));
		}

		/// <summary>
		/// クリップボードのスクリーンを新しいIDで最前面に貼り付けます。
		/// </summary>
		public void PasteScreenObject()
		{
			IDataObject data = Clipboard.GetDataObject();
			if (data == null || !data.GetDataPresent(typeof(ScreenObjectBase)))
				return;
			ScreenObjectBase b = data.GetData(typeof(ScreenObjectBase)) as ScreenObjectBase;
			if (b == null)
				return;
			bool tv = string.Compare(b.screenType, "tv", true) == 0;
			if (tv)
			{
				foreach (ScreenObject so in screenObjects)
				{
					if (string.Compare(so.screenType, "tv", true) == 0)
					{
						string message = "TVスクリーンを追加できません。\nTVスクリーンは１つのステージに１つだけ配置することができます。";
						MessageBox.Show(this, message, "TVスクリーンの追加", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						return;
					}
				}
			}

			PushUndoStack(false, true, true);
			ScreenObject m = new ScreenObject(b);
			lastID++;
			m.screenID = lastID.ToString();
			lastZindex++;
			m.Z = lastZindex;
			m.X = m.X + 20;
			m.Y = m.Y + 20;
			m.Rait = this.rait;
			// イベントはIDで結ばれるので、貼り付けたスクリーンには持ち込まない
			m.raiseEventList.Clear();
			m.waitEventList.Clear();
			m.contents.Clear();
			AddScreenObject(m);
			ScreenTimeLineObject stlo = screenTimeLineObjs[screenTimeLineObjs.Count - 1];
			ns.tlh.AddScreenTimeLineObject(stlo);
			if (tv && b.contents.Count == 0)
			{
				ns.tlh.AddDefaultTvTimelineObject(m.screenID);
			}
			foreach (ContentObjectBase c in b.contents)
			{
				ContentObject co = new ContentObject(c);
				co.screenID = m.screenID;
				ns.tlh.AddTimeLineObject(co);
			}
			CorrectScreenTimeLineObject();
			ns.tlh.ScreenTimeLineObj_Activate(stlo);
			ns.tlh.UnSelectAllTimeLineObjects();
			this.Refresh();
		}
		#endregion

		#region 重なり順
		/// <summary>
		/// 1つ前面へ
		/// </summary>
		public void MoveScreenObjectToFront(string screenID)
		{
			int index = GetScreenObjectIndex(screenID);
			MoveScreenObject(index, index + 1);
		}

		/// <summary>
		/// 1つ背面へ
		/// </summary>
		public void MoveScreenObjectToBack(string screenID)
		{
			int index = GetScreenObjectIndex(screenID);
			MoveScreenObject(index, index - 1);
		}

		/// <summary>
		/// 最前面へ
		/// </summary>
		public void MoveScreenObjectToMostFront(string screenID)
		{
			int index = GetScreenObjectIndex(screenID);
			MoveScreenObject(index, screenObjects.Count - 1);
		}

		/// <summary>
		/// 最背面へ
		/// </summary>
		public void MoveScreenObjectToMostBack(string screenID)
		{
			int index = GetScreenObjectIndex(screenID);
			MoveScreenObject(index, 0);
		}

		/// <summary>
		/// スクリーンとシーケンスの行を同じように並べ替え、Z を振り直します。ロックされたスクリーンは動かしません。
		/// </summary>
		private void MoveScreenObject(int from, int to)
		{
			if (from < 0 || to < 0 || to >= screenObjects.Count || from == to)
				return;
			if (screenObjects[from].lockScreen)
				return;

			PushUndoStack(false, true, true);
			ScreenObject so = screenObjects[from];
			ScreenTimeLineObject stlo = screenTimeLineObjs[from];
			screenObjects.RemoveAt(from);
			screenTimeLineObjs.RemoveAt(from);
			screenObjects.Insert(to, so);
			screenTimeLineObjs.Insert(to, stlo);
			for (int i = 0; i < screenObjects.Count; i++)
			{
				screenObjects[i].Z = i + 1;
			}
			lastZindex = screenObjects.Count;

			CorrectScreenTimeLineObject();
			ns.tlh.ScreenTimeLineObj_Activate(stlo);
			this.Refresh();
		}
		#endregion

		#region シーケンスとの同期
		/// <summary>
		/// スクリーンの名前・種類・Z・背景色をシーケンスの行に写します。
		/// </summary>
		public void ChangeScreenTimeLineObject(string screenID)
		{
			int index = GetScreenObjectIndex(screenID);
			if (index < 0 || index >= screenTimeLineObjs.Count)
				return;
			SyncScreenTimeLineObject(screenObjects[index], screenTimeLineObjs[index]);
			screenTimeLineObjs[index].Refresh();
		}

		private void SyncScreenTimeLineObject(ScreenObject so, ScreenTimeLineObject stlo)
		{
			stlo.screenID = so.screenID;
			stlo.screenName = so.name;
			stlo.screenType = so.screenType;
			stlo.z = so.Z;
			stlo.parentScreenObject = so;
			stlo.BackColor = ToColor(so.BackColor, Color.Black);
		}

		/// <summary>
		/// すべての行をスクリーンに合わせ、行の位置とコンテンツの並びを整えます。
		/// </summary>
		public void CorrectScreenTimeLineObject()
		{
			List<TimeLineBackGroundObject> rows = (ns.tlh != null) ? ns.tlh.main_bg_panelList : null;
			for (int i = 0; i < screenTimeLineObjs.Count && i < screenObjects.Count; i++)
			{
				ScreenTimeLineObject stlo = screenTimeLineObjs[i];
				SyncScreenTimeLineObject(screenObjects[i], stlo);
				stlo.Location = new Point(0, PlateStep * i);
				int x = 1;
				for (int j = 0; j < stlo.tlo.Count; j++)
				{
					if (j > 0)
					{
						x = stlo.tlo[j - 1].Location.X + stlo.tlo[j - 1].Width;
					}
					stlo.tlo[j].Location = new Point(x, stlo.Location.Y);
				}
				if (rows != null && i < rows.Count)
				{
					rows[i].screenID = stlo.screenID;
					rows[i].type = stlo.screenType;
					rows[i].Refresh();
				}
				stlo.Refresh();
			}
			if (ns.tlh != null)
			{
				ns.tlh.Refresh();
			}
		}
		#endregion

		#region 検索
		/// <summary>
		/// 選択中のスクリーンの添字(なければ -1)
		/// </summary>
		public int GetSelectedScreenIndex()
		{
			for (int i = 0; i < screenObjects.Count; i++)
			{
				if (screenObjects[i].selected)
					return i;
			}
			return -1;
		}

		public int GetScreenObjectIndex(string screenID)
		{
			return screenObjects.FindIndex(delegate(ScreenObject so) { return so.screenID == screenID; });
		}

		public int GetScreenTimeLineObjectIndex(string screenID)
		{
			return screenTimeLineObjs.FindIndex(delegate(ScreenTimeLineObject s) { return s.screenID == screenID; });
		}

		/// <summary>
		/// リストにないファイル名だけを加えます(大文字小文字は区別しない)。
		/// </summary>
		public static void AddToFileList(ref List<string> list, string fileName)
		{
			foreach (string s in list)
			{
				if (string.Compare(s, fileName, true) == 0)
					return;
			}
			list.Add(fileName);
		}
		#endregion

		#region 変更の確認
		/// <summary>
		/// 今の値を「変更なし」の基準として控えます。
		/// </summary>
		public void KeepValues()
		{
			orgStageObj = stage.ShallowCopy();
			orgScreenObjects = new List<ScreenObject>();
			foreach (ScreenObject so in screenObjects)
			{
				orgScreenObjects.Add(so.ShallowCopy());
			}
			orgScreenTimeLineObjs = new List<ScreenTimeLineObject>();
			foreach (ScreenTimeLineObject stlo in screenTimeLineObjs)
			{
				orgScreenTimeLineObjs.Add(stlo.ShallowCopy());
			}
		}
		#endregion

		#region 元に戻す・やり直し
		/// <summary>
		/// 変更の前に、指定された部分(ステージ、スクリーン、シーケンス)を控えます。
		/// </summary>
		public void PushUndoStack(bool stage, bool screen, bool timeline)
		{
			AddSnapshot(undoStack.undoList, TakeSnapshot(stage, screen, timeline));
			// 新しい変更はやり直しの履歴を消す
			undoStack.redoList.Clear();
		}

		public void Undo()
		{
			Step(undoStack.undoList, undoStack.redoList);
		}

		public void Redo()
		{
			Step(undoStack.redoList, undoStack.undoList);
		}

		/// <summary>
		/// from の最後の状態に戻し、戻す前の同じ部分を to に積みます。
		/// </summary>
		private void Step(List<StageSnapshot> from, List<StageSnapshot> to)
		{
			if (from.Count == 0)
				return;
			StageSnapshot s = from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			AddSnapshot(to, TakeSnapshot(s.stage != null, s.screens != null, s.contents != null));
			Restore(s);
		}

		private static void AddSnapshot(List<StageSnapshot> list, StageSnapshot s)
		{
			list.Add(s);
			if (list.Count > StageUndoStack.MaxDepth)
			{
				list.RemoveAt(0);
			}
		}

		private StageSnapshot TakeSnapshot(bool withStage, bool withScreens, bool withTimeline)
		{
			StageSnapshot s = new StageSnapshot();
			if (withStage)
			{
				s.stage = stage.ShallowCopy();
			}
			if (withScreens)
			{
				s.screens = new List<ScreenObject>();
				foreach (ScreenObject so in screenObjects)
				{
					ScreenObject c = so.ShallowCopy();
					c.selected = false;
					c.doDrag = false;
					s.screens.Add(c);
				}
			}
			if (withTimeline)
			{
				s.contents = GetContents();
			}
			return s;
		}

		/// <summary>
		/// 各スクリーンのコンテンツ(スクリーンIDごと)
		/// </summary>
		private Dictionary<string, List<ContentObject>> GetContents()
		{
			Dictionary<string, List<ContentObject>> d = new Dictionary<string, List<ContentObject>>();
			foreach (ScreenTimeLineObject stlo in screenTimeLineObjs)
			{
				List<ContentObject> list = new List<ContentObject>();
				foreach (TimeLineObject tlo in stlo.tlo)
				{
					list.Add(tlo.GetContentObject());
				}
				d[stlo.screenID] = list;
			}
			return d;
		}

		private void Restore(StageSnapshot s)
		{
			if (s.stage != null)
			{
				string dataDir = stage.DataDir;
				stage = s.stage.ShallowCopy();
				stage.DataDir = dataDir;
				stage.BgImage = stage.BgImage;
				stage.Rait = this.rait;
			}
			if (s.screens != null || s.contents != null)
			{
				Dictionary<string, List<ContentObject>> contents = s.contents ?? GetContents();
				if (s.screens != null)
				{
					screenObjects = new List<ScreenObject>();
					foreach (ScreenObject so in s.screens)
					{
						ScreenObject c = so.ShallowCopy();
						c.Rait = this.rait;
						screenObjects.Add(c);
					}
				}
				RebuildTimeLine(contents);
			}
			UnSelectAll();
			ns.scrPropHnd.propertyDisable();
			ns.stgPropHnd.Refresh();
			ResizeCanvas();
			this.Refresh();
		}

		/// <summary>
		/// シーケンスの行とコンテンツを作り直します。
		/// </summary>
		private void RebuildTimeLine(Dictionary<string, List<ContentObject>> contents)
		{
			TimeLine tl = ns.tlh;
			tl.ClearTimeLine();
			foreach (ScreenTimeLineObject old in screenTimeLineObjs)
			{
				foreach (TimeLineObject tlo in old.tlo)
				{
					tlo.Dispose();
				}
				old.Dispose();
			}
			if (tl.main_bg_panelList != null)
			{
				foreach (TimeLineBackGroundObject row in tl.main_bg_panelList)
				{
					row.Dispose();
				}
			}
			tl.main_bg_panelList = new List<TimeLineBackGroundObject>();

			screenTimeLineObjs = new List<ScreenTimeLineObject>();
			for (int i = 0; i < screenObjects.Count; i++)
			{
				ScreenTimeLineObject stlo = CreateScreenTimeLineObject(screenObjects[i], i);
				screenTimeLineObjs.Add(stlo);
				tl.AddScreenTimeLineObject(stlo);
			}
			foreach (ScreenObject so in screenObjects)
			{
				List<ContentObject> list;
				if (!contents.TryGetValue(so.screenID, out list))
				{
					list = new List<ContentObject>();
				}
				if (list.Count == 0 && string.Compare(so.screenType, "tv", true) == 0)
				{
					tl.AddDefaultTvTimelineObject(so.screenID);
				}
				foreach (ContentObject c in list)
				{
					tl.AddTimeLineObject(c);
				}
			}
			CorrectScreenTimeLineObject();
		}
		#endregion

		#region 閉じる
		/// <summary>
		/// 変更されていれば保存するか尋ねます。
		/// </summary>
		private void StageWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (stage == null || !ns.IsChangedStageValues())
				return;
			string message = "ステージ " + ns.currentStageFile + " は変更されています。\r\n保存しますか？";
			DialogResult dr = MessageBox.Show(this, message, ns.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (dr == DialogResult.Yes)
			{
				if (!ns.SaveStage())
				{
					e.Cancel = true;
				}
			}
			else if (dr == DialogResult.Cancel)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// ツールウィンドウを閉じ、スタートアップメニューに戻ります。
		/// </summary>
		private void StageWindow_FormClosed(object sender, FormClosedEventArgs e)
		{
			NsAuthor owner = ns;
			owner.SaveCurrentWindowPosAndSizeOnEditStage();
			// TimeLine と ScreenProperty は Close を取り消すので Dispose する
			owner.tlh.Dispose();
			owner.tph.Dispose();
			owner.stgPropHnd.Dispose();
			owner.scrPropHnd.Dispose();
			owner.lwh.Dispose();
			owner.stageWinFlag = false;
			owner.timeWinFlag = false;
			owner.toolWinFlag = false;
			owner.stgPropWinFlag = false;
			owner.scrPropWinFlag = false;
			owner.libWinFlag = false;
			owner.lastActivateWindow = null;
			if (e.CloseReason != CloseReason.ApplicationExitCall && e.CloseReason != CloseReason.MdiFormClosing)
			{
				owner.ShowStartUpMenu();
			}
		}
		#endregion

		/// <summary>
		/// ちらつかないよう二重バッファで描く描画領域
		/// </summary>
		private class StageCanvas : Panel
		{
			public StageCanvas()
			{
				this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			}
		}
	}

	/// <summary>
	/// ステージ編集の元に戻す／やり直しの履歴です。
	/// </summary>
	public class StageUndoStack
	{
		internal const int MaxDepth = 50;
		internal List<StageSnapshot> undoList = new List<StageSnapshot>();
		internal List<StageSnapshot> redoList = new List<StageSnapshot>();

		public bool IsUndoPossible()
		{
			return undoList.Count > 0;
		}

		public bool IsRedoPossible()
		{
			return redoList.Count > 0;
		}
	}

	/// <summary>
	/// 元に戻すために控えたステージの一部(控えていない部分は null)
	/// </summary>
	internal class StageSnapshot
	{
		public StageInfo stage;
		public List<ScreenObject> screens;
		public Dictionary<string, List<ContentObject>> contents;
	}
}
