/*
 * Holds one storage location, its type and path, for display and editing. It keeps two derived
 * values in step with them: Title, the display name of the type, and ShowPath, whether a path is
 * present. Each setter raises notifications for both the value and its derived property.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration
{
    using Agilent.CyvaVik.Storage;
    using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

    public class StorageConfigViewModel : BaseViewModel
    {
        private StorageType _storageType;

        private string _path;

        #region Constructors and Destructors
        
        /// <summary>
        /// Going through the setters fills Title and ShowPath from the start.
        /// </summary>
        internal StorageConfigViewModel(UnifiedPath storageRoot)
        {
            this.StorageType = storageRoot.StorageType;
            this.Path = storageRoot.AbsolutePath;
        }
        
        #endregion

        #region Public properties

        public StorageType StorageType
        {
            get
            {
                return this._storageType;
            }

            set
            {
                this._storageType = value;
                // Looked up anew on every assignment; it is null when the type is not among the
                // available storages.
                this.Title = SupportedStorageTypes.GetName(value);

                this.OnPropertyChanged("StorageType");
                this.OnPropertyChanged("Title");
            }
        }

        public string Path
        {
            get
            {
                return this._path;
            }

            set
            {
                this._path = value;
                // False for null or empty, for example after ApplyAction clears the path.
                this.ShowPath = !string.IsNullOrEmpty(value);

                this.OnPropertyChanged("Path");
                this.OnPropertyChanged("ShowPath");
            }
        }

        public string Title { get; private set; }

        public bool ShowPath { get; private set; }
        #endregion
    }
}
