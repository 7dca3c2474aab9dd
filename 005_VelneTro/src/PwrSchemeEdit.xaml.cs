/*
 * Edits one power scheme on a page. It can open an existing scheme (SchemeId), start a new scheme
 * from a template (TemplateId), or start an empty new scheme. OnApplyTemplate reads the two ids
 * and fills the controls through LoadSchemeProperties. Stored timeouts are divided by 60 for the
 * time controls and multiplied by 60 again on save. Save checks the inputs, then either creates a
 * scheme or rewrites the existing one. Reset puts a predefined scheme back to the values from
 * ConfigrationCommonAction.GetPreDefinedScheme.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Interop;

using PMHelperVista;
using PMHelperCommon;

namespace VelneTro
{
    public partial class PwrSchemeEdit : Page
    {
        /// <summary>
        /// When non-empty, the page edits this stored scheme. Save then takes the modify path, and
        /// Reset is allowed to act. Set it before the template is applied, because only
        /// OnApplyTemplate reads it for loading.
        /// </summary>
        private Guid schemeId = Guid.Empty;
        /// <summary>
        /// Used only while schemeId is empty. It prefills the controls and supplies the icons
        /// copied into the newly created scheme.
        /// </summary>
        private Guid templateId = Guid.Empty;
        private bool isFromMainPage;
        public bool IsFromMainPage
        {
            get { return isFromMainPage; }
            set { isFromMainPage = value; }
        }

        public Guid SchemeId
        {
            get { return schemeId; }
            set { schemeId = value; }
        }

        public Guid TemplateId
        {
            get { return templateId; }
            set { templateId = value; }
        }

		/// <summary>
		/// Puts keyboard focus on the name box inside the page's own focus scope, so typing starts
		/// there.
		/// </summary>
		public PwrSchemeEdit()
		{
			this.InitializeComponent();

            System.Windows.Input.FocusManager.SetFocusedElement(
                System.Windows.Input.FocusManager.GetFocusScope(this),
                txtSchemeName);
		}

        /// <summary>
        /// schemeId wins over templateId. If both are set, the existing scheme is loaded, the
        /// template is ignored here, and Save also modifies rather than creates. The button caption
        /// is replaced only in the edit case.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (schemeId != Guid.Empty)
            {
                LoadSchemeProperties(schemeId);
                btnSave.Content = "保存";
            }
            else if (templateId != Guid.Empty)
            {
                // A template's name is cleared and unlocked so the copy needs its own name. Save
                // rejects an empty one.
                LoadSchemeProperties(templateId);
                this.txtSchemeName.IsEnabled = true;
                this.txtSchemeName.Text = "";
            }
            // The password option is disabled only when both Common.IsUACEanble() and
            // Common.IsAdmin() return false.
            if (!Common.IsUACEanble() && !Common.IsAdmin())
            {
                cbxRequirePassword.IsEnabled = false;
            }
        }

        /// <summary>
        /// Looks the scheme up by id. An empty SchemeId means no match, and the controls are left
        /// untouched. Each of the two parts is applied only if present. For example, a stored
        /// DisplayTimeout of 600 shows as 10.
        /// </summary>
        private void LoadSchemeProperties(Guid id)
        {
            PMHelperVista.CyviVioScheme objScheme = new PMHelperVista.CyviVioScheme(id);
            if (objScheme.SchemeId == Guid.Empty)
            {
                return;
            }
            if (objScheme.InternalScheme != null)
            {
                this.txtSchemeName.Text = objScheme.InternalScheme.SchemeName;
                this.timeDisplayOff.TimeValue = objScheme.InternalScheme.DisplayTimeout / 60;
                this.timeDiskOff.TimeValue = objScheme.InternalScheme.DiskTimeout / 60;
                this.timeStandby.TimeValue = objScheme.InternalScheme.StandbyTimeout / 60;
                this.timeHibernate.TimeValue = objScheme.InternalScheme.HibernateTimeout / 60;
                this.cbxRequirePassword.IsChecked = objScheme.InternalScheme.WakeupPasswordRequire;
                this.processorMax.Value = objScheme.InternalScheme.ProcessorMax;
                this.processorMin.Value = objScheme.InternalScheme.ProcessorMin;
            }
            if (objScheme.ExtendedScheme != null)
            {
                this.timeMonitorIdle.TimeValue = objScheme.ExtendedScheme.MonitorIdleTime / 60;
                this.brightNomal.BrightnessValue = objScheme.ExtendedScheme.BrightnessNomal;
                this.brightIdle.BrightnessValue = objScheme.ExtendedScheme.BrightnessIdle;
                // Predefined schemes keep their name locked. Reset is enabled only when the scheme
                // is being edited, not when it is merely a template.
                if (objScheme.ExtendedScheme.IsPreDefined)
                {
                    this.txtSchemeName.IsEnabled = false;
                    if (schemeId != Guid.Empty)
                    {
                        btnReset.IsEnabled = true;
                    }
                }
                else
                {
                    this.txtSchemeName.IsEnabled = true;
                }
            }
        }

        #region events ========================================================
        /// <summary>
        /// Asks for confirmation before leaving. Only an explicit true result navigates away; false
        /// or null keeps the page. The cast requires the page's direct parent to be a
        /// NavigationWindow.
        /// </summary>
        private void topbar1_WindowClose(object sender, EventArgs e)
        {
            MiniWindow.NotifyConfirm confirm = new VelneTro.MiniWindow.NotifyConfirm(Properties.Resources.Confirm_CancelEditScheme);
            NavigationWindow window = (NavigationWindow)this.Parent;
            confirm.Owner = window;
            confirm.ShowInTaskbar = false;
            bool? result = confirm.ShowDialog();
            if (result.HasValue && result.Value == true)
            {
                 PageCommonAction.NavigateToMainWindow(this);
            }
        }

        /// <summary>
        /// Leaves without confirmation, discarding any unsaved edits.
        /// </summary>
        private void btnBackButton_Click(object sender, RoutedEventArgs e)
        {
            PageCommonAction.NavigateToMainWindow(this);
        }

        /// <summary>
        /// The checks run in a fixed order, and the first failure alerts and returns before
        /// anything is stored. Only an empty name also moves focus back to the name box.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(this.txtSchemeName.Text.Trim()))
            {
                PageCommonAction.Alert(this, Properties.Resources.Alert_SchemeNameReq);

                System.Windows.Input.FocusManager.SetFocusedElement(
                    System.Windows.Input.FocusManager.GetFocusScope(this),
                    txtSchemeName);

                return;
            }
            // Equal brightness values are accepted; only an idle value above normal is rejected.
            if (brightNomal.BrightnessValue < brightIdle.BrightnessValue)
            {
                PageCommonAction.Alert(this, Properties.Resources.Alert_BrightnessLargerThanNormal);
                return;
            }
            // A hibernate value of 0 skips this check. Standby 30 with hibernate 30 is rejected,
            // while standby 30 with hibernate 0 passes.
            if (timeHibernate.TimeValue > 0 && timeStandby.TimeValue >= timeHibernate.TimeValue)
            {
                PageCommonAction.Alert(this, "系统休眠时间必须大于睡眠时间.");
                return;
            }
            // Equal minimum and maximum are accepted.
            if (processorMax.Value < processorMin.Value)
            {
                PageCommonAction.Alert(this, "CPU最大频率不能小于最小频率.");
                return;
            }
            if (schemeId == Guid.Empty)
            {
                PMHelperVista.CyviVioSchemeAction objAction = new CyviVioSchemeAction();
                // Names are compared with the dictionary's default string equality after trimming,
                // so the check is case-sensitive: an existing "Office" does not block "office".
                if (objAction.SchemeDictionary.ContainsValue(this.txtSchemeName.Text.Trim()))
                {
                    PageCommonAction.Alert(this, Properties.Resources.Alert_SchemeNameExist);
                    return;
                }
                PMHelperVista.CyviVioScheme newScheme = new PMHelperVista.CyviVioScheme();
                newScheme.ExtendedScheme = new PMHelperVista.PackageScheme();
                newScheme.ExtendedScheme.BrightnessNomal = brightNomal.BrightnessValue;
                newScheme.ExtendedScheme.BrightnessIdle = brightIdle.BrightnessValue;
                newScheme.ExtendedScheme.MonitorIdleTime = timeMonitorIdle.TimeValue * 60;

                newScheme.InternalScheme = new PMHelperVista.SystemScheme();
                newScheme.InternalScheme.SchemeName = this.txtSchemeName.Text.Trim();
                newScheme.InternalScheme.DisplayTimeout = timeDisplayOff.TimeValue * 60;
                newScheme.InternalScheme.DiskTimeout = timeDiskOff.TimeValue * 60;
                newScheme.InternalScheme.StandbyTimeout = timeStandby.TimeValue * 60;
                newScheme.InternalScheme.HibernateTimeout = timeHibernate.TimeValue * 60;
                newScheme.InternalScheme.WakeupPasswordRequire = cbxRequirePassword.IsChecked.Value;
                newScheme.InternalScheme.ProcessorMax = (int)processorMax.Value;
                newScheme.InternalScheme.ProcessorMin = (int)processorMin.Value;
                // Icons are copied only if the template id still resolves. Otherwise the new
                // scheme keeps the icon values of a fresh PackageScheme.
                if (templateId != Guid.Empty)
                {
                    CyviVioScheme objTemplate = new CyviVioScheme(templateId);
                    if (objTemplate.SchemeId != Guid.Empty)
                    {
                        newScheme.ExtendedScheme.SchemeIconNormal_None = objTemplate.ExtendedScheme.SchemeIconNormal_None;
                        newScheme.ExtendedScheme.SchemeIconNormal_Mover = objTemplate.ExtendedScheme.SchemeIconNormal_Mover;
                        newScheme.ExtendedScheme.SchemeIconNormal_Mdown = objTemplate.ExtendedScheme.SchemeIconNormal_Mdown;
                        newScheme.ExtendedScheme.SchemeIconActive_None = objTemplate.ExtendedScheme.SchemeIconActive_None;
                        newScheme.ExtendedScheme.SchemeIconActive_Mover = objTemplate.ExtendedScheme.SchemeIconActive_Mover;
                        newScheme.ExtendedScheme.SchemeIconActive_Mdown = objTemplate.ExtendedScheme.SchemeIconActive_Mdown;
                        newScheme.ExtendedScheme.TrayIconNormal = objTemplate.ExtendedScheme.TrayIconNormal;
                        newScheme.ExtendedScheme.TrayIconActive = objTemplate.ExtendedScheme.TrayIconActive;
                    }
                }
                // On failure the page stays open with the user's input, so Save can be tried
                // again.
                if (newScheme.Create())
                {
                    PageCommonAction.NavigateToMainWindow(this);
                }
                else
                {
                    PageCommonAction.Alert(this, "创建方案失败.");
                }
                return;
            }

            //Modify scheme
            PMHelperVista.CyviVioSchemeAction action = new PMHelperVista.CyviVioSchemeAction();
            // The scheme's own entry is removed before the duplicate check, so keeping the current
            // name is not reported as a clash.
            var dic = action.SchemeDictionary;
            dic.Remove(schemeId);
            if(dic.ContainsValue(txtSchemeName.Text.Trim()))
            {
                 PageCommonAction.Alert(this, Properties.Resources.Alert_SchemeNameExist);
                 return;
            }

            // The scheme is reloaded from storage. Only the fields set below are overwritten; any
            // other stored settings are written back as loaded.
            PMHelperVista.CyviVioScheme objScheme = new PMHelperVista.CyviVioScheme(schemeId);
            objScheme.InternalScheme.SchemeName = this.txtSchemeName.Text.Trim();
            objScheme.InternalScheme.DisplayTimeout = timeDisplayOff.TimeValue * 60;
            objScheme.InternalScheme.DiskTimeout = timeDiskOff.TimeValue * 60;
            objScheme.InternalScheme.StandbyTimeout = timeStandby.TimeValue * 60;
            objScheme.InternalScheme.HibernateTimeout = timeHibernate.TimeValue * 60;
            objScheme.InternalScheme.WakeupPasswordRequire = cbxRequirePassword.IsChecked.Value;
            objScheme.InternalScheme.ProcessorMax = (int)processorMax.Value;
            objScheme.InternalScheme.ProcessorMin = (int)processorMin.Value;

            //force if not exist
            if (objScheme.ExtendedScheme == null)
            {
                objScheme.ExtendedScheme = new PMHelperVista.PackageScheme();
            }
            // An extended part without an id, such as one just created above, takes the scheme's
            // own id so it is written for this scheme.
            if (objScheme.ExtendedScheme.SchemeId == Guid.Empty)
            {
                objScheme.ExtendedScheme.SchemeId = objScheme.SchemeId;
            }
            objScheme.ExtendedScheme.BrightnessNomal = brightNomal.BrightnessValue;
            objScheme.ExtendedScheme.BrightnessIdle = brightIdle.BrightnessValue;
            objScheme.ExtendedScheme.MonitorIdleTime = timeMonitorIdle.TimeValue * 60;

            // If the edited scheme is active, the host window reloads the current scheme. The cast
            // assumes that window is a PageHolder.
            if (objScheme.Write())
            {
                if (objScheme.IsActive)
                {
                    PageHolder main = (PageHolder)(Window.GetWindow(this));
                    main.ReloadCurrentScheme();
                }
                PageCommonAction.NavigateToMainWindow(this);
            }
            else
            {
                 PageCommonAction.Alert(this, "编辑方案失败.");
            }
        }

        /// <summary>
        /// Each guard below returns silently with no message. This covers no scheme id, a scheme
        /// that no longer resolves, a scheme that is not predefined, and predefined data that
        /// cannot be found.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            if (schemeId == Guid.Empty)
            {
                return;
            }
            PMHelperVista.CyviVioScheme objScheme = new PMHelperVista.CyviVioScheme(schemeId);
            if (objScheme.SchemeId == Guid.Empty)
            {
                return;
            }
            if (!objScheme.ExtendedScheme.IsPreDefined)
            {
                return;
            }
            // The predefined values are written straight to the scheme without multiplying by 60,
            // unlike Save, so they are taken to be in stored units already.
            PackageDataPredefinedScheme preScheme = ConfigrationCommonAction.GetPreDefinedScheme(schemeId);
            if (preScheme.SchemeId == Guid.Empty)
            {
                return;
            }

            PMHelperVista.CyviVioScheme resetScheme = new CyviVioScheme(schemeId);
            resetScheme.InternalScheme.DisplayTimeout = preScheme.DisplayOffTime;
            resetScheme.InternalScheme.DiskTimeout = preScheme.DiskOffTime;
            resetScheme.InternalScheme.StandbyTimeout = preScheme.StandByTime;
            resetScheme.InternalScheme.HibernateTimeout = preScheme.HibernateTime;
            resetScheme.InternalScheme.WakeupPasswordRequire = preScheme.RequirePassword;
            resetScheme.InternalScheme.ProcessorMax = preScheme.ProcessorMax;
            resetScheme.InternalScheme.ProcessorMin = preScheme.ProcessorMin;

            // The extended part is updated only if present, and it is marked predefined again.
            if (resetScheme.ExtendedScheme != null)
            {
                resetScheme.ExtendedScheme.IsPreDefined = true;
                resetScheme.ExtendedScheme.BrightnessNomal = preScheme.BrightnessNomal;
                resetScheme.ExtendedScheme.BrightnessIdle = preScheme.BrightnessIdle;
                resetScheme.ExtendedScheme.MonitorIdleTime = preScheme.MonitorIdleTime;
            }

            if (resetScheme.Write())
            {
                if (resetScheme.IsActive)
                {
                    PageHolder main = (PageHolder)(Window.GetWindow(this));
                    main.ReloadCurrentScheme();
                }
                // The success message is shown before navigating back to the main window.
                PageCommonAction.Alert(this, Properties.Resources.Msg_ResetSucc);
                PageCommonAction.NavigateToMainWindow(this);
            }
            else
            {
                PageCommonAction.Alert(this, "操作失败.");
            }
        }
        #endregion events =====================================================

    }
}
