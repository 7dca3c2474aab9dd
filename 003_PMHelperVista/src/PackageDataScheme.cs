/*
 * Value type used for the values of CommonPackageScheme's dictionary. IsPreDefined marks
 * predefined entries, and the other fields hold brightness, monitor idle time, a saving-effect
 * integer and icon strings.
 */
using System;
namespace PMHelperVista
{
    public struct PackageDataScheme
    {
        public Guid SchemeId;
        public bool IsPreDefined;
        public int BrightnessNomal;
        public int BrightnessIdle;
        public int MonitorIdleTime;
        public int PwrSavingEffect;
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
