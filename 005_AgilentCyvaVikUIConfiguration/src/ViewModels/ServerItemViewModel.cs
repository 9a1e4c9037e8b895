/*
 * Represents one server entry in the server list and raises change notifications through a
 * NotifyPropertyChangedHelper. FromServerAddress copies a UIServerAddress into a new item but does
 * not fill Version. Setting IsSelected to true hands the item to
 * TestServerConnectionAction.UpdateVersion.
 */
using System;
using System.ComponentModel;
using Agilent.CyvaVik.UI.Configuration.Commands.Actions;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels
{
   // Item displayed in the list of available servers.
   public class ServerItemViewModel : IViewPart
   {
      private readonly NotifyPropertyChangedHelper _propertyChangeHelper = new NotifyPropertyChangedHelper();

      /// <summary>
      /// Matched against the local and connected server ids when ServersListViewModel builds its
      /// list.
      /// </summary>
      public string Id { get; set; }
      
      private bool _isSelected;
      public bool IsSelected
      {
         get { return _isSelected; }
         set
         {
            SetValue(ref _isSelected, value, "IsSelected");
            // Checked after SetValue, so every assignment of true calls UpdateVersion and false
            // never does.
            if (_isSelected)
            {
               TestServerConnectionAction.UpdateVersion(this);
            }
         }
      }

      private string _name;
      public string Name
      {
         get { return _name; }
         set { SetValue(ref _name, value, "Name"); }
      }

      private string _address;
      public string Address
      {
         get { return _address; }
         set { SetValue(ref _address, value, "Address"); }
      }

      private string _version;
      public string Version
      {
         get { return _version; }
         set { SetValue(ref _version, value, "Version"); }
      }

      private string _description;
      public string Description
      {
         get { return _description; }
         set { SetValue(ref _description, value, "Description"); }
      }

      public static ServerItemViewModel FromServerAddress(UIServerAddress serverAddress)
      {
         // IsSelected is false here, so building items does not call UpdateVersion. Id ties the
         // item back to the stored address.
         return new ServerItemViewModel
                   {
                      Id = serverAddress.Id,
                      Name = serverAddress.Name,
                      Address = serverAddress.Address,
                      Description = serverAddress.Description,
                      IsSelected = false
                   };
      }

      #region INotifyPropertyChanged members

      /// <summary>
      /// Handlers are kept by the helper, so SetValue and OnPropertyChanged raise through the same
      /// subscriber list.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged
      {
         add { _propertyChangeHelper.Add(value); }
         remove { _propertyChangeHelper.Remove(value); }
      }

      protected void SetValue<T>(ref T field, T value, params string[] propertyNames)
      {
         _propertyChangeHelper.SetValue(this, ref field, value, propertyNames);
      }

      protected void OnPropertyChanged(string propertyName)
      {
         _propertyChangeHelper.NotifyPropertyChanged(this, propertyName);
      }
      #endregion
      
      #region Implementation of IViewPart

      /// <summary>
      /// Always empty, and Dispose below has nothing to release.
      /// </summary>
      public string Title
      {
         get { return String.Empty; }
      }

      public void Dispose()
      {
      }
      #endregion
   }
}
