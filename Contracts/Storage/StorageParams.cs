using System.Data.Common;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Named parameters of a storage (its type, root path and what its repository needs to connect),
    /// kept as one "key=value;key=value" string.
    /// </summary>
    public class StorageParams
    {
        private const string StorageTypeKey = "StorageType";
        private const string StoragePathKey = "StoragePath";

        private readonly DbConnectionStringBuilder _params = new DbConnectionStringBuilder();

        public StorageParams()
        {
        }

        /// <summary>
        /// Reads parameters from the string that <see cref="ToString"/> writes.
        /// </summary>
        public StorageParams(string storageParams)
        {
            _params.ConnectionString = storageParams ?? string.Empty;
        }

        /// <summary>
        /// Gets or sets a parameter; a missing one reads as null and setting null removes it.
        /// </summary>
        public string this[string key]
        {
            get
            {
                object value;
                return _params.TryGetValue(key, out value) ? (string)value : null;
            }
            set { _params[key] = value; }
        }

        public void Add(string key, string value)
        {
            _params.Add(key, value);
        }

        public string StorageTypeId
        {
            get { return this[StorageTypeKey]; }
            set { this[StorageTypeKey] = value; }
        }

        public StorageType StorageType
        {
            get { return string.IsNullOrEmpty(StorageTypeId) ? null : new StorageType(StorageTypeId); }
            set { StorageTypeId = value == null ? null : value.Id; }
        }

        public string StoragePath
        {
            get { return this[StoragePathKey]; }
            set { this[StoragePathKey] = value; }
        }

        /// <summary>
        /// Gets the storage root as a path of the storage type.
        /// </summary>
        public UnifiedPath UnifiedStoragePath
        {
            get { return new UnifiedPath(StorageType, StoragePath ?? string.Empty); }
        }

        public override string ToString()
        {
            return _params.ConnectionString;
        }
    }
}
