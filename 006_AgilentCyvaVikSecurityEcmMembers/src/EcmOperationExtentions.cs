/*
 * Extension methods that check passwords and look up users and groups in the built-in ECM domain
 * through an EcmOperation. Most lookups load the whole built-in user or group list and search it
 * in memory. The results are converted into User and ExternalGroup objects whose native references
 * use the "::" format that EcmNativeReference parses. ECMException raised inside the try blocks is
 * turned into library exceptions via TranslateEcmException. Several methods return lazy LINQ or
 * iterator sequences, so their filtering and conversion run when the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.Diagnostics;
using Agilent.CyvaVik.SharedServices.Exceptions;
using Agilent.CyvaVik.Security.Data;
using Agilent.ECMAPI;

namespace Agilent.CyvaVik.Security.EcmMembershipManager
{
    internal static class EcmOperationExtentions
    {
        /// <summary>
        /// Only the validation flag is returned; the disabled flag, the retry counts and the
        /// messages from ECM are discarded. The check runs against the operation's account.
        /// </summary>
        internal static bool ValidateUser(this EcmOperation ecmOperation, string userName, string domain, string password)
        {
            bool validationResult;

            try
            {
                bool isUserDisabled;
                string errorMessage;
                int retryCount;
                int retryMax;
                string accountDisabledMessage;

                ecmOperation.ECM.ValidateUser(ecmOperation.EcmAccount,
                    userName, password, domain, out isUserDisabled,
                    out errorMessage, out retryCount,
                    out retryMax, out validationResult,
                    out accountDisabledMessage);
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }

            return validationResult;
        }

        /// <summary>
        /// Only one domain is reported, the built-in one, upper-cased as "BUILT-IN".
        /// </summary>
        internal static IEnumerable<string> GetAvailableDomains()
        {
            yield return EcmOperation.ECMBuiltIn.ToUpper();
        }

        #region Users API

        /// <summary>
        /// Loads every built-in user on each call; nothing is cached, so each lookup costs a full
        /// list load.
        /// </summary>
        private static UserInfos GetAllBuiltinUsers(EcmOperation ecmOperation)
        {
            try
            {
                var users = new UserInfos(ecmOperation.ECM);
                users.LoadFromECM(EcmOperation.ECMBuiltIn);
                return users;
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }
        }

        /// <summary>
        /// Matches by the GUID part (index 2) of the reference; no match throws
        /// UserNotFoundException, and a malformed reference throws ArgumentException from the
        /// parser.
        /// </summary>
        private static UserInfo FindUserById(this EcmOperation ecmOperation, Data.NativeUserRef userRef)
        {
            var users = GetAllBuiltinUsers(ecmOperation);
            try
            {
                var id = new ECMObjectID(userRef.ParseUserGuid());

                var first = users.FindByID(id);
                if (first == null)
                    throw new UserNotFoundException();

                return first;
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }
        }

        internal static User GetUserByRef(this EcmOperation ecmOperation, NativeUserRef userRef)
        {
            var user = ecmOperation.FindUserById(userRef);
            return ConvertFromEcmBuiltinUser(user);
        }

        /// <summary>
        /// Case-insensitive prefix match on the user name; an empty pattern matches every user.
        /// Filtering and conversion are deferred until the result is enumerated.
        /// </summary>
        internal static IEnumerable<User> SearchUsers(this EcmOperation ecmOperation, string pattern)
        {
            var users = GetAllBuiltinUsers(ecmOperation);
            return users.Cast<UserInfo>().Where(user => user.UserName.StartsWith(pattern, StringComparison.InvariantCultureIgnoreCase))
                .Select(user => ConvertFromEcmBuiltinUser(user));
        }


        /// <summary>
        /// The name is lower-cased before the lookup; an empty ID after loading means there is no
        /// such user, and UserNotFoundException is thrown.
        /// </summary>
        internal static User GetUserByName(this EcmOperation ecmOperation, string name)
        {
            try
            {
                var ui = new UserInfo(ecmOperation.ECM);
                ui.LoadFromECM(EcmOperation.ECMBuiltIn, name.ToLower());
                if(string.IsNullOrEmpty(ui.ID.ToString()))
                    throw new UserNotFoundException();

                return ConvertFromEcmBuiltinUser(ui);
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }

        }

        #endregion Users API

        #region Groups API

        /// <summary>
        /// Resolves the user first to get its FullUserID, which ECM needs together with the private
        /// domain ID.
        /// </summary>
        internal static IEnumerable<ExternalGroup> GetGroupsOfUser(this EcmOperation ecmOperation, NativeUserRef userRef)
        {
            var user = ecmOperation.FindUserById(userRef);
            try
            {
                GroupInfos groups = ecmOperation.ECM.GetGroupsForUser(ecmOperation.PrivateDomainId, user.FullUserID, EcmOperation.ECMBuiltIn);
                return groups.Cast<GroupInfo>().Select(ecmGroup => ConvertFromEcmBuiltinGroup(ecmGroup));
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }
        }

        /// <summary>
        /// Matches by the id part (index 1) of the group reference.
        /// </summary>
        internal static ExternalGroup GetGroupByRef(this EcmOperation ecmOperation, NativeGroupRef groupRef)
        {
            var groups = GetAllBuiltinGroups(ecmOperation);
            try
            {
                var first = groups.FindByID((groupRef.ParseGroupId()));
                if (first == null)
                    throw new GroupNotFoundException();

                return ConvertFromEcmBuiltinGroup(first);
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }

        }

        /// <summary>
        /// Compares lower-cased names; the loop does not stop at a match, so when names are
        /// duplicated the last match wins.
        /// </summary>
        internal static ExternalGroup GetGroupByName(this EcmOperation ecmOperation, string name)
        {
            var groups = GetAllBuiltinGroups(ecmOperation);
            try
            {
                string lcname = name.ToLower();
                GroupInfo found = null;

                foreach (GroupInfo gi in groups)
                {
                    if (gi.Name.ToLower() == lcname)
                        found = gi;
                }
                if (found == null)
                    throw new GroupNotFoundException();

                return ConvertFromEcmBuiltinGroup(found);
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }
        }

        /// <summary>
        /// Asks ECM directly for the members of the group id, without loading all groups first.
        /// </summary>
        internal static IEnumerable<User> GetUsersFromGroup(this EcmOperation ecmOperation, NativeGroupRef groupRef)
        {
            try
            {
                UserInfos users = ecmOperation.ECM.GetAllUsersInGroup(groupRef.ParseGroupId(), EcmOperation.ECMBuiltIn);
                return users.Cast<UserInfo>().Select(user => ConvertFromEcmBuiltinUser(user));
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }
        }

        internal static IEnumerable<ExternalGroup> SearchGroups(this EcmOperation ecmOperation, string pattern)
        {
            var groups = GetAllBuiltinGroups(ecmOperation);
            try
            {
                var result = groups.Cast<GroupInfo>().Where(group => group.Name.StartsWith(pattern, StringComparison.InvariantCultureIgnoreCase))
                    .Select(group => ConvertFromEcmBuiltinGroup(group));
                return result;
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }
        }

        private static GroupInfos GetAllBuiltinGroups(EcmOperation ecmOperation)
        {
            try
            {
                var groups = new GroupInfos(ecmOperation.ECM);
                groups.LoadFromECM(EcmOperation.ECMBuiltIn);
                return groups;
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }
        }

        /// <summary>
        /// Empty input returns an empty array without contacting ECM. Otherwise the input is
        /// enumerated once by Count and again when the result is enumerated.
        /// </summary>
        internal static IEnumerable<ExternalGroup> GetGroupsByRefBatch(this EcmOperation ecmOperation, IEnumerable<NativeGroupRef> buildinGroupReferences)
        {
            if (buildinGroupReferences.Count() == 0)
                return new ExternalGroup[0];

            var groups = GetAllBuiltinGroups(ecmOperation);
            try
            {
                return LoadGroupsFromEcm(groups, buildinGroupReferences);
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }
        }

        /// <summary>
        /// Iterator: references with no matching group are skipped, so the output can be shorter
        /// than the input, and each id is parsed only when its item is reached.
        /// </summary>
        private static IEnumerable<ExternalGroup> LoadGroupsFromEcm(GroupInfos groups,
            IEnumerable<NativeGroupRef> buildinGroupReferences)
        {
            foreach (var groupRef in buildinGroupReferences)
            {
                var group = groups.FindByID(groupRef.ParseGroupId());
                if (group != null)
                    yield return ConvertFromEcmBuiltinGroup(group);
            }
        }

        /// <summary>
        /// Unlike FindUserById, this matches users by name (index 1) rather than by GUID.
        /// </summary>
        internal static IEnumerable<User> GetUsersByRefBatch(this EcmOperation ecmOperation, IEnumerable<NativeUserRef> buildinUsersReferences)
        {
            if (buildinUsersReferences.Count() == 0)
                return new User[0];

            var users = GetAllBuiltinUsers(ecmOperation);
            try
            {
                return LoadUsersFromEcm(users, buildinUsersReferences);
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);
            }
        }

        private static IEnumerable<User> LoadUsersFromEcm(UserInfos users, IEnumerable<NativeUserRef> buildinUsersReferences)
        {
            foreach (var userRef in buildinUsersReferences)
            {
                var ecmUser = users.FindByUserName(userRef.ParseUserName());
                if (ecmUser != null)
                    yield return ConvertFromEcmBuiltinUser(ecmUser);
            }
        }

        #endregion Groups API

        /// <summary>
        /// Drops the third part when there are more than three: "a::b::c::d" becomes "a::b::d",
        /// whose index 2 is what ParseUserGuid later reads. Ids with three or fewer parts pass
        /// through unchanged.
        /// </summary>
        private static string MakeId(string fullUserId)
        {
            string[] temp = fullUserId.Split(new[] 
                { EcmNativeReference.Separator }, StringSplitOptions.None);
            if (temp.Length > EcmNativeReference.EcmNativeUserReferencePartsCount)
                return string.Format("{0}::{1}::{2}", temp[0], temp[1], temp[3]);
            return fullUserId;
        }

        #region Converters from ECM to MembershipManager entities
        
        /// <summary>
        /// Domain is the first non-empty part of FullUserID, and CanChangePassword is always false
        /// for these users.
        /// </summary>
        private static User ConvertFromEcmBuiltinUser(UserInfo user)
        {
            return new User
            {
                Name = user.UserName,
                AccountEnabled = !user.AccountDisabled,
                CanChangePassword = false,
                Domain = user.FullUserID.Split(new[] { EcmNativeReference.Separator }, StringSplitOptions.RemoveEmptyEntries)[0],
                Description = user.Description,
                Email = user.Email,
                FullName = user.FullName,
                MustChangePassword = user.MustChangePassword,
                NativeReference = new NativeUserRef(MakeId(user.FullUserID)),
                ProviderType = AuthenticationProviderType.EcmBuiltIn,
                Title = user.Title,

            };
        }

        /// <summary>
        /// The native reference is "built-in::" followed by the group ID, which is the layout
        /// ParseGroupDomain and ParseGroupId expect.
        /// </summary>
        private static ExternalGroup ConvertFromEcmBuiltinGroup(GroupInfo ecmGroup)
        {
            return new ExternalGroup
                       {
                           Name = ecmGroup.Name,
                           Description = ecmGroup.Description,
                           Domain = EcmOperation.ECMBuiltIn,
                           NativeReference = new NativeGroupRef(string.Format("{1}{2}{0}", 
                               ecmGroup.ID, EcmOperation.ECMBuiltIn, EcmNativeReference.Separator)),
                       };
        }


        #endregion
    }
}
