/*
 * Names the storage types this configuration UI handles, each created from its string id. It
 * resolves display names from the storages RepositoryFactory reports as available.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration
{
    using System.Linq;

    using Agilent.CyvaVik.Storage;

    internal static class SupportedStorageTypes
    {
        #region Properties

        internal static readonly StorageType AFS = new StorageType("Afs");
        internal static readonly StorageType ECM = new StorageType("ECM");
        internal static readonly StorageType FS = new StorageType("LocalFile");
        internal static readonly StorageType UNC = new StorageType("UNC");

        #endregion
        #region Methods

        /// <summary>
        /// Queries RepositoryFactory on every call. It returns the display name of the first
        /// storage whose type equals the argument, or null if none matches.
        /// </summary>
        internal static string GetName(StorageType storageType)
        {
            var allAvailableStorages = RepositoryFactory.GetAllAvailableStorages();
            return allAvailableStorages.Where(allAvailableStorage=>allAvailableStorage.Type==storageType).Select(allAvailableStorage => allAvailableStorage.DisplayName).FirstOrDefault();
            
        }
        #endregion
    }
}
