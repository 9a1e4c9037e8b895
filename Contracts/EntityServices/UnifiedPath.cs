using System.Runtime.Serialization;

namespace Agilent.CyvaVik.EntityServices
{
    /// <summary>
    /// The kind of storage a path belongs to, as it crosses the wire (see Agilent.CyvaVik.Storage.StorageType).
    /// </summary>
    [DataContract]
    public class StorageType
    {
        public StorageType(string id)
        {
            Id = id;
        }

        [DataMember]
        public string Id { get; private set; }
    }

    /// <summary>
    /// A storage path as it crosses the wire (see Agilent.CyvaVik.Storage.UnifiedPath).
    /// </summary>
    [DataContract]
    public class UnifiedPath
    {
        [DataMember] public StorageType StorageType { get; set; }
        [DataMember] public string AbsolutePath { get; set; }
    }
}
