/*
 * Stand-in for the Windows account directory (System.DirectoryServices.AccountManagement; Mono has none): its store.
 * The domains and the machines' local account stores, with their users, groups, memberships and passwords (SHA-256),
 * lie in one XML file named by the setting AccountDirectoryStubFile (environment variable, else appSettings key;
 * default: AccountDirectoryStub\directory.xml under the temp directory). A context reads the file when it is made.
 * The file is filled by hand, SIDs included (the README gives its format); the stand-in only reads it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace System.DirectoryServices.AccountManagement
{
    internal static class AccountDirectory
    {
        internal const string FileSetting = "AccountDirectoryStubFile";

        private static string FilePath
        {
            get
            {
                string file = Environment.GetEnvironmentVariable(FileSetting);
                if (string.IsNullOrEmpty(file))
                    file = ConfigurationManager.AppSettings[FileSetting];
                if (string.IsNullOrEmpty(file))
                    file = Path.Combine(Path.Combine(Path.GetTempPath(), "AccountDirectoryStub"), "directory.xml");
                return file;
            }
        }

        internal static DirectoryData Load()
        {
            DirectoryData data = null;
            if (File.Exists(FilePath))
                using (var stream = File.OpenRead(FilePath))
                    data = (DirectoryData)new DataContractSerializer(typeof(DirectoryData)).ReadObject(stream);
            data = data ?? new DirectoryData();
            data.Stores = data.Stores ?? new List<DirectoryStore>();
            foreach (var store in data.Stores)
            {
                store.Accounts = store.Accounts ?? new List<DirectoryAccount>();
                foreach (var account in store.Accounts)
                    account.MemberOf = account.MemberOf ?? new List<string>();
            }
            return data;
        }

        internal static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)).Select(b => b.ToString("x2")));
        }

        internal static bool SameName(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The account name without "DOMAIN\" before it or "@domain" after it.</summary>
        internal static string PlainName(string name)
        {
            if (name == null)
                return null;
            name = name.Substring(name.LastIndexOf('\\') + 1);
            int at = name.IndexOf('@');
            return at < 0 ? name : name.Substring(0, at);
        }
    }

    [DataContract(Name = "AccountDirectory", Namespace = "")]
    internal class DirectoryData
    {
        [DataMember] public List<DirectoryStore> Stores = new List<DirectoryStore>();

        /// <summary>The store of that kind and name; a domain with no name is the first domain.</summary>
        internal DirectoryStore Find(ContextType type, string name)
        {
            if (type == ContextType.Machine)
                return Stores.FirstOrDefault(s => s.Type == type && AccountDirectory.SameName(s.Name, name ?? Environment.MachineName));
            var domains = Stores.Where(s => s.Type == ContextType.Domain);
            if (name != null)
                return domains.FirstOrDefault(s => AccountDirectory.SameName(s.Name, name));
            return domains.FirstOrDefault();
        }
    }

    [DataContract(Name = "Store", Namespace = "")]
    internal class DirectoryStore
    {
        [DataMember] public ContextType Type;
        [DataMember] public string Name;
        [DataMember] public List<DirectoryAccount> Accounts = new List<DirectoryAccount>();

        internal static DirectoryStore Create(ContextType type, string name)
        {
            return new DirectoryStore { Type = type, Name = name };
        }

        internal DirectoryAccount Find(string samAccountName)
        {
            return Accounts.FirstOrDefault(a => AccountDirectory.SameName(a.SamAccountName, AccountDirectory.PlainName(samAccountName)));
        }
    }

    [DataContract(Name = "Account", Namespace = "")]
    internal class DirectoryAccount
    {
        [DataMember] public bool IsGroup;
        [DataMember] public string Sid;
        [DataMember] public string SamAccountName;
        [DataMember] public string DisplayName;
        [DataMember] public string Description;
        [DataMember] public string EmailAddress;
        [DataMember] public bool? Enabled;
        [DataMember] public string PasswordHash;
        /// <summary>SIDs of the groups of this store that hold this account.</summary>
        [DataMember] public List<string> MemberOf = new List<string>();
    }
}
