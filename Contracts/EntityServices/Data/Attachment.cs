using System.Runtime.Serialization;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.EntityServices.Data
{
    /// <summary>
    /// A named piece of data stored with a record, as the record store keeps it; a user setting
    /// is an attachment with an <see cref="Owner"/>.
    /// </summary>
    [DataContract]
    public class Attachment
    {
        [DataMember] public DataObjectRef ObjectReference { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public UserRef Owner { get; set; }
        /// <summary>Full name of the type of the value.</summary>
        [DataMember] public string Type { get; set; }
        /// <summary>The value as XML text.</summary>
        [DataMember] public string TextData { get; set; }
    }
}
