/*
 * Keeps a local, subsystem-filtered copy of a secure entity's role assignments so they can be
 * edited without touching the entity. The constructor and both inheritance methods rebuild that
 * copy, from the entity itself or from its first unique ancestor. Validate pushes the copy into
 * the entity and reports the result. Update then saves, or resets inheritance, so it depends on
 * Validate having run first for edits to reach the entity.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Agilent.CyvaVik.SharedServices;
    using Agilent.CyvaVik.SharedServices.Security;
    using Agilent.CyvaVik.UI.Infrastructure;
    using Agilent.CyvaVik.UI.Infrastructure.Events;
    using Agilent.CyvaVik.UI.Infrastructure.Security;

    internal class SecurableObjectProxy
    {
        public SecurableObjectProxy(ISecureEntity realObject, Subsystem[] subsystems)
        {
            this._subsystems = subsystems;
            this._realObject = realObject;
            // The entity's assignments are reloaded before the filtered copy is built from them.
            this._realObject.RoleAssignments.Refresh();
            this._hasUniqueRoleAssignments = realObject.HasUniqueRoleAssignments;
            this._roleAssignments = new ItemsWatchCollection<RoleAssignment>(this._realObject.RoleAssignments.FilterBySubsystems(subsystems));
            // Watching is reset after each full rebuild of the copy, here and in both inheritance
            // methods.
            this._roleAssignments.ResetWatching();
        }

        public bool HasUniqueRoleAssignments
        {
            get
            {
                return this._hasUniqueRoleAssignments;
            }
        }

        public bool IsRootLocation
        {
            get
            {
                return this._realObject is RootLocation;
            }
        }

        public bool IsRootProjectGroup
        {
            get
            {
                return this._realObject is RootProjectGroup;
            }
        }

        public ObservableCollection<RoleAssignment> RoleAssignments
        {
            get
            {
                return this._roleAssignments;
            }
        }

        /// <summary>
        /// Returns to inherited mode locally. With no unique ancestor, the copy stays empty.
        /// </summary>
        public void ResetRoleInheritance()
        {
            this._hasUniqueRoleAssignments = false;
            this._roleAssignments.Clear();
            if (this.HasParent)
            {
                this._roleAssignments.AddRange(this._realObject.FirstUniqueAncestor.RoleAssignments.FilterBySubsystems(this.Subsystems));
            }

            this._roleAssignments.ResetWatching();
        }

        /// <summary>
        /// When isInherit is true, the new unique set starts as the ancestor's filtered roles. When
        /// it is false, or there is no ancestor, it starts empty.
        /// </summary>
        public void BreakRoleInheritance(bool isInherit)
        {
            this._hasUniqueRoleAssignments = true;
            this._roleAssignments.Clear();
            if (isInherit && this.HasParent)
            {
                this._roleAssignments.AddRange(this._realObject.FirstUniqueAncestor.RoleAssignments.FilterBySubsystems(this._subsystems));
            }

            this._roleAssignments.ResetWatching();
        }

        public ValidationWarningType Validate()
        {
            if (this._hasUniqueRoleAssignments)
            {
                if (this.HasParent)
                {
                    // Inheritance is broken on the entity only when there is an ancestor to break
                    // from.
                    this._realObject.BreakRoleInheritance();
                }

                // Assignments touching these subsystems are cleared before the local copy is
                // added, so the result holds the copy rather than old plus new.
                this._realObject.RoleAssignments.ClearFiltered(this.Subsystems);

                this._realObject.RoleAssignments.AddRange(this._roleAssignments);

                var validationResult =
                    this._realObject.RoleAssignments.Validate();
                return validationResult.Type;
            }

            // In inherited mode nothing is pushed into the entity, so there is nothing to warn
            // about.
            return ValidationWarningType.None;
        }

        public void Update()
        {
            if (this._hasUniqueRoleAssignments)
            {
                this._realObject.RoleAssignments.Save();
            }
            else
            {
                // The local copy is ignored here, and the entity itself goes back to inheriting.
                this._realObject.ResetRoleInheritance();
            }
        }

        public Subsystem[] Subsystems
        {
            get
            {
                return this._subsystems;
            }
        }

        protected void PublishAccessChangedEvent()
        {
            var securableObjectAccessChangedEvent = ServiceFactory.Events.GetEvent<SecurableObjectAccessChangedEvent>();
            securableObjectAccessChangedEvent.Publish(this._realObject);
        }

        public bool HasParent
        {
            get
            {
                return this._realObject.FirstUniqueAncestor != null;
            }
        }

        public Permission GetAccessControlPermissioin()
        {
            // Single throws unless exactly one non-None subsystem is present. For example, {None,
            // Project} gives Project and returns Project.AccessControl, while {Project,
            // Instrument} throws.
            var subsystem = this.Subsystems.Where(s => s != Subsystem.None).Single();
            switch (subsystem)
            {
                case Subsystem.Administrative:
                    return WellKnownPermissions.Administration.ManageSecurity;
                case Subsystem.Instrument:
                    return WellKnownPermissions.Instrument.AccessControl;
                case Subsystem.Project:
                    return WellKnownPermissions.Project.AccessControl;
            }

            // Reached for any single subsystem other than the three handled above.
            throw new NotSupportedException();
        }

        #region Fields

        private bool _hasUniqueRoleAssignments;
        private readonly ISecureEntity _realObject;
        private readonly ItemsWatchCollection<RoleAssignment> _roleAssignments;
        private readonly Subsystem[] _subsystems;

        #endregion
    }
}
