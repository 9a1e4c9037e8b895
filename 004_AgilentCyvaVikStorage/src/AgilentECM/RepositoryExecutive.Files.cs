/*
 * Carries out folder and file changes in the ECM store through the ECM API that _repo holds. Paths
 * are turned into ECM object ids: FindObject gives null for a path ECM does not know, so the
 * delete methods can answer false, while GetObjectID lets every ECM error through to Copy and
 * Move. New files, and the targets of Copy and Move, are placed by the id of their parent folder,
 * which GetECMFolderInfo supplies.
 */
using Agilent.ECMAPI;
using System.Linq;

namespace Agilent.CyvaVik.Storage.AgilentECM
{
    internal partial class RepositoryExecutive
    {
        public bool DeleteFolder(UnifiedPath path, bool recursive)
        {
            var id = FindObject(path);
            // A path that names a file rather than a folder also gives false, and nothing is
            // deleted.
            if (id == null || !_repo.Ecm.DoesFolderExist(id))
            {
                return false;
            }

            var folder = new Agilent.ECMAPI.FolderInfo(_repo.Ecm) { ID = id };
            // Without recursive, a folder holding any subfolder or file throws instead of
            // returning false; with recursive the emptiness check is skipped and the folder goes
            // straight to ECM's DeleteFolder.
            if (!recursive && (folder.GetFolderInfos().Count != 0 || folder.GetFileInfos().Count != 0))
            {
                throw new ExternalStorageException(string.Format("The folder is not empty: {0}", path.AbsolutePath));
            }

            _repo.Ecm.DeleteFolder(id);
            return true;
        }

        public FileInfo CreateEmptyFile(UnifiedPath parentFolder, string name)
        {
            if (!PathHelper.IsPathValid(parentFolder))
            {
                throw new ExternalStorageException(string.Format("Not valid path syntax: {0}", parentFolder.AbsolutePath));
            }

            var ecmFolder = GetECMFolderInfo(parentFolder);
            // The file is added under the parent's ECM id, and the id that ECM returns is wrapped
            // as the result.
            return new File(_repo.Ecm.AddFile(ecmFolder.ID, name));
        }

        public bool DeleteFile(UnifiedPath path)
        {
            var id = FindObject(path);
            if (id == null || !_repo.Ecm.DoesFileExist(id))
            {
                return false;
            }

            _repo.Ecm.DeleteFile(id);
            return true;
        }

        public void Copy(UnifiedPath sourcePath, UnifiedPath destinationPath)
        {
            var source = GetObjectID(sourcePath);
            // The destination is split into its parent folder, which must already exist in ECM,
            // and its last part, which becomes the new name; a destination of folder a, folder b,
            // name c.txt puts the copy into a/b as c.txt.
            _repo.Ecm.CopyObject(source, GetECMFolderInfo(PathHelper.GetParentFolderPath(destinationPath)).ID,
                PathHelper.Split(destinationPath).Last());
        }

        public void Move(UnifiedPath sourcePath, UnifiedPath destinationPath)
        {
            var source = GetObjectID(sourcePath);
            _repo.Ecm.MoveObject(source, GetECMFolderInfo(PathHelper.GetParentFolderPath(destinationPath)).ID,
                PathHelper.Split(destinationPath).Last());
        }

        /// <summary>
        /// Finds the folder or file of a path below the root; null when there is none.
        /// </summary>
        private ECMObjectID FindObject(UnifiedPath path)
        {
            try
            {
                return GetObjectID(path);
            }
            catch (ECMException ex)
            {
                // Only ECM's invalid-path error means the object is not there; any other ECM error
                // is rethrown unchanged.
                if (ex.ECMCode == WellKnownECMErrorCodes.ECMInvalidPathSpecified)
                {
                    return null;
                }
                throw;
            }
        }

        private ECMObjectID GetObjectID(UnifiedPath path)
        {
            // An empty or malformed path throws ExternalStorageException, which FindObject does
            // not catch, so DeleteFile and DeleteFolder throw for it rather than return false.
            if (string.IsNullOrEmpty(path.AbsolutePath) || !PathHelper.IsPathValid(path))
            {
                throw new ExternalStorageException(string.Format("Not valid path syntax: {0}", path.AbsolutePath));
            }

            return _repo.Ecm.GetObjectIDFromPath(path.AbsolutePath);
        }
    }
}
