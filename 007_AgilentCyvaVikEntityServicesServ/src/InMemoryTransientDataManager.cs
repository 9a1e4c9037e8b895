/*
 * Keeps values in memory under keys, each with its own lifetime, behind a reader-writer lock so
 * that reads can run together while writes run alone. Expiry is checked at read time. A single-key
 * read that finds an expired entry returns null and then removes it, whereas the batch read and
 * the debug dump only skip expired entries. Writing to a key again replaces its value and restarts
 * its lifetime.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;


namespace Agilent.CyvaVik.EntityServices.Service
{
	public class InMemoryTransientDataManager<TKey, TValue> : ITransientDataManager<TKey, TValue>
		where TKey : class
		where TValue : class
	{
		private Dictionary<TKey, TransientDataValue> _storage = new Dictionary<TKey, TransientDataValue>();

		private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

		#region ITransientDataManager<TKey,TValue> Members

		/// <summary>
		/// The value, and its write time, are created before waiting on the lock.
		/// </summary>
		public void WriteTransientData(TKey key, TimeSpan lifetime, TValue data)
		{
			var value = new TransientDataValue(data, lifetime);
			_lock.EnterWriteLock();
			try
			{
				_storage[key] = value;
			}
			finally
			{
				_lock.ExitWriteLock();
			}
		}

		public TValue ReadTransientData(TKey key)
		{
			TValue result = null;
			bool expired = false;
			_lock.EnterReadLock();
			try
			{
				TransientDataValue value;
				if (_storage.TryGetValue(key, out value))
				{
					if (value.IsExpired)
					{
						expired = true;
					}
					else
					{
						result = value.Data;
					}
				}
			}
			finally
			{
				_lock.ExitReadLock();
			}
			// Removal waits until the read lock is released, because a ReaderWriterLockSlim with
			// the default policy cannot take the write lock while holding the read lock.
			if (expired)
			{
				RemoveIfExpired(key);
			}
			return result;
		}

		public TValue[] ReadTransientDataBatch(TKey[] keys)
		{
			// warning! This function does not remove expired items.
			// Reason: It might be that gc is currently deleting this expired blobs from the blob container. 
			// Removing it might cause "blob not found" errors in gc. The result would be orphan metadata or a download  which is affected by a disconnected blob.
			var result = new TValue[keys.Length];

			_lock.EnterReadLock();
			try
			{
				// A missing or expired key leaves null in its slot, so results line up with keys
				// by index.
				for (int i = 0; i < keys.Length; i++)
				{
					TransientDataValue value;
					if (_storage.TryGetValue(keys[i], out value) && !value.IsExpired)
					{
						result[i] = value.Data;
					}
				}
			}
			finally
			{
				_lock.ExitReadLock();
			}

			return result;
		}

		public void DeleteTransientData(TKey key)
		{
			_lock.EnterWriteLock();
			try
			{
				_storage.Remove(key);
			}
			finally
			{
				_lock.ExitWriteLock();
			}

		}

		public string GetDebugDump()
		{
			StringBuilder result = new StringBuilder();

			_lock.EnterReadLock();
			try
			{
				foreach (KeyValuePair<TKey, TransientDataValue> pair in _storage)
				{
					if (pair.Value.IsExpired)
					{
						continue;
					}

					result.AppendFormat("{0} -> written: {1}, expiration: {2}, data: {3}{4}",
						pair.Key,
						pair.Value.WrittenUtc.ToLocalTime(),
						pair.Value.ExpirationUtc.ToLocalTime(),
						pair.Value.Data,
						Environment.NewLine
						);
				}
			}
			finally
			{
				_lock.ExitReadLock();
			}

			return result.ToString();
		}

		#endregion

		#region private methods
		/// <summary>
		/// Checks expiry again under the write lock, since a writer may have stored a fresh value
		/// for the key after the read lock was dropped.
		/// </summary>
		private void RemoveIfExpired(TKey key)
		{
			_lock.EnterWriteLock();
			try
			{
				TransientDataValue value;
				if (_storage.TryGetValue(key, out value) && value.IsExpired)
				{
					_storage.Remove(key);
				}
			}
			finally
			{
				_lock.ExitWriteLock();
			}
		}
		#endregion

		#region private classes

		internal class TransientDataValue
		{
			public readonly DateTime ExpirationUtc;
			public readonly DateTime WrittenUtc;

			public readonly TValue Data;

			public TransientDataValue(TValue data, TimeSpan lifetime)
			{
				Data = data;
				WrittenUtc = DateTime.UtcNow;
				// MaxValue means the entry never expires; adding it to the current time would
				// overflow DateTime and throw.
				if (lifetime == TimeSpan.MaxValue)
				{
					ExpirationUtc = DateTime.MaxValue;
					return;
				}
				//DateTime.Add never returns DateTime.MaxValue: http://msdn.microsoft.com/en-us/library/ecqs07yc.aspx
				ExpirationUtc = WrittenUtc.Add(lifetime); 
			}
			

			public bool IsExpired
			{
				get
				{
					// The comparison is strict, so an entry whose expiry equals the current time
					// still counts as live.
					return ExpirationUtc < DateTime.UtcNow;
				}
			}
		}

		#endregion
	}
}
