/*
 * Answers read-only queries about the ECM tree for EcmRepository, reaching the server through its
 * Ecm property. An empty absolute path stands for a synthetic root whose children are the server's
 * top-level folders. Files are looked up only in folders exactly four segments deep. Folder
 * lookups by path go through GetEcmFolderInfo, so missing paths and privilege errors become
 * storage exceptions.
 */
using System.IO;
using Agilent.ECMAPI;
using Agilent.CyvaVik.Storage.Properties;
using System.Linq;
using FileInfo = Agilent.CyvaVik.Storage.FileInfo;

namespace Agilent.CyvaVik.Storage.AgilentECM
{
    /// <summary>
    /// Holds no state other than the owning repository, so every query is answered by the server at
    /// call time.
    /// </summary>
    internal class RepositoryBrowser : IRepositoryBrowser
    {
        private readonly EcmRepository _repo;

        public RepositoryBrowser(EcmRepository repo)
        {
            _repo = repo;
        }

        public FolderInfo GetRootFolder()
        {
            return new RootFolder();
        }

        public FolderInfo GetFolderInfo(UnifiedPath folderPath)
        {
            PathHelper.AssertPathType(folderPath);

            // The empty path is the root, which has no ECM object behind it.
            if (string.IsNullOrEmpty(folderPath.AbsolutePath))
            {
                return new RootFolder();
            }
            else
            {
                return new Folder(GetEcmFolderInfo(folderPath));
            }
        }

        public FolderInfo[] GetFolders(UnifiedPath folderPath)
        {
            PathHelper.AssertPathType(folderPath);

            // if no folderPath passed, return all root folders
            if (string.IsNullOrEmpty(folderPath.AbsolutePath))
            {
                // The root's children are the server's top-level folders, fetched from Ecm
                // directly rather than through a folder ID.
                return ConvertFolders(_repo.Ecm.GetFolderInfos());
            }
            else
            {
                return ConvertFolders(GetEcmFolderInfo(folderPath).GetFolderInfos());
            }
        }

        public FileInfo GetFileInfo(UnifiedPath filePath)
        {
            // Files exist only at the fifth segment. For segments A, B, C, D, report, the first
            // four name the folder, and report is matched against each file's OriginalName with
            // PathHelper.AreNamesEqual.
            if (_repo.Split(filePath).Length != 5)
            {
                throw new FileNotFoundException("This is not a correct path to the file");
            }

            var parentFolderPath = _repo.Combine(_repo.Split(filePath).Take(4));
            var fileName = _repo.Split(filePath)[4];
            Agilent.ECMAPI.FolderInfo folderInfo;

            try
            {
                folderInfo = GetEcmFolderInfo(parentFolderPath);
            }
            catch (FolderNotFoundException exception)
            {
                // A missing parent folder is reported as a missing file.
                throw new FileNotFoundException(exception.Message, exception);
            }

            var files = folderInfo.GetFileInfos().Cast<Agilent.ECMAPI.FileInfo>();
            var file = files.FirstOrDefault(f => PathHelper.AreNamesEqual(f.OriginalName, fileName));
            if (file == null)
            {
                throw new FileNotFoundException();
            }

            return new File(file);
        }

        public FileInfo[] GetFiles(UnifiedPath folderPath)
        {
            // Only four-segment paths can hold files; any other depth, the root included, returns
            // an empty array without calling the server.
            if (_repo.Split(folderPath).Length != 4)
            {
                return new FileInfo[0];
            }

            var ecmFolder = GetEcmFolderInfo(folderPath);
            var ecmFiles = ecmFolder.GetFileInfos();

            return ConvertFiles(ecmFiles);
        }

        public FolderInfo GetParentFolder(UnifiedPath fileOrFolderPath)
        {
            if (string.IsNullOrEmpty(fileOrFolderPath.AbsolutePath))
            {
                // The root has no parent.
                return null;
            }

            var parentFolderPath = _repo.GetParentFolderPath(fileOrFolderPath);
            if (string.IsNullOrEmpty(parentFolderPath.AbsolutePath))
            {
                // A top-level item's parent is the synthetic root.
                return GetRootFolder();
            }

            var ecmFolder = GetEcmFolderInfo(parentFolderPath);

            return new Folder(ecmFolder);
        }

