using System;
using System.Reflection;

namespace Agilent.CyvaVik.UI.Infrastructure
{
    /// <summary>A XAML file that an assembly carries as a WPF resource (a resource dictionary, a ribbon or a context menu).</summary>
    public class ResourceDescription
    {
        public ResourceDescription(Assembly assembly, string path)
        {
            Source = new Uri(string.Format("pack://application:,,,/{0};component/{1}", assembly.GetName().Name, path.TrimStart('/')), UriKind.Absolute);
        }

        public Uri Source { get; private set; }
    }
}
