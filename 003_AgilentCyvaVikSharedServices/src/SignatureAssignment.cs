/*
 * Loads a project's signature settings from the entity client when constructed and keeps them as
 * editable local state: the maximum level, the reasons, the level descriptions, and a map from
 * principal id to assigned level. AssignLevel and the property setters change only this local
 * state; nothing reaches the server until Update sends it through ToServerRole. AssignedLevels
 * asks the security service for every mapped user, internal group and mapped group. It keeps those
 * that pass the project permission filter for signing or revoking, and pairs each with its
 * assigned level or the first default level. GetCurrentUserSignatureLevel looks up the current
 * user's own entry and falls back to group entries only when the user is not mapped.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices.Exceptions;
using Agilent.CyvaVik.SharedServices.Helpers;
using Agilent.CyvaVik.SharedServices.Properties;
using Agilent.CyvaVik.SharedServices.Security;

namespace Agilent.CyvaVik.SharedServices
{
    public class SignatureAssignment
    {
        /// <summary>
        /// Both permission names are resolved on every GetValidPrincipals call. The resulting
        /// references are what principals are filtered against.
        /// </summary>
        private const string SignDataFilesPermissionName = "Sign_Data_Files";
        private const string RevokeDataFilesPermissionName = "Revoke_Data_Files";

        // For the use in business logic
        private Connection _connection;

        /// <summary>
        /// The as cast gives null for an entity that is not a Project. Update and AssignedLevels
        /// both use _project.Reference, so callers must pass a Project.
        /// </summary>
        private readonly Project _project;

        /// <summary>
        /// Holds the server snapshot from construction until ToServerRole replaces it with the
        /// outgoing data.
        /// </summary>
        private EntityServices.Projects.SignatureAssignment _innerData;
        private int _maxLevel;
        /// <summary>
        /// Keys are principal ids parsed from the server's string keys, and ToServerRole turns them
        /// back into strings.
        /// </summary>
        private Dictionary<int, SignatureLevel> _assignedLevels;
        private List<string> _reasons;
        private List<SignatureLevel> _levels;
        private Dictionary<int, IPrincipal> _allValidPrincipals;
        /// <summary>
        /// These reasons are used only when the server returns none. The constructor copies them
        /// into a new list, so edits never touch this shared static list.
        /// </summary>
        private static readonly List<string> DefaultReasons = new List<string>()
                                                                  {
                                                                      SignatureLevels.DefaultReason1,
                                                                      SignatureLevels.DefaultReason2,
                                                                      SignatureLevels.DefaultReason3,
                                                                      SignatureLevels.DefaultReason4,
                                                                      SignatureLevels.DefaultReason5
                                                                  };

        /// <summary>
        /// Supplies the level reported for principals that have no entry; AssignedLevels always
        /// uses element 0, which is Level 1.
        /// </summary>
        private readonly List<SignatureLevel> _defaultSignaturelevels = new List<SignatureLevel>()
                                                                            {
                                                                                new SignatureLevel() { Level = 1, Description = SignatureLevels.Level1},
                                                                                new SignatureLevel() { Level = 2, Description = SignatureLevels.Level2},
                                                                                new SignatureLevel() { Level = 3, Description = SignatureLevels.Level3},
                                                                                new SignatureLevel() { Level = 4, Description = SignatureLevels.Level4},
                                                                                new SignatureLevel() { Level = 5, Description = SignatureLevels.Level5}
                                                                            };

        internal SignatureAssignment(Connection connection, Entity project)
        {
            this._connection = connection;
            _project = project as Project;
            // The constructor makes a server call, so creating an instance fails if that read
            // fails.
            _innerData = _connection.InnerConnection.EntityClient.ReadProjectSignatures(project.Reference);
            _maxLevel = _innerData.MaxLevel;
            // A server key that is not numeric makes construction throw DataFormatException.
            _assignedLevels = this.ToExternalSignature(_innerData.AssignedLevels);
            // For example, if the server sends zero reasons, a fresh copy of the five default
            // reasons is used; otherwise the server's own list object is kept.
            _reasons = _innerData.Reasons.Count > 0 ? _innerData.Reasons : new List<string>(DefaultReasons);
            _levels = _innerData.Levels.Select(signatureLevel => new SignatureLevel()
            {
                Description = signatureLevel.Description,
                Level = signatureLevel.Level
            }).ToList();
        }

        /// <summary>
        /// Ids of zero or below are rejected. An existing entry for the same id is overwritten, and
        /// the level is stored exactly as passed.
        /// </summary>
        public void AssignLevel(IPrincipal principal, SignatureLevel level)
        {
            if (principal == null)
            {
                throw new System.ArgumentNullException("principal");
            }
            if (principal.PrincipalId <= 0)
            {
                throw new System.ArgumentException("A valid principal must be specified");
            }
            _assignedLevels[principal.PrincipalId] = level;
        }

        /// <summary>
        /// The live list is returned, so a caller's additions or removals are what Update will
        /// send.
        /// </summary>
        public List<string> SignatureReasons
        {
            get { return _reasons; }
            set { _reasons = value; }
        }

        public int MaximumSupportedLevels
        {
            // This is a fixed value of 5, independent of MaxLevel and of how many entries Levels
            // holds.
            get { return 5; }
        }

        public int MaxLevel
        {
            get { return _maxLevel; }
            set { _maxLevel = value; }
        }

        public List<SignatureLevel> Levels
        {
            get { return _levels; }
            set { _levels = value; }
        }

        public Dictionary<IPrincipal, SignatureLevel> AssignedLevels
        {
            get
            {
                // Every read makes several security-service calls and rebuilds
                // _allValidPrincipals, then returns a new dictionary keyed by principal id through
                // IdComparer.
                _allValidPrincipals = GetValidPrincipals();
                Dictionary<IPrincipal, SignatureLevel> assignedPrincipals = new Dictionary<IPrincipal, SignatureLevel>(Principal.IdComparer);
                foreach (var validPrincipal in _allValidPrincipals)
                {
                    SignatureLevel signatureLevel;
                    var hasSignatureLevel = _assignedLevels.TryGetValue(validPrincipal.Key, out signatureLevel);
                    if (hasSignatureLevel)
                    {
                        assignedPrincipals.Add(validPrincipal.Value, signatureLevel);
                    }
                    else
                    {
                        // For example, a valid principal with id 7 and no entry appears with Level
                        // 1. That default is not written to _assignedLevels, so Update does not
                        // send it, and the same shared default object is returned for every such
                        // principal.
                        assignedPrincipals.Add(validPrincipal.Value, _defaultSignaturelevels[0]);
                    }
                }
                return assignedPrincipals;
            }
        }

        public void Update()
        {
            // ToServerRole also replaces _innerData with the data being sent.
            _connection.InnerConnection.EntityClient.UpdateProjectSignatures(_project.Reference, this.ToServerRole());
        }

        private Dictionary<int, SignatureLevel> ToExternalSignature(LazySerializableDictionary assignedLevels)
        {
            var signatureLevels = new Dictionary<int, SignatureLevel>();

            foreach (var key in assignedLevels.Keys)
            {
                try
                {
                    // For example, the key "12" becomes 12, while "abc" raises FormatException,
                    // which is rethrown as DataFormatException.
                    int id = int.Parse(key);
                    EntityServices.Projects.SignatureLevel level;
                    bool found = assignedLevels.TryGet(key, out level);
                    if (assignedLevels.Contains(key))
                    {
                        // Two keys that parse to the same id, such as "7" and "07", would make Add
                        // throw.
                        signatureLevels.Add(id, new SignatureLevel() { Level = level.Level, Description = level.Description });
                    }
                }
                catch (System.FormatException)
                {
                    throw new DataFormatException();
                }
            }

            return signatureLevels;
        }

        internal EntityServices.Projects.SignatureAssignment ToServerRole()
        {
            LazySerializableDictionary assignments = new LazySerializableDictionary();

            foreach (var assignedLevel in _assignedLevels)
            {
                // Ids are written back with ToString, which round-trips with the int.Parse in
                // ToExternalSignature.
                assignments.Set(assignedLevel.Key.ToString(), new EntityServices.Projects.SignatureLevel() { Description = assignedLevel.Value.Description, Level = assignedLevel.Value.Level });
            }

            var levels = _levels.Select(signatureLevel => new EntityServices.Projects.SignatureLevel()
            {
                Description = signatureLevel.Description,
                Level = signatureLevel.Level
            }).ToList();

            // Reasons is passed as the same list object the caller may still hold, while the
            // levels are copied into new server objects.
            _innerData = new EntityServices.Projects.SignatureAssignment()
                             {
                                 AssignedLevels = assignments,
                                 MaxLevel = _maxLevel,
                                 Reasons = _reasons,
                                 Levels = levels
                             };
            return _innerData;
        }

        /// <summary>
        /// The lookup order is the mapped user's own entry first, then the user's mapped groups,
        /// then the user's internal groups. The first non-null level wins. Groups are searched only
        /// when the user is not mapped, so a mapped user without an entry gets null.
        /// </summary>
        public SignatureLevel GetCurrentUserSignatureLevel()
        {
            SignatureLevel signatureLevel;
            try
            {

                var user = _connection.Security.GetMappedUserById(_connection.CurrentUser.UserId);
                _assignedLevels.TryGetValue(user.PrincipalId, out signatureLevel);
                // TryGetValue sets signatureLevel to null when the id is missing, so this one
                // check covers both a missing entry and one stored as null.
                if (signatureLevel != null) return signatureLevel;
            }
            //if the user is not mapped, we look for the User groups
            catch (Agilent.CyvaVik.Security.UserIsNotMappedException)
            {
                try
                {
                    var groups = _connection.Security.GetAllMappedGroupsOfUser(_connection.CurrentUser.UserId);
                    foreach (var g in groups)
                    {
                        _assignedLevels.TryGetValue(g.PrincipalId, out signatureLevel);
                        if (signatureLevel != null) return signatureLevel;
                    }


                    var internalGroups = _connection.Security.GetInternalGroupsOfUser(_connection.CurrentUser.UserId);
                    foreach (var internlGroup in internalGroups)
                    {
                        _assignedLevels.TryGetValue(internlGroup.PrincipalId, out signatureLevel);
                        if (signatureLevel != null) return signatureLevel;
                    }

                }
                catch (System.Exception)
                {
                    // Any failure while reading group memberships yields null, the same result as
                    // finding no level.
                    return null;

                }
            }
            return null;


        }


        private Dictionary<int, IPrincipal> GetValidPrincipals()
        {
            // Each call resolves both permissions again on the security service.
            var permissionRefs = new[] { _connection.Security.ResolvePermission(SignDataFilesPermissionName).Reference,
                                        _connection.Security.ResolvePermission(RevokeDataFilesPermissionName).Reference};

            Dictionary<int, IPrincipal> allPrincipals = new Dictionary<int, IPrincipal>();

            var users = _connection.Security.GetAllMappedUsers();
            foreach (var user in users)
            {
                // Users and both kinds of group share one dictionary, and Add throws on a repeated
                // id, so principal ids must be distinct across all three lists.
                allPrincipals.Add(user.PrincipalId, user);
            }

            var internalGroups = _connection.Security.GetAllInternalGroups();
            // A null group list is skipped, as if it were empty.
            if (internalGroups != null)
            {
                foreach (var internalGroup in internalGroups)
                {
                    allPrincipals.Add(internalGroup.PrincipalId, internalGroup);
                }
            }

            var externalGroups = _connection.Security.GetAllMappedGroups();
            if (externalGroups != null)
            {
                foreach (var externalGroup in externalGroups)
                {
                    allPrincipals.Add(externalGroup.PrincipalId, externalGroup);
                }
            }
            var allPrincipalRefs = allPrincipals.Select(o => new PrincipalRef(o.Key)).ToArray();

            // One batched server call filters every collected principal against both permissions
            // for this project.
            var validRefs = _connection.InnerConnection.SecurityClient.FilterPrincipalsByPermissions(_project.Reference, allPrincipalRefs, permissionRefs);

            _allValidPrincipals = new Dictionary<int, IPrincipal>();

            // Membership is checked by building a new PrincipalRef for each id and comparing it
            // through PrincipalRef's Equals.
            foreach (var allValidPrincipal in allPrincipals.Where(allValidPrincipal => validRefs.Contains(new PrincipalRef(allValidPrincipal.Key))))
            {
                _allValidPrincipals.Add(allValidPrincipal.Key, allValidPrincipal.Value);
            }

            return _allValidPrincipals;
        }
    }
}
