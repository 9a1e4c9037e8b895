/*
 * Stand-in for the Windows account directory (System.DirectoryServices.AccountManagement): users and groups of a
 * store, see AccountDirectory.cs. A principal made with "new" is a query filter for PrincipalSearcher.
 */
using System.Linq;
using System.Security.Principal;

namespace System.DirectoryServices.AccountManagement
{
    public enum IdentityType
    {
        Sid
    }

    public abstract class Principal : IDisposable
    {
        internal readonly DirectoryAccount Account;

        internal Principal(PrincipalContext context, DirectoryAccount account)
        {
            Context = context;
            Account = account;
        }

        public PrincipalContext Context { get; private set; }

        public string SamAccountName
        {
            get { return Account.SamAccountName; }
            set { Account.SamAccountName = value; }
        }

        public string DisplayName
        {
            get { return Account.DisplayName; }
            set { Account.DisplayName = value; }
        }

        public string Description
        {
            get { return Account.Description; }
            set { Account.Description = value; }
        }

        public SecurityIdentifier Sid
        {
            get { return Account.Sid == null ? null : new SecurityIdentifier(Account.Sid); }
        }

        /// <summary>The groups that hold this principal directly.</summary>
        public PrincipalSearchResult<Principal> GetGroups()
        {
            return new PrincipalSearchResult<Principal>(Context.GroupsOf(Account).Select(Context.Wrap));
        }

        public void Dispose()
        {
        }
    }

    public class UserPrincipal : Principal
    {
        public UserPrincipal(PrincipalContext context)
            : base(context, new DirectoryAccount())
        {
        }

        internal UserPrincipal(PrincipalContext context, DirectoryAccount account)
            : base(context, account)
        {
        }

        public string EmailAddress
        {
            get { return Account.EmailAddress; }
            set { Account.EmailAddress = value; }
        }

        public bool? Enabled
        {
            get { return Account.Enabled; }
            set { Account.Enabled = value; }
        }

        /// <summary>The user of that SID; null if none.</summary>
        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            return (UserPrincipal)context.FindByIdentity(false, identityValue);
        }
    }

    public class GroupPrincipal : Principal
    {
        public GroupPrincipal(PrincipalContext context)
            : base(context, new DirectoryAccount { IsGroup = true })
        {
        }

        internal GroupPrincipal(PrincipalContext context, DirectoryAccount account)
            : base(context, account)
        {
        }

        /// <summary>The direct members (users and groups), or with recursive all users in the group and its groups.</summary>
        public PrincipalSearchResult<Principal> GetMembers(bool recursive)
        {
            return new PrincipalSearchResult<Principal>(Context.MembersOf(Account, recursive).Select(Context.Wrap));
        }

        /// <summary>The group of that SID; null if none.</summary>
        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            return (GroupPrincipal)context.FindByIdentity(true, identityValue);
        }
    }
}
