/*
 * Extension method SameAs compares two securable objects by id. A null argument throws
 * ArgumentNullException, and a type it cannot read an id from throws InvalidOperationException.
 */
using System;
using Agilent.CyvaVik.Security;


namespace Agilent.CyvaVik.SharedServices.Security {
    public static class SecurableObjectComparer {
        public static bool SameAs(this ISecurableObject one, ISecurableObject another) {
            return GetId(one)==GetId(another);
        }

        private static int GetId(ISecurableObject obj) {
            if (obj == null) throw new ArgumentNullException("SecurableObject");
            var asEntity = obj as ISecureEntity;

            // ISecureEntity is checked first, so an object that is both kinds is compared by its
            // entity Id.
            if (asEntity!=null) return asEntity.Id;
            var asSecurable = obj as SecurableObject;
            if (asSecurable != null) return asSecurable.Reference.Id;
            throw new InvalidOperationException("This security object cannot be compared");
        }
    }
}
