/*
 * Stand-in for the Windows account directory (System.DirectoryServices.AccountManagement): a domain or machine
 * account store, bound when made, see AccountDirectory.cs.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType)
            : this(contextType, null, null, null)
        {
        }

        public PrincipalContext(ContextType contextType, string name)
            : this(contextType, name, null, null)
        {
        }

        /// <summary>
        /// Binds to the named store (a machine with no name: this machine; a domain with no name: the first domain of
        /// the file). An unknown domain is down; an unknown machine has no accounts. With a user name, its password is
        /// checked.
        /// </summary>
        public PrincipalContext(ContextType contextType, string name, string userName, string password)
        {
            ContextType = contextType;
            Name = name;

            Store = AccountDirectory.Load().Find(contextType, name);
            if (Store == null)
            {
                if (contextType == ContextType.Domain)
                    throw new PrincipalServerDownException("The server could not be contacted: " + name);
                Store = DirectoryStore.Create(contextType, name ?? Environment.MachineName);
            }
            if (userName != null && !ValidateCredentials(userName, password))
                throw new DirectoryServicesCOMException("The user name or password is incorrect.");
        }

        internal DirectoryStore Store { get; private set; }

        public ContextType ContextType { get; private set; }

        public string Name { get; private set; }

        /// <summary>The name of the store bound to.</summary>
        public string ConnectedServer
        {
            get { return Store.Name; }
        }

        /// <summary>True if the store has an enabled user of that name (also "DOMAIN\name" or "name@domain") with that password.</summary>
        public bool ValidateCredentials(string userName, string password)
        {
            DirectoryAccount user = Store.Find(userName);
            return user != null && !user.IsGroup && user.Enabled != false && user.PasswordHash == AccountDirectory.Hash(password);
        }

        public void Dispose()
        {
        }

        #region Lookups for the principals

        internal Principal Wrap(DirectoryAccount account)
        {
            return account.IsGroup ? (Principal)new GroupPrincipal(this, account) : new UserPrincipal(this, account);
        }

        /// <summary>The one account of the kind that has the SID, or null.</summary>
        internal Principal FindByIdentity(bool isGroup, string sid)
        {
            var found = Store.Accounts.Where(a => a.IsGroup == isGroup && AccountDirectory.SameName(a.Sid, sid)).ToList();
            if (found.Count > 1)
                throw new MultipleMatchesException("More than one principal matches " + sid);
            return found.Count == 0 ? null : Wrap(found[0]);
        }

        internal IEnumerable<DirectoryAccount> GroupsOf(DirectoryAccount account)
        {
            return Store.Accounts.Where(a => a.IsGroup && account.MemberOf.Contains(a.Sid));
        }

        /// <summary>The direct members, or recursively all the users below the group.</summary>
        internal IEnumerable<DirectoryAccount> MembersOf(DirectoryAccount group, bool recursive)
        {
            var seen = new HashSet<string> { group.Sid };
            var pending = new Queue<DirectoryAccount>(new[] { group });
            var members = new List<DirectoryAccount>();
            while (pending.Count > 0)
            {
                DirectoryAccount current = pending.Dequeue();
                foreach (var member in Store.Accounts.Where(a => current.Sid != null && a.MemberOf.Contains(current.Sid) && seen.Add(a.Sid)))
                {
                    if (recursive && member.IsGroup)
                        pending.Enqueue(member);
                    else
                        members.Add(member);
                }
            }
            return members;
        }

        #endregion
    }
}
