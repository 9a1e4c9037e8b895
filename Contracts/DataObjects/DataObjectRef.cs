using System.Runtime.Serialization;

namespace Agilent.CyvaVik.DataObjects.Data
{
    /// <summary>
    /// Reference to a stored record by its number; two references to the same record are equal.
    /// </summary>
    [DataContract]
    public class DataObjectRef
    {
        public static readonly DataObjectRef Empty = new DataObjectRef(0);

        public DataObjectRef(int id)
        {
            Id = id;
        }

        [DataMember]
        public int Id { get; private set; }

        public static bool IsNullOrEmpty(DataObjectRef objRef)
        {
            return objRef == null || objRef.Id == Empty.Id;
        }

        public override bool Equals(object obj)
        {
            var other = obj as DataObjectRef;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override string ToString()
        {
            return Id.ToString();
        }
    }

    /// <summary>
    /// Reference to the access control list that guards a record.
    /// </summary>
    [DataContract]
    public class AclRef
    {
        public AclRef(int id)
        {
            Id = id;
        }

        [DataMember]
        public int Id { get; private set; }
    }

    /// <summary>
    /// Reference to a record type; two references to the same type are equal.
    /// </summary>
    [DataContract]
    public class DataObjectTypeRef
    {
        public DataObjectTypeRef(int id)
        {
            Id = id;
        }

        [DataMember]
        public int Id { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as DataObjectTypeRef;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }
    }
}
