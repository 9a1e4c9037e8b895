/*
 * Wraps a stored project as a client entity that sits under a project group in a tree starting at
 * a root group. It reads, creates, updates, moves and deletes the project through Manager calls,
 * and it reads the record back after each write so InnerData stays current. The parent is resolved
 * lazily from InnerData.ParentRef as a RootProjectGroup or a ProjectGroup, and it is cached.
 * Create and Delete also require projects to be enabled on the connection, and they throw
 * OptionalProjectsException if they are not. Applications and SignatureAssignment are helper
 * objects created on first use and kept for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Projects;
using Agilent.CyvaVik.Storage;
using Agilent.CyvaVik.Notification;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Represents an entity for projects
    /// </summary>
    public sealed class Project : Entity
    {
        #region Fields

        /// <summary>
        /// One shared comparer instance for project collections; how it compares is defined by
        /// Comparer&lt;Project&gt;.
        /// </summary>
        public static readonly System.Collections.Generic.IEqualityComparer<Project> IdComparer = new Comparer<Project>();

        
        /// <summary>
        /// Cached parent group, null until the parent-taking constructor, Create or AssignTo sets
        /// it, or until Parent loads it.
        /// </summary>
        private ProjectGroupCollection _parent;

        /// <summary>
        /// Built lazily by Applications with this project as its owner.
        /// </summary>
        private ProjectApplicationRepository _applications;

        /// <summary>
        /// Built lazily by SignatureAssignment from the connection and this project.
        /// </summary>
        private SignatureAssignment _signatureAssignment;

        #endregion

        #region Constructors

        /// <summary>
        /// Used for a project that is not stored yet and that Create will persist.
        /// </summary>
        public Project()
            : base()
        {
        }

        /// <summary>
        /// Only a reference is held here; the base class obtains the data through LoadInnerData.
        /// </summary>
        internal Project(Connection connection, DataObjectRef prjRef)
            : base(connection, prjRef)
        {
        }

        /// <summary>
        /// Instantitates a <see cref="Project"/> object from <em>innerProject</em> located under <em>parent</em>.
        /// </summary>
        internal Project(Connection connection, ProjectGroupCollection parent, EntityServices.Projects.Project innerProject)
            : base(connection, innerProject)
        {
            // The parent is known already, so Parent never has to resolve it from ParentRef.
            _parent = parent;
        }

        #endregion

        /// <summary>
        /// Typed view over the base InnerData; the cast assumes the base holds a project record,
        /// which LoadInnerData and LoadNewObject provide.
        /// </summary>
        internal new EntityServices.Projects.Project InnerData
        {
            get { return (EntityServices.Projects.Project)base.InnerData; }
            set { base.InnerData = value; }
        }

        /// <summary>
        /// Gets uniquekey of the object as an identifier of the object in groups
        /// </summary>
        /// <value>
        /// Unique key is DataObjectRef.Id as string
        /// </value>
        /// <remarks>
        /// This parameter exists because some entities do not reference to the same object from different parents,
        /// so the DataObjectRef.Id is NOT an unique identifier in groups of such entities
        /// </remarks>
        public string UniqueKey
        {
            get { return Id.ToString(); }
        }

        #region Relations

        /// <summary>
        /// Gets the parent of the project instance
        /// </summary>
        /// 
        /// <value>
        /// The parent of the project instance
        /// </value>
        /// 
        /// <remarks>
        /// The default value is the project's root project
        /// </remarks>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ProjectGroupCollection Parent
        {
            get
            {
                // Unsaved (New) and Deleted projects are outside the allowed set, so they cannot
                // resolve a parent.
                State.Check(EntityState.NotLoaded | EntityState.Loaded);

                if (this._parent == null)
                    this._parent = this.LoadParent();

                return this._parent;
            }
        }

        protected override EntityServices.BaseObject LoadInnerData(DataObjectRef objRef)
        {
            return Manager.ReadProject(objRef);
        }

        /// <summary>
        /// Loads the parent of the current entity.
        /// If the parent is the root project group, returns a RootProjectGroup instance,
        /// else returns a ProjectGroup instance based on the parent's DataObjectRef
        /// </summary>
        /// 
        /// <returns>
        /// Returns a ProjectGroupCollection object
        /// </returns>
        private ProjectGroupCollection LoadParent()
        {
            // A project created directly under the root group has ParentRef equal to
            // Root.Reference and gets a RootProjectGroup; any other parent becomes a ProjectGroup
            // loaded from ParentRef.
            if (this.Connection.Projects.Root.Reference.Equals(this.InnerData.ParentRef))
                return new RootProjectGroup(this.Connection, this.InnerData.ParentRef);

            return new ProjectGroup(this.Connection, this.InnerData.ParentRef);
        }

        /// <summary>
        /// Assigns a project to a specified parent.
        /// </summary>
        /// 
        /// <param name="parent">
        /// Assigned parent
        /// </param>
        public void AssignTo(ProjectGroupCollection parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            this.State.Check(EntityState.NotLoaded | EntityState.Loaded);

            // The move is sent first; the record is reloaded only after it succeeds, so a failed
            // move leaves InnerData and _parent unchanged.
            this.Manager.MoveProject(this.Reference, new DataObjectRef(parent.Id));
            this.InnerData = (EntityServices.Projects.Project)this.LoadInnerData(this.Reference);
            this._parent = parent;
            // The project's position changed, so security info held for the old parent is dropped.
            this.InvalidateSecurityInfo();
        }

        #endregion //Relations

        /// <summary>
        /// Gets or sets the unified path to the project.
        /// </summary>
        /// 
        /// <value>
        /// The unified path to the project
        /// </value>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public UnifiedPath RootPath
        {
            // The stored path is in internal form and is converted to the external form on every
            // read.
            get { return InnerData.ProjectPath.ToExternalPath(); }
            set
            {
                // With no stored path, any state may set one; once a path exists, it can be
                // replaced only while the project is still New.
                if (InnerData.ProjectPath != null) State.Check(EntityState.New);
                
                InnerData.ProjectPath = value.ToInternalPath();
            }
        }

        /// <summary>
        /// Gets the application repository instance
        /// </summary>
        /// 
        /// <value>
        /// The application repository instance
        /// </value>
        /// 
        /// <remarks>
        /// The default value is a created application repository instance based on the project 
        /// </remarks>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ProjectApplicationRepository Applications
        {
            get
            {
                if (this._applications == null)
                    this._applications = new ProjectApplicationRepository(this);
                return _applications;
            }
        }

        /// <summary>
        /// Returns related signature assignment.
        /// </summary>
        public SignatureAssignment SignatureAssignment
        {
            get
            {
                return _signatureAssignment ??
                    (_signatureAssignment = new SignatureAssignment(Connection, this));
            }
        }

        #region Operations

        public void Create(Connection connection, ProjectGroupCollection parent)
        {
            State.Check(EntityState.New);

            this.Connection = connection;

            // The check runs after Connection is assigned because it reads that connection's
            // project settings.
            if (!this.Connection.Projects.AreProjectsEnabled)
                throw new OptionalProjectsException("Project create is not supported in this configuration");

            this.InnerData.ParentRef = new DataObjectRef(parent.Id);
            // CreateProject returns the new reference, which is read at once so InnerData holds
            // server-assigned values.
            this.InnerData = this.Manager.ReadProject(this.Manager.CreateProject(this.InnerData));
            this._parent = parent;
        }

        public override void Update()
        {
            this.State.Check(EntityState.Loaded);

            this.Manager.UpdateProject(this.InnerData);
            // Read back after the update so local data matches what the server stored.
            this.InnerData = this.Manager.ReadProject(this.Reference);
        }

        public void Delete()
        {
            // The configuration check comes before the state check, so with projects disabled it
            // throws regardless of state.
            if (!this.Connection.Projects.AreProjectsEnabled)
                throw new OptionalProjectsException("Project delete is not supported in this configuration");

            this.State.Check(EntityState.NotLoaded | EntityState.Loaded);
            this.Manager.DeleteProject(this.Reference);
            // Deleted is set only after DeleteProject returns without throwing.
            this.State.Set(EntityState.Deleted);
        }

        #endregion

        #region ILoggable implementations

        /// <summary>
        /// Activity log entries for projects are filed under project management.
        /// </summary>
        protected override ActivityLogSubsystem ActivityLogSubsystem
        {
            get { return ActivityLogSubsystem.ProjectManagement; }
        }

        /// <summary>
        /// Empty record used as InnerData for a project built with the parameterless constructor.
        /// </summary>
        protected override EntityServices.BaseObject LoadNewObject()
        {
            return new EntityServices.Projects.Project();
        }

        #endregion

        internal override Agilent.CyvaVik.SharedServices.Security.Subsystem GetEntitySubsystem()
        {
            return Security.Subsystem.Project;
        }

    }
}
