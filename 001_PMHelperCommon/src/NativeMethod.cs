/*
 * Declares the Win32 calls and memory layouts used to read processor clock speeds and the
 * processor count. CallNtPowerInformation fills caller-allocated memory with
 * PROCESSOR_POWER_INFORMATION entries, and GetSystemInfo fills SYSTEM_INFO, whose processor count
 * decides how many entries that buffer must hold.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

namespace PMHelperCommon
{
    public class NativeMethod
    {
        /// <summary>
        /// SetLastError lets callers read the Win32 error through Marshal.GetLastWin32Error; the
        /// returned uint is a status code that is zero on success.
        /// </summary>
        [DllImport("POWRPROF.DLL", SetLastError = true)]
        public static extern uint CallNtPowerInformation(uint InformationLevel, IntPtr lpInputBuffer, int nInputBufferSize, IntPtr lpOutputBuffer, uint nOutputBufferSize);
        [DllImport("kernel32")]
        public static extern void GetSystemInfo(out SYSTEM_INFO lpSystemInfo);
    }

    #region PowerStructure
    /// <summary>
    /// Ordinals run implicitly from zero, so ProcessorInformation is 11; the NoUseElement
    /// placeholders hold positions 6 and 7, and removing any member would change the value passed
    /// to the call.
    /// </summary>
    public enum POWER_INFORMATION_LEVEL : uint
    {
        SystemPowerPolicyAc,
        SystemPowerPolicyDc,
        VerifySystemPolicyAc,
        VerifySystemPolicyDc,
        SystemPowerCapabilities,
        SystemBatteryState,
        NoUseElement1,
        NoUseElement2,
        SystemPowerPolicyCurrent,
        AdministratorPowerPolicy,
        SystemReserveHiberFile,
        ProcessorInformation,//vista 当前处理器频率信息 xp 当前处理器占用率
    }
    /// <summary>
    /// Fixed-length arrays let PtrToStructure read that many consecutive entries from one buffer;
    /// Processor_Info4, for example, spans 4 * 24 = 96 bytes.
    /// </summary>
    public struct Processor_Info2
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public PROCESSOR_POWER_INFORMATION[] pp;
    }
    public struct Processor_Info3
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public PROCESSOR_POWER_INFORMATION[] pp;
    }
    public struct Processor_Info4
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public PROCESSOR_POWER_INFORMATION[] pp;
    }
    public struct Processor_Info6
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public PROCESSOR_POWER_INFORMATION[] pp;
    }
    /// <summary>
    /// Six 4-byte fields in declaration order make 24 bytes, so each entry in the output buffer
    /// starts 24 bytes after the previous one.
    /// </summary>
    public struct PROCESSOR_POWER_INFORMATION
    {
        public uint Number;
        public uint MaxMhz;
        public uint CurrentMhz;
        public uint MhzLimit;
        public uint MaxIdleState;
        public uint CurrentIdleState;
    }
    #endregion

    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEM_INFO
    {
        public Anonymous_71667b95_c48e_4a47_b937_af47efec90c1 Union1;
        public uint dwPageSize;
        public IntPtr lpMinimumApplicationAddress;
        public IntPtr lpMaximumApplicationAddress;
        public UIntPtr dwActiveProcessorMask;
        public uint dwNumberOfProcessors;
        public uint dwProcessorType;
        
        public uint dwAllocationGranularity;

        public ushort wProcessorLevel;
        public ushort wProcessorRevision;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct Anonymous_380bb702_7d35_49dc_b97d_0088c7a0782c
    {
        public ushort wProcessorArchitecture;
        public ushort wReserved;
    }
    /// <summary>
    /// Both fields sit at offset 0, so dwOemId and the architecture/reserved pair read the same 4
    /// bytes, as a C union would.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct Anonymous_71667b95_c48e_4a47_b937_af47efec90c1
    {
        [FieldOffset(0)]
        public Anonymous_380bb702_7d35_49dc_b97d_0088c7a0782c Struct1;
        [FieldOffset(0)]
        public uint dwOemId;
    }
}
