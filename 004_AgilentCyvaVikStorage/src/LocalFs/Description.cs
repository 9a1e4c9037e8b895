namespace Agilent.CyvaVik.Storage.LocalFs
{
  /// <summary>
  /// Provides connection info for Local File System
  /// </summary>
  internal class Description : StorageDescription
  {
    public Description()
    {
      Type = LocalFsRepository.StorageType;
      DisplayName = StorageTypes.ResourceManager.GetString(Type.Id);
      RepositoryType = typeof (LocalFsRepository);
      NeedsAuthentication = false;
    }
  }
}
