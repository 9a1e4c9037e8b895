/*
 * Exposes a network file share as a pluggable repository: read calls go to a RepositoryBrowser and
 * change calls go to a RepositoryExecutive, both built over this instance and its root path. Each
 * such call opens an AfsImpersonate scope, impersonates the stored domain, user name and password,
 * runs one delegated operation, and turns any exception into an ExternalStorageException. The
 * original exception is kept as the inner exception. Path arithmetic goes straight to PathHelper
 * with no impersonation. The constructor reads the credentials and root path once and never
 * changes them, so every call on an instance acts as the same account.
 */
using System;
using System.Collections.Generic;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.Diagnostics;

namespace Agilent.CyvaVik.Storage.AFS
{
    /// <summary>
    /// The attribute carries the same Id constant that builds StorageType and fills
    /// GetCurrentStorageParams, so all three stay in step.
    /// </summary>
    [PluggableStorage(Id)]
    public class AfsRepository 
        : IRepository
            , IRepositoryBrowser
            , IRepositoryExecutive
            , IPathHelper
            , IStorageTicketFactory
            , IProjectRepository
            , IDisposable
    {
        public const string Id = "Afs";
        /// <summary>
        /// One shared instance is built from Id, and the Type property returns it on every call.
        /// </summary>
        public static readonly StorageType StorageType = new StorageType(Id);
        
        /// <summary>
        /// These keys look up the credentials in the StorageParams passed to the constructor.
        /// </summary>
        public const string UserNameParam = "UserName";
        public const string DomainNameParam = "Domain";
        public const string PasswordParam = "Password";

        /// <summary>
        /// Nothing in this class reads this key; the root path comes from StorageParams.StoragePath
        /// instead.
        /// </summary>
        [Obsolete]
        public const string RootPathParam = "RootPath";

        /// <summary>
        /// The credentials are read once at construction and handed to every Impersonate call, so
        /// all operations on one instance run as the same account.
        /// </summary>
        private readonly string _userName;
        private readonly string _domain;
        private readonly string _password;

        /// <summary>
        /// Guards Dispose(bool), so a second Dispose call or a later finalizer run does nothing.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// The setter is private, so only the constructor assigns this. It is internal, so other
        /// types in this assembly can read the root under which the share is accessed.
        /// </summary>
        internal string RootPath { get; private set; }

        public AfsRepository(StorageParams storageParams, AuthParams authParams)
        {
            _userName = storageParams[UserNameParam];
            _domain = storageParams[DomainNameParam];
            _password = storageParams[PasswordParam];

            // The root path is assigned before the browser and executive are built, so it is
            // already set when they receive this instance.
            RootPath = storageParams.StoragePath;

            // Both helpers get this repository rather than copies of its settings, so they see the
            // same RootPath.
            _browser = new RepositoryBrowser(this);
            _executive = new RepositoryExecutive(this);
        }

        /// <summary>
        /// This constructor sets no credentials, root path, browser or executive. Only members that
        /// use none of them, such as Type, GetDescription and the PathHelper calls, rely on nothing
        /// it would have set.
        /// </summary>
        public AfsRepository()
        {            
        }

        private readonly RepositoryBrowser _browser;
        private readonly RepositoryExecutive _executive;

        public StorageType Type
        {
            get { return StorageType; }
        }

        /// <summary>
        /// The returned params carry only the storage type id; credentials and the storage path are
        /// not copied into them.
        /// </summary>
        public StorageParams GetCurrentStorageParams()
        {
            var storageParams = new StorageParams
            {
                StorageTypeId = Id
            };

            return storageParams;
        }
        
        public StorageDescription GetDescription()
        {
            // Returns a new Description each time, typed as StorageDescription.
            return new Description();
        }

        public FolderInfo GetRootFolder()
        {
            // The impersonation object wraps the whole try, so it is disposed after the return
            // value is produced or after the wrapping exception leaves the block.
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    // Impersonate sits inside the try, so a failed logon is also wrapped as
                    // ExternalStorageException. All the impersonating methods below follow the
                    // same scope, logon and wrap pattern.
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _browser.GetRootFolder();
                }
                catch (Exception ex)
                {
                    // Only the message and inner exception are passed on. An
                    // ExternalStorageException thrown by the browser itself is wrapped a second
                    // time.
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        public FolderInfo GetFolderInfo(UnifiedPath folderPath)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _browser.GetFolderInfo(folderPath);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        public FolderInfo[] GetFolders(UnifiedPath folderPath)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _browser.GetFolders(folderPath);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        public FileInfo GetFileInfo(UnifiedPath filePath)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _browser.GetFileInfo(filePath);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        public FileInfo[] GetFiles(UnifiedPath folderPath)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _browser.GetFiles(folderPath);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        public FolderInfo GetParentFolder(UnifiedPath fileOrFolderPath)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _browser.GetParentFolder(fileOrFolderPath);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Returns the browser's answer unchanged. A failure while checking surfaces as
        /// ExternalStorageException rather than as false.
        /// </summary>
        public bool DoesPathExist(UnifiedPath path)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _browser.DoesPathExist(path);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        public bool IsFile(UnifiedPath path)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _browser.IsFile(path);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        public bool IsFolder(UnifiedPath path)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _browser.IsFolder(path);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Unlike the other browser calls, this runs under the caller's own identity, and
        /// exceptions pass through unwrapped.
        /// </summary>
        public void CheckPathValidForProjects(UnifiedPath path)
        {
            _browser.CheckPathValidForProjects(path);
        }

        /// <summary>
        /// This overload takes the full folder path; the next one takes a parent folder and a
        /// single name. Both return the executive's FolderInfo.
        /// </summary>
        public FolderInfo CreateFolder(UnifiedPath folderPath)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _executive.CreateFolder(folderPath);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        public FolderInfo CreateFolder(UnifiedPath parentFolder, string name)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _executive.CreateFolder(parentFolder, name);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// The recursive flag and the boolean result pass straight through to and from the
        /// executive.
        /// </summary>
        public bool DeleteFolder(UnifiedPath path, bool recursive)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _executive.DeleteFolder(path, recursive);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// The parent folder and name are passed separately, as in the two-argument CreateFolder.
        /// </summary>
        public FileInfo CreateEmptyFile(UnifiedPath parentFolder, string name)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _executive.CreateEmptyFile(parentFolder, name);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        public bool DeleteFile(UnifiedPath path)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    return _executive.DeleteFile(path);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                } 
            }
        }

        /// <summary>
        /// Copy returns nothing, so success is known only by the absence of an
        /// ExternalStorageException; Move below behaves the same way.
        /// </summary>
        public void Copy(UnifiedPath sourcePath, UnifiedPath destinationPath)
        {
            using (var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    _executive.Copy(sourcePath, destinationPath);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        public void Move(UnifiedPath sourcePath, UnifiedPath destinationPath)
        {
            using(var impersonation = new AfsImpersonate())
            {
                try
                {
                    impersonation.Impersonate(_domain, _userName, _password);
                    _executive.Move(sourcePath, destinationPath);
                }
                catch (Exception ex)
                {
                    throw new ExternalStorageException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Path helpers delegate to the static PathHelper and, unlike the browse and change calls,
        /// run without impersonation or exception wrapping.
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

        public string[] Split(UnifiedPath path)
        {
            return PathHelper.Split(path);
        }

        public UnifiedPath Combine(IEnumerable<string> elements)
        {
            return PathHelper.Combine(elements);
        }

        public UnifiedPath Append(UnifiedPath path, params string[] elements)
        {
            return PathHelper.Append(path, elements);
        }

        public bool IsSubpathOf(UnifiedPath path, UnifiedPath subpath)
        {
            return PathHelper.IsSubpathOf(path, subpath);
        }

        /// <summary>
        /// Null until GetPathComparer first runs, then cached for the life of the instance.
        /// </summary>
        private System.Collections.Generic.IEqualityComparer<UnifiedPath> _comparer;
        public IEqualityComparer<UnifiedPath> GetPathComparer()
        {
            // The null-coalescing assignment builds the comparer on the first call and returns
            // that same object on every later call.
            return _comparer ?? (_comparer = new GenericPathComparer(this, false));
        }

        /// <summary>
        /// No tickets are issued; callers get null rather than an empty container.
        /// </summary>
        public TicketContainer GetTicketsForExternalUse()
        {
            return null;
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose(true) runs first. SuppressFinalize then stops the finalizer from calling
        /// Dispose(false) later for an object already disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Once _disposed is set, later calls skip the body.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                }

                // Indicate that the instance has been disposed.
                _disposed = true;
            }
        }

        /// <summary>
        /// This runs only if Dispose was never called, because Dispose suppresses finalization.
        /// Passing false marks that the call comes from the finalizer.
        /// </summary>
        ~AfsRepository()
        {
            Dispose(false);
        }

        #endregion
    }
}
