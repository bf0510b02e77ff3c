using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
	/// <summary>
	/// スタートメニューの「ステージ」から開く、ステージの一覧です（MDI 子ウィンドウ）。
	/// 選んだステージを開くか、DialogInputStageName で新しいステージを作ります。
	/// </summary>
	public class SelectStage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_explanation;
		private System.Windows.Forms.ListBox listBox_stage;
		private System.Windows.Forms.Button button_open;
		private System.Windows.Forms.Button button_new;
		private System.Windows.Forms.Button button_cancel;

		public SelectStage()
		{
			InitializeComponent();
		}

		#region フォームの部品
		private void InitializeComponent()
		{
			this.label_explanation = new System.Windows.Forms.Label();
			this.listBox_stage = new System.Windows.Forms.ListBox();
			this.button_open = new System.Windows.Forms.Button();
			this.button_new = new System.Windows.Forms.Button();
			this.button_cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_explanation
			// 
			this.label_explanation.Location = new System.Drawing.Point(8, 8);
			this.label_explanation.Name = "label_explanation";
			this.label_explanation.Size = new System.Drawing.Size(340, 16);
			this.label_explanation.Text = "編集するステージを選んでください。";
			// 
			// listBox_stage
			// 
			this.listBox_stage.IntegralHeight = false;
			this.listBox_stage.Location = new System.Drawing.Point(8, 28);
			this.listBox_stage.Name = "listBox_stage";
			this.listBox_stage.Size = new System.Drawing.Size(250, 220);
			this.listBox_stage.Sorted = true;
			this.listBox_stage.DoubleClick += new System.EventHandler(this.button_open_Click);
			this.listBox_stage.SelectedIndexChanged += new System.EventHandler(this.listBox_stage_SelectedIndexChanged);
			// 
			// button_open
			// 
			this.button_open.Location = new System.Drawing.Point(266, 28);
			this.button_open.Name = "button_open";
			this.button_open.Size = new System.Drawing.Size(84, 23);
			this.button_open.Text = "開く";
			this.button_open.Click += new System.EventHandler(this.button_open_Click);
			// 
			// button_new
			// 
			this.button_new.Location = new System.Drawing.Point(266, 58);
			this.button_new.Name = "button_new";
			this.button_new.Size = new System.Drawing.Size(84, 23);
			this.button_new.Text = "新規作成...";
			this.button_new.Click += new System.EventHandler(this.button_new_Click);
			// 
			// button_cancel
			// 
			this.button_cancel.Location = new System.Drawing.Point(266, 225);
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.Size = new System.Drawing.Size(84, 23);
			this.button_cancel.Text = "戻る";
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// SelectStage
			// 
			this.AcceptButton = this.button_open;
			this.ClientSize = new System.Drawing.Size(358, 256);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label_explanation, this.listBox_stage, this.button_open, this.button_new, this.button_cancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectStage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ステージの選択";
			this.Load += new System.EventHandler(this.SelectStage_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SelectStage_FormClosed);
			this.ResumeLayout(false);
		}
		#endregion

		private NsAuthor Ns
		{
			get { return (NsAuthor)this.MdiParent; }
		}

		private void SelectStage_Load(object sender, EventArgs e)
		{
			// テロップのプレビューが残す *.tstg は一覧に出さない
			string dir = Path.Combine(this.Ns.Config.DataDir, "stage");
			if (Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir, "*.xml"))
				{
					this.listBox_stage.Items.Add(Path.GetFileName(file));
				}
			}
			if (this.listBox_stage.Items.Count > 0)
			{
				this.listBox_stage.SelectedIndex = 0;
			}
			this.listBox_stage_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void listBox_stage_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.button_open.Enabled = this.listBox_stage.SelectedItem != null;
		}

		private void button_open_Click(object sender, EventArgs e)
		{
			string name = this.listBox_stage.SelectedItem as string;
			if (name == null)
				return;
			NsAuthor ns = this.Ns;
			ns.currentStageFile = name;
			ns.ShowStage();
			this.Dispose();
		}

		/// <summary>
		/// 新しいステージの名前を入力します。作成されると DialogInputStageName がこのウィンドウを閉じます。
		/// </summary>
		private void button_new_Click(object sender, EventArgs e)
		{
			this.Ns.ShowNewStage(true);
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void SelectStage_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				this.Ns.ShowStartUpMenu();
			}
		}
	}
}
