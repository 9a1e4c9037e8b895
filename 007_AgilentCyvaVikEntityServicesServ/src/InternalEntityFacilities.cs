/*
 * Offers three internal helpers built on the shared base services: writing a system attachment
 * onto a record, testing a permission named by key for the current user, and checking whether any
 * project records exist.
 */
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Attachments;
using Agilent.CyvaVik.EntityServices.Projects;

namespace Agilent.CyvaVik.EntityServices.Service
{
    public class InternalEntityFacilities : BaseEntityManager, IInternalEntityFacilities
    {
        public InternalEntityFacilities(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
            :base(services, doConverter, permissions)
        {

        }
       
        public void WriteSystemAttachment(DataObjectRef objRef, string name, Attachment value)
        {
            // The target reference and name from the arguments are set on the raw attachment
            // before it is handed to the data service, and they replace whatever values it
            // carried.
            var rawAttach = value.RawAttachment;
            rawAttach.ObjectReference = objRef;
            rawAttach.Name = name;
            Services.DataObjectService.WriteSystemAttachment(value.RawAttachment);
        }

        public bool DoesUserHavePermissions(DataObjectRef objRef, string permissionKey)
        {
            return AuthManager.DoesUserHavePermissions(objRef, Permissions.GetByKey(permissionKey));
        }

        public bool DoProjectsExist()
        {
            // Finds the data-object type registered for Project and searches all records of that
            // type. The method returns true when at least one reference comes back.
            var projectDOType = DoConverter.TypeLookup.GetDOType<Project>().Reference;
            var projects = Services.DataObjectService.SearchDataObjectsByType(projectDOType);
            return (projects.Length != 0);
        }
    }
}
