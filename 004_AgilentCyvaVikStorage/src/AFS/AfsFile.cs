/*
 * Builds the storage model's FileInfo for an AFS file from a System.IO.FileInfo: its name, its AFS
 * path, its times, its length and the three attributes that the model knows.
 */
namespace Agilent.CyvaVik.Storage.AFS
{
    /// <summary>
    /// Represents a file in an AFS file system.
    /// </summary>
    /// <seealso cref="AfsRepository"/>
    internal class AfsFile : FileInfo
    {
        public AfsFile(System.IO.FileInfo fileInfo)
        {
            Name = fileInfo.Name;
            StorageType = AfsRepository.StorageType;
            Path = new UnifiedPath(AfsRepository.StorageType, fileInfo.FullName);
            CreationTime = fileInfo.CreationTime;
            LastWriteTime = fileInfo.LastWriteTime;
            // System.IO reports the length as a long that is not negative for an existing file, so
            // the cast to ulong keeps its value.
            Length = (ulong)fileInfo.Length;

            // Each System.IO flag is tested on its own and ORed in, so a hidden, read-only file
            // gets both flags; System.IO attributes other than these three, such as Archive, are
            // not carried over.
            if ((fileInfo.Attributes & System.IO.FileAttributes.Hidden) != 0)
            {
                Attributes |= Storage.FileAttributes.Hidden;
            }
            if ((fileInfo.Attributes & System.IO.FileAttributes.ReadOnly) != 0)
            {
                Attributes |= Storage.FileAttributes.ReadOnly;
            }
            if ((fileInfo.Attributes & System.IO.FileAttributes.System) != 0)
            {
                Attributes |= Storage.FileAttributes.System;
            }
        }
    }
}
