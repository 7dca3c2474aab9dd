/*
 * Gathers static helpers shared by pages and windows: opening or reusing the PageHolder window,
 * choosing the XP or non-XP scheme pages, modal confirm and alert boxes, and monitor brightness
 * through a window handle. It also finds the time until the next plan runs and switches the active
 * power scheme. Windows are found by scanning Application.Current.Windows. The CreateWinLimited
 * flag in Application.Current.Properties decides whether ShowMainWindow creates a new PageHolder
 * or reuses the existing one.
 */
using System;
using System.Windows.Navigation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using PMHelperVista;
using PMHelperXP;
using PMHelperCommon;
using System.Runtime.InteropServices;
using System.IO;
using PMHelperPlan;

namespace VelneTro
{
    public class PageCommonAction
    {
	// 隐藏主窗口
	public static void HideMainWindow(Page currentPage)
	{
	    // The cast requires the page to be hosted in a NavigationWindow, and it throws otherwise.
	    NavigationWindow win = (NavigationWindow)Window.GetWindow(currentPage);
	    win.Close();
	}

	public static void HideMainWindow(Window currentWin)
	{
	    currentWin.Close();
	}

	// 显示主窗口
	public static void ShowMainWindow(Window host, Object content)
	{
	    WindowCollection wins = Application.Current.Windows;

	    // Once the flag is true, an existing PageHolder is restored, activated and optionally
	    // navigated, instead of a second window being created.
	    if (Application.Current.Properties["CreateWinLimited"] != null 
		    && (bool)Application.Current.Properties["CreateWinLimited"])
	    {
		foreach (Window win in wins)
		{
		    if (win is PageHolder)
		    {
			win.Activate();
			win.WindowState = System.Windows.WindowState.Normal;
			if (content != null)
			{
			    ((NavigationWindow)win).Navigate(content);
			}
			break;
		    }
		} 
	    }
	    else
	    {
		// The flag is set before the window is created, so later calls take the reuse branch.
		Application.Current.Properties["CreateWinLimited"] = true;
		PageHolder win = new PageHolder();

		uint osVer = (uint)GetWinVersion.GetOSVersion();

		// XP starts on the Xp variant of the scheme management page, and every other OS version
		// starts on the standard page.
		win.Source = new Uri((osVer==(uint)WinVersion.XP)?
			"/PwrSchemeMgmtXp.xaml" : "/PwrSchemeMgmt.xaml",UriKind.Relative);

		win.ShowInTaskbar = true;
		win.Show();
		win.Activate();
		if (content != null)
		{
		    win.Navigate(content);
		}

		WriteLog.WritePlanAction("启动");
	    }
	}

	public static PageHolder GetMainWindow()
	{
	    // Returns the first PageHolder in the application's window list, or null when none is
	    // open.
	    WindowCollection wins = Application.Current.Windows;
	    foreach (Window win in wins)
	    {
		if (win is PageHolder)
		{
		    return (PageHolder)win;
		}
	    }

	    return null;
	}

	public static WinHost GetHostWindow()
	{
	    WindowCollection wins = Application.Current.Windows;
	    foreach (Window win in wins)
	    {
		if (win is WinHost)
		{
		    return (WinHost)win;
		}
	    }

	    return null;
	}

	// 导航至主窗口
	public static void NavigateToMainWindow(Page currentPage)
	{
	    if (((uint)GetWinVersion.GetOSVersion()) == (uint)WinVersion.XP)
	    {
		PwrSchemeMgmtXP xpWin = new PwrSchemeMgmtXP();
		currentPage.NavigationService.Navigate(xpWin);
	    }
	    else
	    {
		PwrSchemeMgmt win = new PwrSchemeMgmt();
		currentPage.NavigationService.Navigate(win);
	    }
	}

	public static void NavigateToMainWindow(NavigationWindow currentWin)
	{
	    if (((uint)GetWinVersion.GetOSVersion()) == (uint)WinVersion.XP)
	    {
		PwrSchemeMgmtXP xpWin = new PwrSchemeMgmtXP();
		currentWin.Navigate(xpWin);
	    }
	    else
	    {
		PwrSchemeMgmt win = new PwrSchemeMgmt();
		currentWin.Navigate(win);
	    }
	}

	// 询问提示
	public static bool Confirm(Page currentPage, string confirmMsg)
	{
	    MiniWindow.NotifyConfirm confirmWin = new MiniWindow.NotifyConfirm(confirmMsg);
	    NavigationWindow navWin = (NavigationWindow)Window.GetWindow(currentPage);
	    confirmWin.Owner = navWin;
	    confirmWin.ShowInTaskbar = false;

	    // Only an explicit true counts as confirmed, and false or null both return false.
	    bool? dialogResult = confirmWin.ShowDialog();
	    if (dialogResult.HasValue && dialogResult.Value)
	    {
		return true;
	    }
	    else
	    {
		return false;
	    }
	}

	public static bool Alert(Page currentPage, string alertMsg)
	{
	    MiniWindow.NotifyAlert alertWin = new MiniWindow.NotifyAlert(alertMsg);
	    NavigationWindow navWin = (NavigationWindow)Window.GetWindow(currentPage);
	    alertWin.Owner = navWin;
	    alertWin.ShowInTaskbar = false;

	    alertWin.ShowDialog();

	    // Returns true whenever the modal box closes, so the result carries no choice.
	    return true;
	}

