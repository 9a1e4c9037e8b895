/*
 * Supplies the metadata for the AFS storage type: its id, a display name looked up by that id, the
 * repository class, and a sign-in requirement.
 */
using System;
using Agilent.CyvaVik.Storage.Local;

namespace Agilent.CyvaVik.Storage.AFS
{
    /// <summary>
    /// Metadata describing the AFS-backed repository.
    /// </summary>
    internal class Description : StorageDescription
    {
        public Description()
        {
            Type = AfsRepository.StorageType;
            DisplayName = StorageTypes.ResourceManager.GetString(Type.Id);
            RepositoryType = typeof (AfsRepository);
            NeedsAuthentication = true;
        }
    }
}
