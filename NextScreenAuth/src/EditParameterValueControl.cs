/*
 * An inline editor that sits over one cell of a ListView row and edits either the parameter name
 * in column 0 or its value in column 1. A caller sets Item and SubItem and then calls
 * MovePositionOnItem, which picks the column, loads the cell text through ChangeMenu and places
 * this control inside the ListView over that cell; Edit then focuses the text box. The drop-down
 * button opens whichever context menu ChangeMenu last chose, and in value mode only the values
 * listed for the row's name stay visible. Return, or leaving the control, writes the text back to
 * the chosen column and hides the editor.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

namespace Ralvanex.NextScreen.NextScreenAuthor {
	public class EditParameterValueControl : System.Windows.Forms.UserControl {
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public EditParameterValueControl() {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// The control starts in name mode, so an apply before any ChangeMenu writes column 0.
			_currentMenu = this.contextMenuStrip_Name;
			InitializeParamValues();
		}


		/// <summary>
		/// Serves two roles: it is the menu the button opens, and ApplyCurrentValue compares it by
		/// reference with contextMenuStrip_Name to decide which column to write.
		/// </summary>
		ContextMenuStrip _currentMenu = null;

		/// <summary>
		/// The row being edited; ChangeMenu, RebuildValueMenu and ApplyCurrentValue all read or
		/// write its subitems.
		/// </summary>
		public ListViewItem Item {
			get { return _item; }
			set { _item = value; }
		}
		ListViewItem _item = null;
		/// <summary>
		/// The clicked cell. MovePositionOnItem reads it only to choose between name mode and value
		/// mode.
		/// </summary>
		public ListViewItem.ListViewSubItem SubItem {
			get { return _subItem; }
			set { _subItem = value; }
		}
		ListViewItem.ListViewSubItem _subItem = null;


		//====================================================
		// パラメータ名とパラメータ値の対応表の作成
		//====================================================
		List<ParamValue> _paramValues = new List<ParamValue>();
		/// <summary>
		/// Called once, from the constructor. Names with no case in the switch, such as flashvars,
		/// still get an entry, but its Values list is empty.
		/// </summary>
		void InitializeParamValues()
		{
			ParamValue p = null;
			// Lookups stop at the first case-insensitive match, so a repeated name would never be
			// reached.
			string[] paramNames = {"loop","menu","quality","scale","wmode","bgcolor","backgroundcolor","flashvars"};
			foreach(string paramName in paramNames){
				p = new ParamValue(paramName);
				switch(paramName){
				case "loop":
				case "menu":
					p.Add("true");
					p.Add("false");
					break;
				case "quality":
					p.Add("low");
					p.Add("autolow");
					p.Add("autohigh");
					p.Add("medium");
					p.Add("high");
					p.Add("best");
					break;
				case "scale":
					p.Add("default");
					p.Add("noborder");
					p.Add("exactfit");
					p.Add("noscale");
					break;
				case "wmode":
					p.Add("window");
					p.Add("opaque");
					p.Add("transparent");
					p.Add("gpu");
					break;
				case "bgcolor":
				case "backgroundcolor":
					// "color" is never typed into the box. It shows the item named
					// menuItemValue_color, which opens the colour dialog instead.
					p.Add("color");
					break;
				}
				_paramValues.Add(p);
			}
		}

		// ユーザコントロールがアクティブになったら（Showされたら）（外部から呼ばれる）
		public void Edit()
		{
			textBox_Value.Focus();
		}

		// ユーザコントロールがアクティブじゃなくなったら
		private void EditParameterValueControl_Leave(object sender, System.EventArgs e)
		{
			// Leaving the control commits the text, just as Return does.
			SetValueAndHide();
		}
		void SetValueAndHide()
		{
			ApplyCurrentValue();
			this.Hide();
		}

		// 現在の内容の値を、パラメータに反映させる
		public void ApplyCurrentValue()
		{
			// With no row set, nothing is written and the text stays in the box.
			if(_item == null) return;
			// The column written depends on the last ChangeMenu call: the name menu writes column
			// 0, the value menu column 1.
			int index = (_currentMenu==contextMenuStrip_Name)?0:1;
			// In value mode the row needs at least two subitems, or this index is out of range.
			_item.SubItems[index].Text = textBox_Value.Text;
		}

		// ボタン
		private void button_Menu_Click(object sender, System.EventArgs e)
		{
			// The menu opens at the button's top-left corner, which is (0,0) relative to the
			// button.
			_currentMenu.Show((Control)sender, 0, 0);
		}

		public enum Menus { Name, Value }
		/// <summary>
		/// _item must be set first, because both branches read its subitems.
		/// </summary>
		public void ChangeMenu(Menus menu)
		{
			if(menu == Menus.Name){
				// メニュー名
				_currentMenu = this.contextMenuStrip_Name;
				// Loading the cell text replaces whatever is in the box, so any edit not yet
				// applied is dropped.
				textBox_Value.Text = _item.SubItems[0].Text;
			}else{
				// メニュー値
				_currentMenu = this.contextMenuStrip_Value;
				textBox_Value.Text = _item.SubItems[1].Text;
				// Runs after the text is loaded. It takes the name from column 0 of the row, not
				// from the box.
				RebuildValueMenu();
			}
		}

		/// <summary>
		/// 値メニューを作成し直す
		/// </summary>
		void RebuildValueMenu()
		{
			// パラメータ名の表を検索して該当するパラメータ名を求める
			string paramName = _item.SubItems[0].Text;
			ParamValue pv = null;
			foreach(ParamValue p in _paramValues){
				// The first match wins. For example, a row named "Quality" matches "quality",
				// which leaves low through best visible, along with blank.
				if(p.MatchName(paramName)){
					pv = p;
					break;
				}
			}

			// メニューを再構成する
			string n;
			// Every item's visibility is set on each rebuild, so items shown for a previous name
			// are hidden again.
			foreach(ToolStripItem item in this.contextMenuStrip_Value.Items)
			{
				// The menu item's name minus the "menuItemValue_" prefix is the key looked up in
				// the value table, so a new value needs a menu item named menuItemValue_<value>.
				n = item.Name.Replace("menuItemValue_","");
				// The blank item is always shown. For a name with no listed values, such as
				// flashvars or an unknown name, it is the only item left.
				if(string.Compare(n,"blank",true)==0){
					item.Visible = true;
				}else if(pv != null && pv.MatchValue(n)){
					item.Visible = true;
				}else{
					item.Visible = false;
				}
			}
		}

		private void menuItem_Click(object sender, System.EventArgs e)
		{
			// Items from the name menu also land here. They fall through to the last branch, which
			// inserts their text, such as "wmode".
			ToolStripMenuItem menu = sender as ToolStripMenuItem;
			if(menu == null) return;

			if(string.Compare(menu.Name, "menuItemValue_blank", true)==0){ // 空白
				textBox_Value.Focus();
				// BackSpace と同じく、選択がなければカーソルの前の1文字を消す
				if(textBox_Value.SelectionLength == 0 && textBox_Value.SelectionStart > 0)
					textBox_Value.Select(textBox_Value.SelectionStart - 1, 1);
				// For example, "abc" with the caret at 3 and no selection selects "c", and this
				// line then deletes it. With the caret at 0, nothing is selected and nothing is
				// removed.
				textBox_Value.SelectedText = string.Empty;
			}else if(string.Compare(menu.Name, "menuItemValue_color", true)==0){ // 色ダイアログ
				ShowColorPicker();
			}else{
				// The menu text replaces the selection, as if it were typed.
				textBox_Value.Focus();
				textBox_Value.SelectedText = menu.Text;
			}
		}

		void ShowColorPicker()
		{
			ColorDialog dlg = new ColorDialog();
			dlg.AllowFullOpen = true;
			try{
				// Text that FromHtml cannot parse throws, and the dialog then keeps its default
				// colour.
				dlg.Color = ColorTranslator.FromHtml(textBox_Value.Text);
			}catch{}

			if(dlg.ShowDialog(this) == DialogResult.OK){
				Color c = dlg.Color;
				// Alpha is dropped. For example, R=255, G=128, B=0 gives "#FF8000".
				string s = "#"
					+ c.R.ToString("X2")
					+ c.G.ToString("X2")
					+ c.B.ToString("X2");
				textBox_Value.Focus();
				// The hex string replaces only the current selection, so any text around it stays.
				textBox_Value.SelectedText = s;
			}
		}

		private void textBox_Value_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return){
				// Only Return commits; every other key goes on to the text box unchanged.
				SetValueAndHide();
			}
		}

		/// <summary>
		/// 自分自身を選択されているプロパティの位置に置き換える
		/// </summary>
		public void MovePositionOnItem()
		{
			if(_item == null) return;
			if(_subItem == null) return;

			bool isParamName = true;
			int i = 0;
			// Index 0 means the name. Any later index means the value. A subitem not found here is
			// treated as the name.
			for(i=0; i<_item.SubItems.Count; i++){
				// The cells are compared by reference, so SubItem must be an object from this same
				// row.
				if(_item.SubItems[i] == _subItem){
					if(i > 0){
						isParamName = false;
					}
					break;
				}
			}

			Rectangle rect;
			if(isParamName){
				//---変更するのがプロパティ名の場合
				rect = _item.GetBounds(ItemBoundsPortion.Label);
				ChangeMenu(Menus.Name);
			}else{
				//---変更するのがプロパティ値の場合
				rect = _subItem.Bounds;
				// ChangeMenu runs before the control is added to the ListView, so the text and
				// menu are ready before it appears.
				ChangeMenu(Menus.Value);
			}
			// The editor becomes a child of the ListView, so the row rectangle is already in its
			// coordinates.
			_item.ListView.Controls.Add(this);

			//---現在のサイズを記憶する
			int currentHeight = this.Height;

			//---位置を変更する
			this.Bounds = rect;

			//---高さは変更されているので、もとの高さに戻す
			this.Height = currentHeight;
		}

		/// <summary> 
		/// 使用されているリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Both context menus were created with this.components as their container, so
			// disposing it disposes them as well.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。コード エディタで修正しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditParameterValueControl));
			this.textBox_Value = new System.Windows.Forms.TextBox();
			this.button_Menu = new System.Windows.Forms.Button();
			this.contextMenuStrip_Value = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemValue_color = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_true = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_false = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_low = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_autolow = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_autohigh = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_medium = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_high = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_best = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_default = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_noborder = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_exactfit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_noscale = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_window = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_opaque = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_transparent = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_gpu = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip_Name = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemName_Loop = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemName_Menu = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemName_Quality = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemName_Scale = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemName_Wmode = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemName_BGColor = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemName_FlashVars = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemValue_blank = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip_Value.SuspendLayout();
			this.contextMenuStrip_Name.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBox_Value
			// 
			this.textBox_Value.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_Value.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox_Value.Location = new System.Drawing.Point(2, 2);
			this.textBox_Value.Name = "textBox_Value";
			this.textBox_Value.Size = new System.Drawing.Size(172, 12);
			this.textBox_Value.TabIndex = 0;
			this.textBox_Value.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_Value_KeyDown);
			// 
			// button_Menu
			// 
			this.button_Menu.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Menu.FlatAppearance.BorderSize = 0;
			this.button_Menu.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.button_Menu.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.button_Menu.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button_Menu.Image = ((System.Drawing.Image)(resources.GetObject("button_Menu.Image")));
			this.button_Menu.Location = new System.Drawing.Point(175, -1);
			this.button_Menu.Name = "button_Menu";
			this.button_Menu.Size = new System.Drawing.Size(17, 17);
			this.button_Menu.TabIndex = 1;
			this.button_Menu.UseVisualStyleBackColor = true;
			this.button_Menu.Click += new System.EventHandler(this.button_Menu_Click);
			// 
			// contextMenuStrip_Value
			// 
			this.contextMenuStrip_Value.BackColor = System.Drawing.SystemColors.Window;
			this.contextMenuStrip_Value.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemValue_color,
            this.menuItemValue_true,
            this.menuItemValue_false,
            this.menuItemValue_low,
            this.menuItemValue_autolow,
            this.menuItemValue_autohigh,
            this.menuItemValue_medium,
            this.menuItemValue_high,
            this.menuItemValue_best,
            this.menuItemValue_default,
            this.menuItemValue_noborder,
            this.menuItemValue_exactfit,
            this.menuItemValue_noscale,
            this.menuItemValue_window,
            this.menuItemValue_opaque,
            this.menuItemValue_transparent,
            this.menuItemValue_gpu,
            this.menuItemValue_blank});
			this.contextMenuStrip_Value.Name = "contextMenuStrip1";
			this.contextMenuStrip_Value.ShowImageMargin = false;
			this.contextMenuStrip_Value.Size = new System.Drawing.Size(120, 400);
			// 
			// menuItemValue_color
			// 
			this.menuItemValue_color.Name = "menuItemValue_color";
			this.menuItemValue_color.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_color.Text = "色の選択....";
			this.menuItemValue_color.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_true
			// 
			this.menuItemValue_true.Name = "menuItemValue_true";
			this.menuItemValue_true.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_true.Text = "true";
			this.menuItemValue_true.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_false
			// 
			this.menuItemValue_false.Name = "menuItemValue_false";
			this.menuItemValue_false.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_false.Text = "false";
			this.menuItemValue_false.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_low
			// 
			this.menuItemValue_low.Name = "menuItemValue_low";
			this.menuItemValue_low.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_low.Text = "low";
			this.menuItemValue_low.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_autolow
			// 
			this.menuItemValue_autolow.Name = "menuItemValue_autolow";
			this.menuItemValue_autolow.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_autolow.Text = "autolow";
			this.menuItemValue_autolow.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_autohigh
			// 
			this.menuItemValue_autohigh.Name = "menuItemValue_autohigh";
			this.menuItemValue_autohigh.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_autohigh.Text = "autohigh";
			this.menuItemValue_autohigh.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_medium
			// 
			this.menuItemValue_medium.Name = "menuItemValue_medium";
			this.menuItemValue_medium.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_medium.Text = "medium";
			this.menuItemValue_medium.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_high
			// 
			this.menuItemValue_high.Name = "menuItemValue_high";
			this.menuItemValue_high.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_high.Text = "high";
			this.menuItemValue_high.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_best
			// 
			this.menuItemValue_best.Name = "menuItemValue_best";
			this.menuItemValue_best.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_best.Text = "best";
			this.menuItemValue_best.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_default
			// 
			this.menuItemValue_default.Name = "menuItemValue_default";
			this.menuItemValue_default.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_default.Text = "default";
			this.menuItemValue_default.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_noborder
			// 
			this.menuItemValue_noborder.Name = "menuItemValue_noborder";
			this.menuItemValue_noborder.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_noborder.Text = "noborder";
			this.menuItemValue_noborder.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_exactfit
			// 
			this.menuItemValue_exactfit.Name = "menuItemValue_exactfit";
			this.menuItemValue_exactfit.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_exactfit.Text = "exactfit";
			this.menuItemValue_exactfit.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_noscale
			// 
			this.menuItemValue_noscale.Name = "menuItemValue_noscale";
			this.menuItemValue_noscale.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_noscale.Text = "noscale";
			this.menuItemValue_noscale.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_window
			// 
			this.menuItemValue_window.Name = "menuItemValue_window";
			this.menuItemValue_window.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_window.Text = "window";
			this.menuItemValue_window.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_opaque
			// 
			this.menuItemValue_opaque.Name = "menuItemValue_opaque";
			this.menuItemValue_opaque.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_opaque.Text = "opaque";
			this.menuItemValue_opaque.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_transparent
			// 
			this.menuItemValue_transparent.Name = "menuItemValue_transparent";
			this.menuItemValue_transparent.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_transparent.Text = "transparent";
			this.menuItemValue_transparent.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_gpu
			// 
			this.menuItemValue_gpu.Name = "menuItemValue_gpu";
			this.menuItemValue_gpu.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_gpu.Text = "gpu";
			this.menuItemValue_gpu.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// contextMenuStrip_Name
			// 
			this.contextMenuStrip_Name.BackColor = System.Drawing.SystemColors.Window;
			this.contextMenuStrip_Name.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemName_Loop,
            this.menuItemName_Menu,
            this.menuItemName_Quality,
            this.menuItemName_Scale,
            this.menuItemName_Wmode,
            this.menuItemName_BGColor,
            this.menuItemName_FlashVars});
			this.contextMenuStrip_Name.Name = "contextMenuStrip_Name";
			this.contextMenuStrip_Name.ShowImageMargin = false;
			this.contextMenuStrip_Name.Size = new System.Drawing.Size(104, 158);
			// 
			// menuItemName_Loop
			// 
			this.menuItemName_Loop.Name = "menuItemName_Loop";
			this.menuItemName_Loop.Size = new System.Drawing.Size(103, 22);
			this.menuItemName_Loop.Text = "loop";
			this.menuItemName_Loop.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemName_Menu
			// 
			this.menuItemName_Menu.Name = "menuItemName_Menu";
			this.menuItemName_Menu.Size = new System.Drawing.Size(103, 22);
			this.menuItemName_Menu.Text = "menu";
			this.menuItemName_Menu.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemName_Quality
			// 
			this.menuItemName_Quality.Name = "menuItemName_Quality";
			this.menuItemName_Quality.Size = new System.Drawing.Size(103, 22);
			this.menuItemName_Quality.Text = "quality";
			this.menuItemName_Quality.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemName_Scale
			// 
			this.menuItemName_Scale.Name = "menuItemName_Scale";
			this.menuItemName_Scale.Size = new System.Drawing.Size(103, 22);
			this.menuItemName_Scale.Text = "scale";
			this.menuItemName_Scale.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemName_Wmode
			// 
			this.menuItemName_Wmode.Name = "menuItemName_Wmode";
			this.menuItemName_Wmode.Size = new System.Drawing.Size(103, 22);
			this.menuItemName_Wmode.Text = "wmode";
			this.menuItemName_Wmode.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemName_BGColor
			// 
			this.menuItemName_BGColor.Name = "menuItemName_BGColor";
			this.menuItemName_BGColor.Size = new System.Drawing.Size(103, 22);
			this.menuItemName_BGColor.Text = "bgcolor";
			this.menuItemName_BGColor.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemName_FlashVars
			// 
			this.menuItemName_FlashVars.Name = "menuItemName_FlashVars";
			this.menuItemName_FlashVars.Size = new System.Drawing.Size(103, 22);
			this.menuItemName_FlashVars.Text = "flashvars";
			this.menuItemName_FlashVars.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItemValue_blank
			// 
			this.menuItemValue_blank.Name = "menuItemValue_blank";
			this.menuItemValue_blank.Size = new System.Drawing.Size(119, 22);
			this.menuItemValue_blank.Text = "< 空欄 >";
			this.menuItemValue_blank.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// EditParameterValueControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.textBox_Value);
			this.Controls.Add(this.button_Menu);
			this.Name = "EditParameterValueControl";
			this.Size = new System.Drawing.Size(194, 18);
			this.Leave += new System.EventHandler(this.EditParameterValueControl_Leave);
			this.contextMenuStrip_Value.ResumeLayout(false);
			this.contextMenuStrip_Name.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.TextBox textBox_Value;
		private System.Windows.Forms.Button button_Menu;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip_Value;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_color;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_true;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_false;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip_Name;
		private System.Windows.Forms.ToolStripMenuItem menuItemName_BGColor;
		private System.Windows.Forms.ToolStripMenuItem menuItemName_Quality;
		private System.Windows.Forms.ToolStripMenuItem menuItemName_Loop;
		private System.Windows.Forms.ToolStripMenuItem menuItemName_Menu;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_low;
		private System.Windows.Forms.ToolStripMenuItem menuItemName_Scale;
		private System.Windows.Forms.ToolStripMenuItem menuItemName_Wmode;
		private System.Windows.Forms.ToolStripMenuItem menuItemName_FlashVars;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_autolow;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_autohigh;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_medium;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_high;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_best;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_default;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_noborder;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_exactfit;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_noscale;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_window;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_opaque;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_transparent;
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_gpu;
		/// <summary>
		/// The blank item is last in the value menu, and RebuildValueMenu never hides it.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem menuItemValue_blank;


		/// <summary>
		/// One parameter name with its suggested values. Both name and value matching ignore case.
		/// </summary>
		public class ParamValue
		{
			/// <summary>
			/// MatchName compares Name case-insensitively. Values keep the order they were added
			/// in, and duplicates are allowed.
			/// </summary>
			public string Name;
			public List<string> Values = new System.Collections.Generic.List<string>();

			/// <summary>
			/// This leaves Name null. string.Compare treats two nulls as equal, so such an entry
			/// matches only a null name.
			/// </summary>
			public ParamValue() {}
			public ParamValue(string name)
			{
				Name = name;
			}
			public bool MatchName(string name)
			{
				return (string.Compare(Name, name, true) == 0);
			}
			/// <summary>
			/// A linear scan that returns at the first case-insensitive hit. An empty list returns
			/// false.
			/// </summary>
			public bool MatchValue(string value)
			{
				foreach(string e in Values){
					if(string.Compare(e, value, true) == 0){
						return true;
					}
				}
				return false;
			}
			public void Add(string value)
			{
				Values.Add(value);
			}
		}

	}
}
