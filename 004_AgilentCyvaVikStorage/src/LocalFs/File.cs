/*
 * Turns a System.IO.FileInfo from the local disk into the storage-neutral file record. Name, full
 * path tagged with the local storage type, UTC times and size are copied, and three OS attribute
 * flags are mapped across.
 */
using System;
using System.IO;

namespace Agilent.CyvaVik.Storage.LocalFs
{
  /// <summary>
  /// Wraps the file from local file system
  /// </summary>
  internal class File : FileInfo
  {
    public File(System.IO.FileInfo fileInfo)
    {
      Name = fileInfo.Name;
      StorageType = LocalFsRepository.StorageType;
      Path = new UnifiedPath(StorageType, fileInfo.FullName);
      CreationTime = fileInfo.CreationTimeUtc;
      LastWriteTime = fileInfo.LastWriteTimeUtc;
      Length = (UInt64)fileInfo.Length;

      // Each flag is OR-ed in, so a hidden read-only file carries both Hidden and ReadOnly.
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
