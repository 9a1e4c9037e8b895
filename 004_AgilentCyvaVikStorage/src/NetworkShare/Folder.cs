using System.Linq;

namespace Agilent.CyvaVik.Storage.NetworkShare
{
  /// <summary>
  /// Wraps a folder from Network Share
  /// </summary>
  internal class Folder : FolderInfo
  {
    public Folder(System.IO.DirectoryInfo dir)
    {
      Name = dir.Name;
      CreationTime = dir.CreationTimeUtc;
      StorageType = NetworkShareRepository.StorageType;
      Path = new UnifiedPath(StorageType, dir.FullName);

      //you can browse and create files and folder at any level
      //unless this is first level (the host itself)
      bool isHost = PathHelper.Split(Path).Count() < 2;
      if (!isHost)
      {
        Attributes = FolderAttributes.CanContainFiles
          | FolderAttributes.CreateFolderSupported
          | FolderAttributes.CanBeProjectFolder;
      }
    }
  }
}
