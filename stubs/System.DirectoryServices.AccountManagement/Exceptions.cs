/*
 * Stand-in for the Windows account directory (System.DirectoryServices.AccountManagement): its errors, see AccountDirectory.cs.
 */
using System.Runtime.Serialization;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// Error types of the directory, each a PrincipalException with a message constructor and a
    /// serialization constructor.
    /// </summary>
    [Serializable]
    public abstract class PrincipalException : SystemException
    {
        protected PrincipalException(string message) : base(message) { }
        protected PrincipalException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MultipleMatchesException : PrincipalException
    {
        /// <summary>
        /// Only a message constructor here, unlike the library's class, which also has a
        /// parameterless one and one taking an inner exception.
        /// </summary>
        public MultipleMatchesException(string message) : base(message) { }
        protected MultipleMatchesException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PasswordException : PrincipalException
    {
        public PasswordException(string message) : base(message) { }
        protected PasswordException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PrincipalExistsException : PrincipalException
    {
        public PrincipalExistsException(string message) : base(message) { }
        protected PrincipalExistsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PrincipalOperationException : PrincipalException
    {
        public PrincipalOperationException(string message) : base(message) { }
        protected PrincipalOperationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PrincipalServerDownException : PrincipalException
    {
        public PrincipalServerDownException(string message) : base(message) { }
        protected PrincipalServerDownException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
