using System.Windows;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Services;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    /// <summary>Merges the modules' resource dictionaries (their data templates) into the application's resources.</summary>
    internal class ResourceService : IResourceService
    {
        public void AddResource(ResourceDescription description)
        {
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = description.Source });
        }
    }
}
