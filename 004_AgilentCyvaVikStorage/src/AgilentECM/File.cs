using System.IO;
using ECMAPI = Agilent.ECMAPI;

namespace Agilent.CyvaVik.Storage.AgilentECM
{
    /// <summary>
    /// Contains information about a file in the Agilent ECM storage - the file name and sizes,
    /// file attributes and time stamps.
    /// </summary>
    internal class File : FileInfo
    {
        public File ( ECMAPI.FileInfo ecmFile )
        {
            this.Name = ecmFile.DisplayName;
            this.StorageType = EcmRepository.StorageType;
            this.Path = new UnifiedPath (EcmRepository.StorageType, ecmFile.SearchResult_FullPath);
            this.Length = (ulong)ecmFile.FileSize;

            if ( ecmFile.ReadOnly )
                this.Attributes |= FileAttributes.ReadOnly;
        }
    }
}
