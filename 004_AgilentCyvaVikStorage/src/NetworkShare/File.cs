/*
 * Turns a System.IO.FileInfo reached over a network share into the storage-neutral file record.
 * Name, UNC path tagged with the share storage type, UTC times and size are copied, and three OS
 * attribute flags are mapped across.
 */
namespace Agilent.CyvaVik.Storage.NetworkShare
{
  /// <summary>
  /// Wraps a file from network share
  /// </summary>
  internal class File : FileInfo
  {
    public File(System.IO.FileInfo fileInfo)
    {
      Name = fileInfo.Name;
      StorageType = NetworkShareRepository.StorageType;
      Path = new UnifiedPath(StorageType, fileInfo.FullName);
      CreationTime = fileInfo.CreationTimeUtc;
      LastWriteTime = fileInfo.LastWriteTimeUtc;
      Length = (ulong)fileInfo.Length;

      // Flags are OR-ed in, so a file that is both hidden and system keeps both.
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
