/*
 * Stand-in for the Windows account directory (System.DirectoryServices.AccountManagement): search by example,
 * see AccountDirectory.cs. The filter's set properties must all match, case-insensitive, '*' standing for any text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// Search lists the query filter's context accounts of its kind that match each set property.
    /// </summary>
    public class PrincipalSearcher : IDisposable
    {
        public PrincipalSearcher(Principal queryFilter)
        {
            QueryFilter = queryFilter;
        }

        /// <summary>
        /// The filter is set only through the constructor here, unlike the library, which also
        /// offers a parameterless constructor and a public setter.
        /// </summary>
        public Principal QueryFilter { get; private set; }

        public Principal FindOne()
        {
            return Search().FirstOrDefault();
        }

        public PrincipalSearchResult<Principal> FindAll()
        {
            return new PrincipalSearchResult<Principal>(Search());
        }

        private IEnumerable<Principal> Search()
        {
            if (QueryFilter == null)
                throw new InvalidOperationException("The searcher has no query filter.");
            DirectoryAccount filter = QueryFilter.Account;
            PrincipalContext context = QueryFilter.Context;
            return context.Store.Accounts.Where(a => a.IsGroup == filter.IsGroup
                    && Like(a.SamAccountName, filter.SamAccountName)
                    && Like(a.DisplayName, filter.DisplayName) && Like(a.Description, filter.Description)
                    && Like(a.EmailAddress, filter.EmailAddress) && (filter.Enabled == null || a.Enabled == filter.Enabled))
                .Select(context.Wrap).ToList();
        }

        private static bool Like(string value, string pattern)
        {
            return pattern == null || (value != null
                && Regex.IsMatch(value, "^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline));
        }

        public void Dispose()
        {
        }
    }

    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        private readonly List<T> _items;

        internal PrincipalSearchResult(IEnumerable<T> items)
        {
            _items = items.ToList();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
