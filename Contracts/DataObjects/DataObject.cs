using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.DataObjects.Data
{
    /// <summary>
    /// A record type; <see cref="AlternateId"/> is its unique key (e.g. "Type_Project").
    /// </summary>
    [DataContract]
    public class DataObjectType
    {
        [DataMember] public DataObjectTypeRef Reference { get; set; }
        [DataMember] public string AlternateId { get; set; }
        [DataMember] public string Name { get; set; }
    }

    /// <summary>
    /// What the store knows of a record without its metadata.
    /// </summary>
    [DataContract]
    public class DataObjectInfo
    {
        [DataMember] public DataObjectRef Reference { get; set; }
        [DataMember] public DataObjectRef ParentRef { get; set; }
        [DataMember] public DataObjectTypeRef TypeRef { get; set; }
        [DataMember] public string TypeAlternateId { get; set; }
        [DataMember] public AclRef Acl { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string CreatedBy { get; set; }
        [DataMember] public DateTime CreatedTime { get; set; }
        [DataMember] public string LastModifiedBy { get; set; }
        [DataMember] public DateTime LastModifiedTime { get; set; }
    }

    /// <summary>
    /// A record with its metadata, the named values that the store can search by.
    /// </summary>
    [DataContract]
    public class DataObject : DataObjectInfo
    {
        [DataMember] public Metadata[] Metadata { get; set; }
    }

    /// <summary>
    /// One named value of a record: a reference to another record, a text or a number.
    /// </summary>
    [DataContract]
    public class Metadata
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public DataObjectRef ObjectRef { get; set; }
        [DataMember] public string Text { get; set; }
        [DataMember] public int? Integer { get; set; }
    }
}
