/*
 * Shows a reminder for one stored plan, loaded by id, and lets the user either postpone the
 * reminder by some minutes or skip today's run. The constructor loads the plan into ytp, puts its
 * name into the text and caps the postpone amount. btnOK_Click writes the chosen change back with
 * ytp.Write(). The two check boxes clear each other, and the window closes itself after 30 seconds
 * without writing any change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PMHelperPlan;

namespace VelneTro.MiniWindow
{
    /// <summary>
    /// NotifyPlan.xaml 的交互逻辑
    /// </summary>
    public partial class NotifyPlan : Window
    {
        /// <summary>
        /// Shared by the constructor and btnOK_Click; if no plan is found, PlanId is Guid.Empty and
        /// OK then writes nothing.
        /// </summary>
        private CyviVioPlan ytp;
        DispatcherTimer timerClockRemain;

        public NotifyPlan(Guid planId)
        {
            InitializeComponent();
            timerClockRemain = new DispatcherTimer();
            timerClockRemain.Interval = TimeSpan.FromSeconds(30);
            timerClockRemain.IsEnabled = true;
            timerClockRemain.Tick += new EventHandler(timerClockRemain_Tick);
            // Closing the window any other way, such as with Alt+F4, stops the timer too.
            this.Closed += delegate { timerClockRemain.Stop(); };

            ytp = new CyviVioPlan(planId);
            if (ytp.PlanId == Guid.Empty)
            {
                return;
            }
            lblPlanContent.Text = lblPlanContent.Text.Replace("[PlanName]", ytp.PlanName);

            // Example: NotifyTime 30 with NotifyTimeTemp 0 (or 40) gives 29, while NotifyTimeTemp
            // 10 gives 9, so a postponed reminder lead stays at least one minute.
            decimal maxReminderMinute = (ytp.NotifyTimeTemp <= 0 || ytp.NotifyTimeTemp >= ytp.NotifyTime)
                    ? ytp.NotifyTime - 1 : ytp.NotifyTimeTemp - 1;
            this.numNotifyLater.MaxValue = maxReminderMinute;

            if (maxReminderMinute <= 0)
            {
                this.cbxNotifyLater.IsEnabled = false;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (ytp.PlanId != Guid.Empty)
            {
                if (cbxNotifyLater.IsChecked.Value)
                {
                    Int32 notifyStep = (Int32)numNotifyLater.Value;
                    // Example with NotifyTime 30 and step 5: temp 0 gives 30 - 5 = 25, and temp 25
                    // gives 20; if neither difference is positive, the temp keeps its old value
                    // but Write still runs.
                    Int32 notifyTempOld = (ytp.NotifyTimeTemp <= 0 || ytp.NotifyTimeTemp >= ytp.NotifyTime)
                        ? 0 : ytp.NotifyTimeTemp; 
                    
                    if ((notifyTempOld - notifyStep) > 0)
                    {
                        ytp.NotifyTimeTemp = notifyTempOld - notifyStep;
                    }
                    else if (ytp.NotifyTime - notifyStep > 0)
                    {
                        ytp.NotifyTimeTemp = ytp.NotifyTime - notifyStep;
                    }

                    ytp.Write();
                }
                if (cbxCancelPlan.IsChecked.Value)
                {
                    // 只间接影响电源计划，只跳过当前可执行时间，电源计划已经设置的时间不改变
                    ytp.PlanCancelDate = DateTime.Now.Date;
                    ytp.Write();
                }
            }

            timerClockRemain.Stop();
            // WPF allows setting DialogResult only on a window that was opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        private void cbxNotifyLater_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbxNotifyLater.IsChecked.Value)
            {
                this.cbxCancelPlan.IsChecked = false;
            }
        }

        private void cbxCancelPlan_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbxCancelPlan.IsChecked.Value)
            {
                this.cbxNotifyLater.IsChecked = false;
            }
        }

        private void timerClockRemain_Tick(object sender, EventArgs e)
        {
            timerClockRemain.Stop();
            this.DialogResult = true;
            this.Close();
        }
    }
}
