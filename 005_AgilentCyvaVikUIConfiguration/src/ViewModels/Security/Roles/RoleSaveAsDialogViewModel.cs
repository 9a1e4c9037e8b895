/*
 * Dialog content that asks for a role name bound to RoleName. Save closes the dialog with a true
 * result without checking the name, so an empty or duplicate name is not caught here.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles
{
    using Agilent.CyvaVik.UI.Infrastructure;
    using Agilent.CyvaVik.UI.Infrastructure.ViewModels;
    using Agilent.CyvaVik.UI.Configuration.Properties;

    public class RoleSaveAsDialogViewModel : DialogContentViewModel
    {
        #region Fields

        private string _roleName;
        #endregion

        #region Properties

        public string RoleName
        {
            get
            {
                return this._roleName;
            }

            set
            {
                this.SetValue(ref this._roleName, value, "RoleName");
            }
        }
        #endregion

        #region Commands

        public RelayCommand SaveCommand { get; private set; }
        #endregion

        #region Ctors

        public RoleSaveAsDialogViewModel()
        {
            this.Title = Messages.SaveRoleAsTitle;

            // Save only closes the dialog; the entered name stays in RoleName.
            this.SaveCommand = new RelayCommand(() => this.Close(true));
        }
        #endregion
    }
}
