/*
 * Wraps a Role for display. Name and Description are copied at construction, while Id and
 * IsReadOnly are read straight from the wrapped role. RoleSelectionViewModel adds an IsSelected
 * flag that raises change notifications, for use in pick lists.
 */
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.SharedServices.Security;

using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;
using System.ComponentModel;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles
{
    public class RoleViewModel : INotifyPropertyChanged
    {
        public string Id
        {
            // Returns an empty string when no role is attached, as after the parameterless
            // constructor; otherwise returns the role's Id as text.
            get { return OriginalRole == null ? string.Empty : OriginalRole.Id.ToString(); }
        }

        /// <summary>
        /// These are copies. Setting them neither changes OriginalRole nor raises PropertyChanged.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsReadOnly
        {
            get { return OriginalRole.IsReadOnly; }
        }

        public Role OriginalRole { get; set; }

        readonly NotifyPropertyChangedHelper _propertyChangeHelper = new NotifyPropertyChangedHelper();

        public RoleViewModel()
        {
        }

        public RoleViewModel(Role role)
        {
            OriginalRole = role;
            Name = role.Name;
            Description = role.Description;
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Handlers are kept in the helper, so the subscribers added here are the ones that
        /// SetValue and OnPropertyChanged notify.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChangeHelper.Add(value); }
            remove { _propertyChangeHelper.Remove(value); }
        }

        /// <summary>
        /// Because of params, one assignment can announce several property names.
        /// </summary>
        protected void SetValue<T>(ref T field, T value, params string[] propertyNames)
        {
            _propertyChangeHelper.SetValue(this, ref field, value, propertyNames);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            _propertyChangeHelper.NotifyPropertyChanged(this, propertyName);
        }

        #endregion // INotifyPropertyChanged
    }

    public class RoleSelectionViewModel : RoleViewModel
    {
        #region Properties

        private bool _isSelected;

        /// <summary>
        /// Uses SetValue so that bound check boxes are notified when the selection changes.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetValue(ref _isSelected, value, "IsSelected"); }
        }

        #endregion  // Properties

        public RoleSelectionViewModel(Role role): base(role)
        {
        }

        public RoleSelectionViewModel()
        {
        }
    }
}
