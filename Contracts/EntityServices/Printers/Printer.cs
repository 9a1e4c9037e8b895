using System.Runtime.Serialization;
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.EntityServices.Printers
{
    /// <summary>
    /// A print server; its printers are kept under it.
    /// </summary>
    [DataContract]
    public class PrintServer : BaseObject
    {
        [DataMember] public string Address { get; set; }
    }

    /// <summary>
    /// A printer of a print server.
    /// </summary>
    [DataContract]
    public class Printer : BaseObject
    {
        /// <summary>Where the printer stands.</summary>
        [DataMember] public string Location { get; set; }
        /// <summary>The folder that print jobs are written to.</summary>
        [DataMember] public string JobsFolder { get; set; }
    }

    /// <summary>
    /// The record under which all print servers are kept.
    /// </summary>
    [DataContract]
    public class PrintersRoot : BaseObject
    {
    }

    [ServiceContract]
    public interface IPrinterManager
    {
        [OperationContract]
        PrintServer[] ReadAllPrintServers();

        [OperationContract]
        Printer[] ReadAllPrinters();

        [OperationContract]
        Printer[] GetPrintersForPrintServer(DataObjectRef serverRef);

        [OperationContract]
        DataObjectRef CreatePrinter(Printer prototype);

        [OperationContract]
        Printer ReadPrinter(DataObjectRef printerRef);

        [OperationContract]
        void UpdatePrinter(Printer printer);

        [OperationContract]
        void DeletePrinter(DataObjectRef printerRef);

        [OperationContract]
        DataObjectRef CreatePrintServer(PrintServer prototype);

        [OperationContract]
        PrintServer ReadPrintServer(DataObjectRef serverRef);

        [OperationContract]
        void UpdatePrintServer(PrintServer server);

        [OperationContract]
        void DeletePrintServer(DataObjectRef serverRef);
    }
}
