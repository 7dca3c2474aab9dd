using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using PMHelperCommon;
using PMHelperPlan;
using VelneTro.MiniWindow;

namespace VelneTro
{
    /// <summary>
    /// WinHost.xaml 的交互逻辑: the program's hidden main window. It keeps the tray icon, runs the
    /// plans, dims the display while the user is idle and answers the messages a second copy
    /// sends; App finds it by its title.
    /// </summary>
    public partial class WinHost : Window
    {
        private const int WM_POWERBROADCAST = 0x0218;
        private const int PBT_POWERSETTINGCHANGE = 0x8013;

        /// <summary>
        /// Messages App sends from a second copy: main window, scheme page, plan page, exit.
        /// </summary>
        private const int WM_SHOWMAIN = 842;
        private const int WM_SHOWSCHEME = 843;
        private const int WM_SHOWPLAN = 844;
        private const int WM_EXITAPP = 845;

        /// <summary>
        /// GUID_ACTIVE_POWERSCHEME: Windows reports a switch of the active scheme under this id.
        /// </summary>
        private static Guid activePowerScheme = new Guid("31F9F286-5084-42FE-B720-2B0264993763");

        /// <summary>
        /// XP uses the XP schemes; every other version the Vista ones, as PageCommonAction does.
        /// </summary>
        public WinVersion osv = GetWinVersion.GetOSVersion();

        private PMHelperVista.CyviVioScheme currentSchemeVista;

        private PMHelperXP.CyviVioScheme currentSchemeXp;

        /// <summary>
        /// 显示器空闲检测. Runs only on Vista and 7, while the current scheme's MonitorIdleTime
        /// (seconds) is above 0; PageCommonAction sets it too when it switches schemes.
        /// </summary>
        public DispatcherTimer timerDisplayIdleState = new DispatcherTimer();

        /// <summary>
        /// True while the display is dimmed to BrightnessIdle.
        /// </summary>
        private bool isDisplayIdle = false;

        private DispatcherTimer timerPlan = new DispatcherTimer();

        /// <summary>
        /// When the plans were last checked. A plan runs, or reminds, when its time falls after this
        /// and not after now, so a plan made after its time waits for its next time.
        /// </summary>
        private DateTime lastCheckTime = DateTime.Now;

        private System.Windows.Forms.NotifyIcon notifyIcon;

