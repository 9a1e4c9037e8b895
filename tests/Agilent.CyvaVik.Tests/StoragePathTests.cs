/*
 * Checks the path rules of the local file system repository and the parent-folder helpers of other
 * storage types. Every test except the last works on strings without touching disk. LocalPath tags
 * a string with the local storage type; a path of another type makes the local methods throw
 * InvalidPathException. The last test works in a new folder under the temp path and removes it in
 * finally, even when an assert fails.
 */
using System;
using System.IO;
using System.Linq;
using Agilent.CyvaVik.Storage;
using Agilent.CyvaVik.Storage.LocalFs;
using Xunit;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>
    /// Path rules of the storages that hold on any machine (those that lean on Windows'
    /// System.IO.Path, such as parent folders and file names, are left out).
    /// </summary>
    public class StoragePathTests
    {
        /// <summary>
        /// Shared by all tests, which only call it; the one test that writes uses its own temp
        /// folder.
        /// </summary>
        private static readonly LocalFsRepository Local = new LocalFsRepository();

        private static UnifiedPath LocalPath(string path)
        {
            return new UnifiedPath(LocalFsRepository.StorageType, path);
        }

        /// <summary>
        /// An empty path and a trailing separator are valid. An invalid character, a doubled
        /// separator or a path without a drive is not.
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData(@"d:\data\", true)]
        [InlineData(@"C:\a<b", false)]
        [InlineData(@"C:\a\\b", false)]
        [InlineData(@"data\project", false)]
        public void LocalPathValidity(string path, bool valid)
        {
            Assert.Equal(valid, Local.IsPathValid(LocalPath(path)));
        }

        /// <summary>
        /// The helper returns the parent with its leading separators kept; for a drive path, the
        /// parent of a folder below the drive is that first folder.
        /// </summary>
        [Theory]
        [InlineData("ECM", @"\Site1\Lab\ProjA", @"\Site1\Lab")]
        [InlineData("Afs", @"\\srv\afs\Proj\Sub", @"\\srv\afs\Proj")]
        [InlineData("Afs", @"X:\afs\Proj", @"X:\afs")]
        public void ParentFolderKeepsTheLeadingSeparators(string storageTypeId, string path, string parent)
        {
            var storageType = new StorageType(storageTypeId);

            Assert.Equal(parent, RepositoryFactory.GetPathHelper(storageType).GetParentFolderPath(new UnifiedPath(storageType, path)).AbsolutePath);
        }

        [Fact]
        public void LocalPathRulesRefuseAnotherStoragesPath()
        {
            var foreign = new UnifiedPath(new StorageType("UNC"), @"\\server\share");

            Assert.Throws<InvalidPathException>(() => Local.IsPathValid(foreign));
            Assert.Throws<InvalidPathException>(() => Local.Split(foreign));
        }

        /// <summary>
        /// An empty path splits into no elements, and no elements combine into the empty path; a
        /// drive path splits with the drive letter alone and combines back.
        /// </summary>
        [Theory]
        [InlineData("", new string[0])]
        [InlineData(@"C:\data\project", new[] { "C", "data", "project" })]
        public void LocalSplitAndCombine(string path, string[] elements)
        {
            UnifiedPath combined = Local.Combine(elements);

            Assert.Equal(elements, Local.Split(LocalPath(path)));
            Assert.Equal(path, combined.AbsolutePath);
            Assert.Equal(LocalFsRepository.StorageType, combined.StorageType);
        }

        [Fact]
        public void AppendToTheVirtualRootStartsAtTheDrive()
        {
            // Appending to the empty root makes the first element the drive, adding its colon and
            // separator.
            Assert.Equal(@"C:\data", Local.Append(LocalPath(""), "C", "data").AbsolutePath);
        }

        /// <summary>
        /// Matching ignores case; a path is not its own subpath; a text prefix such as data against
        /// database is not enough.
        /// </summary>
        [Theory]
        [InlineData(@"C:\data", @"c:\DATA\project\sub", true)]
        [InlineData(@"C:\data", @"C:\data", false)]
        [InlineData(@"C:\data", @"C:\database", false)]
        public void LocalSubpath(string path, string subpath, bool expected)
        {
            Assert.Equal(expected, Local.IsSubpathOf(LocalPath(path), LocalPath(subpath)));
        }

        /// <summary>
        /// Case, slash direction and a trailing separator are ignored; equal paths must also hash
        /// equal.
        /// </summary>
        [Theory]
        [InlineData(@"C:\data\project", @"c:/DATA/Project/", true)]
        [InlineData(@"C:\data", @"C:\data\project", false)]
        [InlineData(@"C:\data\a", @"C:\data\b", false)]
        public void RepositoryComparerIgnoresCaseAndSeparators(string x, string y, bool equal)
        {
            var comparer = Local.GetPathComparer();

            Assert.Equal(equal, comparer.Equals(LocalPath(x), LocalPath(y)));
            if (equal)
            {
                Assert.Equal(comparer.GetHashCode(LocalPath(x)), comparer.GetHashCode(LocalPath(y)));
            }
        }

        [Fact]
        public void CaseSensitiveComparerTellsCaseApart()
        {
            // True makes case count, while a trailing separator still does not.
            var comparer = new GenericPathComparer(Local, true);

            Assert.False(comparer.Equals(LocalPath(@"C:\data"), LocalPath(@"C:\Data")));
            Assert.True(comparer.Equals(LocalPath(@"C:\data"), LocalPath(@"C:\data\")));
        }

        [Fact]
        public void ComparerHandlesNull()
        {
            // Two nulls are equal, null against a path is not, and null hashes to 0.
            var comparer = Local.GetPathComparer();

            Assert.True(comparer.Equals(null, null));
            Assert.False(comparer.Equals(LocalPath(@"C:\data"), null));
            Assert.Equal(0, comparer.GetHashCode(null));
        }

        [Fact]
        public void StorageParamsKeepTheStorageRootThroughTheirString()
        {
            // The path holds ';' and '=', yet through ToString and the string constructor it comes
            // back whole, and no ServerName key is read out of it.
            var written = new StorageParams { StorageType = LocalFsRepository.StorageType, StoragePath = @"C:\data;x=y" };

            var read = new StorageParams(written.ToString());

            Assert.Equal(LocalFsRepository.Id, read.StorageTypeId);
            Assert.Equal(LocalFsRepository.StorageType, read.UnifiedStoragePath.StorageType);
            Assert.Equal(@"C:\data;x=y", read.UnifiedStoragePath.AbsolutePath);
            Assert.Null(read["ServerName"]);
        }

        [Fact]
        public void LocalRepositoryCreatesCopiesMovesAndDeletes()
        {
            // A unique folder under the temp path keeps runs apart.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                FolderInfo folder = Local.CreateFolder(LocalPath(root), "project");
                var file = Local.CreateEmptyFile(folder.Path, "a.txt");
                UnifiedPath copy = Local.Append(folder.Path, "b.txt");
                UnifiedPath moved = Local.Append(LocalPath(root), "c.txt");

                // Copy then Move leaves a.txt alone in the project folder and the moved file at
                // the root.
                Local.Copy(file.Path, copy);
                Local.Move(copy, moved);

                Assert.Equal(new[] { "a.txt" }, Local.GetFiles(folder.Path).Select(f => f.Name));
                Assert.True(Local.IsFile(moved));
                // Creating a file that already exists throws ExternalStorageException.
                Assert.Throws<ExternalStorageException>(() => Local.CreateEmptyFile(folder.Path, "a.txt"));
                // DeleteFile reports true when it removed a file and false when none was there.
                Assert.True(Local.DeleteFile(moved));
                Assert.False(Local.DeleteFile(moved));
                // The folder still holds a.txt, and the call with true deletes it with its
                // content.
                Assert.True(Local.DeleteFolder(folder.Path, true));
                Assert.False(Local.DoesPathExist(folder.Path));
            }
            finally
            {
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
