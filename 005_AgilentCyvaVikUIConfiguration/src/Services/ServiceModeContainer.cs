using Agilent.CyvaVik.UI.Infrastructure.Services;

namespace Agilent.CyvaVik.UI.Configuration.Services
{
    /// <summary>
    /// The service mode that the configuration module registers for the shell and the other modules.
    /// </summary>
    public class ServiceModeContainer : IServiceMode
    {
    }
}
