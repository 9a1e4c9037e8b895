using System.IO;

namespace Agilent.CyvaVik.Storage.LocalFs
{
  /// <summary>
  /// Provides functionality to create folders and manage their content
  /// </summary>
  internal partial class RepositoryExecutive : IRepositoryExecutive
  {
    #region IRepositoryExecutive Members

    public FolderInfo CreateFolder(UnifiedPath folderPath)
    {
      PathHelper.AssertPathType(folderPath);

      //also creates all missing intermediate folders

      DirectoryInfo dirInfo = Directory.CreateDirectory(folderPath.AbsolutePath);
      return new Folder(dirInfo);
    }

    public FolderInfo CreateFolder(UnifiedPath parentFolder, string name)
    {
      //parent-folder may not exist
      return CreateFolder(PathHelper.Append(parentFolder, name));
    }

    #endregion
  }
}
