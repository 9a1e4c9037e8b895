/*
 * Stand-in for the ECM server's client API (Agilent.ECMAPI): the server side.
 * No network: the server address that callers pass is only a name. The server's state lies in the folder named
 * by the setting EcmStubDataFolder (environment variable, else appSettings key; default: EcmStub under the temp
 * directory): users, groups, licences, privileges and settings in ecm.xml, folders and files as a real directory
 * tree under files\. An object id of a folder or file is its path below that tree ("\" is the root).
 * Users and groups are filled in ecm.xml by hand (the README gives its format); the rest the stand-in writes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Agilent.ECMAPI
{
    internal static class EcmServer
    {
        internal const string DataFolderSetting = "EcmStubDataFolder";
        internal const string BuiltInDomain = "built-in";
        internal const string RootId = "\\";
        internal const int InvalidPathCode = -2147221304;

        private static readonly object Sync = new object();

        internal static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(DataFolderSetting);
                if (string.IsNullOrEmpty(folder))
                    folder = ConfigurationManager.AppSettings[DataFolderSetting];
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetTempPath(), "EcmStub");
                return folder;
            }
        }

        private static string DataFile { get { return Path.Combine(DataFolder, "ecm.xml"); } }

        internal static T Read<T>(Func<EcmData, T> read)
        {
            lock (Sync)
                return read(Load());
        }

        internal static T Change<T>(Func<EcmData, T> change)
        {
            lock (Sync)
            {
                EcmData data = Load();
                T result = change(data);
                Save(data);
                return result;
            }
        }

        private static EcmData Load()
        {
            EcmData data = null;
            if (File.Exists(DataFile))
                using (var stream = File.OpenRead(DataFile))
                    data = (EcmData)new DataContractSerializer(typeof(EcmData)).ReadObject(stream);
            if (data == null)
            {
                data = new EcmData { DomainID = Guid.NewGuid().ToString() };
                Save(data);
            }
            data.Users = data.Users ?? new List<EcmUser>();
            data.Groups = data.Groups ?? new List<EcmGroup>();
            data.Licences = data.Licences ?? new List<EcmLicence>();
            data.Privileges = data.Privileges ?? new List<EcmPrivilege>();
            data.Settings = data.Settings ?? new List<EcmSetting>();
            foreach (var group in data.Groups)
                group.UserIds = group.UserIds ?? new List<string>();
            return data;
        }

        private static void Save(EcmData data)
        {
            Directory.CreateDirectory(DataFolder);
            string temp = DataFile + ".tmp";
            using (var stream = File.Create(temp))
                new DataContractSerializer(typeof(EcmData)).WriteObject(stream, data);
            if (File.Exists(DataFile))
                File.Delete(DataFile);
            File.Move(temp, DataFile);
        }

        internal static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)).Select(b => b.ToString("x2")));
        }

        internal static bool SameDomain(string domain, string other)
        {
            return string.Equals(string.IsNullOrEmpty(domain) ? BuiltInDomain : domain,
                string.IsNullOrEmpty(other) ? BuiltInDomain : other, StringComparison.OrdinalIgnoreCase);
        }

        #region Folder tree

        private static string FilesRoot
        {
            get
            {
                string root = Path.Combine(DataFolder, "files");
                Directory.CreateDirectory(root);
                return root;
            }
        }

        internal static string[] SplitId(string id)
        {
            return (id ?? string.Empty).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static string MakeId(IEnumerable<string> parts)
        {
            return "\\" + string.Join("\\", parts.ToArray());
        }

        /// <summary>The place in the directory tree of a folder or file id.</summary>
        internal static string Locate(ECMObjectID id)
        {
            return SplitId(id == null ? null : id.StringValue).Aggregate(FilesRoot, Path.Combine);
        }

        /// <summary>Finds a folder or file by its path, names compared without case.</summary>
        internal static ECMObjectID Resolve(string path)
        {
            string current = FilesRoot;
            var found = new List<string>();
            foreach (string part in SplitId(path))
            {
                string entry = Directory.Exists(current)
                    ? Directory.GetFileSystemEntries(current).Select(Path.GetFileName)
                        .FirstOrDefault(name => string.Equals(name, part, StringComparison.OrdinalIgnoreCase))
                    : null;
                if (entry == null)
                    throw new ECMException(InvalidPathCode, "Invalid path specified: " + path);
                found.Add(entry);
                current = Path.Combine(current, entry);
            }
            return new ECMObjectID(MakeId(found));
        }

        #endregion
    }

    [DataContract(Name = "EcmServer", Namespace = "")]
    internal class EcmData
    {
        [DataMember] public string DomainID;
        [DataMember] public int LastPrivilegeGroup;
        [DataMember] public List<EcmUser> Users = new List<EcmUser>();
        [DataMember] public List<EcmGroup> Groups = new List<EcmGroup>();
        [DataMember] public List<EcmLicence> Licences = new List<EcmLicence>();
        [DataMember] public List<EcmPrivilege> Privileges = new List<EcmPrivilege>();
        [DataMember] public List<EcmSetting> Settings = new List<EcmSetting>();

        internal EcmUser FindUser(string domain, string userName)
        {
            return Users.FirstOrDefault(u => EcmServer.SameDomain(u.Domain, domain)
                && string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
        }
    }

    [DataContract(Name = "User", Namespace = "")]
    internal class EcmUser
    {
        [DataMember] public string Id;
        [DataMember] public string Domain;
        [DataMember] public string UserName;
        [DataMember] public string PasswordHash;
        [DataMember] public string FullName;
        [DataMember] public string Email;
        [DataMember] public string Description;
        [DataMember] public string Title;
        [DataMember] public bool Disabled;
        [DataMember] public bool MustChangePassword;
    }

    [DataContract(Name = "Group", Namespace = "")]
    internal class EcmGroup
    {
        [DataMember] public string Id;
        [DataMember] public string Domain;
        [DataMember] public string Name;
        [DataMember] public string Description;
        [DataMember] public List<string> UserIds = new List<string>();
    }

    [DataContract(Name = "Licence", Namespace = "")]
    internal class EcmLicence
    {
        [DataMember] public string Id;
        [DataMember] public string UserId;
        [DataMember] public string Account;
    }

    [DataContract(Name = "Privilege", Namespace = "")]
    internal class EcmPrivilege
    {
        [DataMember] public string Id;
        [DataMember] public int GroupId;
        [DataMember] public int GroupType;
        [DataMember] public string Name;
        [DataMember] public string AlternateID;
        [DataMember] public enumPrivilegeActionType ActionType;
        [DataMember] public bool IsEnabled;
    }

    [DataContract(Name = "Setting", Namespace = "")]
    internal class EcmSetting
    {
        [DataMember] public string Level;
        [DataMember] public string Application;
        [DataMember] public string Code;
        [DataMember] public string Value;
    }
}
