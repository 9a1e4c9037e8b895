/*
 * Serializes a value with XmlSerializer into XML text without a declaration, and reads such text
 * back as a requested type, reporting a mismatch as false rather than throwing. A null value
 * becomes null text, and null text reads back as the default value with success.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Agilent.CyvaVik.DataObjects.Data
{
    /// <summary>
    /// Turns a value into XML text and back, for values that are stored by name.
    /// </summary>
    internal static class XmlValue
    {
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings
        {
            OmitXmlDeclaration = true,
            NewLineHandling = NewLineHandling.Entitize
        };

        internal static string Serialize(object value)
        {
            if (value == null)
                return null;

            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, WriterSettings))
                {
                    // Uses the runtime type of the value, so the root element names that type.
                    new XmlSerializer(value.GetType()).Serialize(writer, value);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// False when <paramref name="xml"/> does not hold a <typeparamref name="T"/>.
        /// </summary>
        internal static bool TryDeserialize<T>(string xml, out T value)
        {
            value = default(T);
            if (xml == null)
                return true;

            try
            {
                // Content errors arrive as InvalidOperationException and malformed text as
                // XmlException; both are caught below and give false.
                using (var reader = XmlReader.Create(new StringReader(xml)))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    // CanDeserialize compares the root element with T, so a value stored from
                    // another type returns false here.
                    if (!serializer.CanDeserialize(reader))
                        return false;
                    value = (T)serializer.Deserialize(reader);
                    return true;
                }
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
