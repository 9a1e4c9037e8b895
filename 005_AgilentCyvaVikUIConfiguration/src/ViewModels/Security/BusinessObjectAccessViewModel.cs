/*
 * Hosts a SecurableObjectPermissionsEditorViewModel in a dialog and drives the saving of its
 * changes for one securable object.
 */
using System;
using System.Windows.Input;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Events;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
   public class BusinessObjectAccessViewModel : DialogContentViewModel, IHelpContent
   {
      private readonly ISecureEntity _securableObject;

      public SecurableObjectPermissionsEditorViewModel PermissionsEditor
      {
         get;
         private set;
      }

      public ICommand SaveCommand
      {
         get;
         private set;
      }

      public BusinessObjectAccessViewModel(ISecureEntity securableObject, Subsystem[] subsystems)
      {
         _securableObject = securableObject;
         Title = UIElements.EditPermissionsTitle;

         SaveCommand = new RelayCommand<object>(ExecuteSaveCommand);

         PermissionsEditor = new SecurableObjectPermissionsEditorViewModel
                                (securableObject, subsystems);
      }

      /// <summary>
      /// TrySaveChanges decides the outcome. Cancel keeps the dialog open, any other result closes
      /// it, and only Yes also publishes SecurableObjectAccessChangedEvent with the edited object.
      /// An exception thrown by the save goes to ErrorHandler and leaves the dialog open, because
      /// Close comes after the save.
      /// </summary>
      private void ExecuteSaveCommand(object obj)
      {
         try
         {
            var result = PermissionsEditor.TrySaveChanges();
            if (result == MessageBoxDialogResult.Cancel)
            {
               return;
            }

            Close(true);

            if (result == MessageBoxDialogResult.Yes)
            {
               ServiceFactory.Events.GetEvent<SecurableObjectAccessChangedEvent>().PublishAndForget(_securableObject);
            }
         }
         catch (Exception ex)
         {
            ErrorHandler.Handle(Errors.FailedToUpdatePermissions, ex);
         }
      }

      #region IHelpContent Members

      /// <summary>
      /// Settable by the caller. The class never assigns it, so it stays 0 unless set from outside.
      /// </summary>
      public int HelpTopicId { get; set; }

      #endregion
   }
}
