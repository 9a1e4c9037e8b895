using System.Runtime.Serialization;
using System.ServiceModel;

namespace Agilent.CyvaVik.EntityServices.Sites
{
    /// <summary>
    /// The one site of a server, root of its records.
    /// </summary>
    [DataContract]
    public class Site : BaseObject
    {
    }

    [ServiceContract]
    public interface ISiteManager
    {
        [OperationContract]
        Site ReadSite();

        [OperationContract]
        void UpdateSite(Site site);
    }
}
