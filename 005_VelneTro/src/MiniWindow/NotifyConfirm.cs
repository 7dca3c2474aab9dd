/*
 * Modal confirmation dialog that shows a caller-supplied message and reports the choice through
 * DialogResult: true when OK is clicked, false when Cancel is clicked.
 */
namespace VelneTro.MiniWindow
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    public partial class NotifyConfirm : System.Windows.Window {
        
        public NotifyConfirm(string confirmMessage) {
            this.InitializeComponent();
            this.lblConfirmMsg.Text = confirmMessage;
            // Keyboard focus starts on Cancel rather than OK when the dialog opens.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.btnCancel);
        }
        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Setting DialogResult is what the caller reads back from ShowDialog.
            this.DialogResult = true;
            this.Close();
        }
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.DialogResult = false;
            this.Close();
        }
    }
}
