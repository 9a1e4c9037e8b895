/*
 * Provides the shared create, read, update, delete, move, child-listing and search steps that
 * entity managers build on, all running against the data object service. Create, update, delete
 * and move follow the same order: fetch the stored object or its parent through a caller-supplied
 * ExceptionsHandler, check its type with AssertDOType, check view or edit permission through
 * AuthManager, do the work, then write an activity-log entry. Listing methods narrow references by
 * the child type's view permission before fetching them in one batch, and security administrators
 * skip that narrowing. The services and converter given to the constructor are shared with the
 * authorization manager and log writer it builds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.Domain;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Domain.Adaptation;
using Agilent.CyvaVik.EntityServices.Data;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Caching;

namespace Agilent.CyvaVik.EntityServices.Service
{
    public class BaseEntityManager
    {
        private readonly DataObjectConverter _doConverter;
        private readonly WellKnownPermissions _permissions;
        private readonly UnderlyingServices _services;
        private readonly AuthorizationManager _authManager;
        private readonly ActivityLogWriter _logWriter;
        /// <summary>
        /// Shared by all instances and used only by the SearchEntityByMetadata overloads to turn a
        /// name and a value into one Metadata query.
        /// </summary>
        private static readonly MetadataSerializer MdSerializer = new MetadataSerializer();

        public DataObjectConverter DoConverter { get { return _doConverter; } }
        public WellKnownPermissions Permissions { get { return _permissions; } }
        public UnderlyingServices Services { get { return _services; } }
        public AuthorizationManager AuthManager { get { return _authManager; } }
        public ActivityLogWriter LogWriter { get { return _logWriter; } }

        public BaseEntityManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
        {
            _services = services;
            _doConverter = doConverter;
            _permissions = permissions;
            // Both helpers are built from the same services and type lookup, so every permission
            // check and log entry below works against the same sources as the data calls.
            _authManager = new AuthorizationManager(services, permissions, _doConverter);
			_logWriter = new ActivityLogWriter(services, doConverter.TypeLookup);
        }

        /// <summary>
        /// Reports whether the parent already has a TChild child with exactly this name; == is
        /// ordinal and case-sensitive, so "Plate" and "plate" count as different. The parent's type
        /// goes through AssertDOType against TContainer1 and TContainer2, and its view permission
        /// is checked when one is defined. Every child is then compared with no per-child
        /// permission filter, so names the user cannot view still count as duplicates.
        /// </summary>
        protected bool IsDuplicateChildName<TContainer1, TContainer2, TChild>(DataObjectRef parentDoRef, string childName, ExceptionsHandler handler)
			where TContainer1 : BaseObject, new()
            where TContainer2 : BaseObject, new()
			where TChild : BaseObject, new()
         {
             DataObjectInfo parentDo = null;

             handler(() => { parentDo = Services.DataObjectService.GetDataObjectInfoByRef(parentDoRef); });

             DoConverter.AssertDOType<TContainer1, TContainer2>(parentDo);

             // check permission over lab information
             Permission viewPermission = DoConverter.TypeLookup.GetViewPermission(parentDo.TypeAlternateId);
			 if (viewPermission != null)
             {
                 AuthManager.CheckPermissions(parentDo, new[] { viewPermission });
             }

             DataObjectTypeRef childDOType = DoConverter.TypeLookup.GetDOType<TChild>().Reference;
             DataObjectRef[] childRefs = Services.DataObjectService.GetDataObjectChildrenRefs(parentDo.Reference, childDOType);
             DataObject[] children = Services.DataObjectService.GetDataObjectByRefBatch(childRefs.ToArray());

			 return children.Any(o => o.Name == childName);
         }

        /// <summary>
        /// Single() throws when no object of type T exists and when more than one does, so this
        /// relies on exactly one root object per root type.
        /// </summary>
        protected DataObjectRef ReadRootRef<T>() where T : BaseObject, new()
        {
            DataObjectTypeRef rootDOType = DoConverter.TypeLookup.GetDOType<T>().Reference;
            return Services.DataObjectService.SearchDataObjectsByType(rootDOType).Single();
        }

        protected DataObject ReadRoot<T>() where T: BaseObject, new()
        {
            return Services.DataObjectService.GetDataObjectByRef(ReadRootRef<T>());
        }

		/// <summary>
		/// Passes the container type twice so the two-type check accepts only TContiner; unlike
		/// LoadChildrenEx it takes an already loaded container and wraps no call in a handler.
		/// </summary>
		protected TChild[] LoadChildren<TContiner, TChild>(DataObject doContainer) 
			where TContiner : BaseObject, new()
			where TChild : BaseObject, new()
        {
             return LocaChildrenInternal<TContiner, TContiner, TChild>(doContainer);
        }

        protected TChild[] LoadChildrenEx<TContiner1,TContiner2, TChild>(DataObjectRef containerRef, ExceptionsHandler handler)
            where TContiner1 : BaseObject, new()
            where TContiner2 : BaseObject, new()
            where TChild : BaseObject, new()
        {
            DataObjectInfo doContainer = null;
            // Only the container lookup runs inside the handler, so lookup failures can be
            // translated while type and permission failures from the later steps propagate as
            // thrown.
            handler(() =>
                        {
                            doContainer = Services.DataObjectService.GetDataObjectInfoByRef(containerRef);
                        });
            return  LocaChildrenInternal<TContiner1, TContiner2, TChild>(doContainer);
        }

		/// <summary>
		/// Returns lighter EntityInfo views built from DataObjectInfo records instead of fully
		/// converted objects, after the same container and child permission steps as
		/// LoadChildrenEx.
		/// </summary>
		protected TChild[] LoadChildrenInfo<TContainer1, TContainer2, TChild>(DataObjectRef containerRef, ExceptionsHandler handler)
			where TContainer1 : BaseObject, new()
			where TContainer2 : BaseObject, new()
			where TChild : EntityInfo, new()
        {
			DataObjectInfo doContainer = null;
			handler(() =>
			{
                doContainer = Services.DataObjectService.GetDataObjectInfoByRef(containerRef);
			});
			return LocaChildrenInfoInternal<TContainer1, TContainer2, TChild>(doContainer);
        }

		private TChild[] LocaChildrenInfoInternal<TContainer1, TContainer2, TChild>(DataObjectInfo doContainer)
			where TContainer1 : BaseObject, new()
			where TContainer2 : BaseObject, new()
			where TChild : EntityInfo, new()
        {
            DoConverter.AssertDOType<TContainer1, TContainer2>(doContainer);

			var visibles = GetVisibleChildrenRefs<TChild>(doContainer);

			DataObjectInfo[] childrenDos = Services.DataObjectService.GetDataObjectInfoByRefBatch(visibles.ToArray());
			return childrenDos.Select(o => DataObjectConverter.ConvertToEntityInfo<TChild>(o)).ToArray();
        }

		private TChild[] LocaChildrenInternal<TContainer1, TContainer2, TChild>(DataObjectInfo doContainer) 
			where TContainer1 : BaseObject, new()
			where TContainer2 : BaseObject, new()
			where TChild : BaseObject, new()
        {
             DoConverter.AssertDOType<TContainer1, TContainer2>(doContainer);

			var visibles = GetVisibleChildrenRefs<TChild>(doContainer);

			DataObject[] childrenDos = Services.DataObjectService.GetDataObjectByRefBatch(visibles.ToArray());
            return childrenDos.Select(o => DoConverter.ConvertFromDataObject<TChild>(o)).ToArray();
        }

		/// <summary>
		/// Visibility has two levels: the container's view permission, when its type defines one,
		/// must pass or CheckPermissions stops the call; then the child references of TChild's type
		/// are narrowed by TChild's own view permission. When TChild has no view permission every
		/// child reference comes back unfiltered.
		/// </summary>
		private IEnumerable<DataObjectRef> GetVisibleChildrenRefs<TChild>(DataObjectInfo doContainer) where TChild : EntityInfo, new()
		{
			// check permission over the container
			Permission viewPermission = DoConverter.TypeLookup.GetViewPermission(doContainer.TypeAlternateId);
			if (viewPermission != null)
			{
				AuthManager.CheckPermissions(doContainer, new[] { viewPermission });
			}

			DataObjectTypeRef enumDoTypeRef = DoConverter.TypeLookup.GetDOType<TChild>().Reference;
			DataObjectRef[] childRefs = Services.DataObjectService.GetDataObjectChildrenRefs(doContainer.Reference, enumDoTypeRef);
			viewPermission = DoConverter.TypeLookup.GetViewPermission<TChild>();
			// The filtered branch is lazy, so per-object checks run when the caller enumerates;
			// both callers do that once with ToArray before the batch fetch.
			return viewPermission == null ? childRefs : FilterAccessibleObjects(childRefs, viewPermission);
		}

		/// <summary>
		/// Returns the input unchanged when no permission is given or when the current user's
		/// principals include a security administrator; otherwise keeps each reference on which
		/// those principals hold the permission.
		/// </summary>
		protected IEnumerable<DataObjectRef> FilterAccessibleObjects(DataObjectRef[] objects, Permission viewPermission)
	    {
			if (viewPermission == null) return objects;
     
			PermissionRef[] permissions = new[] { viewPermission.Reference };
			PrincipalRef[] principals = Services.SecurityService.GetUserPrincipals(_services.Session.CurrentUserRef);
			if (Services.SecurityService.IsItSecurityAdmin(principals))
			{
				return objects; 
			}
			// Where is deferred: the security service is asked once per object every time the
			// result is enumerated, so enumerate it once, for example with ToArray.
			return objects.Where(o => Services.BareSecurityService.DoPrincipalsHavePermissions(o, principals, permissions));
		}

		/// <summary>
		/// Creates a TObj under prototype.ParentRef after the parent passes the TParent1/TParent2
		/// type check and the edit permission of the parent's type. Two handlers let callers map a
		/// failed parent lookup and a failed creation to different errors. The log text is
		/// messages.CreateMsg with the prototype's name as {0}, so a format "Created {0}" and name
		/// "Plate A" log "Created Plate A".
		/// </summary>
		protected DataObjectRef GenericCreate<TObj, TParent1, TParent2>(TObj prototype, ExceptionsHandler parentHandler, ExceptionsHandler createHandler)
			where TObj : BaseObject, new()
			where TParent1 : BaseObject, new()
			where TParent2 : BaseObject, new()
		{
			DataObjectInfo parentDo = null;
			parentHandler(() => { parentDo = Services.DataObjectService.GetDataObjectInfoByRef(prototype.ParentRef); });

			DoConverter.AssertDOType<TParent1, TParent2>(parentDo);

			Permission editPermission = DoConverter.TypeLookup.GetEditPermission(parentDo.TypeAlternateId);
			AuthManager.CheckPermissions(parentDo, editPermission);

			DataObjectRef objRef = null;
			var newDO = DoConverter.ConvertToDataObject(prototype);
			createHandler(() => { objRef = Services.DataObjectService.CreateDataObject(newDO); });

			IEntityLogMessages messages = DoConverter.TypeLookup.GetActivityLogMessages<TObj>();
			string message = string.Format(messages.CreateMsg, prototype.Name);
			LogWriter.LogEvent(objRef, messages.LogSubsystem, message, message);
			return objRef;
		}

		/// <summary>
		/// Overwrites any ParentRef already on the prototype with the single root of TRoot, and
		/// uses one handler for both the parent lookup and the creation.
		/// </summary>
		protected DataObjectRef GenericCreateUnderRoot<TObj, TRoot>(TObj prototype, ExceptionsHandler handler)
			where TObj : BaseObject, new()
			where TRoot : BaseObject, new()
		{
			prototype.ParentRef = ReadRootRef<TRoot>();
			return GenericCreate<TObj, TRoot, TRoot>(prototype, handler, handler);
		}

		/// <summary>
		/// Reads the whole object and then checks TObj's view permission on it; unlike update and
		/// delete there is no AssertDOType step, so a reference to another type is checked against
		/// TObj's permission and handed to the converter.
		/// </summary>
		protected TObj GenericRead<TObj>(DataObjectRef objRef, ExceptionsHandler readHandler)
			where TObj : BaseObject, new()
		{
			DataObject doResult = null;
			readHandler(() =>
			{
				doResult = Services.DataObjectService.GetDataObjectByRef(objRef);
			});
			
			Permission readPermission = DoConverter.TypeLookup.GetViewPermission<TObj>();
			AuthManager.CheckPermissions(doResult, readPermission);

			// Now all security is guarded - the user can read the object. Minimalistic info remains.
			return DoConverter.ConvertFromDataObject<TObj>(doResult);
		}

		/// <summary>
		/// Inaccessible references are dropped silently, so the result can be shorter than objRefs:
		/// for three references where the user lacks permission on one, two objects come back.
		/// </summary>
		protected TObj[] GenericReadBatch<TObj>(DataObjectRef[] objRefs, ExceptionsHandler readHandler)
			where TObj : BaseObject, new()
		{
			Permission viewPermission = DoConverter.TypeLookup.GetViewPermission<TObj>();
			var visibleRefs = FilterAccessibleObjects(objRefs, viewPermission);
			
			DataObject[] objects = null;
			readHandler(() =>
			{
				// ToArray here enumerates the lazy permission filter, so the per-object security
				// calls also run inside readHandler.
				objects = Services.DataObjectService.GetDataObjectByRefBatch(visibleRefs.ToArray());
			});

			// Now all security is guarded - the user can read the objects. Minimalistic info remains.
			return objects.Select(o => DoConverter.ConvertFromDataObject<TObj>(o)).ToArray();
		}

		/// <summary>
		/// The stored record under prototype.Reference, not the prototype, is checked for type and
		/// edit permission before the prototype is converted and written.
		/// </summary>
		protected void GenericUpdate<TObj>(TObj prototype, ExceptionsHandler handler)
			where TObj : BaseObject, new()
		{
			DataObjectInfo doObj = null;
			handler(() => { doObj = Services.DataObjectService.GetDataObjectInfoByRef(prototype.Reference); });

			DoConverter.AssertDOType<TObj>(doObj);

			Permission editPermission = DoConverter.TypeLookup.GetEditPermission<TObj>();
			AuthManager.CheckPermissions(doObj, editPermission);

			var newDO = DoConverter.ConvertToDataObject(prototype);
			try
			{
				handler(() => { Services.DataObjectService.UpdataDataObject(newDO); });
			}
			catch (OptimisticLockException lockException)
			{
				// Only an OptimisticLockException that leaves the handler unchanged becomes
				// EntityIsOutOfDateException; if the handler translates it, the translated error
				// passes through and no log entry is written.
				throw new EntityIsOutOfDateException(lockException);
			}

            LogWriter.LogUpdated(prototype);
		}

        protected void GenericDelete<TObj>(DataObjectRef objRef, ExceptionsHandler handler) where TObj : BaseObject, new()
        {
            DataObjectInfo doObj = null;
            handler(() => { doObj = Services.DataObjectService.GetDataObjectInfoByRef(objRef); });

            DoConverter.AssertDOType<TObj>(doObj);

            Permission editPermission = DoConverter.TypeLookup.GetEditPermission<TObj>();
            AuthManager.CheckPermissions(doObj, editPermission);

			handler(() => { Services.DataObjectService.DeleteDataObject(objRef); });

			// doObj was read before deletion, so the log entry can still describe the object after
			// it is gone.
			LogWriter.LogDelete<TObj>(doObj);
        }

        /// <summary>
        /// A move needs view permission on the object, edit permission on its current parent and
        /// edit permission on the target, whose type must pass the TParent1/TParent2 check; the
        /// current parent's type is not checked. The object lookup and the move run under
        /// moveHandler, the two parent lookups under parentHandler.
        /// </summary>
        protected void GenericMove<TObj, TParent1, TParent2>(DataObjectRef objRef, DataObjectRef containerRef, ExceptionsHandler parentHandler, ExceptionsHandler moveHandler)
            where TObj : BaseObject, new()
            where TParent1 : BaseObject, new()
            where TParent2 : BaseObject, new()
        {
            DataObjectInfo doObj = null;
            moveHandler(() =>
                       {
                           doObj = Services.DataObjectService.GetDataObjectInfoByRef(objRef);
                       });

            DoConverter.AssertDOType<TObj>(doObj);

            Permission viewPermission = DoConverter.TypeLookup.GetViewPermission<TObj>();
            AuthManager.CheckPermissions(doObj, viewPermission);

            DataObjectInfo oldContainer = null;
			parentHandler(() =>
			{
				oldContainer = Services.DataObjectService.GetDataObjectInfoByRef(doObj.ParentRef);
			});
            
			Permission editPermission = DoConverter.TypeLookup.GetEditPermission(oldContainer.TypeAlternateId);
			AuthManager.CheckPermissions(oldContainer, editPermission);

			DataObjectInfo newContainer = null;
            parentHandler(() =>
            {
                newContainer = Services.DataObjectService.GetDataObjectInfoByRef(containerRef);
            });
			DoConverter.AssertDOType<TParent1, TParent2>(newContainer);

			editPermission = DoConverter.TypeLookup.GetEditPermission(newContainer.TypeAlternateId);
            AuthManager.CheckPermissions(newContainer, editPermission); 

	        moveHandler(() => Services.DataObjectService.MoveDataObject(objRef, containerRef));

			// Uses the target container's name from the record read before the move.
			LogWriter.LogMove<TObj>(doObj, newContainer.Name);
        }

        /// <summary>
        /// The handler receives the service call and must run it; if it neither runs the action nor
        /// throws, the captured result stays null and the following type or permission step
        /// receives null.
        /// </summary>
        protected delegate void ExceptionsHandler(Action action);

		/// <summary>
		/// Lists every TObj the current user may view across all containers, with no container
		/// permission check, as EntityInfo views built from DataObjectInfo records.
		/// </summary>
		protected TObj[] GetAllVisibleObjectsOfThisType<TObj>() where TObj : EntityInfo, new()
		{
			DataObjectTypeRef objDOType = DoConverter.TypeLookup.GetDOType<TObj>().Reference;
			Permission permission = DoConverter.TypeLookup.GetViewPermission<TObj>();

			DataObjectRef[] allRefs = Services.DataObjectService.SearchDataObjectsByType(objDOType);

			var visibles = FilterAccessibleObjects(allRefs, permission).ToArray();
			DataObjectInfo[] visibleInfos = Services.DataObjectService.GetDataObjectInfoByRefBatch(visibles.ToArray());

			return visibleInfos.Select(i => DataObjectConverter.ConvertToEntityInfo<TObj>(i)).ToArray();
		}

        /// <summary>
        /// Matches only objects of T's data object type whose metadata equals md.
        /// </summary>
        protected DataObjectRef[] SearchEntityByMetadata<T>(Metadata md) where T : BaseObject
        { 
            DataObjectTypeRef entityDOType = DoConverter.TypeLookup.GetDOType<T>().Reference;
            return Services.DataObjectService.SearchDataObjectByMetadataValue(md, entityDOType);
        }

		/// <summary>
		/// These overloads serialize one name and value pair with the shared serializer and forward
		/// to the Metadata search.
		/// </summary>
		protected DataObjectRef[] SearchEntityByMetadata<T>(string name, DataObjectRef objRef) where T : BaseObject
		{
			return SearchEntityByMetadata<T>(MdSerializer.Serialize(name, objRef));
		}

		protected DataObjectRef[] SearchEntityByMetadata<T>(string name, string text) where T : BaseObject
		{
			return SearchEntityByMetadata<T>(MdSerializer.Serialize(name, text));
		}

		protected DataObjectRef[] SearchEntityByMetadata<T>(string name, int integer) where T : BaseObject
		{
			return SearchEntityByMetadata<T>(MdSerializer.Serialize(name, integer));
		}

        /// <summary>
        /// Returns false only when the lookup returns null; an object of another type goes to
        /// AssertDOType instead, and lookup errors propagate because no handler wraps this call.
        /// </summary>
        protected bool DoesSuchEntityExist<T>(DataObjectRef objRef) where T : BaseObject, new ()
        {
            var dataObject = Services.DataObjectService.GetDataObjectInfoByRef(objRef);
            if (dataObject == null) return false;

            DoConverter.AssertDOType<T>(dataObject);
            return true;
        }
    }
}
