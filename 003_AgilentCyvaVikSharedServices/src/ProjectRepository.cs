using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Projects;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.Storage;


namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Represents an object through which the Project infrastructure can query supported CyvaVik projects and applications and
    /// enumerate all Projects in an CyvaVik system. The repository allows for retrieval of all projects without regard to association with an application.
    /// The returned projects may be not supported by any application.
    /// </summary>
    public sealed class ProjectRepository
    {
        private DataObjectRef _rootRef;
        private RootProjectGroup _root;
        private bool? _areProjectsEnabled;
        private readonly Connection _connection;

        private IProjectManager Manager { get; set; }

        internal ProjectRepository(Connection connection)
        {
            _connection = connection;
            Manager = connection.InnerConnection.EntityClient;
        }

        /// <summary>
        /// Gets the root projects collection.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RootProjectGroup Root
        {
            get { return _root ?? (_root = ReadRoot()); }
        }

        /// <summary>
        /// Reads and retrieves the root projects collection.
        /// </summary>
        /// <returns>The root project collection <see cref="RootProjectGroup"/>.</returns>
        public RootProjectGroup ReadRoot()
        {
            if (_rootRef == null)
            {
                _rootRef = _connection.InnerConnection.EntityClient.GetRootProjectGroupRef();
            }

            return new RootProjectGroup(_connection, _rootRef);
        }

        /// <summary>
        /// Gets a value indicating whether any Application with the logged in user connection supports Projects.
        /// </summary>
        public bool AreProjectsEnabled
        {
            get
            {
                if (!_areProjectsEnabled.HasValue)
                {
                    _areProjectsEnabled = _connection.Applications.All.Any(app => app.AreProjectsSupported);
                }

                return _areProjectsEnabled.Value;
            }
        }

        /// <summary>
        /// Gets a Project with the specified projectUniqueKey or reference.
        /// </summary>
        /// <param name="projectUniqueKey">The reference of the Project to retrieve.</param>
        /// <returns>The Project corresponding to the reference.</returns>
        public Project GetProject(string projectUniqueKey)
        {
            return GetProject(int.Parse(projectUniqueKey));
        }

        /// <summary>
        /// Gets a project with the specified Id.
        /// </summary>
        /// <param name="projectId">Id of the desired project</param>
        /// <returns>Project with the specified Id</returns>
        public Project GetProject(int projectId)
        {
            return new Project(_connection, null, Manager.ReadProject(new DataObjectRef(projectId)));
        }

        /// <summary>
        /// Reads all projects.
        /// </summary>
        /// <remarks>
        /// This function retrieves all the projects in server regardless of project group.
        /// </remarks>
        /// <returns>All projects instances contained in all groups in Project system,.</returns>
        public IEnumerable<ProjectInfo> GetAllProjectsInfo()
        {
            return Manager.GetAllAvailableProjects().Select(i=>new ProjectInfo(i));
        }

        /// <summary>
        /// Reads all project groups.
        /// </summary>
        /// <returns>All ProjectGroup instances contained in the Project system.</returns>
        public IEnumerable<ProjectGroupInfo> GetAllProjectGroupsInfo()
        {
            return Manager.GetAllAvailableProjectGroups().Select(i=>new ProjectGroupInfo(i));
        }

        /// <summary>
        /// Gets a Project group with the specified groupUniqueKey or reference.
        /// </summary>
        /// <param name="groupUniqueKey">The reference of the project group to retrieve.</param>
        public ProjectGroup GetProjectGroup(string groupUniqueKey)
        {
            return GetProjectGroup(int.Parse(groupUniqueKey));
        }

        /// <summary>
        /// Get a project group by id
        /// </summary>
        /// <param name="groupId">Id of the desired project group</param>
        /// <exception cref="ProjectGroupNotFoundException"/>
        /// <returns>Project group with the specified Id</returns>
        public ProjectGroup GetProjectGroup(int groupId)
        {
            var pg = Manager.ReadProjectGroup(new DataObjectRef(groupId));
            if (pg.IsRoot)
            {
                throw new ProjectGroupNotFoundException("RootProjectGroup is not ProjectGroup");
            }
            return new ProjectGroup(_connection, null, pg);
        }

        /// <summary>
        /// Reads a set of projects. The Security mode of the Project may affect attribute reading.
        /// </summary>
        /// <param name="prjIds">An array of project references to read.</param>
        /// <exception cref="ProjectNotFoundException">Some objects specified by the references cannot be found.</exception>
        public IEnumerable<Project> GetProjects(IEnumerable<int> prjIds)
        {
            IEnumerable<DataObjectRef> refs = prjIds.Select(id=>new DataObjectRef(id));
            return Manager.ReadProjects(refs.ToArray()).Select(i=>new Project(_connection, null, i));
        }

        /// <summary>
        /// Reads a set of project groups. The Security mode of the Project may affect attribute reading.
        /// </summary>
        /// <param name="groupIds">An array of project group references to read.</param>
        /// <exception cref="ProjectGroupNotFoundException">Some objects specified by the references cannot be found.</exception>
        public IEnumerable<ProjectGroup> GetProjectGroups(IEnumerable<int> groupIds)
        {
            IEnumerable<DataObjectRef> refs = groupIds.Select(id => new DataObjectRef(id));
            return Manager.ReadProjectGroups(refs.ToArray()).Select(i => new ProjectGroup(_connection, null, i));
        }

        public ProjectGroupCollection GetCollection(int groupId)
        {
            var pg = Manager.ReadProjectGroup(new DataObjectRef(groupId));
            if (pg.IsRoot)
            {
                return new RootProjectGroup(_connection, (Agilent.CyvaVik.EntityServices.Projects.RootProjectGroup)pg);
            }

            return new ProjectGroup(_connection, null, pg);
        }

        /// <summary>
        /// Check if a project is createable in the path. The path shouldn't exist.
        /// </summary>
        /// <param name="projectPath">The specified path</param>
        /// <returns>true if the path is available for the project</returns>
        public bool CheckPathAvailability(UnifiedPath projectPath)
        {
            return Manager.CheckPathAvailability(projectPath.ToInternalPath());
        }
    }
}
