/*
 * Implements ILabServiceManager on top of BaseEntityManager, passing services, converter and
 * permissions straight to the base constructor; it declares no members of its own.
 */
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Data;
using Agilent.CyvaVik.ActivityLog.Service;

namespace Agilent.CyvaVik.EntityServices.Service
{
	public class LabServiceManagerImpl : BaseEntityManager, ILabServiceManager
	{
		public LabServiceManagerImpl(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
			: base(services, doConverter, permissions)
		{
		}
	}
}
