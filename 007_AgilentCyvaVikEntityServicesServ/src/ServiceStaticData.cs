/*
 * Holds process-wide lookup data for the entity service: permissions, the entity type lookup and
 * converter, an in-memory instrument status store, the root site, location and project group
 * references, and the role from GetRoleEverythingRef. GetInstance builds it lazily and hands the
 * same object to every caller until ReleaseInstance clears it. GrantOwnershipTo makes a WCF host's
 * Closing event do that clearing, so the next GetInstance after a close rebuilds everything from
 * the services.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Service;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.EntityServices.Projects;
using Agilent.CyvaVik.EntityServices.Sites;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;


namespace Agilent.CyvaVik.EntityServices.Service
{
	public class ServiceStaticData
	{
		private static ServiceStaticData _instance;
		private static readonly object _lock = new object();

		public EntityTypesLookup TypesLookup { get; private set; }
		public DataObjectConverter Converter { get; private set; }
		public WellKnownPermissions Permissions { get; private set; }

		public InMemoryTransientDataManager<DataObjectRef, InstrumentStatus> InstrumentStatusManager { get; private set; }

		public DataObjectRef RootSiteRef { get; private set; }
		public DataObjectRef RootLocationRef { get; private set; }
		public DataObjectRef RootProjectGroupRef { get; private set; }

		public RoleRef Everything { get; private set; }


		public static ServiceStaticData GetInstance()
		{
			// Construction happens inside the lock, so concurrent first callers wait and all get
			// one instance.
			lock (_lock)
			{
				if (_instance == null)
					_instance = new ServiceStaticData();

				return _instance;
			}
		}

		public static void ReleaseInstance()
		{
			lock (_lock)
			{
				_instance = null;
			}
		}

		public static void GrantOwnershipTo(ServiceHostBase host)
		{
			host.Closing += new EventHandler((sender, args) => { ReleaseInstance(); });
		}

		/// <summary>
		/// Queries run with a session that has a null ticket and empty host and application names.
		/// Permissions must be built before TypesLookup, which takes them as an argument, and
		/// TypesLookup before the converter and the type references below.
		/// </summary>
		public ServiceStaticData()
		{
			var session = new SessionInfo(null, string.Empty, string.Empty);
			var underlyingServices = new UnderlyingServices(session);

			Permissions = new WellKnownPermissions(underlyingServices.SecurityService.GetAllPermissions());
			TypesLookup = new EntityTypesLookup(underlyingServices.DataObjectService.GetAllDataObjectTypes(), Permissions);
			Converter = new DataObjectConverter(TypesLookup);

			InstrumentStatusManager = new InMemoryTransientDataManager<DataObjectRef, InstrumentStatus>();

			{
				var siteType = TypesLookup.GetDOType<Site>().Reference;
				// Single throws if the search finds no site object or more than one; the same
				// holds for the project group and location searches.
				RootSiteRef = underlyingServices.DataObjectService.SearchDataObjectsByType(siteType).Single();
			}
			{
				var projType = TypesLookup.GetDOType<RootProjectGroup>().Reference;
				RootProjectGroupRef = underlyingServices.DataObjectService.SearchDataObjectsByType(projType).Single();
			}
			{
				var locType = TypesLookup.GetDOType<RootLocation>().Reference;
				RootLocationRef = underlyingServices.DataObjectService.SearchDataObjectsByType(locType).Single();
			}

			Everything = underlyingServices.BareSecurityService.GetRoleEverythingRef();
		}
	}
}
