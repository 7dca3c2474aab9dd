using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VelneTro.Component
{
    /// <summary>
    /// CalendarPanel.xaml 的交互逻辑：显示 Date 所在月份的每一天
    /// </summary>
    public partial class CalendarPanel : UserControl
    {
        private DateTime date = DateTime.Today;
        private MonthCalendar rootReference;
        private DateTimeConverter dayConverter = new DateTimeConverter();

        /// <summary>
        /// The MonthCalendar that holds this panel.
        /// </summary>
        public MonthCalendar RootReference
        {
            get { return rootReference; }
            set { rootReference = value; }
        }

        /// <summary>
        /// Setting it redraws the panel for the new date's month.
        /// </summary>
        public DateTime Date
        {
            get { return date; }
            set
            {
                date = value;
                InitializeCalendar();
            }
        }

        /// <summary>
        /// Raised when a day is picked; Date then holds that day.
        /// </summary>
        public event EventHandler SelectDate;

        public CalendarPanel()
        {
            InitializeComponent();
            InitializeCalendar();
        }

        /// <summary>
        /// One button per day; the 1st goes under its weekday, Sunday first, and the chosen day is
        /// shown bold.
        /// </summary>
        public void InitializeCalendar()
        {
            DayGrid.Children.Clear();
            DateTime firstDay = new DateTime(date.Year, date.Month, 1);
            DayGrid.FirstColumn = (int)firstDay.DayOfWeek;
            for (DateTime day = firstDay; day.Month == firstDay.Month; day = day.AddDays(1))
            {
                Button btnDay = new Button();
                btnDay.DataContext = day;
                // The cell shows the day of the month.
                btnDay.SetBinding(Button.ContentProperty, new Binding() { Converter = dayConverter });
                if (day == date.Date)
                {
                    btnDay.FontWeight = FontWeights.Bold;
                }
                btnDay.Click += new RoutedEventHandler(btnDay_Click);
                DayGrid.Children.Add(btnDay);
            }
        }

        private void btnDay_Click(object sender, RoutedEventArgs e)
        {
            this.Date = (DateTime)((Button)sender).DataContext;
            if (SelectDate != null)
            {
                SelectDate(this, new EventArgs());
            }
        }
    }
}
