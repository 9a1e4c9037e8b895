namespace Agilent.CyvaVik.Storage.NetworkShare
{
  /// <summary>
  /// Provides connection info for Network Shares
  /// </summary>
  internal class Description : StorageDescription
  {
    public Description()
    {
      Type = NetworkShareRepository.StorageType;
      DisplayName = StorageTypes.ResourceManager.GetString(Type.Id);
      RepositoryType = typeof (NetworkShareRepository);
      NeedsAuthentication = false;
    }
  }
}
