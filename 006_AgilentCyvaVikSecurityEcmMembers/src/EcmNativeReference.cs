/*
 * Splits the "::"-separated Id strings of native user and group references into their parts. These
 * are extension methods on NativeUserRef and NativeGroupRef. Each extractor first checks for null,
 * then splits the Id, checks the minimum number of parts, and returns a single part by position.
 * Malformed input fails with ArgumentNullException or ArgumentException instead of an index error.
 */
using System;

namespace Agilent.CyvaVik.Security.EcmMembershipManager
{
    /// <summary>
    /// Helper for easy splitting of native references to MembershipManager elements
    /// </summary>
    internal static class EcmNativeReference
    {
        #region User reference parsing
        internal const string Separator = "::";

        /// <summary>
        /// This string-array overload of Split treats the two-character separator as one unit.
        /// </summary>
        internal static string[] Splitter = { Separator };

        /// <summary>
        /// These are minimum counts; extra parts are allowed, so "a::b::c::d" still parses as a
        /// user reference.
        /// </summary>
        internal const int EcmNativeUserReferencePartsCount = 3;
        internal const int EcmNativeGroupReferencePartsCount = 2;


        private static string[] SplitNativeReference(string idContent)
        {
            // Null or empty ids are rejected with ArgumentNullException. Splitting uses
            // StringSplitOptions.None, so empty parts are kept: "::x" yields "" and "x".
            if (string.IsNullOrEmpty(idContent))
                throw new ArgumentNullException("idContent");
            return idContent.Split(Splitter, StringSplitOptions.None);
        }

        /// <summary>
        /// A user reference needs at least three parts, read as domain, name and GUID at indexes 0,
        /// 1 and 2; "d::n::g" gives "d", "n" and "g".
        /// </summary>
        private static string[] ParseNativeUserReference(string idContent)
        {
            var parts = SplitNativeReference(idContent);
            if (parts.Length < EcmNativeUserReferencePartsCount)
                throw new ArgumentException("Invalid format of ECM user reference");
            return parts;

        }
        /// <summary>
        /// A group reference needs at least two parts, domain then id, in the form
        /// ConvertFromEcmBuiltinGroup produces ("built-in::" followed by the group ID).
        /// </summary>
        private static string[] ParseNativeGroupReference(string idContent)
        {
            var parts = SplitNativeReference(idContent);
            if (parts.Length < EcmNativeGroupReferencePartsCount)
                throw new ArgumentException("Invalid format of ECM group reference");
            return parts;
        }

        /// <summary>
        /// Extract user domain id from "native" reference
        /// </summary>
        internal static string ParseUserDomain(this Data.NativeUserRef userRef)
        {
            if (userRef == null)
                throw new ArgumentNullException("userRef");
            var split = ParseNativeUserReference(userRef.Id);
            return split[0];
        }

        /// <summary>
        /// Extract user name id from "native" reference
        /// </summary>
        internal static string ParseUserName(this Data.NativeUserRef userRef)
        {
            if (userRef == null)
                throw new ArgumentNullException("userRef");
            var split = ParseNativeUserReference(userRef.Id);
            return split[1];
        }

        /// <summary>
        /// Extract user GUID id from "native" reference
        /// </summary>
        internal static string ParseUserGuid(this Data.NativeUserRef userRef)
        {
            if (userRef == null)
                throw new ArgumentNullException("userRef");
            var split = ParseNativeUserReference(userRef.Id);
            return split[2];
        }


        internal static string ParseGroupDomain(this Data.NativeGroupRef groupRef)
        {
            if (groupRef == null)
                throw new ArgumentNullException("groupRef");
            var split = ParseNativeGroupReference(groupRef.Id);
            return split[0];
        }

        internal static string ParseGroupId(this Data.NativeGroupRef groupRef)
        {
            if (groupRef == null)
                throw new ArgumentNullException("groupRef");
            var split = ParseNativeGroupReference(groupRef.Id);
            return split[1];
        }

        #endregion User reference parsing
    }
}
