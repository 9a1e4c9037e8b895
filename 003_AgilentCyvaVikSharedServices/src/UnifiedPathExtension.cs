/*
 * Converts paths and storage types between the Storage and EntityServices namespaces in both
 * directions, copying the absolute path and rebuilding the storage type from its Id. Every
 * converter maps null to null, so a path whose storage type is null converts to a path with a null
 * type.
 */
using Ag = Agilent.CyvaVik.Storage;
using Agi = Agilent.CyvaVik.EntityServices;

namespace Agilent.CyvaVik.SharedServices
{
    internal static class UnifiedPathExtension
    {
        public static Agi.UnifiedPath ToInternalPath(this Ag.UnifiedPath path)
        {
            return path == null ? null : new Agi.UnifiedPath
            {
                AbsolutePath = path.AbsolutePath,
                StorageType = path.StorageType.ToInternalStorageType()
            };
        }

        public static Ag.UnifiedPath ToExternalPath(this Agi.UnifiedPath path)
        {
            return path == null ? null : new Ag.UnifiedPath(path.StorageType.ToExternalStorageType(), path.AbsolutePath);
        }

        public static Agi.StorageType ToInternalStorageType(this Ag.StorageType type)
        {
            return type == null ? null : new Agi.StorageType(type.Id);
        }

        public static Ag.StorageType ToExternalStorageType(this Agi.StorageType type)
        {
            return type == null ? null : new Ag.StorageType(type.Id);
        }

    }
}
