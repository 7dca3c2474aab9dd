/*
 * Holds the AC-side settings of one system power scheme: display, disk, standby and hibernate
 * timeouts, the processor throttle, name and description. Read fills them from a POWER_POLICY
 * fetched through CommonSystemScheme and folds the idle action and its two timeouts into a standby
 * and hibernate pair. Create and Write do the reverse on a POWER_POLICY first read from the
 * system, so fields not mapped here keep their values; they store it with WritePwrScheme and set
 * the processor throttle separately. A schemeID of -1 marks a scheme that could not be read, and
 * Create, Write and Delete return false unless Common.IsAdmin() holds.
 */
using System;
using PMHelperCommon;
namespace PMHelperXP
{
    public class SystemScheme
    {
        #region 属性定义
        /// <summary>
        /// Default description, used by Create and Write unless it is changed through SchemeDesc.
        /// </summary>
        private String schemeDesc = "by pwrmgmt";
        //在XP下，此属性定义win7下其他几个属性
        private PowerEnum.Process_Throttle processorState = PowerEnum.Process_Throttle.PO_THROTTLE_ADAPTIVE;
        //        /TCPA/PROC/PERF/STATE/PROCTHROTTLE/PROCTHROTTLEAC
        //        /TCPA/PROC/PERF/STATE/PROCTHROTTLE/PROCTHROTTLEDC
        //在XP下，此属性定义win7下另一些属性
        private Int32 schemeID;
        public Int32 SchemeID
        {
            get { return schemeID; }
            set { schemeID = value; }
        }

        private String schemeName;

        public String SchemeName
        {
            get { return schemeName; }
            set { schemeName = value; }
        }
        public String SchemeDesc
        {
            get { return schemeDesc; }
            set { schemeDesc = value; }
        }
        private Int32 displayTimeout;

        public Int32 DisplayTimeout
        {
            get
            {
                return displayTimeout;
            }
            set
            {
                displayTimeout = value;
            }
        }
        private Int32 diskTimeout;

        public Int32 DiskTimeout
        {
            get
            {
                return diskTimeout;
            }
            set
            {
                diskTimeout = value;
            }
        }

        private Int32 standbyTimeout;

        public Int32 StandbyTimeout
        {
            get
            {
                return standbyTimeout;
            }
            set
            {
                standbyTimeout = value;
            }
        }
        private Boolean hibernateEnabled;

        public Boolean HibernateEnabled
        {
            get
            {
                return hibernateEnabled;
            }
            set
            {
                hibernateEnabled = value;
            }
        }
        private Int32 hibernateTimeout;

        public Int32 HibernateTimeout
        {
            get
            {
                return hibernateTimeout;
            }
            set
            {
                hibernateTimeout = value;
            }
        }

        public PowerEnum.Process_Throttle ProcessorState
        {
            get { return processorState; }
            set { processorState = value; }
        }
        #endregion

        public SystemScheme()
        {

        }
        /// <summary>
        /// create an instance by reading the scheme
        /// </summary>
        /// <param name="uIndex">scheme id</param>
        public SystemScheme(Int32 uIndex)
        {
            //operation may fail...
            this.schemeID = uIndex;
            if (!Read())
                this.schemeID = -1;
        }

        /// <summary>
        /// Fills the fields from a policy the caller already has, with no system call;
        /// processorState keeps its adaptive default.
        /// </summary>
        public SystemScheme(Int32 uiIndex, String name, String description, PowerStructure.POWER_POLICY pwrPolicy)
        {
            this.schemeID = uiIndex;
            this.schemeName = name;
            this.schemeDesc = description;
            this.displayTimeout = (Int32)pwrPolicy.user.VideoTimeoutAc;
            this.diskTimeout = (Int32)pwrPolicy.user.SpindownTimeoutAc;
            // Maps the idle settings the same way as Read does below.
            if (pwrPolicy.user.IdleAc.Action == PowerEnum.POWER_ACTION.PowerActionHibernate)
            {
                this.standbyTimeout = 0;
                this.hibernateTimeout = (Int32)(pwrPolicy.user.IdleTimeoutAc + pwrPolicy.machine.DozeS4TimeoutAc);
            }
            else
            {
                this.standbyTimeout = (Int32)pwrPolicy.user.IdleTimeoutAc;
                this.hibernateTimeout = (Int32)(pwrPolicy.machine.DozeS4TimeoutAc == 0 ? 0 : pwrPolicy.user.IdleTimeoutAc + pwrPolicy.machine.DozeS4TimeoutAc);
            }
        }

