/*
 * Searches Windows domain users and lists Windows domains through a ConfigurationManager built on
 * a pooled connection, using the WindowsAuthParameters stored by Initialize. Initialize must run
 * first, because until then _domainParams is null and is passed unchanged to both administration
 * calls. Users found are wrapped as NativeUserViewModel. SearchGroups returns null, and
 * IsDomainAvailable is fixed at true.
 */
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Infrastructure.Data;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies
{
    public class WindowsDomainSearchStrategy : ISearchStrategy
    {
        /// <summary>
        /// Set by Initialize, which can be called again to switch the parameters for later
        /// searches.
        /// </summary>
        private WindowsAuthParameters _domainParams;

        private readonly ConfigurationManager _administration;

        public WindowsDomainSearchStrategy()
        {
            var connection = ConnectionPool.GetConnection();
            _administration = new ConfigurationManager(connection);
        }

        public void Initialize(WindowsAuthParameters domainParams)
        {
            _domainParams = domainParams;
        }

        public BasicSecurityActor[] SearchUsers(string pattern, string domain)
        {
            var searchResults = new List<NativeUserViewModel>();

            // Both the pattern and the chosen domain are forwarded, together with the stored
            // parameters.
            var domainUsers = _administration.SearchWinDomainUsers(_domainParams, pattern, domain);
            searchResults.AddRange(domainUsers.Select(user => new NativeUserViewModel(user)));

            return searchResults.ToArray();
        }

        public BasicSecurityActor[] SearchGroups(string pattern, string domain)
        {
            return null;
        }

        public string[] GetAvailableDomains()
        {
            // Returns the administration result as is, with no filtering or empty fallback here.
            return _administration.GetWinDomains(_domainParams);
        }

        public bool IsDomainAvailable
        {
            get
            {
                return true;
            }
        }
    }
}
