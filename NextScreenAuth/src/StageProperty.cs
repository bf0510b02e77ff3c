using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// ステージ自身の値（サイズ・位置・背景・拡大・縦長補正・種類）を編集するツールウィンドウです。
	/// Owner は NsAuthor で、編集するのは swh.stage です。変更の前に Undo スタックへ積みます。
	/// </summary>
	public class StageProperty : System.Windows.Forms.Form
	{
		private System.Drawing.Size defaultSize;
		/// <summary>
		/// InitializeComponent 直後のサイズ
		/// </summary>
		public new System.Drawing.Size DefaultSize
		{
			get { return defaultSize; }
		}

		// 値を表示している間はイベントから更新しないためのフラグ
		private bool activeFlag;

		private System.Windows.Forms.Label label_width;
		private System.Windows.Forms.NumericUpDown numericUpDown_width;
		private System.Windows.Forms.Label label_height;
		private System.Windows.Forms.NumericUpDown numericUpDown_height;
		private System.Windows.Forms.Label label_x;
		private System.Windows.Forms.NumericUpDown numericUpDown_x;
		private System.Windows.Forms.Label label_y;
		private System.Windows.Forms.NumericUpDown numericUpDown_y;
		private System.Windows.Forms.Label label_bgcolor;
		private System.Windows.Forms.Panel panel_bgcolor;
		private System.Windows.Forms.Label label_bgimage;
		private System.Windows.Forms.TextBox textBox_bgimage;
		private System.Windows.Forms.Button button_bgimage;
		private System.Windows.Forms.Button button_bgimageClear;
		private System.Windows.Forms.CheckBox checkBox_zoom;
		private System.Windows.Forms.CheckBox checkBox_correction;
		private System.Windows.Forms.Label label_type;
		private System.Windows.Forms.ComboBox comboBox_type;
		private System.Windows.Forms.ColorDialog colorDialog1;

		public StageProperty()
		{
			InitializeComponent();
			this.defaultSize = this.Size;
		}

		#region フォームの部品
		private void InitializeComponent()
		{
			this.label_width = new System.Windows.Forms.Label();
			this.numericUpDown_width = new System.Windows.Forms.NumericUpDown();
			this.label_height = new System.Windows.Forms.Label();
			this.numericUpDown_height = new System.Windows.Forms.NumericUpDown();
			this.label_x = new System.Windows.Forms.Label();
			this.numericUpDown_x = new System.Windows.Forms.NumericUpDown();
			this.label_y = new System.Windows.Forms.Label();
			this.numericUpDown_y = new System.Windows.Forms.NumericUpDown();
			this.label_bgcolor = new System.Windows.Forms.Label();
			this.panel_bgcolor = new System.Windows.Forms.Panel();
			this.label_bgimage = new System.Windows.Forms.Label();
			this.textBox_bgimage = new System.Windows.Forms.TextBox();
			this.button_bgimage = new System.Windows.Forms.Button();
			this.button_bgimageClear = new System.Windows.Forms.Button();
			this.checkBox_zoom = new System.Windows.Forms.CheckBox();
			this.checkBox_correction = new System.Windows.Forms.CheckBox();
			this.label_type = new System.Windows.Forms.Label();
			this.comboBox_type = new System.Windows.Forms.ComboBox();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_width)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_height)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_x)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_y)).BeginInit();
			this.SuspendLayout();
			// 
			// サイズ
			// 
			this.SetLabel(this.label_width, "幅", 8, 10);
			this.SetNumeric(this.numericUpDown_width, "numericUpDown_width", 48, 8, 2, 100000);
			this.SetLabel(this.label_height, "高さ", 124, 10);
			this.SetNumeric(this.numericUpDown_height, "numericUpDown_height", 164, 8, 2, 100000);
			// 
			// 位置
			// 
			this.SetLabel(this.label_x, "横位置", 8, 36);
			this.SetNumeric(this.numericUpDown_x, "numericUpDown_x", 48, 34, -100000, 100000);
			this.SetLabel(this.label_y, "縦位置", 124, 36);
			this.SetNumeric(this.numericUpDown_y, "numericUpDown_y", 164, 34, -100000, 100000);
			// 
			// 背景色
			// 
			this.SetLabel(this.label_bgcolor, "背景色", 8, 62);
			this.panel_bgcolor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_bgcolor.Location = new System.Drawing.Point(48, 60);
			this.panel_bgcolor.Name = "panel_bgcolor";
			this.panel_bgcolor.Size = new System.Drawing.Size(48, 18);
			this.panel_bgcolor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.panel_bgcolor.Click += new System.EventHandler(this.panel_bgcolor_Click);
			// 
			// 背景画像
			// 
			this.SetLabel(this.label_bgimage, "背景画像", 8, 88);
			this.label_bgimage.Width = 80;
			this.textBox_bgimage.Location = new System.Drawing.Point(8, 106);
			this.textBox_bgimage.Name = "textBox_bgimage";
			this.textBox_bgimage.ReadOnly = true;
			this.textBox_bgimage.Size = new System.Drawing.Size(144, 19);
			this.button_bgimage.Location = new System.Drawing.Point(156, 104);
			this.button_bgimage.Name = "button_bgimage";
			this.button_bgimage.Size = new System.Drawing.Size(44, 23);
			this.button_bgimage.Text = "参照";
			this.button_bgimage.Click += new System.EventHandler(this.button_bgimage_Click);
			this.button_bgimageClear.Location = new System.Drawing.Point(202, 104);
			this.button_bgimageClear.Name = "button_bgimageClear";
			this.button_bgimageClear.Size = new System.Drawing.Size(44, 23);
			this.button_bgimageClear.Text = "なし";
			this.button_bgimageClear.Click += new System.EventHandler(this.button_bgimageClear_Click);
			// 
			// チェックボックス
			// 
			this.checkBox_zoom.Location = new System.Drawing.Point(8, 132);
			this.checkBox_zoom.Name = "checkBox_zoom";
			this.checkBox_zoom.Size = new System.Drawing.Size(230, 20);
			this.checkBox_zoom.Text = "デスクトップに合わせて拡大";
			this.checkBox_zoom.CheckedChanged += new System.EventHandler(this.Values_Changed);
			this.checkBox_correction.Location = new System.Drawing.Point(8, 154);
			this.checkBox_correction.Name = "checkBox_correction";
			this.checkBox_correction.Size = new System.Drawing.Size(230, 20);
			this.checkBox_correction.Text = "縦長補正";
			this.checkBox_correction.CheckedChanged += new System.EventHandler(this.Values_Changed);
			// 
			// 種類
			// 
			this.SetLabel(this.label_type, "種類", 8, 182);
			this.comboBox_type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_type.Location = new System.Drawing.Point(48, 178);
			this.comboBox_type.Name = "comboBox_type";
			this.comboBox_type.Size = new System.Drawing.Size(198, 20);
			this.comboBox_type.Items.AddRange(new object[] { "通常", "ブロードキャストレイアウト（左）" });
			this.comboBox_type.SelectedIndexChanged += new System.EventHandler(this.Values_Changed);
			// 
			// StageProperty
			// 
			this.ClientSize = new System.Drawing.Size(254, 208);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.label_width, this.numericUpDown_width, this.label_height, this.numericUpDown_height,
				this.label_x, this.numericUpDown_x, this.label_y, this.numericUpDown_y,
				this.label_bgcolor, this.panel_bgcolor, this.label_bgimage, this.textBox_bgimage,
				this.button_bgimage, this.button_bgimageClear, this.checkBox_zoom, this.checkBox_correction,
				this.label_type, this.comboBox_type });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StageProperty";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ステージのプロパティー";
			this.Load += new System.EventHandler(this.StageProperty_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StageProperty_Closing);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_width)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_height)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_x)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_y)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void SetLabel(Label label, string text, int x, int y)
		{
			label.Location = new System.Drawing.Point(x, y);
			label.Size = new System.Drawing.Size(40, 16);
			label.Text = text;
		}

		private void SetNumeric(NumericUpDown n, string name, int x, int y, int min, int max)
		{
			n.Location = new System.Drawing.Point(x, y);
			n.Name = name;
			n.Size = new System.Drawing.Size(70, 19);
			n.Minimum = min;
			n.Maximum = max;
			n.ValueChanged += new System.EventHandler(this.Values_Changed);
		}
		#endregion

		private NsAuthor Ns
		{
			get { return (NsAuthor)this.Owner; }
		}

		private StageInfo Stage
		{
			get { return (this.Ns == null || this.Ns.swh == null) ? null : this.Ns.swh.stage; }
		}

		private void StageProperty_Load(object sender, EventArgs e)
		{
			this.ShowValues();
		}

		/// <summary>
		/// ステージの値を表示し直してから再描画します（読み込み・Undo の後に呼ばれます）。
		/// </summary>
		public override void Refresh()
		{
			this.ShowValues();
			base.Refresh();
		}

		private void ShowValues()
		{
			StageInfo stage = this.Stage;
			this.activeFlag = false;
			this.Enabled = stage != null;
			if (stage != null)
			{
				this.numericUpDown_width.Value = Clamp(this.numericUpDown_width, stage.Width);
				this.numericUpDown_height.Value = Clamp(this.numericUpDown_height, stage.Height);
				this.numericUpDown_x.Value = Clamp(this.numericUpDown_x, stage.X);
				this.numericUpDown_y.Value = Clamp(this.numericUpDown_y, stage.Y);
				this.panel_bgcolor.BackColor = StageWindow.ToColor(stage.BgColor, Color.Black);
				this.textBox_bgimage.Text = stage.BgImage;
				this.checkBox_zoom.Checked = stage.ZoomToDesktop;
				this.checkBox_correction.Checked = stage.ScreenCoreection;
				this.comboBox_type.SelectedIndex = stage.StageType == StageInfo.StageTypes.BroadCastLayout_L ? 1 : 0;
			}
			this.activeFlag = true;
		}

		private static decimal Clamp(NumericUpDown n, int v)
		{
			return Math.Max(n.Minimum, Math.Min(n.Maximum, v));
		}

		/// <summary>
		/// 変更の前に Undo スタックへ積み、ステージを書き換えてステージウィンドウを描き直します。
		/// </summary>
		private void ChangeStage(Action<StageInfo> change)
		{
			StageInfo stage = this.Stage;
			if (!this.activeFlag || stage == null)
				return;
			this.Ns.swh.PushUndoStack(true, false, false);
			change(stage);
			// 拡大率を設定し直すと編集画面のサイズも計算し直される
			this.Ns.swh.Rait = this.Ns.swh.Rait;
			this.Ns.swh.Refresh();
		}

		private void Values_Changed(object sender, EventArgs e)
		{
			StageInfo stage = this.Stage;
			if (!this.activeFlag || stage == null)
				return;
			int w = (int)this.numericUpDown_width.Value;
			int h = (int)this.numericUpDown_height.Value;
			int x = (int)this.numericUpDown_x.Value;
			int y = (int)this.numericUpDown_y.Value;
			bool zoom = this.checkBox_zoom.Checked;
			bool correction = this.checkBox_correction.Checked;
			StageInfo.StageTypes type = this.comboBox_type.SelectedIndex == 1 ? StageInfo.StageTypes.BroadCastLayout_L : StageInfo.StageTypes.Normal;
			// 値が変わらないときは Undo を積まない
			if (w == stage.Width && h == stage.Height && x == stage.X && y == stage.Y
				&& zoom == stage.ZoomToDesktop && correction == stage.ScreenCoreection && type == stage.StageType)
				return;
			this.ChangeStage(s =>
			{
				s.Width = w;
				s.Height = h;
				s.X = x;
				s.Y = y;
				s.ZoomToDesktop = zoom;
				s.ScreenCoreection = correction;
				s.StageType = type;
			});
		}

		private void panel_bgcolor_Click(object sender, EventArgs e)
		{
			this.colorDialog1.Color = this.panel_bgcolor.BackColor;
			if (this.colorDialog1.ShowDialog() != DialogResult.OK)
				return;
			Color c = this.colorDialog1.Color;
			if (c.ToArgb() == this.panel_bgcolor.BackColor.ToArgb())
				return;
			this.panel_bgcolor.BackColor = c;
			this.ChangeStage(s => s.BgColor = ColorTranslator.ToHtml(c));
		}

		/// <summary>
		/// データフォルダの中の画像を選びます。保存するのはデータフォルダからの相対パス（区切りは \）です。
		/// </summary>
		private void button_bgimage_Click(object sender, EventArgs e)
		{
			string dataDir = this.Ns.Config.DataDir;
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Title = "背景画像の選択";
				dlg.Filter = "画像ファイル|*.jpg;*.jpeg;*.png;*.bmp;*.gif|すべてのファイル|*.*";
				dlg.InitialDirectory = Path.Combine(dataDir, "image");
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				string full = Path.GetFullPath(dlg.FileName);
				string root = Path.GetFullPath(dataDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
				if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
				{
					MessageBox.Show(this, "データフォルダの中の画像を選んでください。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				string rel = full.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '\\');
				this.SetBgImage(rel);
			}
		}

		private void button_bgimageClear_Click(object sender, EventArgs e)
		{
			this.SetBgImage(string.Empty);
		}

		private void SetBgImage(string rel)
		{
			StageInfo stage = this.Stage;
			if (stage == null || (stage.BgImage ?? "") == rel)
				return;
			this.textBox_bgimage.Text = rel;
			this.ChangeStage(s =>
			{
				if (rel == string.Empty)
					s.Image = null;
				s.BgImage = rel;
			});
		}

		//エディタの必要なウインドウなので非表示にする。再度表示するにはウィンドウメニューを使用する
		private void StageProperty_Closing(object sender, FormClosingEventArgs e)
		{
			// 終了（Application.Exit など）のときは止めない
			if (e.CloseReason != CloseReason.UserClosing)
				return;
			this.Ns.SaveCurrentWindowPosAndSizeOnEditStage();
			e.Cancel = true;
			this.Ns.menuItem_StagePropertyWindow.Checked = false;
			this.Visible = false;
		}
	}
}
