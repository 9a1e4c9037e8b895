/*
 * Supplies the metadata for the ECM storage type: its id, a resource display name keyed by that
 * id, the repository class, and required sign-in.
 */
namespace Agilent.CyvaVik.Storage.AgilentECM
{
    /// <summary>
    /// Metadata describing the ECM-backed repository.
    /// </summary>
    internal class Description : StorageDescription
    {
        public Description()
        {
            Type = EcmRepository.StorageType;
            DisplayName = StorageTypes.ResourceManager.GetString(Type.Id);
            RepositoryType = typeof (EcmRepository);
            NeedsAuthentication = true;
        }
    }
}
