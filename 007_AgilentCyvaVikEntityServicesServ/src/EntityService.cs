/*
 * Exposes entity operations (site, project tree, locations and instruments, controllers, drivers,
 * applications, printers, attachments, user settings and internal checks) as a WCF service whose
 * methods check their arguments and then hand the call to one of eleven managers. The constructor
 * builds all the managers around one UnderlyingServices object plus the converter and permissions
 * read from ServiceStaticData, so they share that state for the life of the instance. With
 * per-call instancing each request gets its own instance, so nothing in these fields survives from
 * one request to the next. Dispose releases the shared services, and GetServerInfo gathers host
 * and configuration details without going through any manager.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.ServiceModel;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Applications;
using Agilent.CyvaVik.EntityServices.Controllers;
using Agilent.CyvaVik.EntityServices.Drivers;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.EntityServices.Printers;
using Agilent.CyvaVik.EntityServices.Projects;
using Agilent.CyvaVik.EntityServices.Sites;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.EntityServices.Attachments;
using Agilent.CyvaVik.EntityServices.UserSettings;

namespace Agilent.CyvaVik.EntityServices.Service
{
	/// <summary>
	/// PerCall makes WCF create a new EntityService for each request, so every call pays for
	/// building all eleven managers in the constructor. Anything that must outlive one request has
	/// to sit behind ServiceStaticData or the underlying services rather than in these fields.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
	[AuthorizationBehavior]
	public class EntityService: IEntityService
	{
		/// <summary>
		/// Calls ServiceStaticData.GetInstance on every read and caches nothing itself. The
		/// constructor reads it for the permissions, converter and instrument status manager, the
		/// only inputs every instance draws from outside its own session.
		/// </summary>
		private ServiceStaticData StaticData { get { return ServiceStaticData.GetInstance ();} }
		/// <summary>
		/// One object is passed to every manager, so all of them work through the same underlying
		/// services; Dispose releases it, after which no manager of this instance can be used.
		/// </summary>
		private readonly UnderlyingServices _services;

		/// <summary>
		/// Each manager field is set once in the constructor and never reassigned, so every facade
		/// method in a region always reaches the same manager for the life of the instance.
		/// </summary>
		private readonly IEntityManager _entityManager;
		private readonly ISiteManager _siteManager;
		private readonly IProjectManager _prjManager;
		private readonly IInstrumentManager _instManager;
		private readonly IInstrumentControllerManager _cntrManager;
		private readonly IInstrumentDriverManager _driverManager;
		private readonly IApplicationManager _appManager;
		private readonly IPrinterManager _printManager;
		private readonly IAttachmentManager _attachmentManager;
		private readonly IUserSettingsManager _userSettingsManager;
		/// <summary>
		/// Backs the internal facade region: system attachments, permission checks and the
		/// project-existence test.
		/// </summary>
		private readonly IInternalEntityFacilities _internalFacilities;

		/// <summary>
		/// Used when the host creates the service with no arguments; it starts a fresh SessionInfo,
		/// which then flows into a new UnderlyingServices through the next constructor.
		/// </summary>
		public EntityService(): this(new SessionInfo())
		{
		}

		/// <summary>
		/// Builds UnderlyingServices from the given session, so the session and the services passed
		/// on always belong together.
		/// </summary>
		public EntityService(SessionInfo session) : this(session, new UnderlyingServices(session))
		{
		}

		/// <summary>
		/// Lets a caller supply its own UnderlyingServices; the instance takes it over, and Dispose
		/// will dispose it even though it was created elsewhere.
		/// </summary>
		public EntityService(SessionInfo session, UnderlyingServices services)
		{
			this._services = services;

			// Read once into locals so every manager gets the same permissions and converter
			// objects instead of fetching StaticData again for each one.
			WellKnownPermissions well_known = StaticData.Permissions;
			DataObjectConverter converter = StaticData.Converter;
			_entityManager = new EntityManager (_services, converter, well_known);
			_siteManager = new SiteManager (_services, converter, well_known);
			_prjManager = new ProjectManager (_services, converter, well_known);
			// The instrument manager is the only one that also gets the status manager from
			// StaticData; the status calls below go through it.
			_instManager = new InstrumentManager(_services, converter, well_known, StaticData.InstrumentStatusManager);
			_cntrManager = new InstrumentControllerManager (_services, converter, well_known);
			_driverManager = new InstrumentDriverManager (_services, converter, well_known);
			_appManager = new ApplicationManager (_services, converter, well_known);
			_printManager = new PrinterManager (_services, converter, well_known);
			_attachmentManager = new AttachmentManager (_services, converter, well_known);
			_userSettingsManager = new UserSettingsManager (_services, converter, well_known);
			_internalFacilities = new InternalEntityFacilities (_services, converter, well_known);
		}

		#region Entity manager facade
		/// <summary>
		/// Every facade method follows the same pattern: reject bad arguments with
		/// ArgumentNullException, then return the manager's result unchanged; any other exception
		/// comes from the manager.
		/// </summary>
		public EntityInfo GetEntityInfo(DataObjectRef doRef)
		{
			// IsNullOrEmpty rejects both a null reference and an empty one, and both are reported
			// as ArgumentNullException.
			if (DataObjectRef.IsNullOrEmpty(doRef))
				throw new ArgumentNullException("doRef");

			return _entityManager.GetEntityInfo(doRef);
		}
		#endregion

		#region Site manager facade

		/// <summary>
		/// Takes no input, so it goes straight to the site manager with no checks.
		/// </summary>
		public Site ReadSite()
		{
			return _siteManager.ReadSite();
		}

		/// <summary>
		/// Only null is rejected; what counts as a valid site is left to the site manager.
		/// </summary>
		public void UpdateSite(Site site)
		{
			if (site == null)
				throw new ArgumentNullException("site");

			_siteManager.UpdateSite(site);
		}
		#endregion

		#region Project manager facade

		/// <summary>
		/// No arguments to check; the root group reference comes back as the manager produced it.
		/// </summary>
		public DataObjectRef GetRootProjectGroupRef()
		{
			return _prjManager.GetRootProjectGroupRef();
		}

		/// <summary>
		/// The prototype is only checked for null; the manager builds the group from it and returns
		/// the new reference.
		/// </summary>
		public DataObjectRef CreateProjectGroup(ProjectGroup prototype)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			return _prjManager.CreateProjectGroup(prototype);
		}

		/// <summary>
		/// Only a null reference is rejected here, so an empty DataObjectRef is passed on to the
		/// manager, unlike the delete, move and child lookups, which use IsNullOrEmpty.
		/// </summary>
		public ProjectGroup ReadProjectGroup(DataObjectRef groupRef)
		{
			if (groupRef == null)
				throw new ArgumentNullException("groupRef");

			return _prjManager.ReadProjectGroup(groupRef);
		}

		/// <summary>
		/// Only the array itself is checked: an empty array and null or empty elements all reach
		/// the manager as they are.
		/// </summary>
		public ProjectGroup[] ReadProjectGroups(DataObjectRef[] groupRefs)
		{
			if (groupRefs == null)
				throw new ArgumentNullException("groupRefs");

			return _prjManager.ReadProjectGroups(groupRefs);
		}

		/// <summary>
		/// A null group is rejected; its identity and contents are checked by the manager.
		/// </summary>
		public void UpdateProjectGroup(ProjectGroup projectGroup)
		{
			if (projectGroup== null)
				throw new ArgumentNullException("projectGroup");

			_prjManager.UpdateProjectGroup(projectGroup);
		}

		/// <summary>
		/// Both null and empty references are refused before the delete reaches the manager.
		/// </summary>
		public void DeleteProjectGroup(DataObjectRef groupRef)
		{
			if (DataObjectRef.IsNullOrEmpty(groupRef))
				throw new ArgumentNullException("groupRef");

			_prjManager.DeleteProjectGroup(groupRef);
		}

		/// <summary>
		/// Same shape as CreateProjectGroup: null check, then the manager returns the reference of
		/// the new project.
		/// </summary>
		public DataObjectRef CreateProject(Project prototype)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			return _prjManager.CreateProject(prototype);
		}

		/// <summary>
		/// As with ReadProjectGroup, an empty reference is not caught here and goes on to the
		/// manager.
		/// </summary>
		public Project ReadProject(DataObjectRef projectRef)
		{
			if (projectRef == null)
				throw new ArgumentNullException("projectRef");

			return _prjManager.ReadProject(projectRef);
		}

		/// <summary>
		/// Only the array is checked for null; its elements go to the manager unchecked.
		/// </summary>
		public Project[] ReadProjects(DataObjectRef[] projectRefs)
		{
			if (projectRefs == null)
				throw new ArgumentNullException("projectRefs");

			return _prjManager.ReadProjects(projectRefs);
		}

		/// <summary>
		/// Null is refused; everything else about the project is judged by the manager.
		/// </summary>
		public void UpdateProject(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");

			_prjManager.UpdateProject(project);
		}

		/// <summary>
		/// Delete rejects both null and empty references.
		/// </summary>
		public void DeleteProject(DataObjectRef projectRef)
		{
			if (DataObjectRef.IsNullOrEmpty(projectRef))
				throw new ArgumentNullException("projectRef");

			_prjManager.DeleteProject(projectRef);
		}

		/// <summary>
		/// Both references are checked in order, so if both are bad the exception names projectRef.
		/// </summary>
		public void MoveProject(DataObjectRef projectRef, DataObjectRef groupRef)
		{
			if (DataObjectRef.IsNullOrEmpty(projectRef))
				throw new ArgumentNullException("projectRef");

			if (DataObjectRef.IsNullOrEmpty(groupRef))
				throw new ArgumentNullException("groupRef");

			_prjManager.MoveProject(projectRef, groupRef);
		}

		/// <summary>
		/// groupRef is checked before parentGroupRef, so the first bad one is the one named in the
		/// exception.
		/// </summary>
		public void MoveProjectGroup(DataObjectRef groupRef, DataObjectRef parentGroupRef)
		{
			if (DataObjectRef.IsNullOrEmpty(groupRef))
				throw new ArgumentNullException("groupRef");

			if (DataObjectRef.IsNullOrEmpty(parentGroupRef))
				throw new ArgumentNullException("parentGroupRef");

			_prjManager.MoveProjectGroup(groupRef, parentGroupRef);
		}

		/// <summary>
		/// Returns full ProjectGroup objects; GetChildProjectGroupsInfo below returns
		/// ProjectGroupInfo for the same parent reference instead.
		/// </summary>
		public ProjectGroup[] GetChildProjectGroups(DataObjectRef groupRef)
		{
			if (DataObjectRef.IsNullOrEmpty(groupRef))
				throw new ArgumentNullException("groupRef");

			return _prjManager.GetChildProjectGroups(groupRef);
		}

		/// <summary>
		/// An empty name is rejected with ArgumentNullException just like null, so a caller never
		/// gets a duplicate answer for "".
		/// </summary>
		public bool IsDuplicateProjectGroupName(DataObjectRef groupRef, string groupName)
		{
			if (DataObjectRef.IsNullOrEmpty(groupRef))
				throw new ArgumentNullException("groupRef");

			if (string.IsNullOrEmpty(groupName))
				throw new ArgumentNullException("groupName");

			return _prjManager.IsDuplicateProjectGroupName(groupRef, groupName);
		}

		/// <summary>
		/// Same check as GetChildProjectGroups, with ProjectGroupInfo results instead of full
		/// groups.
		/// </summary>
		public ProjectGroupInfo[] GetChildProjectGroupsInfo(DataObjectRef groupRef)
		{
			if (DataObjectRef.IsNullOrEmpty(groupRef))
				throw new ArgumentNullException("groupRef");

			return _prjManager.GetChildProjectGroupsInfo(groupRef);
		}

		/// <summary>
		/// Full Project objects under the given group; GetChildProjectsInfo is the ProjectInfo
		/// form.
		/// </summary>
		public Project[] GetChildProjects(DataObjectRef groupRef)
		{
			if (DataObjectRef.IsNullOrEmpty(groupRef))
				throw new ArgumentNullException("groupRef");

			return _prjManager.GetChildProjects(groupRef);
		}

		/// <summary>
		/// Same parent check as GetChildProjects, with ProjectInfo results.
		/// </summary>
		public ProjectInfo[] GetChildProjectsInfo(DataObjectRef groupRef)
		{
			if (DataObjectRef.IsNullOrEmpty(groupRef))
				throw new ArgumentNullException("groupRef");

			return _prjManager.GetChildProjectsInfo(groupRef);
		}

		/// <summary>
		/// The group reference is checked before the name, and an empty name fails with
		/// ArgumentNullException.
		/// </summary>
		public bool IsDuplicateProjectName(DataObjectRef groupRef, string projectName)
		{
			if (DataObjectRef.IsNullOrEmpty(groupRef))
				throw new ArgumentNullException("groupRef");

			if (string.IsNullOrEmpty(projectName))
				throw new ArgumentNullException("projectName");

			return _prjManager.IsDuplicateProjectName(groupRef, projectName);
		}

		/// <summary>
		/// Only null is rejected; how the path is judged available is left to the project manager.
		/// </summary>
		public bool CheckPathAvailability(UnifiedPath projectPath)
		{
			if (projectPath == null)
				throw new ArgumentNullException("projectPath");

			return _prjManager.CheckPathAvailability(projectPath);
		}

		/// <summary>
		/// Only null is rejected; the answer for the root path comes from the project manager.
		/// </summary>
		public bool CheckIfProjectsUnderRoot(UnifiedPath rootPath)
		{
			if (rootPath == null)
				throw new ArgumentNullException("rootPath");

			return _prjManager.CheckIfProjectsUnderRoot(rootPath);
		}

		/// <summary>
		/// Takes no filter, so the whole selection of projects is made by the manager.
		/// </summary>
		public ProjectInfo[] GetAllAvailableProjects()
		{
			return _prjManager.GetAllAvailableProjects();
		}

		/// <summary>
		/// Like GetAllAvailableProjects, but for groups; no checks.
		/// </summary>
		public ProjectGroupInfo[] GetAllAvailableProjectGroups()
		{
			return _prjManager.GetAllAvailableProjectGroups();
		}

		/// <summary>
		/// Rejects null and empty project references before reading the signature assignment.
		/// </summary>
		public SignatureAssignment ReadProjectSignatures(DataObjectRef projectRef)
		{
			if (DataObjectRef.IsNullOrEmpty(projectRef))
				throw new ArgumentNullException("projectRef");

			return _prjManager.ReadProjectSignatures(projectRef);
		}

		/// <summary>
		/// Only projectRef is checked; signatureAssignment is forwarded as given, null included.
		/// </summary>
		public void UpdateProjectSignatures(DataObjectRef projectRef, SignatureAssignment signatureAssignment)
		{
			if (DataObjectRef.IsNullOrEmpty(projectRef))
				throw new ArgumentNullException("projectRef");

			_prjManager.UpdateProjectSignatures(projectRef, signatureAssignment);
		}
		#endregion

		#region Instrument manager facade
		/// <summary>
		/// No arguments; the instrument manager supplies the root of the location tree.
		/// </summary>
		public DataObjectRef GetRootLocationRef()
		{
			return _instManager.GetRootLocationRef();
		}

		/// <summary>
		/// Null prototypes are refused; the manager creates the location and returns its reference.
		/// </summary>
		public DataObjectRef CreateLocation(Location prototype)
		{
			if (prototype== null)
				throw new ArgumentNullException ("prototype");

			return _instManager.CreateLocation(prototype);
		}

		/// <summary>
		/// Only null is rejected here, so an empty location reference still reaches the manager.
		/// </summary>
		public Location ReadLocation(DataObjectRef locationRef)
		{
			if (locationRef == null)
				throw new ArgumentNullException ("locationRef");

			return _instManager.ReadLocation(locationRef);
		}

		/// <summary>
		/// Null is refused; the manager handles the rest.
		/// </summary>
		public void UpdateLocation(Location location)
		{
			if (location == null)
				throw new ArgumentNullException ("location");

			_instManager.UpdateLocation(location);
		}

		/// <summary>
		/// Both null and empty references are refused before the delete.
		/// </summary>
		public void DeleteLocation(DataObjectRef locationRef)
		{
			if (DataObjectRef.IsNullOrEmpty(locationRef))
				throw new ArgumentNullException("locationRef");

			_instManager.DeleteLocation(locationRef);
		}

		/// <summary>
		/// Same pattern as CreateLocation for instruments.
		/// </summary>
		public DataObjectRef CreateInstrument(Instrument prototype)
		{
			if (prototype== null)
				throw new ArgumentNullException ("prototype");

			return _instManager.CreateInstrument(prototype);
		}

		/// <summary>
		/// Like ReadLocation, an empty reference gets through to the manager.
		/// </summary>
		public Instrument ReadInstrument(DataObjectRef instrumentRef)
		{
			if (instrumentRef == null)
				throw new ArgumentNullException ("instrumentRef");

			return _instManager.ReadInstrument(instrumentRef);
		}

		/// <summary>
		/// Checks the array for null only; an empty array or bad elements reach the manager.
		/// </summary>
		public Instrument[] ReadInstruments(DataObjectRef[] instrumentRefs)
		{
			if (instrumentRefs == null)
				throw new ArgumentNullException("instrumentRefs");

			return _instManager.ReadInstruments(instrumentRefs);
		}

		/// <summary>
		/// Same rule as ReadInstruments: only the array is checked.
		/// </summary>
		public Location[] ReadLocations(DataObjectRef[] locationRefs)
		{
			if (locationRefs == null)
				throw new ArgumentNullException("locationRefs");

			return _instManager.ReadLocations(locationRefs);
		}

		/// <summary>
		/// Null is refused; everything else goes to the manager.
		/// </summary>
		public void UpdateInstrument(Instrument instrument)
		{
			if (instrument == null)
				throw new ArgumentNullException ("instrument");

			_instManager.UpdateInstrument(instrument);
		}

		/// <summary>
		/// Null and empty references are refused.
		/// </summary>
		public void DeleteInstrument(DataObjectRef instrumentRef)
		{
			if (DataObjectRef.IsNullOrEmpty(instrumentRef))
				throw new ArgumentNullException ("instrumentRef");

			_instManager.DeleteInstrument(instrumentRef);
		}

		/// <summary>
		/// instrumentRef is checked before locationRef, so that order decides which name the
		/// exception carries.
		/// </summary>
		public void MoveInstrument(DataObjectRef instrumentRef, DataObjectRef locationRef)
		{
			if (DataObjectRef.IsNullOrEmpty(instrumentRef))
				throw new ArgumentNullException ("instrumentRef");

			if (DataObjectRef.IsNullOrEmpty(locationRef))
				throw new ArgumentNullException ("locationRef");

			_instManager.MoveInstrument(instrumentRef, locationRef);
		}

		/// <summary>
		/// locationRef is checked first, then parentGroupRef; the move itself is done by the
		/// instrument manager.
		/// </summary>
		public void MoveLocation(DataObjectRef locationRef, DataObjectRef parentGroupRef)
		{
			if (DataObjectRef.IsNullOrEmpty(locationRef))
				throw new ArgumentNullException ("locationRef");

			if (DataObjectRef.IsNullOrEmpty(parentGroupRef))
				throw new ArgumentNullException ("parentGroupRef");

			_instManager.MoveLocation(locationRef, parentGroupRef);
		}

		/// <summary>
		/// Full Location objects under the given location; GetChildLocationsInfo returns
		/// LocationInfo for the same parent.
		/// </summary>
		public Location[] GetChildLocations(DataObjectRef locationRef)
		{
			if (DataObjectRef.IsNullOrEmpty(locationRef))
				throw new ArgumentNullException ("locationRef");

			return _instManager.GetChildLocations(locationRef);
		}

		/// <summary>
		/// Full Instrument objects under the location; GetChildInstrumentsInfo is the
		/// InstrumentInfo form.
		/// </summary>
		public Instrument[] GetChildInstruments(DataObjectRef locationRef)
		{
			if (DataObjectRef.IsNullOrEmpty(locationRef))
				throw new ArgumentNullException ("locationRef");

			return _instManager.GetChildInstruments(locationRef);
		}

		/// <summary>
		/// Same parent check as GetChildInstruments.
		/// </summary>
		public InstrumentInfo[] GetChildInstrumentsInfo(DataObjectRef locationRef)
		{
			if (DataObjectRef.IsNullOrEmpty(locationRef))
				throw new ArgumentNullException("locationRef");

			return _instManager.GetChildInstrumentsInfo(locationRef);
		}

		/// <summary>
		/// Same parent check as GetChildLocations.
		/// </summary>
		public LocationInfo[] GetChildLocationsInfo(DataObjectRef locationRef)
		{
			if (DataObjectRef.IsNullOrEmpty(locationRef))
				throw new ArgumentNullException("locationRef");

			return _instManager.GetChildLocationsInfo(locationRef);
		}

		/// <summary>
		/// As with project names, an empty locationName is refused with ArgumentNullException.
		/// </summary>
		public bool IsDuplicateLocationName(DataObjectRef locationRef, string locationName)
		{
			if (DataObjectRef.IsNullOrEmpty(locationRef))
				throw new ArgumentNullException("locationRef");

			if (string.IsNullOrEmpty(locationName))
				throw new ArgumentNullException("locationName");

			return _instManager.IsDuplicateLocationName(locationRef, locationName);
		}

		/// <summary>
		/// The location is checked before the instrument name, and an empty name fails like null.
		/// </summary>
		public bool IsDuplicateInstrumentName(DataObjectRef locationRef, string instrumentName)
		{
			if (DataObjectRef.IsNullOrEmpty(locationRef))
				throw new ArgumentNullException("locationRef");

			if (string.IsNullOrEmpty(instrumentName))
				throw new ArgumentNullException("instrumentName");

			return _instManager.IsDuplicateInstrumentName(locationRef, instrumentName);
		}

		/// <summary>
		/// Rejects null and empty application references, then asks the instrument manager.
		/// </summary>
		public Instrument[] FindInstrumentsByApplication(DataObjectRef appRef)
		{
			if (DataObjectRef.IsNullOrEmpty(appRef))
				throw new ArgumentNullException("appRef");

			return _instManager.FindInstrumentsByApplication(appRef);
		}

		/// <summary>
		/// Rejects null and empty driver references, then asks the instrument manager.
		/// </summary>
		public Instrument[] FindInstrumentsByDriver(DataObjectRef driverRef)
		{
			if (DataObjectRef.IsNullOrEmpty(driverRef))
				throw new ArgumentNullException("driverRef");

			return _instManager.FindInstrumentsByDriver(driverRef);
		}

		/// <summary>
		/// No filter is applied here; the manager picks the instruments.
		/// </summary>
		public InstrumentInfo[] GetAllAvailableInstruments()
		{
			return _instManager.GetAllAvailableInstruments();
		}

		/// <summary>
		/// No filter is applied here; the manager picks the locations.
		/// </summary>
		public LocationInfo[] GetAllAvailableLocations()
		{
			return _instManager.GetAllAvailableLocations();
		}

		/// <summary>
		/// LockInstrument and UnlockInstrument only check the reference; pairing them up is left to
		/// the manager and the callers.
		/// </summary>
		public void LockInstrument(DataObjectRef instrumentRef)
		{
			if (DataObjectRef.IsNullOrEmpty(instrumentRef))
				throw new ArgumentNullException ("instrumentRef");

			_instManager.LockInstrument (instrumentRef);
		}

		public void UnlockInstrument(DataObjectRef instrumentRef)
		{
			if (DataObjectRef.IsNullOrEmpty(instrumentRef))
				throw new ArgumentNullException ("instrumentRef");

			_instManager.UnlockInstrument (instrumentRef);
		}

		/// <summary>
		/// Same reference check as the lock calls; the confirmation itself is done by the
		/// instrument manager.
		/// </summary>
		public void ConfirmConfigure(DataObjectRef instrumentRef)
		{
			if (DataObjectRef.IsNullOrEmpty(instrumentRef))
				throw new ArgumentNullException ("instrumentRef");

			_instManager.ConfirmConfigure (instrumentRef);
		}

		/// <summary>
		/// Checks the reference and the status but not lifetime, so a zero or negative TimeSpan
		/// reaches the manager unchanged.
		/// </summary>
		public void WriteInstrumentStatus(DataObjectRef instrumentRef, InstrumentStatus status, TimeSpan lifetime)
		{
			if (DataObjectRef.IsNullOrEmpty(instrumentRef))
				throw new ArgumentNullException("instrumentRef");

			if (status == null)
				throw new ArgumentNullException("status");

			_instManager.WriteInstrumentStatus(instrumentRef, status, lifetime);
		}

		/// <summary>
		/// Rejects null and empty references and returns what the manager reads back for the
		/// instrument.
		/// </summary>
		public InstrumentStatus ReadInstrumentStatus(DataObjectRef instrumentRef)
		{
			if (DataObjectRef.IsNullOrEmpty(instrumentRef))
				throw new ArgumentNullException("instrumentRef");

			return _instManager.ReadInstrumentStatus(instrumentRef);
		}

		/// <summary>
		/// Rejects null and empty references before clearing.
		/// </summary>
		public void ClearInstrumentStatus(DataObjectRef instrumentRef)
		{
			if (DataObjectRef.IsNullOrEmpty(instrumentRef))
				throw new ArgumentNullException("instrumentRef");

			_instManager.ClearInstrumentStatus(instrumentRef);
		}

		/// <summary>
		/// Takes no input and returns the manager's text unchanged.
		/// </summary>
		public string GetDebugStatusDump()
		{
			return _instManager.GetDebugStatusDump();
		}

		#endregion

		#region Instrument controllers manager facade

		/// <summary>
		/// No arguments; the controller manager returns the list.
		/// </summary>
		public InstrumentController[] GetAllInstrumentControllers()
		{
			return _cntrManager.GetAllInstrumentControllers();
		}

		/// <summary>
		/// Null prototypes are refused; the manager returns the new controller's reference.
		/// </summary>
		public DataObjectRef CreateInstrumentController(InstrumentController prototype)
		{
			if (prototype== null)
				throw new ArgumentNullException ("prototype");

			return _cntrManager.CreateInstrumentController(prototype);
		}

		/// <summary>
		/// Unlike ReadInstrument and ReadLocation, this read rejects empty references as well as
		/// null.
		/// </summary>
		public InstrumentController ReadInstrumentController(DataObjectRef controllerRef)
		{
			if (DataObjectRef.IsNullOrEmpty(controllerRef))
				throw new ArgumentNullException ("controllerRef");

			return _cntrManager.ReadInstrumentController(controllerRef);
		}

		/// <summary>
		/// Null is refused; the manager handles the update.
		/// </summary>
		public void UpdateInstrumentController(InstrumentController instrumentController)
		{
			if (instrumentController== null)
				throw new ArgumentNullException ("instrumentController");

			_cntrManager.UpdateInstrumentController (instrumentController);
		}

		/// <summary>
		/// Null and empty references are refused.
		/// </summary>
		public void DeleteInstrumentController(DataObjectRef controllerRef)
		{
			if (DataObjectRef.IsNullOrEmpty(controllerRef))
				throw new ArgumentNullException ("controllerRef");

			_cntrManager.DeleteInstrumentController (controllerRef);
		}

		/// <summary>
		/// Only the controller reference is checked; the DataObjectTicket comes straight from the
		/// manager.
		/// </summary>
		public DataObjectTicket GetTechnicalTicket(DataObjectRef controllerRef)
		{
			if (DataObjectRef.IsNullOrEmpty(controllerRef))
				throw new ArgumentNullException ("controllerRef");

			return _cntrManager.GetTechnicalTicket (controllerRef);
		}
		
		/// <summary>
		/// Instrument lookups by controller go through the controller manager, not the instrument
		/// manager.
		/// </summary>
		public Instrument[] FindInstrumentsByController(DataObjectRef controllerRef)
		{
			if (DataObjectRef.IsNullOrEmpty(controllerRef))
				throw new ArgumentNullException ("controllerRef");

			return _cntrManager.FindInstrumentsByController (controllerRef);
		}

		/// <summary>
		/// InstrumentInfo form of FindInstrumentsByController, with the same check.
		/// </summary>
		public InstrumentInfo[] FindInstrumentInfosByController(DataObjectRef controllerRef)
		{
			if (DataObjectRef.IsNullOrEmpty(controllerRef))
				throw new ArgumentNullException ("controllerRef");

			return _cntrManager.FindInstrumentInfosByController (controllerRef);
		}

		/// <summary>
		/// Only controllerRef is checked; the bootp array is forwarded as given, whether null,
		/// empty or full.
		/// </summary>
		public void UpdateBootPConfiguration(DataObjectRef controllerRef, BootPConfiguration[] bootp)
		{
			if (DataObjectRef.IsNullOrEmpty(controllerRef))
				throw new ArgumentNullException ("controllerRef");

			_cntrManager.UpdateBootPConfiguration(controllerRef, bootp);
		}

		/// <summary>
		/// Rejects null and empty references and returns the manager's array.
		/// </summary>
		public BootPConfiguration[] ReadBootPConfiguration(DataObjectRef controllerRef)
		{
			if (DataObjectRef.IsNullOrEmpty(controllerRef))
				throw new ArgumentNullException ("controllerRef");

			return _cntrManager.ReadBootPConfiguration (controllerRef);
		}
		#endregion

		#region Instrument Driver manager facade
		/// <summary>
		/// No arguments; all drivers come from the driver manager.
		/// </summary>
		public InstrumentDriver[] ReadAllInstrumentDrivers()
		{
			return _driverManager.ReadAllInstrumentDrivers();
		}

		/// <summary>
		/// driverUniqueKey must be non-empty, but applicationRef is not checked and may reach the
		/// manager as null or empty.
		/// </summary>
		public InstrumentDriver FindInstrumentDriver(string driverUniqueKey, DataObjectRef applicationRef)
		{
			if (string.IsNullOrEmpty(driverUniqueKey))
				throw new ArgumentNullException("driverUniqueKey");

			return _driverManager.FindInstrumentDriver(driverUniqueKey, applicationRef);
		}

		/// <summary>
		/// Null prototypes are refused; the driver manager returns the new reference.
		/// </summary>
		public DataObjectRef CreateInstrumentDriver(InstrumentDriver prototype)
		{
			if (prototype== null)
				throw new ArgumentNullException ("prototype");

			return _driverManager.CreateInstrumentDriver(prototype);
		}

		/// <summary>
		/// Rejects null and empty references.
		/// </summary>
		public InstrumentDriver ReadInstrumentDriver(DataObjectRef driverRef)
		{
			if (DataObjectRef.IsNullOrEmpty(driverRef))
				throw new ArgumentNullException ("driverRef");

			return _driverManager.ReadInstrumentDriver(driverRef);
		}

		/// <summary>
		/// Null is refused; the manager handles the update.
		/// </summary>
		public void UpdateInstrumentDriver(InstrumentDriver driver)
		{
			if (driver== null)
				throw new ArgumentNullException ("driver");

			_driverManager.UpdateInstrumentDriver(driver);
		}

		/// <summary>
		/// Null and empty references are refused.
		/// </summary>
		public void DeleteInstrumentDriver(DataObjectRef driverRef)
		{
			if (DataObjectRef.IsNullOrEmpty(driverRef))
				throw new ArgumentNullException ("driverRef");

			_driverManager.DeleteInstrumentDriver(driverRef);
		}
		#endregion

		#region Application manager facade
		/// <summary>
		/// An empty key fails with ArgumentNullException just like null.
		/// </summary>
		public Application FindApplication(string uniqueKey)
		{
			if (string.IsNullOrEmpty(uniqueKey))
				throw new ArgumentNullException("uniqueKey");

			return _appManager.FindApplication(uniqueKey);
		}

		/// <summary>
		/// No arguments; all applications come from the application manager.
		/// </summary>
		public Application[] ReadAllApplications()
		{
			return _appManager.ReadAllApplications();
		}

		/// <summary>
		/// Null prototypes are refused; the manager returns the new reference.
		/// </summary>
		public DataObjectRef CreateApplication(Application prototype)
		{
			if (prototype== null)
				throw new ArgumentNullException ("prototype");

			return _appManager.CreateApplication(prototype);
		}

		/// <summary>
		/// Rejects null and empty references.
		/// </summary>
		public Application ReadApplication(DataObjectRef appRef)
		{
			if (DataObjectRef.IsNullOrEmpty(appRef))
				throw new ArgumentNullException ("appRef");

			return _appManager.ReadApplication(appRef);
		}

		/// <summary>
		/// Null is refused; the manager handles the update.
		/// </summary>
		public void UpdateApplication(Application application)
		{
			if (application== null)
				throw new ArgumentNullException ("application");

			_appManager.UpdateApplication(application);
		}

		/// <summary>
		/// Null and empty references are refused.
		/// </summary>
		public void DeleteApplication(DataObjectRef appRef)
		{
			if (DataObjectRef.IsNullOrEmpty(appRef))
				throw new ArgumentNullException ("appRef");

			_appManager.DeleteApplication(appRef);
		}
		#endregion

		#region Printer manager facade
		/// <summary>
		/// No arguments; the printer manager returns every print server.
		/// </summary>
		public PrintServer[] ReadAllPrintServers()
		{
			return _printManager.ReadAllPrintServers();
		}

		/// <summary>
		/// No arguments; the printer manager returns every printer.
		/// </summary>
		public Printer[] ReadAllPrinters()
		{
			return _printManager.ReadAllPrinters();
		}

		/// <summary>
		/// Rejects null and empty server references before listing that server's printers.
		/// </summary>
		public Printer[] GetPrintersForPrintServer(DataObjectRef serverRef)
		{
			if (DataObjectRef.IsNullOrEmpty(serverRef))
				throw new ArgumentNullException("serverRef");

			return _printManager.GetPrintersForPrintServer(serverRef);
		}

		/// <summary>
		/// Null prototypes are refused; the manager returns the new printer's reference.
		/// </summary>
		public DataObjectRef CreatePrinter(Printer prototype)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			return _printManager.CreatePrinter(prototype);
		}

		/// <summary>
		/// Rejects null and empty references.
		/// </summary>
		public Printer ReadPrinter(DataObjectRef printerRef)
		{
			if (DataObjectRef.IsNullOrEmpty(printerRef))
				throw new ArgumentNullException("printerRef");

			return _printManager.ReadPrinter(printerRef);
		}

		/// <summary>
		/// Null is refused; the manager handles the update.
		/// </summary>
		public void UpdatePrinter(Printer printer)
		{
			if (printer == null)
				throw new ArgumentNullException("printer");

			_printManager.UpdatePrinter(printer);
		}

		/// <summary>
		/// Null and empty references are refused.
		/// </summary>
		public void DeletePrinter(DataObjectRef printerRef)
		{
			if (DataObjectRef.IsNullOrEmpty(printerRef))
				throw new ArgumentNullException("printerRef");

			_printManager.DeletePrinter(printerRef);
		}

		/// <summary>
		/// Same pattern as CreatePrinter for print servers.
		/// </summary>
		public DataObjectRef CreatePrintServer(PrintServer prototype)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			return _printManager.CreatePrintServer(prototype);
		}

		/// <summary>
		/// Rejects null and empty references.
		/// </summary>
		public PrintServer ReadPrintServer(DataObjectRef serverRef)
		{
			if (DataObjectRef.IsNullOrEmpty(serverRef))
				throw new ArgumentNullException("serverRef");

			return _printManager.ReadPrintServer(serverRef);
		}

		/// <summary>
		/// Null is refused; the manager handles the update.
		/// </summary>
		public void UpdatePrintServer(PrintServer server)
		{
			if (server == null)
				throw new ArgumentNullException("server");

			_printManager.UpdatePrintServer(server);
		}

		/// <summary>
		/// Null and empty references are refused.
		/// </summary>
		public void DeletePrintServer(DataObjectRef serverRef)
		{
			if (DataObjectRef.IsNullOrEmpty(serverRef))
				throw new ArgumentNullException("serverRef");

			_printManager.DeletePrintServer(serverRef);
		}
		#endregion

		#region Attachment manager facade
		/// <summary>
		/// Checks the owning object, then the name, then the value, and the first failing check
		/// names the argument.
		/// </summary>
		public void WriteAttachment(DataObjectRef objRef, string name, Attachment value)
		{
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");

			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			if (value == null)
				throw new ArgumentNullException("value");

			_attachmentManager.WriteAttachment(objRef, name, value);
		}

		/// <summary>
		/// throwIfNotFound is passed on, so what a missing attachment yields is up to the
		/// attachment manager.
		/// </summary>
		public Attachment ReadAttachment(DataObjectRef objRef, string name, bool throwIfNotFound)
		{
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");

			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			return _attachmentManager.ReadAttachment(objRef, name, throwIfNotFound);
		}

		/// <summary>
		/// Object and name are checked in that order before the delete.
		/// </summary>
		public void DeleteAttachment(DataObjectRef objRef, string name)
		{
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");

			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			_attachmentManager.DeleteAttachment(objRef, name);
		}

		/// <summary>
		/// Same two checks as DeleteAttachment; the manager gives the answer.
		/// </summary>
		public bool DoesAttachmentExist(DataObjectRef objRef, string name)
		{
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");

			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			return _attachmentManager.DoesAttachmentExist(objRef, name);
		}

		/// <summary>
		/// Only the object is needed to list names; the array comes back from the manager.
		/// </summary>
		public string[] GetAttachmentNames(DataObjectRef objRef)
		{
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");

			return _attachmentManager.GetAttachmentNames(objRef);
		}
		#endregion

		#region User Settings manager facade

		/// <summary>
		/// User settings add an owner to the attachment key, and the owner is checked before the
		/// object, name and value.
		/// </summary>
		public void WriteUserSettings(UserRef owner, DataObjectRef objRef, string name, Attachment value)
		{
			if (UserRef.IsNullOrEmpty(owner))
				throw new ArgumentNullException("owner");
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");
			if (value == null) 
				throw new ArgumentNullException("value");

			_userSettingsManager.WriteUserSettings(owner, objRef, name, value);
		}

		/// <summary>
		/// Three checks mirror ReadAttachment with the owner added; throwIfNotFound goes to the
		/// manager untouched.
		/// </summary>
		public Attachment ReadUserSettings(UserRef owner, DataObjectRef objRef, string name, bool throwIfNotFound) 
		{
			if (UserRef.IsNullOrEmpty(owner))
				throw new ArgumentNullException("owner");
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");
		
			return _userSettingsManager.ReadUserSettings(owner, objRef, name, throwIfNotFound);
		}

		/// <summary>
		/// Owner, object and name are checked in that order before the delete.
		/// </summary>
		public void DeleteUserSettings(UserRef owner, DataObjectRef objRef, string name) 
		{
			if (UserRef.IsNullOrEmpty(owner))
				throw new ArgumentNullException("owner");
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			 _userSettingsManager.DeleteUserSettings(owner, objRef, name);
		}

		/// <summary>
		/// Same three checks as DeleteUserSettings.
		/// </summary>
		public bool DoesUserSettingsExist(UserRef owner, DataObjectRef objRef, string name) 
		{
			if (UserRef.IsNullOrEmpty(owner))
				throw new ArgumentNullException("owner");
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");
		
			return _userSettingsManager.DoesUserSettingsExist(owner, objRef, name);
		}

		/// <summary>
		/// Needs only owner and object; the names come from the user settings manager.
		/// </summary>
		public string[] GetUserSettingsNames(UserRef owner, DataObjectRef objRef) 
		{
			if (UserRef.IsNullOrEmpty(owner))
				throw new ArgumentNullException("owner");
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");

			return _userSettingsManager.GetUserSettingsNames(owner, objRef);
		}
		#endregion

		#region IInternalEntityFacilities facade
		/// <summary>
		/// Same checks as WriteAttachment, but the write goes to the internal facilities instead of
		/// the attachment manager.
		/// </summary>
		public void WriteSystemAttachment(DataObjectRef objRef, string name, Attachment value)
		{
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");

			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			if (value == null)
				throw new ArgumentNullException("value");

			_internalFacilities.WriteSystemAttachment(objRef, name, value);
		}

		/// <summary>
		/// Rejects a missing object or an empty permission key, then returns the internal
		/// facilities' answer.
		/// </summary>
		public bool DoesUserHavePermissions(DataObjectRef objRef, string permissionKey)
		{
			if (DataObjectRef.IsNullOrEmpty(objRef))
				throw new ArgumentNullException("objRef");

			if (string.IsNullOrEmpty(permissionKey))
				throw new ArgumentNullException("permissionKey");

			return _internalFacilities.DoesUserHavePermissions(objRef, permissionKey);
		}

		/// <summary>
		/// No arguments; the internal facilities answer whether any project exists.
		/// </summary>
		public bool DoProjectsExist()
		{
			return _internalFacilities.DoProjectsExist();
		}
		#endregion

		#region Additional interface methods usually not used on client side

		/// <summary>
		/// Only the array is checked; its elements reach the instrument manager as given.
		/// </summary>
		public ShortInstrumentStatus[] GetShortInstrumentStatus(DataObjectRef[] ids)
		{
			if (ids == null)
				throw new ArgumentNullException("ids");
			
			return _instManager.GetShortInstrumentStatus(ids);
		}

		/// <summary>
		/// This is the only operation in the class that carries AllowAnonymousAttribute next to the
		/// class-level AuthorizationBehavior; it uses no manager and reads only process, host and
		/// configuration data.
		/// </summary>
		[AllowAnonymousAttribute]
        public ServerInfo GetServerInfo() {
            // This local configuration object is keyed by the EntityService type and is separate
            // from the _services field.
            var services = ConfigsRegistry.GetConfig<EntityService>();
            TimeSpan uptime;
            // The using block disposes the Process object as soon as its start time has been read.
            using (Process currentProcess = Process.GetCurrentProcess()) {
                // Process.StartTime is local time, so it is subtracted from DateTime.Now rather
                // than UtcNow to keep the uptime in one time base.
                uptime = DateTime.Now - currentProcess.StartTime;
            }
            string hostName = Dns.GetHostName();
            // The version is taken from the assembly that defines IEntityService.
            Version assembly_version = typeof(IEntityService).Assembly.GetName().Version;
            InstallationInfo install = ServiceConfig.GetInstallationInfo();
            string uiCulture = CultureInfo.CurrentUICulture.Name;
            // Stays an empty string when the configuration has no LicensingSettings section, so
            // callers get "" rather than null.
            string licServer = string.Empty;
            LicensingSettings licSettings;
            if(services.TryGetSection(out licSettings)) {
                licServer = licSettings.LicenseServerString;
            }
            // A new StorageConfig is used as the default when the section is missing, so
            // StorageParams below comes from that object in that case.
            var storageSettings = services.GetSectionWithDefault(new StorageConfig());
            // Server time is sent in UTC, while uptime above is measured in local time.
            DateTime now = DateTime.UtcNow;
            // Only Major, Minor and Build are copied into ServerVersion; the assembly version's
            // Revision part is not sent.
            return new ServerInfo{
                InstallationType = install.Type,
                Culture = uiCulture,
                HostName = hostName,
                ServerUtcTime = now,
                Uptime = uptime,
                Version = new ServerVersion {
                        BuildVersion = assembly_version.Build,
                        MinorVersion = assembly_version.Minor,
                        MajorVersion = assembly_version.Major
                    },
                LicenseServer = licServer,
                StorageParams = storageSettings.StorageParams
            };
        }

		/// <summary>
		/// Releases the UnderlyingServices shared by every manager of this instance; because the
		/// object may have come from the caller's constructor, the caller's own reference is
		/// released too.
		/// </summary>
		public void Dispose ()
		{
			this._services.Dispose ();
		}
		#endregion
	}
}
