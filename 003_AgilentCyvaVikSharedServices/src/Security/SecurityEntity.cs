/*
 * Base for security entities that hold a Connection and reach the server security client through
 * it. The Connection setter rejects null. The parameterless constructor instead marks the entity
 * as not created yet and leaves Connection unset.
 */
using System;
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Security;

namespace Agilent.CyvaVik.SharedServices.Security
{
    public abstract class SecurityEntity
    {
        private Connection _connection;
        internal Connection Connection
        {
            get { return _connection; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Connection");

                _connection = value;
            }
        }

        private readonly SecurityEntityStateMachine _state = new SecurityEntityStateMachine();
        internal SecurityEntityStateMachine State
        {
            get
            {
                return _state;
            }
        }

        protected SecurityEntity(Connection connection)
        {
            Connection = connection;
        }

        protected SecurityEntity()
        {
            State.Set(SecurityEntityState.NotCreatedYet);
        }

        /// <summary>
        /// Requires Connection to be assigned first, because it is read on every access.
        /// </summary>
        protected ISecurityService SecurityService
        {
            get { return Connection.InnerConnection.SecurityClient; }
        }
    }
}
