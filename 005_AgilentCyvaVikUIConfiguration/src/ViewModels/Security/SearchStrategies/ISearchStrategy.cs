using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.UI.Common;
using Agilent.CyvaVik.UI.Configuration.Properties;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies
{
    /// <summary>
    /// Public interface defining a search strategy.
    /// </summary>
    public interface ISearchStrategy
    {
        /// <summary>
        /// Returns user security actors by Pattern and Domain.
        /// </summary>
        BasicSecurityActor[] SearchUsers(string pattern, string domain);

        /// <summary>
        /// Returns group security actors by Pattern and Domain.
        /// </summary>
        BasicSecurityActor[] SearchGroups(string pattern, string domain);

        /// <summary>
        /// Returns wether this strategy supports search for a specific domain.
        /// </summary>
        bool IsDomainAvailable { get; }

        /// <summary>
        /// Returns the list of available domains
        /// </summary>
        string[] GetAvailableDomains();
    }
}
