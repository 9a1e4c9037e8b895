using System;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Common storage metadata that describes a type of storage.
    /// </summary>
    public class StorageDescription
    {
        /// <summary>
        /// Uniquely identifies a type of storage.
        /// </summary>      
        public StorageType Type { get; protected set; }

        /// <summary>
        /// UI string used in various controls to identifies a type of storage.
        /// </summary>
        public string DisplayName { get; protected set; }

        /// <summary>
        /// Stores the type that implements the repository of this storage.
        /// The only access to storages is thru the repository class.
        /// </summary>
        public Type RepositoryType { get; protected set; }

        /// <summary>
        /// Indicates if the storage service requires authentication.
        /// If <c>true</c>, the user name and password must not be empty.
        /// If <c>false</c>, the user name and password are null and will be ignored.
        /// </summary>
        public bool NeedsAuthentication { get; protected set; }
    }
}
