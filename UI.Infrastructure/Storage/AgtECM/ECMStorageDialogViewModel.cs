using Agilent.CyvaVik.Storage;

namespace Agilent.CyvaVik.UI.Storage.AgtECM
{
    /// <summary>Browses an ECM repository for a folder, its files too when <c>showFiles</c> is set.</summary>
    public class ECMStorageDialogViewModel : StorageDialogViewModel
    {
        public ECMStorageDialogViewModel(bool showFiles, IRepository repository)
            : base(repository, showFiles)
        {
        }
    }
}
