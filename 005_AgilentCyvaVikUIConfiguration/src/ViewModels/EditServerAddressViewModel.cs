/*
 * Backs the dialog for adding a server entry or editing an existing one. When the constructor gets
 * a ServerItemViewModel it copies its fields and works in edit mode; otherwise it starts empty in
 * add mode. The mode sets the title, decides whether Address may change, and decides whether
 * OnSave calls AddServer or UpdateServer. Save checks the IValidationSource rules, publishes
 * RefreshServerListEvent and closes. Editing Name or Address drops the cached test-connection
 * parameter, so the next read rebuilds it from the current values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Agilent.CyvaVik.UI.Configuration.Commands;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels
{
   public class EditServerAddressViewModel : DialogContentViewModel, IValidationSource
   {
      private readonly IConnectionExtension _connectionExtension;
      /// <summary>
      /// Id of the entry being edited. It stays null in add mode and is passed to UpdateServer on
      /// save.
      /// </summary>
      private readonly string _id;
      private readonly bool _isNew;

      /// <summary>
      /// False only when editing the server the application is connected to. Add mode always allows
      /// changing the address.
      /// </summary>
      public bool CanChangeAddress { get; private set; }

      private string _name;
      public string Name
      {
         get { return _name; }
         set
         {
            SetValue(ref _name, value, "Name");
            // Clearing the cached parameter makes the getter build a fresh one with the new name.
            // The private setter also raises a change notification, so bindings read it again.
            TestServerCommandParameter = null;
         }
      }

      private string _address;
      public string Address
      {
         get { return _address; }
         set
         {
            SetValue(ref _address, value, "Address");
            TestServerCommandParameter = null;
         }
      }

      private string _description;
      public string Description
      {
         get { return _description; }
         set
         {
            SetValue(ref _description, value, "Description");
         }
      }

      private ServerItemViewModel _testServerCommandParameter;
      public ServerItemViewModel TestServerCommandParameter
      {
         // Lazy-construct the first time the command is exposed: this will occur only when the command is requested by the UI


         get 
         { 
            if (_testServerCommandParameter == null)
            {
               // The copy carries only Address and Name; Id, Description and Version stay unset.
               _testServerCommandParameter = new ServerItemViewModel { Address = Address, Name = Name };
            }

            return _testServerCommandParameter;
         }
         private set
         {
            _testServerCommandParameter = value;
            OnPropertyChanged("TestServerCommandParameter");
         }
      }

      public RelayCommand<object> SaveCommand { get; private set; }
      public TestConnectionCommand TestConnectCommand { get; private set; }

      public EditServerAddressViewModel() : this(null)
      {
      }

      public EditServerAddressViewModel(ServerItemViewModel viewModel)
      {
         SaveCommand = new RelayCommand<object>(OnSave);
         TestConnectCommand = new TestConnectionCommand();

         _connectionExtension = ServiceFactory.Get<IConnectionExtension>();

         if (viewModel != null)
         {
            _id = viewModel.Id;
            // A match between this entry's Id and the connected server's Id makes CanChangeAddress
            // false.
            CanChangeAddress = (viewModel.Id != _connectionExtension.ConnectedServer.Id);
            Name = viewModel.Name;
            Address = viewModel.Address;
            Description = viewModel.Description;
            _isNew = false;

            Title = String.Format(UIElements.EditServerTitle, Name);
         }
         else
         {
            _isNew = true;
            CanChangeAddress = true;

            Title = Messages.AddNewServerTitle;
         }
      }
      
      private void OnSave(object arg)
      {
         // Error receives DataValidator's result for this source. Any non-empty text is shown in a
         // dialog, and the save stops with the dialog still open.
         Error = DataValidator.Validate(this);
         if (!String.IsNullOrEmpty(Error))
         {
            ServiceFactory.StandardDialogs.ShowInformationDialog(Error);
            return;
         }

         if (_isNew)
         {
            _connectionExtension.AddServer(Name, Address, Description);
         }
         else
         {
            _connectionExtension.UpdateServer(_id, Name, Address, Description);
         }

         // The refresh is published with a null payload before Close is called.
         ServiceFactory.Events.GetEvent<RefreshServerListEvent>().Publish(null);
         Close(true);
      }

      private bool AddressIsUnique
      {
         get 
         {
            var servers = _connectionExtension.GetAvailableServers();
            // The third argument makes the comparison case-insensitive, so "Server01" and
            // "SERVER01" count as the same address. Every available server is checked.
            var matchedServer = servers.FirstOrDefault(item => String.Compare(item.Address, Address, true) == 0);
            return (matchedServer == null);
         }
      }

      #region IValidationSource members

      public IEnumerable<string> PropertiesToValidate
      {
         get { yield return "Name"; yield return "Address"; }
      }

      public string this[string columnName]
      {
         get
         {
            // Validate data when specific columns are changed
            switch (columnName)
            {
               case "Name" :
                  if (String.IsNullOrEmpty(Name))
                  {
                     return ValidationMessages.ServerNameRequired;
                  }
                  break;

               // The uniqueness check runs only in add mode. An edited entry that kept its own
               // address would otherwise match itself and fail.
               case "Address" :
                  if (String.IsNullOrEmpty(Address))
                  {
                     return ValidationMessages.ServerAddressRequired;
                  }
                  else if (_isNew && !AddressIsUnique)
                  {
                     return ValidationMessages.ServerAddressAlreadyExists;
                  }
                  break;
            }

            // Null means the column is valid. Columns other than Name and Address are never
            // rejected.
            return null;
         }
      }

      private string _error;
      public string Error
      {
         get { return _error; }
         set { SetValue(ref _error, value, "Error"); }
      }
      #endregion
   }
}