        public Boolean Read()
        {
            bool readResult = false;
            CommonSystemScheme scheme = new CommonSystemScheme();
            PowerStructure.POWER_POLICY pwrPolicy = scheme.ReadScheme((UInt32)schemeID, ref readResult);

            if (!readResult)
            {
                this.schemeID = -1;
                return false;
            }
            // ReadScheme has already checked the id against a fresh scheme list; the list is
            // loaded again here only to take the scheme's name.
            scheme.LoadSchemeList();
            if (scheme.SchemeDictionary.ContainsKey((uint)this.SchemeID))
            {
                schemeName = scheme.SchemeDictionary[(uint)this.SchemeID];
            }
            else
            {
                this.schemeID = -1;
                return false;
            }
            this.displayTimeout = (Int32)pwrPolicy.user.VideoTimeoutAc;
            this.diskTimeout = (Int32)pwrPolicy.user.SpindownTimeoutAc;
            // A hibernate idle action means no standby, and hibernate fires after IdleTimeoutAc
            // plus DozeS4TimeoutAc. Otherwise standby is the idle timeout and hibernate follows
            // DozeS4TimeoutAc later, with 0 meaning never. Example: sleep at 600 with
            // DozeS4TimeoutAc 1800 gives standby 600 and hibernate 2400.
            if (pwrPolicy.user.IdleAc.Action == PowerEnum.POWER_ACTION.PowerActionHibernate)
            {
                this.standbyTimeout = 0;
                this.hibernateTimeout = (Int32)(pwrPolicy.user.IdleTimeoutAc + pwrPolicy.machine.DozeS4TimeoutAc);
            }
            else
            {
                this.standbyTimeout = (Int32)pwrPolicy.user.IdleTimeoutAc;
                this.hibernateTimeout = (Int32)(pwrPolicy.machine.DozeS4TimeoutAc == 0 ? 0 : pwrPolicy.user.IdleTimeoutAc + pwrPolicy.machine.DozeS4TimeoutAc);
            }
            // Taken from the AC processor policy; if that read fails, the adaptive default comes
            // back.
            processorState = CommonSystemScheme.GetProcessorState(this.schemeID);
            return true;
        }

