/*
 * StorageType wraps a single identifier string and treats two instances as equal exactly when
 * their Id strings match, so it can serve as a value-like key. Equals, GetHashCode and both
 * operators all derive from Id, which keeps hashing consistent with equality, and the operators
 * route through Object.Equals so null operands never reach the instance method.
 */
using System;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Represents the storage specific identification of a data store.
    /// </summary>
    public class StorageType
    {
        /// <summary>
        /// Gets the unique identifier string.
        /// </summary>
        /// <value>
        /// A <see cref="System.String"/> with the unique identifier string.
        /// </value>
        public readonly string Id;

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageType"/> class.
        /// </summary>
        /// <param name="id">Unique identifier of the storage.</param>
        public StorageType(string id)
        {
            // Id is stored as given, with no null or format check, and cannot change afterwards
            // because the field is readonly.
            Id = id;
        }

        /// <summary>
        /// Determines whether the specified <see cref="StorageType" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="StorageType" /> to compare with this instance.</param>
        /// <returns>
        ///   <see langword="true"/> if the specified <see cref="StorageType" /> is equal to this instance; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The as-cast yields null both for a null argument and for any object that is not a
            // StorageType, so both cases return false below.
            StorageType that = obj as StorageType;
            if (that == null) return false;

            // String equality here is ordinal and case-sensitive, so "A" and "a" differ; two
            // instances whose Id is null compare equal.
            return that.Id == Id;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="int"/> that represents the hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal Ids give equal hashes, matching Equals; a null Id makes this call throw, so
            // hashing needs a non-null Id.
            return Id.GetHashCode();
        }

        /// <summary>
        /// Indicates whether the values of two specified <see cref="StorageType"/> objects are equal.
        /// </summary>
        /// <param name="t1">The first storage type.</param>
        /// <param name="t2">The second storage type.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="t1" /> and <paramref name="t2" /> are equal; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool operator ==(StorageType t1, StorageType t2)
        {
            // Object.Equals returns true for two nulls, false when only one is null, and otherwise
            // calls the Equals override, so == never recurses into itself.
            return Object.Equals(t1, t2);
        }

        /// <summary>
        /// Indicates whether the values of two specified <see cref="StorageType"/> objects are not equal.
        /// </summary>
        /// <param name="t1">The first storage type.</param>
        /// <param name="t2">The second storage type.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="t1" /> and <paramref name="t2" /> are not equal; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool operator !=(StorageType t1, StorageType t2)
        {
            return !Object.Equals(t1, t2);
        }

        /// <summary>
        /// Returns the identifier of the storage type.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> containing the identifier of the storage type.
        /// </returns>
        public override string ToString()
        {
            // Returns the raw Id, which is null if the instance was built with null.
            return Id;
        }
    }
}
