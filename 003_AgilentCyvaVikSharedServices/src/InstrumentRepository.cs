using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Instruments;

namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Represent remote instrument repository.
	/// </summary>
	public class InstrumentRepository {
		private DataObjectRef _rootRef;
		private readonly Connection _connection;
		private readonly IInstrumentManager _manager;
		private RootLocation _root;
		private bool? _isInstrumentControlEnabled;

		internal InstrumentRepository(Connection connection) {
			_connection = connection;
			_manager = _connection.InnerConnection.EntityClient;
		}

		/// <summary>
		/// Return <c>true</c> if Instrument Control is enabled for current user.
		/// </summary>
		public bool IsInstrumentControlEnabled {
			get {
				if (!_isInstrumentControlEnabled.HasValue) {
					_isInstrumentControlEnabled = _connection.Applications.All.Any(app => app.Controlling);
				}

				return _isInstrumentControlEnabled.Value;
			}
		}

		/// <summary>
		/// Return the root <see cref="RootLocation"/> for remote instrument repository.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public RootLocation Root {
			get {
				return _root ?? (_root = ReadRoot());
			}
		}

		/// <summary>
		/// Read the root <see cref="RootLocation"/> for remote instrument repository.
		/// </summary>
		/// <remarks>
		/// This method return new instance of <see cref="RootLocation"/> each time,
		/// even if it already was read in past.
		/// For cached value use the <see cref="Root"/> property.
		/// </remarks>
		public RootLocation ReadRoot() {
			if (_rootRef == null) {
				_rootRef = _connection.InnerConnection.EntityClient.GetRootLocationRef();
			}

			return new RootLocation(_connection, _rootRef);
		}

		/// <summary>
		/// Return the <see cref="Location"/> by passed identity.
		/// <exception cref="LocationNotFoundException">
		/// Throws if location with passed id is not found.
		/// </exception>
		/// </summary>
		public Location GetLocation(int locationId) {
			var location = _manager.ReadLocation(new DataObjectRef(locationId));
			if (location.IsRoot) {
				throw new LocationNotFoundException("RootLocation is not Location");
			}
			return new Location(_connection, null, location);
		}

		/// <summary>
		/// Return the <see cref="Location"/> by passed identity.
		/// <exception cref="LocationNotFoundException">
		/// Throws if location with passed id is not found.
		/// </exception>
		/// </summary>
		public Location GetLocation(string locationUniqueKey) {
			return GetLocation(int.Parse(locationUniqueKey));
		}

		/// <summary>
		/// Return the <see cref="Instrument"/> by passed identity.
		/// </summary>
		/// <exception cref="InstrumentNotFoundException">
		/// Throws if instrument with passed id is not found.
		/// </exception>
		public Instrument GetInstrument(int instrumentId) {
			var instrument = _manager.ReadInstrument(new DataObjectRef(instrumentId));
			return new Instrument(_connection, null, instrument);
		}

		/// <summary>
		/// Return the <see cref="Instrument"/> by passed identity.
		/// <exception cref="InstrumentNotFoundException">
		/// Throws if some instrument with passed id is not found.
		/// </exception>
		/// </summary>
		public IEnumerable<Instrument> GetInstruments(IEnumerable<int> instrumentIds) {
			var instrumentRefs = instrumentIds.Select(id => new DataObjectRef(id));
			return _manager.ReadInstruments(instrumentRefs.ToArray()).Select(i => new Instrument(_connection, null, i));
		}

		/// <summary>
		/// Return the <see cref="Instrument"/> by passed identity.
		/// <exception cref="LocationNotFoundException">
		/// Throws if some location with passed id is not found.
		/// </exception>
		/// </summary>
		public IEnumerable<Location> GetLocations(IEnumerable<int> locationsIds) {
			var locationRefs = locationsIds.Select(id => new DataObjectRef(id));
			return _manager.ReadLocations(locationRefs.ToArray()).Select(l => new Location(_connection, null, l));
		}

		/// <summary>
		/// Return the <see cref="Instrument"/> by passed identity.
		/// <exception cref="InstrumentNotFoundException">
		/// Throws if instrument with passed id is not found.
		/// </exception>
		/// </summary>
		public Instrument GetInstrument(string instrumentUniqueKey) {
			return GetInstrument(int.Parse(instrumentUniqueKey));
		}

		/// <summary>
		/// Return collection of instruments that are available to current user.
		/// </summary>
		public IEnumerable<InstrumentInfo> GetAllInstrumentsInfo() {
			return _manager.GetAllAvailableInstruments().Select(i => new InstrumentInfo(i));
		}

		/// <summary>
		/// Return collection of locations that are available to current user.
		/// </summary>
		public IEnumerable<LocationInfo> GetAllLocationsInfo() {
			return _manager.GetAllAvailableLocations().Select(i => new LocationInfo(i));
		}

		/// <summary>
		/// Return collection by specified identity.
		/// </summary>
		public InstrumentLocationCollection GetCollection(int locationId) {
			var location = _manager.ReadLocation(new DataObjectRef(locationId));
			if (location.IsRoot) {
				return new RootLocation(_connection, (Agilent.CyvaVik.EntityServices.Instruments.RootLocation)location);
			}

			return new Location(_connection, null, location);
		}

		/// <summary>
		/// Return all instruments which use specified driver.
		/// </summary>
		public IEnumerable<Instrument> FindByDriver(InstrumentDriver driver) {
			var result = _manager.FindInstrumentsByDriver(driver.Reference);
			return result.Select(i => new Instrument(_connection, null, i));
		}

		/// <summary>
		/// Return all instruments which use specified application.
		/// </summary>
		public IEnumerable<Instrument> FindByApplication(Application application) {
			var result = _manager.FindInstrumentsByApplication(application.Reference);
			return result.Select(i => new Instrument(_connection, null, i));
		}

		public ShortInstrumentStatus[] GetShortInstrumentStatus(int[] ids) {
			var refs = ids.Select(id => new DataObjectRef(id)).ToArray();
			return _manager.GetShortInstrumentStatus(refs).Select(status => new ShortInstrumentStatus(status)).ToArray();
		}

		public string GetDebugStatusDump() {
			return _manager.GetDebugStatusDump();
		}
	}
}
