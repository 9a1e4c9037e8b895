using System.IO;
using System.Xml.Serialization;

namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>Writes a value as XML text and reads it back, for values kept in attachments.</summary>
	public static class SimpleXmlSerializer
	{
		public static string XmlSerializeObject<T>(T value)
		{
			using (var writer = new StringWriter())
			{
				new XmlSerializer(typeof(T)).Serialize(writer, value);
				return writer.ToString();
			}
		}

		public static T XmlDeserializeObject<T>(string xml)
		{
			using (var reader = new StringReader(xml))
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
		}
	}
}
