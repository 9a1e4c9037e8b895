/*
 * Stand-in for the ECM server's client API (Agilent.ECMAPI): the calls on a logged-in connection, see EcmServer.cs.
 */
using System;
using System.IO;
using System.Linq;

namespace Agilent.ECMAPI
{
    public class ECM
    {
        public ECM(ECMConnection connection)
        {
            ECMConnection = connection;
        }

        public ECMConnection ECMConnection { get; private set; }

        public bool ChunkFoldersByDefault { get; set; }

        public bool ChunkFilesByDefault { get; set; }

        internal void EnsureConnected()
        {
            if (ECMConnection == null || !ECMConnection.Connected)
                throw new ECMException(-75, "Not logged in to the ECM server.");
        }

        #region Folders and files

        public ECMObjectID GetObjectIDFromPath(string path)
        {
            EnsureConnected();
            return EcmServer.Resolve(path);
        }

        public bool DoesFileExist(ECMObjectID id)
        {
            EnsureConnected();
            return File.Exists(EcmServer.Locate(id));
        }

        public bool DoesFolderExist(ECMObjectID id)
        {
            EnsureConnected();
            return Directory.Exists(EcmServer.Locate(id));
        }

        /// <summary>The top-level folders.</summary>
        public FolderInfos GetFolderInfos()
        {
            return new FolderInfo(this).GetFolderInfos();
        }

        /// <summary>Creates a folder; folders go four levels deep, the fourth holds files only.</summary>
        public FolderInfo AddFolder(ECMObjectID parentId, string name)
        {
            EnsureConnected();
            string parent = EcmServer.Locate(parentId);
            string[] parts = EcmServer.SplitId(parentId.StringValue);
            CheckNewEntry(parent, name, parts.Length < 4);

            Directory.CreateDirectory(Path.Combine(parent, name));
            return new FolderInfo(this) { ID = new ECMObjectID(EcmServer.MakeId(parts.Concat(new[] { name }))) };
        }

        /// <summary>Creates an empty file; files lie in folders of the fourth level only.</summary>
        public FileInfo AddFile(ECMObjectID folderId, string name)
        {
            EnsureConnected();
            string folder = EcmServer.Locate(folderId);
            string[] parts = EcmServer.SplitId(folderId.StringValue);
            CheckNewEntry(folder, name, parts.Length == 4);

            string location = Path.Combine(folder, name);
            File.Create(location).Dispose();
            return new FileInfo(EcmServer.MakeId(parts.Concat(new[] { name })), location);
        }

        /// <summary>Deletes a folder with all it holds.</summary>
        public void DeleteFolder(ECMObjectID id)
        {
            EnsureConnected();
            if (EcmServer.SplitId(id.StringValue).Length == 0 || !Directory.Exists(EcmServer.Locate(id)))
                throw new ECMException(EcmServer.InvalidPathCode, "Invalid path specified: " + id);
            Directory.Delete(EcmServer.Locate(id), true);
        }

        public void DeleteFile(ECMObjectID id)
        {
            EnsureConnected();
            if (!File.Exists(EcmServer.Locate(id)))
                throw new ECMException(EcmServer.InvalidPathCode, "Invalid path specified: " + id);
            File.Delete(EcmServer.Locate(id));
        }

        /// <summary>Copies a folder (with all it holds) or a file into a folder, under a name; it keeps its level.</summary>
        public void CopyObject(ECMObjectID id, ECMObjectID targetFolderId, string name)
        {
            Transfer(id, targetFolderId, name, false);
        }

        /// <summary>Moves a folder or a file into a folder, under a name; it keeps its level.</summary>
        public void MoveObject(ECMObjectID id, ECMObjectID targetFolderId, string name)
        {
            Transfer(id, targetFolderId, name, true);
        }

