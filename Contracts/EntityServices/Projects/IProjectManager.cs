/*
 * Service contract for the tree of project groups and the projects in it, with every item
 * addressed by a DataObjectRef. Callers start from the root group's reference and work down level
 * by level through the child queries. The contract has create, read, update, delete and move calls
 * for both groups and projects. Each "Info" query returns EntityInfo entries where the plain query
 * returns whole objects. Project paths and project signatures each have their own calls.
 */
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.EntityServices.Projects
{
    [ServiceContract]
    public interface IProjectManager
    {
        [OperationContract]
        DataObjectRef GetRootProjectGroupRef();

        [OperationContract]
        DataObjectRef CreateProjectGroup(ProjectGroup prototype);

        /// <summary>The root group comes back as a <see cref="RootProjectGroup"/>.</summary>
        [OperationContract]
        ProjectGroup ReadProjectGroup(DataObjectRef groupRef);

        /// <summary>
        /// Batch form of ReadProjectGroup: one call reads many references.
        /// </summary>
        [OperationContract]
        ProjectGroup[] ReadProjectGroups(DataObjectRef[] groupRefs);

        [OperationContract]
        void UpdateProjectGroup(ProjectGroup projectGroup);

        [OperationContract]
        void DeleteProjectGroup(DataObjectRef groupRef);

        /// <summary>
        /// The second reference is the group that becomes the new parent.
        /// </summary>
        [OperationContract]
        void MoveProjectGroup(DataObjectRef groupRef, DataObjectRef parentGroupRef);

        [OperationContract]
        ProjectGroup[] GetChildProjectGroups(DataObjectRef groupRef);

        [OperationContract]
        ProjectGroupInfo[] GetChildProjectGroupsInfo(DataObjectRef groupRef);

        /// <summary>
        /// Checks the name against the given group reference.
        /// </summary>
        [OperationContract]
        bool IsDuplicateProjectGroupName(DataObjectRef groupRef, string groupName);

        [OperationContract]
        ProjectGroupInfo[] GetAllAvailableProjectGroups();

        [OperationContract]
        DataObjectRef CreateProject(Project prototype);

        [OperationContract]
        Project ReadProject(DataObjectRef projectRef);

        /// <summary>
        /// Batch form of ReadProject: one call reads many references.
        /// </summary>
        [OperationContract]
        Project[] ReadProjects(DataObjectRef[] projectRefs);

        [OperationContract]
        void UpdateProject(Project project);

        [OperationContract]
        void DeleteProject(DataObjectRef projectRef);

        /// <summary>
        /// The second reference is the group that will hold the project.
        /// </summary>
        [OperationContract]
        void MoveProject(DataObjectRef projectRef, DataObjectRef groupRef);

        [OperationContract]
        Project[] GetChildProjects(DataObjectRef groupRef);

        [OperationContract]
        ProjectInfo[] GetChildProjectsInfo(DataObjectRef groupRef);

        [OperationContract]
        bool IsDuplicateProjectName(DataObjectRef groupRef, string projectName);

        [OperationContract]
        ProjectInfo[] GetAllAvailableProjects();

        /// <summary>Whether a new project may use the path; throws <see cref="InvalidProjectPathException"/> if not.</summary>
        [OperationContract]
        bool CheckPathAvailability(UnifiedPath projectPath);

        /// <summary>Whether every project lies under <paramref name="rootPath"/>.</summary>
        [OperationContract]
        bool CheckIfProjectsUnderRoot(UnifiedPath rootPath);

        /// <summary>
        /// Signatures are read and written through their own calls, apart from ReadProject and
        /// UpdateProject.
        /// </summary>
        [OperationContract]
        SignatureAssignment ReadProjectSignatures(DataObjectRef projectRef);

        /// <summary>Null removes the signatures of the project.</summary>
        [OperationContract]
        void UpdateProjectSignatures(DataObjectRef projectRef, SignatureAssignment signatureAssignment);
    }
}
