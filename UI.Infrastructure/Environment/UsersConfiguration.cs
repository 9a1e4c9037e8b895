/*
 * The settings of the signed-in Windows user: named values, each kept as XML of its own type, in
 * one file in the user's application data folder. Values are read from the file when first asked
 * for; Set changes them in memory and Save writes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Agilent.CyvaVik.UI.Environment
{
    public class UsersConfiguration
    {
        static UsersConfiguration _current;

        readonly string _path;
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        UsersConfiguration(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                foreach (var element in XDocument.Load(path).Root.Elements("value"))
                    _values[(string)element.Attribute("key")] = element.Value;
            }
        }

        public static UsersConfiguration Current
        {
            get
            {
                return _current ?? (_current = new UsersConfiguration(Path.Combine(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                    ApplicationInfo.Current.ProductName, "UsersConfiguration.xml")));
            }
        }

        public T GetWithDefault<T>(string key, T defaultValue)
        {
            string text;
            lock (_values)
            {
                if (!_values.TryGetValue(key, out text))
                    return defaultValue;
            }
            try
            {
                using (var reader = new StringReader(text))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
            catch (InvalidOperationException exception)
            {
                Logger.Warning("User setting {0} cannot be read: {1}", key, exception.Message);
                return defaultValue;
            }
        }

        public void Set<T>(string key, T value)
        {
            var serializer = new XmlSerializer(value == null ? typeof(T) : value.GetType());
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                lock (_values)
                    _values[key] = writer.ToString();
            }
        }

        /// <exception cref="WriteConfigurationException">The file cannot be written.</exception>
        public void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                XElement root;
                lock (_values)
                    root = new XElement("settings", _values.Select(pair => new XElement("value", new XAttribute("key", pair.Key), pair.Value)));
                new XDocument(root).Save(_path);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is XmlException)
            {
                throw new WriteConfigurationException(_path, exception);
            }
        }
    }

    [Serializable]
    public class WriteConfigurationException : Exception
    {
        public WriteConfigurationException(string path, Exception innerException)
            : base(string.Format("The settings file {0} cannot be written: {1}", path, innerException.Message), innerException)
        {
        }
    }
}
