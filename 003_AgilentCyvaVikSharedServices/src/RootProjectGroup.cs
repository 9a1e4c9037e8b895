/*
 * Wraps the root of the project tree, the anchor that top-level groups compare their ParentRef
 * against. Loading rejects any group that is not the root type by throwing ArgumentException, a
 * new object starts from an empty root group, and Update writes the data and then reads it back.
 * Logging and security are filed under the project subsystems.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Agilent.CyvaVik.EntityServices.Projects;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Communication;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Root is special for initial loading
    /// </summary>
    public sealed class RootProjectGroup : ProjectGroupCollection
    {
        #region Constructor & Destructor

        internal RootProjectGroup(Connection connection, DataObjectRef rootRef)
            : base(connection, rootRef)
        { }

        internal RootProjectGroup(Connection connection, EntityServices.Projects.RootProjectGroup innerProjectGroup)
            : base(connection, innerProjectGroup)
        { }
        #endregion

        #region Overrides of SharedServices.ProjectGroup

        protected override EntityServices.BaseObject LoadInnerData(DataObjectRef groupRef)
        {
            // The as-cast gives null for an ordinary project group, so a reference to a non-root
            // group fails here.
            var dataObject = Manager.ReadProjectGroup(groupRef) as EntityServices.Projects.RootProjectGroup;
            if (dataObject == null)
            {
                throw new ArgumentException("Does not matched with root project gropu", "objectId");
            }
            return dataObject;
        }

        protected override EntityServices.BaseObject LoadNewObject()
        {
            // Gives a New root an empty root-type inner object rather than a plain group.
            return new Agilent.CyvaVik.EntityServices.Projects.RootProjectGroup();
        }

        #region ILoggable interface
        protected override ActivityLogSubsystem ActivityLogSubsystem
        {
            // Root-level actions are logged under project management, the same as ordinary groups.
            get { return ActivityLogSubsystem.ProjectManagement; }
        }
        internal override Security.Subsystem GetEntitySubsystem()
        {
            return Security.Subsystem.Project;
        }
        #endregion

        public override void Update()
        {
            // Only fully loaded data can be written back.
            this.State.Check(EntityState.Loaded);

            this.Manager.UpdateProjectGroup(this.InnerData);

            // Read back so values set by the server during the update show up locally.
            this.InnerData = Manager.ReadProjectGroup(this.Reference);
        }
        #endregion
    }
}
