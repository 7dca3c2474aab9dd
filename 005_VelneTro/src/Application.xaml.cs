/*
 * Runs the application's startup and its last-chance error handling. OnStartup reads the first
 * command-line argument into the "StartUpPage" application property, or, for -uninstall, offers to
 * restore the default power scheme and exits. It then looks for another instance of the same
 * process owned by the same user; if that instance has a window, it is brought forward, sent a
 * message chosen by StartUpPage, and this process exits. Otherwise the OS version is checked and
 * stored under "osv", and XP-specific scheme data is prepared. The dispatcher handler shows alerts
 * for two file exception types and marks every exception as handled.
 */
using System;
using System.Windows;
using System.Diagnostics;
using VelneTro.Properties;
using PMHelperCommon;
using VelneTro.MiniWindow;

namespace VelneTro
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>

    public partial class App : Application
    {
        IntPtr oldmainwinhandle = IntPtr.Zero;
        protected override void OnStartup(StartupEventArgs e)
        {
            //设置启动页面
            Current.Properties["StartUpPage"] = 0;

            // Only the first argument is examined and the checks are independent, so an unknown
            // argument leaves StartUpPage at 0.
            if (e.Args.Length > 0)
            {
                //command:卸载插件的回复系统方案
                if (e.Args[0] == "-uninstall")
                {
                    // The version is read first so the restore call goes to the XP helper or the
                    // Vista helper.
                    WinVersion version = GetWinVersion.GetOSVersion();
                    NotifyConfirm msg = new NotifyConfirm("您要将电源方案设置恢复为系统默认配置吗？");
                    msg.ShowInTaskbar = false;
                    msg.ShowDialog();
                    // Closing the dialog without a result, or with false, leaves the scheme
                    // unchanged, and the process exits in every case.
                    if (msg.DialogResult.HasValue)
                    {
                        if (msg.DialogResult.Value)
                        {
                            if (version == WinVersion.XP)
                            {
                                PMHelperXP.SysDefaultParaAction.RestoreDefaultScheme();

                            }
                            else
                            {
                                PMHelperVista.SysDefaultParaAction.RestoreDefaultScheme();
                            }
                        }
                    }
                    // Exiting here stops startup before the instance check and before any window
                    // opens.
                    Shutdown();
                    System.Environment.Exit(0);
                    return;
                }
                if (e.Args[0] == "-scheme")
                {
                    //直接启动到方案设置页面
                    Current.Properties["StartUpPage"] = 1;
                }

                if (e.Args[0] == "-plan")
                {
                    //直接启动到定时管理设置页面
                    Current.Properties["StartUpPage"] = 2;
                }
                if (e.Args[0] == "-startup")
                {
                    // The value -1 matches none of the message branches below, so a duplicate
                    // instance started this way only brings the running window forward. Outside
                    // user mode the application shuts down before logging.
                    Current.Properties["StartUpPage"] = -1;
                    if (!Common.IsUserMode())
                    {
                        Application.Current.Shutdown();
                        return;
                    }
                    WriteLog.WritePlanAction("启动");
                }
                if (e.Args[0] == "-shutdown")
                {
                    // With no other instance running, this value makes startup end after the OS
                    // check, before the scheme data checks.
                    Current.Properties["StartUpPage"] = 3;
                }
            }

            #region 判断软件重复启动
            Process currentProcesses = Process.GetCurrentProcess();
            string currentProcessName = currentProcesses.ProcessName;
            // Keeps only the text before the first dot, so "Tool.x" becomes "Tool". A dot at index
            // 0 is left in place.
            if (currentProcessName.IndexOf(".") > 0)
            {
                currentProcessName = currentProcessName.Substring(0, currentProcessName.IndexOf("."));
            }

            // The result includes this process too, and it is skipped by the Id test below.
            Process[] processes = Process.GetProcessesByName(currentProcessName);
            foreach (Process process in processes)
            {
                string runProcessOwner = Common.GetProcessOwner(process);
                string loginUser = Common.CurrentUserName();

                // Instances run by other users are ignored, so each user can run one copy.
                if (process.Id != currentProcesses.Id && runProcessOwner == loginUser)
                {
                        //如果发现已经存在一个用水进程，
                        oldmainwinhandle = win32.FindWindow(null, "PwrMgmtHost{113CBAE8-FCBA-48b4-8124-007B62B82D92}");
                        // If the lookup by fixed title finds nothing, the other process's main
                        // window handle is used instead.
                        if (oldmainwinhandle.Equals(IntPtr.Zero))
                        {
                            oldmainwinhandle = process.MainWindowHandle;
                        }
                        if (!oldmainwinhandle.Equals(IntPtr.Zero))
                        {
                            win32.SetActiveWindow(oldmainwinhandle);
                            win32.SetForegroundWindow(oldmainwinhandle);

                            // The message id depends on the requested page: 0 sends 842, 1 sends
                            // 843, 2 sends 844 and 3 sends 845.
                            if ((int)(Current.Properties["StartUpPage"]) == 0)
                            {
                                win32.SendMessage((int)((IntPtr)oldmainwinhandle), 842, 0, 0);
                            }
                            //启动方案页面
                            else if ((int)(Current.Properties["StartUpPage"]) == 1)
                            {
                                win32.SendMessage((int)((IntPtr)oldmainwinhandle), 843, 0, 0);
                            }
                            //启动定时器页面
                            else if ((int)(Current.Properties["StartUpPage"]) == 2)
                            {
                                win32.SendMessage((int)((IntPtr)oldmainwinhandle), 844, 0, 0);
                            }
                            else if ((int)(Current.Properties["StartUpPage"]) == 3)
                            {
                                win32.SendMessage((int)((IntPtr)oldmainwinhandle), 845, 0, 0);
                            }
                            Shutdown();
                            System.Environment.Exit(0); //退出进程                        
                            return;
                        }

                        // This runs only when no window handle was found, and then the older
                        // instance wins. If reading StartTime throws, the error is ignored and the
                        // loop goes on.
                        try
                        {

                            if (process.StartTime <= currentProcesses.StartTime)
                            {
                                Shutdown();
                                System.Environment.Exit(0);
                                return;
                            }
                        }
                        catch
                        {

                        }
                }
            }
            #endregion

            WinVersion version1 = GetWinVersion.GetOSVersion();

            #region 操作系统版本检查
            // An unsupported OS exits only if the alert returns true. Otherwise startup continues
            // with UNMATCH stored.
            if (version1 == WinVersion.UNMATCH)
            {
                NotifyAlert notify = new NotifyAlert(ErrorCode.WinVersionNotMatch);
                notify.ShowInTaskbar = false;
                notify.ShowDialog();
                if (notify.DialogResult.HasValue)
                {
                    if (notify.DialogResult.Value)
                    {
                        Environment.Exit(0);
                    }
                }
            }
            Current.Properties["osv"] = version1;
            base.OnStartup(e);
            
            //检测启动参数shutdown
            if ((int)(Current.Properties["StartUpPage"]) == 3)
            {
                Shutdown();
                return;
            }
            #endregion
            #region 预安装方案数据验证
            {
                MachineParameter maParam = new MachineParameter();
                // A default power cost of zero or less makes the machine parameters refresh.
                if (maParam.DefaultPwrCost <= 0)
                {
                    maParam.UpdateParam();
                }
                if (version1 == WinVersion.XP)
                {
                    // Hibernation is enabled only on XP.
                    PMHelperXP.CommonSystemScheme.EnableHibernation();
                }

                //删除附加方案
                if (version1 == WinVersion.XP && !PMHelperXP.ConfigurationDataPackage.IsUserPackageExist())
                {
                    // Extra schemes are deleted only on XP, and only when no user configuration
                    // package exists.
                    PMHelperXP.ConfigrationCommonAction.DeleteExtraScheme();
                }

            }
            #endregion

        }
        /// <summary>
        /// Handled is set for every exception, so other exception types are swallowed silently. A
        /// file access error only shows an alert and the app keeps running, while a destroyed file
        /// ends the process after its alert. "{0}" in each message is replaced with the exception
        /// text.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            string content = string.Empty;
            if (e.Exception is PMHelperCommon.FileAccessException)
            {
                content = ErrorCode.FileAccessDenied.Replace("{0}", e.Exception.Message);
                NotifyAlert notify = new NotifyAlert(content);
                notify.ShowInTaskbar = false;
                notify.ShowDialog();
            }
            if (e.Exception is PMHelperCommon.FileDestroyedException)
            {
                content = ErrorCode.FileDestroyed.Replace("{0}", e.Exception.Message);
                NotifyAlert notify = new NotifyAlert(content);
                notify.ShowInTaskbar = false;
                notify.ShowDialog();
                Environment.Exit(0);
            }
            e.Handled = true;
        }
    }
}
