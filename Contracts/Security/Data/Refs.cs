/*
 * Typed references to security objects in two families: SecurityObjectRef holds the
 * configuration's integer id, and NativeObjectRef holds the provider's string id. Both families
 * compare by exact runtime type and Id, so a UserRef(5) never equals a PrincipalRef(5). Both are
 * value-like for hashing, and each concrete type only passes its id up to its base. Id has a
 * private setter, which the DataMember attribute still lets the serializer fill in.
 */
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Security.Data
{
    /// <summary>
    /// Reference to a security object by its number; two references to the same object are equal.
    /// </summary>
    [DataContract]
    public abstract class SecurityObjectRef
    {
        protected SecurityObjectRef(int id)
        {
            Id = id;
        }

        [DataMember]
        public int Id { get; private set; }

        /// <summary>
        /// GetType must match exactly, so a subclass instance never equals a base-typed one with
        /// the same Id. No == operator is declared, so == still compares instances.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == GetType() && ((SecurityObjectRef)obj).Id == Id;
        }

        public override int GetHashCode()
        {
            // The Id is the hash, so refs of different types with the same Id collide in a hash
            // set, and Equals then tells them apart.
            return Id;
        }

        public override string ToString()
        {
            // For example, new RoleRef(7) gives "RoleRef:7".
            return GetType().Name + ":" + Id;
        }
    }

    [DataContract]
    public class UserRef : SecurityObjectRef
    {
        /// <summary>
        /// Empty equals any other UserRef(0) through Equals, because equality goes by Id.
        /// </summary>
        public static readonly UserRef Empty = new UserRef(0);

        public UserRef(int id) : base(id)
        {
        }

        public static bool IsNullOrEmpty(UserRef userRef)
        {
            // True for null and for any UserRef whose Id is 0, not just for the Empty instance.
            return userRef == null || userRef.Id == 0;
        }
    }

    /// <summary>
    /// Reference to a principal (user, group or Everyone) as the access control knows it.
    /// </summary>
    [DataContract]
    public class PrincipalRef : SecurityObjectRef
    {
        public PrincipalRef(int id) : base(id)
        {
        }
    }

    [DataContract]
    public class RoleRef : SecurityObjectRef
    {
        public RoleRef(int id) : base(id)
        {
        }
    }

    [DataContract]
    public class PermissionRef : SecurityObjectRef
    {
        public PermissionRef(int id) : base(id)
        {
        }
    }

    [DataContract]
    public class PermissionGroupRef : SecurityObjectRef
    {
        public PermissionGroupRef(int id) : base(id)
        {
        }
    }

    [DataContract]
    public class InternalGroupRef : SecurityObjectRef
    {
        public InternalGroupRef(int id) : base(id)
        {
        }
    }

    [DataContract]
    public class ExternalGroupRef : SecurityObjectRef
    {
        public ExternalGroupRef(int id) : base(id)
        {
        }
    }

    /// <summary>
    /// Reference to a user or group in the membership provider's own terms (a SID, an ECM id...).
    /// </summary>
    [DataContract]
    public abstract class NativeObjectRef
    {
        protected NativeObjectRef(string id)
        {
            Id = id;
        }

        [DataMember]
        public string Id { get; private set; }

        public override bool Equals(object obj)
        {
            // String == is ordinal and case-sensitive, so "S-1-5" and "s-1-5" are different refs.
            // Two refs of the same type with null Ids are equal.
            return obj != null && obj.GetType() == GetType() && ((NativeObjectRef)obj).Id == Id;
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, which matches Equals treating two null-Id refs as equal.
            return Id == null ? 0 : Id.GetHashCode();
        }

        public override string ToString()
        {
            // Gives the bare provider id without the type name, and null when Id is null.
            return Id;
        }
    }

    [DataContract]
    public class NativeUserRef : NativeObjectRef
    {
        public NativeUserRef(string id) : base(id)
        {
        }
    }

    [DataContract]
    public class NativeGroupRef : NativeObjectRef
    {
        public NativeGroupRef(string id) : base(id)
        {
        }
    }
}
