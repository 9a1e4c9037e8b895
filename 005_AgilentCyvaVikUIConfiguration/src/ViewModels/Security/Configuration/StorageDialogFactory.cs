/*
 * Maps a storage type to the folder-picker view model. LocalFile and UNC share the file-system
 * dialog, ECM gets its own, and any other type yields null. A created dialog gets the
 * folder-selection title and an empty initial path of the requested type.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration
{
    using Agilent.CyvaVik.Storage;
    using Agilent.CyvaVik.UI.Common;
    using Agilent.CyvaVik.UI.Configuration.Properties;
    using Agilent.CyvaVik.UI.Storage;
    using Agilent.CyvaVik.UI.Storage.AgtECM;
    using Agilent.CyvaVik.UI.Storage.FileSystem.ViewModel;

    public class StorageDialogFactory
    {
        public static IStorageDialogViewModel Get(StorageType storageType, IRepository repository)
        {
            IStorageDialogViewModel result = null;

            if (storageType == SupportedStorageTypes.FS || storageType == SupportedStorageTypes.UNC)
            {
                result = new FileStorageDialogViewModel(repository);
            }

            if (storageType == SupportedStorageTypes.ECM)
            {
                result = new ECMStorageDialogViewModel(false, repository);
            }

            if (result != null)
            {
                result.Title = UIElements.Select_Storage_Folder;
                // Browsing starts at an empty path of the requested type rather than at any
                // existing location.
                result.InitialPath = new UnifiedPath(storageType, string.Empty);
            }

            return result;
        }
    }
}
