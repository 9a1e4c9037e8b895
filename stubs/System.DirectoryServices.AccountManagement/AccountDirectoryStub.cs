// Stand-in for the Windows account directory (System.DirectoryServices.AccountManagement): the stand-in's own entry,
// not part of the library. The callers have no member that creates accounts; tests and operators add them here
// (see AccountDirectory.cs for where they are kept). A store named here is made when first named.

namespace System.DirectoryServices.AccountManagement
{
    public static class AccountDirectoryStub
    {
        /// <summary>Adds a user to a domain or machine (no name: this machine), or updates it; returns its SID.</summary>
        public static string AddUser(ContextType contextType, string contextName, string samAccountName, string password,
            string displayName = null, string emailAddress = null, bool enabled = true)
        {
            return Add(contextType, contextName, samAccountName, false, (store, user) =>
            {
                user.PasswordHash = AccountDirectory.Hash(password);
                user.DisplayName = displayName;
                user.EmailAddress = emailAddress;
                user.Enabled = enabled;
            });
        }

        /// <summary>Adds a group (or finds it) and puts the named users or groups of the same store in it; returns its SID.</summary>
        public static string AddGroup(ContextType contextType, string contextName, string samAccountName, string[] memberNames,
            string description = null)
        {
            return Add(contextType, contextName, samAccountName, true, (store, group) =>
            {
                group.Description = description;
                foreach (string memberName in memberNames ?? new string[0])
                {
                    DirectoryAccount member = store.Find(memberName);
                    if (member == null)
                        throw new NoMatchingPrincipalException("No such principal: " + memberName);
                    if (!member.MemberOf.Contains(group.Sid))
                        member.MemberOf.Add(group.Sid);
                }
            });
        }

        private static string Add(ContextType contextType, string contextName, string samAccountName, bool isGroup,
            Action<DirectoryStore, DirectoryAccount> fill)
        {
            if (contextType == ContextType.Domain && string.IsNullOrEmpty(contextName))
                throw new ArgumentException("A domain must be named.", "contextName");
            return AccountDirectory.Change(data =>
            {
                string storeName = contextName ?? Environment.MachineName;
                DirectoryStore store = data.Find(contextType, storeName, null);
                if (store == null)
                {
                    store = DirectoryStore.Create(contextType, storeName);
                    data.Stores.Add(store);
                }
                DirectoryAccount account = store.Find(samAccountName);
                if (account == null)
                {
                    account = new DirectoryAccount { IsGroup = isGroup, Sid = store.NewSid(), SamAccountName = samAccountName };
                    store.Accounts.Add(account);
                }
                else if (account.IsGroup != isGroup)
                    throw new PrincipalExistsException("A principal of another kind has that name: " + samAccountName);
                fill(store, account);
                return account.Sid;
            });
        }
    }
}
