using System.Linq;
using System.IO;

namespace Agilent.CyvaVik.Storage.LocalFs {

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

      //like on operating systems an empty path is interpreted as virtual root level
      if (string.IsNullOrEmpty(folderPath.AbsolutePath))
      {
         return ConvertFolders(DriveInfo.GetDrives().Select(d => d.RootDirectory));
      }

      try
      {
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

      if (string.IsNullOrEmpty(folderPath.AbsolutePath)) {
        //long operation: for n in number of folders: n level-1 * n level-2 * n level-3 * ...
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
      
      //validate pathRoot
      string pathRoot = System.IO.Path.GetPathRoot(path.AbsolutePath);
      var drive = DriveInfo.GetDrives().FirstOrDefault(driveInfo => driveInfo.RootDirectory.Name.ToUpper() == pathRoot.ToUpper());

      if (drive == null)
      {
        throw new ExternalStorageException(string.Format(Storage.Properties.Resources.MissingDrive, pathRoot));
      }
      if (drive.DriveType == DriveType.Unknown 
        || drive.DriveType == DriveType.NoRootDirectory 
        || drive.DriveType == DriveType.CDRom)
      {
        throw new ExternalStorageException(string.Format(Storage.Properties.Resources.WrongDriveType, pathRoot));
      }
      if (!drive.IsReady)
      {
        throw new ExternalStorageException(string.Format(Storage.Properties.Resources.DriveNotReady, pathRoot));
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
