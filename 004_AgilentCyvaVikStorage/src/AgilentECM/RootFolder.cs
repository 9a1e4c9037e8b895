/*
 * Synthetic ECM root: an empty path with a localized name, marked as root and as allowing folder
 * creation.
 */
using Agilent.CyvaVik.Storage.Properties;

namespace Agilent.CyvaVik.Storage.AgilentECM
{
    internal class RootFolder : FolderInfo
    {
        public RootFolder()
        {
            StorageType = EcmRepository.StorageType;
            Path = new UnifiedPath(StorageType, string.Empty);
            Name = Resources.ECM_RootNode;
            Attributes = FolderAttributes.Root | FolderAttributes.CreateFolderSupported;
        }
    }
}
