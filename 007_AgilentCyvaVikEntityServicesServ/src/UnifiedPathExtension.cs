/*
 * Converts paths and storage types between the storage library's types and the same-named types of
 * this namespace, which unqualified names resolve to here.
 */
using System.Xml.Serialization;
using Agilent.CyvaVik.Storage;

namespace Agilent.CyvaVik.EntityServices.Service
{
	public static class UnifiedPathExtension
	{
		public static UnifiedPath ToInternalPath(this Agilent.CyvaVik.Storage.UnifiedPath path)
		{
			// A null path converts to null in both directions, as does a null storage type.
			if (path == null)
				return null;

			// Copies AbsolutePath and builds a new storage type from the source type's Id.
			return new UnifiedPath
			{
				AbsolutePath = path.AbsolutePath,
				StorageType = path.StorageType.ToInternalStorageType()
			};
		}

		public static Agilent.CyvaVik.Storage.UnifiedPath ToExternalPath(this UnifiedPath path)
		{
			if (path == null)
				return null;

			return new Agilent.CyvaVik.Storage.UnifiedPath(path.StorageType.ToExternalStorageType(), path.AbsolutePath);
		}

		public static StorageType ToInternalStorageType(this Agilent.CyvaVik.Storage.StorageType type)
		{
			return type == null ? null : new StorageType(type.Id);
		}

		public static Agilent.CyvaVik.Storage.StorageType ToExternalStorageType(this StorageType type)
		{
			return type == null ? null : new Agilent.CyvaVik.Storage.StorageType(type.Id);
		}
	}
}