        public bool DoesPathExist(UnifiedPath path)
        {
            PathHelper.AssertPathType(path);

            try
            {
                // support root path
                if (string.IsNullOrEmpty(path.AbsolutePath))
                {
                    return true;
                }

                // get object id from path
                var id = _repo.Ecm.GetObjectIDFromPath(path.AbsolutePath);
                // Any ECMException, such as a path that cannot be resolved, counts as "does not
                // exist".
                return id != null && !string.IsNullOrEmpty(id.StringValue);
            }
            catch (ECMException)
            {
                return false;
            }
        }

        public bool IsFile(UnifiedPath path)
        {
            PathHelper.AssertPathType(path);

            try
            {
                // support root path
                if (string.IsNullOrEmpty(path.AbsolutePath))
                {
                    // The root is a folder, never a file.
                    return false;
                }

                // get object id from path
                var id = _repo.Ecm.GetObjectIDFromPath(path.AbsolutePath);

                return _repo.Ecm.DoesFileExist(id);
            }
            catch (ECMException)
            {
                return false;
            }
        }

        public bool IsFolder(UnifiedPath path)
        {
            PathHelper.AssertPathType(path);

            try
            {
                // support root path
                if (string.IsNullOrEmpty(path.AbsolutePath))
                {
                    return true;
                }

                // get object id from path
                var id = _repo.Ecm.GetObjectIDFromPath(path.AbsolutePath);

                return _repo.Ecm.DoesFolderExist(id);
            }
            catch (ECMException)
            {
                return false;
            }
        }

        public void CheckPathValidForProjects(UnifiedPath path)
        {
            var parts = PathHelper.Split(path);
            // Projects may sit one to three segments deep; the root and deeper paths are rejected.
            if (parts.Length == 0 || parts.Length > 3)
                throw new ExternalStorageException(string.Format(Resources.Error_InvalidLocation));
        }

        /// <summary>
        /// All other methods should use this private GetEcmFolderInfo(string) method to
        /// retrieve any FolderInfo objects needed from the .Ecm.GetFolderInfos??() 
        /// methods because it handles throwing the correct exceptions based on the
        /// returned ECM error when a non-existing folder path is passed in.
        /// </summary>
        internal Agilent.ECMAPI.FolderInfo GetEcmFolderInfo(UnifiedPath path)
        {
            PathHelper.AssertPathType(path);

            try
            {
                // Only the ID is resolved, and the returned FolderInfo is built from that ID
                // alone.
                var pathID = _repo.Ecm.GetObjectIDFromPath(path.AbsolutePath);
                if ((pathID != null) && (!string.IsNullOrEmpty(pathID.StringValue)))
                {
                    return new Agilent.ECMAPI.FolderInfo(_repo.Ecm) { ID = pathID };
                }
                throw new FolderNotFoundException(string.Format("Could not find folder: \"{0}\".", path.AbsolutePath));
            }
            catch (ECMException ex)
            {
                // A missing privilege is kept distinct so callers see a permission error; every
                // other ECM failure reads as a missing folder.
                if (ex.ECMCode == WellKnownECMErrorCodes.ECMMissingRequiredPrivilage)
                {
                    throw new ExternalStoragePermissionException(ex.ECMMessage, ex);
                }
                throw new FolderNotFoundException(string.Format("Could not find folder: \"{0}\".", path.AbsolutePath), ex);
            }
        }

        static private Folder[] ConvertFolders(FolderInfos ecmFolders)
        {
            // Wraps each ECM folder in a storage Folder, keeping the server's order.
            return ecmFolders.Cast<Agilent.ECMAPI.FolderInfo>().Select(f => new Folder(f)).ToArray();
        }

        static private File[] ConvertFiles(FileInfos ecmFiles)
        {
            return ecmFiles.Cast<Agilent.ECMAPI.FileInfo>().Select(f => new File(f)).ToArray();
        }
    }
}
