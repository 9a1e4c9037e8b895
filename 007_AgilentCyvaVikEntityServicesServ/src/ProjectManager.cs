/*
 * Manages project groups and projects stored as data objects, mostly by handing each create, read,
 * update, delete, move and child-listing call to generic base-class helpers. Those calls pass
 * wrappers that turn generic data-object exceptions into project or project-group exceptions.
 * Before a project is created, its storage path is checked against the configured storage type,
 * the path format, the global storage root and every existing project's path, so no two project
 * folders overlap. Signature assignments are kept as an XML text attachment on the project under
 * one fixed name.
 */
namespace Agilent.CyvaVik.EntityServices.Service 
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Agilent.CyvaVik.DataObjects;
	using Agilent.CyvaVik.DataObjects.Data;
	using Agilent.CyvaVik.DataObjects.Service;
	using Agilent.CyvaVik.DataObjects.Service.Database;
	using Agilent.CyvaVik.Exceptions;
	using Agilent.CyvaVik.Security.Data;
	using Agilent.CyvaVik.EntityServices.Projects;
	using Agilent.CyvaVik.EntityServices.Service.Properties;
	using Agilent.CyvaVik.SharedServices;
	using UnifiedPath = EntityServices.UnifiedPath;
	using Agilent.CyvaVik.Storage;
	using Agilent.CyvaVik.Configuration;

	public class ProjectManager : BaseEntityManager, IProjectManager
	{
		#region -mem-

		/// <summary>
		/// Created per manager instance and used here only for the signature attachment.
		/// </summary>
		private readonly IAttachmentManager _attachmentsManager = new DbAttachmentManager();

		/// <summary>
		/// Reads, writes and deletes all use this name, so changing it would leave signatures
		/// written earlier unreachable through ReadProjectSignatures.
		/// </summary>
		private const string SignatureAttachmentName = "__signatures__";

		#endregion

		#region ctor

		public ProjectManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
			: base(services, doConverter, permissions)
		{
		}

		#endregion


		#region IProjectManager Members

		public DataObjectRef GetRootProjectGroupRef()
		{
			return ReadRootRef<RootProjectGroup>();
		}

		public DataObjectRef CreateProjectGroup(ProjectGroup prototype)
		{
			return GenericCreate<ProjectGroup, ProjectGroup, RootProjectGroup>(prototype, RethrowProjectGroupExceptions, RethrowProjectGroupExceptions);
		}

		public ProjectGroup ReadProjectGroup(DataObjectRef groupRef)
		{
			// The root reference is looked up again on every call; when it matches, the object is
			// read with the RootProjectGroup type argument so the root's subtype is kept.
			if (groupRef.Equals(GetRootProjectGroupRef()))
				return GenericRead<RootProjectGroup>(groupRef, RethrowProjectGroupExceptions);
			else
				return GenericRead<ProjectGroup>(groupRef, RethrowProjectGroupExceptions);
		}

		public ProjectGroup[] ReadProjectGroups(DataObjectRef[] groupRefs)
		{
			return GenericReadBatch<ProjectGroup>(groupRefs, RethrowProjectGroupExceptions);
		}

		public void UpdateProjectGroup(ProjectGroup projectGroup)
		{
			// The cast is needed because generic type inference uses the static type, so without
			// it the root would be updated as a plain ProjectGroup.
			if (projectGroup is RootProjectGroup)
				GenericUpdate((RootProjectGroup)projectGroup, RethrowProjectGroupExceptions);
			else
				GenericUpdate(projectGroup, RethrowProjectGroupExceptions);
		}

		public void DeleteProjectGroup(DataObjectRef groupRef)
		{
			GenericDelete<ProjectGroup>(groupRef, RethrowProjectGroupExceptions);
		}

		public DataObjectRef CreateProject(Project prototype)
		{
			// The path check runs first and throws InvalidProjectPathException on any failure, so
			// a rejected path stops the call before GenericCreate runs.
			CheckPathAvailability(prototype.ProjectPath.ToExternalPath(), true);

			return GenericCreate<Project, ProjectGroup, RootProjectGroup>(prototype, RethrowProjectGroupExceptions, RethrowProjectExceptions);
		}

		public Project ReadProject(DataObjectRef projectRef)
		{
			return GenericRead<Project>(projectRef, RethrowProjectExceptions);
		}

		public Project[] ReadProjects(DataObjectRef[] projectRefs)
		{
			return GenericReadBatch<Project>(projectRefs, RethrowProjectExceptions);
		}

		public void UpdateProject(Project project)
		{
			GenericUpdate(project, RethrowProjectExceptions);
		}

		public void DeleteProject(DataObjectRef projectRef)
		{
			GenericDelete<Project>(projectRef, RethrowProjectExceptions);
		}

		public void MoveProject(DataObjectRef projectRef, DataObjectRef groupRef)
		{
			GenericMove<Project, RootProjectGroup, ProjectGroup>(projectRef, groupRef, RethrowProjectGroupExceptions, RethrowProjectExceptions);
		}

		public void MoveProjectGroup(DataObjectRef groupRef, DataObjectRef parentGroupRef)
		{
			GenericMove<ProjectGroup, RootProjectGroup, ProjectGroup>(groupRef, parentGroupRef, RethrowProjectGroupExceptions, RethrowProjectGroupExceptions);
		}

		public ProjectGroup[] GetChildProjectGroups(DataObjectRef groupRef)
		{
			return LoadChildrenEx<ProjectGroup, RootProjectGroup, ProjectGroup>(groupRef, RethrowProjectGroupExceptions);
		}

		public bool IsDuplicateProjectGroupName(DataObjectRef groupRef, string groupName)
		{
			return IsDuplicateChildName<ProjectGroup, RootProjectGroup, ProjectGroup>(groupRef, groupName, RethrowProjectGroupExceptions);
		}

		public ProjectGroupInfo[] GetChildProjectGroupsInfo(DataObjectRef groupRef)
		{
			return LoadChildrenInfo<ProjectGroup, RootProjectGroup, ProjectGroupInfo>(groupRef, RethrowProjectGroupExceptions);
		}

		public Project[] GetChildProjects(DataObjectRef groupRef)
		{
			return LoadChildrenEx<ProjectGroup, RootProjectGroup, Project>(groupRef, RethrowProjectGroupExceptions);
		}

		public ProjectInfo[] GetAllAvailableProjects()
		{
			return GetAllVisibleObjectsOfThisType<ProjectInfo>();
		}

		public ProjectGroupInfo[] GetAllAvailableProjectGroups()
		{
			return GetAllVisibleObjectsOfThisType<ProjectGroupInfo>();
		}

		public ProjectInfo[] GetChildProjectsInfo(DataObjectRef groupRef)
		{
			return LoadChildrenInfo<ProjectGroup, RootProjectGroup, ProjectInfo>(groupRef, RethrowProjectGroupExceptions);
		}

		public bool IsDuplicateProjectName(DataObjectRef groupRef, string projectName)
		{
			return IsDuplicateChildName<ProjectGroup, RootProjectGroup, Project>(groupRef, projectName, RethrowProjectGroupExceptions);
		}

		public bool CheckPathAvailability(UnifiedPath projectPath)
		{
			// throwIfFailed is true, so every failing branch throws and this overload only ever
			// returns true.
			return CheckPathAvailability(projectPath.ToExternalPath(), throwIfFailed:true);
		}

		public bool CheckIfProjectsUnderRoot(UnifiedPath rootPath)
		{
			// Returns true only when every existing project path lies under rootPath; with no
			// projects at all, All returns true.
			Agilent.CyvaVik.Storage.UnifiedPath newRootPath = rootPath.ToExternalPath();
			return GetAllProjectPaths()
				.All(projectPath => IsSubPath(newRootPath, projectPath.ToExternalPath()));
		}

		public SignatureAssignment ReadProjectSignatures(DataObjectRef projectRef)
		{
			// Checking the attachment names first means a project without signatures gets an empty
			// SignatureAssignment, as does one whose stored text is null or empty.
			if (_attachmentsManager.GetAttachments(projectRef).Contains(SignatureAttachmentName))
			{
				Attachment attachment = _attachmentsManager.ReadAttachment(projectRef, SignatureAttachmentName);
				if (!string.IsNullOrEmpty(attachment.TextData))
				{
					return SimpleXmlSerializer.XmlDeserializeObject<SignatureAssignment>(attachment.TextData);
				}
			}
			return new SignatureAssignment();
		}

		public void UpdateProjectSignatures(DataObjectRef projectRef, SignatureAssignment signatureAssignment)
		{
			// A null assignment removes the stored signatures; otherwise the XML form replaces
			// them under the same name, with Type recorded as the string type name.
			if (signatureAssignment == null)
			{
				_attachmentsManager.DeleteAttachment(projectRef, SignatureAttachmentName);
				return;
			}
			_attachmentsManager.WriteAttachment(new Attachment
			{
				Name = SignatureAttachmentName,
				Type = typeof(string).FullName,
				ObjectReference = projectRef,
				TextData = SimpleXmlSerializer.XmlSerializeObject(signatureAssignment)
			});            
		}

		#endregion

		#region -aux-

		/// <summary>
		/// Checks run in this order: null path, storage type against configuration, path format,
		/// inclusion in the global root, and overlap with existing projects. Each failure either
		/// throws with its own resource message or returns false, depending on throwIfFailed.
		/// </summary>
		private bool CheckPathAvailability(Agilent.CyvaVik.Storage.UnifiedPath projectPath, bool throwIfFailed)
		{
			if (projectPath == null)
			{
				if (throwIfFailed)
					throw new InvalidProjectPathException(Resources.Error_NullProjectPath);

				return false;
			}

			StorageParams storageParameters = GetStorageParameters();

			// For example, a path whose storage type differs from the configured one is rejected,
			// and the message is formatted with both types.
			if (projectPath.StorageType != storageParameters.StorageType)
			{
				if (throwIfFailed)
				{
					string errorMessage = String.Format(Resources.Error_MismatchProjectPath, projectPath.StorageType, storageParameters.StorageType);
					throw new InvalidProjectPathException(errorMessage);
				}

				return false;
			}

			if (!IsValidPath(projectPath))
			{
				if (throwIfFailed)
					throw new InvalidProjectPathException(Resources.Error_InvalidProjectFormat);

				return false;
			}

			// Only storage types other than LocalFile and NetworkShare must sit inside the
			// configured global storage path, and an empty global AbsolutePath skips this check.
			if (projectPath.StorageType != StorageTypes.LocalFile && projectPath.StorageType != StorageTypes.NetworkShare)
			{
				Agilent.CyvaVik.Storage.UnifiedPath globalPath = storageParameters.UnifiedStoragePath;
				if (!String.IsNullOrEmpty(globalPath.AbsolutePath) &&
				    !IsSubPath(globalPath, projectPath))
				{
					if (throwIfFailed)
					{
						throw new InvalidProjectPathException(String.Format(Resources.Error_PathNotRelative, globalPath.AbsolutePath));
					}
					return false;
				}
			}

			// Checking containment in both directions plus equality rejects any overlap. For
			// example, an existing project at root/A blocks root/A/B, root itself and root/A,
			// while root/B passes.
			foreach (UnifiedPath pathOfProject in GetAllProjectPaths())
			{
				var usedPath = pathOfProject.ToExternalPath();

				if (IsSubPath(usedPath, projectPath) ||
				    IsSubPath(projectPath, usedPath) ||
				    ArePathsEqual(projectPath, usedPath))
				{
					if (throwIfFailed)
						throw new InvalidProjectPathException(Resources.Error_SameProjectFolder);
					return false;
				}
			}

			return true;
		}

		private IEnumerable<UnifiedPath> GetAllProjectPaths()
		{
			// Loads every Project data object by type and converts each one in full just to read
			// ProjectPath. The Select is deferred, so conversion happens while the caller
			// enumerates, and All in CheckIfProjectsUnderRoot stops at the first path that fails.
			var doType = DoConverter.TypeLookup.GetDOType<Project>().Reference;
			var doRefs = Services.DataObjectService.SearchDataObjectsByType(doType);
			var dos = Services.DataObjectService.GetDataObjectByRefBatch(doRefs);

			return dos.Select(doPrj => new
				{
					doPrj,
					prj = DoConverter.ConvertFromDataObject<Project>(doPrj)
				})
				.Select(a => a.prj.ProjectPath);
		}

		private static StorageParams GetStorageParameters()
		{
			// Storage settings are read again from configuration on each call, and a missing
			// section falls back to a default StorageConfig.
			IConfigurationSource configSource = ConfigsRegistry.GetConfig<EntityService>();
			StorageConfig storageSection = configSource.GetSectionWithDefault(new StorageConfig());
			return new StorageParams(storageSection.StorageParams);
		}

		#endregion

		#region ExceptionHandlers

		/// <summary>
		/// Each caught generic exception is rethrown as its project-group counterpart, with the
		/// original passed to the new exception's constructor. Exception types not listed here
		/// propagate unchanged.
		/// </summary>
		private static void RethrowProjectGroupExceptions(Action action)
		{
			try
			{
				action();
			}
			catch (InvalidDataObjectMovementException exception)
			{
				throw new InvalidProjectGroupMovementException(exception);
			}
			catch (DataObjectNotFoundException exception)
			{
				throw new ProjectGroupNotFoundException(exception);
			}
			catch (DataObjectAlreadyExistsException exception)
			{
				throw new ProjectGroupAlreadyExistsException(exception);
			}
			catch (NullNotAllowedException exception)
			{
				throw new ProjectGroupNullNotAllowedException(exception);
			}
			catch (DataObjectHasChildrenException exception)
			{
				throw new ProjectGroupHasChildrenException(exception);
			}
		}

		/// <summary>
		/// Only the not-found, already-exists and null-not-allowed cases are translated here, so
		/// movement or has-children exceptions raised inside the action pass through unchanged.
		/// </summary>
		private static void RethrowProjectExceptions(Action action)
		{
			try
			{
				action();
			}
			catch(DataObjectNotFoundException exception)
			{
				throw new ProjectNotFoundException(exception);
			}
			catch (DataObjectAlreadyExistsException exception)
			{
				throw new ProjectAlreadyExistsException(exception);
			}
			catch (NullNotAllowedException exception)
			{
				throw new ProjectNullNotAllowedException(exception);
			}
		}

		#endregion

		#region Path helpers

		private static bool ArePathsEqual(Agilent.CyvaVik.Storage.UnifiedPath path1, Agilent.CyvaVik.Storage.UnifiedPath path2)
		{
			// The comparer is chosen from path1's storage type alone, so path2 is compared under
			// path1's rules.
			IPathHelper pathHelper = RepositoryFactory.GetPathHelper(path1.StorageType);
			return pathHelper.GetPathComparer().Equals(path1, path2);
		}

		private static bool IsSubPath(Agilent.CyvaVik.Storage.UnifiedPath path, Agilent.CyvaVik.Storage.UnifiedPath subPath)
		{
			// The helper comes from the containing path's storage type, so the argument order
			// decides which type's rules apply.
			IPathHelper pathHelper = RepositoryFactory.GetPathHelper(path.StorageType);
			return pathHelper.IsSubpathOf(path, subPath);
		}

		private static bool IsValidPath(Agilent.CyvaVik.Storage.UnifiedPath path)
		{
			IPathHelper pathHelper = RepositoryFactory.GetPathHelper(path.StorageType);
			return pathHelper.IsPathValid(path);
		}

		#endregion

	}
}
