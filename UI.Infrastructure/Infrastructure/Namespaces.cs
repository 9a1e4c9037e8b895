/*
 * Namespaces of the infrastructure that the configuration module imports but whose types it does
 * not call; each holds only this internal marker.
 */
namespace Agilent.CyvaVik.UI.Infrastructure.Data
{
    internal static class NamespaceDoc
    {
    }
}

namespace Agilent.CyvaVik.UI.Infrastructure.Presentation
{
    internal static class NamespaceDoc
    {
    }
}

namespace Agilent.CyvaVik.UI.Infrastructure.Controls.Dialogs.Events
{
    internal static class NamespaceDoc
    {
    }
}

namespace Agilent.CyvaVik.UI.Controls.Commands
{
    internal static class NamespaceDoc
    {
    }
}
