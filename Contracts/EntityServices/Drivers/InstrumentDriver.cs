using System.Runtime.Serialization;
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.EntityServices.Drivers
{
    /// <summary>
    /// An instrument driver; with an <see cref="Application"/> it belongs to that application only.
    /// </summary>
    [DataContract]
    public class InstrumentDriver : BaseObject
    {
        [DataMember] public string UniqueKey { get; set; }
        [DataMember] public DataObjectRef Application { get; set; }
    }

    /// <summary>
    /// The record under which all instrument drivers are kept.
    /// </summary>
    [DataContract]
    public class DriversRoot : BaseObject
    {
    }

    [ServiceContract]
    public interface IInstrumentDriverManager
    {
        [OperationContract]
        InstrumentDriver[] ReadAllInstrumentDrivers();

        /// <summary>
        /// The driver of that key: the generic one when <paramref name="applicationRef"/> is null or
        /// empty, else the one of that application.
        /// </summary>
        [OperationContract]
        InstrumentDriver FindInstrumentDriver(string driverUniqueKey, DataObjectRef applicationRef);

        [OperationContract]
        DataObjectRef CreateInstrumentDriver(InstrumentDriver prototype);

        [OperationContract]
        InstrumentDriver ReadInstrumentDriver(DataObjectRef driverRef);

        [OperationContract]
        void UpdateInstrumentDriver(InstrumentDriver driver);

        [OperationContract]
        void DeleteInstrumentDriver(DataObjectRef driverRef);
    }
}
