using System.Runtime.Serialization;
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.EntityServices.Applications
{
    /// <summary>
    /// A program registered with the server under a unique key.
    /// </summary>
    [DataContract]
    public class Application : BaseObject
    {
        [DataMember] public string UniqueKey { get; set; }
        /// <summary>Whether the application works with projects.</summary>
        [DataMember] public bool AreProjectsEnabled { get; set; }
        /// <summary>Whether the application configures and queries project access control.</summary>
        [DataMember] public bool Controlling { get; set; }
    }

    /// <summary>
    /// The record under which all applications are kept.
    /// </summary>
    [DataContract]
    public class ApplicationsRoot : BaseObject
    {
    }

    [ServiceContract]
    public interface IApplicationManager
    {
        [OperationContract]
        Application FindApplication(string uniqueKey);

        [OperationContract]
        Application[] ReadAllApplications();

        [OperationContract]
        DataObjectRef CreateApplication(Application prototype);

        [OperationContract]
        Application ReadApplication(DataObjectRef appRef);

        [OperationContract]
        void UpdateApplication(Application application);

        [OperationContract]
        void DeleteApplication(DataObjectRef appRef);
    }
}
