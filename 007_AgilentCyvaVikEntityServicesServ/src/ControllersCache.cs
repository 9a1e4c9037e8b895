using System;
using Agilent.CyvaVik.Caching;
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Service;

namespace Agilent.CyvaVik.EntityServices.Service
{
	/// <summary>
	/// Keeps an in-memory map from instrument reference to controller reference, named
	/// "inst2controller", with a 300-day timeout. Callers read, insert or invalidate single
	/// instruments, and TryGetControllerForInstrument passes the cache a loader for the value.
	/// </summary>
	public class ControllersCache
	{
		public DataObjectRef TryGetControllerForInstrument(
			DataObjectRef instrumentRef, 
			Func<DataObjectRef, DataObjectRef> loadController)
		{
			return _cache.TryGet(instrumentRef, loadController);
		}

		public DataObjectRef GetControllerForInstrument(DataObjectRef instrumentRef)
		{
			return _cache.Get(instrumentRef);
		}

		public void SetControllerForInstrument(DataObjectRef instrumentRef, DataObjectRef controllerRef)
		{
			_cache.Insert(instrumentRef, controllerRef);
		}

		public void InvalidateCache(DataObjectRef instrumentRef)
		{
			_cache.Invalidate(instrumentRef);
		}

		/// <summary>
		/// Static, so every instance uses the same 300-day timeout.
		/// </summary>
		private static TimeSpan _cacheTimeout = TimeSpan.FromDays(300);
		 
		private ICache<DataObjectRef, DataObjectRef> _cache =
			new MemoryCache<DataObjectRef, DataObjectRef>(_cacheTimeout, cacheName: "inst2controller" );
	}
}
