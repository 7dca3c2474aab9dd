using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PMHelperPlan;

namespace VelneTro
{
    /// <summary>
    /// PwrPlanMgmt.xaml 的交互逻辑
    /// </summary>
    public partial class PwrPlanMgmt : Page
    {
        public PwrPlanMgmt()
        {
            InitializeComponent();
            LoadPlanList();
        }

        /// <summary>
        /// Plans are loaded one by one, so a plan whose scheme is gone is dropped here as on every
        /// read. The default plan is made only while no plan file exists, so deleting every plan
        /// does not bring it back.
        /// </summary>
        private void LoadPlanList()
        {
            CyviVioPlanAction planAction = new CyviVioPlanAction();
            if (!PageCommonAction.PackageExist(planAction.packagePath))
            {
                CyviVioPlanAction.GenerateDefaultPlan();
                planAction.ReloadPlanList();
            }

            List<CyviVioPlan> planList = new List<CyviVioPlan>();
            foreach (Guid planId in planAction.PlanDictionary.Keys)
            {
                CyviVioPlan plan = new CyviVioPlan(planId);
                if (plan.PlanId != Guid.Empty)
                {
                    planList.Add(plan);
                }
            }
            listPlan.ItemsSource = planList;

            btnEdit.IsEnabled = false;
            btnDelete.IsEnabled = false;
        }

        private void topbar1_WindowClose(object sender, EventArgs e)
        {
            PageCommonAction.NavigateToMainWindow(this);
        }

        private void btnBackButton_Click(object sender, RoutedEventArgs e)
        {
            PageCommonAction.NavigateToMainWindow(this);
        }

        //新建计划
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            PwrPlanEdit edit = new PwrPlanEdit();
            this.NavigationService.Navigate(edit);
        }

        //编辑计划
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            CyviVioPlan plan = listPlan.SelectedItem as CyviVioPlan;
            if (plan == null)
            {
                return;
            }

            PwrPlanEdit edit = new PwrPlanEdit();
            edit.PlanId = plan.PlanId;
            this.NavigationService.Navigate(edit);
        }

        //删除计划
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            CyviVioPlan plan = listPlan.SelectedItem as CyviVioPlan;
            if (plan == null)
            {
                return;
            }

            if (PageCommonAction.Confirm(this, Properties.Resources.Confirm_DeletePlan))
            {
                plan.Delete();
                LoadPlanList();
            }
        }

        private void listPlan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool selected = listPlan.SelectedItem != null;
            btnEdit.IsEnabled = selected;
            btnDelete.IsEnabled = selected;
        }

        /// <summary>
        /// 启用或停用计划. The plan is read afresh and only its on/off state is written; a plan
        /// that no longer loads is dropped from the list.
        /// </summary>
        private void cbxPlanEnabled_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cbxEnabled = (CheckBox)sender;
            CyviVioPlan plan = new CyviVioPlan((Guid)cbxEnabled.Tag);
            if (plan.PlanId == Guid.Empty)
            {
                LoadPlanList();
                return;
            }

            plan.IsEnabled = cbxEnabled.IsChecked.Value;
            plan.Write();
        }
    }
}
