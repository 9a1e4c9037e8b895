using System;
using System.Collections.Generic;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration
{
   public abstract class AuthenticationModeBaseViewModel : RegionViewModel, IValidationSource
   {
      private bool _administratorSetupFinished;
      public bool AdministratorSetupFinished
      {
         get { return _administratorSetupFinished; }
         protected set
         {
            _administratorSetupFinished = value;
            OnPropertyChanged("AdministratorSetupFinished");
         }
      }

      private string _administratorLoginDisplayName;
      public string AdministratorLoginDisplayName
      {
         get { return _administratorLoginDisplayName; }
         protected set
         {
            _administratorLoginDisplayName = value;
            OnPropertyChanged("AdministratorLoginDisplayName");
         }
      }

      private string _administratorLogin;
      public string AdministratorLogin
      {
         get { return _administratorLogin; }
         protected set
         {
            _administratorLogin = value;
            OnPropertyChanged("AdministratorLogin");
         }
      }

      private string _administratorDomain;
      public string AdministratorDomain
      {
         get { return _administratorDomain; }
         protected set
         {
            _administratorDomain = value;
            OnPropertyChanged("AdministratorDomain");
         }
      }

      public RelayCommand<object> SelectAdministratorAccountCommand { get; set; }

      /// <summary>
      /// Derived classes set this. The base only clears it in the constructor and raises no
      /// notification for it.
      /// </summary>
      public bool IsChanged
      {
         get;
         protected set;
      }

      public AuthenticationModeBaseViewModel()
      {
         AdministratorSetupFinished = false;
         IsChanged = false;
         IsCreateAdministratorAccount = true;
      }

      #region Initialization methods

      /// <summary>
      /// Called after construction to switch modes. Until then, create mode is assumed.
      /// </summary>
      public virtual void Initialize(bool isCreateMode)
      {
         IsCreateAdministratorAccount = isCreateMode;
      }
      #endregion

      protected bool CanSelectAdministratorAccount(object arg)
      {
         return IsCreateAdministratorAccount;
      }

      // Authentication modes that can't create administrator account should override this
      protected virtual string ErrorAdminAccountNotSelected
      {
         // Returned by the indexer when create mode is on and AdministratorSetupFinished is still
         // false.
         get { return Messages.ErrorAdministratorAccountNotSelected; }
      }

      protected bool IsCreateAdministratorAccount;

      #region IValidationSource members

      public virtual IEnumerable<string> PropertiesToValidate
      {
         get { return new[] { "AdministratorSetupFinished" }; }
      }

      public virtual string this[string columnName]
      {
         get
         {
            switch (columnName)
            {
               case "AdministratorSetupFinished" :
                  // Outside create mode the flag is never required, so validation passes without a
                  // selected account.
                  return ((IsCreateAdministratorAccount) && (!AdministratorSetupFinished)) ? ErrorAdminAccountNotSelected : null;
            }

            return null;
         }
      }

      // Extracts domain part from username
      public static string GetEffectiveDomain(string domain, string username)
      {
         // Splits at the last backslash: "CORP\Sub\admin" gives "CORP\Sub". A null, empty or
         // backslash-free username falls back to the domain argument, and a null domain becomes an
         // empty string.
         return string.IsNullOrEmpty(username) || username.IndexOf('\\') < 0 ? (domain ?? string.Empty) : username.Substring(0, username.LastIndexOf('\\')).Trim();
      }

      // Extracts username withnout domain part from account mame 
      public string GetEffectiveUsername(string username)
      {
         // Takes the text after the last backslash and trims it: "CORP\admin " gives "admin".
         // Without a backslash the username is returned untrimmed, and null becomes an empty
         // string.
         return string.IsNullOrEmpty(username) || username.LastIndexOf('\\') < 0 ? (username ?? string.Empty) : username.Substring(username.LastIndexOf('\\') + 1).Trim();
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
