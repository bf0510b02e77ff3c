/*
 * Changes how NumericUpDown shows its value. Whenever the control refreshes its text, or
 * ZeroFilledAmount changes, the value is formatted to pad the integer part with zeros and show
 * DecimalPlaces fraction digits.
 */
using System;
using System.Windows.Forms;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// 値を先頭ゼロ埋めで表示する NumericUpDown（ZeroFilledAmount = 3 なら 12 を "012" と表示する）。
	/// </summary>
	public class ZeroFilledNumericUpDown : NumericUpDown
	{
		private int zeroFilledAmount = 0;

		/// <summary>
		/// 整数部の桁数
		/// </summary>
		public int ZeroFilledAmount
		{
			get { return zeroFilledAmount; }
			set
			{
				zeroFilledAmount = value;
				UpdateEditText();
			}
		}

		protected override void UpdateEditText()
		{
			if (UserEdit)
			{
				// Commits what the user typed before reformatting, so the padded text shows the
				// parsed value.
				ParseEditText();
			}
			// At least one integer digit. For example, amount 3 with 2 decimal places gives the
			// format "000.00", so 12.5 shows as "012.50".
			string format = new string('0', Math.Max(1, zeroFilledAmount));
			if (DecimalPlaces > 0)
			{
				format += "." + new string('0', DecimalPlaces);
			}
			this.Text = Value.ToString(format);
		}
	}
}
