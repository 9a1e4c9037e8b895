/*
 * Declares the read-only queries of a storage: its root, a folder or file by path, a folder's
 * children and parent, and whether a path exists as a file or folder.
 */
namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Reads folders and files of a storage.
    /// </summary>
    public interface IRepositoryBrowser
    {
        FolderInfo GetRootFolder();

        FolderInfo GetFolderInfo(UnifiedPath folderPath);

        FolderInfo[] GetFolders(UnifiedPath folderPath);

        FileInfo GetFileInfo(UnifiedPath filePath);

        FileInfo[] GetFiles(UnifiedPath folderPath);

        FolderInfo GetParentFolder(UnifiedPath fileOrFolderPath);

        bool DoesPathExist(UnifiedPath path);

        bool IsFile(UnifiedPath path);

        bool IsFolder(UnifiedPath path);
    }
}
