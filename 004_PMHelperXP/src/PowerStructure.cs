using System;
using System.Runtime.InteropServices;
namespace PMHelperXP
{
    /// <summary>
    /// Managed mirrors of the powrprof structures. C# structs default to sequential layout, so
    /// field order and sizes must follow the native declarations; reordering breaks every read and
    /// write.
    /// </summary>
    public class PowerStructure
    {
        /// <summary>
        /// SetProcessorState writes the same throttle value to both the AC and the DC policy.
        /// </summary>
        public struct MACHINE_PROCESSOR_POWER_POLICY
        {
            public uint Revision;                                                  // Current structure revision
            public PROCESSOR_POWER_POLICY ProcessorPolicyAc;  // Policy used while on AC power.
            public PROCESSOR_POWER_POLICY ProcessorPolicyDc;  // Policy used while on DC power.
        }

        /*struct tagPROCESSOR_POWER_POLICY { 
         * ULONG Revision; 
         * UCHAR DynamicThrottle; // PROCESSOR_POWER_THROTTLING 
         * UCHAR Spare[3]; 
         * ULONG DisableCStates:1; // 禁止/允许功能 
         * ULONG Reserved:31; 
         * ULONG PolicyCount; 
         * PROCESSOR_POWER_POLICY_INFO Policy[3]; 
        };*/
        public struct PROCESSOR_POWER_POLICY
        {
            public uint Revision;

            /// <summary>
            /// A PowerEnum.Process_Throttle value, held in one byte as in the native UCHAR.
            /// </summary>
            public Byte DynamicThrottle;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] Spare;

            /// <summary>
            /// Holds the native bit fields: bit 0 is DisableCStates, bits 1 to 31 are Reserved.
            /// </summary>
            public uint bitvector1;
            //各个标志入下：
            //ULONG DisableCStates : 1;              // 1 indicates to disable
            public uint DisableCStates
            {
                get { return bitvector1 & 0x01; }
                set { bitvector1 = (bitvector1 & 0xFFFFFFFE) | (value & 0x01); }
            }
            //ULONG Reserved : 31;
            public uint Reserved
            {
                // Example: bitvector1 = 0x05 gives DisableCStates 1 and Reserved (0x05 &
                // 0xFFFFFFFE) / 2 = 2.
                get { return ((bitvector1 & 0xFFFFFFFE) / 2); }
                set { bitvector1 |= (value * 2); }
            }

            public uint PolicyCount;

            /// <summary>
            /// Fixed at three entries to match the native Policy[3] array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public PROCESSOR_POWER_POLICY_INFO[] Policy;
        }

        public struct PROCESSOR_POWER_POLICY_INFO
        {
            public uint TimeCheck;

            public uint DemoteLimit;
            public uint PromoteLimit;

            public byte DemotePercent;
            public byte PromotePercent;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
            public String Spare;

            /// <summary>
            /// Bit 0 is AllowDemotion, bit 1 is AllowPromotion, bits 2 to 31 are Reserved.
            /// </summary>
            public uint bitvector1;
            //ULONG AllowDemotion : 1;               // 1 indicates to enable demotion
            public uint AllowDemotion
            {
                get { return ((bitvector1 & 0x01)); }
                set { bitvector1 = (bitvector1 & 0xFFFFFFFE) | (value & 0x01); }
            }
            //ULONG AllowPromotion : 1;              // 1 indicates to enable promotion
            public uint AllowPromotion
            {
                get { return ((bitvector1 & 0x02) / 2); }
                set { bitvector1 = (bitvector1 & 0xFFFFFFFD) | ((value & 0x01) * 2); }
            }
            //ULONG Reserved : 30;
            public uint Reserved
            {
                // Example: bitvector1 = 0x07 gives AllowDemotion 1, AllowPromotion 1 and Reserved
                // (0x07 & 0xFFFFFFFC) / 4 = 1.
                get { return ((bitvector1 & 0xFFFFFFFC) / 4); }
                set { bitvector1 |= (value * 4); }
            }
        }

