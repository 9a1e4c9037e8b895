/*
 * Gives the Windows membership base class the ECM provider's reference format: users are
 * domain::account::sid and groups are domain::sid, and both are read back by splitting on "::". It
 * also resolves a domain controller for each domain and decides which domain names count as
 * Windows rather than ECM built-in.
 */
using System;
using System.DirectoryServices.AccountManagement;
using Agilent.CyvaVik.Security.WindowsMembershipManager;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices.Exceptions;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.Data;

namespace Agilent.CyvaVik.Security.EcmMembershipManager
{
	internal class NtDomainHelper : MembershipManagerDomain
	{
		public NtDomainHelper(WinMembershipManagerConfig config) : base(config)
		{
		}

		public NtDomainHelper(IConfigurationSource configSource) : base(configSource)
		{
		}

		/// <summary>
		/// For example, account user1 in domain CORP gives CORP::user1:: followed by its SID.
		/// </summary>
		protected override NativeUserRef MakeRef(UserPrincipal winUser)
		{
			return new NativeUserRef(
				string.Format(
					"{0}::{1}::{2}",
					this.GetDomainName(winUser.Context),
					winUser.SamAccountName,
					winUser.Sid));
		}

		protected override NativeGroupRef MakeRef(GroupPrincipal winGroup)
		{
			return new NativeGroupRef(
				string.Format(
					"{0}::{1}",
					this.GetDomainName(winGroup.Context),
					winGroup.Sid));
		}

		protected override string GetSid(NativeObjectRef value)
		{
			// The SID is the third field for users and the second for groups, matching MakeRef; an
			// id with too few fields throws IndexOutOfRangeException.
			var ParsedIdentifer = value.Id.Split(new string[] { "::" }, StringSplitOptions.None);

			if (value is NativeUserRef)
			{
				return ParsedIdentifer[2];
			}
			else
			{
				return ParsedIdentifer[1];
			}
		}

		protected override string GetDomain(NativeObjectRef value)
		{
			var ParsedIdentifer = value.Id.Split(new string[] { "::" }, StringSplitOptions.None);
			return ParsedIdentifer[0];
		}

		public override AuthenticationProviderType Type
		{
			get { return AuthenticationProviderType.ECM; }
		}

		protected override PrincipalContext GetContext(string domain)
		{
			string serverName = this.GetDomainServerInformation(domain);
			// An unresolved domain is reported as ProviderNotAvailableException instead of opening
			// a context with no server.
			if(string.IsNullOrEmpty(serverName))
			{
				throw new ProviderNotAvailableException(
					 string.Format(Errors.ErrorDomainNotAvailable, domain));
			}
			return new PrincipalContext(ContextType.Domain, serverName);
		}

		public string[] GetDomainList()
		{
			return this.GetDomains();
		}

		/// <summary>
		/// Comparison ignores case, so any non-empty name other than the ECM built-in name is
		/// treated as Windows.
		/// </summary>
		internal static bool IsNTDomain(string domain)
		{
			if (string.IsNullOrEmpty(domain))
			{
				throw new ArgumentNullException("domain");
			}
			return domain.ToLower() != EcmOperation.ECMBuiltIn.ToLower();
		}

	
		/// <summary>
		/// Leaves domain, user and password null in the config, so no explicit credentials are
		/// supplied.
		/// </summary>
		internal static NtDomainHelper CreateNTDomainHelper()
		{
			return new NtDomainHelper(
				new WinMembershipManagerConfig()
				{
					Domain = null,
					UserName = null,
					ObsfuscatedPassword = null
				});
		}
	}
}
