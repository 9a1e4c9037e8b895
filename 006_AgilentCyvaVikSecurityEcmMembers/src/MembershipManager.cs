/*
 * Serves user and group lookups by sending each request either to Windows domain lookups or to the
 * ECM built-in directory. The choice comes from the domain argument or from the domain parsed out
 * of a native reference. Each Windows-side lookup creates its own NtDomainHelper and disposes it
 * before returning, so no Windows context outlives a call. The ECM side goes through the one
 * connection manager built by a constructor: ValidateUser connects it when needed, and
 * GetExtAuthToken requires it to be connected. Every create, update, delete, enable, password and
 * group-membership change throws OperationNotAllowedByProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Exceptions;
using Agilent.CyvaVik.Security.WindowsMembershipManager;
using Agilent.CyvaVik.SharedServices.Exceptions;
using Agilent.CyvaVik.Configuration;

namespace Agilent.CyvaVik.Security.EcmMembershipManager
{
	public class MembershipManager : IMembershipManager, IDisposable
	{
		/// <summary>
		/// Set once by whichever constructor runs and shared by every ECM branch and by the
		/// connection-state checks.
		/// </summary>
		private readonly EcmConnectionManager _ecm;

		public MembershipManager(IConfigurationSource configSource)
		{
			_ecm = new EcmConnectionManager(configSource);
		}

		public MembershipManager(IConfigurationSource configSource, string ecmToken)
		{
			_ecm = new EcmConnectionManager(configSource, ecmToken);
		}

		public MembershipManager(string ecmServerUrl, string account)
		{
			_ecm = new EcmConnectionManager(ecmServerUrl, account);
		}

		/// <summary>
		/// Bundles the explicit credentials into EcmUserCredentials, so the connection manager
		/// carries them instead of receiving them later.
		/// </summary>
		public MembershipManager(
			string ecmServerUrl,
			string userName,
			string password,
			string account,
			string domain)
		{
			_ecm = new EcmConnectionManager(
				ecmServerUrl,
				account,
				new EcmUserCredentials { Username = userName, Password = password, Domain = domain });
		}

		/// <summary>
		/// Hands out the ECM login id as the external token, and throws when the connection manager
		/// reports no live connection.
		/// </summary>
		public string GetExtAuthToken()
		{
			if (!_ecm.Connected)
				throw new SharedServicesServerException(
					"User session is not connected to ECM");

			return _ecm.LoginId;
		}

		#region IMembershipManager Members

		public AuthenticationProviderType Type
		{
			get { return AuthenticationProviderType.ECM; }
		}

		public string ExecutionContextHash
		{
			get
			{
				// The string is the decimal text of GetHashCode over the connection manager's key,
				// so two managers match only when their keys hash equally.
				return _ecm.GetHashKey().GetHashCode().ToString();
			}
		}

		public string[] GetAllAvailableDomains()
		{
			// ECM domains come first, then the Windows domain list; duplicate names are not
			// removed.
			var ecmDomains = EcmOperationExtentions.GetAvailableDomains();

			using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
			{
				ecmDomains = ecmDomains.Concat(winHelper.GetDomainList());
			}

			return ecmDomains.ToArray();
		}

		public User CreateUser(User userPrototype, string defaultPassword)
		{
			throw new OperationNotAllowedByProvider();
		}

		public User UpdateUser(User user)
		{
			throw new OperationNotAllowedByProvider();
		}

		public void DeleteUser(NativeUserRef userRef)
		{
			throw new OperationNotAllowedByProvider();
		}

		public void SetUserIsEnabled(NativeUserRef userRef, bool isEnabled)
		{
			throw new OperationNotAllowedByProvider();
		}

		/// <summary>
		/// A parsed domain equal to the ECM built-in name, ignoring case, goes to ECM; any other
		/// name goes to Windows. A null or empty parsed domain makes IsNTDomain throw
		/// ArgumentNullException.
		/// </summary>
		public User GetUserByRef(NativeUserRef userRef)
		{
			var ntDomain = EcmNativeReference.ParseUserDomain(userRef);

			User user;
			if (NtDomainHelper.IsNTDomain(ntDomain))
			{
				using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
				{
					user = winHelper.GetUserByRef(userRef);
				}
			}
			else
			{
				return EcmOperationExtentions.GetUserByRef(_ecm.GetEcmBuiltin(),userRef);
			}
			return user;
		}

		public User[] GetUsersByRefBatch(NativeUserRef[] userRefs)
		{
			// Where is lazy, so each Count and ToArray call parses every reference again. The
			// result lists Windows users first and ECM built-in users after them, so output order
			// need not follow input order.
			var ntUsers = userRefs.Where(userRef => NtDomainHelper.IsNTDomain(EcmNativeReference.ParseUserDomain(userRef)));

			List<User> users = new List<User>();

			// Skips creating a Windows helper when no reference targets a Windows domain.
			if (ntUsers.Count() != 0)
			{
				using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
				{
					users.AddRange(winHelper.GetUsersByRefBatch(ntUsers.ToArray()));
				}
			}

			var builtInUsers = userRefs.Where(userRef => !NtDomainHelper.IsNTDomain(EcmNativeReference.ParseUserDomain(userRef)));

			if (builtInUsers.Count() != 0)
			{
				users.AddRange(EcmOperationExtentions.GetUsersByRefBatch(_ecm.GetEcmBuiltin(), builtInUsers));
			}

			return users.ToArray();
		}

		/// <summary>
		/// The ECM branch passes only the name; the domain is used only to choose the branch.
		/// </summary>
		public User GetUserByName(string name, string domain)
		{
			User user;
			if (NtDomainHelper.IsNTDomain(domain))
			{
				using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
				{
					user = winHelper.GetUserByName(name, domain);
				}
			}
			else
			{
				return EcmOperationExtentions.GetUserByName(_ecm.GetEcmBuiltin(),name);
			}

			return user;
		}

		public void SetPassword(NativeUserRef userRef, string password)
		{
			throw new OperationNotAllowedByProvider();
		}

		/// <summary>
		/// Connects the shared ECM session with these credentials only when it is not already
		/// connected; a later call with other credentials reuses the existing session. Connection
		/// failures fall under the same catch clauses as validation.
		/// </summary>
		public UserValidationResult ValidateUser(string userName, string domain, string password)
		{
			try
			{
				if (!_ecm.Connected)
				{
					_ecm.Connect(userName, domain, password);
				}

				bool isValid;
				isValid = EcmOperationExtentions.ValidateUser(_ecm.GetEcmBuiltin(), userName, domain, password);

				if (isValid)
				{
					return UserValidationResult.Valid;
				}

				return UserValidationResult.Invalid;
			}
			catch (UserIsDisabledException )
			{
				return UserValidationResult.Invalid;
			}
			catch (UserIsTemporarilyBlockedException )
			{
				return UserValidationResult.IsTemporarilyBlocked;
			}
			catch (AuthenticationException )
			{
				return UserValidationResult.AuthenticationFailed;
			}
		}

		/// <summary>
		/// As in GetUserByName, the ECM search receives only the pattern and not the domain.
		/// </summary>
		public User[] SearchUsers(string pattern, string domain)
		{
			User[] users;
			if (NtDomainHelper.IsNTDomain(domain))
			{
				using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
				{
					users = winHelper.SearchUsers(pattern, domain);
				}
			}
			else
			{
				return EcmOperationExtentions.SearchUsers(_ecm.GetEcmBuiltin(),pattern).ToArray();
			}
			return users;
		}

		/// <summary>
		/// Branches on the domain parsed from the user reference, not on the domains of the groups
		/// returned.
		/// </summary>
		public ExternalGroup[] GetGroupsOfUser(NativeUserRef userRef)
		{
			var ntDomain = EcmNativeReference.ParseUserDomain(userRef);
			ExternalGroup[] extGroups;

			if (NtDomainHelper.IsNTDomain(ntDomain))
			{
				using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
				{
					extGroups = winHelper.GetGroupsOfUser(userRef);
				}
			}
			else
			{
				return EcmOperationExtentions.GetGroupsOfUser(_ecm.GetEcmBuiltin(), userRef).ToArray();
			}

			return extGroups;
		}

		public ExternalGroup CreateGroup(ExternalGroup groupPrototype)
		{
			throw new OperationNotAllowedByProvider();
		}

		public ExternalGroup UpdateGroup(ExternalGroup group)
		{
			throw new OperationNotAllowedByProvider();
		}

		public void DeleteGroup(NativeGroupRef groupRef)
		{
			throw new OperationNotAllowedByProvider();
		}

		/// <summary>
		/// Group references are parsed with ParseGroupDomain, whose layout differs from that of
		/// user references.
		/// </summary>
		public ExternalGroup GetGroupByRef(NativeGroupRef groupRef)
		{
			var ntDomain = EcmNativeReference.ParseGroupDomain(groupRef);

			ExternalGroup winGroup;
			if (NtDomainHelper.IsNTDomain(ntDomain))
			{
				using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
				{
					winGroup = winHelper.GetGroupByRef(groupRef);
				}
			}
			else
			{
				return EcmOperationExtentions.GetGroupByRef(_ecm.GetEcmBuiltin(),groupRef);
			}

			return winGroup;
		}

		public ExternalGroup GetGroupByName(string name, string domain)
		{
			ExternalGroup group;
			if (NtDomainHelper.IsNTDomain(domain))
			{
				using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
				{
					group = winHelper.GetGroupByName(name, domain);
				}
			}
			else
			{
				return EcmOperationExtentions.GetGroupByName(_ecm.GetEcmBuiltin(),name);
			}

			return group;
		}

		/// <summary>
		/// Lists the members of one group from whichever directory owns the group's domain.
		/// </summary>
		public User[] GetUsersFromGroup(NativeGroupRef groupRef)
		{
			var ntDomain = EcmNativeReference.ParseGroupDomain(groupRef);

			User[] users;
			if (NtDomainHelper.IsNTDomain(ntDomain))
			{
				using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
				{
					users = winHelper.GetUsersFromGroup(groupRef);
				}
			}
			else
			{
				return EcmOperationExtentions.GetUsersFromGroup(_ecm.GetEcmBuiltin(), groupRef).ToArray();
			}
			return users;
		}

		public void AddUserToGroup(NativeGroupRef groupRef, NativeUserRef userRef)
		{
			throw new OperationNotAllowedByProvider();
		}

		public void RemoveUserFromGroup(NativeGroupRef groupRef, NativeUserRef userRef)
		{
			throw new OperationNotAllowedByProvider();
		}

		public ExternalGroup[] SearchGroups(string pattern, string domain)
		{
			ExternalGroup[] extGroups;
			if (NtDomainHelper.IsNTDomain(domain))
			{
				using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
				{
					extGroups = winHelper.SearchGroups(pattern, domain);

				}
			}
			else
			{
				return EcmOperationExtentions.SearchGroups(_ecm.GetEcmBuiltin(),pattern).ToArray();
			}
			return extGroups;
		}

		public ExternalGroup[] GetGroupsByRefBatch(NativeGroupRef[] groupRefs)
		{
			// Same split as GetUsersByRefBatch: Windows groups come first, then ECM built-in
			// groups, and each Count re-parses the references.
			var ntGroupRefs = groupRefs.Where(groupRef => NtDomainHelper.IsNTDomain(EcmNativeReference.ParseGroupDomain(groupRef)));
			List<ExternalGroup> extGroups = new List<ExternalGroup>();
			if (ntGroupRefs.Count() != 0)
			{
				using (var winHelper = NtDomainHelper.CreateNTDomainHelper())
				{
					extGroups.AddRange(winHelper.GetGroupsByRefBatch(ntGroupRefs.ToArray()));
				}
			}
			var builtInGroupRefs = groupRefs.Where(groupRef => !NtDomainHelper.IsNTDomain(EcmNativeReference.ParseGroupDomain(groupRef)));

			if (builtInGroupRefs.Count() != 0)
			{
				extGroups.AddRange(EcmOperationExtentions.GetGroupsByRefBatch(_ecm.GetEcmBuiltin(), builtInGroupRefs));
			}

			return extGroups.ToArray();
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Windows helpers are already disposed inside each call, so nothing is released here.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion

		/// <summary>
		/// Sets up application privileges through the ECM built-in handle, so the connection
		/// manager must be able to supply it.
		/// </summary>
		public void InitializeSecurity()
		{
			EcmProjectSecurityEnabler.SetupPrivilegesForApplicationId(_ecm.GetEcmBuiltin());
		}
	}
}
