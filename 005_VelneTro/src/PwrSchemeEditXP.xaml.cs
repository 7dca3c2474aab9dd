/*
 * Page that creates or edits a power scheme on XP. A SchemeId of 0 or more edits that scheme;
 * otherwise a new scheme is built, pre-filled from TemplateId when it is set. OnApplyTemplate
 * fills the processor-state list and loads values. The time controls show minutes, while schemes
 * store seconds (divided or multiplied by 60). Save checks the name and the timeouts, then calls
 * Create or Write; Back and a successful save go to MainPage or PwrSchemeMgmtXP depending on
 * IsFromMainPage. Callers set these properties before the template is applied, because it reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using VelneTro.MiniWindow;
using PMHelperXP;
using PMHelperCommon;
using VelneTro.Properties;

namespace VelneTro
{
    public partial class PwrSchemeEditXP : Page
    {
        /// <summary>
        /// -1 means no scheme, and SchemeId is checked before TemplateId wherever both matter.
        /// </summary>
        int schemeId = -1;
        int templateId = -1;
        /// <summary>
        /// Picks where NavigateToPreviousPage goes: MainPage when true, the scheme list otherwise.
        /// </summary>
        private bool isFromMainPage;

        public bool IsFromMainPage
        {
            get { return isFromMainPage; }
            set { isFromMainPage = value; }
        }

        public int SchemeId
        {
            get { return schemeId; }
            set { schemeId = value; }
        }

        public int TemplateId
        {
            get { return templateId; }
            set { templateId = value; }
        }

        public PwrSchemeEditXP()
        {
            InitializeComponent();
            // Gives the name box the first focus.
            DependencyObject dpObj = FocusManager.GetFocusScope(this);
            FocusManager.SetFocusedElement(dpObj, txtSchemeName);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The keys are cast to PowerEnum.Process_Throttle when saving.
            Dictionary<int, string> source = new Dictionary<int, string>();
            source.Add(3, "自适应");
            source.Add(0, "最高性能");
            source.Add(2, "最节能");

            rbtnProcessorState.DataSource = source;
            rbtnProcessorState.DataBind();
            // 3 is the default, replaced below when a loaded scheme has system data.
            rbtnProcessorState.SelectedValue = 3;

            // With a template, the name is cleared and enabled so the copy must get its own name,
            // and the button caption is not changed to the edit text.
            if (schemeId >= 0)
            {
                LoadSchemeProperties(schemeId);
                btnSave.Content = "保存";
            }
            else if (templateId >= 0)
            {
                LoadSchemeProperties(templateId);
                txtSchemeName.Text = "";
                txtSchemeName.IsEnabled = true;
            }
            // This runs after loading, so a non-admin keeps both buttons disabled even when
            // LoadSchemeProperties enabled Reset.
            if (!Common.IsAdmin())
            {
                btnReset.IsEnabled = false;
                btnSave.IsEnabled = false;
            }
        }

        private void LoadSchemeProperties(int id)
        {
            CyviVioScheme scheme = new CyviVioScheme(id);
            // A negative SchemeId means the scheme was not found, and the form keeps its defaults.
            if (scheme.SchemeId < 0) return;

            if (scheme.InternalScheme != null)
            {
                txtSchemeName.Text = scheme.InternalScheme.SchemeName;
                // Converts stored seconds to the minutes shown, e.g. 600 becomes 10.
                timeDisplayOff.TimeValue = scheme.InternalScheme.DisplayTimeout / 60;
                timeDiskOff.TimeValue = scheme.InternalScheme.DiskTimeout / 60;
                timeStandby.TimeValue = scheme.InternalScheme.StandbyTimeout / 60;
                timeHibernate.TimeValue = scheme.InternalScheme.HibernateTimeout / 60;
                // The password box stays unchecked when there is no extended data.
                cbxRequirePassword.IsChecked = scheme.ExtendedScheme != null && scheme.ExtendedScheme.WakeupPasswordRequired;
                rbtnProcessorState.SelectedValue = (int)scheme.InternalScheme.ProcessorState;
            }
            if (scheme.ExtendedScheme != null)
            {
                // Predefined schemes keep their names locked, and Reset is enabled only when
                // editing such a scheme, not when copying it as a template.
                if (scheme.ExtendedScheme.IsPreDefined)
                {
                    txtSchemeName.IsEnabled = false;
                    if (schemeId >= 0) btnReset.IsEnabled = true;
                }
                else
                    txtSchemeName.IsEnabled = true;
            }
        }
        #region Title
        private void topbar1_WindowClose(object sender, EventArgs e)
        {
            // Leaving after confirming discards unsaved changes. The dialog is owned by the
            // NavigationWindow hosting the page.
            NotifyConfirm confirm = new NotifyConfirm(Properties.Resources.Confirm_CancelEditScheme);
            NavigationWindow win = (NavigationWindow)this.Parent;
            confirm.Owner = win;
            confirm.ShowInTaskbar = false;
            if (confirm.ShowDialog() == true)
            {
                PageCommonAction.NavigateToMainWindow(this);
            }
        }

        #endregion
        #region button click
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Reset goes ahead only for an existing scheme flagged as predefined.
            if (schemeId <= -1) return;
            CyviVioScheme scheme = new CyviVioScheme(schemeId);
            if (scheme.SchemeId < 0) return;
            if (!scheme.ExtendedScheme.IsPreDefined) return;

            // The stored defaults come from the configuration package, and a negative SchemeId
            // means none was found.
            PackageDataPredefinedScheme predefined = ConfigrationCommonAction.GetPreDefinedScheme(schemeId);
            if (predefined.SchemeId < 0) return;

            scheme.InternalScheme.DisplayTimeout = predefined.DisplayOffTime;
            scheme.InternalScheme.DiskTimeout = predefined.DiskOffTime;
            scheme.InternalScheme.StandbyTimeout = predefined.StandByTime;
            // Hibernation is on only when the predefined hibernate time is above zero.
            scheme.InternalScheme.HibernateEnabled = (predefined.HibernateTime > 0);
            scheme.InternalScheme.ProcessorState = predefined.ProcessorState;
            scheme.InternalScheme.HibernateTimeout = predefined.HibernateTime;
            scheme.ExtendedScheme.WakeupPasswordRequired = predefined.RequirePassword;
            scheme.ExtendedScheme.IsPreDefined = true;

            // On success it goes to the main window, not through NavigateToPreviousPage.
            if (scheme.Write())
            {
                PageCommonAction.Alert(this, Properties.Resources.Msg_ResetSucc);
                PageCommonAction.NavigateToMainWindow(this);
            }
            else
            {
                PageCommonAction.Alert(this, "操作失败.");
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //验证名称是否为空
            if (txtSchemeName.Text.Trim() == "")
            {
                PageCommonAction.Alert(this, Properties.Resources.Alert_SchemeNameReq);
                DependencyObject dpObj = FocusManager.GetFocusScope(this);
                FocusManager.SetFocusedElement(dpObj, txtSchemeName);
                return;
            }
            //验证时间正确性
            if (timeHibernate.TimeValue > 0 && timeStandby.TimeValue >= timeHibernate.TimeValue)
            {
                PageCommonAction.Alert(this, "系统休眠时间必须大于待机时间.");
                return;
            }

            if (schemeId < 0)//如果该方案时新建的
            {
                CyviVioSchemeAction action = new CyviVioSchemeAction();
                // Names are trimmed and compared case-sensitively against every existing scheme
                // name.
                if (action.SchemeDictionary.ContainsValue(txtSchemeName.Text.Trim()))
                {
                    PageCommonAction.Alert(this, Properties.Resources.Alert_SchemeNameExist);
                    return;
                }

                CyviVioScheme cyvivioScheme = new CyviVioScheme();
                cyvivioScheme.ExtendedScheme = new PackageScheme();
                cyvivioScheme.SchemeId = 0;
                cyvivioScheme.InternalScheme = new SystemScheme();
                cyvivioScheme.InternalScheme.SchemeName = txtSchemeName.Text.Trim();
                // Minutes become seconds, e.g. 15 becomes 900.
                cyvivioScheme.InternalScheme.DisplayTimeout = timeDisplayOff.TimeValue * 60;
                cyvivioScheme.InternalScheme.DiskTimeout = timeDiskOff.TimeValue * 60;
                cyvivioScheme.InternalScheme.StandbyTimeout = timeStandby.TimeValue * 60;
                cyvivioScheme.InternalScheme.HibernateEnabled = (timeHibernate.TimeValue > 0);
                cyvivioScheme.InternalScheme.HibernateTimeout = timeHibernate.TimeValue * 60;
                cyvivioScheme.ExtendedScheme.WakeupPasswordRequired = cbxRequirePassword.IsChecked.Value;
                cyvivioScheme.InternalScheme.ProcessorState = (PowerEnum.Process_Throttle)rbtnProcessorState.SelectedValue;

                // Only the icons come from the template. The timeouts come from the form, which
                // was pre-filled from the template.
                if (templateId >= 0)
                {
                    CyviVioScheme templateScheme = new CyviVioScheme(templateId);
                    if (templateScheme.SchemeId >= 0)
                    {
                        cyvivioScheme.ExtendedScheme.SchemeIconNormal_None = templateScheme.ExtendedScheme.SchemeIconNormal_None;
                        cyvivioScheme.ExtendedScheme.SchemeIconNormal_Mover = templateScheme.ExtendedScheme.SchemeIconNormal_Mover;
                        cyvivioScheme.ExtendedScheme.SchemeIconNormal_Mdown = templateScheme.ExtendedScheme.SchemeIconNormal_Mdown;
                        cyvivioScheme.ExtendedScheme.SchemeIconActive_None = templateScheme.ExtendedScheme.SchemeIconActive_None;
                        cyvivioScheme.ExtendedScheme.SchemeIconActive_Mover = templateScheme.ExtendedScheme.SchemeIconActive_Mover;
                        cyvivioScheme.ExtendedScheme.SchemeIconActive_Mdown = templateScheme.ExtendedScheme.SchemeIconActive_Mdown;
                        cyvivioScheme.ExtendedScheme.TrayIconNormal = templateScheme.ExtendedScheme.TrayIconNormal;
                        cyvivioScheme.ExtendedScheme.TrayIconActive = templateScheme.ExtendedScheme.TrayIconActive;
                    }
                }
                // If Create fails, an alert is shown and the page stays open.
                if (cyvivioScheme.Create())
                {
                    NavigateToPreviousPage();
                }
                else
                {
                    PageCommonAction.Alert(this, "创建方案失败.");
                }
            }
            else//如果是编辑已有方案
            {
                CyviVioSchemeAction action = new CyviVioSchemeAction();
                Dictionary<uint, string> dic = action.SchemeDictionary;
                // The edited scheme's own id is removed so that keeping its current name is not a
                // conflict.
                dic.Remove((uint)schemeId);
                if (dic.ContainsValue(txtSchemeName.Text.Trim()))
                {
                    PageCommonAction.Alert(this, Properties.Resources.Alert_SchemeNameExist);
                    return;
                }
                CyviVioScheme scheme = new CyviVioScheme(schemeId);
              
                
                scheme.InternalScheme.SchemeName = txtSchemeName.Text.Trim();
                scheme.InternalScheme.DisplayTimeout = timeDisplayOff.TimeValue * 60;
                scheme.InternalScheme.DiskTimeout = timeDiskOff.TimeValue * 60;
                scheme.InternalScheme.StandbyTimeout = timeStandby.TimeValue * 60;
                scheme.InternalScheme.HibernateEnabled = (timeHibernate.TimeValue > 0);
                scheme.InternalScheme.HibernateTimeout = timeHibernate.TimeValue * 60;
                if (scheme.ExtendedScheme == null)//该方案时直接修改系统原有方案，比如平衡电源、始终开
                {
                    // A system scheme with no extended data gets a new record, so the wake-up
                    // password flag can be saved.
                    scheme.ExtendedScheme = new PackageScheme();
                }
                scheme.ExtendedScheme.WakeupPasswordRequired = cbxRequirePassword.IsChecked.Value;

                scheme.InternalScheme.ProcessorState = (PowerEnum.Process_Throttle)rbtnProcessorState.SelectedValue;
                
                // An extended record with a negative id takes the scheme's id, so the two are
                // linked when written.
                if (scheme.ExtendedScheme.SchemeId < 0)
                {
                    scheme.ExtendedScheme.SchemeId = scheme.SchemeId;
                }

                if (scheme.Write())
                {
                    NavigateToPreviousPage();
                }
                else
                {
                    PageCommonAction.Alert(this, "编辑方案失败.");
                }
            }
        }

        private void btnBackButton_Click(object sender, RoutedEventArgs e)
        {
            NavigateToPreviousPage();
        }
        #endregion

        /// <summary>
        /// Each call navigates to a new instance of the target page.
        /// </summary>
        private void NavigateToPreviousPage()
        {
            if (this.IsFromMainPage)
            {
                MainPage page = new MainPage();
                NavigationService.Navigate(page);
            }
            else
            {
                PwrSchemeMgmtXP page = new PwrSchemeMgmtXP();
                NavigationService.Navigate(page);
            }
        }
    }
}
