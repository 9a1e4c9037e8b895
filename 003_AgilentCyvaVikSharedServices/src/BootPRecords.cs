using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Controllers;

namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Represents a collection of BootP records.
	/// </summary>
	public class BootPRecords : IEnumerable<BootPConfiguration>
	{
	    private readonly InstrumentController _controller;
		private readonly IEntityService _manager;
		private readonly List<BootPConfiguration> _initialRecords;

		internal BootPRecords(InstrumentController controller)
		{
		    _controller = controller;
		    _manager = _controller.Connection.InnerConnection.EntityClient;
            _initialRecords = _manager.ReadBootPConfiguration(_controller.Reference)
		        .Select(p => new BootPConfiguration(p)).ToList();
		}

		/// <summary>
		/// Returns an <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<BootPConfiguration> GetEnumerator()
		{
			return _initialRecords.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Adds the specified BOOTP configuration.
		/// </summary>
		/// <param name="bootPConfiguration">The boot P configuration.</param>
		public void Add(BootPConfiguration bootPConfiguration)
		{
			_initialRecords.Add(bootPConfiguration);
		}
		/// <summary>
		/// Updates BootP configuration at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="bootPConfiguration">The boot P configuration.</param>
		public void UpdateAt(int index, BootPConfiguration bootPConfiguration)
		{
			_initialRecords[index] = bootPConfiguration;
		}

		/// <summary>
		/// Saves this instance.
		/// </summary>
		public void Save()
		{
		    CyvaVik.EntityServices.Controllers.BootPConfiguration[] recordsArray = null;
		    if (_initialRecords != null)
		    {
		        recordsArray = _initialRecords.Select(p => new CyvaVik.EntityServices.Controllers.BootPConfiguration
		                                                       {
		                                                           Description = p.Description,
		                                                           Gateway = p.Gateway.ToString(),
		                                                           IpAddress = p.IpAddress.ToString(),
		                                                           MacAddress = p.MacAddress,
		                                                           Subnetmask = p.Subnetmask.ToString()
		                                                       }).ToArray();
		    }
            _manager.UpdateBootPConfiguration(_controller.Reference, recordsArray);
		}

		/// <summary>
		/// Removes the specified BOOTP configuration.
		/// </summary>
		/// <param name="bootPConfiguration">The boot P configuration.</param>
		public void Remove(BootPConfiguration bootPConfiguration)
		{
			_initialRecords.Remove(bootPConfiguration);
		}
		/// <summary>
		/// Removes all BOOTP configurations.
		/// </summary>
		public void RemoveAll()
		{
			_initialRecords.Clear();
		}
	}
}