        public WinHost()
        {
            InitializeComponent();

            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.Icon = new System.Drawing.Icon(Application.GetResourceStream(
                new Uri("pack://application:,,,/ResourceIncluded/Image/icon.ico")).Stream);
            notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu();
            notifyIcon.DoubleClick += new EventHandler(notifyIcon_DoubleClick);
            notifyIcon.Visible = true;

            timerDisplayIdleState.Tick += new EventHandler(timerDisplayIdleState_Tick);
            timerPlan.Interval = TimeSpan.FromSeconds(1);
            timerPlan.Tick += new EventHandler(timerPlan_Tick);

            ReloadCurrentScheme();
            timerPlan.Start();

            // The window is never shown; its handle is made here so that a second copy can find it
            // and send it messages.
            new WindowInteropHelper(this).EnsureHandle();

            ShowStartUpPage((int)Application.Current.Properties["StartUpPage"]);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WndProc));
            // XP has no power-setting notification.
            if (osv != WinVersion.XP)
            {
                win32.RegisterPowerSettingNotification(handle, ref activePowerScheme, 0);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            timerPlan.Stop();
            timerDisplayIdleState.Stop();
            notifyIcon.Dispose();
            base.OnClosed(e);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_SHOWMAIN:
                    ShowStartUpPage(0);
                    handled = true;
                    break;
                case WM_SHOWSCHEME:
                    ShowStartUpPage(1);
                    handled = true;
                    break;
                case WM_SHOWPLAN:
                    ShowStartUpPage(2);
                    handled = true;
                    break;
                case WM_EXITAPP:
                    PageCommonAction.ExitApp();
                    handled = true;
                    break;
                case WM_POWERBROADCAST:
                    if (wParam.ToInt32() == PBT_POWERSETTINGCHANGE)
                    {
                        POWERBROADCAST_SETTING setting = (POWERBROADCAST_SETTING)Marshal.PtrToStructure(lParam, typeof(POWERBROADCAST_SETTING));
                        if (setting.PowerSetting == activePowerScheme)
                        {
                            // The scheme was switched, maybe outside this program.
                            ReloadCurrentScheme();
                            PageCommonAction.AdjustMonitorBrightness(this, currentSchemeVista.ExtendedScheme.BrightnessNomal);
                            PageHolder pageHolder = PageCommonAction.GetMainWindow();
                            if (pageHolder != null && pageHolder.Content is PwrSchemeMgmt)
                            {
                                ((PwrSchemeMgmt)pageHolder.Content).RefreshCurrentPage();
                            }
                        }
                    }
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// StartUpPage codes: 0 and 1 the scheme page (1 also turns an open window back to it), 2
        /// the plan page; -1 and 3 open nothing.
        /// </summary>
        private void ShowStartUpPage(int page)
        {
            if (page == 0)
            {
                PageCommonAction.ShowMainWindow(this, null);
            }
            else if (page == 1)
            {
                PageHolder pageHolder = PageCommonAction.GetMainWindow();
                PageCommonAction.ShowMainWindow(this, null);
                if (pageHolder != null)
                {
                    PageCommonAction.NavigateToMainWindow(pageHolder);
                }
            }
            else if (page == 2)
            {
                PageCommonAction.ShowMainWindow(this, new PwrPlanMgmt());
            }
        }

        /// <summary>
        /// 重新加载当前使用的方案, with the idle timer (Vista and 7) and the tray menu.
        /// </summary>
        public void ReloadCurrentScheme()
        {
            if (osv == WinVersion.XP)
            {
                currentSchemeXp = new PMHelperXP.CyviVioScheme();
                currentSchemeXp.ReadCurrent();
            }
            else
            {
                currentSchemeVista = new PMHelperVista.CyviVioScheme();
                currentSchemeVista.ReadCurrent();
                isDisplayIdle = false;
                timerDisplayIdleState.IsEnabled = currentSchemeVista.ExtendedScheme.MonitorIdleTime > 0;
                timerDisplayIdleState.Interval = TimeSpan.FromSeconds(currentSchemeVista.ExtendedScheme.MonitorIdleTime);
            }
            ReloadNotifyMenu();
        }

        #region 托盘图标
        /// <summary>
        /// The menu lists the schemes, the current one checked, then the scheme page, the plan page
        /// and exit.
        /// </summary>
        public void ReloadNotifyMenu()
        {
            notifyIcon.ContextMenu.MenuItems.Clear();
            if (osv == WinVersion.XP)
            {
                Dictionary<UInt32, string> schemes = new PMHelperXP.CyviVioSchemeAction().SchemeDictionary;
                UInt32 currentId = PMHelperXP.CommonSystemScheme.GetCurrentSchemeId();
                foreach (UInt32 id in schemes.Keys)
                {
                    AddSchemeMenuItem(schemes[id], id, id == currentId);
                }
            }
            else
            {
                Dictionary<Guid, string> schemes = new PMHelperVista.CyviVioSchemeAction().SchemeDictionary;
                Guid currentId = PMHelperVista.CommonSystemScheme.GetCurrentSchemeId();
                foreach (Guid id in schemes.Keys)
                {
                    AddSchemeMenuItem(schemes[id], id, id == currentId);
                }
            }
            notifyIcon.ContextMenu.MenuItems.Add("-");
            notifyIcon.ContextMenu.MenuItems.Add("电源方案设置", new EventHandler(menuScheme_Click));
            notifyIcon.ContextMenu.MenuItems.Add("定时计划", new EventHandler(menuPlan_Click));
            notifyIcon.ContextMenu.MenuItems.Add("-");
            notifyIcon.ContextMenu.MenuItems.Add("退出", new EventHandler(menuExit_Click));

            RefreshNotifyText();
        }

        private void AddSchemeMenuItem(string schemeName, object schemeId, bool isCurrent)
        {
            System.Windows.Forms.MenuItem item = new System.Windows.Forms.MenuItem(schemeName, new EventHandler(menuSchemeItem_Click));
            item.Tag = schemeId;
            item.RadioCheck = true;
            item.Checked = isCurrent;
            notifyIcon.ContextMenu.MenuItems.Add(item);
        }

        /// <summary>
        /// The tooltip shows the current scheme and the time to the next plan; Windows takes at
        /// most 63 characters.
        /// </summary>
        private void RefreshNotifyText()
        {
            string schemeName = (osv == WinVersion.XP) ? currentSchemeXp.InternalScheme.SchemeName : currentSchemeVista.InternalScheme.SchemeName;
            string text = "当前方案：" + schemeName + "\n下次计划：" + PageCommonAction.ToDisplayTime(PageCommonAction.GetLateastPlanTime());
            notifyIcon.Text = text.Length > 63 ? text.Substring(0, 63) : text;
        }

        private void menuSchemeItem_Click(object sender, EventArgs e)
        {
            object schemeId = ((System.Windows.Forms.MenuItem)sender).Tag;
            if (osv == WinVersion.XP)
            {
                AlternateCurrentSchemeXp((int)(UInt32)schemeId);
            }
            else
            {
                PageCommonAction.AlternateCurrentScheme((Guid)schemeId);
            }
        }

        private void menuScheme_Click(object sender, EventArgs e)
        {
            ShowStartUpPage(1);
        }

        private void menuPlan_Click(object sender, EventArgs e)
        {
            ShowStartUpPage(2);
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            PageCommonAction.ExitApp();
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            ShowStartUpPage(0);
        }

        /// <summary>
        /// XP's counterpart of PageCommonAction.AlternateCurrentScheme: switches, then reloads the
        /// open window, its scheme page and this window.
        /// </summary>
        private void AlternateCurrentSchemeXp(int schemeId)
        {
            if (PMHelperXP.CyviVioSchemeAction.AlternateCurrentScheme(schemeId))
            {
                PageHolder pageHolder = PageCommonAction.GetMainWindow();
                if (pageHolder != null)
                {
                    pageHolder.ReloadCurrentScheme();
                    if (pageHolder.Content is PwrSchemeMgmtXP)
                    {
                        ((PwrSchemeMgmtXP)pageHolder.Content).RefreshCurrentPage();
                    }
                }
                ReloadCurrentScheme();
            }
        }
        #endregion

        #region 定时计划
        private void timerPlan_Tick(object sender, EventArgs e)
        {
            // Stopped while it works: the reminder and shutdown windows are modal, and the timer
            // would tick again inside them.
            timerPlan.Stop();
            DateTime timeNow = DateTime.Now;
            try
            {
                CyviVioPlanAction planAction = new CyviVioPlanAction();
                foreach (Guid planId in planAction.PlanDictionary.Keys)
                {
                    CyviVioPlan plan = new CyviVioPlan(planId);
                    if (plan.PlanId != Guid.Empty && plan.IsEnabled)
                    {
                        CheckPlan(plan, timeNow);
                    }
                }
                RefreshNotifyText();
            }
            finally
            {
                lastCheckTime = timeNow;
                timerPlan.Start();
            }
        }

        /// <summary>
        /// Runs the plan when its time came since the last check, or shows its reminder NotifyTime
        /// minutes before (NotifyTimeTemp once postponed). Nothing happens on a date the plan was
        /// cancelled for, and a time more than a minute past (the machine was asleep) is skipped.
        /// </summary>
        private void CheckPlan(CyviVioPlan plan, DateTime timeNow)
        {
            DateTime excuteTime = plan.GetExcuteDateTime(lastCheckTime);
            if (plan.PlanCancelDate.Date == excuteTime.Date)
            {
                return;
            }

            if (excuteTime > lastCheckTime && excuteTime <= timeNow)
            {
                if (excuteTime > plan.LastExcuteTime && timeNow - excuteTime < TimeSpan.FromMinutes(1))
                {
                    ExcutePlan(plan);
                }
                return;
            }

            int notifyTime = (plan.NotifyTimeTemp > 0 && plan.NotifyTimeTemp < plan.NotifyTime) ? plan.NotifyTimeTemp : plan.NotifyTime;
            DateTime notifyDateTime = excuteTime.AddMinutes(-notifyTime);
            if (plan.NotifyTime > 0 && notifyDateTime > lastCheckTime && notifyDateTime <= timeNow)
            {
                NotifyPlan notify = new NotifyPlan(plan.PlanId);
                notify.ShowInTaskbar = false;
                notify.ShowDialog();
            }
        }

        /// <summary>
        /// The run is recorded before the action, since shutting down or sleeping stops this
        /// program.
        /// </summary>
        private void ExcutePlan(CyviVioPlan plan)
        {
            plan.LastExcuteTime = DateTime.Now;
            plan.NotifyTimeTemp = 0;
            plan.Write();
            WriteLog.WritePlanAction(plan.PlanName);

            if (plan.PlanActionType == PlanAction.ShutDown)
            {
                NotifyShuttingDown notify = new NotifyShuttingDown();
                notify.ShowInTaskbar = false;
                notify.ShowDialog();

                Process process = new Process();
                process.StartInfo.FileName = "shutdown.exe";
                process.StartInfo.Arguments = "-s -t 0";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
            }
            else if (plan.PlanActionType == PlanAction.Hibernate)
            {
                // Standby on XP, sleep on later Windows.
                System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Suspend, false, false);
            }
            else if (plan.PlanActionType == PlanAction.ActivateScheme)
            {
                if (osv == WinVersion.XP)
                {
                    AlternateCurrentSchemeXp(int.Parse(plan.PlanActionContent));
                }
                else
                {
                    PageCommonAction.AlternateCurrentScheme(new Guid(plan.PlanActionContent));
                }
            }
        }
        #endregion

