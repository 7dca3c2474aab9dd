/*
 * Page for creating a scheduled power plan or editing an existing one. OnApplyTemplate fills the
 * scheme, action and frequency lists, which differ between XP and later systems, and then loads
 * the stored plan into the controls if PlanId was set. btnEdit_Click first calls CheckConflicked
 * to find another plan at the same time of day on an overlapping day. With no conflict, it either
 * creates a plan with a fresh id or rewrites the existing one with its run state reset, then
 * navigates to PwrPlanMgmt. The remaining handlers only switch panel visibility and enabling.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using PMHelperPlan;
using PMHelperCommon;
using PMHelperVista;
using VelneTro.MiniWindow;
using VelneTro.Component;
using VelneTro.Properties;
using PMHelperXP;

namespace VelneTro
{
    /// <summary>
    /// PwrPlanEdit.xaml 的交互逻辑
    /// </summary>
    public partial class PwrPlanEdit : Page
    {
        /// <summary>
        /// Must be set through PlanId before the template is applied, because OnApplyTemplate reads
        /// it to choose between edit and new; Guid.Empty means a new plan.
        /// </summary>
        private Guid planId = Guid.Empty;
        /// <summary>
        /// The keys become the radio lists' values and are cast to PlanAction and Frequency on
        /// save, so each key must equal the numeric value of the matching enum member.
        /// </summary>
        private Dictionary<int, string> planActionList = new Dictionary<int, string>();
        private Dictionary<int, string> planFrequencyList = new Dictionary<int, string>();
        public Guid PlanId
        {
            get { return planId; }
            set { planId = value; }
        }
        /// <summary>
        /// Read once when the page is constructed and reused for every XP check in OnApplyTemplate.
        /// </summary>
        private WinVersion osv = GetWinVersion.GetOSVersion();
        public PwrPlanEdit()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 设计视图的赋值
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The Add calls below put fixed keys into field dictionaries, so this body must run
            // only once per page instance.
            base.OnApplyTemplate();

            #region 电源方案列表
            // XP scheme keys are UInt32 and later ones are Guid; both become strings, so cbScheme
            // always holds string keys.
            if (osv == WinVersion.XP)
            {
                PMHelperXP.CyviVioSchemeAction ysa_XP = new PMHelperXP.CyviVioSchemeAction();
                Dictionary<string, string> schemeList = new Dictionary<string, string>();
                foreach (UInt32 guid in ysa_XP.SchemeDictionary.Keys)
                {
                    schemeList.Add(guid.ToString(), ysa_XP.SchemeDictionary[guid]);
                }
                cbScheme.DataSource = schemeList;
                cbScheme.DataBind();
            }
            else
            {
                PMHelperVista.CyviVioSchemeAction ysa_Vista = new PMHelperVista.CyviVioSchemeAction();
                Dictionary<string, string> schemeList = new Dictionary<string, string>();
                foreach (Guid guid in ysa_Vista.SchemeDictionary.Keys)
                {
                    schemeList.Add(guid.ToString(), ysa_Vista.SchemeDictionary[guid]);
                }
                cbScheme.DataSource = schemeList;
                cbScheme.DataBind();
            }
            #endregion

            planActionList.Add(0, "关机");
            planActionList.Add(1, osv == WinVersion.XP ? "待机" : "睡眠");
            // The scheme-switch action is offered on XP only with admin rights, and always on
            // later systems.
            if (osv != WinVersion.XP || Common.IsAdmin())
            {
                planActionList.Add(2, "切换到电源方案");
            }
            rbtnPlanAction.DataSource = planActionList;
            rbtnPlanAction.DataBind();
            // Defaults for a new plan are action 1 and daily; the edit branch below overwrites
            // both.
            rbtnPlanAction.SelectedValue = 1;

            planFrequencyList.Add(0, "每天");
            planFrequencyList.Add(1, "每周");
            planFrequencyList.Add(2, "指定日期");
            rbtnPlanFrequency.DataSource = planFrequencyList;
            rbtnPlanFrequency.DataBind();
            rbtnPlanFrequency.SelectedValue = 0;

            if (PlanId != Guid.Empty)
            {
                CyviVioPlan ytp = new CyviVioPlan(planId);
                // If no stored plan is found, the controls keep the new-plan defaults and the
                // button text is left unchanged.
                if (ytp.PlanId == Guid.Empty)
                {
                    return;
                }

                // Example: a 25-character name shows its first 20 characters plus " ...", and the
                // tooltip carries the whole name.
                if (ytp.PlanName.Length > 20)
                {
                    lblPlanName.Text = ytp.PlanName.Substring(0, 20) + " ...";
                }
                else
                {
                    lblPlanName.Text = ytp.PlanName;
                }
                lblPlanName.ToolTip = ytp.PlanName;
                rbtnPlanAction.SelectedValue = (int)ytp.PlanActionType;
                rbtnPlanFrequency.SelectedValue = (int)ytp.PlanFrequency;

                if (ytp.PlanActionType == PlanAction.ActivateScheme)
                {
                    // 操作系统是否为XP
                    if (GetWinVersion.GetOSVersion() == WinVersion.XP)
                    {
                        int planActionContent = 0;
                        // On XP the content is a number string, and reformatting the parsed number
                        // gives the same string form as the keys built from the UInt32 scheme ids.
                        // Any failure leaves the default scheme selected.
                        if (Int32.TryParse(ytp.PlanActionContent, out planActionContent))
                        {
                            try
                            {
                                this.cbScheme.SelectedValue = planActionContent.ToString();
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            this.cbScheme.SelectedValue = ytp.PlanActionContent;
                        }
                        catch
                        { }
                    }
                }

                if (ytp.PlanFrequency == Frequency.EveryWeek)
                {
                    // Holds the weekday index stored on save from cbWeekDay.SelectedIndex;
                    // Int32.Parse throws if the text is not numeric.
                    this.cbWeekDay.SelectedIndex = Int32.Parse(ytp.PlanExcuteDate);
                }
                if (ytp.PlanFrequency == Frequency.SpecialDate)
                {
                    try
                    {
                        // A date that cannot be parsed leaves the date control at its default.
                        this.txtActionDate.Date = DateTime.Parse(ytp.PlanExcuteDate);
                    }
                    catch
                    {
                    }
                }

                // A NotifyTime of 0 or less means no reminder: the box is checked and the field
                // shows 30. Example: NotifyTime 15 shows 15 with the box unchecked.
                numNotifyTime.Value = ytp.NotifyTime <= 0 ? 30 : ytp.NotifyTime;
                cbxNeedNotify.IsChecked = ytp.NotifyTime <= 0;

                txtActionTime.AlarmTime = ytp.PlanExcuteTime;
                btnEdit.Content = "保存";
                lblPlanNameTitle.Visibility = Visibility.Visible;
            }
        }
        #region 基本页面动作
        // 返回按钮动作
        private void btnBackButton_Click(object sender, RoutedEventArgs e)
        {
            // Leaves without saving; a fresh management page is built on each navigation.
            PwrPlanMgmt ppm = new PwrPlanMgmt();
            this.NavigationService.Navigate(ppm);
        }
        // 关闭按钮动作
        private void topbar1_WindowClose(object sender, EventArgs e)
        {
            NotifyConfirm wndConfirm = new NotifyConfirm(Properties.Resources.Confirm_CancelEditPlan);
            // Assumes the page is hosted directly in a NavigationWindow; the cast throws
            // otherwise.
            NavigationWindow mw = (NavigationWindow)this.Parent;
            wndConfirm.Owner = mw;
            wndConfirm.ShowInTaskbar = false;
            bool? result = wndConfirm.ShowDialog();
            if (result != null && result.Value)
            {
                PageCommonAction.NavigateToMainWindow(this);
            }
        }
        #endregion

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // The conflict check runs before anything is saved; on a conflict the alert names the
            // other plan and nothing is written.
            Guid cfPlanId = this.CheckConflicked();
            if (cfPlanId != Guid.Empty)
            {
                CyviVioPlan cfYtp = new CyviVioPlan(cfPlanId);
                // If the conflicting plan cannot be loaded, the method returns silently without
                // saving.
                if (cfYtp.PlanId == Guid.Empty)
                {
                    return;
                }
                NotifyAlert wndAlert = new NotifyAlert(Properties.Resources.Alert_PlanConflicked.Replace("{PlanName}", cfYtp.PlanName));
                wndAlert.ShowInTaskbar = false;
                wndAlert.ShowDialog();
                return;
            }
            if (this.PlanId == Guid.Empty)
            {
                CyviVioPlan newYtp = new CyviVioPlan();
                // A fresh id keeps the new plan distinct from Guid.Empty, which marks the new-plan
                // state.
                newYtp.PlanId = Guid.NewGuid();
                newYtp.IsEnabled = true;

                PlanAction planAction = (PlanAction)rbtnPlanAction.SelectedValue;
                newYtp.PlanActionType = planAction;
                if (planAction == PlanAction.ActivateScheme)
                {
                    // Content is set only for the scheme-switch action; other actions leave it at
                    // CyviVioPlan's default.
                    newYtp.PlanActionContent = cbScheme.SelectedValue;
                }

                Frequency frequency = (Frequency)rbtnPlanFrequency.SelectedValue;
                newYtp.PlanFrequency = frequency;
                if (frequency == Frequency.EveryWeek)
                {
                    newYtp.PlanExcuteDate = cbWeekDay.SelectedIndex.ToString();
                }
                if (frequency == Frequency.SpecialDate)
                {
                    // ToShortDateString uses the current culture, and OnApplyTemplate reads the
                    // date back with DateTime.Parse in the same culture.
                    newYtp.PlanExcuteDate = txtActionDate.Date.ToShortDateString();
                }

                newYtp.PlanExcuteTime = txtActionTime.AlarmTime;
                newYtp.NotifyTime = (Int32)numNotifyTime.Value;
                // A checked box means no reminder, so it overrides the minutes entered.
                if (cbxNeedNotify.IsChecked.Value)
                {
                    newYtp.NotifyTime = 0;
                }
                // These warnings do not block the save; Create is still called. Example: a run at
                // 10:00 today, with a 30-minute reminder saved at 9:45, gives 10:15 > 10:00 and
                // shows the reminder warning.
                if (newYtp.PlanFrequency == Frequency.SpecialDate && newYtp.GetExcuteDateTime(DateTime.Now) < DateTime.Now)
                {
                    PageCommonAction.Alert(this, "计划执行时间已过，该计划将无法执行。");
                }
                else  if (newYtp.NotifyTime > 0 && newYtp.PlanFrequency == Frequency.SpecialDate)
                {
                    DateTime dtNow = DateTime.Now;
                    if (dtNow.AddMinutes(newYtp.NotifyTime) > newYtp.GetExcuteDateTime(DateTime.Now))
                    {
                        PageCommonAction.Alert(this, "计划提醒时间已过，该计划执行前不会提醒。");
                    }
                }
              
                // The page navigates away only when Create reports success; otherwise it stays
                // open with the user's input.
                if (newYtp.Create())
                {
                    PwrPlanMgmt ppm = new PwrPlanMgmt();
                    this.NavigationService.Navigate(ppm);
                }
                
            }
            else
            {
                // Reloads the stored plan and overwrites the edited fields; PlanId and IsEnabled
                // keep their stored values.
                CyviVioPlan newYtp = new CyviVioPlan(this.planId);
                
                PlanAction planAction = (PlanAction)rbtnPlanAction.SelectedValue;
                newYtp.PlanActionType = planAction;
                if (planAction == PlanAction.ActivateScheme)
                {
                    newYtp.PlanActionContent = cbScheme.SelectedValue;
                }

                Frequency frequency = (Frequency)rbtnPlanFrequency.SelectedValue;
                newYtp.PlanFrequency = frequency;
                if (frequency == Frequency.EveryWeek)
                {
                    newYtp.PlanExcuteDate = cbWeekDay.SelectedIndex.ToString();
                }
                if (frequency == Frequency.SpecialDate)
                {
                    newYtp.PlanExcuteDate = txtActionDate.Date.ToShortDateString();
                }

                newYtp.PlanExcuteTime = txtActionTime.AlarmTime;
                newYtp.NotifyTime = (Int32)numNotifyTime.Value;

                // 修改计划后，重置相关状态
                newYtp.LastExcuteTime = DateTime.Now.AddDays(-1);
                // NotifyPlan treats 0 as no postponement, so the next reminder uses the full
                // NotifyTime.
                newYtp.NotifyTimeTemp = 0;
                // Yesterday no longer equals today's date, which NotifyPlan writes to skip today's
                // run, so the edited plan can run today.
                newYtp.PlanCancelDate = DateTime.Now.AddDays(-1);
 
                if (cbxNeedNotify.IsChecked.Value)
                {
                    newYtp.NotifyTime = 0;
                }

                if (newYtp.PlanFrequency == Frequency.SpecialDate && newYtp.GetExcuteDateTime(DateTime.Now) < DateTime.Now)
                {
                    PageCommonAction.Alert(this, "计划执行时间已过，该计划将无法执行。");
                }
                else if (newYtp.NotifyTime > 0 && newYtp.PlanFrequency == Frequency.SpecialDate)
                {
                    if (DateTime.Now.AddMinutes(newYtp.NotifyTime) > newYtp.GetExcuteDateTime(DateTime.Now))
                    {
                        PageCommonAction.Alert(this, "计划提醒时间已过，执行计划之前将不会提醒。");
                    }
                }

                // As with Create, a failed Write keeps the user on this page.
                if (newYtp.Write())
                {
                    PwrPlanMgmt ppm = new PwrPlanMgmt();
                    this.NavigationService.Navigate(ppm);
                }
            }
        }
     
        private void rbtnPlanAction_ItemSelected(object sender, EventArgs e)
        {
            // Panel names are built from the selected key, so the panels must be named pnlAction0
            // to pnlAction2 to match the action keys.
            this.PanelPlanActionShow("pnlAction" + rbtnPlanAction.SelectedValue.ToString());
        }

        private void PanelPlanActionShow(string pnlName)
        {
            // Hidden keeps each panel's layout space, so switching actions does not shift the
            // controls below.
            pnlAction0.Visibility = String.Equals(this.pnlAction0.Name, pnlName) ? Visibility.Visible : Visibility.Hidden;
            pnlAction1.Visibility = String.Equals(this.pnlAction1.Name, pnlName) ? Visibility.Visible : Visibility.Hidden;
            pnlAction2.Visibility = String.Equals(this.pnlAction2.Name, pnlName) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Filled on the first conflict check and reused by later clicks on the same page; if no
        /// plans are stored, it stays empty and is reloaded on each check.
        /// </summary>
        Dictionary<Guid, PackageDataPlan> planDictionary = new Dictionary<Guid, PackageDataPlan>();

        /// <summary>
        /// 检查冲突计划
        /// </summary>
        /// <returns></returns>
        private Guid CheckConflicked()
        {
            if (this.planDictionary.Count == 0)
            {
                CyviVioPlanAction CyviVioPlanIO = new CyviVioPlanAction();
                planDictionary = CyviVioPlanIO.PlanDictionary;
            }

            // A daily plan conflicts with any other plan at the same time of day, whatever that
            // plan's frequency.
            if (rbtnPlanFrequency.SelectedValue == (Int32)Frequency.EveryDay)
            {
                foreach (Guid guid in planDictionary.Keys)
                {
                    // Skips the plan being edited so it cannot conflict with itself; for a new
                    // plan planId is Guid.Empty, so no stored plan is skipped.
                    if (guid == planId)
                    {
                        continue;
                    }
                    // TimeOfDay includes seconds, so 10:00:00 and 10:00:30 do not count as a
                    // conflict.
                    if (txtActionTime.AlarmTime.TimeOfDay == planDictionary[guid].PlanExcuteTime.TimeOfDay)
                    {
                        return guid;
                    }
                }
            }
            else if (rbtnPlanFrequency.SelectedValue == (Int32)Frequency.EveryWeek)
            {
                foreach (Guid guid in planDictionary.Keys)
                {
                    if (guid == planId)
                    {
                        continue;
                    }

                    // The weekday index is compared with DayOfWeek values, so index 0 must be
                    // Sunday. Example: a special-date plan on a Wednesday has DayOfWeek 3 and
                    // conflicts with weekly index 3.
                    Int32 weekday = this.cbWeekDay.SelectedIndex;
                    if (planDictionary[guid].PlanFrequency == Frequency.EveryDay)
                    {
                        if (txtActionTime.AlarmTime.TimeOfDay == planDictionary[guid].PlanExcuteTime.TimeOfDay)
                        {
                            return guid;
                        }
                    }

                    if (planDictionary[guid].PlanFrequency == Frequency.EveryWeek)
                    {
                        if (txtActionTime.AlarmTime.TimeOfDay == planDictionary[guid].PlanExcuteTime.TimeOfDay
                            && weekday == Int32.Parse(planDictionary[guid].PlanExecuteDate))
                        {
                            return guid;
                        }
                    }

                    if (planDictionary[guid].PlanFrequency == Frequency.SpecialDate)
                    {
                        if (txtActionTime.AlarmTime.TimeOfDay == planDictionary[guid].PlanExcuteTime.TimeOfDay)
                        {
                            if (weekday == (Int32)DateTime.Parse(planDictionary[guid].PlanExecuteDate).DayOfWeek)
                            {
                                return guid;
                            }
                        }
                    }
                }
            }
            else if (rbtnPlanFrequency.SelectedValue == (Int32)Frequency.SpecialDate)
            {
                foreach (Guid guid in planDictionary.Keys)
                {
                    if (guid == planId)
                    {
                        continue;
                    }
                    if (planDictionary[guid].PlanFrequency == Frequency.EveryDay)
                    {
                        if (txtActionTime.AlarmTime.TimeOfDay == planDictionary[guid].PlanExcuteTime.TimeOfDay)
                        {
                            return guid;
                        }
                    }
                    if (planDictionary[guid].PlanFrequency == Frequency.EveryWeek)
                    {
                        if (txtActionTime.AlarmTime.TimeOfDay == planDictionary[guid].PlanExcuteTime.TimeOfDay)
                        {
                            // A weekly plan conflicts when the chosen date falls on its stored
                            // weekday index at the same time.
                            if ((Int32)txtActionDate.Date.DayOfWeek == Int32.Parse(planDictionary[guid].PlanExecuteDate))
                            {
                                return guid;
                            }
                        }
                    }
                    if (planDictionary[guid].PlanFrequency == Frequency.SpecialDate)
                    {
                        if (txtActionTime.AlarmTime.TimeOfDay == planDictionary[guid].PlanExcuteTime.TimeOfDay)
                        {
                            // Two special-date plans conflict only on the same calendar day and
                            // the same time of day.
                            if (txtActionDate.Date.Date == DateTime.Parse(planDictionary[guid].PlanExecuteDate).Date)
                            {
                                return guid;
                            }
                        }
                    }
                }
            }

            // Guid.Empty means no conflict was found, which is also the result when no plans are
            // stored.
            return Guid.Empty;
        }

        private void rbtnPlanFrequency_ItemSelected(object sender, EventArgs e)
        {
            // Collapsed, unlike Hidden, frees the layout space of the unused frequency panels.
            pnlEveryWeek.Visibility = rbtnPlanFrequency.SelectedValue == (Int32)Frequency.EveryWeek
                ? Visibility.Visible : Visibility.Collapsed;

            pnlSpecialDay.Visibility = rbtnPlanFrequency.SelectedValue == (Int32)Frequency.SpecialDate
                ? Visibility.Visible : Visibility.Collapsed;

            // The date control follows its panel so it is visible only for the specific-date
            // frequency.
            txtActionDate.Visibility = pnlSpecialDay.Visibility;
        }

        private void cbxNeedNotify_Click(object sender, RoutedEventArgs e)
        {
            // A checked box means no reminder, so the minutes field is locked; on save its value
            // is read but replaced with 0.
            if (cbxNeedNotify.IsChecked.Value)
            {
                numNotifyTime.IsEnabled = false;
            }
            else
            {
                numNotifyTime.IsEnabled = true;
            }
        }
    }
}
