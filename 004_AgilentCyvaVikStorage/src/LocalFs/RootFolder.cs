namespace Agilent.CyvaVik.Storage.LocalFs {
  /// <summary>
  /// Represents Virtual Root Folder on Local File System
  /// </summary>
  internal class RootFolder : FolderInfo {
    public RootFolder() {
      StorageType = LocalFsRepository.StorageType;
      Path = new UnifiedPath(StorageType, string.Empty);
      Name = string.Empty;
      Attributes = FolderAttributes.Root;
    }
  }
}
