/*
 * Implements IUserInstrumentServiceManager on BaseEntityManager; the constructor forwards its
 * services, converter and permissions unchanged, and the class adds no members.
 */
using System.Security.Cryptography;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Data;

namespace Agilent.CyvaVik.EntityServices.Service
{
    public class UserInstrumentServiceManagerImpl : BaseEntityManager, IUserInstrumentServiceManager
    {
        public UserInstrumentServiceManagerImpl(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions) : base(services, doConverter, permissions)
        {
        }
    }
}
