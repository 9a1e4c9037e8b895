using System.IO;

namespace Agilent.CyvaVik.Storage.LocalFs
{
  /// <summary>
  /// Wraps up folder on Local File System
  /// </summary>
  internal class Folder : FolderInfo
  {
    public Folder(System.IO.DirectoryInfo dir)
    {
      Name = dir.Name;
      CreationTime = dir.CreationTimeUtc;
      StorageType = LocalFsRepository.StorageType;
      Path = new UnifiedPath(StorageType, dir.FullName);

      //you can browse and create files and folder at any level
      Attributes = FolderAttributes.CanContainFiles
        | FolderAttributes.CreateFolderSupported | FolderAttributes.CanBeProjectFolder;
    }
  }
}
