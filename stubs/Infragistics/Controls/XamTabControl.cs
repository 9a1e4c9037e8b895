/*
 * Stand-in for Infragistics.Windows.Controls.XamTabControl (Infragistics WPF controls): a WPF
 * TabControl whose template (Themes/Generic.xaml) shows PostTabItemContent after the tab headers.
 * The ribbon stand-in shows its tabs in one; the shell puts its help and lock buttons there.
 */
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Controls
{
    public class XamTabControl : TabControl
    {
        public static readonly DependencyProperty PostTabItemContentProperty =
            DependencyProperty.Register("PostTabItemContent", typeof(object), typeof(XamTabControl));

        static XamTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XamTabControl), new FrameworkPropertyMetadata(typeof(XamTabControl)));
        }

        public object PostTabItemContent
        {
            get { return GetValue(PostTabItemContentProperty); }
            set { SetValue(PostTabItemContentProperty, value); }
        }
    }
}
