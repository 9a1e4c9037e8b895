namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// A path in a storage: the storage type it belongs to and the path as that storage writes it.
    /// </summary>
    public class UnifiedPath
    {
        public UnifiedPath(StorageType storageType, string absolutePath)
        {
            StorageType = storageType;
            AbsolutePath = absolutePath;
        }

        /// <summary>
        /// Gets the type of the storage the path belongs to.
        /// </summary>
        public StorageType StorageType { get; private set; }

        /// <summary>
        /// Gets the path in the syntax of its storage; empty for the storage's virtual root.
        /// </summary>
        public string AbsolutePath { get; private set; }
    }
}
