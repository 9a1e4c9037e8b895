using System.Runtime.Serialization;
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.EntityServices.Controllers
{
    /// <summary>
    /// A computer that controls instruments.
    /// </summary>
    [DataContract]
    public class InstrumentController : BaseObject
    {
        [DataMember] public string HostName { get; set; }
        [DataMember] public string Address { get; set; }
        [DataMember] public int Port { get; set; }
        /// <summary>Where the computer stands.</summary>
        [DataMember] public string Location { get; set; }
        [DataMember] public string Comment { get; set; }
        [DataMember] public bool CanBeControlledRemotely { get; set; }
        [DataMember] public DataObjectRef Application { get; set; }
    }

    /// <summary>
    /// The record under which all instrument controllers are kept.
    /// </summary>
    [DataContract]
    public class ControllersRoot : BaseObject
    {
    }

    /// <summary>
    /// A BOOTP record that a controller serves: the network settings of a device by its MAC address.
    /// </summary>
    [DataContract]
    public class BootPConfiguration
    {
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public string IpAddress { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Subnetmask { get; set; }
        [DataMember] public string Gateway { get; set; }
    }

    [ServiceContract]
    public interface IInstrumentControllerManager
    {
        [OperationContract]
        InstrumentController[] GetAllInstrumentControllers();

        [OperationContract]
        DataObjectRef CreateInstrumentController(InstrumentController prototype);

        [OperationContract]
        InstrumentController ReadInstrumentController(DataObjectRef controllerRef);

        [OperationContract]
        void UpdateInstrumentController(InstrumentController instrumentController);

        [OperationContract]
        void DeleteInstrumentController(DataObjectRef controllerRef);

        /// <summary>The ticket with which the controller itself signs in.</summary>
        [OperationContract]
        DataObjectTicket GetTechnicalTicket(DataObjectRef controllerRef);

        [OperationContract]
        Instrument[] FindInstrumentsByController(DataObjectRef controllerRef);

        [OperationContract]
        InstrumentInfo[] FindInstrumentInfosByController(DataObjectRef controllerRef);

        /// <summary>Replaces the BOOTP records of the controller; null removes them.</summary>
        [OperationContract]
        void UpdateBootPConfiguration(DataObjectRef controllerRef, BootPConfiguration[] bootp);

        [OperationContract]
        BootPConfiguration[] ReadBootPConfiguration(DataObjectRef controllerRef);
    }
}
