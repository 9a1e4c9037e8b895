/*
 * Wraps one server-side project group for the client, kept in step with the server through the
 * project manager reached via Manager. A group either starts locally in the New state and is
 * pushed to the server with Create, or is read from a reference, and can then be moved, updated or
 * deleted. After each call that changes the server, the group is read back so InnerData holds the
 * server's copy. The parent is cached in _parentGroup: the root-style constructor, Create and
 * AssignTo set it, and otherwise it is loaded on first access to Parent.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.Collections.Generic;

using Agilent.CyvaVik.EntityServices.Projects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Communication;

namespace Agilent.CyvaVik.SharedServices
{
    public sealed class ProjectGroup : ProjectGroupCollection
    {
        #region Constructor & Destructor
        /// <summary>
        /// Null until the root-style constructor, Create, AssignTo or the first Parent read fills
        /// it.
        /// </summary>
        private ProjectGroupCollection _parentGroup;

        /// <summary>
        /// Create a new object on new state which stays in client local
        /// </summary>
        public ProjectGroup()
        { }

        /// <summary>
        /// Read a existing object from specified data reference and stay in loaded state
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="groupRef"></param>
        internal ProjectGroup(Connection connection, DataObjectRef groupRef)
            : base(connection, groupRef)
        { }

        /// <summary>
        /// For root group to initial easily
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="parentGroup"></param>
        /// <param name="innerGroup"></param>
        internal ProjectGroup(Connection connection, ProjectGroupCollection parentGroup, Agilent.CyvaVik.EntityServices.Projects.ProjectGroup innerGroup)
            : base(connection, innerGroup)
        {
            // The parent is supplied up front here, so Parent never needs a server read for groups
            // built this way.
            _parentGroup = parentGroup;
        }

        /// <summary>
        /// See base 
        /// </summary>
        /// <param name="objRef"></param>
        protected override EntityServices.BaseObject LoadInnerData(DataObjectRef objRef)
        {
            // Besides being the base loading hook, AssignTo calls this directly to refresh the
            // group after a move.
            return Manager.ReadProjectGroup(objRef);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Hides the base property with a typed view; the getter casts, so it throws if the stored
        /// object is not this project group type.
        /// </summary>
        internal new Agilent.CyvaVik.EntityServices.Projects.ProjectGroup InnerData
        {
            get { return (Agilent.CyvaVik.EntityServices.Projects.ProjectGroup)base.InnerData; }
            set { base.InnerData = value; }
        }

        /// <summary>
        /// Prepare for QL
        /// </summary>
        public string UniqueKey
        {
            // The key is just the Id in string form.
            get { return Id.ToString(); }
        }

        /// <summary>
        /// Parent group, loaded on first access
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProjectGroupCollection Parent
        {
            get
            {
                // Only NotLoaded or Loaded objects pass, so a New group that was never created, or
                // a deleted one, cannot ask for its parent.
                this.State.Check(EntityState.NotLoaded | EntityState.Loaded);

                if (this._parentGroup == null)
                {
                    // Loaded once and then reused; later server-side moves made elsewhere are not
                    // seen here.
                    this._parentGroup = LoadParentGroup();
                }
                return this._parentGroup;
            }
        }

        /// <summary>
        /// Obsolete !!!
        /// </summary>
        [Obsolete("Use Parent instead")]
        public ProjectGroupCollection ParentGroup
        {
            get { return Parent; }
        }
        #endregion

        #region Method
        /// <summary>
        /// Moves this group under parent on the server, then refreshes the data, the cached parent
        /// and the security information, in that order.
        /// </summary>
        public void AssignTo(ProjectGroupCollection parent)
        {
            if (parent == null)
            {
                // Checked before the state check and before any server call is made.
                throw new ArgumentNullException("parent");
            }

            State.Check(EntityState.NotLoaded | EntityState.Loaded);

            this.Manager.MoveProjectGroup(this.Reference, new DataObjectRef(parent.Id));

            // Re-read so ParentRef and any other server-kept fields reflect the move.
            this.InnerData = (Agilent.CyvaVik.EntityServices.Projects.ProjectGroup)LoadInnerData(this.Reference);

            // Set only after the move and the re-read succeed; if either throws, the old cached
            // parent stays.
            this._parentGroup = parent;

            // Cached security information is dropped because it was gathered for the group's old
            // position.
            this.InvalidateSecurityInfo();
        }

        /// <summary>
        /// Create in server after setting all properties
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="parentGroup"></param>
        public void Create(Connection connection, ProjectGroupCollection parentGroup)
        {
            // Only a New object, built with the parameterless constructor, can be created.
            this.State.Check(EntityState.New);

            // The connection is assigned first because the manager calls below go through this
            // object's Manager.
            this.Connection = connection;
            this.InnerData.ParentRef = new DataObjectRef(parentGroup.Id);

            // CreateProjectGroup returns a reference that is read back at once, replacing the
            // local data with the server copy.
            this.InnerData = this.Manager.ReadProjectGroup(this.Manager.CreateProjectGroup(this.InnerData));

            this._parentGroup = parentGroup;
        }

        public override void Update()
        {
            // Unlike AssignTo and Delete, Update needs fully loaded data, since the whole
            // InnerData is sent to the server.
            this.State.Check(EntityState.Loaded);

            this.Manager.UpdateProjectGroup(this.InnerData);

            // Read back so values set by the server during the update show up locally.
            this.InnerData = Manager.ReadProjectGroup(this.Reference);
        }

        public void Delete()
        {
            // The Deleted state is set only after the server delete returns; if that call throws,
            // the state is unchanged.
            this.State.Check(EntityState.NotLoaded | EntityState.Loaded);

            this.Manager.DeleteProjectGroup(this.Reference); this.State.Set(EntityState.Deleted);
        }

        /// <summary>
        /// Gives a New group an empty inner object whose properties are set before Create.
        /// </summary>
        protected override EntityServices.BaseObject LoadNewObject()
        {
            return new Agilent.CyvaVik.EntityServices.Projects.ProjectGroup();
        }

        #region ILoggable interface
        /// <summary>
        /// Activity entries for project groups are logged under project management.
        /// </summary>
        protected override Agilent.CyvaVik.SharedServices.ActivityLogSubsystem ActivityLogSubsystem
        {
            get { return Agilent.CyvaVik.SharedServices.ActivityLogSubsystem.ProjectManagement; }
        }
        /// <summary>
        /// Security checks for project groups use the project subsystem.
        /// </summary>
        internal override Agilent.CyvaVik.SharedServices.Security.Subsystem GetEntitySubsystem()
        {
            return Agilent.CyvaVik.SharedServices.Security.Subsystem.Project;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Chooses the wrapper type for the parent: a top-level group's ParentRef equals the root's
        /// Reference, so it gets a RootProjectGroup, and any deeper group gets a ProjectGroup.
        /// </summary>
        private ProjectGroupCollection LoadParentGroup()
        {
            if (Connection.Projects.Root.Reference.Equals(InnerData.ParentRef))
            {
                return new RootProjectGroup(Connection, InnerData.ParentRef);
            }
            return new ProjectGroup(Connection, InnerData.ParentRef);
        }
        #endregion

        #endregion

        #region IdComparer

        public static readonly IEqualityComparer<ProjectGroup> IdComparer = new Entity.Comparer<ProjectGroup>();

        #endregion
    }
}
