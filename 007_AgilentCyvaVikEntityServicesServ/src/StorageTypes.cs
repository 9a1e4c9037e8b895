/*
 * Four shared StorageType instances, each created once from a fixed string id; the id passed in,
 * not the field name, is what each instance carries, as with NetworkShare.
 */
using Agilent.CyvaVik.Storage;

namespace Agilent.CyvaVik.EntityServices.Service
{
	public static class StorageTypes
	{
		public static readonly Agilent.CyvaVik.Storage.StorageType Afs = new Agilent.CyvaVik.Storage.StorageType("Afs");
		public static readonly Agilent.CyvaVik.Storage.StorageType Ecm = new Agilent.CyvaVik.Storage.StorageType("ECM");
		public static readonly Agilent.CyvaVik.Storage.StorageType LocalFile = new Agilent.CyvaVik.Storage.StorageType("LocalFile");
		public static readonly Agilent.CyvaVik.Storage.StorageType NetworkShare = new Agilent.CyvaVik.Storage.StorageType("UNC");
	}
}
