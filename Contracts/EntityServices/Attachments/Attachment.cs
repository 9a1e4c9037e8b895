using System.Runtime.Serialization;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.EntityServices.Attachments
{
    /// <summary>
    /// A value of any XML-serializable type stored by name with an entity.
    /// </summary>
    [DataContract]
    public class Attachment
    {
        public Attachment(Data.Attachment rawAttachment)
        {
            RawAttachment = rawAttachment;
        }

        public Attachment(DataObjectRef objRef, string name, object value)
        {
            RawAttachment = new Data.Attachment
            {
                ObjectReference = objRef,
                Name = name,
                Type = value == null ? null : value.GetType().FullName,
                TextData = XmlValue.Serialize(value)
            };
        }

        /// <summary>The attachment as the record store keeps it.</summary>
        [DataMember]
        public Data.Attachment RawAttachment { get; private set; }

        /// <summary>The value; throws <see cref="WrongMetadataFormatException"/> if it is no <typeparamref name="T"/>.</summary>
        public T Read<T>()
        {
            T value;
            if (!TryRead(out value))
                throw new WrongMetadataFormatException(string.Format("The attachment '{0}' is not a {1}.", RawAttachment.Name, typeof(T).Name));
            return value;
        }

        public bool TryRead<T>(out T value)
        {
            return XmlValue.TryDeserialize(RawAttachment.TextData, out value);
        }
    }
}
