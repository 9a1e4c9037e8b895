using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Security.Service
{
    /// <summary>
    /// The whole security configuration as the data folder keeps it (store "Security"): permissions,
    /// groups of permissions, roles, the mapped users and groups, internal groups, the internal
    /// provider's own users, the access control lists of the data objects, the policy and the tickets
    /// issued. Ids of all its objects come from one counter.
    /// </summary>
    [DataContract(Name = "Security")]
    internal class SecurityStore
    {
        [DataMember] public int NextId = 1;
        [DataMember] public int EverythingRoleId;
        [DataMember] public int EveryonePrincipalId;
        /// <summary>The user whose ticket everybody gets while no provider asks for sign-in.</summary>
        [DataMember] public int DefaultUserId;
        /// <summary>Set once the first provider (with its administrator) has been activated.</summary>
        [DataMember] public bool Configured;
        [DataMember] public UserSecurityPolicy Policy;
        [DataMember] public List<Permission> Permissions = new List<Permission>();
        [DataMember] public List<PermissionGroup> PermissionGroups = new List<PermissionGroup>();
        [DataMember] public List<RoleRecord> Roles = new List<RoleRecord>();
        [DataMember] public List<UserRecord> Users = new List<UserRecord>();
        [DataMember] public List<ExternalGroup> Groups = new List<ExternalGroup>();
        [DataMember] public List<InternalGroupRecord> InternalGroups = new List<InternalGroupRecord>();
        [DataMember] public List<InternalUserRecord> InternalUsers = new List<InternalUserRecord>();
        [DataMember] public List<AclRecord> Acls = new List<AclRecord>();
        [DataMember] public List<TicketRecord> Tickets = new List<TicketRecord>();

        public int NewId()
        {
            return NextId++;
        }

        public AclRecord FindAcl(int dataObjectId)
        {
            return Acls.FirstOrDefault(a => a.DataObjectId == dataObjectId);
        }

        public RoleRecord FindRole(RoleRef roleRef)
        {
            return roleRef == null ? null : Roles.FirstOrDefault(r => r.Role.Reference.Id == roleRef.Id);
        }

        public IEnumerable<int> PermissionIdsOfRole(int roleId)
        {
            return roleId == EverythingRoleId
                ? Permissions.Select(p => p.Reference.Id)
                : Roles.Where(r => r.Role.Reference.Id == roleId).SelectMany(r => r.PermissionIds);
        }

        /// <summary>Drops the role assignments of a principal on every data object.</summary>
        public void RemovePrincipal(int principalId)
        {
            foreach (var acl in Acls)
                acl.Assignments.RemoveAll(a => a.PrincipalId == principalId);
        }
    }

    [DataContract]
    internal class RoleRecord
    {
        [DataMember] public Role Role;
        [DataMember] public List<int> PermissionIds = new List<int>();
    }

    /// <summary>A user mapped into the configuration, with its sign-in state.</summary>
    [DataContract]
    internal class UserRecord
    {
        [DataMember] public User User;
        [DataMember] public int FailedAttempts;
        [DataMember] public DateTime? LockedUntilUtc;

        public bool IsLocked
        {
            get { return LockedUntilUtc.HasValue && LockedUntilUtc.Value > DateTime.UtcNow; }
        }
    }

    [DataContract]
    internal class InternalGroupRecord
    {
        [DataMember] public InternalGroup Group;
        [DataMember] public List<int> UserIds = new List<int>();
    }

    /// <summary>A user of the internal provider with its salted password hash (PBKDF2).</summary>
    [DataContract]
    internal class InternalUserRecord
    {
        private const int Iterations = 10000;

        [DataMember] public User User;
        [DataMember] public string Salt;
        [DataMember] public string Hash;

        public void SetPassword(string password)
        {
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            Salt = Convert.ToBase64String(salt);
            Hash = ComputeHash(password, salt);
            User.LastPasswordChangeUtc = DateTime.UtcNow;
        }

        public bool CheckPassword(string password)
        {
            return Hash != null && Hash == ComputeHash(password ?? string.Empty, Convert.FromBase64String(Salt));
        }

        private static string ComputeHash(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations))
                return Convert.ToBase64String(pbkdf2.GetBytes(32));
        }
    }

    /// <summary>The role assignments of one data object that does not inherit them.</summary>
    [DataContract]
    internal class AclRecord
    {
        [DataMember] public int DataObjectId;
        [DataMember] public List<Assignment> Assignments = new List<Assignment>();
    }

    [DataContract]
    internal class Assignment
    {
        [DataMember] public int PrincipalId;
        [DataMember] public int RoleId;
    }

    [DataContract]
    internal class TicketRecord
    {
        [DataMember] public string Key;
        [DataMember] public DateTime ExpiresUtc;
    }

    /// <summary>
    /// The active authentication provider, a section of the server's configuration.
    /// </summary>
    [XmlType("AuthenticationProvider")]
    public class AuthenticationProviderSection
    {
        public AuthenticationProviderType Type { get; set; }
    }

    /// <summary>
    /// The one shared copy of the security configuration: read from the data folder at first use,
    /// changed under <see cref="Lock"/> and written through after each change.
    /// </summary>
    internal static class SecurityState
    {
        public const string StoreName = "Security";
        public static readonly object Lock = new object();
        private static SecurityStore _store;
        private static string _loadedFrom;

        /// <summary>The store; callers hold <see cref="Lock"/>.</summary>
        public static SecurityStore Store
        {
            get
            {
                if (_store == null || _loadedFrom != DataFolder.Path)
                {
                    _loadedFrom = DataFolder.Path;
                    _store = DataFolder.Load<SecurityStore>(StoreName);
                    if (_store == null)
                    {
                        _store = CreateInitialStore();
                        Save();
                    }
                }
                return _store;
            }
        }

        public static void Save()
        {
            DataFolder.Save(StoreName, _store);
        }

        public static T Read<T>(Func<SecurityStore, T> read)
        {
            lock (Lock)
                return read(Store);
        }

        public static void Change(Action<SecurityStore> change)
        {
            lock (Lock)
            {
                change(Store);
                Save();
            }
        }

        public static T Change<T>(Func<SecurityStore, T> change)
        {
            lock (Lock)
            {
                var result = change(Store);
                Save();
                return result;
            }
        }

        /// <summary>A copy that callers may change without touching the store.</summary>
        public static T Copy<T>(T value) where T : class
        {
            if (value == null)
                return null;
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// First start: the permissions and groups of permissions that the code names, the role
        /// Everything, the principal Everyone and the default policy.
        /// </summary>
        private static SecurityStore CreateInitialStore()
        {
            var store = new SecurityStore
            {
                Policy = new UserSecurityPolicy
                {
                    MinimumPasswordLength = 0,
                    PasswordExpirationPeriodDays = 0,
                    MaximumFailedLoginAttempts = 3,
                    UserAutoLockTimeMinutes = 5,
                    LockUITimeMinutes = 0
                }
            };
            // Type is the subsystem: 1 administrative, 2 instrument, 3 project.
            var seeds = new[]
            {
                new { Group = "Administration", Type = 1, Keys = new[] { "Components_Manage", "Security_Manage", "Controller_Edit", "Printer_Edit" },
                      Names = new[] { "Manage components", "Manage security", "Edit instrument controllers", "Edit printers" } },
                new { Group = "Instrument", Type = 2, Keys = new[] { "Instrument_View", "Instrument_Edit", "Instrument_Access_Edit", "Instrument_Service" },
                      Names = new[] { "View instruments", "Edit instruments", "Edit access to instruments", "Service instruments" } },
                new { Group = "Project", Type = 3, Keys = new[] { "Project_View", "Project_Edit", "Project_Access_Edit", "Sign_Data_Files", "Revoke_Data_Files" },
                      Names = new[] { "View projects", "Edit projects", "Edit access to projects", "Sign data files", "Revoke data file signatures" } },
            };
            foreach (var seed in seeds)
            {
                var group = new PermissionGroup { Reference = new PermissionGroupRef(store.NewId()), Name = seed.Group, Description = seed.Group };
                store.PermissionGroups.Add(group);
                for (int i = 0; i < seed.Keys.Length; i++)
                {
                    store.Permissions.Add(new Permission
                    {
                        Reference = new PermissionRef(store.NewId()),
                        AlternateId = seed.Keys[i],
                        Name = seed.Names[i],
                        Description = seed.Names[i],
                        GroupId = group.Reference,
                        Type = seed.Type
                    });
                }
            }
            store.EverythingRoleId = store.NewId();
            store.Roles.Add(new RoleRecord
            {
                Role = new Role { Reference = new RoleRef(store.EverythingRoleId), Name = "Everything", Description = "All permissions" }
            });
            store.EveryonePrincipalId = store.NewId();
            return store;
        }
    }
}
