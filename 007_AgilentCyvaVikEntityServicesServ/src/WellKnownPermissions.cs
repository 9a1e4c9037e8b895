/*
 * Indexes the full permission set by AlternateId and exposes fixed permissions through named
 * properties that look up constant keys. Each property does a fresh dictionary lookup on every
 * read. Two static equality comparers let permission collections be compared either by Reference
 * or by AlternateId.
 */
using System.Linq;
using System.Collections.Generic;


namespace Agilent.CyvaVik.EntityServices.Service
{
	public class WellKnownPermissions
	{
		private readonly Dictionary<string, Security.Data.Permission> _key2Permission;


		public WellKnownPermissions(IEnumerable<Security.Data.Permission> allPermissions)
		{
			// ToDictionary throws if two permissions share an AlternateId or any AlternateId is
			// null.
			_key2Permission = allPermissions.ToDictionary(p => p.AlternateId);
		}


		public Security.Data.Permission GetByKey(string key)
		{
			// A null key returns null; a key not in the set throws KeyNotFoundException, so every
			// Keys constant read by a property must be present in the permissions passed in.
			return key == null ? null : _key2Permission[key];
		}


		public Security.Data.Permission Components_Manage
		{
			get { return GetByKey(Keys.Components_Manage); }
		}

		public Security.Data.Permission Security_Manage
		{
			get { return GetByKey(Keys.Security_Manage); }
		}

		public Security.Data.Permission Site_Edit
		{
			get { return GetByKey(Keys.Components_Manage); }
		}

		public Security.Data.Permission Project_Edit
		{
			get { return GetByKey(Keys.Project_Edit); }
		}

		public Security.Data.Permission Project_View
		{
			get { return GetByKey(Keys.Project_View); }
		}

		public Security.Data.Permission Project_Access_Edit
		{
			get { return GetByKey(Keys.Project_Access_Edit); }
		}

		public Security.Data.Permission Instrument_Edit
		{
			get { return GetByKey(Keys.Instrument_Edit); }
		}

		public Security.Data.Permission Instrument_View
		{
			get { return GetByKey(Keys.Instrument_View); }
		}

		public Security.Data.Permission Instrument_Access_Edit
		{
			get { return GetByKey(Keys.Instrument_Access_Edit); }
		}

		public Security.Data.Permission Instrument_Service
		{
			get { return GetByKey(Keys.Instrument_Service); }
		}

		public Security.Data.Permission Controller_Edit
		{
			get { return GetByKey(Keys.Controller_Edit); }
		}

		public Security.Data.Permission Printer_Edit
		{
			get { return GetByKey(Keys.Printer_Edit); }
		}


		/// <summary>
		/// These strings are matched against Permission.AlternateId.
		/// </summary>
		public static class Keys
		{
			public const string Components_Manage = "Components_Manage";
			public const string Security_Manage = "Security_Manage";

			public const string Project_Edit = "Project_Edit";
			public const string Project_View = "Project_View";
			public const string Project_Access_Edit = "Project_Access_Edit";

			public const string Instrument_Edit = "Instrument_Edit";
			public const string Instrument_View = "Instrument_View";
			public const string Instrument_Access_Edit = "Instrument_Access_Edit";
			public const string Instrument_Service = "Instrument_Service";

			public const string Controller_Edit = "Controller_Edit";
			public const string Printer_Edit = "Printer_Edit";
		}


		public static readonly IEqualityComparer<Security.Data.Permission> RefComparer = new GenericComparer<Security.Data.Permission, Security.Data.PermissionRef>(p => p.Reference);
		public static readonly IEqualityComparer<Security.Data.Permission> IdComparer = new GenericComparer<Security.Data.Permission, string>(p => p.AlternateId);

		/// <summary>
		/// Adapts a key selector into an IEqualityComparer: two items are equal when their
		/// extracted keys are equal, and the hash is the key's hash.
		/// </summary>
		private class GenericComparer<T1, T2> : IEqualityComparer<T1>
		{
			private readonly System.Func<T1, T2> _extractor;

			public GenericComparer(System.Func<T1, T2> extractor)
			{
				_extractor = extractor;
			}

			public bool Equals(T1 x, T1 y)
			{
				// Resolves to the static two-argument object.Equals, so two null keys count as
				// equal.
				return Equals(_extractor(x), _extractor(y));
			}

			public int GetHashCode(T1 obj)
			{
				// A null extracted key makes this throw.
				return _extractor(obj).GetHashCode();
			}
		}
	}
}
