using System;

namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// The saved state of the entity.
	/// </summary>
    [Flags]
	internal enum EntityState
	{
		/// <summary>
		/// The saved state is undefined and has no meaning.
		/// </summary>
		Undefined = 0,

		/// <summary>
		/// The entity is new and has either not yet been persisted.
		/// </summary>
		New = 0x1,

        /// <summary>
        /// Persisted entity that has not yet been loaded 
        /// </summary>
	    NotLoaded = 0x2,

		/// <summary>
        /// The fields of the entity have been loaded.
        /// </summary>
	    Loaded = 0x4,

        /// <summary>
        /// An entity that is currently being deleted
        /// </summary>
	    Deleted = 0x8
	}
}
