using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace Agilent.CyvaVik.Storage.LocalFs {

  /// <summary>
  /// Provides helper functionality to work with Windows file system paths
  /// </summary>
  public static class PathHelper {
    private static readonly Regex PathValidator = new Regex(
      @"^([a-zA-Z]):(\\[^<>:""/\\|?*]+)*\\?$",
      RegexOptions.Compiled);

    /// <summary>
    /// Calculates path to parent folder
    /// </summary>
    /// <param name="path">Specifies any file system path</param>
    public static UnifiedPath GetParentFolderPath(UnifiedPath path) {
      AssertPathType(path);
      return new UnifiedPath(LocalFsRepository.StorageType, Path.GetDirectoryName(path.AbsolutePath));
    }

    /// <summary>
    /// Checks if provided path has valid syntax
    /// </summary>
    public static bool IsPathValid(UnifiedPath path) {
      AssertPathType(path);

      if (string.IsNullOrEmpty(path.AbsolutePath)) {
        return true;
      }

      return PathValidator.IsMatch(path.AbsolutePath);
    }

    /// <summary>
    /// Returns the name of the file or folder denoted by the specified path
    /// </summary>
    public static string GetFileName(UnifiedPath path) {
      AssertPathType(path);
      return Path.GetFileName(path.AbsolutePath);
    }

    /// <summary>
    /// Returns the name of the parent folder denoted by the specified path
    /// </summary>
    public static string GetParentFolderName(UnifiedPath path) {
      var parent = GetParentFolderPath(path);
      return Split(parent).LastOrDefault() ?? string.Empty;
    }

    /// <summary>
    /// Transforms path into an array containing path elements (folder names)
    /// </summary>
    public static string[] Split(UnifiedPath path) {
      AssertPathType(path);

      if (string.IsNullOrEmpty(path.AbsolutePath)) {
        return new string[0];
      }

      return path.AbsolutePath.Split(new[] { '/', '\\', ':' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Provides Path created using specified elements
    /// </summary>
    /// <param name="elements">Specifies the name of the disk drive followed by the parent folders, followed by the file or folder name</param>
    public static UnifiedPath Combine(System.Collections.Generic.IEnumerable<string> elements) {
      if (elements.Count() == 0) {
        return new UnifiedPath(LocalFsRepository.StorageType, string.Empty);
      }
      else {
        string concatenatedPath = elements.First() + @":\" + string.Join(@"\", elements.Skip(1).ToArray());
        return new UnifiedPath(LocalFsRepository.StorageType, concatenatedPath);
      }
    }

    /// <summary>
    /// Creates new path by appending the specified sequence of elements (folder names)
    /// </summary>
    public static UnifiedPath Append(UnifiedPath path, params string[] elements) {
      AssertPathType(path);

      if (string.IsNullOrEmpty(path.AbsolutePath)) {
        return Combine(elements);
      }

      string concatenatedPath = string.Join(@"\", elements.ToArray());
      return new UnifiedPath(LocalFsRepository.StorageType, Path.Combine(path.AbsolutePath, concatenatedPath));
    }

    /// <summary>
    /// Determines whether provided path is direct or indirect subpath of another path
    /// </summary>
    public static bool IsSubpathOf(UnifiedPath path, UnifiedPath subpath) {
      string[] pathParts = Split(path);
      string[] subpathParts = Split(subpath);
      if (subpathParts.Length <= pathParts.Length) {
        return false;
      }
      for (int i = 0; i < pathParts.Length; ++i) {
        if (!AreNamesEqual(pathParts[i], subpathParts[i])) {
          return false;
        }
      }

      return true;
    }

    internal static void AssertPathType(UnifiedPath path) {
      if (path.StorageType != LocalFsRepository.StorageType) {
        throw new InvalidPathException("Invalid path type. Desired path type is " + LocalFsRepository.StorageType.ToString());
      }
    }

    internal static bool AreNamesEqual(string name1, string name2) {
      return string.Compare(name1, name2, true) == 0;
    }
  }
}
