/*
 * Declares the powrprof.dll entry points for the older, index-based power scheme API. The bool
 * imports use the default BOOL marshaling. The processor policy pair return uint, where nonzero
 * means success, and set SetLastError so Marshal.GetLastWin32Error can report the cause.
 */
using System;
using System.Runtime.InteropServices;
namespace PMHelperXP
{
    public class PowerMethod
    {
        /// <summary>
        /// Callback for EnumPwrSchemes, called once per scheme with its index and its wide-string
        /// name and description; returning false stops the enumeration.
        /// </summary>
        public delegate bool DelPwrSchemesEnumProc(uint uiIndex, uint dwName, [MarshalAs(UnmanagedType.LPWStr)] string sName, uint dwDesc, [MarshalAs(UnmanagedType.LPWStr)] string sDesc, IntPtr pp, uint lParam);

        [DllImport("powrprof.dll")]
        public static extern bool EnumPwrSchemes(DelPwrSchemesEnumProc lpfnPwrSchemesEnumProc, uint lParam);
        [DllImport("powrprof.dll")]
        public static extern bool GetActivePwrScheme(ref uint puiID);
        [DllImport("powrprof.dll")]
        public static extern bool SetActivePwrScheme(uint puiID, IntPtr lpGlobalPowerPolicy, IntPtr lpPowerPolicy);
        [DllImport("powrprof.dll")]
        public static extern bool ReadPwrScheme(uint uiID, IntPtr pPowerPolicy);
        /// <summary>
        /// The id is passed by reference; SystemScheme.Create takes the scheme id from the value it
        /// holds after the call.
        /// </summary>
        [DllImport("powrprof.dll")]
        public static extern bool WritePwrScheme(
            ref uint uiID,
            [MarshalAs(UnmanagedType.LPWStr)] string pszName,
            [MarshalAs(UnmanagedType.LPWStr)] string pszDescription, ref PowerStructure.POWER_POLICY pPowerPolicy);
        [DllImport("powrprof.dll")]
        public static extern bool DeletePwrScheme(uint uiID);
        [DllImport("powrprof.dll")]
        public static extern bool IsPwrHibernateAllowed();
        [DllImport("powrprof.dll", SetLastError = true)]        
        public static extern uint ReadProcessorPwrScheme(uint uiID, out PowerStructure.MACHINE_PROCESSOR_POWER_POLICY pMachineProcessorPowerPolicy);
        [DllImport("powrprof.dll", SetLastError = true)]
        public static extern uint WriteProcessorPwrScheme(uint uiID, ref PowerStructure.MACHINE_PROCESSOR_POWER_POLICY pMachineProcessorPowerPolicy);


    }
}
