/*
 * Typed ChangeTrackingSet variants for users, where the comparer decides which User objects count
 * as the same member: ExternalUsersCollection matches by provider native reference and
 * MappedUsersCollection by mapped reference. Unsaved users are distinct members unless they are
 * the same object.
 */
using System.Collections.Generic;
using Agilent.CyvaVik.Security;

namespace Agilent.CyvaVik.SharedServices.Security
{
    public class UserCollection : ChangeTrackingSet<User>
    {
        /// <summary>
        /// Starts empty and writable, passing null as the initial items.
        /// </summary>
        internal UserCollection(IEqualityComparer<User> comparer)
            : base(null, false, comparer)
        {}

        internal UserCollection(IEnumerable<User> users, IEqualityComparer<User> comparer)
            : this(users, false, comparer)
        { }

        internal UserCollection(IEnumerable<User> users, bool readOnly, IEqualityComparer<User> comparer)
            : base(users, readOnly, comparer)
        { }
    }

    internal class ExternalUsersCollection : UserCollection
    {
        public ExternalUsersCollection(IEnumerable<User> users) : base(users, false, User.ExternalIdComparer)
        {
        }
    }

    internal class MappedUsersCollection : UserCollection
    {
        public MappedUsersCollection(IEnumerable<User> users, bool readOnly) : base(users, readOnly, User.MappedIdComparer)
        {
        }
    }
}
