/*
 * Shows the saved power schemes as a paged, horizontally sliding list and lets the user activate,
 * create, edit or delete them. The constructor loads schemes into schemeList and binds it to
 * listScheme, with predefined schemes sorted first and grouped. The Loaded event and
 * RefreshCurrentPage rebuild that same collection, and OnRender and ReloadPageProperties recompute
 * paging from the bound item count. The paging buttons slide the item panel by animating the
 * shared translate transform, and selection handlers switch the action buttons on or off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using VelneTro.ResourceDict;

namespace VelneTro
{
    /// <summary>
    /// PwrSchemeMgmt.xaml 的交互逻辑
    /// </summary>
    public partial class PwrSchemeMgmt : Page
    {
        /// <summary>
        /// The list's data source; it is cleared and refilled in place, so the binding set in the
        /// constructor stays valid and the view updates.
        /// </summary>
        protected ObservableCollection<ViewerSchemeVista> schemeList = new ObservableCollection<ViewerSchemeVista>();
        /// <summary>
        /// Shared by pagePrev_Click and pageNext_Click; its X is the panel's horizontal offset, 0
        /// on page 1 and negative past it.
        /// </summary>
        TranslateTransform translate = new TranslateTransform(0, 0);
        /// <summary>
        /// Set by the items panel's Initialized and Loaded handlers; both paging handlers assign
        /// their transform to it.
        /// </summary>
        private WrapPanel _aniPanel;
        private int _pageCount;
        /// <summary>
        /// One page holds _paegSize items of _itemWidth each: 4 × 142 = 568.
        /// </summary>
        private double _pageWidth = 568;
        private int _paegSize = 4;
        private int _currentPage = 1;
        private double _itemWidth = 142;
        private double _panelWidth;
        private Duration duration;

        public PwrSchemeMgmt()
        {
            // Runs before InitializeComponent, so the collection is already filled when it is
            // bound below.
            LoadSchemeList();
            InitializeComponent();
            PropertyGroupDescription groupDescription = new PropertyGroupDescription();
            groupDescription.PropertyName = "IsPredefined";
            // Descending on a boolean puts true first, so predefined schemes sort ahead of
            // user-created ones.
            listScheme.Items.SortDescriptions.Add(
                new System.ComponentModel.SortDescription("IsPredefined", System.ComponentModel.ListSortDirection.Descending));
            listScheme.Items.GroupDescriptions.Add(groupDescription);
            listScheme.ItemsSource = schemeList;
            // The list is reloaded each time the page is shown, after OnApplyTemplate.
            this.Loaded += delegate { RefreshCurrentPage(); };
        }

        private void LoadSchemeList()
        {
            // Clearing first keeps repeated loads from duplicating items.
            schemeList.Clear();
            PMHelperVista.CyviVioSchemeAction action = new PMHelperVista.CyviVioSchemeAction();
            foreach (Guid id in action.SchemeDictionary.Keys)
            {
                ViewerSchemeVista temp = new ViewerSchemeVista(id);
                // Entries whose viewer ends up with an empty id are left out of the list.
                if (temp.SchemeId != Guid.Empty)
                {
                    schemeList.Add(temp);
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Any exception from applying the predefined scheme is swallowed so the page still
            // shows.
            try
            {
                PMHelperVista.ConfigrationCommonAction.ApplyPredefinedScheme();
            }
            catch 
            { 
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // This runs on every render. The page count comes from the items currently shown.
            ReloadPageProperties();

            // This is the value both paging animations use: 500 ms.
            duration = new Duration(TimeSpan.FromMilliseconds(500));
            if (schemeList.Count < 6) {
                btnCreate.IsEnabled = true;
            }
        }

        private void ReloadPageProperties()
        {
            // Ceiling division: 5 items gives 5 / 4 = 1 plus 1 for the remainder, so 2 pages; 8
            // items give exactly 2.
            _pageCount = listScheme.Items.Count / _paegSize + (listScheme.Items.Count % _paegSize > 0 ? 1 : 0);
            // Full strip width, e.g. 5 × 142 = 710; pageNext_Click uses it to stop the last slide
            // at the strip's end.
            _panelWidth = listScheme.Items.Count * _itemWidth;

            EnablePageNavigation();

            //重新加载菜单，使设置页面的菜单在切换到其他方案时显示正确的选中状态。
            WinHost host = PageCommonAction.GetHostWindow();
            if (host != null)
            {
                host.ReloadNotifyMenu();
            }
        }

        private void topbar1_WindowClose(object sender, EventArgs e)
        {
            PageCommonAction.HideMainWindow(this);
        }

        //编辑方案信息
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            ViewerSchemeVista viewScheme = listScheme.SelectedItem as ViewerSchemeVista;
            if (viewScheme == null)
            {
                return;
            }

            ViewerSchemeVista activeScheme = GetActiveScheme();

            // Only the selected scheme's id is passed on; the editor page opens for it.
            PMHelperVista.CyviVioScheme scheme = new PMHelperVista.CyviVioScheme(viewScheme.SchemeId);
            PwrSchemeEdit edit = new PwrSchemeEdit();
            edit.IsFromMainPage = false;
            edit.SchemeId = scheme.SchemeId;
            this.NavigationService.Navigate(edit);
        }

        //删除方案
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Checked before the selection so deleting is refused whenever one or no scheme
            // remains.
            if (schemeList.Count <= 1)
            {
                PageCommonAction.Alert(this, Properties.Resources.Alert_DeleteTheOnlyScheme);
                return;
            }

            ViewerSchemeVista viewScheme = listScheme.SelectedItem as ViewerSchemeVista;
            if (viewScheme == null)
            {
                return;
            }

            ViewerSchemeVista activeScheme = GetActiveScheme();

            PMHelperVista.CyviVioScheme scheme = new PMHelperVista.CyviVioScheme(viewScheme.SchemeId);
            //1.Current Scheme can't be deleted
            if (scheme.IsActive)
            {
                PageCommonAction.Alert(this, Properties.Resources.Alert_DeleteCurrentScheme);
                return;
            }

            //2.Predefined Scheme can't be deleted
            if (scheme.ExtendedScheme.IsPreDefined)
            {
                PageCommonAction.Alert(this, Properties.Resources.Alert_DeletePredefinedScheme);
                return;
            }

            if (PageCommonAction.Confirm(this, Properties.Resources.Confirm_DeleteScheme))
            {
                // If there's any plan associated with current scheme, generate a confirm dialog to notify the user.
                PMHelperPlan.CyviVioPlanAction planAction = new PMHelperPlan.CyviVioPlanAction();
                // The second confirmation appears only when a plan uses this scheme; declining it
                // cancels the delete.
                if (planAction.IsPwrSchemeOccupied(scheme.SchemeId) &&
                    !PageCommonAction.Confirm(this, Properties.Resources.Confirm_DeleteSchemeRTPlan))
                {
                    return;
                }

                if (scheme.Delete())
                {
                    // With the selected item about to be removed, nothing remains selected for
                    // these actions.
                    btnActivate.IsEnabled = false;
                    btnEdit.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    schemeList.Remove(viewScheme);
                }
            }

            // Runs after a cancelled delete too, so paging and the create button are refreshed on
            // every path past the early returns.
            if (schemeList.Count < 6) {
                btnCreate.IsEnabled = true;
            }

            ReloadPageProperties();
        }

        //创建方案
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            PwrSchemeEdit edit = new PwrSchemeEdit();
            edit.IsFromMainPage = false;

            ViewerSchemeVista viewScheme = listScheme.SelectedItem as ViewerSchemeVista;
            if (viewScheme != null)
            {
                PMHelperVista.CyviVioScheme scheme = new PMHelperVista.CyviVioScheme(viewScheme.SchemeId);
                if (scheme.SchemeId != Guid.Empty)
                {
                    // The selected scheme becomes the template for the new one.
                    edit.TemplateId = scheme.SchemeId;
                }
            }

            // With nothing selected or an empty id, the current system scheme is used as the
            // template instead.
            if (edit.TemplateId.Equals(Guid.Empty))
            {
                edit.TemplateId = PMHelperVista.CommonSystemScheme.GetCurrentSchemeId();
            }

            NavigationService.Navigate(edit);
        }

        //激活方案
        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            ViewerSchemeVista viewScheme = listScheme.SelectedItem as ViewerSchemeVista;
            if (viewScheme == null)
            {
                return;
            }

            ViewerSchemeVista activeScheme = GetActiveScheme();

            PMHelperVista.CyviVioScheme scheme = new PMHelperVista.CyviVioScheme(viewScheme.SchemeId);
            if (scheme.SchemeId == Guid.Empty)
            {
                return;
            }

            if (PageCommonAction.Confirm(this, VelneTro.Properties.Resources.Confirm_ActivateScheme))
            {
                // Only after the system switch succeeds are the flags moved, so exactly the new
                // scheme shows as active.
                if (PageCommonAction.AlternateCurrentScheme(viewScheme.SchemeId))
                {
                    if (activeScheme != null)
                    {
                        activeScheme.IsActive = false;
                    }
                    viewScheme.IsActive = true;
                    btnActivate.IsEnabled = false;
                }
            }

            // Done on every path past the selection check, including a declined confirmation.
            btnEdit.IsEnabled = false;
        }

        private void listScheme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewerSchemeVista schemeView = listScheme.SelectedItem as ViewerSchemeVista;
            if (schemeView == null)
            {
                return;
            }

            PMHelperVista.CyviVioScheme scheme = new PMHelperVista.CyviVioScheme(schemeView.SchemeId);
            if (scheme.SchemeId == Guid.Empty)
            {
                return;
            }

            // Activate is offered only for inactive schemes, delete only for non-predefined ones;
            // edit is always allowed.
            btnActivate.IsEnabled = !scheme.IsActive;
            btnEdit.IsEnabled = true;
            btnDelete.IsEnabled = !scheme.ExtendedScheme.IsPreDefined;
        }

        private void ListBoxItem_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewerSchemeVista viewScheme = listScheme.SelectedItem as ViewerSchemeVista;
            if (viewScheme != null)
            {
                // Unlike the Return key path, no empty-id check is made here before opening the
                // editor.
                PMHelperVista.CyviVioScheme scheme = new PMHelperVista.CyviVioScheme(viewScheme.SchemeId);
                PwrSchemeEdit edit = new PwrSchemeEdit();
                edit.IsFromMainPage = false;
                edit.SchemeId = scheme.SchemeId;
                NavigationService.Navigate(edit);
            }
        }

        private void listScheme_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ViewerSchemeVista schemeView = listScheme.SelectedItem as ViewerSchemeVista;
                if (schemeView == null)
                {
                    return;
                }

                PMHelperVista.CyviVioScheme scheme = new PMHelperVista.CyviVioScheme(schemeView.SchemeId);
                if (scheme.SchemeId.Equals(Guid.Empty))
                {
                    return;
                }

                PwrSchemeEdit edit = new PwrSchemeEdit();
                edit.IsFromMainPage = false;
                edit.SchemeId = scheme.SchemeId;
                NavigationService.Navigate(edit);
            }
        }

        private void listScheme_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys are consumed before the list sees them, so the keyboard cannot move the
            // selection.
            if (e.Key == Key.Right || e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        private void pagePrev_Click(object sender, RoutedEventArgs e)
        {
            // Starts from the full-page offset of the current page; on page 2 that is -568,
            // animated to min(0, 0) = 0.
            translate.X = -1 * (_currentPage - 1) * _pageWidth;
            _aniPanel.RenderTransform = translate;
            // Min keeps the target at or left of 0, so the panel never slides past its left edge.
            double newOffset = Math.Min(-1 * (_currentPage - 2) * _pageWidth, 0);
            DoubleAnimation doubleAni = new DoubleAnimation(newOffset, duration);
            translate.BeginAnimation(TranslateTransform.XProperty, doubleAni);

            _currentPage--;
            EnablePageNavigation();

            // Back on the first page, the first item is scrolled into view.
            if (_currentPage <= 1 && listScheme.HasItems)
            {
                listScheme.ScrollIntoView(listScheme.Items[0]);
            }
        }

        private void EnablePageNavigation()
        {
            // Hidden rather than collapsed, so the buttons keep their layout space.
            pagePrev.Visibility = _currentPage > 1 ? Visibility.Visible : Visibility.Hidden;
            pageNext.Visibility = _currentPage < _pageCount ? Visibility.Visible : Visibility.Hidden;
        }

        private void pageNext_Click(object sender, RoutedEventArgs e)
        {
            translate.X = -1 * (_currentPage - 1) * _pageWidth;
            _aniPanel.RenderTransform = translate;
            // Max clamps the last slide: with 6 items (852 wide) from page 1, max(-568, -(852 -
            // 568)) = -284, moving only as far as the final items need.
            double newOffset = Math.Max(-1 * _currentPage * _pageWidth, -1*(_panelWidth - _pageWidth));
            DoubleAnimation doubleAni = new DoubleAnimation(newOffset, duration);
            translate.BeginAnimation(TranslateTransform.XProperty, doubleAni);
            // The page counter goes up after the animation starts; EnablePageNavigation then hides
            // pageNext on the last page.
            _currentPage++;

            EnablePageNavigation();
        }

        /// <summary>
        /// Returns the first item flagged active, or null when none is.
        /// </summary>
        private ViewerSchemeVista GetActiveScheme()
        {
            foreach (ViewerSchemeVista view in schemeList)
            {
                if (view.IsActive)
                {
                    return view;
                }
            }
            return null;
        }

        public void RefreshCurrentPage()
        {
            // Reads the system's current scheme to show its saving effect, e.g. 30 becomes the
            // text "30%".
            PMHelperVista.CyviVioScheme currentScheme = new PMHelperVista.CyviVioScheme();
            currentScheme.ReadCurrent();
            currentPercent.Percent = currentScheme.ExtendedScheme.PwrSavingEffect;
            txtPercent.Text = currentScheme.ExtendedScheme.PwrSavingEffect.ToString() + "%";

            // Rebuilds the list as well, so edits made on other pages show up.
            LoadSchemeList();
        }

        private void itemsPanel_Loaded(object sender, RoutedEventArgs e)
        {
            _aniPanel = sender as WrapPanel;
        }

        private void itemsPanel_Initialized(object sender, EventArgs e)
        {
            _aniPanel = sender as WrapPanel;
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            PwrPlanMgmt planMgmt = new PwrPlanMgmt();
            NavigationService.Navigate(planMgmt);
        }

        private void listScheme_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A right-button press is marked handled so it does not change the selection.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
            }
        }

        private void SchemeItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's Tag carries the scheme id as text; a null Tag or bad format throws
                // and the catch below ignores the click.
                Guid id = new Guid(((ImageButton)sender).Tag.ToString());
                ViewerSchemeVista view = GetItemById(id);
                // If no item has that id, GetItemById returns null and the selection is cleared.
                listScheme.SelectedItem = view;
            }
            catch
            { }

        }

        private ViewerSchemeVista GetItemById(Guid id)
        {
            foreach (var item in schemeList)
            {
                if (item.SchemeId == id)
                {
                    return item;
                }
            }

            return null;

        }
    }
}
