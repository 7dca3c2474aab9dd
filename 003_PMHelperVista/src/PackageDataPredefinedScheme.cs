/*
 * Value type holding one predefined scheme: its Guid and name, a password flag, disk, standby,
 * hibernate and display timeouts, brightness values, monitor idle time, and processor maximum and
 * minimum.
 */
using System;
namespace PMHelperVista
{
    public struct PackageDataPredefinedScheme
    {
        public Guid SchemeId;
        public string SchemeName;
        public bool RequirePassword;
        public int DiskOffTime;
        public int StandByTime;
        public int HibernateTime;
        public int DisplayOffTime;
        public int BrightnessNomal;
        public int BrightnessIdle;
        public int MonitorIdleTime;
        public int ProcessorMax;
        public int ProcessorMin;
        /// <summary>
        /// The six scheme icon strings pair Normal and Active with None, Mover and Mdown, and the
        /// two tray icon strings follow.
        /// </summary>
        public string SchemeIconNormal_None;
        public string SchemeIconNormal_Mover;
        public string SchemeIconNormal_Mdown;
        public string SchemeIconActive_None;
        public string SchemeIconActive_Mover;
        public string SchemeIconActive_Mdown;
        public string TrayIconNormal;
        public string TrayIconActive;
    }
}
