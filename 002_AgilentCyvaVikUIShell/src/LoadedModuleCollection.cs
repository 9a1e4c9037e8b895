using System.Collections.Generic;

namespace Agilent.CyvaVik.UI.Shell
{
    /// <summary>The locations (ModuleInfo.Ref) of the modules that were initialized, registered in ServiceFactory after startup.</summary>
    public class LoadedModuleCollection : List<string>
    {
    }
}
