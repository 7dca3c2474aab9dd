/*
 * Loads the plan package from a folder under the user's application data into a Guid-keyed
 * dictionary, creating the folder first if needed. CyviVioPlan uses this snapshot and packagePath
 * to read plans and to save modified copies back through DataPackage. The class also checks
 * whether any plan switches to a given power scheme, and can seed a default shutdown plan.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PMHelperPlan
{
    public class CyviVioPlanAction
    {
        private string packageFolder= Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Lenovo\PwrMgmt";
        private string packageName="\\ytvp.lpm";
        /// <summary>
        /// This is set by the constructor and handed to DataPackage.SavePlanPackage by CyviVioPlan.
        /// </summary>
        public string packagePath;
        private Dictionary<Guid, PackageDataPlan> planDictionary;
        public Dictionary<Guid, PackageDataPlan> PlanDictionary
        {
            get { return planDictionary; }
        }
        public CyviVioPlanAction()
        {
            this.packagePath = this.packageFolder + this.packageName;
            if (!Directory.Exists(this.packageFolder))
            {
                Directory.CreateDirectory(this.packageFolder);
            }
            ReloadPlanList();
        }

        /// <summary>
        /// This replaces the dictionary reference with a fresh read. A dictionary obtained earlier
        /// keeps its old contents.
        /// </summary>
        public void ReloadPlanList()
        {
            this.planDictionary = DataPackage.LoadPlanList(this.packagePath);
        }

        /// <summary>
        /// Tells whether any stored plan switches to this scheme. Each CyviVioPlan load may delete
        /// plans whose scheme is gone, rewriting the file while this loop runs over the snapshot.
        /// </summary>
        public bool IsPwrSchemeOccupied(int schemeId)
        {
            foreach (Guid planId in planDictionary.Keys)
            {
                CyviVioPlan plan = new CyviVioPlan(planId);
                // Because of short-circuit evaluation, int.Parse only runs on plans that activate
                // a scheme. This overload matches XP's integer scheme ids, and the Guid overload
                // below matches later versions.
                if (!plan.PlanId.Equals(Guid.Empty) && (plan.PlanActionType == PlanAction.ActivateScheme) && schemeId.Equals(int.Parse(plan.PlanActionContent)))
                {
                    return true;
                }
            }
            return false;
        }


        public bool IsPwrSchemeOccupied(Guid schemeId)
        {
            foreach (Guid planId in planDictionary.Keys)
            {
                CyviVioPlan plan = new CyviVioPlan(planId);
                if (!plan.PlanId.Equals(Guid.Empty) && (plan.PlanActionType == PlanAction.ActivateScheme) && schemeId.Equals(new Guid(plan.PlanActionContent)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every call adds another plan, because the id is always new. The plan is a disabled daily
        /// 18:00 shutdown with NotifyTime 30. The PlanName set here is replaced by the generated
        /// name inside Create.
        /// </summary>
        public static bool GenerateDefaultPlan()
        {
            CyviVioPlan plan = new CyviVioPlan();
            plan.PlanId = Guid.NewGuid();
            plan.PlanName = "每天18:00关机";
            plan.IsEnabled = false;
            plan.PlanActionType = PlanAction.ShutDown;
            plan.PlanFrequency = Frequency.EveryDay;
            plan.PlanExcuteTime = new DateTime(2009, 11, 1, 18, 0, 0, 0, DateTimeKind.Local);
            plan.NotifyTime = 30;
            return plan.Create();
        }
    }

}
