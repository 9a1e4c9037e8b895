/*
 * Searches users and groups through the Security service of a connection taken from the pool when
 * the strategy is created. Each result is wrapped in a simple user or group view model. Domain
 * support follows the service's IsDomainRequired flag, so domains are only fetched when the
 * service reports they are needed.
 */
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Infrastructure.Data;
using System.Linq;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies
{
    public class ExternalSearchStrategy : ISearchStrategy
    {
        private readonly Connection _connection;

        public ExternalSearchStrategy()
        {
            _connection = ConnectionPool.GetConnection();
        }

        public BasicSecurityActor[] SearchUsers(string pattern, string domain)
        {
            // Pattern and domain go to the service unchanged, so any matching rules are the
            // service's.
            var externalUsers = _connection.Security.SearchExternalUsers(pattern, domain);

            return externalUsers.Select(user => new UserSimpleViewModel(user)).ToArray();
        }

        public BasicSecurityActor[] SearchGroups(string pattern, string domain)
        {
            var externalGroups = _connection.Security.SearchExternalGroups(pattern, domain);

            return externalGroups.Select(group => new GroupSimpleViewModel(group)).ToArray();
        }

        public bool IsDomainAvailable
        {
            get
            {
                return _connection.Security.IsDomainRequired;
            }
        }

        public string[] GetAvailableDomains()
        {
            // When no domain is required, an empty array is returned and the service is not
            // queried for domains.
            return IsDomainAvailable ? _connection.Security.GetAvailableDomains().ToArray() : new string[0];
        }
    }
}
