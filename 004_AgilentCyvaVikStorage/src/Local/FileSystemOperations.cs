using System.IO;

namespace Agilent.CyvaVik.Storage.Local
{
  /// <summary>
  /// Folder and file operations that the repositories over a Windows file system share;
  /// each takes absolute paths that the repository's PathHelper has built and checked.
  /// </summary>
  internal static class FileSystemOperations
  {
    /// <summary>
    /// Deletes a folder; returns false when there is none
    /// </summary>
    public static bool DeleteFolder(string path, bool recursive)
    {
      if (!Directory.Exists(path))
      {
        return false;
      }
      Directory.Delete(path, recursive);
      return true;
    }

    /// <summary>
    /// Creates an empty file; fails when the file already exists
    /// </summary>
    public static System.IO.FileInfo CreateEmptyFile(string path)
    {
      using (new FileStream(path, FileMode.CreateNew))
      {
      }
      return new System.IO.FileInfo(path);
    }

    /// <summary>
    /// Deletes a file; returns false when there is none
    /// </summary>
    public static bool DeleteFile(string path)
    {
      if (!System.IO.File.Exists(path))
      {
        return false;
      }
      System.IO.File.Delete(path);
      return true;
    }

    /// <summary>
    /// Copies a file, or a folder with all its content, to the destination path
    /// </summary>
    public static void Copy(string sourcePath, string destinationPath)
    {
      if (System.IO.File.Exists(sourcePath))
      {
        System.IO.File.Copy(sourcePath, destinationPath);
        return;
      }

      var source = new DirectoryInfo(sourcePath);
      if (!source.Exists)
      {
        throw new FolderNotFoundException(string.Format("Could not find folder: \"{0}\".", sourcePath));
      }
      Directory.CreateDirectory(destinationPath);
      foreach (var file in source.GetFiles())
      {
        file.CopyTo(Path.Combine(destinationPath, file.Name));
      }
      foreach (var dir in source.GetDirectories())
      {
        Copy(dir.FullName, Path.Combine(destinationPath, dir.Name));
      }
    }

    /// <summary>
    /// Moves a file or a folder to the destination path
    /// </summary>
    public static void Move(string sourcePath, string destinationPath)
    {
      if (System.IO.File.Exists(sourcePath))
      {
        System.IO.File.Move(sourcePath, destinationPath);
      }
      else
      {
        Directory.Move(sourcePath, destinationPath);
      }
    }
  }
}
