/*
 * Internal entity helpers for writing an object's system attachment, checking a permission key on
 * an object and testing whether projects exist.
 */
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Attachments;


namespace Agilent.CyvaVik.EntityServices.Service
{
	public interface IInternalEntityFacilities
	{
		void WriteSystemAttachment(DataObjectRef objRef, string name, Attachment value);

		bool DoesUserHavePermissions(DataObjectRef objRef, string permissionKey);

		bool DoProjectsExist();
	}
}
