/*
 * Lookless WPF layout control with four object-typed slots (top bar content, logo, page title,
 * page content) held as dependency properties; its appearance comes from a default style keyed to
 * its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelneTro.ResourceDict
{
    public class MasterPage : Control
    {
        static MasterPage()
        {
            // With this override, WPF looks up a style keyed by typeof(MasterPage) for its
            // template instead of the base Control style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MasterPage), new FrameworkPropertyMetadata(typeof(MasterPage)));
        }

        /// <summary>
        /// The empty metadata gives a null default and no change callback; typing it as object lets
        /// it hold text or any element.
        /// </summary>
        public static readonly DependencyProperty TopBarContentProperty = DependencyProperty.Register(
                "TopBarContent", typeof(object), typeof(MasterPage),
                new UIPropertyMetadata());

		/// <summary>
		/// Bindings and XAML set the dependency property directly and skip this wrapper, so logic
		/// added here would not always run.
		/// </summary>
		public object TopBarContent
		{
			get { return GetValue(TopBarContentProperty); }
			set { SetValue(TopBarContentProperty, value); }
		}

        public static readonly DependencyProperty TopBarLogoProperty = DependencyProperty.Register(
                "TopBarLogo", typeof(object), typeof(MasterPage),
                new UIPropertyMetadata());

        public object TopBarLogo
        {
            get { return GetValue(TopBarLogoProperty); }
            set { SetValue(TopBarLogoProperty, value); }
        }

		public static readonly DependencyProperty PageTitleProperty = DependencyProperty.Register(
				"PageTitle", typeof(object), typeof(MasterPage),
				new UIPropertyMetadata());

		public object PageTitle
		{
			get { return GetValue(PageTitleProperty); }
			set { SetValue(PageTitleProperty, value); }
		}

        public static readonly DependencyProperty PageContentProperty = DependencyProperty.Register(
                "PageContent", typeof(object), typeof(MasterPage),
                new UIPropertyMetadata());

        public object PageContent
        {
            get { return GetValue(PageContentProperty); }
            set { SetValue(PageContentProperty, value); }
        }
    }
}
