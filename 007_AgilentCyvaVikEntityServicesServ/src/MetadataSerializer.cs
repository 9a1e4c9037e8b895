using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.Domain.Adaptation
{
    /// <summary>
    /// Turns a named value into a metadata item of a record and back: a reference, a text or a number
    /// (numbers and flags) as such, so that records can be searched by them, any other value as XML text.
    /// </summary>
    public class MetadataSerializer
    {
        public Metadata Serialize(string name, DataObjectRef objRef)
        {
            return new Metadata { Name = name, ObjectRef = objRef };
        }

        public Metadata Serialize(string name, string text)
        {
            return new Metadata { Name = name, Text = text };
        }

        public Metadata Serialize(string name, int integer)
        {
            return new Metadata { Name = name, Integer = integer };
        }

        /// <summary>The item of <paramref name="value"/> of the type <paramref name="type"/>; null for no value or an empty reference.</summary>
        public Metadata Serialize(string name, object value, Type type)
        {
            if (value == null)
                return null;
            if (type == typeof(DataObjectRef))
                return DataObjectRef.IsNullOrEmpty((DataObjectRef)value) ? null : Serialize(name, (DataObjectRef)value);
            if (type == typeof(string))
                return Serialize(name, (string)value);
            if (type == typeof(int) || type == typeof(bool))
                return Serialize(name, Convert.ToInt32(value));

            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    new DataContractSerializer(type).WriteObject(writer, value);
                return Serialize(name, text.ToString());
            }
        }

        /// <summary>The value of the type <paramref name="type"/> that <paramref name="metadata"/> holds.</summary>
        public object Deserialize(Metadata metadata, Type type)
        {
            if (type == typeof(DataObjectRef))
                return metadata.ObjectRef;
            if (type == typeof(string))
                return metadata.Text;
            if (type == typeof(int))
                return metadata.Integer.GetValueOrDefault();
            if (type == typeof(bool))
                return metadata.Integer.GetValueOrDefault() != 0;

            using (var reader = XmlReader.Create(new StringReader(metadata.Text)))
                return new DataContractSerializer(type).ReadObject(reader);
        }
    }
}
