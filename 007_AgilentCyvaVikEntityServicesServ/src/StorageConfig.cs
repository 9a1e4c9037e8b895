/*
 * Configuration holder carrying storage parameters as one settable string.
 */
using System.Xml.Serialization;
using Agilent.CyvaVik.Storage;

namespace Agilent.CyvaVik.EntityServices.Service
{
	public class StorageConfig
	{
		public string StorageParams { get; set; }
	}
}
