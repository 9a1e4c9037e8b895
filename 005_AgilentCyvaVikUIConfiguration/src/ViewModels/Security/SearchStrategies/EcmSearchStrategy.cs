/*
 * Searches users and lists domains through a ConfigurationManager built on a pooled connection,
 * using the ECM parameters stored by the most recent Initialize call. Initialize has to run before
 * SearchUsers or GetAvailableDomains, because both pass _ecmParams unchanged and it stays null
 * until then. Each user found is wrapped in a NativeUserViewModel. SearchGroups returns null, and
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
    public class EcmSearchStrategy : ISearchStrategy
    {
        /// <summary>
        /// Not readonly, because Initialize assigns it after construction; a later Initialize call
        /// replaces it for every following search.
        /// </summary>
        private AgilentECMParameters _ecmParams;

        private readonly ConfigurationManager _administration;

        public EcmSearchStrategy()
        {
            var connection = ConnectionPool.GetConnection();
            _administration = new ConfigurationManager(connection);
        }

        public void Initialize(AgilentECMParameters ecmParams)
        {
            _ecmParams = ecmParams;
        }

        public BasicSecurityActor[] SearchUsers(string pattern, string domain)
        {
            var searchResults = new List<NativeUserViewModel>();

            var ecmUsers = _administration.SearchEcmUsers(_ecmParams, pattern, domain);
            // The list of NativeUserViewModel becomes a NativeUserViewModel array, which is
            // returned as BasicSecurityActor[] through C# array covariance.
            searchResults.AddRange(ecmUsers.Select(user => new NativeUserViewModel(user)));

            return searchResults.ToArray();
        }

        public BasicSecurityActor[] SearchGroups(string pattern, string domain)
        {
            return null;
        }

        public bool IsDomainAvailable
        {
            get
            {
                return true;
            }
        }

        public string[] GetAvailableDomains()
        {
            return _administration.GetEcmDomains(_ecmParams);
        }
    }
}
