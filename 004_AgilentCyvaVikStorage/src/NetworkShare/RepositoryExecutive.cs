/*
 * Creates folders on network shares and changes their content. Each method checks the path type
 * with PathHelper and works on the absolute path: folders are made directly with System.IO, while
 * deletes, copies and moves go through the shared FileSystemOperations.
 */
using System.IO;
using Agilent.CyvaVik.Storage.Local;

namespace Agilent.CyvaVik.Storage.NetworkShare
{
  /// <summary>
  /// Provides functionality to create folders in network shares and manage their content
  /// </summary>
  internal class RepositoryExecutive : IRepositoryExecutive
  {
    #region IRepositoryExecutive Members

    public FolderInfo CreateFolder(UnifiedPath folderPath)
    {
      PathHelper.AssertPathType(folderPath);

      //also creates all missing intermediate folders

      DirectoryInfo dirInfo = Directory.CreateDirectory(folderPath.AbsolutePath);
      // Directory.CreateDirectory also returns a folder that already exists, so creating an
      // existing folder is not an error.
      return new Folder(dirInfo);
    }

    public FolderInfo CreateFolder(UnifiedPath parentFolder, string name)
    {
      //parent-folder may not exist
      return CreateFolder(PathHelper.Append(parentFolder, name));
    }

    public bool DeleteFolder(UnifiedPath path, bool recursive)
    {
      PathHelper.AssertPathType(path);
      return FileSystemOperations.DeleteFolder(path.AbsolutePath, recursive);
    }

    public FileInfo CreateEmptyFile(UnifiedPath parentFolder, string name)
    {
      // FileMode.CreateNew makes this throw when the file exists; the parent folder is not created
      // here, so a missing parent makes it throw too.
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
      // A folder source is copied with all its content; copying onto an existing file throws,
      // because File.Copy is not told to overwrite.
      FileSystemOperations.Copy(sourcePath.AbsolutePath, destinationPath.AbsolutePath);
    }

    public void Move(UnifiedPath sourcePath, UnifiedPath destinationPath)
    {
      PathHelper.AssertPathType(sourcePath);
      PathHelper.AssertPathType(destinationPath);
      // Any source that is not an existing file is moved as a folder, so a missing source surfaces
      // as the exception from Directory.Move.
      FileSystemOperations.Move(sourcePath.AbsolutePath, destinationPath.AbsolutePath);
    }

    #endregion
  }
}
