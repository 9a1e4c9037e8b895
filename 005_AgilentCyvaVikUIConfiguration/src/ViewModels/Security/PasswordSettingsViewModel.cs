/*
 * Backs a dialog in which the signed-in user changes their password. Save runs OnApply, which
 * calls ChangePassword. A true result shows an information message and closes the dialog with
 * true. A false result leaves the dialog open with ErrorMessage set. The current user is looked up
 * once from the pooled connection and cached for later attempts.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
  using System;
  using System.Windows.Input;

  using Agilent.CyvaVik.UI.Infrastructure;
  using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

  using ServiceFactory = Agilent.CyvaVik.UI.Infrastructure.ServiceFactory;

  public class PasswordSettingsViewModel : DialogContentViewModel
  {
    private string _oldPassword;
    private string _newPassword;
    private string _newPasswordConfirmation;
    private string _errorMessage;
    private SharedServices.Security.User _currentUser;

    public string OldPassword
    {
      get
      {
        return this._oldPassword;
      }
      set
      {
        this._oldPassword = value;
        this.OnPropertyChanged("OldPassword");
      }
    }

    public string NewPassword
    {
      get
      {
        return this._newPassword;
      }
      set
      {
        this._newPassword = value;
        this.OnPropertyChanged("NewPassword");
      }
    }

    public string NewPasswordConfirmation
    {
      get
      {
        return this._newPasswordConfirmation;
      }
      set
      {
        this._newPasswordConfirmation = value;
        this.OnPropertyChanged("NewPasswordConfirmation");
      }
    }

    public string ErrorMessage
    {
      get
      {
        return this._errorMessage;
      }
      set
      {
        this._errorMessage = value;
        this.OnPropertyChanged("ErrorMessage");
      }
    }

    public ICommand SaveCommand { get; private set; }

    public PasswordSettingsViewModel()
    {
      this._errorMessage = string.Empty;
      this.Title = UIElements.PasswordSettingsTitle;
      this.SaveCommand = new RelayCommand<object>(this.OnApply);
      // Cancel closes with false and never touches the password.
      this.CancelCommand = new RelayCommand(() => this.Close(false));
    }

    private void OnApply(object arg)
    {
      try
      {
        if (this.ChangePassword())
        {
          UI.Infrastructure.ServiceFactory.StandardDialogs.ShowInformationDialog(Messages.PasswordChanged);
          this.Close(true);
        }
      }
      catch (Exception exception)
      {
        // This handles whatever ChangePassword lets escape, including the rethrown
        // provider-unavailable case. The dialog stays open because Close is not reached.
        ErrorHandler.Handle(Errors.FailedToChangePassword, exception);
      }
    }

    private SharedServices.Security.User CurrentUser
    {
      get
      {
        // The user is fetched lazily on the first save and reused for every retry in the same
        // dialog.
        if (this._currentUser == null)
        {
          var connection = ConnectionPool.GetConnection();
          var userId = connection.CurrentUser.UserId;
          this._currentUser = connection.Security.GetMappedUserById(userId);
        }

        return this._currentUser;
      }
    }

    private bool ChangePassword()
    {
      // This uses ordinal string inequality, and two nulls count as equal. For example, "abc"
      // against "abd" sets PasswordsDoNotMatch without contacting the server.
      if (this.NewPassword != this.NewPasswordConfirmation)
      {
        this.ErrorMessage = ValidationMessages.PasswordsDoNotMatch;
        return false;
      }

      try
      {
        this.CurrentUser.ChangePassword(this.OldPassword, this.NewPassword);
      }
      catch (SharedServices.PasswordIsTooShortException exception)
      {
        // Each recognised failure is logged at verbose level, mapped to its own message and
        // reported as false, so the user can correct the input and retry.
        Logger.Verbose(exception);
        this.ErrorMessage = ValidationMessages.PasswordTooShort;
        return false;
      }
      catch (SharedServices.PasswordMustBeNewException exception)
      {
        Logger.Verbose(exception);
        this.ErrorMessage = ValidationMessages.PasswordMustBeNew;
        return false;
      }
      catch (SharedServices.Security.AccountIsDisabledException exception)
      {
        Logger.Verbose(exception);
        this.ErrorMessage = ValidationMessages.UserIsDisabled;
        return false;
      }
      catch (SharedServices.Security.AccountIsTemporarilyBlockedException exception)
      {
        Logger.Verbose(exception);
        this.ErrorMessage = ValidationMessages.UserTemporaryLocked;
        return false;
      }
      catch (SharedServices.Security.UserAuthenticationException exception)
      {
        Logger.Verbose(exception);
        this.ErrorMessage = ValidationMessages.OldPasswordIsIncorrect;
        return false;
      }
      catch (SharedServices.Exceptions.ProviderNotAvailableException)
      {
        // Rethrown unchanged so OnApply's error handler reports it, instead of the user being told
        // the old password is wrong.
        throw;
      }
      catch (Exception exception)
      {
        // Any other failure is logged as an error but is shown to the user as an incorrect old
        // password.
        Logger.Error("Authentication", exception);
        this.ErrorMessage = ValidationMessages.OldPasswordIsIncorrect;
        return false;
      }

      // True only when the user object's ChangePassword returned without throwing.
      return true;
    }
  }
}
