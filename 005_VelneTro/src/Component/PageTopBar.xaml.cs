using System;
using System.Windows;
using System.Windows.Controls;
using VelneTro.MiniWindow;

namespace VelneTro.Component
{
    /// <summary>
    /// PageTopBar.xaml 的交互逻辑
    /// </summary>
    public partial class PageTopBar : UserControl
    {
        /// <summary>
        /// 页面标题
        /// </summary>
        public string Title
        {
            get { return txtTitle.Text; }
            set { txtTitle.Text = value; }
        }

        private string helpText = string.Empty;

        /// <summary>
        /// 帮助按钮显示的页面说明
        /// </summary>
        public string HelpText
        {
            get { return helpText; }
            set { helpText = value; }
        }

        /// <summary>
        /// Raised by the close button; the page decides what closing means.
        /// </summary>
        public event EventHandler WindowClose;

        public PageTopBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Public, so PageHolder's F1 key calls it too.
        /// </summary>
        public void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            NotifyAlert alertWin = new NotifyAlert(helpText);
            alertWin.Owner = Window.GetWindow(this);
            alertWin.ShowInTaskbar = false;
            alertWin.ShowDialog();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (WindowClose != null)
            {
                WindowClose(this, new EventArgs());
            }
        }
    }
}
