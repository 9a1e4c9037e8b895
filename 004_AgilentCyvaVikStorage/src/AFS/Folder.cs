using System.IO;

namespace Agilent.CyvaVik.Storage.AFS
{
    /// <summary>
    /// Represents a folder in an AFS file system.
    /// Includes information about the attributes of a folder and 
    /// the variants supported (create folder / add files).
    /// </summary>
    /// <seealso cref="AfsRepository"/>
    internal class Folder : FolderInfo
    {
        public Folder ( DirectoryInfo directoryInfo )
        {
            Name = directoryInfo.Name;
            StorageType = AfsRepository.StorageType;
            Path = new UnifiedPath ( AfsRepository.StorageType, directoryInfo.FullName );
            CreationTime = directoryInfo.CreationTime;
            Attributes = FolderAttributes.CanContainFiles
                         | FolderAttributes.CreateFolderSupported
                         | FolderAttributes.CanBeProjectFolder;
        }
    }
}
