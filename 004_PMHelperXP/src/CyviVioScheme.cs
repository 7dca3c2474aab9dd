/*
 * Joins a system power scheme (SystemScheme) and its package record (PackageScheme) under one
 * scheme id, with -1 marking a scheme that could not be read. Create lets the system part pick the
 * id and hands it to the package part. Write stores both parts and, when the scheme is active,
 * activates it again through CyviVioSchemeAction. Before the package part is created or written,
 * its PwrSavingEffect is recomputed from the system part's timeouts and throttle.
 */
using System;
using PMHelperCommon;
namespace PMHelperXP
{
    public class CyviVioScheme
    {
        #region 获取对象属性
        private Int32 schemeId;
        public Int32 SchemeId
        {
            get { return schemeId; }
            set { schemeId = value; }
        }


        private SystemScheme internalScheme;
        public SystemScheme InternalScheme
        {
            get { return internalScheme; }
            set { internalScheme = value; }
        }

        private PackageScheme extendedScheme;
        public PackageScheme ExtendedScheme
        {
            get { return extendedScheme; }
            set { extendedScheme = value; }
        }

        private Boolean isActive;
        public Boolean IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }
        #endregion
        #region 对象构造方法
        public CyviVioScheme()
        {
        }
        public CyviVioScheme(Int32 schemeId)
        {
            this.schemeId = schemeId;
            this.extendedScheme = new PackageScheme(schemeId);
            this.InternalScheme = new SystemScheme(schemeId);
            if (!this.Read())
                this.schemeId = -1;
        }
        #endregion

        /// <summary>
        /// Reloads both parts from schemeId and takes the id back from the system part, so a
        /// missing scheme leaves -1 here too. The package part takes the same id, so a scheme with
        /// no package entry yet is stored under its own id when written. IsActive compares this id
        /// with the active scheme id.
        /// </summary>
        public Boolean Read()
        {

            extendedScheme = new PackageScheme(schemeId);
            internalScheme = new SystemScheme(schemeId);
            schemeId = internalScheme.SchemeID;
            extendedScheme.SchemeId = schemeId;
            isActive = schemeId == (long)CommonSystemScheme.GetCurrentSchemeId();
            if (schemeId < 0)
            {

                return false;
            }
            else
            {

                return true;
            }
        }

        public Boolean Delete()
        {
            // The package part's result is ignored; only the system part's delete decides the
            // return value.
            extendedScheme.Delete();
            return internalScheme.Delete();
        }
        public Boolean Create()
        {
            // The system part goes first because its Create picks a free id; the package record is
            // created only after that succeeds, under the same id.
            if (internalScheme.Create())
            {
                this.schemeId = internalScheme.SchemeID;
                extendedScheme.SchemeId = this.schemeId;
                extendedScheme.PwrSavingEffect = this.CalculatePwrSavingEffect();
                extendedScheme.Create();
                return true;
            }
            return false;
        }

        public Boolean Write()
        {
            bool result = true;
            extendedScheme.PwrSavingEffect = this.CalculatePwrSavingEffect();
            result = extendedScheme.Write();
            // internalScheme.Write() sits before &&, so it runs even when the package write
            // failed; the result is true only if both succeeded.
            result = internalScheme.Write() && result;

            if (isActive)
            {
                // Re-reads the scheme and activates it again, which also reapplies the resume
                // password setting; its result does not count toward the return value.
                CyviVioSchemeAction.AlternateCurrentScheme(this.SchemeId);
            }
            return result;
        }

        public Boolean ReadCurrent()
        {
            schemeId = (int)CommonSystemScheme.GetCurrentSchemeId();
            return this.Read();
        }
        /// <summary>
        /// Returns the percentage by which one modeled hour costs less than
        /// machineParam.DefaultPwrCost, or 0 when there is no positive default cost or the modeled
        /// cost is higher. Example: default 1000 and modeled 600 give (1000 - 600) * 100 / 1000 =
        /// 40.
        /// </summary>
        private Int32 CalculatePwrSavingEffect()
        {
            HardwarePwrCost pwrCost = new HardwarePwrCost();

            MachineParameter machineParam = new MachineParameter();
            // A non-positive default cost is refreshed once; if it is still not positive the
            // effect is 0, which also keeps the division below from using zero.
            if (machineParam.DefaultPwrCost <= 0)
            {
                machineParam.UpdateParam();
            }
            if (machineParam.DefaultPwrCost <= 0)
            {
                return 0;
            }
            // Main board and CPU are counted over the standby period only, while the display and
            // disk terms below always fill the whole 3600. The CPU term uses CpuMax only when
            // throttling is PO_THROTTLE_NONE.
            double currentPwrCost = 0;
            // A zero timeout, or one past the hour, counts as a full hour, here and for display and
            // disk below.
            int standbyTimeout = Math.Min(3600, this.internalScheme.StandbyTimeout == 0 ? 3600 : this.internalScheme.StandbyTimeout);
            //主板
            currentPwrCost += pwrCost.MainBoard * standbyTimeout;
            //CPU            
            currentPwrCost += (this.internalScheme.ProcessorState == PowerEnum.Process_Throttle.PO_THROTTLE_NONE ? pwrCost.CpuMax : pwrCost.CpuMin) * standbyTimeout;
            //LCD
            int displayTimeout = Math.Min(3600, Math.Min(standbyTimeout, this.internalScheme.DisplayTimeout == 0 ? 3600 : this.internalScheme.DisplayTimeout));
            // The display period is also capped by standby. Example: standby 1200 and display 600
            // give 600 at GetLcdCost(80) and 3000 at GetLcdCost(-1); the two periods always add up
            // to 3600, and the disk terms split the hour the same way.
            currentPwrCost += pwrCost.GetLcdCost(80) * displayTimeout;
            currentPwrCost += pwrCost.GetLcdCost(-1) * (3600 - displayTimeout);
            //硬盘
            int diskTimeout = Math.Min(3600, Math.Min(standbyTimeout, this.internalScheme.DiskTimeout == 0 ? 3600 : this.internalScheme.DiskTimeout));
            currentPwrCost += pwrCost.HardDiskIdle * diskTimeout;
            currentPwrCost += pwrCost.HardDiskSuspend * (3600 - diskTimeout);
            // Integer percent, truncated by the cast; a modeled cost above the default gives 0
            // rather than a negative value.
            if (machineParam.DefaultPwrCost >= currentPwrCost)
                return (int)((machineParam.DefaultPwrCost - currentPwrCost) * 100 / machineParam.DefaultPwrCost);
            return 0;
        }
    }
}
