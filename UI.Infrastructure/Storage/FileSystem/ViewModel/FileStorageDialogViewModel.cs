using Agilent.CyvaVik.Storage;

namespace Agilent.CyvaVik.UI.Storage.FileSystem.ViewModel
{
    /// <summary>Browses a file system repository (local folders or a network share) for a folder.</summary>
    public class FileStorageDialogViewModel : StorageDialogViewModel
    {
        public FileStorageDialogViewModel(IRepository repository)
            : base(repository, false)
        {
        }
    }
}
