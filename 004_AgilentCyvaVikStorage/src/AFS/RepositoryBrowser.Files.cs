/*
 * Reads file information for the AFS repository and wraps each System.IO result in an AfsFile.
 */
using System.IO;
using System.Linq;

namespace Agilent.CyvaVik.Storage.AFS
{
    internal partial class RepositoryBrowser
    {
        public FileInfo GetFileInfo(UnifiedPath filePath)
        {
            PathHelper.AssertPathType(filePath);

            // A path outside RootPath is reported exactly like a missing file, so the caller
            // cannot tell the two apart.
            if (!PathHelper.IsSubpathOf(RootPath, filePath) || !File.Exists(filePath.AbsolutePath))
            {
                throw new FileNotFoundException(string.Format("Could not find file: \"{0}\".", filePath.AbsolutePath));
            }

            return new AfsFile(new System.IO.FileInfo(filePath.AbsolutePath));
        }

        public FileInfo[] GetFiles(UnifiedPath folderPath)
        {
            AssertPathValid(folderPath);

            // Only the files directly in the folder are listed, not those in its subfolders.
            return new DirectoryInfo(folderPath.AbsolutePath).GetFiles().Select(f => (FileInfo)new AfsFile(f)).ToArray();
        }
    }
}
