/*
 * Stand-in for the Infragistics WPF control assemblies: the XAML namespace URIs the shell's
 * ShellView.xaml uses, and the theme dictionary (Themes/Generic.xaml) that holds the templates
 * of the controls below.
 */
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://infragistics.com/Ribbon", "Infragistics.Windows.Ribbon")]
[assembly: XmlnsDefinition("http://infragistics.com/OutlookBar", "Infragistics.Windows.OutlookBar")]
