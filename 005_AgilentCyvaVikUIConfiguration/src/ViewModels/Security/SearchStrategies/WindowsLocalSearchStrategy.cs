/*
 * Searches local Windows users through a ConfigurationManager on a pooled connection. No setup
 * call is needed. The domain argument is ignored, and groups and domains are not searched.
 * SearchGroups and GetAvailableDomains return empty arrays, and IsDomainAvailable is false.
 */
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Infrastructure.Data;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies
{
    public class WindowsLocalSearchStrategy : ISearchStrategy
    {
        private readonly ConfigurationManager _administration;

        public WindowsLocalSearchStrategy()
        {
            var connection = ConnectionPool.GetConnection();
            _administration = new ConfigurationManager(connection);
        }

        public BasicSecurityActor[] SearchUsers(string pattern, string domain)
        {
            var searchResults = new List<NativeUserViewModel>();
           
            // Only the pattern is forwarded; local accounts need no domain or parameters.
            var localUsers = _administration.SearchWinLocalUsers(pattern);
            searchResults.AddRange(localUsers.Select(user => new NativeUserViewModel(user)));

            return searchResults.ToArray();
        }

        public BasicSecurityActor[] SearchGroups(string pattern, string domain)
        {
            // An empty NativeUserViewModel array is returned as BasicSecurityActor[] through array
            // covariance, giving callers zero groups rather than null.
            return new NativeUserViewModel[0];
        }

        public bool IsDomainAvailable
        {
            get
            {
                return false;
            }
        }

        public string[] GetAvailableDomains()
        {
            return new string[0];
        }
    }
}
