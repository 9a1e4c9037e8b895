using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Agilent.CyvaVik.SharedServices.Security;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
    /// <summary>
    /// Represents a permission view model
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class PermissionViewModel : INotifyPropertyChanged
    {
        /// <summary> The is checked.</summary>
        private bool _isChecked;

        /// <summary> The permission.</summary>
        private Permission _permission;

        /// <summary>Gets the permission.</summary>
        /// <value>The permission.</value>
        public Permission Permission
        {
            get
            {
                return _permission;
            }
            private set
            {
                _permission = value;
            }
        }

        /// <summary>Gets or sets whether the permission is checked.</summary>
        /// <value>true when permission is checked, otherwise false.</value>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>Gets the id.</summary>
        /// <value>The id.</value>
        public string Id { get; private set; }

        /// <summary>Gets the name of the permission.</summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>Gets the name of the <see cref="PermissionGroup"/> that owns this permission.</summary>
        /// <value>The group name.</value>
        public string PermissionGroupName { get; private set; }

        /// <summary>Gets a description of the <see cref="PermissionGroup"/> that owns this permission.</summary>
        /// <value>The group description.</value>
        public string PermissionGroupDescription { get; private set; }

        /// <summary> Occurs when a property value changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>Initializes a new instance of the <see cref="PermissionViewModel"/> class.</summary>
        public PermissionViewModel()
        {
        }

        /// <summary> Initializes this object.</summary>
        /// <param name="permissionGroup">The permission group.</param>
        /// <param name="permission">  The permission.</param>
        /// <param name="isChecked">   True if is checked.</param>
        public void Initialize(PermissionGroup permissionGroup, Permission permission, bool isChecked)
        {
            _isChecked = isChecked;
            Permission = permission;
            Id = permission.Key;
            Name = permission.Name;
            PermissionGroupName = permissionGroup.Name;
            PermissionGroupDescription = permissionGroup.Description;
        }
    }
}
