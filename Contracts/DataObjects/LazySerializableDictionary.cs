/*
 * Stores each value as the XML text that XmlValue produces, keyed by name, and deserializes it
 * only when Get or TryGet asks for a type, so a value of the wrong type fails on reading, not on
 * setting. ReadXml and WriteXml copy the stored text as it is, one Item element per key, so the
 * dictionary round-trips without knowing the value types.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices;

namespace Agilent.CyvaVik.SharedServices.Helpers
{
    /// <summary>
    /// Named values kept as XML text and read back into the type the reader asks for, so that the
    /// dictionary itself serializes (XML and data contract) without knowing the value types.
    /// </summary>
    public class LazySerializableDictionary : IMixedDictionary, IXmlSerializable
    {
        private const string ItemElement = "Item";
        private const string KeyAttribute = "Key";
        private const string NullAttribute = "Null";

        /// <summary>
        /// Values are XML text; a null entry stands for a null value that was set.
        /// </summary>
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public T Get<T>(string name)
        {
            if (!_values.ContainsKey(name))
                throw new KeyNotFoundException(name);

            T value;
            // A missing name gives KeyNotFoundException, while text that does not deserialize as T
            // gives WrongMetadataFormatException.
            if (!XmlValue.TryDeserialize(_values[name], out value))
                throw new WrongMetadataFormatException(string.Format("The value of '{0}' is not a {1}.", name, typeof(T).Name));
            return value;
        }

        public bool TryGet<T>(string name, out T value)
        {
            string xml;
            if (_values.TryGetValue(name, out xml))
                return XmlValue.TryDeserialize(xml, out value);

            value = default(T);
            return false;
        }

        public void Set<T>(string name, T value)
        {
            _values[name] = XmlValue.Serialize(value);
        }

        public void Remove(string name)
        {
            _values.Remove(name);
        }

        public string[] Keys
        {
            get { return _values.Keys.ToArray(); }
        }

        public int Count
        {
            get { return _values.Count; }
        }

        public bool Contains(string key)
        {
            return _values.ContainsKey(key);
        }

        public void Clear()
        {
            _values.Clear();
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            _values.Clear();
            reader.MoveToContent();
            bool isEmpty = reader.IsEmptyElement;
            // An empty element has no end tag, so reading stops here; ReadEndElement would fail
            // otherwise.
            reader.ReadStartElement();
            if (isEmpty)
                return;

            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                // The attributes are read before ReadElementContentAsString, which moves the
                // reader past the element.
                string key = reader.GetAttribute(KeyAttribute);
                bool isNull = reader.GetAttribute(NullAttribute) == "true";
                string xml = reader.ReadElementContentAsString();
                _values[key] = isNull ? null : xml;
            }
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            foreach (var pair in _values)
            {
                writer.WriteStartElement(ItemElement);
                writer.WriteAttributeString(KeyAttribute, pair.Key);
                if (pair.Value == null)
                    writer.WriteAttributeString(NullAttribute, "true");
                else
                    writer.WriteString(pair.Value);
                writer.WriteEndElement();
            }
        }
    }
}
