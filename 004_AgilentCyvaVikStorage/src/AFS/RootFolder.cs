using System.IO;

namespace Agilent.CyvaVik.Storage.AFS
{
    /// <summary>
    /// The root folder of the AfsRepository gets special treatment and
    /// receives the Root attribute.
    /// </summary>
    internal class RootFolder : FolderInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RootFolder" /> class.
        /// </summary>
        /// <param name="directoryInfo">The directory info.</param>
        public RootFolder(DirectoryInfo directoryInfo)
        {
            Name = directoryInfo.Name;
            StorageType = AfsRepository.StorageType;
            Path = new UnifiedPath(AfsRepository.StorageType, directoryInfo.FullName);
            CreationTime = directoryInfo.CreationTime;
            Attributes = FolderAttributes.Root | FolderAttributes.CanContainFiles | FolderAttributes.CreateFolderSupported | FolderAttributes.CanBeProjectFolder;
        }
    }
}
