using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Agilent.CyvaVik.EntityServices.Instruments;

namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Represent instrument status.
	/// </summary>
	public class InstrumentStatus {
		private const string InstrumentStatusKey = "InstrumentStatus";
		private readonly Instrument _instrument;
		private InstrumentStatusData _data;
		private long _updatesCount;
		private Action<Instrument, long, Exception> _updateError;
		private Action<Instrument, long> _updateComplete;

		internal InstrumentStatus(Instrument instrument) {
			_instrument = instrument;
			Refresh();
		}

		/// <summary>
		/// Instrument's current state.
		/// </summary>
		public InstrumentState State {
			get { return _data.State; }
			set { _data.State = value; }
		}

		/// <summary>
		/// Instrument's current run info.
		/// </summary>
		public RunInfo CurrentRun {
			get { return _data.CurrentRun; }
			set { _data.CurrentRun = value; }
		}

		/// <summary>
		/// Instrument's run queue.
		/// </summary>
		public List<RunInfo> RunQueue {
			get { return _data.RunQueue; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				_data.RunQueue.Clear();
				_data.RunQueue.AddRange(value);
			}
		}

		/// <summary>
		/// Instrument's current run status.
		/// </summary>
		public RunStatus RunStatus {
			get { return _data.RunStatus; }
			set { _data.RunStatus = value; }
		}

		/// <summary>
		/// Refresh properties' values from remote repository.
		/// </summary>
		public void Refresh() {
			var values = Manager.ReadInstrumentStatus(_instrument.Reference);
			if (values == null) {
				values = new Agilent.CyvaVik.EntityServices.Instruments.InstrumentStatus();
			}
			_data = new InstrumentStatusData(values);
		}

		/// <summary>
		/// Asynchronously update (replace) status serialized to remote repository.
		/// </summary>
		/// <param name="lifetime">Expiration period for values in repository.</param>
		/// <returns>
		/// The sequence number of current operation.
		/// </returns>
		public long Update(TimeSpan lifetime) {
			return Update(lifetime, true);
		}

		/// <summary>
		/// Update (replace) status serialized to remote repository.
		/// </summary>
		/// <param name="lifetime">Expiration period for values in repository.</param>
		/// <param name="asynchronous">
		/// If <c>true</c>, update performed asynchronously; otherwise, block caller's thread until update completed.
		/// </param>
		/// <returns>
		/// The sequence number of current operation, or 0 for a synchronous update.
		/// </returns>
		public long Update(TimeSpan lifetime, bool asynchronous) {
			if (!asynchronous) {
				Manager.WriteInstrumentStatus(_instrument.Reference, _data.ToInternalStatus(), lifetime);
				return 0L;
			}
			unchecked {
				long updateNumber = ++_updatesCount;
				var dataToSend = _data.ToInternalStatus();

				System.Threading.ThreadPool.QueueUserWorkItem(o => {
					try {
						Manager.WriteInstrumentStatus(_instrument.Reference, dataToSend, lifetime);
						if (_updateComplete != null) {
							_updateComplete(_instrument, updateNumber);
						}
					} catch (Exception exc) {
						if (_updateError != null) {
							_updateError(_instrument, updateNumber, exc);
						}
					}
				});

				return updateNumber;
			}
		}

		/// <summary>
		/// Occurs when asynchronous <see cref="Update(TimeSpan)">update</see> operation failed.
		/// </summary>
		public event Action<Instrument, long, Exception> UpdateError {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _updateError += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _updateError -= value; }
		}

		/// <summary>
		/// Occurs after successfull update.
		/// </summary>
		public event Action<Instrument, long> UpdateComplete {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _updateComplete += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _updateComplete -= value; }
		}

		private IInstrumentManager Manager {
			get { return _instrument.Connection.InnerConnection.EntityClient; }
		}
	}
}
