/*
 * Shows a date as yyyy-MM-dd text, and a button click reveals a calendar. When the calendar's date
 * changes, that date is written back into the text and the calendar is hidden again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace VelneTro.Component
{
    public partial class SelectDate
    {
        private DateTime _date;

        public DateTime Date
        {
            // Reads the text rather than _date, so a date picked in the calendar is what callers
            // get.
            get { return DateTime.Parse(DateText.Text); }
            set
            {
                _date = value;
                DateText.Text = value.Date.ToString("yyyy-MM-dd");
            }
        }

        public SelectDate()
        {
            InitializeComponent();
            DateText.Text = DateTime.Today.Date.ToString("yyyy-MM-dd");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Calendar.Visibility = Visibility.Visible;
        }

        private void Calendar_SelectDateChange(object sender, EventArgs e)
        {
            DateText.Text = Calendar.Date.ToString("yyyy-MM-dd");
            Calendar.Visibility = Visibility.Hidden;
        }
    }
}
