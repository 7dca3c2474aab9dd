/*
 * A month-picker control that shows a year-and-month header and today's date, and keeps an inner
 * calendar, SelectedMonthCalendar, in step with its own selected date. Setting Date refreshes the
 * header and pushes the date down to the inner calendar. The two turn buttons and the today label
 * all change the month through Date. When the inner calendar reports a pick, the control copies
 * that date back and raises SelectDateChange, passing the inner calendar as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace VelneTro.Component
{
    public partial class MonthCalendar : UserControl
    {
        DateTime selectedDate = DateTime.Today;
        public MonthCalendar()
        {
            this.InitializeComponent();
            this.MonthLabel.Content = string.Format("{0}年{1}月", selectedDate.Year, selectedDate.Month);
            this.TodayLabel.Content = DateTime.Today.ToLongDateString();
            this.SelectedMonthCalendar.RootReference = this;
            this.TodayLabel.MouseUp += new MouseButtonEventHandler(TodayLabel_MouseUp);
        }

        #region Event Handler
        public DateTime Date
        {
            get
            {
                return selectedDate;
            }
            set
            {
                selectedDate = value;
                this.MonthLabel.Content = string.Format("{0}年{1}月", selectedDate.Year, selectedDate.Month);
                this.SelectedMonthCalendar.Date = selectedDate;
            }
        }

        private void TurnLeftButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Snapping to day 1 first makes the result the first of the month, so 31 March becomes
            // 1 March and then 1 February.
            this.Date = new DateTime(selectedDate.Year, selectedDate.Month, 1).AddMonths(-1);
        }

        private void TurnRightButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Date = new DateTime(selectedDate.Year, selectedDate.Month, 1).AddMonths(1);
        }

        private void TodayLabel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Date = DateTime.Today;
            this.SelectedMonthCalendar.InitializeCalendar();
        }


        private EventHandler selectDateChanged;

        

        public event EventHandler SelectDateChange {
	            add
	            { 
	                lock (this)
	                {
	                    selectDateChanged += value;
	                }
	            }
	            remove
	            { 
	                lock (this)
	                {
	                    selectDateChanged -= value;
	                }
	            }
            }

        private void SelectedMonthCalendar_SelectDate(object sender, EventArgs e)
        {
            // Writes the field, not Date, so the header is not refreshed and the date is not
            // pushed back into the inner calendar that sent it.
            this.selectedDate = this.SelectedMonthCalendar.Date;
            if(selectDateChanged != null)
            selectDateChanged(sender,new EventArgs());
        }

        #endregion

        private void btnCloseDialog_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the control, so it and its selected date stay in place for the next time
            // it is shown.
            this.Visibility = Visibility.Hidden;
        }
    }
}
