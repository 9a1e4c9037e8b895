/*
 * Stand-in for the ECM server's client API (Agilent.ECMAPI): folders and files, kept as a real directory tree, see EcmServer.cs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Agilent.ECMAPI
{
    public class FolderInfo
    {
        private readonly ECM _ecm;

        /// <summary>A folder of the server; with no ID set it is the root.</summary>
        public FolderInfo(ECM ecm)
        {
            _ecm = ecm;
            ID = new ECMObjectID(EcmServer.RootId);
        }

        public ECMObjectID ID { get; set; }

        public string Name
        {
            get { return EcmServer.SplitId(ID.StringValue).LastOrDefault() ?? string.Empty; }
        }

        /// <summary>The parent folder's path, "\" for a top-level folder.</summary>
        public string Path
        {
            get
            {
                string[] parts = EcmServer.SplitId(ID.StringValue);
                return EcmServer.MakeId(parts.Take(parts.Length - 1));
            }
        }

        /// <summary>Checks the folder on the server (name and path follow from its id).</summary>
        public void GetDetails()
        {
            _ecm.EnsureConnected();
            if (!Directory.Exists(EcmServer.Locate(ID)))
                throw new ECMException(EcmServer.InvalidPathCode, "Folder not found: " + ID);
        }

        public FolderInfos GetFolderInfos()
        {
            return GetFolderInfos(false);
        }

        /// <summary>The sub-folders; the stand-in always reads them from the server.</summary>
        public FolderInfos GetFolderInfos(bool refresh)
        {
            GetDetails();
            var folders = new FolderInfos();
            folders.AddRange(Directory.GetDirectories(EcmServer.Locate(ID)).OrderBy(d => d)
                .Select(d => new FolderInfo(_ecm) { ID = new ECMObjectID(ChildId(d)) }));
            return folders;
        }

        public FileInfos GetFileInfos()
        {
            GetDetails();
            var files = new FileInfos();
            files.AddRange(Directory.GetFiles(EcmServer.Locate(ID)).OrderBy(f => f).Select(f => new FileInfo(ChildId(f), f)));
            return files;
        }

        private string ChildId(string location)
        {
            return EcmServer.MakeId(EcmServer.SplitId(ID.StringValue).Concat(new[] { System.IO.Path.GetFileName(location) }));
        }
    }

    public class FolderInfos : List<FolderInfo>
    {
    }

    public class FileInfo
    {
        internal FileInfo(string id, string location)
        {
            var file = new System.IO.FileInfo(location);
            DisplayName = file.Name;
            OriginalName = file.Name;
            SearchResult_FullPath = id;
            FileSize = file.Length;
            ReadOnly = file.IsReadOnly;
        }

        public string DisplayName { get; private set; }

        public string OriginalName { get; private set; }

        /// <summary>The file's full path on the server.</summary>
        public string SearchResult_FullPath { get; private set; }

        public long FileSize { get; private set; }

        public bool ReadOnly { get; private set; }
    }

    public class FileInfos : List<FileInfo>
    {
    }
}
