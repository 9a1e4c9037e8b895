using System.Collections.Generic;
using System.Diagnostics;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices;
using System.Linq;
using Agilent.CyvaVik.EntityServices.Applications;
using Agilent.CyvaVik.SharedServices.Properties;
using Agilent.CyvaVik.SharedServices.Security;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Represents a collection of Applications.
    /// </summary>
    public sealed class ApplicationRepository
    {
        private readonly IApplicationManager _manager;
        private IEnumerable<Application> _all;

        internal void Refresh() {
            _all = null;
        }

        internal ApplicationRepository(Connection connection) {
            Connection = connection;
            _manager = Connection.InnerConnection.EntityClient;
        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <value>The connection.</value>
        internal Connection Connection {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Application with the specified UniqueKey.
        /// </summary>
        /// <value>The name.</value>
        /// <exception cref="ApplicationNotFoundException">Is thrown if application with specified UniqueKey doesn't exist.</exception>
        public Application this[string key] {
            get {
                var app = Find(key);
                if (app == null)
                    throw new ApplicationNotFoundException(string.Format(Errors.ApplicationWithNameNotFound, key), key);
                return app;
            }
        }

        /// <summary>
        /// Gets the Application with the specified objRef.
        /// </summary>
        /// <value>The objRef.</value>
        /// <exception cref="ApplicationNotFoundException">Is thrown if application with specified objRef doesn't exist.</exception>
        internal Application this[DataObjectRef appRef] {
            get {
                var app = All.SingleOrDefault(a => a.Id == appRef.Id);
                if (app == null)
                    throw new ApplicationNotFoundException(Errors.ApplicationNotFound);
                return app;
            }
        }

        /// <summary>
        /// Finds the Application with the specified UniqueKey.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Application or null</returns>
        public Application Find(string key) {
            return All.SingleOrDefault(a => a.UniqueKey == key);
        }

        /// <summary>
        /// Gets all applications.
        /// </summary>
        /// <returns></returns>
        /// <value>All applications.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<Application> All {
            get {
                return _all ?? (_all = _manager.ReadAllApplications()
                                                   .Select(a => new Application(Connection, a)));
            }
        }
    }
}
