/*
 * A long operation makes many calls in a row: for its duration the connection keeps one channel
 * (single-channel mode) instead of opening one for every call. Disposing the scope gives the
 * connection back the mode it had before.
 */
using System;
using Agilent.CyvaVik.SharedServices;

namespace Agilent.CyvaVik.Communication.ClientService
{
    internal sealed class LongOperationScope : IDisposable
    {
        private Connection _connection;
        private readonly bool _reconnectForEveryCall;

        public LongOperationScope(Connection connection)
        {
            _connection = connection;
            _reconnectForEveryCall = connection.ReconnectForEveryCall;
            connection.ReconnectForEveryCall = false;
        }

        public void Dispose()
        {
            if (_connection != null && _connection.State != ConnectionState.Closed)
            {
                _connection.ReconnectForEveryCall = _reconnectForEveryCall;
            }
            _connection = null;
        }
    }
}