        /* struct tagGLOBAL_MACHINE_POWER_POLICY { 
         * ULONG Revision; 
         * SYSTEM_POWER_STATE LidOpenWakeAc; 
         * SYSTEM_POWER_STATE LidOpenWakeDc; 
         * ULONG BroadcastCapacityResolution; 
        }; */
        public struct GLOBAL_MACHINE_POWER_POLICY
        {
            public uint Revision;
            /// <summary>
            /// SYSTEM_POWER_STATE is uint-backed, so each of these fields takes four bytes like the
            /// native enum.
            /// </summary>
            public PowerEnum.SYSTEM_POWER_STATE LidOpenWakeAc;
            public PowerEnum.SYSTEM_POWER_STATE LidOpenWakeDc;
            public uint BroadcastCapacityResolution;
        }
        /* struct tagGLOBAL_USER_POWER_POLICY { 
         *  Version = 1 
         * ULONG Revision; 
         * POWER_ACTION_POLICY PowerButtonAc; 
         * POWER_ACTION_POLICY PowerButtonDc; 
         * POWER_ACTION_POLICY SleepButtonAc; 
         * POWER_ACTION_POLICY SleepButtonDc; 
         * POWER_ACTION_POLICY LidCloseAc; 
         * POWER_ACTION_POLICY LidCloseDc; 
         * SYSTEM_POWER_LEVEL DischargePolicy[NUM_DISCHARGE_POLICIES]; 
         * ULONG GlobalFlags; 
        }; */
        public struct GLOBAL_USER_POWER_POLICY
        {
            public UInt32 Revision;
            public POWER_ACTION_POLICY PowerButtonAc;
            public POWER_ACTION_POLICY PowerButtonDc;
            public POWER_ACTION_POLICY SleepButtonAc;
            public POWER_ACTION_POLICY SleepButtonDc;
            public POWER_ACTION_POLICY LidCloseAc;
            public POWER_ACTION_POLICY LidCloseDc;
            /// <summary>
            /// Four entries, the native NUM_DISCHARGE_POLICIES count, so GlobalFlags lands at the
            /// right offset.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public SYSTEM_POWER_LEVEL[] DischargePolicy;
            public PowerEnum.GlobalPowerPolicyFlags GlobalFlags;
        }

        /*  typedef struct _GLOBAL_POWER_POLICY { 
         * GLOBAL_USER_POWER_POLICY user; 
         * GLOBAL_MACHINE_POWER_POLICY mach; 
        } GLOBAL_POWER_POLICY, *PGLOBAL_POWER_POLICY; */
        public struct GLOBAL_POWER_POLICY
        {
            /// <summary>
            /// user must come before mach, as in the native structure.
            /// </summary>
            public GLOBAL_USER_POWER_POLICY user;
            public GLOBAL_MACHINE_POWER_POLICY mach;
        }
        /*   struct tagMACHINE_POWER_POLICY { 
         * ULONG Revision; 
         * SYSTEM_POWER_STATE MinSleepAc; 
         * SYSTEM_POWER_STATE MinSleepDc; 
         * SYSTEM_POWER_STATE ReducedLatencySleepAc; 
         * SYSTEM_POWER_STATE ReducedLatencySleepDc; 
         * ULONG DozeTimeoutAc; 
         * ULONG DozeTimeoutDc; 
         * ULONG DozeS4TimeoutAc; 
         * ULONG DozeS4TimeoutDc; 
         * UCHAR MinThrottleAc; 
         * UCHAR MinThrottleDc; 
         * UCHAR pad1[2]; 
         * POWER_ACTION_POLICY OverThrottledAc; 
         * POWER_ACTION_POLICY OverThrottledDc; 
        }; */

        public struct MACHINE_POWER_POLICY
        {
            public UInt32 Revision;
            public PowerEnum.SYSTEM_POWER_STATE MinSleepAc;
            public PowerEnum.SYSTEM_POWER_STATE MinSleepDc;
            public PowerEnum.SYSTEM_POWER_STATE ReducedLatencySleepAc;
            public PowerEnum.SYSTEM_POWER_STATE ReducedLatencySleepDc;
            public UInt32 DozeTimeoutAc;
            public UInt32 DozeTimeoutDc;
            /// <summary>
            /// DozeS4TimeoutAc is the delay from standby to hibernation. SystemScheme takes the
            /// hibernate time as IdleTimeoutAc plus this value.
            /// </summary>
            public UInt32 DozeS4TimeoutAc;
            public UInt32 DozeS4TimeoutDc;
            public Byte MinThrottleAc;
            public Byte MinThrottleDc;
            /// <summary>
            /// Two padding bytes as in the native pad1[2]; they keep OverThrottledAc at the native
            /// offset.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Byte[] pad1;
            public POWER_ACTION_POLICY OverThrottledAc;
            public POWER_ACTION_POLICY OverThrottledDc;

        }
        /*
         * 字段名 类型 功能 
         * Action POWER_ACTION 指出两态电源开关被激活时采取的动作，其值取自POWER_ACTION属性 
         * EventCode     ULONGUSER   未知，需进一步考证 
         * Flags     ULONGIDLE   未知，需进一步考证 
         * 在POWER_ACTION_POLICY中还必须指出对电源开关采取的具体动作，其动作包括： 
         * PowerActionNone = 0, // No system power action. 不采取系统功率动作 
         * PowerActionReserved, 
         * PowerActionSleep, // Sleep system (what type depends). 系统进入休眠 
         * PowerActionHibernate, // Hibernate system. 系统进入冬眠 
         * PowerActionShutdown, // Shutdown system. 关掉系统 
         * PowerActionShutdownReset, // Shutdown and power on. 关机并重新启动 
         * PowerActionShutdownOff, // Shutdown and power off. 关机并关电 
         * PowerActionWarmEject // Warm eject device (device specific action). 警告性的弹出设备（具体要看是什么设备） 
         */
        public struct POWER_ACTION_POLICY
        {
            /// <summary>
            /// The field order Action, Flags, EventCode follows the native POWER_ACTION_POLICY.
            /// </summary>
            public PowerEnum.POWER_ACTION Action;
            public uint Flags;
            public uint EventCode;
        }


