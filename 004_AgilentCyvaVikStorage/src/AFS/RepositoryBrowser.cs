/*
 * Answers read-only browsing queries for an AFS repository rooted at the repository's RootPath.
 * Public folder methods first run AssertPathValid. It requires an AFS-typed path that exists on
 * disk and is either the root or lies below it, so browsing stays inside the configured root. The
 * root is returned as a RootFolder carrying the Root attribute, and every other folder as a plain
 * Folder.
 */
using System;
using System.IO;
using System.Linq;
using Agilent.CyvaVik.Storage.Local;

namespace Agilent.CyvaVik.Storage.AFS
{
    /// <summary>
    /// All repository explorer functions live here. The instance of this class is
    /// exposed with AfsRepository.Browser property.
    /// </summary>
    internal partial class RepositoryBrowser : IRepositoryBrowser
    {
        private readonly AfsRepository _repo;

        public RepositoryBrowser(AfsRepository repo)
        {
            _repo = repo;
        }

        public FolderInfo GetRootFolder()
        {
            return new RootFolder(new DirectoryInfo(_repo.RootPath));
        }

        public FolderInfo GetFolderInfo(UnifiedPath folderPath)
        {
            AssertPathValid(folderPath);

            // The root is recognised only by case-insensitive string equality, so a path that
            // differs in form, such as one with a trailing separator, becomes a plain Folder.
            if (folderPath.AbsolutePath.Equals(_repo.RootPath, StringComparison.InvariantCultureIgnoreCase))
            {
                return GetRootFolder();
            }
            
            return new Folder ( new DirectoryInfo ( folderPath.AbsolutePath ) );
        }

        public FolderInfo[] GetFolders ( UnifiedPath folderPath )
        {
            AssertPathValid(folderPath);

            // Each child is rebuilt from the caller's parent path plus the directory's name, so
            // returned paths keep the caller's form of the parent.
            return ConvertFolders(folderPath, Directory.GetDirectories(folderPath.AbsolutePath));
        }

        public FolderInfo GetParentFolder(UnifiedPath fileOrFolderPath)
        {
            AssertPathValid(fileOrFolderPath);

            // For the root itself, e.g. C:\Repo, the textual parent is C:, which is not below the
            // root, so DoesPathExist fails and FolderNotFoundException is thrown.
            var parentPath = PathHelper.GetParentFolderPath(fileOrFolderPath);
            if (!DoesPathExist(parentPath))
            {
                throw new FolderNotFoundException(string.Format("Could not find parent folder: \"{0}\".", parentPath.AbsolutePath));
            }

            return GetFolderInfo ( parentPath );
        }

        public bool DoesPathExist(UnifiedPath path)
        {
            // E.g. with root C:\Repo, the path C:\Repo\..\Other may exist on disk but is rejected,
            // since IsSubpathOf refuses the .. component.
            return Directory.Exists(path.AbsolutePath)
                // Should not return true if the path does not point to a subdirectory of configured root.
                && (RootPath.AbsolutePath.Equals(path.AbsolutePath, StringComparison.InvariantCultureIgnoreCase) ||
                    PathHelper.IsSubpathOf ( RootPath, path ));
        }

        public bool IsFile(UnifiedPath path)
        {
            return File.Exists(path.AbsolutePath);
        }
        
        public bool IsFolder(UnifiedPath path)
        {
            return Directory.Exists(path.AbsolutePath);
        }

        public void CheckPathValidForProjects(UnifiedPath path)
        {
            PathHelper.AssertPathType(path);

            if (!PathHelper.IsPathValid(path))
            throw new ExternalStorageException(string.Format("The format of the path is not valid: {0}", path.AbsolutePath));

            // Unlike AssertPathValid, the root itself fails here because IsSubpathOf needs at
            // least one extra component, and the path need not exist.
            if (!PathHelper.IsSubpathOf(RootPath, path))
                throw new InvalidPathException(string.Format("Invalid path: \"{0}\"", path.AbsolutePath));
        }

        private void AssertPathValid(UnifiedPath folderPath)
        {
            PathHelper.AssertPathType ( folderPath );

            if (!DoesPathExist(folderPath))
            {
                throw new FolderNotFoundException(string.Format("Could not find folder: \"{0}\".", folderPath.AbsolutePath));
            }
       
            if ( !RootPath.AbsolutePath.Equals(folderPath.AbsolutePath, StringComparison.InvariantCultureIgnoreCase)
                && !PathHelper.IsSubpathOf ( RootPath, folderPath ) )
                throw new InvalidPathException ( string.Format ( "Invalid path: \"{0}\"", folderPath.AbsolutePath ) );
        }

        private static FolderInfo[] ConvertFolders(UnifiedPath parentPath, System.Collections.Generic.IEnumerable<string> directoryNames)
        {
            return directoryNames.Select(d => new Folder(new DirectoryInfo(PathHelper.Append(parentPath, Path.GetFileName(d)).AbsolutePath))).ToArray();
        }

        private UnifiedPath RootPath
        {
            get { return new UnifiedPath(AfsRepository.StorageType, _repo.RootPath); }
        }

    }
}
