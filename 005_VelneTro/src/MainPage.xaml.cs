/*
 * A start page that immediately forwards to a power-scheme management page. It picks the XP
 * variant when the OS reports XP and the general page otherwise. The redirect is tried after
 * construction and again on every render, because it needs a NavigationService.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using PMHelperCommon;

namespace VelneTro
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : Page
    {
        public WinVersion osv = GetWinVersion.GetOSVersion();

        public MainPage()
        {
            InitializeComponent();
            IntializeComponents();
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            IntializeComponents();
            base.OnRender(drawingContext);
        }

        private void IntializeComponents()
        {
            // The service is null until the page is hosted in a navigation container, so early
            // calls return and a later render retries.
            if (this.NavigationService == null)
            {
                return;
            }
            if (GetWinVersion.GetOSVersion() == WinVersion.XP)
            {
                PwrSchemeMgmtXP p = new PwrSchemeMgmtXP();
                this.NavigationService.Navigate(p);
            }
            else
            {
                PwrSchemeMgmt p = new PwrSchemeMgmt();
                this.NavigationService.Navigate(p);
            }
        }
    }
}
