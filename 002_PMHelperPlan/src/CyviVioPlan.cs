/*
 * Represents one scheduled power plan: shut down, hibernate or sleep, or switch to a power scheme,
 * run daily, weekly or on one date. It converts the plan to and from a PackageDataPlan record in
 * the plan package file. Read, Write, Create and Delete each build a fresh CyviVioPlanAction,
 * which loads the whole package from disk. They then change that dictionary and pass all of it to
 * DataPackage.SavePlanPackage, so the file is the only state shared between calls. planId is the
 * key everywhere, and resetting it to Guid.Empty marks a plan that was not found or was removed.
 * GetExcuteDateTime turns the schedule fields into a concrete run time, and GeneratePlanName
 * rebuilds the display name from the same fields on every load and save.
 */
using System;
using System.Collections.Generic;

namespace PMHelperPlan
{
    public class CyviVioPlan
    {
        private Guid planId = Guid.Empty;
        public Guid PlanId
        {
            get { return planId; }
            set { planId = value; }
        }
        private string planName = string.Empty;
        public string PlanName
        {
            get { return planName; }
            set { planName = value; }
        }
        private bool isEnabled = false;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
        private PlanAction planActionType = PlanAction.ShutDown;
        public PlanAction PlanActionType
        {
            get { return planActionType; }
            set { planActionType = value; }
        }
        private string planActionContent = string.Empty;
        public string PlanActionContent
        {
            get { return planActionContent; }
            set { planActionContent = value; }
        }
        private Frequency planFrequency = Frequency.EveryDay;
        public Frequency PlanFrequency
        {
            get { return planFrequency; }
            set { planFrequency = value; }
        }
        /// <summary>
        /// For EveryWeek this holds a weekday number as text, 0 for Sunday through 6, which is read
        /// with int.Parse. For SpecialDate it holds a date string read with DateTime.Parse.
        /// EveryDay plans do not read it.
        /// </summary>
        private string planExcuteDate = string.Empty;
        public string PlanExcuteDate
        {
            get { return planExcuteDate; }
            set { planExcuteDate = value; }
        }
        /// <summary>
        /// Only the time of day is used: hour, minute and second for the run time, and HH:mm for
        /// the name. The date part is ignored.
        /// </summary>
        private DateTime planExcuteTime;
        public DateTime PlanExcuteTime
        {
            get { return planExcuteTime; }
            set { planExcuteTime = value; }
        }
        private DateTime lastExcuteTime;
        public DateTime LastExcuteTime
        {
            get { return lastExcuteTime; }
            set { lastExcuteTime = value; }
        }

        private int notifyTime = 0;

        public int NotifyTime
        {
            get { return notifyTime; }
            set { notifyTime = value; }
        }

        /// <summary>
        /// Create always stores 0 here, whatever this field holds. Write and Read copy it
        /// unchanged.
        /// </summary>
        private int notifyTimeTemp = 0;

        public int NotifyTimeTemp
        {
            get { return notifyTimeTemp; }
            set { notifyTimeTemp = value; }
        }

        private DateTime planCancelDate;

        public DateTime PlanCancelDate
        {
            get { return planCancelDate; }
            set { planCancelDate = value; }
        }

        public CyviVioPlan()
        {
        }

        /// <summary>
        /// Callers tell a failed load from a successful one by checking PlanId against Guid.Empty.
        /// IsPwrSchemeOccupied does exactly that.
        /// </summary>
        public CyviVioPlan(Guid planId)
        {
            this.planId = planId;
            if (!Read())
            {
                this.planId = Guid.Empty;
            }
        }

        /// <summary>
        /// Each call reloads the package from disk, so the answer reflects the file, not this
        /// object's fields.
        /// </summary>
        public bool IsExist()
        {
            CyviVioPlanAction actions = new CyviVioPlanAction();
            return actions.PlanDictionary.ContainsKey(planId);
        }

        /// <summary>
        /// Every stored field except the name is copied into this object. The stored PlanName is
        /// ignored, and the name is regenerated below.
        /// </summary>
        public bool Read()
        {
            CyviVioPlanAction actions = new CyviVioPlanAction();
            if (!actions.PlanDictionary.ContainsKey(planId))
            {
                planId = Guid.Empty;
                return false;
            }
            PackageDataPlan planFromPackage = actions.PlanDictionary[planId];
            this.isEnabled = planFromPackage.IsEnabled;
            this.planActionType = planFromPackage.PlanActionType;
            this.planActionContent = planFromPackage.PlanActionContent;
            this.planFrequency = planFromPackage.PlanFrequency;
            this.planExcuteDate = planFromPackage.PlanExecuteDate;
            this.planExcuteTime = planFromPackage.PlanExcuteTime;
            this.lastExcuteTime = planFromPackage.LastExcuteTime;
            this.notifyTime = planFromPackage.NotifyTime;
            this.notifyTimeTemp = planFromPackage.NotifyTimeTemp;
            this.planCancelDate = planFromPackage.PlanCancelDate;


            // A plan that switches to a power scheme which no longer exists is removed from the
            // file here. Simply constructing a CyviVioPlan can therefore rewrite the package.
            if (IsPlanNotAvilable())//方案不可用
            {
                this.Delete();
                this.planId = Guid.Empty;
                return false;
            }
            this.planName = GeneratePlanName();
            return true;
        }

