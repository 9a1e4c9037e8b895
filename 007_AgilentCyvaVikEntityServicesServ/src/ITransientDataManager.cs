/*
 * Contract for a keyed store of short-lived data: entries are written with a lifetime, read singly
 * or in batch, deleted, and dumped as text for debugging.
 */
using System;


namespace Agilent.CyvaVik.EntityServices.Service
{
	public interface ITransientDataManager<TKey, TValue>
		where TKey : class
		where TValue : class
	{
		void WriteTransientData(TKey key, TimeSpan lifetime, TValue data);
		TValue ReadTransientData(TKey key);
		TValue[] ReadTransientDataBatch(TKey[] keys);
		void DeleteTransientData(TKey key);

		string GetDebugDump();
	}
}
