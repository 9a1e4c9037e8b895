/*
 * Reads Windows users and groups through System.DirectoryServices.AccountManagement and returns
 * them as the application's User and ExternalGroup objects. Every create, update, delete, password
 * and membership-change call here throws OperationNotAllowedByProvider. Each read opens a
 * PrincipalContext from the abstract GetContext for the domain that GetDomain reports. It resolves
 * the object by SID, or by SAM account name for the by-name lookups, converts it with the abstract
 * ConvertUser or ConvertGroup, and disposes the context before returning. Batch reads bucket
 * references by lowercased domain so that one context serves each domain. Every caught exception
 * passes through TranslateExceptionUser or TranslateExceptionGroup, and no fields hold state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;

using Agilent.CyvaVik.Security.Data;
using System.Linq;
using System.Management;
using System.DirectoryServices;
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.Exceptions;
using Agilent.CyvaVik.SharedServices.Exceptions;


namespace Agilent.CyvaVik.Security.WindowsMembershipManager
{
    /// <summary>
    /// Derived classes supply the domain-specific pieces: how a context is opened, how principals
    /// map to application objects, and optionally how references encode a domain through the
    /// GetDomain and GetSid overrides.
    /// </summary>
    public abstract class MembershipManagerBase : IMembershipManager
    {
        #region Abstract base class methods
        /// <summary>
        /// Every lookup below depends on GetContext(string domain), and results reach callers only
        /// through ConvertUser and ConvertGroup, so these members decide what a read returns.
        /// </summary>
        public abstract string[] GetAllAvailableDomains();
        public abstract Data.AuthenticationProviderType Type { get; }
        public abstract UserValidationResult ValidateUser(string userName, string domain, string password);
        public abstract User[] SearchUsers(string pattern, string domain);
        public abstract ExternalGroup[] SearchGroups(string pattern, string domain);
        protected abstract PrincipalContext GetContext(string domain);
        protected abstract PrincipalContext GetContext(string domain, string userName, string password);
        protected abstract User ConvertUser(UserPrincipal winUser);
        protected abstract ExternalGroup ConvertGroup(GroupPrincipal winGroup);
        protected abstract UserPrincipal UserToUserPrincipal(UserPrincipal winUser, User user);
        protected abstract GroupPrincipal GroupToGroupPrincipal(GroupPrincipal winGroup, ExternalGroup group);

        #endregion
        #region IMembershipManager Members

        /// <summary>
        /// All implementations must provide a safe
        ///    hash code that describes the current execution context
        /// </summary>
        public string ExecutionContextHash { get { return string.Empty; } }

        /// <summary>
        /// Returns external auth token (if supported)
        /// </summary>
        public string GetExtAuthToken()
        {
            // No external token is offered, so callers get null rather than an exception.
            return null;
        }

        /// <summary>
        /// The provider is read-only, so each mutating member fails immediately without touching
        /// the directory.
        /// </summary>
        public User CreateUser(User userPrototype, string defaultPassword)
        {
            throw new OperationNotAllowedByProvider();
        }

        public User UpdateUser(User user)
        {
            throw new OperationNotAllowedByProvider();
        }

        /// <summary>
        /// DeleteUser is the only mutating member marked virtual, so a derived class may replace
        /// this refusal.
        /// </summary>
        public virtual void DeleteUser(NativeUserRef userRef)
        {
            throw new OperationNotAllowedByProvider();
        }

        public User GetUserByRef(NativeUserRef userRef)
        {
            // The context and the principal are both disposed when the using blocks exit, after
            // ConvertUser has produced the result.
            try
            {
                
                using (PrincipalContext context = GetContext(GetDomain(userRef)))
                using (UserPrincipal winUser = GetUserPrincipal(userRef, context))
                    return ConvertUser(winUser);
                    
            }
            catch (Exception e)
            {
                // Not-found and argument errors pass through unchanged, and other failures are
                // mapped to application exception types.
                throw TranslateExceptionUser(e);
            }
        }

        /// <summary>
        /// Return a list of users by refs
        /// </summary>
        public User[] GetUsersByRefBatch(NativeUserRef[] userRefs)
        {
            // A null array fails on Length inside the try block, so it surfaces as a translated
            // exception. An empty array yields an empty result.
            try
            {
                // Output order follows the domain buckets, not the input. Refs [a in X, b in Y, c
                // in X] come back as [a, c, b]. The first failing lookup aborts the whole batch,
                // so no partial result is returned.
                List<User> acc = new List<User>(userRefs.Length);
                // PrincipalContext does not support memberships accross domains 
                // Group users by domain first and then iterate through all users 
                // and aggregate the results

                // group by domain
                foreach (var part in from name in userRefs
                                     group name by GetDomain(name).ToLower()
                                         into part
                                         select part.AsEnumerable())
                {
                    // The context is opened with the domain of the bucket's first element. Bucket
                    // keys are lowercased, so refs whose domains differ only in case share this
                    // single context.
                    using (PrincipalContext context = GetContext(GetDomain(part.First()))) 
                        foreach (var name in part)
                            using(UserPrincipal winUser = GetUserPrincipal(name, context))
                                acc.Add(ConvertUser(winUser));
                }

                // With the base GetDomain every ref has an empty domain, so all refs fall into one
                // bucket and one context.
                return acc.ToArray();
            }
            catch (Exception e)
            {
                throw TranslateExceptionUser(e);
            }
        }

        public User GetUserByName(string name, string domain)
        {
            try
            {
                // This is a query-by-example lookup: an unsaved UserPrincipal with only
                // SamAccountName set serves as the search filter for PrincipalSearcher.
                using (PrincipalContext context = GetContext(domain))
                using (UserPrincipal user = new UserPrincipal(context))
                {
                    user.SamAccountName = name;
                    using (PrincipalSearcher searcher  = new PrincipalSearcher(user))
                    {
                        // FindOne returns the first match or null. The as-cast also yields null if
                        // the match is not a UserPrincipal, and either case reaches the not-found
                        // branch.
                        using (UserPrincipal found = searcher.FindOne() as UserPrincipal)
                        {
                            // TranslateExceptionUser returns UserNotFoundException unchanged, so
                            // the caller receives this exact exception and message.
                            if (found == null) throw new UserNotFoundException(
                                string.Format("User {0} is not found in {1} domain.", name, domain));

                            return ConvertUser(found);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw TranslateExceptionUser(e);
            }
        }

        public void SetPassword(NativeUserRef userRef, string password)
        {
            throw new OperationNotAllowedByProvider();
        }

        public void SetUserIsEnabled(NativeUserRef userRef, bool isEnabled)
        {
            throw new OperationNotAllowedByProvider();
        }

        public ExternalGroup[] GetGroupsOfUser(NativeUserRef userRef)
        {
            try
            {
                // Only groups the user belongs to directly, as reported by GetGroups, are
                // collected. Non-group principals in that result are skipped.
                List<ExternalGroup> res = new List<ExternalGroup>();
                // find user and build a list of groups
                using (PrincipalContext context = GetContext(GetDomain(userRef)))
                using (UserPrincipal winUser = GetUserPrincipal(userRef, context))
                using (PrincipalSearchResult<Principal> result = winUser.GetGroups())
                    foreach (Principal p in result)
                    {
                        // Results are typed as Principal, so the cast filters out anything that is
                        // not a GroupPrincipal before ConvertGroup is called.
                        GroupPrincipal winGroup = p as GroupPrincipal;
                        // if this is a group
                        if (winGroup != null)
                        {
                            res.Add(ConvertGroup(winGroup));
                        }
                    } //~ result

                return res.ToArray();
            }
            catch (Exception e)
            {
                throw TranslateExceptionUser(e);
            }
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
        /// Group reads use TranslateExceptionGroup, which maps fewer types than the user
        /// translator. An ArgumentException from GetGroupPrincipal therefore becomes
        /// ProviderNotAvailableException.
        /// </summary>
        public ExternalGroup GetGroupByRef(NativeGroupRef groupRef)
        {
            try
            {
                // find group
                using (PrincipalContext context = GetContext(GetDomain(groupRef)))
                using(GroupPrincipal winGroup = GetGroupPrincipal(groupRef, context))
                    return ConvertGroup(winGroup);
            }
            catch (Exception e)
            {
                throw TranslateExceptionGroup(e);
            }
        }

        public ExternalGroup GetGroupByName(string name, string domain)
        {
            try
            {
                // This mirrors GetUserByName: the SamAccountName filter on an unsaved
                // GroupPrincipal drives the search, and a null or non-group match raises
                // GroupNotFoundException.
                using (PrincipalContext context = GetContext(domain))
                using (GroupPrincipal group = new GroupPrincipal(context))
                {
                    group.SamAccountName = name;
                    using (PrincipalSearcher searcher = new PrincipalSearcher(group))
                    {
                        using (GroupPrincipal found = searcher.FindOne() as GroupPrincipal)
                        {
                            if (found == null) throw new GroupNotFoundException(
                                string.Format("Group {0} is not found in {1} domain.", name, domain));

                            return ConvertGroup(found);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw TranslateExceptionGroup(e);
            }
        }

        public User[] GetUsersFromGroup(NativeGroupRef groupRef)
        {
            try
            {
                // GetMembers(true) is recursive, so users in nested groups are flattened into this
                // list. Members that are not UserPrincipal, such as computers, are skipped.
                List<User> users = new List<User>();

                // find group
                using (PrincipalContext context = GetContext(GetDomain(groupRef)))
                using (GroupPrincipal winGroup = GetGroupPrincipal(groupRef, context))
                using (PrincipalSearchResult<Principal> result = winGroup.GetMembers(true))
                    // iterate membership list
                    foreach (Principal p in result)
                    {
                        UserPrincipal user = p as UserPrincipal;

                        // if this is a user
                        if (user != null)
                        {
                            users.Add(ConvertUser(user));

                        }
                    } //~ result

                return users.ToArray();
            }
            catch (Exception e)
            {
                throw TranslateExceptionGroup(e);
            }
        }

        public void AddUserToGroup(NativeGroupRef groupRef, NativeUserRef userRef)
        {
            throw new OperationNotAllowedByProvider();
        }

        public void RemoveUserFromGroup(NativeGroupRef groupRef, NativeUserRef userRef)
        {
            throw new OperationNotAllowedByProvider();
        }

        /// <summary>
        /// Return a list of groups by refs
        /// </summary>
        public ExternalGroup[] GetGroupsByRefBatch(NativeGroupRef[] groupRefs)
        {
            try
            {
                // This uses the same per-domain bucketing as GetUsersByRefBatch, with the same
                // reordering of results and all-or-nothing failure.
                List<ExternalGroup> acc = new List<ExternalGroup>(groupRefs.Length);
                // PrincipalContext does not support memberships accross domains 
                // Group groups by domain first and then iterate through all groups 
                // and aggregate the results

                // group by domain
                foreach (var part in from name in groupRefs
                                     group name by GetDomain(name).ToLower()
                                         into part
                                         select part.AsEnumerable())
                {
                    using (PrincipalContext context = GetContext(GetDomain(part.First())))
                        foreach (var name in part)
                            using(GroupPrincipal winGroup = GetGroupPrincipal(name, context))
                                acc.Add(ConvertGroup(winGroup));
                }

                return acc.ToArray();
            }
            catch (Exception e)
            {
                throw TranslateExceptionGroup(e);
            }
        }

        #endregion

        #region Utilities

        #region Directory Services implementation
        /// <summary>
        /// Find user principal by a user ref
        /// </summary>
        private UserPrincipal GetUserPrincipal(NativeUserRef userRef, PrincipalContext context)
        {

            try
            {
                // The lookup is always by SID, taken from GetSid. A ref whose Id is not a valid
                // SID for this context ends in one of the catch branches below.
                UserPrincipal user = UserPrincipal.FindByIdentity(context, IdentityType.Sid, GetSid(userRef));
                if (user == null) throw new UserNotFoundException("Unable to find the user identity in the domain");
                return user;

            }
            catch (UserNotFoundException)
            {
                 // UserNotFoundException, directory COM errors and PrincipalException subtypes
                 // (including MultipleMatchesException) are rethrown as-is so the translator can
                 // map them. Anything else becomes ArgumentException, without the inner exception.
                 throw;
            }
            catch (DirectoryServicesCOMException)
            {
                throw;
            }
            catch (PrincipalException)
            {
                throw;
            }
            catch
            {
                throw new ArgumentException("Error in retreiving user identity"); //Invalid user
            }
        }

        /// <summary>
        /// Find group principal by a group ref
        /// </summary>
        private GroupPrincipal GetGroupPrincipal(NativeGroupRef groupRef, PrincipalContext context)
        {
            try
            {                          
                // There is no PrincipalException branch here, unlike GetUserPrincipal, so a
                // PrincipalException from this lookup is replaced by ArgumentException.
                GroupPrincipal group = GroupPrincipal.FindByIdentity(context, IdentityType.Sid, GetSid(groupRef));
                // This is thrown without a message, unlike the user path.
                if (group == null) throw new GroupNotFoundException();
                return group;
            }
            catch (GroupNotFoundException)
            {
                throw;
            }
            catch (DirectoryServicesCOMException)
            {
                throw;
            }
            catch
            {
                throw new ArgumentException("Error in retreiving group identity");   //Invalid group
            }
        }

        /// <summary>
        /// Make a reference from a native user (may include domain)
        /// </summary>
        /// <param name="winUser"></param>
        protected virtual NativeUserRef MakeRef(UserPrincipal winUser)
        {
            // string.Format renders the SecurityIdentifier in its string form, and a null Sid
            // gives an empty string. Derived classes may override this to add a domain to the ref.
            return new NativeUserRef(string.Format("{0}", winUser.Sid));
        }

        /// <summary>
        /// Make a reference from a native group (may include domain)
        /// </summary>
        protected virtual NativeGroupRef MakeRef(GroupPrincipal winGroup)
        {
            return new NativeGroupRef(string.Format("{0}", winGroup.Sid));
        }

        /// <summary>
        /// Return sid for group or user reference
        /// May throw an exception if value is not user or group ref
        /// </summary>
        protected virtual string GetSid(NativeObjectRef value)
        {
            // In the base class a ref's Id is taken to be the SID itself, which is what
            // GetUserPrincipal and GetGroupPrincipal query by.
            return value.Id;
        }

        /// <summary>
        /// Return domain for native value
        /// May throw an exception if value is not user or group ref
        /// </summary>
        protected virtual string GetDomain(NativeObjectRef value)
        {
            // An empty domain means every ref maps to GetContext(""), and the batch methods put
            // all refs into a single bucket. Overrides must return non-null, because the batch
            // methods call ToLower on the result.
            return string.Empty;
        }


        /// <summary>
        /// Concat user login name and domain
        /// </summary>
        protected string CombineUserName(string login, string domain)
        {
            // With a null or empty domain, the login is returned unchanged.
            if (string.IsNullOrEmpty(domain))
                return login;

            if (login.Contains('\\'))
                return login;

            return string.Format("{0}\\{1}", domain, login);
        }

        protected string SplitUserName(string login)
        {
            string[] parts = login.Split('\\');
            if (parts.Length < 2)
                return login;
            return parts[parts.Length-1];
        }
        #endregion

        #region Exception handling

        /// <summary>
        /// Translates System.DirectoryServices.AccountManagement exceptions into 
        /// Security CyvaVik.Exceptions or SharedServices CyvaVik.SharedServices.Exceptions
        /// </summary>
        protected Exception TranslateExceptionUser(Exception e)
        {
            // in order of heritage
            if (e is MultipleMatchesException)
                return new UserAlreadyExistsException(e.Message, e);

            // Both directory duplicate conditions, several matches for one identity and an
            // existing principal, become UserAlreadyExistsException with the original kept as the
            // inner exception.
            if (e is PrincipalExistsException)
                return new UserAlreadyExistsException(e.Message, e);

            // InvalidOperationException is rewrapped in a new InvalidOperationException with a
            // fixed message, so the original text is available only through InnerException.
            if (e is InvalidOperationException)
                return new InvalidOperationException("WindowsMembershipManager error", e);

            // PrincipalOperationException maps to DuplicateKeyException.
            if (e is PrincipalOperationException)
                return new DuplicateKeyException("WindowsMembershipManager error", e);

            // PasswordException maps to ArgumentException and keeps its message.
            if (e is PasswordException)
                return new ArgumentException(e.Message, e);

            // These two types are returned as the same instance, so GetUserPrincipal's not-found
            // and ArgumentException errors reach callers unwrapped.
            if (e is UserNotFoundException)
                return e;

            if (e is ArgumentException)
                return e;

            // Every unmatched type, including DirectoryServicesCOMException, becomes
            // ProviderNotAvailableException.
            return new ProviderNotAvailableException(e.Message, e);
        }

        /// <summary>
        /// Translates System.DirectoryServices.AccountManagement exceptions into 
        /// Security CyvaVik.Exceptions or SharedServices CyvaVik.SharedServices.Exceptions
        /// </summary>
        protected Exception TranslateExceptionGroup(Exception e)
        {
            // in order of heritage
            if (e is MultipleMatchesException)
                return new GroupAlreadyExistsException(e.Message, e);

            // Duplicate conditions map to GroupAlreadyExistsException, as in the user translator.
            if (e is PrincipalExistsException)
                return new GroupAlreadyExistsException(e.Message, e);

            // InvalidOperationException is rewrapped here as well, with a fixed message.
            if (e is InvalidOperationException)
                return new InvalidOperationException("WindowsMembershipManager error", e);

            // Unlike the user translator, PrincipalOperationException maps to
            // GroupAlreadyExistsException rather than DuplicateKeyException.
            if (e is PrincipalOperationException)
                return new GroupAlreadyExistsException(e.Message, e);

            // Only GroupNotFoundException passes through unchanged. This translator has no
            // ArgumentException or PasswordException branch, so those fall to the final line.
            if (e is GroupNotFoundException)
                return e;

            // Everything else, including ArgumentException from GetGroupPrincipal, becomes
            // ProviderNotAvailableException.
            return new ProviderNotAvailableException(e.Message, e);
        }



        #endregion
        #endregion

        /// <summary>
        /// Each method opens and disposes its own context, so there is nothing to release here.
        /// </summary>
        public void Dispose()
        { }
    }

}
