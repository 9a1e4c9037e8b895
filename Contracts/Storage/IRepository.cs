namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// A storage as its callers see it: browsing, changes and path rules of one storage type.
    /// </summary>
    public interface IRepository : IRepositoryBrowser, IRepositoryExecutive, IPathHelper
    {
        StorageType Type { get; }

        StorageParams GetCurrentStorageParams();

        StorageDescription GetDescription();
    }
}