	// 退出应用程序
	public static void ExitApp()
	{
	    Application.Current.Shutdown();
	}

	// 应用程序所在目录
	public static string GetAppPath()
	{
            return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
	}

	// 调整显示亮度
	public static bool AdjustMonitorBrightness(Page currentPage, int brightness)
	{
	    Window win = Window.GetWindow(currentPage);
	    // The handle of the window that hosts the page is passed, together with the level, to a
	    // fresh MonitorBrightness.
	    IntPtr hWnd = new WindowInteropHelper(win).Handle;

	    MonitorBrightness mBrightness = new MonitorBrightness();

	    return mBrightness.AdjustMonitorBrightness(brightness, hWnd);
	}

	public static bool AdjustMonitorBrightness(Window wind, int brightness)
	{
	    IntPtr hWnd = new WindowInteropHelper(wind).Handle;

	    MonitorBrightness mBrightness = new MonitorBrightness();

	    return mBrightness.AdjustMonitorBrightness(brightness, hWnd);
	}

	public static int GetCurrentBrightness(Window wind)
	{
	    IntPtr hWnd = new WindowInteropHelper(wind).Handle;

	    MonitorBrightness mBrightness = new MonitorBrightness();
	    // Each call builds a new MonitorBrightness, so its brightness is loaded from the handle
	    // before CurrentBrightness is read.
	    mBrightness.LoadMonitorBrightness(hWnd);
	    return mBrightness.CurrentBrightness;
	}

	// 定时任务文件存在与否
	public static bool PackageExist(string packagePath)
	{
            return System.IO.File.Exists(packagePath);
	}

	// 取得最近执行任务的时间
	public static int GetLateastPlanTime()
	{
	    CyviVioPlanAction planAction = new CyviVioPlanAction();
	    // The result stays 0 when no enabled plan is due at least one second from now, and
	    // ToDisplayTime shows 0 as 永不 ("never").
	    int result = 0;

	    foreach (Guid planId in planAction.PlanDictionary.Keys)
	    {
		CyviVioPlan tempPlan = new CyviVioPlan(planId);
		if (!tempPlan.PlanId.Equals(Guid.Empty) && tempPlan.IsEnabled)
		{
		    TimeSpan diffTime = tempPlan.GetExcuteDateTime(DateTime.Now) - DateTime.Now;
		    // Keeps the smallest gap in whole seconds: plans due in 90.7 s and then 30.2 s give 90
		    // first, then 30.
		    if (diffTime.TotalSeconds>=1)
		    {
			if (result == 0)
			{
			    result = (int)diffTime.TotalSeconds;
			}

			if (result > diffTime.TotalSeconds)
			{
			    result = (int)diffTime.TotalSeconds;
			}
		    }
		}
	    }

	    return result;
	}

	public static string ToDisplayTime(int second)
	{
	    if (second <= 0)
	    {
		return "永不";
	    }

	    // Integer division truncates the time: 150 s gives 2 minutes, and 7500 s gives 125 minutes
	    // and so 2 hours.
	    int minute = second / 60;

	    if (minute < 60)
	    {
		return minute + "分钟";
	    }
	    else
	    {
		return (minute / 60) + "小时";
	    }
	}
	       

	public static bool AlternateCurrentScheme(Guid schemeId)
	{
	    // Uses the first WinHost found, and the overload returns false when none exists.
	    WinHost winHost = GetHostWindow();
	    return AlternateCurrentScheme(schemeId, winHost);
	}

	public static bool AlternateCurrentScheme(Guid schemeId,Window winHost)
	{
            if (winHost == null)
            {
                return false; 
            }
            else if ((uint)GetWinVersion.GetOSVersion() == (uint)WinVersion.XP)
            {
                return false;
            }
	    PMHelperVista.CyviVioScheme scheme = new PMHelperVista.CyviVioScheme(schemeId);
	    // An empty SchemeId after construction means the id did not resolve to a scheme, so
	    // nothing is switched.
	    if (scheme.SchemeId.Equals(Guid.Empty))
	    {
		return false;
	    }

	    if (PMHelperVista.CommonSystemScheme.SetCurrentScheme(schemeId))
	    {
		// Brightness and page refreshes follow only after the system scheme has been set
		// successfully.
		AdjustMonitorBrightness(winHost, scheme.ExtendedScheme.BrightnessNomal);

		// This cast requires winHost to be a WinHost, and any other Window type throws
		// InvalidCastException here.
		WinHost rootWin = (WinHost)winHost;

		PageHolder pageHolder = GetMainWindow();
		if (pageHolder != null)
		{
		    pageHolder.ReloadCurrentScheme();
		    if (pageHolder.Content is PwrSchemeMgmt)
		    {
			PwrSchemeMgmt mgmt = (PwrSchemeMgmt)pageHolder.Content;
			mgmt.RefreshCurrentPage();
		    }
		}
		rootWin.ReloadCurrentScheme();

		// A MonitorIdleTime of 0 or less disables the idle timer. Otherwise the timer ticks every
		// MonitorIdleTime seconds, so 300 gives five minutes.
		rootWin.timerDisplayIdleState.IsEnabled = scheme.ExtendedScheme.MonitorIdleTime > 0;
		rootWin.timerDisplayIdleState.Interval = TimeSpan.FromSeconds(scheme.ExtendedScheme.MonitorIdleTime);

		return true;
	    }
	    return false;
	}
	  
    }
}
