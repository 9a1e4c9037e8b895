/*
 * Opens the storage folder dialog for a given storage type and repository, and records the
 * absolute path the user confirms. Show gets the dialog from StorageDialogFactory, registers the
 * OK handler and its can-execute check, and displays the dialog. SelectedFolder stays null unless
 * OK was executed.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration
{
    using Agilent.CyvaVik.Storage;
    using Agilent.CyvaVik.UI.Storage;

    /// <summary>
    /// Storage browser used to select a storage folder of the given storage type.
    /// </summary>
    public class StorageConfigBrowser
    {
        private readonly StorageType _storageType;
        
        private readonly IRepository _currentRepository;

        public StorageConfigBrowser(StorageType storageType, IRepository currentRepository)
        {
            this._storageType = storageType;
            this._currentRepository = currentRepository;
        }

        public string SelectedFolder { get; private set; }

        public void Show()
        {
            var dialogVM = StorageDialogFactory.Get(this._storageType, this._currentRepository);
            // OK is enabled only when the dialog exists and has a selected path.
            dialogVM.SaveAction<IStorageDialogViewModel>(OKBrowseCommand, CanExcuteOKBrowseCommand);
            dialogVM.Show();
        }

        private void OKBrowseCommand(IStorageDialogViewModel obj)
        {
            this.SelectedFolder = obj.SelectedPath.AbsolutePath;
            // After the path is stored, the dialog is closed with true to mark it as accepted.
            obj.Close(true);
        }

        private static bool CanExcuteOKBrowseCommand(IStorageDialogViewModel obj)
        {
            return (obj != null && obj.SelectedPath != null);
        }
    }
}
