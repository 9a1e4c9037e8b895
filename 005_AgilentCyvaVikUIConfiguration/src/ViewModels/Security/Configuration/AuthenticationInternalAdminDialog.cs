/*
 * Collects the name, full name and password for an administrator account in Internal Accounts mode
 * and checks them before closing. The minimum password length comes from the user security policy
 * at construction. Save runs validation through the indexer and closes with true only when no
 * error remains. The entered values are only held in properties here; nothing in this class stores
 * them.
 */
using System.Collections.Generic;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration
{
   // Popup view model for creating of administrator account for Internal Accounts authentication mode
   public class AuthenticationInternalAdminDialog : DialogContentViewModel, IValidationSource
   {
      /// <summary>
      /// Read once in the constructor, so later policy changes do not affect a dialog that is
      /// already open.
      /// </summary>
      private readonly int _minPasswordLength;

      public AuthenticationInternalAdminDialog()
      {
         var settingsManager = ServiceFactory.Get<UserSecuritySettingsManager>();
         var securityPolicy = settingsManager.GetUserSecurityPolicy();
         _minPasswordLength = securityPolicy.MinimumPasswordLength;

         Title = Messages.AdministratorAccountTitle;

         SaveCommand = new RelayCommand(OnSaveCommand);
      }

      private void OnSaveCommand()
      {
         // On failure the error text is shown and the dialog stays open with the entered values
         // kept.
         Error = DataValidator.Validate(this);
         if (!string.IsNullOrEmpty(Error))
         {
            ServiceFactory.StandardDialogs.ShowInformationDialog(Error);
            return;
         }

         Close(true);
      }

      private string _administrationName;
      public string AdministrationName
      {
         get { return _administrationName; }
         set { SetValue(ref _administrationName, value, "AdministrationName"); }
      }

      private string _administrationFullName;
      public string AdministrationFullName
      {
         get { return _administrationFullName; }
         set { SetValue(ref _administrationFullName, value, "AdministrationFullName"); }
      }

      private string _administrationPassword;
      public string AdministrationPassword
      {
         get { return _administrationPassword; }
         set { SetValue(ref _administrationPassword, value, "AdministrationPassword"); }
      }

      private string _administrationPasswordConfirmation;
      public string AdministrationPasswordConfirmation
      {
         get { return _administrationPasswordConfirmation; }
         set { SetValue(ref _administrationPasswordConfirmation, value, "AdministrationPasswordConfirmation"); }
      }

      public RelayCommand SaveCommand { get; private set; }

      #region IValidationSource Members

      private string _error;
      public string Error
      {
         get { return _error; }
         private set { SetValue(ref _error, value, "Error"); }
      }

      public IEnumerable<string> PropertiesToValidate
      {
         get
         {
            // AdministrationFullName is not listed and has no rule in the indexer.
            return new List<string> { "AdministrationName", "AdministrationPassword", "AdministrationPasswordConfirmation" };
         }
      }

      public string this[string columnName]
      {
         get
         {
            switch (columnName)
            {
            case "AdministrationName":
               return string.IsNullOrEmpty(AdministrationName) ? ValidationMessages.AdministratorNameIsRequired : null;
            case "AdministrationPassword":
               if (string.IsNullOrEmpty(AdministrationPassword))
               {
                  return ValidationMessages.AdministratorPasswordIsRequired;
               }
               // Length counts UTF-16 characters. With a minimum of 8, "abc1234" (7 characters)
               // fails, and the message is formatted with 8.
               if (AdministrationPassword.Length < _minPasswordLength)
               {
                  return string.Format(ValidationMessages.PasswordTooShort, _minPasswordLength);
               }
               break;
            case "AdministrationPasswordConfirmation":
               // Uses ordinal, case-sensitive string equality, so "Secret" and "secret" do not
               // match. Two null values count as matching, which leaves an empty password to the
               // AdministrationPassword rule.
               return AdministrationPassword != AdministrationPasswordConfirmation ? ValidationMessages.PasswordsDoNotMatch : null;
            }

            return null;
         }
      }
      #endregion
   }
}