        #region 显示器空闲
        /// <summary>
        /// Dims the display once the user has been idle for MonitorIdleTime, then checks every
        /// second and restores BrightnessNomal at the first input. While the user is active the
        /// next check comes when the idle time would be reached.
        /// </summary>
        private void timerDisplayIdleState_Tick(object sender, EventArgs e)
        {
            int monitorIdleTime = currentSchemeVista.ExtendedScheme.MonitorIdleTime;
            win32.LASTINPUTINFO lastInput = new win32.LASTINPUTINFO();
            lastInput.cbSize = (uint)Marshal.SizeOf(lastInput);
            win32.GetLastInputInfo(ref lastInput);
            int idleTime = (int)(((uint)Environment.TickCount - lastInput.dwTime) / 1000);

            if (idleTime >= monitorIdleTime)
            {
                if (!isDisplayIdle)
                {
                    PageCommonAction.AdjustMonitorBrightness(this, currentSchemeVista.ExtendedScheme.BrightnessIdle);
                    isDisplayIdle = true;
                }
                timerDisplayIdleState.Interval = TimeSpan.FromSeconds(1);
            }
            else
            {
                if (isDisplayIdle)
                {
                    PageCommonAction.AdjustMonitorBrightness(this, currentSchemeVista.ExtendedScheme.BrightnessNomal);
                    isDisplayIdle = false;
                }
                timerDisplayIdleState.Interval = TimeSpan.FromSeconds(monitorIdleTime - idleTime);
            }
        }
        #endregion
    }
}
