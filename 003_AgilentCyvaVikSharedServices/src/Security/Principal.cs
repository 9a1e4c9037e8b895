/*
 * Base for users and groups. It holds the connection used to reach the security service and a
 * PrincipalStateMachine tracking lifecycle state. A principal built without a connection starts in
 * NotCreatedYet. The connection constructor leaves the state machine at its default value.
 * IdComparer treats two principals as equal when their PrincipalId values match.
 */
using Agilent.CyvaVik.Security;
namespace Agilent.CyvaVik.SharedServices.Security {
    public abstract class Principal : IPrincipal {
        private Connection _connection;
        private readonly PrincipalStateMachine _state=new PrincipalStateMachine();

        internal Connection Connection {
    get { return _connection; }
    set { _connection = value; }
}

        internal PrincipalStateMachine State {
            get { return _state; }
        }
        #region Constructors

        protected Principal(Connection connection) {
            Connection=connection;
        }

        /// <summary>
        /// Marks an object made on the client and not yet stored on the server.
        /// </summary>
        protected Principal() {
            
            State.Set(PrincipalState.NotCreatedYet);
        }

        #endregion


        protected ISecurityService SecuityService {
            // Needs Connection to be set; if it is null, this throws NullReferenceException.
            get { return Connection.InnerConnection.SecurityClient; }
        }


        #region IPrincipal Members

        public abstract int PrincipalId { get; }

        public abstract string Name
        {
        get;
        set;
    }
        public abstract bool IsReadOnly { get; }

        public abstract int Id { get; }

        public abstract bool IsGroup { get; }
        #endregion

		/// <summary>
		/// Compares by PrincipalId only and uses the id itself as the hash code.
		/// </summary>
		public static readonly System.Collections.Generic.IEqualityComparer<IPrincipal> IdComparer = new PrincipalIdComparer();

		private class PrincipalIdComparer : System.Collections.Generic.IEqualityComparer<IPrincipal> {
			public bool Equals(IPrincipal x, IPrincipal y) {
				return x.PrincipalId == y.PrincipalId;
			}

			public int GetHashCode(IPrincipal obj) {
				return obj.PrincipalId;
			}
		}


        public override string ToString() {
            // For example, a group named Admins with Id 7 prints as Group('Admins', 7) when its
            // type name is Group.
            return string.Format("{0}('{1}', {2})", GetType().Name, Name, Id);
        }
    }
}