        private void Transfer(ECMObjectID id, ECMObjectID targetFolderId, string name, bool move)
        {
            EnsureConnected();
            string source = EcmServer.Locate(id);
            string target = EcmServer.Locate(targetFolderId);
            bool isFile = File.Exists(source);
            int level = EcmServer.SplitId(id.StringValue).Length;
            if (!isFile && (level == 0 || !Directory.Exists(source)))
                throw new ECMException(EcmServer.InvalidPathCode, "Invalid path specified: " + id);
            CheckNewEntry(target, name, EcmServer.SplitId(targetFolderId.StringValue).Length == level - 1);

            string destination = Path.Combine(target, name);
            if (isFile && move)
                File.Move(source, destination);
            else if (isFile)
                File.Copy(source, destination);
            else if (move)
                Directory.Move(source, destination);
            else
                CopyTree(source, destination);
        }

        private static void CopyTree(string source, string destination)
        {
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(destination, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(source))
                CopyTree(folder, Path.Combine(destination, Path.GetFileName(folder)));
        }

        /// <summary>Refuses a name that can't be made in the folder: no folder, wrong level, bad or taken name.</summary>
        private static void CheckNewEntry(string folder, string name, bool levelAllowed)
        {
            if (!Directory.Exists(folder) || !levelAllowed || string.IsNullOrEmpty(name)
                || name.IndexOfAny(new[] { '\\', '/' }) >= 0 || name.Trim('.').Length == 0)
                throw new ECMException(EcmServer.InvalidPathCode, "Invalid path specified: " + name);
            if (Directory.GetFileSystemEntries(folder).Any(e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)))
                throw new ECMException(1, "The name exists already: " + name);
        }

        #endregion

        #region Users and groups

        public void ValidateUser(string account, string userName, string password, string domain,
            out bool isUserDisabled, out string errorMessage, out int retryCount, out int retryMax,
            out bool validationResult, out string accountDisabledMessage)
        {
            EnsureConnected();
            EcmUser user = EcmServer.Read(data => data.FindUser(domain, userName));
            isUserDisabled = user != null && user.Disabled;
            validationResult = user != null && !user.Disabled && user.PasswordHash == EcmServer.Hash(password);
            errorMessage = validationResult ? string.Empty : "Invalid user name or password.";
            accountDisabledMessage = isUserDisabled ? "The user account is disabled." : string.Empty;
            retryCount = 0;
            retryMax = 0;
        }

        /// <summary>The groups of a user; fullUserId as in UserInfo.FullUserID.</summary>
        public GroupInfos GetGroupsForUser(string privateDomainId, string fullUserId, string domain)
        {
            EnsureConnected();
            string userId = fullUserId.Split(new[] { "::" }, StringSplitOptions.None).Last();
            var groups = new GroupInfos(this);
            groups.AddRange(EcmServer.Read(data => data.Groups
                .Where(g => EcmServer.SameDomain(g.Domain, domain) && g.UserIds.Contains(userId))
                .Select(g => new GroupInfo(g)).ToList()));
            return groups;
        }

        public UserInfos GetAllUsersInGroup(string groupId, string domain)
        {
            EnsureConnected();
            var users = new UserInfos(this);
            users.AddRange(EcmServer.Read(data => data.Groups
                .Where(g => g.Id == groupId && EcmServer.SameDomain(g.Domain, domain))
                .SelectMany(g => data.Users.Where(u => g.UserIds.Contains(u.Id)))
                .Select(u => new UserInfo(this, u, data.DomainID)).ToList()));
            return users;
        }

        #endregion

        /// <summary>Stores the privileges as a new privilege group and gives each its id.</summary>
        public void AddPrivilegeGroup(int groupType, Privileges privileges)
        {
            EnsureConnected();
            EcmServer.Change(data =>
            {
                int groupId = ++data.LastPrivilegeGroup;
                foreach (Privilege privilege in privileges)
                {
                    privilege.ID = new ECMObjectID(Guid.NewGuid().ToString());
                    data.Privileges.Add(new EcmPrivilege
                    {
                        Id = privilege.ID.StringValue,
                        GroupId = groupId,
                        GroupType = groupType,
                        Name = privilege.Name,
                        AlternateID = privilege.AlternateID,
                        ActionType = privilege.ActionType,
                        IsEnabled = privilege.IsEnabled
                    });
                }
                return groupId;
            });
        }
    }
}
