/*
 * Shows a message in a WPF window with keyboard focus on its OK button; clicking OK closes it with
 * a true dialog result.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace VelneTro.MiniWindow
{
    /// <summary>
    /// NotifyAlert.xaml 的交互逻辑
    /// </summary>
    public partial class NotifyAlert : Window
    {
        public NotifyAlert(string alertMessage)
        {
            this.InitializeComponent();
            this.lblAlertMsg.Text = alertMessage;

            var scope = FocusManager.GetFocusScope(this);
            // Focus goes to OK when the window opens.
            FocusManager.SetFocusedElement(scope, this.btnOK);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog then returns true.
            this.DialogResult = true;
            this.Close();
        }
    }
}
