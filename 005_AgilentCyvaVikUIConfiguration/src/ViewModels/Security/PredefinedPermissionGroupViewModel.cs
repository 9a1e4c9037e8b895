using System.ComponentModel;
using System.Collections.ObjectModel;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
    /// <summary>
    /// PermissionGroup view model 
    /// </summary>
    public class PredefinedPermissionGroupViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Notify property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raise Permission IsChecked changed to notify
        /// </summary>
        /// <param name="property"></param>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// The check state of the group
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// CheckState for common permissions
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Permissions of the group, watched for IsChecked changes
        /// </summary>
        private PropertyWatchCollection<PermissionViewModel> _permissions = new PropertyWatchCollection<PermissionViewModel>(
            new ObservableCollection<PermissionViewModel>(), "IsChecked"
            );

        public PropertyWatchCollection<PermissionViewModel> Permissions
        {
            get { return _permissions; }
            set { _permissions = value; }
        }
    }
}
