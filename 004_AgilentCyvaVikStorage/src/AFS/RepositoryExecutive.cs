/*
 * Creates folders in an AFS repository and returns each one as a Folder. Every target first passes
 * AssertPathValid, which needs a well-formed AFS path equal to the root or below it. The folder
 * need not exist yet, so Directory.CreateDirectory can add missing levels.
 */
using System.IO;
using Agilent.CyvaVik.Storage.Local;
using File = System.IO.File;

namespace Agilent.CyvaVik.Storage.AFS
{
    /// <summary>
    /// All repository execution functions (like file Checkin, or Checkout, or open/save Dialogs, ...) live here.
    /// The instance of this class is exposed with AfsRepository.Executive property.
    /// </summary>
    internal partial class RepositoryExecutive : IRepositoryExecutive
    {
        private readonly AfsRepository _repo;

        public RepositoryExecutive(AfsRepository repo)
        {
            _repo = repo;
        }

        public FolderInfo CreateFolder(UnifiedPath folderPath)
        {
            AssertPathValid(folderPath);

            var info = Directory.CreateDirectory(folderPath.AbsolutePath);
            return new Folder(info);
        }

        public FolderInfo CreateFolder(UnifiedPath parentFolder, string name)
        {
            AssertPathValid(parentFolder);

            var folderPath = PathHelper.Append(parentFolder, name);
            // The combined path is checked again, because name may hold separators or .. parts
            // that would lead outside the root.
            AssertPathValid(folderPath);

            var info = Directory.CreateDirectory(folderPath.AbsolutePath);
            return new Folder(info);
        }

        private void AssertPathValid(UnifiedPath folderPath)
        {
            PathHelper.AssertPathType(folderPath);
            // && binds tighter than ||, so a malformed path always fails. A well-formed one must
            // equal the root exactly, case-sensitive, or lie under it.
            if (!PathHelper.IsPathValid(folderPath)
                || folderPath.AbsolutePath != _repo.RootPath
                && !PathHelper.IsSubpathOf(new UnifiedPath(AfsRepository.StorageType, _repo.RootPath), folderPath))
            {
                throw new InvalidPathException ( string.Format ( "Invalid path: {0}", folderPath.AbsolutePath ) );
            }
        }

    }
}
