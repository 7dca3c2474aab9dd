using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using PMHelperXP;

namespace VelneTro
{
    /// <summary>
    /// PwrSchemeMgmtXp.xaml 的交互逻辑: PwrSchemeMgmt's jobs for the XP schemes, which are keyed by
    /// index.
    /// </summary>
    public partial class PwrSchemeMgmtXP : Page
    {
        protected ObservableCollection<CyviVioScheme> schemeList = new ObservableCollection<CyviVioScheme>();

        public PwrSchemeMgmtXP()
        {
            InitializeComponent();
            listScheme.ItemsSource = schemeList;
        }

        private void LoadSchemeList()
        {
            schemeList.Clear();
            CyviVioSchemeAction action = new CyviVioSchemeAction();
            foreach (UInt32 id in action.SchemeDictionary.Keys)
            {
                CyviVioScheme temp = new CyviVioScheme((int)id);
                // Schemes that cannot be read are left out of the list.
                if (temp.SchemeId >= 0)
                {
                    schemeList.Add(temp);
                }
            }
        }

        /// <summary>
        /// The predefined schemes are applied in full only the first time, while the user's
        /// package does not exist yet; later only their names, icons and flags are restored.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ConfigrationCommonAction.ApplyPredefinedScheme(!ConfigurationDataPackage.IsUserPackageExist());
        }

        /// <summary>
        /// Runs after OnApplyTemplate, so the list shows the applied schemes.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshCurrentPage();
        }

        public void RefreshCurrentPage()
        {
            CyviVioScheme currentScheme = new CyviVioScheme();
            currentScheme.ReadCurrent();
            currentPercent.Percent = currentScheme.ExtendedScheme.PwrSavingEffect;
            txtPercent.Text = currentScheme.ExtendedScheme.PwrSavingEffect.ToString() + "%";

            LoadSchemeList();
            WinHost host = PageCommonAction.GetHostWindow();
            if (host != null)
            {
                host.ReloadNotifyMenu();
            }
            btnActivate.IsEnabled = false;
            btnEdit.IsEnabled = false;
            btnDelete.IsEnabled = false;
        }

        private void topbar1_WindowClose(object sender, EventArgs e)
        {
            PageCommonAction.HideMainWindow(this);
        }

        //编辑方案信息
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            CyviVioScheme scheme = listScheme.SelectedItem as CyviVioScheme;
            if (scheme == null)
            {
                return;
            }

            PwrSchemeEditXP edit = new PwrSchemeEditXP();
            edit.IsFromMainPage = false;
            edit.SchemeId = scheme.SchemeId;
            this.NavigationService.Navigate(edit);
        }

        //删除方案
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // At least one scheme must always remain.
            if (schemeList.Count <= 1)
            {
                PageCommonAction.Alert(this, Properties.Resources.Alert_DeleteTheOnlyScheme);
                return;
            }

            CyviVioScheme selected = listScheme.SelectedItem as CyviVioScheme;
            if (selected == null)
            {
                return;
            }

            // Read again, so the checks see the scheme as it is now.
            CyviVioScheme scheme = new CyviVioScheme(selected.SchemeId);
            if (scheme.IsActive)
            {
                PageCommonAction.Alert(this, Properties.Resources.Alert_DeleteCurrentScheme);
                return;
            }

            if (scheme.ExtendedScheme.IsPreDefined)
            {
                PageCommonAction.Alert(this, Properties.Resources.Alert_DeletePredefinedScheme);
                return;
            }

            if (PageCommonAction.Confirm(this, Properties.Resources.Confirm_DeleteScheme))
            {
                // A plan that switches to this scheme asks once more; declining cancels the delete.
                PMHelperPlan.CyviVioPlanAction planAction = new PMHelperPlan.CyviVioPlanAction();
                if (planAction.IsPwrSchemeOccupied(scheme.SchemeId) &&
                    !PageCommonAction.Confirm(this, Properties.Resources.Confirm_DeleteSchemeRTPlan))
                {
                    return;
                }

                if (scheme.Delete())
                {
                    RefreshCurrentPage();
                }
            }
        }

        //创建方案
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            PwrSchemeEditXP edit = new PwrSchemeEditXP();
            edit.IsFromMainPage = false;

            // The new scheme is based on the selected scheme, or on the current one when nothing is
            // selected.
            CyviVioScheme selected = listScheme.SelectedItem as CyviVioScheme;
            if (selected != null)
            {
                edit.TemplateId = selected.SchemeId;
            }
            else
            {
                edit.TemplateId = (int)CommonSystemScheme.GetCurrentSchemeId();
            }

            this.NavigationService.Navigate(edit);
        }

        //激活方案
        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            CyviVioScheme selected = listScheme.SelectedItem as CyviVioScheme;
            if (selected == null)
            {
                return;
            }

            if (PageCommonAction.Confirm(this, Properties.Resources.Confirm_ActivateScheme))
            {
                if (CyviVioSchemeAction.AlternateCurrentScheme(selected.SchemeId))
                {
                    // The window reloads its scheme and the tray's; the list then marks the new one.
                    PageHolder main = (PageHolder)(Window.GetWindow(this));
                    main.ReloadCurrentScheme();
                    RefreshCurrentPage();
                }
            }
        }

        private void listScheme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CyviVioScheme scheme = listScheme.SelectedItem as CyviVioScheme;
            if (scheme == null)
            {
                return;
            }

            // Activate is offered only for an inactive scheme, and Delete only for a
            // non-predefined one.
            btnActivate.IsEnabled = !scheme.IsActive;
            btnEdit.IsEnabled = true;
            btnDelete.IsEnabled = !scheme.ExtendedScheme.IsPreDefined;
        }

        private void btnPwrPlan_Click(object sender, RoutedEventArgs e)
        {
            PwrPlanMgmt planMgmt = new PwrPlanMgmt();
            this.NavigationService.Navigate(planMgmt);
        }
    }
}
