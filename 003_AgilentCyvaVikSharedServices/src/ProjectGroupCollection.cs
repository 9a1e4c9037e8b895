/*
 * Serves as the base for project group entities, including the root group, and lists a group's
 * children through Manager by the group's Reference. Each listing first checks the group is
 * NotLoaded or Loaded. The Manager call runs at once, but the Select mapping is deferred, so every
 * enumeration builds fresh wrappers. The Info methods return summaries, while GetProjectGroups and
 * GetProjects build full entities with this group passed as parent. The duplicate-name checks ask
 * the manager within this group and do no state check.
 */
using System.Collections.Generic;
using System.Linq;

using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Projects;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Represents an entity that manages projects
    /// </summary>
    public abstract class ProjectGroupCollection : Entity
    {
        #region Constructors

        protected ProjectGroupCollection()
            : base()
        {
        }

        protected ProjectGroupCollection(Connection connection, DataObjectRef groupRef)
            : base(connection, groupRef)
        {
        }

        protected ProjectGroupCollection(Connection connection, EntityServices.Projects.ProjectGroup innerObject)
            : base(connection, innerObject)
        {
        }

        #endregion

        /// <summary>
        /// Typed view over the base InnerData; the cast assumes the base holds a project group
        /// record.
        /// </summary>
        internal new EntityServices.Projects.ProjectGroup InnerData
        {
            get { return (EntityServices.Projects.ProjectGroup)base.InnerData; }
            set { base.InnerData = value; }
        }
        
        /// <summary>
        /// Returns a collection of ProjectGroupInfo object from the project group
        /// </summary>
        /// 
        /// <returns>
        /// Returns an IEnumerable collection of ProjectGroupInfo.
        /// </returns>
        public IEnumerable<ProjectGroupInfo> GetProjectGroupsInfo()
        {
            this.State.Check(EntityState.NotLoaded | EntityState.Loaded);
            // Each enumeration wraps every returned record in a new ProjectGroupInfo.
            return this.Manager.GetChildProjectGroupsInfo(Reference).Select(i => new ProjectGroupInfo(i));
        }

        /// <summary>
        /// Returns a collection of ProjectInfo object from the project group
        /// </summary>
        /// 
        /// <returns>
        /// Returns an IEnumerable collection of ProjectInfo.
        /// </returns>
        public IEnumerable<ProjectInfo> GetProjectsInfo()
        {
            this.State.Check(EntityState.NotLoaded | EntityState.Loaded);
            return this.Manager.GetChildProjectsInfo(Reference).Select(i => new ProjectInfo(i));
        }

        /// <summary>
        /// Returns a collection of the project groups in the project group entity
        /// </summary>
        /// 
        /// <returns>
        /// Returns an IEnumerable collection of the project groups in the project group entity
        /// </returns>
        public IEnumerable<ProjectGroup> GetProjectGroups()
        {
            this.State.Check(EntityState.NotLoaded | EntityState.Loaded);
            // Passing this as parent means each child's Parent returns this group without a server
            // lookup.
            return this.Manager.GetChildProjectGroups(this.Reference).Select(p => new ProjectGroup(this.Connection, this, p));
        }

        /// <summary>
        /// Returns a collection of projects from the project group entity
        /// </summary>
        /// 
        /// <returns>
        /// Returns an IEnumerable collection of the projects from the project group entity
        /// </returns>
        public IEnumerable<Project> GetProjects()
        {
            this.State.Check(EntityState.NotLoaded | EntityState.Loaded);
            // The projects built here cache this group as their parent, as with child groups
            // above.
            return this.Manager.GetChildProjects(this.Reference).Select(p => new Project(this.Connection, this, p));
        }

        public bool IsDuplicateProjectGroupName(string groupName)
        {
            // The name is checked only among the children of this group, identified by Reference.
            return Manager.IsDuplicateProjectGroupName(Reference, groupName);
        }

        public bool IsDuplicateProjectName(string projectName)
        {
            return Manager.IsDuplicateProjectName(Reference, projectName);
        }
    }
}
