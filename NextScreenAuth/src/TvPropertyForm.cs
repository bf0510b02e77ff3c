/*
 * Edits a ScreenObject's TV channel, which its parameters string holds under "Channel" as "TD"
 * plus either "P" and a preset number or another letter and a channel number. On load the value is
 * parsed, and either the preset combo box (1–12) or the channel spinner (11–999) is filled. The
 * radio buttons enable only the matching control. OK rebuilds a "TDP…" or "TDN…" string and writes
 * it back only if it differs from the loaded value. Cancel closes without writing.
 */
using System;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenAuthor
{
    public partial class TvPropertyForm : Form
    {
        private ScreenObject _screen = null;
        /// <summary>
        /// Raw loaded value, kept so OK can skip unchanged writes; it stays null when no screen was
        /// given.
        /// </summary>
        private string _channelValue = null;

        public ScreenObject ScreenObject
        {
            get
            {
                return this._screen;
            }
            set
            {
                this._screen = value;
            }
        }

        public TvPropertyForm(ScreenObject screen)
        {
            this._screen = screen;
            InitializeComponent();
            // Mono は数値欄を上下ボタンの下まで広げ、右寄せの数字が隠れるため、数値欄をボタンの横に並べ直す
            numericUpDown_ChannelNumber.Controls[1].BringToFront();
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            setControlsValueToObject();
            // The designer gives button_OK DialogResult.OK, so closing here reports OK to the
            // caller.
            this.Close();
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void TvPropertyForm_Load(object sender, EventArgs e)
        {
            if (this._screen != null)
            {
                setObjectValueToControls();
            }
        }

        private void setObjectValueToControls()
        {
            // チャンネル指定
            this.comboBox_PresetNumber.SelectedIndex = 0;
            if (this._screen != null)
            {
                FdParams param = new FdParams(this._screen.parameters);
                _channelValue = param.getValue("Channel");
                string channelValue = _channelValue;
                // Values shorter than four characters, including empty, fall back to preset 1.
                if (channelValue.Length < 4)
                {
                    // プリセット番号１
                    channelValue = "TDP1";
                }

                // Everything after the third character, e.g. "TDN123" gives "123".
                string chNo = channelValue.Substring(3);
                decimal chN;
                // The fallback of 11 matters only in the channel branch; the preset branch matches
                // chNo as text.
                if (!decimal.TryParse(chNo, out chN))
                {
                    // チャンネル番号１１
                    chN = 11;
                }

                string chGbn = channelValue.Substring(2, 1);
                // Case-insensitive, so "tdp3" is a preset; any other third letter, e.g. "TDX7", is
                // read as a channel number and 7 is raised to 11.
                if (string.Compare(chGbn, "P", true) == 0)
                {
                    // プリセット
                    foreach (object item in this.comboBox_PresetNumber.Items)
                    {
                        string v = item as string;
                        if (v != null)
                        {
                            // Exact text match, so "05" matches no item and the combo keeps index
                            // 0 (preset 1).
                            if (string.Compare(chNo, v) == 0)
                            {
                                this.comboBox_PresetNumber.SelectedItem = item;
                                break;
                            }
                        }
                    }
                    this.radioButton_UsePreset.Checked = true;
                    this.comboBox_PresetNumber.Enabled = true;
                    this.numericUpDown_ChannelNumber.Enabled = false;
                }
                else
                {
                    // 範囲を超える値は範囲内に丸め
                    chN = chN < 11 ? 11 : chN > 999 ? 999 : chN; 
                    // Clamped first, because assigning a value outside Minimum or Maximum throws
                    // ArgumentOutOfRangeException.
                    this.numericUpDown_ChannelNumber.Value = chN;
                    this.radioButton_UseChannelNumber.Checked = true;
                    this.comboBox_PresetNumber.Enabled = false;
                    this.numericUpDown_ChannelNumber.Enabled = true;
                }
            }
        }

        private void setControlsValueToObject()
        {
            if (this._screen == null)
                return;

            string chRetv = "TD";
            // Produces e.g. "TDP7" from the selected item, or "TDN123" from the spinner value.
            if (this.radioButton_UsePreset.Checked)
            {
                // プリセット
                chRetv += string.Format("P{0}", this.comboBox_PresetNumber.SelectedItem);
            }
            else
            {
                // チャンネル指定
                chRetv += string.Format("N{0}", this.numericUpDown_ChannelNumber.Value);
            }
            // Case-insensitive, so a loaded "tdp3" left unchanged is not rewritten; a null
            // _channelValue always compares unequal.
            if (string.Compare(_channelValue, chRetv, true) != 0)
            {
                // Replaces the whole parameters string with just this one Channel entry.
                this._screen.parameters = "Channel:" + chRetv + ";";
            }
        }

        /// <summary>
        /// Shared by both radio buttons; the enable states mirror those set during loading.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_UsePreset.Checked)
            {
                comboBox_PresetNumber.Enabled = true;
                numericUpDown_ChannelNumber.Enabled = false;
            }
            else
            {
                comboBox_PresetNumber.Enabled = false;
                numericUpDown_ChannelNumber.Enabled = true;
            }
        }
    }
}
