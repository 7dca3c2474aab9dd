/*
 * A notice window that closes itself five seconds after it is created, or when either of its two
 * buttons is clicked. Each path stops the timer and sets DialogResult true, so the caller gets the
 * same result whichever way it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace VelneTro.MiniWindow
{
    /// <summary>
    /// NotifyShuttingDown.xaml 的交互逻辑
    /// </summary>
    public partial class NotifyShuttingDown : Window
    {
        DispatcherTimer timerClockRemain;
        public NotifyShuttingDown()
        {
            InitializeComponent();
            timerClockRemain = new DispatcherTimer();
            timerClockRemain.Interval = new TimeSpan(0, 0, 5);
            // Enabling the timer here starts the countdown at construction, before the window is
            // even shown.
            timerClockRemain.IsEnabled = true;
            timerClockRemain.Tick += new EventHandler(timerClockRemain_Tick);
            // Closing the window any other way, such as with Alt+F4, stops the timer too.
            this.Closed += delegate { timerClockRemain.Stop(); };
        }

        void timerClockRemain_Tick(object sender, EventArgs e)
        {
            this.timerClockRemain.Stop();
            // Setting DialogResult needs the window to have been opened with ShowDialog.
            this.DialogResult = true;
            this.Close();   
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.timerClockRemain.Stop();
            this.DialogResult = true;
            this.Close();            
        }

        private void btnCloseDialog_Click(object sender, RoutedEventArgs e)
        {
            this.timerClockRemain.Stop();
            this.DialogResult = true;
            this.Close();
        }
    }
}
