using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Agilent.CyvaVik.Configuration
{
    /// <summary>
    /// Sections kept by type; a section is named after its <see cref="XmlTypeAttribute"/>, else its class.
    /// </summary>
    public abstract class ConfigSourceBase : IConfigurationSource
    {
        public T GetSection<T>()
        {
            T section;
            if (!TryGetSection(out section))
                throw new InvalidOperationException("The configuration has no section " + SectionName(typeof(T)) + ".");
            return section;
        }

        public T GetSectionWithDefault<T>(T defaultValue)
        {
            T section;
            return TryGetSection(out section) ? section : defaultValue;
        }

        public abstract bool TryGetSection<T>(out T section);

        public abstract void WriteSection<T>(T section);

        protected static string SectionName(Type type)
        {
            var xmlType = (XmlTypeAttribute)Attribute.GetCustomAttribute(type, typeof(XmlTypeAttribute));
            return xmlType != null && !string.IsNullOrEmpty(xmlType.TypeName) ? xmlType.TypeName : type.Name;
        }
    }

    /// <summary>
    /// The server's configuration: sections kept as XML in the data folder (store "ConfigSections"),
    /// written through on each change and shared by every instance.
    /// </summary>
    public class DBConfigSource : ConfigSourceBase
    {
        private const string StoreName = "ConfigSections";
        private static readonly object Lock = new object();
        private static Dictionary<string, string> _sections;
        private static string _loadedFrom;

        [DataContract(Name = "ConfigSections")]
        private class Store
        {
            [DataMember] public Dictionary<string, string> Sections;
        }

        private static Dictionary<string, string> Sections
        {
            get
            {
                if (_sections == null || _loadedFrom != DataFolder.Path)
                {
                    var store = DataFolder.Load<Store>(StoreName);
                    _sections = store != null && store.Sections != null ? store.Sections : new Dictionary<string, string>();
                    _loadedFrom = DataFolder.Path;
                }
                return _sections;
            }
        }

        public override bool TryGetSection<T>(out T section)
        {
            string xml;
            lock (Lock)
            {
                if (!Sections.TryGetValue(SectionName(typeof(T)), out xml))
                {
                    section = default(T);
                    return false;
                }
            }
            using (var reader = new StringReader(xml))
                section = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            return true;
        }

        public override void WriteSection<T>(T section)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, section);
            lock (Lock)
            {
                Sections[SectionName(typeof(T))] = writer.ToString();
                DataFolder.Save(StoreName, new Store { Sections = Sections });
            }
        }
    }

    /// <summary>
    /// Sections held as objects in this instance only (settings handed to a component directly).
    /// </summary>
    public class ObjectsConfigSource : ConfigSourceBase
    {
        private readonly Dictionary<string, object> _sections = new Dictionary<string, object>();

        public override bool TryGetSection<T>(out T section)
        {
            object value;
            var found = _sections.TryGetValue(SectionName(typeof(T)), out value) && value is T;
            section = found ? (T)value : default(T);
            return found;
        }

        public override void WriteSection<T>(T section)
        {
            _sections[SectionName(typeof(T))] = section;
        }
    }

    /// <summary>
    /// The configuration source of a service; every server service reads the data folder's sections.
    /// </summary>
    public static class ConfigsRegistry
    {
        public static IConfigurationSource GetConfig<TService>()
        {
            return new DBConfigSource();
        }
    }

    /// <summary>
    /// The address of the licence server.
    /// </summary>
    public class LicensingSettings
    {
        public string LicenseServerString { get; set; }
    }
}
