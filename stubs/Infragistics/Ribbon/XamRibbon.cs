/*
 * Stand-in for the ribbon window of the Infragistics WPF controls (Infragistics.Windows.Ribbon):
 * XamRibbonWindow is a plain WPF Window; RibbonWindowContentHost, its content, is a DockPanel
 * that docks its Ribbon on top of the rest of its children; XamRibbon shows its Tabs in a
 * XamTabControl; a RibbonTabItem shows its RibbonGroups side by side; a RibbonGroup shows its tools
 * in a row above its Caption (template in Themes/Generic.xaml) and keeps the sizes its tools may
 * take as attached properties.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Controls;

namespace Infragistics.Windows.Ribbon
{
    public class XamRibbonWindow : Window
    {
    }

    public class RibbonWindowContentHost : DockPanel
    {
        XamRibbon _ribbon;

        public XamRibbon Ribbon
        {
            get { return _ribbon; }
            set
            {
                if (_ribbon != null)
                    Children.Remove(_ribbon);
                _ribbon = value;
                if (_ribbon != null)
                {
                    SetDock(_ribbon, Dock.Top);
                    Children.Insert(0, _ribbon);
                }
            }
        }
    }

    public class XamRibbon : ContentControl
    {
        public XamRibbon()
        {
            Tabs = new ObservableCollection<RibbonTabItem>();
            Content = new XamTabControl { ItemsSource = Tabs };
        }

        public ObservableCollection<RibbonTabItem> Tabs { get; private set; }
    }

    public class RibbonTabItem : TabItem
    {
        public RibbonTabItem()
        {
            RibbonGroups = new ObservableCollection<RibbonGroup>();
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            Content = new ItemsControl { ItemsSource = RibbonGroups, ItemsPanel = new ItemsPanelTemplate(panel) };
        }

        public ObservableCollection<RibbonGroup> RibbonGroups { get; private set; }
    }

    public enum RibbonToolSizingMode
    {
        ImageAndTextNormal,
        ImageAndTextLarge
    }

    public class RibbonGroup : ItemsControl
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(RibbonGroup));

        public static readonly DependencyProperty MinimumSizeProperty =
            DependencyProperty.RegisterAttached("MinimumSize", typeof(RibbonToolSizingMode), typeof(RibbonGroup));

        public static readonly DependencyProperty MaximumSizeProperty =
            DependencyProperty.RegisterAttached("MaximumSize", typeof(RibbonToolSizingMode), typeof(RibbonGroup));

        static RibbonGroup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonGroup), new FrameworkPropertyMetadata(typeof(RibbonGroup)));
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static void SetMinimumSize(DependencyObject tool, RibbonToolSizingMode value)
        {
            tool.SetValue(MinimumSizeProperty, value);
        }

        public static void SetMaximumSize(DependencyObject tool, RibbonToolSizingMode value)
        {
            tool.SetValue(MaximumSizeProperty, value);
        }
    }
}
