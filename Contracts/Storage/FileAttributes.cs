using System;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Attributes of a file in a storage.
    /// </summary>
    [Flags]
    public enum FileAttributes
    {
        None = 0,
        Hidden = 1,
        ReadOnly = 2,
        System = 4
    }
}
