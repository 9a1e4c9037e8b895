using System;
using System.DirectoryServices.AccountManagement;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Security.WindowsMembershipManager
{
    /// <summary>
    /// The Windows local provider: the users and groups of this machine's own accounts, read as the account
    /// that runs the server; the machine is the one domain.
    /// </summary>
    public class MembershipManagerMachine : MembershipManagerDomain
    {
        public MembershipManagerMachine()
            : base(new WinMembershipManagerConfig())
        {
        }

        public override AuthenticationProviderType Type
        {
            get { return AuthenticationProviderType.WindowsLocal; }
        }

        public override string[] GetAllAvailableDomains()
        {
            return new[] { Environment.MachineName };
        }

        protected override PrincipalContext GetContext(string domain)
        {
            return new PrincipalContext(ContextType.Machine);
        }

        protected override PrincipalContext GetContext(string domain, string userName, string password)
        {
            return new PrincipalContext(ContextType.Machine, null, userName, password);
        }

        protected override string GetDomainName(PrincipalContext context)
        {
            return context.ConnectedServer;
        }
    }
}
