using System.Linq;
using System.IO;

namespace Agilent.CyvaVik.Storage.NetworkShare {

  public class RepositoryBrowser : IRepositoryBrowser
  {
    /// <summary>
    /// Retrieves virtual root folder
    /// </summary>
    public FolderInfo GetRootFolder() {
      return new RootFolder();
    }

    /// <summary>
    /// Retrieves folder information for any path
    /// </summary>
    public FolderInfo GetFolderInfo(UnifiedPath folderPath) {
      //like on operating systems an empty path is interpreted as virtual root level
      PathHelper.AssertPathType(folderPath);

      if (string.IsNullOrEmpty(folderPath.AbsolutePath)) {
        return GetRootFolder();
      }

      try {
        return new Folder(new DirectoryInfo(folderPath.AbsolutePath));
      }
      catch (DirectoryNotFoundException ex) {
        throw new FolderNotFoundException(ex.Message, ex);
      }
    }

    /// <summary>
    /// Retrieves child folders of the folder with specified path
    /// </summary>
    public FolderInfo[] GetFolders(UnifiedPath folderPath) {
      PathHelper.AssertPathType(folderPath);

      //the hosts of the network and the shares of a host are not listed by the file system:
      //the path of a share is typed in
      if (PathHelper.Split(folderPath).Length < 2) {
        return new FolderInfo[0];
      }

      try {
        DirectoryInfo dir = new DirectoryInfo(folderPath.AbsolutePath);
        return ConvertFolders(dir.GetDirectories());
      }
      catch (DirectoryNotFoundException ex) {
        throw new FolderNotFoundException(ex.Message, ex);
      }
    }

    /// <summary>
    /// Retrieves all info about file for any file
    /// </summary>
    public FileInfo GetFileInfo(UnifiedPath filePath) {
      PathHelper.AssertPathType(filePath);
      try {
        return new File(new System.IO.FileInfo(filePath.AbsolutePath));
      }
      catch (System.IO.FileNotFoundException ex) {
        throw new FileNotFoundException(ex.Message, ex);
      }
    }

    /// <summary>
    /// Retrieves files in specified folder
    /// </summary>
    public FileInfo[] GetFiles(UnifiedPath folderPath) {
      PathHelper.AssertPathType(folderPath);

      //no files at the virtual root and on the host level
      if (PathHelper.Split(folderPath).Length < 2) {
        return new FileInfo[0];
      }

      try {
        DirectoryInfo dir = new DirectoryInfo(folderPath.AbsolutePath);
        return ConvertFiles(dir.GetFiles());
      }
      catch (DirectoryNotFoundException ex) {
        throw new FolderNotFoundException(ex.Message, ex);
      }
    }

    /// <summary>
    /// Retrieves the parent folder of the folder or file with specified path
    /// </summary>
    public FolderInfo GetParentFolder(UnifiedPath fileOrFolderPath) {
      return GetFolderInfo(PathHelper.GetParentFolderPath(fileOrFolderPath));
    }

    public bool DoesPathExist(UnifiedPath path) {
      return IsFile(path) || IsFolder(path);
    }

    public bool IsFile(UnifiedPath path) {
      PathHelper.AssertPathType(path);
      return System.IO.File.Exists(path.AbsolutePath);
    }

    public bool IsFolder(UnifiedPath path) {
      PathHelper.AssertPathType(path);
      return Directory.Exists(path.AbsolutePath);
    }

    public void CheckPathValidForProjects(UnifiedPath path)
    {
      PathHelper.AssertPathType(path);

      if (string.IsNullOrEmpty(path.AbsolutePath))
      {
        throw new ExternalStorageException(Storage.Properties.Resources.ErrorEmptyPath);
      }

      //check path format
      if (!PathHelper.IsPathValid(path))
      {
        throw new ExternalStorageException(string.Format("The format of the path is not valid: {0}", path.AbsolutePath));
      }

      //a project lies in a share of a host, not on the host itself
      string[] parts = PathHelper.Split(path);
      if (parts.Length < 2)
      {
        throw new ExternalStorageException(Storage.Properties.Resources.Error_InvalidLocation);
      }

      //validate the share
      string share = PathHelper.Combine(parts.Take(2)).AbsolutePath;
      if (!Directory.Exists(share))
      {
        throw new ExternalStorageException(string.Format("The network share is not reachable: {0}", share));
      }
    }

    private static Folder[] ConvertFolders(System.Collections.Generic.IEnumerable<DirectoryInfo> dirs) {
      return dirs.Select(d => new Folder(d)).ToArray();
    }

    private static File[] ConvertFiles(System.Collections.Generic.IEnumerable<System.IO.FileInfo> files) {
      return files.Select(d => new File(d)).ToArray();
    }
  }
}
