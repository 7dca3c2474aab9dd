/*
 * Edits an hour and a minute in two TextBoxes and stores them as a time on 1/1/0001 in _alarmtime.
 * The up and down buttons step whichever box last got focus, defaulting to minutes, and wrap
 * within that field without carrying into the other. Key filtering admits only digits and
 * Backspace, and TextChanged trims out-of-range entries. _alarmtime is re-read from the text only
 * when a box or button loses focus, so AlarmTime lags edits until then.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelneTro.Component
{
  public partial class TimeNumericupdown
  {
    /// <summary>
    /// Name of the last focused TextBox; null until either box is focused, which the buttons treat
    /// as minutes.
    /// </summary>
    private string _focusname;
    private DateTime _alarmtime;

    public DateTime AlarmTime
    {
      get { return _alarmtime; }
      set
      {
        // Keeps only hour and minute, with zero seconds, on a fixed date; minutes are zero-padded
        // here but the hour is not, so 7:05 shows 7 and 05.
        _alarmtime = DateTime.Parse("1/1/0001 " + value.Hour + ":" + value.Minute + ":00");
        HourText.Text = value.Hour.ToString();
        if (value.Minute.ToString().Length == 1) {
          MinutesText.Text = "0" + value.Minute;
        }
        else {
          MinutesText.Text = value.Minute.ToString();
        }
      }
    }

    public TimeNumericupdown()
    {
      InitializeComponent();
      AlarmTime = DateTime.Now;
    }

    private void UpButton_Click(object sender, RoutedEventArgs e)
    {
      if (_focusname == null || _focusname == "MinutesText") {
        if (MinutesText.Text != ""){
          int minute = int.Parse(MinutesText.Text) + 1;
          // Wraps 59 to 00 without changing the hour.
          if (minute >= 60) {
            MinutesText.Text = "00";
          }
          else if (minute < 10) {
            MinutesText.Text = "0" + minute;
          }
          else {
            MinutesText.Text = minute.ToString();
          }
        }
        else {
          MinutesText.Text = "0";
        }
      }
      if (_focusname == "HourText") {
        if (HourText.Text != "") {
          int hour = int.Parse(HourText.Text) + 1;
          if (hour >= 24) {
            HourText.Text = "00";
          }
          else if (hour < 10) {
            HourText.Text = "0" + hour;
          }
          else {
            HourText.Text = hour.ToString();
          }
        }
        else {
          HourText.Text = "1";
        }
      }
    }

    private void DownButton_Click(object sender, RoutedEventArgs e)
    {
      
      if (_focusname == null || _focusname == "MinutesText")
      {
        if (MinutesText.Text != "")
        {
          int minute = int.Parse(MinutesText.Text) - 1;
          if (minute < 0)
          {
            // Stepping below 00 wraps to 59.
            MinutesText.Text = "59";
          }
          else if (minute < 10)
          {
            MinutesText.Text = "0" + minute;
          }
          else
          {
            MinutesText.Text = minute.ToString();
          }
        }
        else {
          MinutesText.Text = "0";
        }
        // Selecting the text lets the next typed digit replace the value.
        MinutesText.SelectAll();
      }

      if (_focusname == "HourText")
      {
        if (HourText.Text != "")
        {
          int hour = int.Parse(HourText.Text) - 1;
          if (hour < 0)
          {
            HourText.Text = "23";
          }
          else if (hour < 10)
          {
            HourText.Text = "0" + hour;
          }
          else
          {
            HourText.Text = hour.ToString();
          }
        }
        else {
          HourText.Text = "1";
        }
        HourText.SelectAll();
      }
    }

    private void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
      var source = (TextBox)sender;
      _focusname = source.Name;
    }

    #region  Text Event
    private void Text_TextChanged(object sender, TextChangedEventArgs e)             //改变后事件
    {
      if (HourText.Text != "" && MinutesText.Text != "")
      {
        try
        {
          // Parse fails for out-of-range fields such as hour 25 or minute 61; the catch then drops
          // the last digit of the box that changed, so 25 becomes 2.
          DateTime.Parse("1/1/0001 " + HourText.Text + ":" + MinutesText.Text + ":0");
        }
        catch
        {
          int value = int.Parse(((TextBox)sender).Text);
          ((TextBox)sender).Text = (value / 10).ToString();
        }
      }
    }

    private void Text_KeyDown(object sender, KeyEventArgs e)                           //控制输入数字格式
    {
      var result = false;
      if ((e.Key >= Key.D0) && (e.Key <= Key.D9) && (e.KeyboardDevice.Modifiers == ModifierKeys.None))  //'0'~'9',不含小键盘  
      {
        result = true;
      }
      if (e.Key == Key.Back)
      {
        result = true;
      }
      if ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))   //小键盘  
      {
        result = true;
      }
      // Any other key is marked handled, so the TextBox never receives it.
      e.Handled = !result;
    }

    private void Text_LostFocus(object sender, RoutedEventArgs e)        //失去焦点
    {
      // Pads empty or single-digit text to two digits before the pair is parsed into _alarmtime.
      if (((TextBox)sender).Text == "") {
        ((TextBox)sender).Text = "00";
      }
      if (((TextBox)sender).Text.Length == 1) {
        ((TextBox)sender).Text = "0" + ((TextBox)sender).Text;
      }
      _alarmtime = DateTime.Parse("1/1/0001 " + HourText.Text + ":" + MinutesText.Text + ":00");
    }

    private void Button_LostFocus(object sender, RoutedEventArgs e)           //失去焦点
    {
      // Button clicks change the text after the box's own LostFocus has already fired, so this
      // refresh picks up those changes.
      _alarmtime = DateTime.Parse("1/1/0001 " + HourText.Text + ":" + MinutesText.Text + ":00");
    }
    #endregion
  }
}
