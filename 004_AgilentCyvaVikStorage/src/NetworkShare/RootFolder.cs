namespace Agilent.CyvaVik.Storage.NetworkShare {
  /// <summary>
  /// Represents Virtual Root Folder of the Network Shares
  /// </summary>
  internal class RootFolder : FolderInfo {
    public RootFolder() {
      StorageType = NetworkShareRepository.StorageType;
      Path = new UnifiedPath(StorageType, string.Empty);
      Name = string.Empty;
      Attributes = FolderAttributes.Root;
    }
  }
}
