/*
 * Navigation window that hosts the application's scheme and plan pages. Once its content first
 * renders, it creates the scheme reader for the detected Windows version, either the Vista/Seven
 * type or the XP type. ReloadCurrentScheme then re-reads that reader, reapplies the normal
 * brightness on Vista/Seven and tells the host window to reload. Closing while an edit or plan
 * management page is shown is cancelled and becomes navigation back to the main window, with a
 * confirmation first for the edit pages.
 */
using System;
using PMHelperCommon;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Navigation;
using VelneTro.Component;
using VelneTro.MiniWindow;
using PMHelperVista;

namespace VelneTro
{
    /// <summary>
    /// PageHolder.xaml 的交互逻辑
    /// </summary>
    public partial class PageHolder : NavigationWindow
    {
        /// <summary>
        /// Read once per window at construction; every version branch below tests it.
        /// </summary>
        public WinVersion osv = GetWinVersion.GetOSVersion();
		
        public CyviVioScheme currentSchemeVista;
		
        public PMHelperXP.CyviVioScheme currentSchemeXp;

        public PageHolder()
        {
            InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/ResourceIncluded/Image/icon.ico", UriKind.RelativeOrAbsolute));
        }

        private void InitializeFormControls()
        {
            // Readers are created lazily, so later calls reuse the existing object and only
            // ReadCurrent runs again in ReloadCurrentScheme.
            if (currentSchemeVista == null)
            {
                if (osv == WinVersion.VISTA || osv == WinVersion.WINSEVEN)
                {
                    currentSchemeVista = new CyviVioScheme();
                    currentSchemeVista.ReadCurrent();
                }
            }

            if (currentSchemeXp == null && osv == WinVersion.XP)
            {
                currentSchemeXp = new PMHelperXP.CyviVioScheme();
                currentSchemeXp.ReadCurrent();
            }

            this.ReloadCurrentScheme();
        }

        /// <summary>
        /// 重新加载当前使用的方案
        /// </summary>
        public void ReloadCurrentScheme()
        {
            if (osv == WinVersion.VISTA || osv == WinVersion.WINSEVEN)
            {
                if (currentSchemeVista == null) return;
                currentSchemeVista.ReadCurrent();
                PageCommonAction.AdjustMonitorBrightness(this, this.currentSchemeVista.ExtendedScheme.BrightnessNomal);
            }
            else
            {
                // Any version other than Vista or Seven takes this branch, so on a system where no
                // reader was created the method returns here.
                if (currentSchemeXp == null) return;
                currentSchemeXp.ReadCurrent();
            }
            try
            {
                // Any exception from finding or reloading the host window is swallowed and the
                // method simply ends.
                WinHost hoster = PageCommonAction.GetHostWindow();
                hoster.ReloadCurrentScheme();
            }
            catch
            {
                return;
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            InitializeFormControls();
        }

        protected override void OnClosed(EventArgs args)
        {
            // OnClosed runs only when closing was not cancelled in NavigationWindow_Closing.
            Application.Current.Properties["CreateWinLimited"] = false;
            base.OnClosed(args);
        }

        void NavigationWindow_Closing(object sender, CancelEventArgs e)
        {
            if (this.Content is PwrSchemeEdit || this.Content is PwrSchemeEditXP)
            {
                // Close is cancelled before asking, so declining keeps the editor open and
                // confirming navigates back instead of closing the window.
                e.Cancel = true;
                if (this.WinCloseConfirm(Properties.Resources.Confirm_CancelEditScheme))
                {
                    PageCommonAction.NavigateToMainWindow(this);
                }
            }

            if (this.Content is PwrPlanEdit)
            {
                e.Cancel = true;
                if (this.WinCloseConfirm(Properties.Resources.Confirm_CancelEditPlan))
                {
                    PageCommonAction.NavigateToMainWindow(this);
                }
            }

            if (this.Content is PwrPlanMgmt)
            {
                // The management page is left without confirmation, and the window stays open.
                e.Cancel = true;
                PageCommonAction.NavigateToMainWindow(this);
            }
        }

        /// <summary>
        /// 确认关闭窗口
        /// </summary>
        /// <param name="confirmMsg"></param>
        /// <returns></returns>
        private bool WinCloseConfirm(string confirmMsg)
        {
            NotifyConfirm noti = new NotifyConfirm(confirmMsg);
            noti.Owner = (Window)this.Parent;
            noti.ShowInTaskbar = false;
            bool? result = noti.ShowDialog();
            // Returns true only when ShowDialog gives true; false or null both count as a refusal.
            if (result != null && (bool)result == true)
            {
                return true;
            }
            return false;
        }

        private void NavigationWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                try
                {
                    // Content that is not a Page, or an element named topbar1 of another type,
                    // throws a cast exception that the empty catch ignores, so F1 then does
                    // nothing.
                    Page page = (Page)this.Content;
                    PageTopBar topbar = (PageTopBar)page.FindName("topbar1");
                    if (topbar != null)
                    {
                        topbar.btnHelp_Click(new object(), new RoutedEventArgs());
                    }
                }
                catch
                {
                }
            }
        }
    }
}
