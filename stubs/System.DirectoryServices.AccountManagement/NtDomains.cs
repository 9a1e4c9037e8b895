/*
 * Stand-in for the Windows account directory: the list of domains with their domain controllers, which Windows
 * gives through WMI (class Win32_NTDomain, System.Management) and Mono does not implement. The stand-in's own
 * entry, not part of the library: 008 calls it when built with the symbol ACCOUNT_DIRECTORY_STANDIN.
 * The domains are the domain stores of the directory file (see AccountDirectory.cs); a domain's controller is
 * named as the domain itself, which a domain context takes as its name.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public static class NtDomains
    {
        /// <summary>Each domain's name with the name of its domain controller.</summary>
        public static IDictionary<string, string> Query()
        {
            var domains = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var store in AccountDirectory.Load().Stores.Where(s => s.Type == ContextType.Domain))
                domains[store.Name] = store.Name;
            return domains;
        }
    }
}
