using System;
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Applications;
using Agilent.CyvaVik.EntityServices.Attachments;
using Agilent.CyvaVik.EntityServices.Controllers;
using Agilent.CyvaVik.EntityServices.Drivers;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.EntityServices.Printers;
using Agilent.CyvaVik.EntityServices.Projects;
using Agilent.CyvaVik.EntityServices.Sites;
using Agilent.CyvaVik.EntityServices.UserSettings;

namespace Agilent.CyvaVik.EntityServices
{
    [ServiceContract]
    public interface IEntityManager
    {
        [OperationContract]
        EntityInfo GetEntityInfo(DataObjectRef doRef);
    }

    /// <summary>
    /// The entity service ("Entity"): all records of the lab and what is kept with them.
    /// </summary>
    [ServiceContract]
    public interface IEntityService : IEntityManager, ISiteManager, IProjectManager, IInstrumentManager,
        IInstrumentControllerManager, IInstrumentDriverManager, IApplicationManager, IPrinterManager,
        IAttachmentManager, IUserSettingsManager, IDisposable
    {
        /// <summary>Answers also callers that are not signed in.</summary>
        [OperationContract]
        ServerInfo GetServerInfo();
    }
}
