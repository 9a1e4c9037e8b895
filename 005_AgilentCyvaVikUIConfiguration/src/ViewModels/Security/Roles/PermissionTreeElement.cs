using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;
using Agilent.CyvaVik.SharedServices.Security;
using Microsoft.Practices.Composite.Presentation.Events;
using Agilent.CyvaVik.UI.Infrastructure.Security;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles
{
    public class PermissionTreeElement : INotifyPropertyChanged, IDisposable
    {
        #region events sender control
        /// <summary>
        /// Whether a check state change is published as an event. It is switched off while the
        /// check state is set from a received event or recalculated from the children.
        /// </summary>
        private bool _sendEvent = true;
        #endregion

        #region IsEnabled
        /// <summary>
        /// Whether the check state of this tree item can be changed
        /// </summary>
        public bool IsEnabled { get; private set; }
        #endregion

        #region IsSelected(bool?)
        private bool? _isSelected = false;
        /// <summary>
        /// The selected value of current node, it has three type value, true/false/null.
        /// 
        /// Selected(true)
        /// Unselected(false)
        /// TrueFalse(null)
        /// </summary>
        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    SetValue(ref _isSelected, value, "IsSelected");

                    if (_sendEvent)
                    {
                        PermissionTreeItemCheckedEvent permissionsTreeItemChecked;
                        //Send group event
                        if (Parent == null)
                        {
                            var permissionsTreeGroupChecked = ServiceFactory.Events.GetEvent<PermissionTreeGroupCheckedEvent>();
                            permissionsTreeGroupChecked.Publish(this);
                            Invalidate();
                        }
                        else
                        {
                            //Send tree item event
                            permissionsTreeItemChecked = ServiceFactory.Events.GetEvent<PermissionTreeItemCheckedEvent>();
                            permissionsTreeItemChecked.Publish(this);
                        }
                    }
                }
            }
        }
        #endregion

        #region IsExpended
        /// <summary>
        /// Tree item expand/collapse states
        /// </summary>
        private bool _isExpanded = false;
        /// <summary>
        /// Gets/sets the expand state of current item
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetValue(ref _isExpanded, value, "IsExpanded"); }
        }
        #endregion

        #region Properties
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public PermissionTreeElement Parent { get; private set; }
        public Permission OriginalPermission { get; set; }
        #endregion "Properties"

        #region Permissions(PermissionsTreeItem)
        /// <summary>
        /// The children for current node
        /// </summary>
        private readonly List<PermissionTreeElement> _children = new List<PermissionTreeElement>();
        /// <summary>
        /// Gets the children of current node. <see cref="PermissionTreeElement"/>
        /// </summary>
        public List<PermissionTreeElement> Permissions
        {
            get { return _children; }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Initialize permissions root group(PermissionGroup)
        /// </summary>
        /// <param name="permissionGroup">Permissions root group</param>
        public void Initialize(PermissionGroup permissionGroup)
        {
            Id = permissionGroup.Id.ToString();
            Name = permissionGroup.Name;
            Description = permissionGroup.Description;
            IsEnabled = true;

            //Subscribe "PermissionsTreeItemCheckedEvent" to accept checked event for general permission
            var permissionsTreeItemChecked = ServiceFactory.Events.GetEvent<PermissionTreeItemCheckedEvent>();
            permissionsTreeItemChecked.Subscribe(
                OnPermissionTreeItemChecked,
                ThreadOption.PublisherThread,
                false,
                item => item != null
                && item.Parent != null
                && item.Parent.Id == Id
                );
        }

        /// <summary>
        /// Initialize permissions tree item(PermissionTreeItem)
        /// </summary>
        /// <param name="permission">Permission</param>
        /// <param name="parent">Parent permissions tree item. <see cref="PermissionTreeElement"/></param>
        public void Initialize(Permission permission, PermissionTreeElement parent)
        {
            Id = permission.Key;
            Name = permission.Name;
            OriginalPermission = permission;
            Parent = parent;
            IsEnabled = OriginalPermission.Key !=
                        WellKnownPermissions.Instrument.View.Key
                        && OriginalPermission.Key != WellKnownPermissions.Project.View.Key;

            if (!IsEnabled)
            {
                _isSelected = true;
            }

            //Subscribe "PermissionsTreeGroupChecked" to accept checked event
            var permissionsTreeGroupChecked = ServiceFactory.Events.GetEvent<PermissionTreeGroupCheckedEvent>();
            permissionsTreeGroupChecked.Subscribe(
                OnPermissionsTreeGroupChecked,
                ThreadOption.PublisherThread,
                false,
                group => group != null && group.Id == Parent.Id);
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Event handle for checked action on tree group
        /// </summary>
        /// <param name="item">Current tree item</param>
        private void OnPermissionsTreeGroupChecked(PermissionTreeElement item)
        {
            _sendEvent = false;

            try
            {
                if (OriginalPermission.Key != WellKnownPermissions.Instrument.View.Key && OriginalPermission.Key != WellKnownPermissions.Project.View.Key)
                {
                    IsSelected = item.IsSelected;
                }
            }
            finally
            {
                _sendEvent = true;
            }
        }

        /// <summary>
        /// Observe checked event from child node
        /// </summary>
        /// <param name="item"> </param>
        private void OnPermissionTreeItemChecked(PermissionTreeElement item)
        {
            Invalidate();
        }
        #endregion

        #region Invalidate
        /// <summary>
        /// Invalidate current tree node
        /// </summary>
        public void Invalidate()
        {
            _sendEvent = false;
            try
            {
                //Check IsSelected state of children
                var count = Permissions.Count(child => child.IsSelected == true);
                if (count == 0)
                {
                    IsSelected = false;
                }
                else if (count == Permissions.Count)
                {
                    IsSelected = true;
                }
                else
                {
                    IsSelected = null;
                }
            }
            finally
            {
                _sendEvent = true;
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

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

        private readonly NotifyPropertyChangedHelper _propertyChangeHelper = new NotifyPropertyChangedHelper();
        #region IDisposable Members

        public void Dispose()
        {
            if (Parent == null)
            {
                PermissionTreeItemCheckedEvent permissionsTreeItemChecked = ServiceFactory.Events.GetEvent<PermissionTreeItemCheckedEvent>();
                permissionsTreeItemChecked.Unsubscribe(OnPermissionTreeItemChecked);
            }
            else
            {
                var permissionsTreeGroupChecked = ServiceFactory.Events.GetEvent<PermissionTreeGroupCheckedEvent>();
                permissionsTreeGroupChecked.Unsubscribe(OnPermissionsTreeGroupChecked);
            }
        }
        #endregion
    }
}
