using System;
using System.Runtime.InteropServices;
namespace PMHelperVista
{
    /// <summary>
    /// Brightness in percent of the monitor that shows a window, through Windows' monitor
    /// configuration API. A monitor that does not answer leaves the value unchanged.
    /// </summary>
    public class MonitorBrightness
    {
        private const uint MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PHYSICAL_MONITOR
        {
            public IntPtr hPhysicalMonitor;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szPhysicalMonitorDescription;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);
        [DllImport("dxva2.dll")]
        private static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, out uint pdwNumberOfPhysicalMonitors);
        [DllImport("dxva2.dll")]
        private static extern bool GetPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, uint dwPhysicalMonitorArraySize, [Out] PHYSICAL_MONITOR[] pPhysicalMonitorArray);
        [DllImport("dxva2.dll")]
        private static extern bool DestroyPhysicalMonitors(uint dwPhysicalMonitorArraySize, PHYSICAL_MONITOR[] pPhysicalMonitorArray);
        [DllImport("dxva2.dll")]
        private static extern bool GetMonitorBrightness(IntPtr hMonitor, out uint pdwMinimumBrightness, out uint pdwCurrentBrightness, out uint pdwMaximumBrightness);
        [DllImport("dxva2.dll")]
        private static extern bool SetMonitorBrightness(IntPtr hMonitor, uint dwNewBrightness);

        private int currentBrightness;
        /// <summary>
        /// Set by LoadMonitorBrightness.
        /// </summary>
        public int CurrentBrightness
        {
            get { return currentBrightness; }
        }

        public MonitorBrightness()
        {
        }

        /// <summary>
        /// Sets the first physical monitor behind hWnd's display; 0 to 100 spans the monitor's own
        /// range.
        /// </summary>
        public bool AdjustMonitorBrightness(int brightness, IntPtr hWnd)
        {
            PHYSICAL_MONITOR[] monitors = GetPhysicalMonitors(hWnd);
            if (monitors == null)
            {
                return false;
            }
            try
            {
                uint min, current, max;
                if (!GetMonitorBrightness(monitors[0].hPhysicalMonitor, out min, out current, out max))
                {
                    return false;
                }
                // Example: a range of 0 to 200 turns 40 into 80.
                return SetMonitorBrightness(monitors[0].hPhysicalMonitor, (uint)(min + (max - min) * brightness / 100));
            }
            finally
            {
                DestroyPhysicalMonitors((uint)monitors.Length, monitors);
            }
        }

        public void LoadMonitorBrightness(IntPtr hWnd)
        {
            PHYSICAL_MONITOR[] monitors = GetPhysicalMonitors(hWnd);
            if (monitors == null)
            {
                return;
            }
            try
            {
                uint min, current, max;
                if (GetMonitorBrightness(monitors[0].hPhysicalMonitor, out min, out current, out max) && max > min)
                {
                    currentBrightness = (int)((current - min) * 100 / (max - min));
                }
            }
            finally
            {
                DestroyPhysicalMonitors((uint)monitors.Length, monitors);
            }
        }

        /// <summary>
        /// Returns null when the display has no physical monitor that can be reached.
        /// </summary>
        private PHYSICAL_MONITOR[] GetPhysicalMonitors(IntPtr hWnd)
        {
            IntPtr hMonitor = MonitorFromWindow(hWnd, MONITOR_DEFAULTTONEAREST);
            uint count;
            if (!GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, out count) || count == 0)
            {
                return null;
            }
            PHYSICAL_MONITOR[] monitors = new PHYSICAL_MONITOR[count];
            if (!GetPhysicalMonitorsFromHMONITOR(hMonitor, count, monitors))
            {
                return null;
            }
            return monitors;
        }
    }
}
