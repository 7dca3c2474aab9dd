namespace PMHelperXP
{
    public class PowerEnum
    {
        /// <summary>
        /// Bit flags; values may be combined with bitwise OR.
        /// </summary>
        public enum GlobalPowerPolicyFlags : uint
        {
            /* 任务栏电源图标显示完整的电池状态  [HKCU\]\Control Panel\PowerCfg\GlobalPowerPolicy*/
            EnableSysTrayBatteryMeter = 0x0001,
            //是否允许使用多块电池
            /* [HKCU\]\Control Panel\PowerCfg\GlobalPowerPolicy*/
            EnableMultiBattteryDisplay = 0x0002,
            //设置密码保护：登陆(激活)-需要指定密码/允许用户切换回话
            //Global flag which determines if the user must login to unlock the machine
            /* [HKCU\]\Control Panel\PowerCfg\GlobalPowerPolicy*/
            EnablePasswordAtLogon = 0x0004,
            // Wake on ring indicator is currently not implemented.
            EnableWakeOnRing = 0x0008,
            /* Optimal lcd power settings for dim display on the system battery.
             * this allows the video system to control dim display policy through
             * the video timeout.  this flag is currently not supported.
            */
            EnableVideoDimDisplay = 0x0010
        };
        /// <summary>
        /// Values count up from 0, so PowerActionSleep is 2 and PowerActionHibernate is 3. They
        /// must stay in native order.
        /// </summary>
        public enum POWER_ACTION : uint
        {
            PowerActionNone = 0,
            PowerActionReserved,
            PowerActionSleep,
            PowerActionHibernate,
            PowerActionShutdown,
            PowerActionShutdownReset,
            PowerActionShutdownOff,
            PowerActionWarmEject
        }
        /*typedef enum{
         * PO_THROTTLE_NONE, 
         * PO_THROTTLE_CONSTANT, 
         * PO_THROTTLE_DEGRADE, 
         * PO_THROTTLE_ADAPTIVE 
        } POWER_THROTTLING, *PPOWER_THROTTLING;*/
        public enum Process_Throttle
        {
            /// <summary>
            /// CalculatePwrSavingEffect charges the full CPU cost only for PO_THROTTLE_NONE; every
            /// other state uses the lower cost. PO_THROTTLE_ADAPTIVE is the fallback when the
            /// processor policy cannot be read.
            /// </summary>
            PO_THROTTLE_NONE = 0,
            PO_THROTTLE_CONSTANT = 1,
            PO_THROTTLE_DEGRADE = 2,
            PO_THROTTLE_ADAPTIVE = 3
        }
        /// <summary>
        /// The uint backing keeps these fields four bytes wide in the structures. Values follow
        /// native order from 0 to 7.
        /// </summary>
        public enum SYSTEM_POWER_STATE : uint
        {
            PowerSystemUnspecified = 0,
            PowerSystemWorking,
            PowerSystemSleeping1,
            PowerSystemSleeping2,
            PowerSystemSleeping3,
            PowerSystemHibernate,
            PowerSystemShutdown,
            PowerSystemMaximum
        }
    }
}
