/*
 * Stand-in for the namespace Infragistics.Windows.Controls.Events (Infragistics WPF controls).
 * ShellView imports it but calls none of its types, so it holds only this internal marker.
 */
namespace Infragistics.Windows.Controls.Events
{
    internal static class NamespaceDoc
    {
    }
}
