/*
 * Filters, in memory, the users and groups that the Security service of a pooled connection
 * returns, keeping those whose name starts with the pattern regardless of case. Users come from
 * the mapped users. Groups are collected in a fixed order: internal groups, then mapped groups,
 * then the special Everyone group. The domain argument is passed in but never read. Domain
 * handling follows IsDomainRequired, as in the external strategy.
 */
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Infrastructure.Data;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies
{
    public class InternalSearchStrategy : ISearchStrategy
    {
        private readonly Connection _connection;

        public InternalSearchStrategy()
        {
            _connection = ConnectionPool.GetConnection();
        }

        public BasicSecurityActor[] SearchUsers(string pattern, string domain)
        {
            // Both sides are lowercased, so pattern "ad" matches "Admin" and "ADAM", and an empty
            // pattern matches every mapped user. The pattern must not be null, because ToLower is
            // called on it.
            var internalMappedUsers = _connection.Security.GetAllMappedUsers()
                                        .Where(user => user.Name.ToLower().StartsWith(pattern.ToLower()));

            return internalMappedUsers.Select(user => new UserSimpleViewModel(user)).ToArray();
        }

        public BasicSecurityActor[] SearchGroups(string pattern, string domain)
        {
            var internalGroups = _connection.Security.GetAllInternalGroups()
                                    .Where(group => group.Name.ToLower().StartsWith(pattern.ToLower()));

            var internalMappedGroups = _connection.Security.GetAllMappedGroups()
                                        .Where(group => group.Name.ToLower().StartsWith(pattern.ToLower()));

            var searchResults = new List<BasicSecurityActor>();

            // The Where queries are lazy, so the prefix test runs while this loop enumerates them.
            // Each item is cast to InternalGroup, and a different type would throw
            // InvalidCastException.
            foreach (InternalGroup group in internalGroups)
            {
                searchResults.Add(new GroupSimpleViewModel(group));
            }

            // Mapped groups are appended after the internal ones and are cast to ExternalGroup.
            foreach (ExternalGroup group in internalMappedGroups)
            {
                searchResults.Add(new GroupSimpleViewModel(group));
            }

            // Add Special Everyone Group
            if (_connection.Security.Everyone.Name.ToLower().StartsWith(pattern.ToLower()))
            {
                // Everyone is tested with the same case-insensitive prefix rule and added last, so
                // pattern "ev" places it after any matching internal or mapped groups.
                searchResults.Add(new GroupSimpleViewModel(_connection.Security.Everyone));
            }

            return searchResults.ToArray();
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
            return IsDomainAvailable ? _connection.Security.GetAvailableDomains().ToArray() : new string[0];
        }
    }
}
