/*
 * Stand-in for the namespace Infragistics.Windows.Ribbon.Events (Infragistics WPF controls).
 * ShellView imports it but calls none of its types, so it holds only this internal marker.
 */
namespace Infragistics.Windows.Ribbon.Events
{
    internal static class NamespaceDoc
    {
    }
}
