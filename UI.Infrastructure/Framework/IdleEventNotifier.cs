/*
 * Tells when a user has been idle for a given time, across every process that uses the same name
 * (the programs of one user session): each one reports activity with NotifyActive, which writes the
 * time into a named shared memory block; a timer here raises Idle when no process reported activity
 * for the idle time, and Wakeup when activity is reported again after that. Both events come on a
 * thread-pool thread.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace Agilent.CyvaVik.Framework
{
    public sealed class IdleEventNotifier : IDisposable
    {
        static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(1);

        readonly TimeSpan _idleTime;
        readonly MemoryMappedFile _file;
        readonly MemoryMappedViewAccessor _lastActivity;
        readonly Timer _timer;
        bool _isIdle;

        public IdleEventNotifier(string name, TimeSpan idleTime)
        {
            _idleTime = idleTime;
            _file = MemoryMappedFile.CreateOrOpen("IdleEventNotifier_" + name, sizeof(long));
            _lastActivity = _file.CreateViewAccessor(0, sizeof(long));
            NotifyActive();
            _timer = new Timer(OnTimer, null, CheckInterval, CheckInterval);
        }

        public event Action Idle;

        public event Action Wakeup;

        public void NotifyActive()
        {
            _lastActivity.Write(0, DateTime.UtcNow.Ticks);
        }

        void OnTimer(object state)
        {
            bool isIdle = DateTime.UtcNow - new DateTime(_lastActivity.ReadInt64(0), DateTimeKind.Utc) >= _idleTime;
            if (isIdle == _isIdle)
                return;
            _isIdle = isIdle;
            var handler = isIdle ? Idle : Wakeup;
            if (handler != null)
                handler();
        }

        public void Dispose()
        {
            _timer.Dispose();
            _lastActivity.Dispose();
            _file.Dispose();
        }
    }
}
