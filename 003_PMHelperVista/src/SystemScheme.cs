using System;
namespace PMHelperVista
{
    /// <summary>
    /// AC-side settings of one system power scheme. SchemeID is Guid.Empty after a failed read.
    /// </summary>
    public class SystemScheme
    {
        #region 属性定义
        private Guid schemeID = Guid.Empty;
        public Guid SchemeID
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
        private Int32 hibernateTimeout;

        /// <summary>
        /// Counted from the start of idle as on XP, which is how Windows stores it here: standby
        /// 600 and hibernate 1800 hibernate 1200 s after standby.
        /// </summary>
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
        private Boolean wakeupPasswordRequire;

        public Boolean WakeupPasswordRequire
        {
            get
            {
                return wakeupPasswordRequire;
            }
            set
            {
                wakeupPasswordRequire = value;
            }
        }
        private Int32 processorMax;

        /// <summary>
        /// Highest processor state in percent.
        /// </summary>
        public Int32 ProcessorMax
        {
            get
            {
                return processorMax;
            }
            set
            {
                processorMax = value;
            }
        }
        private Int32 processorMin;

        /// <summary>
        /// Lowest processor state in percent.
        /// </summary>
        public Int32 ProcessorMin
        {
            get
            {
                return processorMin;
            }
            set
            {
                processorMin = value;
            }
        }
        #endregion

        public SystemScheme()
        {

        }
        /// <summary>
        /// create an instance by reading the scheme
        /// </summary>
        /// <param name="schemeId">scheme id</param>
        public SystemScheme(Guid schemeId)
        {
            //operation may fail...
            this.schemeID = schemeId;
            Read();
        }

        /// <summary>
        /// Fails and sets SchemeID to Guid.Empty when the id is not in the enumerated list.
        /// </summary>
        public Boolean Read()
        {
            CommonSystemScheme scheme = new CommonSystemScheme();
            scheme.LoadSchemeList();
            if (!scheme.SchemeDictionary.ContainsKey(this.schemeID))
            {
                this.schemeID = Guid.Empty;
                return false;
            }
            schemeName = scheme.SchemeDictionary[this.schemeID];
            this.displayTimeout = CommonSystemScheme.ReadValue(schemeID, PowerSettingGuid.SUB_VIDEO, PowerSettingGuid.VIDEOIDLE);
            this.diskTimeout = CommonSystemScheme.ReadValue(schemeID, PowerSettingGuid.SUB_DISK, PowerSettingGuid.DISKIDLE);
            this.standbyTimeout = CommonSystemScheme.ReadValue(schemeID, PowerSettingGuid.SUB_SLEEP, PowerSettingGuid.STANDBYIDLE);
            this.hibernateTimeout = CommonSystemScheme.ReadValue(schemeID, PowerSettingGuid.SUB_SLEEP, PowerSettingGuid.HIBERNATEIDLE);
            this.wakeupPasswordRequire = CommonSystemScheme.ReadValue(schemeID, PowerSettingGuid.SUB_NONE, PowerSettingGuid.CONSOLELOCK) != 0;
            this.processorMax = CommonSystemScheme.ReadValue(schemeID, PowerSettingGuid.SUB_PROCESSOR, PowerSettingGuid.PROCTHROTTLEMAX);
            this.processorMin = CommonSystemScheme.ReadValue(schemeID, PowerSettingGuid.SUB_PROCESSOR, PowerSettingGuid.PROCTHROTTLEMIN);
            return true;
        }

        /// <summary>
        /// Copies the active scheme, so every setting not kept here comes from it. The copy takes
        /// SchemeID when it is set, otherwise a new GUID.
        /// </summary>
        public Boolean Create()
        {
            Guid id = CommonSystemScheme.DuplicateScheme(CommonSystemScheme.GetCurrentSchemeId(), this.schemeID);
            if (id == Guid.Empty)
            {
                return false;
            }
            this.schemeID = id;
            return this.Write();
        }

        /// <summary>
        /// Fails for the active scheme.
        /// </summary>
        public Boolean Delete()
        {
            return CommonSystemScheme.DeleteScheme(this.schemeID);
        }
        /// <summary>
        /// Writes name and settings under SchemeID; false when any of them fails, as for a scheme
        /// that does not exist. A change to the active scheme takes effect once it is made active
        /// again.
        /// </summary>
        public Boolean Write()
        {
            return CommonSystemScheme.WriteSchemeName(schemeID, schemeName)
                & CommonSystemScheme.WriteValue(schemeID, PowerSettingGuid.SUB_VIDEO, PowerSettingGuid.VIDEOIDLE, displayTimeout)
                & CommonSystemScheme.WriteValue(schemeID, PowerSettingGuid.SUB_DISK, PowerSettingGuid.DISKIDLE, diskTimeout)
                & CommonSystemScheme.WriteValue(schemeID, PowerSettingGuid.SUB_SLEEP, PowerSettingGuid.STANDBYIDLE, standbyTimeout)
                & CommonSystemScheme.WriteValue(schemeID, PowerSettingGuid.SUB_SLEEP, PowerSettingGuid.HIBERNATEIDLE, hibernateTimeout)
                & CommonSystemScheme.WriteValue(schemeID, PowerSettingGuid.SUB_NONE, PowerSettingGuid.CONSOLELOCK, wakeupPasswordRequire ? 1 : 0)
                & CommonSystemScheme.WriteValue(schemeID, PowerSettingGuid.SUB_PROCESSOR, PowerSettingGuid.PROCTHROTTLEMAX, processorMax)
                & CommonSystemScheme.WriteValue(schemeID, PowerSettingGuid.SUB_PROCESSOR, PowerSettingGuid.PROCTHROTTLEMIN, processorMin);
        }
    }
}
