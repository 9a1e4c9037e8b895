namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Creates, deletes, copies and moves folders and files of a storage.
    /// </summary>
    public interface IRepositoryExecutive
    {
        FolderInfo CreateFolder(UnifiedPath folderPath);

        FolderInfo CreateFolder(UnifiedPath parentFolder, string name);

        bool DeleteFolder(UnifiedPath path, bool recursive);

        FileInfo CreateEmptyFile(UnifiedPath parentFolder, string name);

        bool DeleteFile(UnifiedPath path);

        void Copy(UnifiedPath sourcePath, UnifiedPath destinationPath);

        void Move(UnifiedPath sourcePath, UnifiedPath destinationPath);
    }
}
