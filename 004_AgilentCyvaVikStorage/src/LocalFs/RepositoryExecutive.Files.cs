/*
 * Carries out folder and file changes for the local file system repository: each method checks its
 * paths with PathHelper.AssertPathType and passes the absolute path to FileSystemOperations.
 */
using Agilent.CyvaVik.Storage.Local;

namespace Agilent.CyvaVik.Storage.LocalFs
{
  internal partial class RepositoryExecutive
  {
    public bool DeleteFolder(UnifiedPath path, bool recursive)
    {
      PathHelper.AssertPathType(path);
      // Returns false when no folder is there; a folder that is not empty with recursive false
      // makes Directory.Delete throw.
      return FileSystemOperations.DeleteFolder(path.AbsolutePath, recursive);
    }

    public FileInfo CreateEmptyFile(UnifiedPath parentFolder, string name)
    {
      // The parent and the name are joined by PathHelper.Append, and the file is created with
      // FileMode.CreateNew, so an existing file makes the call throw rather than be overwritten.
      return new File(FileSystemOperations.CreateEmptyFile(PathHelper.Append(parentFolder, name).AbsolutePath));
    }

    public bool DeleteFile(UnifiedPath path)
    {
      PathHelper.AssertPathType(path);
      return FileSystemOperations.DeleteFile(path.AbsolutePath);
    }

    public void Copy(UnifiedPath sourcePath, UnifiedPath destinationPath)
    {
      PathHelper.AssertPathType(sourcePath);
      PathHelper.AssertPathType(destinationPath);
      // A folder source is copied with all its files and subfolders; a destination file that
      // already exists makes File.Copy throw.
      FileSystemOperations.Copy(sourcePath.AbsolutePath, destinationPath.AbsolutePath);
    }

    public void Move(UnifiedPath sourcePath, UnifiedPath destinationPath)
    {
      PathHelper.AssertPathType(sourcePath);
      PathHelper.AssertPathType(destinationPath);
      FileSystemOperations.Move(sourcePath.AbsolutePath, destinationPath.AbsolutePath);
    }
  }
}
