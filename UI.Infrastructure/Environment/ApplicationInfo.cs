/*
 * Names and version of the running application, read from its entry assembly's attributes.
 */
using System.Diagnostics;
using System.Reflection;

namespace Agilent.CyvaVik.UI.Environment
{
    public class ApplicationInfo
    {
        static ApplicationInfo _current;

        readonly Assembly _assembly;

        ApplicationInfo(Assembly assembly)
        {
            _assembly = assembly;
        }

        public static ApplicationInfo Current
        {
            get { return _current ?? (_current = new ApplicationInfo(Assembly.GetEntryAssembly() ?? typeof(ApplicationInfo).Assembly)); }
        }

        public string ProductName
        {
            get
            {
                var attribute = _assembly.GetCustomAttribute<AssemblyProductAttribute>();
                return attribute == null || string.IsNullOrEmpty(attribute.Product) ? _assembly.GetName().Name : attribute.Product;
            }
        }

        /// <summary>The file's product version, e.g. "1.0.0.0" or "1.0.0-beta".</summary>
        public string GetFullProductVersion()
        {
            var version = FileVersionInfo.GetVersionInfo(_assembly.Location).ProductVersion;
            return string.IsNullOrEmpty(version) ? _assembly.GetName().Version.ToString() : version;
        }
    }
}
