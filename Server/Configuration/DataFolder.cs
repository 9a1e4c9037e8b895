using System;
using System.IO;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Configuration
{
    /// <summary>
    /// The one folder in which the server keeps every record, security setting, configuration section
    /// and log entry. Each store is one file written through on each change and read back at start.
    /// </summary>
    public static class DataFolder
    {
        private static readonly object _lock = new object();
        private static string _path;

        /// <summary>The folder; set by the server program from its config before any service starts.</summary>
        public static string Path
        {
            get { return _path ?? (_path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "CyvaVikData")); }
            set { _path = value; }
        }

        public static string GetFilePath(string name)
        {
            Directory.CreateDirectory(Path);
            return System.IO.Path.Combine(Path, name);
        }

        /// <summary>Reads the store named <paramref name="name"/>, or null when it was never written.</summary>
        public static T Load<T>(string name) where T : class
        {
            lock (_lock)
            {
                var file = GetFilePath(name + ".xml");
                if (!File.Exists(file))
                    return null;
                using (var stream = File.OpenRead(file))
                    return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }

        /// <summary>Writes the store named <paramref name="name"/> through to its file.</summary>
        public static void Save<T>(string name, T value)
        {
            lock (_lock)
            {
                var file = GetFilePath(name + ".xml");
                var temp = file + ".tmp";
                using (var stream = File.Create(temp))
                    new DataContractSerializer(typeof(T)).WriteObject(stream, value);
                if (File.Exists(file))
                    File.Delete(file);
                File.Move(temp, file);
            }
        }
    }
}
