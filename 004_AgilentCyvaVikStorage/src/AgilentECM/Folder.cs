using System.IO;
using Agilent.ECMAPI;

namespace Agilent.CyvaVik.Storage.AgilentECM
{
    /// <summary>
    /// Contains information about a folder in the AgilentECM storage - folder name and path,
    /// as well as a list of folder attributes.
    /// </summary>
    internal class Folder : FolderInfo
    {
        private readonly int _folderLevel;

        public Folder ( ECMAPI.FolderInfo ecmFolder )
        {
            //Make sure all details are filled in for this folder object
            ecmFolder.GetDetails();

            this.Name = ecmFolder.Name;
            this.StorageType = EcmRepository.StorageType;
            string ecmFolderPath = ( ecmFolder.Path == "\\" ) ? string.Empty : ecmFolder.Path;
            UnifiedPath parentPath = new UnifiedPath(StorageType, ecmFolderPath);
            
            Path = PathHelper.Append( parentPath, new[] { ecmFolder.Name } );
            _folderLevel = PathHelper.Split ( Path ).Length;

            //Folders below level 4 support subfolders
            if ( this._folderLevel < 4 )
            {
                Attributes |= FolderAttributes.CreateFolderSupported | FolderAttributes.CanBeProjectFolder;
            }//Deeper folders hold files only
            else
            {
                Attributes |= FolderAttributes.CanContainFiles;
            }

            //Folders at level 1 & 2 can be used as storage locations
            if (_folderLevel <= 2)
            {
                Attributes |= FolderAttributes.CanBeStorageFolder;
            }
        }
    }
}
