using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
#if !ACCOUNT_DIRECTORY_STANDIN
using System.Management;
#endif
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices.Exceptions;

namespace Agilent.CyvaVik.Security.WindowsMembershipManager
{
    /// <summary>
    /// The Windows domain provider: users and groups of the domains this machine sees, read with the
    /// account of <see cref="WinMembershipManagerConfig"/>. Users and groups are only read here.
    /// </summary>
    public class MembershipManagerDomain : MembershipManagerBase
    {
        private readonly WinMembershipManagerConfig _config;
        private IDictionary<string, string> _ntDomains;

        public MembershipManagerDomain(IConfigurationSource configSource)
            : this(configSource.GetSectionWithDefault(new WinMembershipManagerConfig()))
        {
        }

        public MembershipManagerDomain(WinMembershipManagerConfig config)
        {
            _config = config ?? new WinMembershipManagerConfig();
        }

        public override AuthenticationProviderType Type
        {
            get { return AuthenticationProviderType.WindowsDomain; }
        }

        public override string[] GetAllAvailableDomains()
        {
            return GetDomains();
        }

        public override UserValidationResult ValidateUser(string userName, string domain, string password)
        {
            try
            {
                using (PrincipalContext context = GetContext(domain))
                    return context.ValidateCredentials(CombineUserName(userName, domain), password)
                        ? UserValidationResult.Valid
                        : UserValidationResult.Invalid;
            }
            catch (Exception e)
            {
                throw TranslateExceptionUser(e);
            }
        }

        /// <summary>
        /// Users whose account name starts with <paramref name="pattern"/> (no pattern: all).
        /// </summary>
        public override User[] SearchUsers(string pattern, string domain)
        {
            try
            {
                using (PrincipalContext context = GetContext(domain))
                using (UserPrincipal filter = new UserPrincipal(context) { SamAccountName = SplitUserName(pattern ?? string.Empty) + "*" })
                using (PrincipalSearcher searcher = new PrincipalSearcher(filter))
                using (PrincipalSearchResult<Principal> found = searcher.FindAll())
                    return found.OfType<UserPrincipal>().Select(ConvertUser).ToArray();
            }
            catch (Exception e)
            {
                throw TranslateExceptionUser(e);
            }
        }

        /// <summary>
        /// Groups whose account name starts with <paramref name="pattern"/> (no pattern: all).
        /// </summary>
        public override ExternalGroup[] SearchGroups(string pattern, string domain)
        {
            try
            {
                using (PrincipalContext context = GetContext(domain))
                using (GroupPrincipal filter = new GroupPrincipal(context) { SamAccountName = SplitUserName(pattern ?? string.Empty) + "*" })
                using (PrincipalSearcher searcher = new PrincipalSearcher(filter))
                using (PrincipalSearchResult<Principal> found = searcher.FindAll())
                    return found.OfType<GroupPrincipal>().Select(ConvertGroup).ToArray();
            }
            catch (Exception e)
            {
                throw TranslateExceptionGroup(e);
            }
        }

        #region Contexts and domains

        /// <summary>
        /// The named domain (none: the configured one, else this machine's) as the configured account.
        /// </summary>
        protected override PrincipalContext GetContext(string domain)
        {
            return GetContext(domain, _config.UserName, PasswordObfuscator.Deobfuscate(_config.ObsfuscatedPassword));
        }

        protected override PrincipalContext GetContext(string domain, string userName, string password)
        {
            if (string.IsNullOrEmpty(domain))
                domain = _config.Domain;
            try
            {
                return new PrincipalContext(ContextType.Domain, string.IsNullOrEmpty(domain) ? null : domain,
                    string.IsNullOrEmpty(userName) ? null : userName, password);
            }
            catch (PrincipalServerDownException e)
            {
                throw new ProviderNotAvailableException(Errors.ErrorDomainServerNotAvailable, e);
            }
        }

        /// <summary>
        /// The domain a context is bound to: the name it was made with, else the domain whose controller it reached.
        /// </summary>
        protected virtual string GetDomainName(PrincipalContext context)
        {
            if (!string.IsNullOrEmpty(context.Name))
                return context.Name;
            string server = context.ConnectedServer;
            return NtDomains.Where(d => string.Equals(d.Value, server, StringComparison.OrdinalIgnoreCase))
                .Select(d => d.Key).FirstOrDefault() ?? server;
        }

        /// <summary>
        /// The domain controller of a domain, or null when the domain is not known here.
        /// </summary>
        protected string GetDomainServerInformation(string domain)
        {
            string server;
            return domain != null && NtDomains.TryGetValue(domain, out server) ? server : null;
        }

        protected string[] GetDomains()
        {
            return NtDomains.Keys.ToArray();
        }

        private IDictionary<string, string> NtDomains
        {
            get { return _ntDomains ?? (_ntDomains = QueryNtDomains()); }
        }

#if ACCOUNT_DIRECTORY_STANDIN
        private static IDictionary<string, string> QueryNtDomains()
        {
            return System.DirectoryServices.AccountManagement.NtDomains.Query();
        }
#else
        /// <summary>
        /// The domains this machine sees, each with its domain controller (WMI).
        /// </summary>
        private static IDictionary<string, string> QueryNtDomains()
        {
            var domains = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (var searcher = new ManagementObjectSearcher("SELECT DomainName, DomainControllerName FROM Win32_NTDomain"))
            using (ManagementObjectCollection found = searcher.Get())
                foreach (ManagementBaseObject domain in found)
                {
                    var name = domain["DomainName"] as string;
                    var controller = domain["DomainControllerName"] as string;
                    if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(controller))
                        domains[name] = controller.TrimStart('\\');
                }
            return domains;
        }
#endif

        #endregion

        #region Conversions

        protected override User ConvertUser(UserPrincipal winUser)
        {
            return new User
            {
                Name = winUser.SamAccountName,
                Domain = GetDomainName(winUser.Context),
                FullName = winUser.DisplayName,
                Description = winUser.Description,
                Email = winUser.EmailAddress,
                AccountEnabled = winUser.Enabled != false,
                CanChangePassword = false,
                NativeReference = MakeRef(winUser),
                ProviderType = Type
            };
        }

        protected override ExternalGroup ConvertGroup(GroupPrincipal winGroup)
        {
            return new ExternalGroup
            {
                Name = winGroup.SamAccountName,
                Description = winGroup.Description,
                Domain = GetDomainName(winGroup.Context),
                NativeReference = MakeRef(winGroup),
                ProviderType = Type
            };
        }

        protected override UserPrincipal UserToUserPrincipal(UserPrincipal winUser, User user)
        {
            winUser.SamAccountName = user.Name;
            winUser.DisplayName = user.FullName;
            winUser.Description = user.Description;
            winUser.EmailAddress = user.Email;
            winUser.Enabled = user.AccountEnabled;
            return winUser;
        }

        protected override GroupPrincipal GroupToGroupPrincipal(GroupPrincipal winGroup, ExternalGroup group)
        {
            winGroup.SamAccountName = group.Name;
            winGroup.Description = group.Description;
            return winGroup;
        }

        #endregion
    }
}
