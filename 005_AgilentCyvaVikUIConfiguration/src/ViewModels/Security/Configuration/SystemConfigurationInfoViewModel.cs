/*
 * Shows a read-only summary of the system setup: installation type, authentication provider and
 * storage location. The constructor only sets the region title. The values are filled when
 * Initialize runs, which reads them through ConfigurationManager on the pooled connection and
 * turns the two enum values into display names. initData is not used, and Dispose does nothing.
 * Each property has a private setter that raises change notification through SetValue, so calling
 * Initialize again refreshes the bound view.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration
{
    using Agilent.CyvaVik.SharedServices.Administration;
    using Agilent.CyvaVik.Storage;
    using Agilent.CyvaVik.UI.Infrastructure;
    using Agilent.CyvaVik.UI.Infrastructure.ViewModels;
    using Agilent.CyvaVik.UI.Configuration.Properties;

    public class SystemConfigurationInfoViewModel : RegionViewModel, IInitializable
    {
        #region Fields

        private string _setupType;

        private string _authProvider;

        private StorageConfigViewModel _currentStorage;
        #endregion

        #region Properties

        public string SetupType
        {
            get
            {
                return this._setupType;
            }

            private set
            {
                this.SetValue(ref this._setupType, value, "SetupType");
            }
        }

        public string AuthProvider
        {
            get
            {
                return this._authProvider;
            }

            private set
            {
                this.SetValue(ref this._authProvider, value, "AuthProvider");
            }
        }

        public StorageConfigViewModel CurrentStorage
        {
            get
            {
                return this._currentStorage;
            }

            private set
            {
                this.SetValue(ref this._currentStorage, value, "CurrentStorage");
            }
        }

        #endregion
        #region Ctors

        public SystemConfigurationInfoViewModel()
        {
            this.InitializeRegionData();
        }
        #endregion

        #region Methods
        private void InitializeRegionData()
        {
            this.Title = UIElements.SystemSettingsHeader;
        }

        public override void Dispose() { }

        public void Initialize(object initData)
        {
            var config = new ConfigurationManager(ConnectionPool.GetConnection());

            UnifiedPath currentStoragePath = config.GetStoragePath();

            this.SetupType = ServerSystemTypeNames.GetName(config.GetServerSystemType());
            this.AuthProvider = AuthenticationProviderTypeNames.GetName(config.GetCurrentAuthProviderType());
            // Uses the same view model type as the wizard's storage snapshot, so Title and
            // ShowPath are derived the same way.
            this.CurrentStorage = new StorageConfigViewModel(currentStoragePath);
        }
        #endregion
    }
}
