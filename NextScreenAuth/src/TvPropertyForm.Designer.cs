using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    public partial class TvPropertyForm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private GroupBox groupBox_channel;
        private RadioButton radioButton_UseChannelNumber;
        private ComboBox comboBox_PresetNumber;
        private RadioButton radioButton_UsePreset;
        private Button button_OK;
        private Button button_Cancel;
        private ZeroFilledNumericUpDown numericUpDown_ChannelNumber;

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox_channel = new System.Windows.Forms.GroupBox();
            this.radioButton_UseChannelNumber = new System.Windows.Forms.RadioButton();
            this.comboBox_PresetNumber = new System.Windows.Forms.ComboBox();
            this.radioButton_UsePreset = new System.Windows.Forms.RadioButton();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.numericUpDown_ChannelNumber = new Ralvanex.NextScreen.ZeroFilledNumericUpDown();
            this.groupBox_channel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ChannelNumber)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox_channel
            // 
            this.groupBox_channel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_channel.Controls.Add(this.numericUpDown_ChannelNumber);
            this.groupBox_channel.Controls.Add(this.radioButton_UseChannelNumber);
            this.groupBox_channel.Controls.Add(this.comboBox_PresetNumber);
            this.groupBox_channel.Controls.Add(this.radioButton_UsePreset);
            this.groupBox_channel.Location = new System.Drawing.Point(12, 12);
            this.groupBox_channel.Name = "groupBox_channel";
            this.groupBox_channel.Size = new System.Drawing.Size(233, 89);
            this.groupBox_channel.TabIndex = 1;
            this.groupBox_channel.TabStop = false;
            this.groupBox_channel.Text = "TV視聴チャンネルの指定";
            // 
            // radioButton_UseChannelNumber
            // 
            this.radioButton_UseChannelNumber.AutoSize = true;
            this.radioButton_UseChannelNumber.Location = new System.Drawing.Point(7, 54);
            this.radioButton_UseChannelNumber.Name = "radioButton_UseChannelNumber";
            this.radioButton_UseChannelNumber.Size = new System.Drawing.Size(127, 16);
            this.radioButton_UseChannelNumber.TabIndex = 2;
            this.radioButton_UseChannelNumber.TabStop = true;
            this.radioButton_UseChannelNumber.Text = "チャンネル番号で指定";
            this.radioButton_UseChannelNumber.UseVisualStyleBackColor = true;
            this.radioButton_UseChannelNumber.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // comboBox_PresetNumber
            // 
            this.comboBox_PresetNumber.DisplayMember = "1";
            this.comboBox_PresetNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PresetNumber.DropDownWidth = 26;
            this.comboBox_PresetNumber.FormattingEnabled = true;
            this.comboBox_PresetNumber.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12"});
            this.comboBox_PresetNumber.Location = new System.Drawing.Point(135, 22);
            this.comboBox_PresetNumber.MaxDropDownItems = 12;
            this.comboBox_PresetNumber.Name = "comboBox_PresetNumber";
            this.comboBox_PresetNumber.Size = new System.Drawing.Size(37, 20);
            this.comboBox_PresetNumber.TabIndex = 1;
            // 
            // radioButton_UsePreset
            // 
            this.radioButton_UsePreset.AutoSize = true;
            this.radioButton_UsePreset.Location = new System.Drawing.Point(7, 23);
            this.radioButton_UsePreset.Name = "radioButton_UsePreset";
            this.radioButton_UsePreset.Size = new System.Drawing.Size(122, 16);
            this.radioButton_UsePreset.TabIndex = 0;
            this.radioButton_UsePreset.TabStop = true;
            this.radioButton_UsePreset.Text = "プリセット番号で指定";
            this.radioButton_UsePreset.UseVisualStyleBackColor = true;
            this.radioButton_UsePreset.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(89, 131);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(170, 131);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 3;
            this.button_Cancel.Text = "キャンセル";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // numericUpDown_ChannelNumber
            // 
            this.numericUpDown_ChannelNumber.Location = new System.Drawing.Point(135, 54);
            this.numericUpDown_ChannelNumber.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numericUpDown_ChannelNumber.Minimum = new decimal(new int[] {
            11,
            0,
            0,
            0});
            this.numericUpDown_ChannelNumber.Name = "numericUpDown_ChannelNumber";
            this.numericUpDown_ChannelNumber.Size = new System.Drawing.Size(45, 19);
            this.numericUpDown_ChannelNumber.TabIndex = 4;
            this.numericUpDown_ChannelNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_ChannelNumber.Value = new decimal(new int[] {
            11,
            0,
            0,
            0});
            this.numericUpDown_ChannelNumber.ZeroFilledAmount = 3;
            // 
            // TvPropertyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(257, 166);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.groupBox_channel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "TvPropertyForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TVスクリーンのプロパティ";
            this.Load += new System.EventHandler(this.TvPropertyForm_Load);
            this.groupBox_channel.ResumeLayout(false);
            this.groupBox_channel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ChannelNumber)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
