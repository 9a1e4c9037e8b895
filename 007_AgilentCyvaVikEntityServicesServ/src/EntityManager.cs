/*
 * Returns summary information about any stored record, given its reference, once the caller's view
 * permission has been checked. The steps run in a fixed order. First it fetches the record's info
 * and maps a missing record to EntityNotFoundException. Then it looks up the view permission for
 * the record's type and checks it. Only after that does it convert the info into an EntityInfo.
 */
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.Security.Data;
using System;

namespace Agilent.CyvaVik.EntityServices.Service
{
    /// <summary>Provides management operations for general entites.</summary>
    /// <remarks>Thread-safe.</remarks>
    public class EntityManager : BaseEntityManager, IEntityManager
    {
        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="services">Underlying services.</param>
        /// <param name="doConverter">DataObject converter.</param>
        /// <param name="permissions">Well known permission.</param>
        public EntityManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
           :base(services, doConverter, permissions)
        {
        }

        /// <summary>Retrieves information about an entity by identifier.</summary>
        /// <param name="doRef">Entity reference.</param>
        /// <returns>Entity information.</returns>
        /// <exception cref="ArgumentException"><em>identifier</em> is empty.</exception>
        /// <exception cref="ArgumentNullException"><em>identifier</em> is null.</exception>
        /// <exception cref="EntityNotFoundException">Entity does not exist.</exception>
        /// <exception cref="EntityServicesException">Generic exception.</exception>
        public EntityInfo GetEntityInfo(DataObjectRef doRef)
        {
            // get DO info
            DataObjectInfo doInfo = null;
            try
            {
                // Only DataObjectNotFoundException is mapped here. Any other failure from this
                // call propagates as thrown.
                doInfo = Services.DataObjectService.GetDataObjectInfoByRef(doRef);
            }
            catch (DataObjectNotFoundException ex)
            {
                throw new EntityNotFoundException(ex);
            }
            // check permissions
            Permission viewPermission = DoConverter.TypeLookup.GetViewPermission(doInfo.TypeAlternateId);
            // The permission depends on the record's type, so it can only be chosen after the info
            // has been fetched. The check runs before conversion, so nothing is built for the
            // caller until it completes.
            AuthManager.CheckPermissions(doInfo, viewPermission);
            // convert entity
            return DataObjectConverter.ConvertToEntityInfo<EntityInfo>(doInfo);
        }


    }
}
