/*
 * Carries out folder and file changes for the AFS repository: each method checks its paths with
 * AssertPathValid and then hands the absolute path to the shared FileSystemOperations.
 */
using Agilent.CyvaVik.Storage.Local;

namespace Agilent.CyvaVik.Storage.AFS
{
    internal partial class RepositoryExecutive
    {
        public bool DeleteFolder(UnifiedPath path, bool recursive)
        {
            AssertPathValid(path);
            return FileSystemOperations.DeleteFolder(path.AbsolutePath, recursive);
        }

        public FileInfo CreateEmptyFile(UnifiedPath parentFolder, string name)
        {
            AssertPathValid(parentFolder);

            var filePath = PathHelper.Append(parentFolder, name);
            // The combined path is checked as well as the parent, so the name itself passes the
            // same check before anything is created.
            AssertPathValid(filePath);

            // FileSystemOperations creates the file with FileMode.CreateNew, so an existing file
            // makes this throw instead of being overwritten.
            return new AfsFile(FileSystemOperations.CreateEmptyFile(filePath.AbsolutePath));
        }

        public bool DeleteFile(UnifiedPath path)
        {
            AssertPathValid(path);
            return FileSystemOperations.DeleteFile(path.AbsolutePath);
        }

        public void Copy(UnifiedPath sourcePath, UnifiedPath destinationPath)
        {
            AssertPathValid(sourcePath);
            // Both paths are checked before anything is copied, so a refused destination leaves
            // the file system untouched.
            AssertPathValid(destinationPath);
            FileSystemOperations.Copy(sourcePath.AbsolutePath, destinationPath.AbsolutePath);
        }

        public void Move(UnifiedPath sourcePath, UnifiedPath destinationPath)
        {
            AssertPathValid(sourcePath);
            AssertPathValid(destinationPath);
            FileSystemOperations.Move(sourcePath.AbsolutePath, destinationPath.AbsolutePath);
        }
    }
}