        /// <summary>
        /// Write only updates plans that already exist in the file. For an unknown id it returns
        /// false, clears planId and writes nothing, so new plans must go through Create.
        /// </summary>
        public bool Write()
        {
            CyviVioPlanAction actions = new CyviVioPlanAction();
            Dictionary<Guid, PackageDataPlan> planDictionary = actions.PlanDictionary;
            if (!actions.PlanDictionary.ContainsKey(planId))
            {
                planId = Guid.Empty;
                return false;
            }
            PackageDataPlan packagedataplan = new PackageDataPlan();
            packagedataplan.PlanId = planId;

            packagedataplan.IsEnabled = this.isEnabled;
            packagedataplan.PlanActionType = this.planActionType;
            packagedataplan.PlanActionContent = this.planActionContent;
            packagedataplan.PlanFrequency = this.planFrequency;
            packagedataplan.PlanExecuteDate = this.planExcuteDate;
            packagedataplan.PlanExcuteTime = this.planExcuteTime;
            packagedataplan.LastExcuteTime = this.lastExcuteTime;
            packagedataplan.NotifyTime = this.notifyTime;
            packagedataplan.NotifyTimeTemp = this.notifyTimeTemp;
            packagedataplan.PlanCancelDate = this.planCancelDate;
            packagedataplan.PlanName = this.GeneratePlanName();

            // PackageDataPlan is a struct, so the stored entry is replaced as a whole. The full
            // dictionary, including every other plan, is then saved.
            planDictionary.Remove(planId);
            planDictionary.Add(planId, packagedataplan);
            return DataPackage.SavePlanPackage(actions.packagePath, planDictionary);
        }


        /// <summary>
        /// The caller must assign a non-empty id that is not yet stored. Otherwise Create returns
        /// false without touching the file.
        /// </summary>
        public bool Create()
        {
            if (planId.Equals(Guid.Empty))
            {
                return false;
            }
            CyviVioPlanAction planActions = new CyviVioPlanAction();
            Dictionary<Guid, PackageDataPlan> planDictionary = planActions.PlanDictionary;
            if (planDictionary.ContainsKey(planId))
            {
                return false;
            }
            PackageDataPlan packagedataplan = new PackageDataPlan();
            packagedataplan.PlanId = this.planId;
            packagedataplan.IsEnabled = this.isEnabled;
            packagedataplan.PlanActionType = this.planActionType;
            packagedataplan.PlanActionContent = this.planActionContent;
            packagedataplan.PlanFrequency = this.planFrequency;
            packagedataplan.PlanExecuteDate = this.planExcuteDate;
            packagedataplan.PlanExcuteTime = this.planExcuteTime;
            // The last-run time and cancel date both start one day before now, and NotifyTimeTemp
            // starts at 0. These are set regardless of the object's current field values.
            packagedataplan.LastExcuteTime = DateTime.Now.AddDays(-1);
            packagedataplan.NotifyTime = this.NotifyTime;
            packagedataplan.PlanCancelDate = DateTime.Now.AddDays(-1);
            packagedataplan.NotifyTimeTemp = 0;
            packagedataplan.PlanName = this.GeneratePlanName();
            planDictionary.Add(planId, packagedataplan);
            return DataPackage.SavePlanPackage(planActions.packagePath, planDictionary);
        }

        /// <summary>
        /// If the id is not in the package, this returns false and nothing is written.
        /// </summary>
        public bool Delete()
        {
            CyviVioPlanAction planActions = new CyviVioPlanAction();
            Dictionary<Guid, PackageDataPlan> planDictionary = planActions.PlanDictionary;
            if (!planDictionary.Remove(planId))
            {
                return false;
            }
            return DataPackage.SavePlanPackage(planActions.packagePath, planDictionary);
        }