        public Boolean Create()
        {
            if (!Common.IsAdmin())
            {
                return false;
            }
            UInt32 id = (UInt32)this.schemeID;
            bool readResult = false;
            CommonSystemScheme scheme = new CommonSystemScheme();
            scheme.LoadSchemeList();
            // Steps past indices already in use, starting at schemeID. Example: schemes 0 to 3
            // exist and schemeID is 2, so the new scheme is written as 4.
            while (scheme.SchemeDictionary.ContainsKey(id))
            {
                id = id + 1;
            }
            // The active scheme serves as the template, so every field not set below is copied
            // from it.
            PowerStructure.POWER_POLICY pwrPolicy = scheme.ReadScheme(CommonSystemScheme.GetCurrentSchemeId(), ref readResult);
            if (!readResult)
            {
                return false;
            }
            pwrPolicy.user.VideoTimeoutAc = (UInt32)this.displayTimeout;
            pwrPolicy.user.SpindownTimeoutAc = (UInt32)this.diskTimeout;
            // Reverse of Read's mapping. Hibernate only (standby 0) becomes a hibernate idle
            // action; otherwise a sleep action is written with DozeS4TimeoutAc as the gap to
            // hibernate. For example, standby 600 and hibernate 2400 give 1800, which Read turns
            // back into 2400. hibernateTimeout is expected not to be below standbyTimeout, since a
            // negative difference wraps in the UInt32 cast.
            if (hibernateTimeout > 0 && standbyTimeout == 0)
            {
                pwrPolicy.user.IdleAc.Action = PowerEnum.POWER_ACTION.PowerActionHibernate;
                pwrPolicy.user.IdleTimeoutAc = (UInt32)hibernateTimeout;
                pwrPolicy.machine.DozeS4TimeoutAc = 0;
            }
            else
            {
                pwrPolicy.user.IdleAc.Action = PowerEnum.POWER_ACTION.PowerActionSleep;
                pwrPolicy.user.IdleTimeoutAc = (UInt32)standbyTimeout;
                if (hibernateTimeout == 0)
                {
                    pwrPolicy.machine.DozeS4TimeoutAc = 0;
                }
                else
                {
                    pwrPolicy.machine.DozeS4TimeoutAc = (UInt32)(hibernateTimeout - standbyTimeout);
                }
            }
            pwrPolicy.user.ForcedThrottleAc = (Byte)100;
            pwrPolicy.user.ForcedThrottleDc = (Byte)100;
            if (!PowerMethod.WritePwrScheme(ref id, schemeName, schemeDesc, ref pwrPolicy))
            {
                return false;
            }
            // The id from WritePwrScheme becomes this object's id before the throttle is stored
            // under it; SetProcessorState's result does not affect the return value.
            this.SchemeID = (Int32)(id);
            CommonSystemScheme.SetProcessorState(schemeID, processorState);
            return true;
        }

        public Boolean Delete()
        {
            if(!Common.IsAdmin())
                return false;
            // Deletes whatever schemeID holds; there is no existence check in this method.
            return CommonSystemScheme.DeleteScheme(this.schemeID);
        }
        public Boolean Write()
        {
            if(!Common.IsAdmin())
                return false;
            bool readResult = false;
            CommonSystemScheme scheme = new CommonSystemScheme();
            // Reading the scheme's own policy first makes Write fail for an id that no longer
            // exists, and keeps the fields not mapped here.
            PowerStructure.POWER_POLICY pwrPolicy = scheme.ReadScheme((UInt32)schemeID, ref readResult);
            if (!readResult)
            {
                return false;
            }
            pwrPolicy.user.VideoTimeoutAc = (UInt32)this.displayTimeout;
            pwrPolicy.user.SpindownTimeoutAc = (UInt32)this.diskTimeout;
            // Same mapping as in Create.
            if (hibernateTimeout > 0 && standbyTimeout == 0)
            {
                pwrPolicy.user.IdleAc.Action = PowerEnum.POWER_ACTION.PowerActionHibernate;
                pwrPolicy.user.IdleTimeoutAc = (UInt32)hibernateTimeout;
                pwrPolicy.machine.DozeS4TimeoutAc = 0;
            }
            else
            {
                pwrPolicy.user.IdleAc.Action = PowerEnum.POWER_ACTION.PowerActionSleep;
                pwrPolicy.user.IdleTimeoutAc = (UInt32)standbyTimeout;
                if (hibernateTimeout == 0)
                {
                    pwrPolicy.machine.DozeS4TimeoutAc = 0;
                }
                else
                {
                    pwrPolicy.machine.DozeS4TimeoutAc = (UInt32)(hibernateTimeout - standbyTimeout);
                }
            }
            pwrPolicy.user.ForcedThrottleAc = (Byte)100;
            pwrPolicy.user.ForcedThrottleDc = (Byte)100;
            // Written back under the same index, unlike Create, which searches for a free one.
            UInt32 id = (UInt32)this.schemeID;
            if (!PowerMethod.WritePwrScheme(ref id, schemeName, schemeDesc, ref pwrPolicy))
            {
                return false;
            }
            // As in Create, the throttle is stored separately and its result is not checked.
            CommonSystemScheme.SetProcessorState(schemeID, processorState);
            return true;
        }
    }
}
