/*
 * Exposes the local Windows disk as a pluggable storage through one object that serves browsing,
 * changes, path handling and ticket requests. Browsing calls go straight to a RepositoryBrowser,
 * and path calls go to the static PathHelper. Each change goes to a RepositoryExecutive, and any
 * exception it raises is rewrapped as ExternalStorageException with the same message. No settings,
 * credentials or resources are held, so the parameterised constructor ignores its arguments and
 * Dispose does nothing.
 */
using System;

namespace Agilent.CyvaVik.Storage.LocalFs
{
  [PluggableStorage(Id)]
  public class LocalFsRepository
    : IRepository,
      IRepositoryBrowser,
      IRepositoryExecutive,
      IPathHelper,
      IStorageTicketFactory, IProjectRepository, IDisposable
  {
    public const string Id = "LocalFile";
    /// <summary>
    /// Every path, file and folder made here carries this type, and PathHelper.AssertPathType
    /// rejects paths tagged with any other type.
    /// </summary>
    public static readonly StorageType StorageType = new StorageType(Id);

    private readonly RepositoryExecutive _executive;
    private readonly RepositoryBrowser _browser;
    /// <summary>
    /// Built on the first GetPathComparer call and returned on every later call.
    /// </summary>
    private System.Collections.Generic.IEqualityComparer<UnifiedPath> _comparer = null; // allow single instance because it's stateless

    public LocalFsRepository()
    {
      _executive = new RepositoryExecutive();
      _browser = new RepositoryBrowser();
    }

    /// <summary>
    /// Both arguments are ignored, because local access keeps no settings and needs no
    /// authentication.
    /// </summary>
    public LocalFsRepository(StorageParams storageParams, AuthParams authParams)
      : this()
    {
    }

    public StorageType Type { get { return StorageType; } }

    public StorageParams GetCurrentStorageParams()
    {
      return new StorageParams
      {
        StorageTypeId = LocalFsRepository.Id,
      };
    }

    public StorageDescription GetDescription()
    {
      return new Description();
    }

    /// <summary>
    /// The virtual root has an empty path, and GetFolders on that empty path lists the drive root
    /// folders.
    /// </summary>
    public FolderInfo GetRootFolder()
    {
      return _browser.GetRootFolder();
    }

    public FolderInfo GetFolderInfo(UnifiedPath folderPath)
    {
      return _browser.GetFolderInfo(folderPath);
    }

    public FolderInfo[] GetFolders(UnifiedPath folderPath)
    {
      return _browser.GetFolders(folderPath);
    }

    public FileInfo GetFileInfo(UnifiedPath filePath)
    {
      return _browser.GetFileInfo(filePath);
    }

    public FileInfo[] GetFiles(UnifiedPath folderPath)
    {
      return _browser.GetFiles(folderPath);
    }

    public FolderInfo GetParentFolder(UnifiedPath fileOrFolderPath)
    {
      return _browser.GetParentFolder(fileOrFolderPath);
    }

    public bool DoesPathExist(UnifiedPath path)
    {
      return _browser.DoesPathExist(path);
    }

    public bool IsFile(UnifiedPath path)
    {
      return _browser.IsFile(path);
    }

    public bool IsFolder(UnifiedPath path)
    {
      return _browser.IsFolder(path);
    }

    public void CheckPathValidForProjects(UnifiedPath path)
    {
      _browser.CheckPathValidForProjects(path);
    }

    /// <summary>
    /// Any failure, including InvalidPathException for a path of another storage type, reaches the
    /// caller as ExternalStorageException with the original as its inner exception.
    /// </summary>
    public FolderInfo CreateFolder(UnifiedPath folderPath)
    {
      try
      {
        return _executive.CreateFolder(folderPath);
      }
      catch (Exception ex)
      {
        throw new ExternalStorageException(ex.Message, ex);
      }
    }

    /// <summary>
    /// The name is appended with PathHelper.Append, and missing intermediate folders are created.
    /// For example, parent C:\a and name b create C:\a\b even when C:\a does not exist yet.
    /// </summary>
    public FolderInfo CreateFolder(UnifiedPath parentFolder, string name)
    {
      try
      {
        return _executive.CreateFolder(parentFolder, name);
      }
      catch (Exception ex)
      {
        throw new ExternalStorageException(ex.Message, ex);
      }
    }

    public bool DeleteFolder(UnifiedPath path, bool recursive)
    {
      try
      {
        return _executive.DeleteFolder(path, recursive);
      }
      catch (Exception ex)
      {
        throw new ExternalStorageException(ex.Message, ex);
      }
    }

    public FileInfo CreateEmptyFile(UnifiedPath parentFolder, string name)
    {
      try
      {
        return _executive.CreateEmptyFile(parentFolder, name);
      }
      catch (Exception ex)
      {
        throw new ExternalStorageException(ex.Message, ex);
      }
    }

    public bool DeleteFile(UnifiedPath path)
    {
      try
      {
        return _executive.DeleteFile(path);
      }
      catch (Exception ex)
      {
        throw new ExternalStorageException(ex.Message, ex);
      }
    }

    public void Copy(UnifiedPath sourcePath, UnifiedPath destinationPath)
    {
      try
      {
        _executive.Copy(sourcePath, destinationPath);
      }
      catch (Exception ex)
      {
        throw new ExternalStorageException(ex.Message, ex);
      }
    }

    public void Move(UnifiedPath sourcePath, UnifiedPath destinationPath)
    {
      try
      {
        _executive.Move(sourcePath, destinationPath);
      }
      catch (Exception ex)
      {
        throw new ExternalStorageException(ex.Message, ex);
      }
    }

    /// <summary>
    /// Path methods do pure string work and are not wrapped, so InvalidPathException reaches the
    /// caller unchanged.
    /// </summary>
    public UnifiedPath GetParentFolderPath(UnifiedPath path)
    {
      return PathHelper.GetParentFolderPath(path);
    }

    public bool IsPathValid(UnifiedPath path)
    {
      return PathHelper.IsPathValid(path);
    }

    public string GetFileName(UnifiedPath path)
    {
      return PathHelper.GetFileName(path);
    }

    public string GetParentFolderName(UnifiedPath path)
    {
      return PathHelper.GetParentFolderName(path);
    }

    /// <summary>
    /// Splits on slash, backslash and colon and drops empty parts, so C:\a\b gives C, a, b.
    /// </summary>
    public string[] Split(UnifiedPath path)
    {
      return PathHelper.Split(path);
    }

    /// <summary>
    /// The first element is the drive letter, so C, a, b gives C:\a\b, and an empty sequence gives
    /// the empty root path.
    /// </summary>
    public UnifiedPath Combine(System.Collections.Generic.IEnumerable<string> elements)
    {
      return PathHelper.Combine(elements);
    }

    public UnifiedPath Append(UnifiedPath path, params string[] elements)
    {
      return PathHelper.Append(path, elements);
    }

    /// <summary>
    /// True only when subpath is strictly deeper and its leading names match, ignoring case. For
    /// example, C:\a contains C:\A\b but not C:\a itself.
    /// </summary>
    public bool IsSubpathOf(UnifiedPath path, UnifiedPath subpath)
    {
      return PathHelper.IsSubpathOf(path, subpath);
    }

    /// <summary>
    /// Names are compared without regard to case because caseSensitive is false, and each path is
    /// split through this object's Split.
    /// </summary>
    public System.Collections.Generic.IEqualityComparer<UnifiedPath> GetPathComparer()
    {
      return _comparer ?? (_comparer = new GenericPathComparer(this, false));
    }

    public SharedServices.TicketContainer GetTicketsForExternalUse()
    {
      //no tickets are required for local native access
      return null;
    }

    #region Dispose Pattern Implementation

    public void Dispose()
    {
    }

    #endregion
  }
}