        /// <summary>
        /// Example for EveryDay at 08:30 with timeNow at 10:00: today's 08:30 has already passed,
        /// so the result is tomorrow at 08:30. SpecialDate is never rolled forward and may return a
        /// past time. Any other frequency leaves the default DateTime.
        /// </summary>
        public DateTime GetExcuteDateTime(DateTime timeNow)
        {
            if (planId.Equals(Guid.Empty))
            {
                return timeNow.AddDays(-1);
            }

            DateTime time2 = new DateTime();
            // Only the time of day is kept from planExcuteTime. Its date and milliseconds are
            // dropped.
            TimeSpan span = new TimeSpan(this.planExcuteTime.Hour, this.planExcuteTime.Minute, this.planExcuteTime.Second);
            if (this.planFrequency == Frequency.EveryDay)
            {
                time2 = timeNow.Date.Add(span);
                if (time2 < timeNow)
                {
                    time2 = time2.AddDays(1.0);
                }
            }
            if (this.planFrequency == Frequency.EveryWeek)
            {
                int dayOfWeek = int.Parse(this.planExcuteDate);
                // This steps back to the Sunday of the current week. Example: planExcuteDate "3"
                // on a Friday (DayOfWeek 5) at 10:00 goes back 5 days, then forward 3 to
                // Wednesday. Wednesday 08:30 is earlier than now, so 7 days are added.
                DateTime time3 = timeNow.AddDays((double)(-1 * ((int)timeNow.DayOfWeek)));
                DateTime time4 = time3.AddDays((double)dayOfWeek);
                time2 = time4.Date.Add(span);
                if (time2 < timeNow)
                {
                    time2 = time2.AddDays(7.0);
                }
            }
            if (this.planFrequency == Frequency.SpecialDate)
            {
                time2 = DateTime.Parse(this.planExcuteDate).Date.Add(span);
            }
            return time2;
        }

        /// <summary>
        /// The name is built as frequency text, a space, the HH:mm time, then the action label.
        /// Because of this, a PlanName set by a caller is never the one persisted.
        /// </summary>
        private string GeneratePlanName()
        {
            string planName = "";
            if (this.planFrequency == Frequency.EveryDay)
            {
                planName += "每天";
            }
            else if (this.planFrequency == Frequency.EveryWeek)
            {
                // WeekDayString returns an empty string for numbers outside 0 to 6. A non-numeric
                // planExcuteDate throws here.
                planName = planName + "每周" + this.WeekDayString(int.Parse(this.planExcuteDate));
            }
            else if (this.planFrequency == Frequency.SpecialDate)
            {
                // The date is formatted with the current culture's short date pattern.
                planName += DateTime.Parse(this.planExcuteDate).ToShortDateString();
            }
            planName = planName + " " + this.planExcuteTime.ToString("HH:mm");
            if (this.planActionType == PlanAction.ShutDown)
            {
                planName += "关机";
            }
            else if (this.planActionType == PlanAction.Hibernate)
            {
                // The label depends on the running OS: XP gets the standby wording, later versions
                // the sleep wording.
                planName += (PMHelperCommon.GetWinVersion.GetOSVersion() == PMHelperCommon.WinVersion.XP) ? "待机" : "睡眠";

            }
            else if (this.planActionType == PlanAction.ActivateScheme)
            {
                // The scheme name is looked up live each time. If the lookup fails, nothing
                // follows the prefix.
                planName = planName + "切换到电源方案" + GetSchemeName(planActionContent);
            }
            return planName;
        }

        private string WeekDayString(int dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case 0:
                    return "周日";

                case 1:
                    return "周一";

                case 2:
                    return "周二";

                case 3:
                    return "周三";

                case 4:
                    return "周四";

                case 5:
                    return "周五";

                case 6:
                    return "周六";
            }
            return "";
        }

        /// <summary>
        /// XP identifies schemes by an integer, later versions by a Guid string. Any parse or
        /// lookup exception is swallowed and an empty name is returned.
        /// </summary>
        private string GetSchemeName(string schemeId)
        {
            try
            {
                if (PMHelperCommon.GetWinVersion.GetOSVersion() == PMHelperCommon.WinVersion.XP)
                {
                    PMHelperXP.CyviVioScheme schemeXP = new PMHelperXP.CyviVioScheme(int.Parse(schemeId));
                    return schemeXP.InternalScheme.SchemeName;
                }
                else
                {
                    PMHelperVista.CyviVioScheme schemeVista = new PMHelperVista.CyviVioScheme(new Guid(schemeId));
                    return schemeVista.InternalScheme.SchemeName;
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Only ActivateScheme plans can be unavailable. A negative XP SchemeId or an empty Vista
        /// SchemeId counts as a deleted scheme. Unlike GetSchemeName, parse errors here are not
        /// caught and propagate out of Read.
        /// </summary>
        private bool IsPlanNotAvilable()
        {
            //方案是否被删除？
            if (this.PlanActionType == PlanAction.ActivateScheme)
            {
                if (PMHelperCommon.GetWinVersion.GetOSVersion() == PMHelperCommon.WinVersion.XP)
                {
                    PMHelperXP.CyviVioScheme cyvivioSchemeXP = new PMHelperXP.CyviVioScheme(int.Parse(PlanActionContent));
                    if (cyvivioSchemeXP.SchemeId < 0)
                    {
                        return true;
                    }
                }
                else
                {
                    PMHelperVista.CyviVioScheme cyvivioSchemeVista = new PMHelperVista.CyviVioScheme(new Guid(PlanActionContent));
                    if (cyvivioSchemeVista.SchemeId.Equals(Guid.Empty))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsPlanExpired()
        {
            if ((this.planFrequency == Frequency.SpecialDate) && (this.GetExcuteDateTime(DateTime.Now) < DateTime.Now))
            {
                return true;
            }
            return false;
        }
    }
}
