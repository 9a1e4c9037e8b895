/*
 * Creates folders in ECM on behalf of EcmRepository. Creating a full path first finds the deepest
 * ancestor that already exists, then adds each missing segment beneath it in order, so
 * intermediate folders are made as needed. A folder-already-exists error is absorbed by returning
 * the existing child, and a missing privilege becomes ExternalStoragePermissionException.
 */
using Agilent.ECMAPI;
using System.Linq;

namespace Agilent.CyvaVik.Storage.AgilentECM
{
    internal partial class RepositoryExecutive : IRepositoryExecutive
    {
        private readonly EcmRepository _repo;

        public RepositoryExecutive(EcmRepository repo)
        {
            _repo = repo;
        }

        public FolderInfo CreateFolder(UnifiedPath folderPath)
        {
            if (!PathHelper.IsPathValid(folderPath))
            {
                throw new ExternalStorageException(string.Format("Not valid path syntax: {0}", folderPath.AbsolutePath));
            }

            string[] remainingParts;
            // If only A exists and the target is A/B/C, this returns A's ID with remainingParts B,
            // C; the loop then creates B under A and C under the new B.
            var lowestExisting = GetLowestExistingObject(folderPath, out remainingParts);

            try
            {
                var currentEcm = new Agilent.ECMAPI.FolderInfo(_repo.Ecm) { ID = lowestExisting };
                
                foreach (var part in remainingParts)
                {
                    currentEcm = CreateECMFolder(currentEcm, part);
                }

                return new Folder(currentEcm);
            }
            catch (ECMException ex)
            {
                if (ex.ECMCode == WellKnownECMErrorCodes.ECMMissingRequiredPrivilage)
                {
                    throw new ExternalStoragePermissionException(ex.ECMMessage,ex);
                }
                else
                {
                    throw new ExternalStorageException(string.Format("Unable to create path: {0}", folderPath.AbsolutePath), ex);
                }
            }
        }

        /// <summary>
        /// Single-level variant: the parent must already exist, and no missing ancestors are
        /// created.
        /// </summary>
        public FolderInfo CreateFolder(UnifiedPath parentFolder, string name)
        {
            if (!PathHelper.IsPathValid(parentFolder))
            {
                throw new ExternalStorageException(string.Format("Not valid path syntax: {0}", parentFolder.AbsolutePath));
            }

            var ecmParentFolder = GetECMFolderInfo(parentFolder);
            var folder = CreateECMFolder(ecmParentFolder, name);

            return new Folder(folder);
        }

        private Agilent.ECMAPI.FolderInfo GetECMFolderInfo(UnifiedPath folderPath)
        {
            if (string.IsNullOrEmpty(folderPath.AbsolutePath))
            {
                // A FolderInfo without an ID stands for the root here, the same way
                // GetLowestExistingObject obtains the root ID.
                return new Agilent.ECMAPI.FolderInfo(_repo.Ecm);
            }
            else
            {
                try
                {
                    var pathID = _repo.Ecm.GetObjectIDFromPath(folderPath.AbsolutePath);
                    return new Agilent.ECMAPI.FolderInfo(_repo.Ecm) { ID = pathID };
                }
                catch (ECMException ex)
                {
                    throw new FolderNotFoundException(string.Format("Folder '{0}' not found", folderPath.AbsolutePath), ex);
                }
            }
        }

        private Agilent.ECMAPI.FolderInfo CreateECMFolder(Agilent.ECMAPI.FolderInfo parentFolderInfo, string name)
        {
            try
            {
                var create = _repo.Ecm.AddFolder(parentFolderInfo.ID, name);
                // The new folder is also appended to the parent's child collection, so later
                // lookups on the same FolderInfo include it.
                parentFolderInfo.GetFolderInfos(true).Add(create);
                return create;
            }
            catch (ECMException ex)
            {
                // 1 indicates that destination folder already exists
                // This can happen when user tries to redo creation which has been already redone
                if (ex.ECMCode == WellKnownECMErrorCodes.ECMDirectoryExist)
                {
                    // Returns the existing child with exactly that name; Single throws if none or
                    // more than one matches.
                    return parentFolderInfo.GetFolderInfos().Cast<Agilent.ECMAPI.FolderInfo>().Single(folder => folder.Name == name);
                }
                else if (ex.ECMCode == WellKnownECMErrorCodes.ECMMissingRequiredPrivilage)
                {
                    throw new ExternalStoragePermissionException(ex.ECMMessage, ex);
                }
                else
                {
                    throw new ExternalStorageException(ex);
                }
            }
        }

        private ECMObjectID GetLowestExistingObject(UnifiedPath folderPath, out string[] remainingParts)
        {
            if (string.IsNullOrEmpty(folderPath.AbsolutePath))
            {
                remainingParts = new string[0];
                return new Agilent.ECMAPI.FolderInfo(_repo.Ecm).ID;
            }

            ECMObjectID id = null;
            var currentFolderPath = folderPath;

            do
            {
                try
                {
                    id = _repo.Ecm.GetObjectIDFromPath(currentFolderPath.AbsolutePath);
                }
                catch (ECMException ex)
                {
                    // The invalid-path code means this level is missing, so the loop climbs to the
                    // parent; any other error aborts.
                    if (ex.ECMCode != WellKnownECMErrorCodes.ECMInvalidPathSpecified)
                    {
                        throw new ExternalStorageException(ex.ECMMessage, ex);
                    }
                }

                if (id == null)
                {
                    currentFolderPath = PathHelper.GetParentFolderPath(currentFolderPath);

                    // Reaching the empty path stops the climb at the root's ID, so the loop ends
                    // even when no segment exists.
                    if (string.IsNullOrEmpty(currentFolderPath.AbsolutePath))
                    {
                        id = new Agilent.ECMAPI.FolderInfo(_repo.Ecm).ID;
                    }
                }
            } while (id == null);

            var allParts = PathHelper.Split(folderPath);
            var existingParts = PathHelper.Split(currentFolderPath);

            // Drops as many leading segments as the existing path has: for A/B/C with only A
            // existing, the remainder is B, C.
            remainingParts = allParts.Skip(existingParts.Length).ToArray();

            return id;
        }
    }
}