        /// <summary>
        /// ReadScheme sizes its unmanaged buffer from this type, so it must cover the whole native
        /// POWER_POLICY: the user part, then the machine part.
        /// </summary>
        public struct POWER_POLICY
        {
            public PowerStructure.USER_POWER_POLICY user;
            public MACHINE_POWER_POLICY machine;
        }
        /*typedef struct _SYSTEM_POWER_LEVEL { 
         UCHAR Enable; 
         UCHAR Spare[3]; 
         ULONG BatteryLevel; 
         POWER_ACTION_POLICY PowerPolicy; 
         SYSTEM_POWER_STATE MinSystemState; 
        } SYSTEM_POWER_LEVEL, *PSYSTEM_POWER_LEVEL;*/
        public struct SYSTEM_POWER_LEVEL
        {
            [MarshalAs(UnmanagedType.U1)]
            public Boolean Enable;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Byte[] Spare;
            public UInt32 BatteryLevel;
            public POWER_ACTION_POLICY PowerPolicy;
            public PowerEnum.SYSTEM_POWER_STATE MinSystemState;
        }
        public struct SYSTEM_POWER_POLICY
        {
            public UInt32 Revision;
            public POWER_ACTION_POLICY PowerButton;
            public POWER_ACTION_POLICY SleepButton;
            public POWER_ACTION_POLICY LidClose;
            public PowerEnum.SYSTEM_POWER_STATE LidOpenWake;
            public UInt32 Reserved;
            public POWER_ACTION_POLICY Idle;
            public UInt32 IdleTimeout;
            public Byte IdleSensitivity;
            public Byte DynamicThrottle;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Byte[] Spare2;
            public PowerEnum.SYSTEM_POWER_STATE MinSleep;
            public PowerEnum.SYSTEM_POWER_STATE MaxSleep;
            public PowerEnum.SYSTEM_POWER_STATE ReducedLatencySleep;
            public UInt32 WinLogonFlags;
            public UInt32 Spare3;
            public UInt32 DozeS4Timeout;
            public UInt32 BroadcastCapacityResolution;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public SYSTEM_POWER_LEVEL[] DischargePolicy;
            public UInt32 VideoTimeout;
            [MarshalAs(UnmanagedType.U1)]
            public Boolean VideoDimDisplay;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public UInt32[] VideoReserved;
            public UInt32 SpindownTimeout;

            [MarshalAs(UnmanagedType.U1)]
            public Boolean OptimizeForPower;
            public Byte FanThrottleTolerance;
            public Byte ForcedThrottle;
            public Byte MinThrottle;
            public POWER_ACTION_POLICY OverThrottled;
        };
        public struct USER_POWER_POLICY
        {
            public UInt32 Revision;
            /// <summary>
            /// SystemScheme uses IdleAc.Action to tell standby (PowerActionSleep) from direct
            /// hibernation (PowerActionHibernate).
            /// </summary>
            public POWER_ACTION_POLICY IdleAc;
            public POWER_ACTION_POLICY IdleDc;
            /// <summary>
            /// Timeouts are in seconds and 0 disables the timeout. SystemScheme reads and writes
            /// only the AC values, apart from ForcedThrottle, which it sets for both.
            /// </summary>
            public UInt32 IdleTimeoutAc;
            public UInt32 IdleTimeoutDc;
            public Byte IdleSensitivityAc;
            public Byte IdleSensitivityDc;
            public Byte ThrottlePolicyAc;
            public Byte ThrottlePolicyDc;
            public PowerEnum.SYSTEM_POWER_STATE MaxSleepAc;
            public PowerEnum.SYSTEM_POWER_STATE MaxSleepDc;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt32[] Reserved;
            /// <summary>
            /// VideoTimeoutAc and SpindownTimeoutAc back DisplayTimeout and DiskTimeout.
            /// </summary>
            public UInt32 VideoTimeoutAc;
            public UInt32 VideoTimeoutDc;
            public UInt32 SpindownTimeoutAc;
            public UInt32 SpindownTimeoutDc;
            public Byte OptimizeForPowerAc;
            public Byte OptimizeForPowerDc;
            public Byte FanThrottleToleranceAc;
            public Byte FanThrottleToleranceDc;
            /// <summary>
            /// SystemScheme writes 100 to both ForcedThrottle values on every save.
            /// </summary>
            public Byte ForcedThrottleAc;
            public Byte ForcedThrottleDc;
        }
    }
}
