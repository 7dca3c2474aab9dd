/*
 * Implements a numeric spin box that keeps its value only in the text of txtNumericValue: reading
 * Value parses that text, and writing Value replaces it. Key filtering, clamping on input length
 * or focus loss, and the up/down buttons all go through Value and MatchValue to hold the number
 * between MinValue and MaxValue.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelneTro.Component
{
    public partial class NumericUpDown : UserControl
    {
	private decimal minValue;
	private decimal maxValue = 100;

	public NumericUpDown()
	{
	    InitializeComponent();
	}

	public decimal Value
	{
	    get
	    {
		// Falls back to minValue when the trimmed text cannot be parsed, for example when the box
		// is empty.
		decimal tempValue = this.minValue;

		try
		{
		    tempValue = decimal.Parse(this.txtNumericValue.Text.Trim());
		}
		catch
		{
		    return tempValue;
		}

		return tempValue;
	    }
	    set
	    {
		this.txtNumericValue.Text = value.ToString();
	    }
	}

	public decimal MinValue
	{
	    get
	    {
		return this.minValue;
	    }
	    set
	    {
		this.minValue = value;
		// Re-clamps the current text, so raising the minimum to 5 while the text reads 3 rewrites
		// the text to 5.
		this.Value = this.MatchValue(this.Value);
	    }
	}

	public decimal MaxValue
	{
	    get
	    {
		return this.maxValue;
	    }
	    set
	    {
		this.maxValue = value;
		this.Value = this.MatchValue(this.Value);
	    }
	}

	private decimal MatchValue(decimal value)
	{
	    decimal tempValue = value;

	    tempValue = Math.Max(this.MinValue, Math.Min(this.MaxValue, tempValue));

	    return tempValue;
	}

        private void txtNumericValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clamps only once the text is as long as MaxValue's string. With MaxValue 100, typing
            // 250 becomes 100 at the third digit, but a one-digit entry below the minimum waits
            // until focus is lost.
            if (this.txtNumericValue.Text.Length >= this.MaxValue.ToString().Length)
            {
                this.Value = this.MatchValue(this.Value);
            }
        }

        private void txtNumericValue_KeyDown(object sender, KeyEventArgs e)
        {
            bool flag = false;
            if ((e.Key >= Key.D0) && (e.Key <= Key.D9) && (e.KeyboardDevice.Modifiers == ModifierKeys.None))
            {
                flag = true;
            }
            else if (e.Key == Key.Back)
            {
                flag = true;
            }
            else if ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))
            {
                flag = true;
            } 
            // Marking the event handled suppresses the key, so only top-row digits without
            // modifiers, Backspace and keypad digits reach the text box.
            e.Handled = !flag;
        }

        private void txtNumericValue_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Value = this.MatchValue(this.Value);
        }

        private void upButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps by exactly one, and only while the parsed value is still below MaxValue.
            if (this.Value < this.MaxValue)
            {
                this.Value++;
            }
        }

        private void downButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.Value > this.MinValue)
            {
                this.Value--;
            }
        }
    }
}
