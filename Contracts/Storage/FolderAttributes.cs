using System;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// What a folder of a storage is and allows.
    /// </summary>
    [Flags]
    public enum FolderAttributes
    {
        None = 0,
        Root = 1,
        CanContainFiles = 2,
        CreateFolderSupported = 4,
        CanBeProjectFolder = 8,
        CanBeStorageFolder = 16
    }
}
