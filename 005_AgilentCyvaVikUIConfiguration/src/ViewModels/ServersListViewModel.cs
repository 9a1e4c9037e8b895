/*
 * Shows the locally configured servers and the user's single sign-on preference. ReadItems
 * rebuilds ServersList from IConnectionExtension at construction and again on each
 * RefreshServerListEvent; it renames the local entry and selects the connected one. The
 * constructor subscribes to the event and Dispose removes that subscription. The SSO option
 * appears only when the connection supports it, and its value is stored per user under a settings
 * key.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Environment;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels
{
   public class ServersListViewModel : RegionViewModel, IHelpContent
   {
      private const int HelpTopicLocalConfiguration = 17;
      public ObservableCollection<ServerItemViewModel> ServersList { get; private set; }
      private ServerItemViewModel _selectedItem;

      public ServersListViewModel()
      {
         Title = UIElements.LocalConfigurationTitle;

         ServersList = new ObservableCollection<ServerItemViewModel>();
         ServiceFactory.Events.GetEvent<RefreshServerListEvent>().Subscribe(OnRefreshServerList);
         ReadItems();

         var connectionExtension = ServiceFactory.Get<IConnectionExtension>();

         SingleSignOnVisibility = connectionExtension.IsSingleSignOnSupported;
         if (SingleSignOnVisibility)
         {
            var settingsManager = ServiceFactory.Get<UserSecuritySettingsManager>();
            var securityPolicy = settingsManager.GetUserSecurityPolicy();

            GlobalSingleSignOnEnabled = securityPolicy.IsSingleSignOnEnabled;
            // The backing field is set directly, so loading the stored value (default true) does
            // not write it back through UpdateUserSettings.
            _enableSingleSignOn = UsersConfiguration.Current.GetWithDefault(SingleSignOnEnabled, true);
         }
         else
         {
            // Without SSO support the preference is forced off, and the stored setting is left as
            // it is.
            _enableSingleSignOn = false;
         }
      }

      private void OnRefreshServerList(object arg)
      {
         ReadItems();
      }

      private void ReadItems()
      {
         var connectionExtension = ServiceFactory.Get<IConnectionExtension>();

         // The same collection instance is cleared and refilled, so the ServersList property
         // itself never changes.
         ServersList.Clear();
         var items = connectionExtension.GetAvailableServers().Select(item => ServerItemViewModel.FromServerAddress(item));
         ServersList.AddRange(items);

         // First throws InvalidOperationException if no entry has the local connection id; the
         // comparison is case-sensitive. That entry's name and description are replaced by
         // localized texts.
         var localServer = ServersList.First(item => String.Compare(item.Id, connectionExtension.LocalConnectionId) == 0);
         localServer.Name = UIElements.LocalServer;
         localServer.Description = UIElements.LocalServerConnectionDescription;

         // Mark the server the user has connected to as the selected item
         var connectedServer = ServersList.First(item => String.Compare(item.Id, connectionExtension.ConnectedServer.Id) == 0);
         // Setting IsSelected to true also triggers the item's version update. SelectedItem is not
         // touched here.
         connectedServer.IsSelected = true;
         // A connected server named "Lab" with description "Main" yields "Lab (Main)". For the
         // local server, the localized texts set above are used.
         ConnectedServerName = String.Format("{0} ({1})", connectedServer.Name, connectedServer.Description);
      }

      public ServerItemViewModel SelectedItem
      {
         get { return _selectedItem; }
         set { SetValue(ref _selectedItem, value, "SelectedItem"); }
      }

      private string _connectedServerName;
      public string ConnectedServerName
      {
         get { return _connectedServerName; }
         private set { SetValue(ref _connectedServerName, value, "ConnectedServerName"); }
      }

      private bool _enableSingleSignOn;
      public bool EnableSingleSignOn
      {
         get { return _enableSingleSignOn; }
         set
         {
            SetValue(ref _enableSingleSignOn, value, "EnableSingleSignOn");
            // Every assignment is written to the user settings. A failing write goes to
            // ErrorHandler, while the property keeps the new value.
            UpdateUserSettings();
         }
      }

      private bool _globalSingleSignOnEnabled;
      public bool GlobalSingleSignOnEnabled
      {
         get { return _globalSingleSignOnEnabled; }
         private set { SetValue(ref _globalSingleSignOnEnabled, value, "GlobalSingleSignOnEnabled"); }
      }

      public bool SingleSignOnVisibility { get; private set; }

      #region SSO Configuration

      private const string SingleSignOnEnabled = "SSOEnabled";

      private void UpdateUserSettings()
      {
         try
         {
            UsersConfiguration.Current.Set(SingleSignOnEnabled, _enableSingleSignOn);
         }
         catch (Exception ex)
         {
            ErrorHandler.Handle(Errors.FaliedToUpdateUserSettings, ex);
         }
      }
      #endregion

      #region Class teardown

      public override void Dispose()
      {
         ServiceFactory.Events.GetEvent<RefreshServerListEvent>().Unsubscribe(OnRefreshServerList);
      }
      #endregion

      #region IHelpContent Members

      public int HelpTopicId
      {
         get { return HelpTopicLocalConfiguration; }
      }

      #endregion
   }
}
