/*
 * A lookless dialog control whose visuals come from the default style keyed to this type. It
 * exposes two object-typed dependency properties, one for the body and one for the button area.
 * Once the template is applied, pressing the left mouse button on the template part named
 * dialogTitle drags the hosting window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace VelneTro.ResourceDict
{
    public class MasterDialog : Control
    {
        static MasterDialog()
        {
            // Makes WPF look up the implicit style for MasterDialog instead of Control's, so the
            // template that holds dialogTitle gets applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MasterDialog),
                new FrameworkPropertyMetadata(typeof(MasterDialog)));
        }

        #region Dependency Properties

        public static readonly DependencyProperty DialogContentProperty =
            DependencyProperty.Register("DialogContent", typeof(object), typeof(MasterDialog),
            new UIPropertyMetadata());

        public static readonly DependencyProperty DialogButtonProperty =
            DependencyProperty.Register("DialogButton", typeof(object), typeof(MasterDialog),
            new UIPropertyMetadata());

        #endregion // Dependency Properties

        #region Properties

        public object DialogContent
        {
            get { return (object)GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }

        public object DialogButton
        {
            get { return (object)GetValue(DialogButtonProperty); }
            set { SetValue(DialogButtonProperty, value); }
        }

        #endregion // Properties

        #region Base Class Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Canvas dt = GetTemplateChild("dialogTitle") as Canvas;
            // A template without a Canvas named dialogTitle simply has no drag handle.
            if (dt != null)
            {
                // Subscribe for MouseLeftButtonDown events on the Header
                dt.MouseLeftButtonDown += new MouseButtonEventHandler(dt_MouseLeftButtonDown);
            }
        }
        private void dt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window w = Window.GetWindow(this);
            // DragMove needs the left button held down, which this MouseLeftButtonDown handler
            // ensures.
            w.DragMove();
        } 
        #endregion Base Class Overrides
    }
}
