/*
 * Counts completion signals from a fixed number of threads and releases Wait once every thread has
 * signalled. The latch starts out successful. The first SignalFailure clears that flag and keeps
 * its message, while later failures only count down. Reset restores the starting state, but only
 * when no signals are outstanding.
 */
using System;
using System.Threading;

namespace Renlerio.Core.Utility.Threading
{
    public class CountdownLatch : IDisposable
    {
        string _failMessage;
        int _remainingThreads;
        readonly int _threadCount;
        bool _overallSuccess = true;
        readonly ManualResetEvent _event = new ManualResetEvent(false);
        readonly object _syncObj = new object();

        public CountdownLatch(int threadCount)
        {
            _remainingThreads = threadCount;
            _threadCount = threadCount;
        }

        void signalImpl()
        {
            // Only the signal that takes the count to exactly zero sets the event. Any extra
            // signals push the count below zero without setting it again.
            if (Interlocked.Decrement(ref _remainingThreads) == 0)
                _event.Set();
        }

        public void Reset()
        {
            lock (_syncObj)
            {
                if (_remainingThreads > 0)
                    throw new InvalidOperationException("Unable to reset the CountdownLatch with pending results outstanding.");

                _overallSuccess = true;
                _failMessage = null;
                // The count goes back to the constructor's value, so the latch can be reused for
                // another batch of the same size.
                _remainingThreads = _threadCount;
                _event.Reset();
            }
        }

        public int RemainingThreadCount
        {
            get
            {
                lock (_syncObj) 
                {
                    return _remainingThreads;
                }
            }
        }

        public bool Successful
        {
            get
            {
                lock (_syncObj)
                {
                    return _overallSuccess;
                }
            }
        }

        public string FailureMessage
        {
            get
            {
                lock (_syncObj)
                {
                    return _failMessage;
                }
            }
        }

        public void SignalSuccess()
        {
            signalImpl();
        }

        public void SignalFailure(string failMessage)
        {
            lock (_syncObj)
            {
                if (_overallSuccess)
                {
                    _overallSuccess = false;
                    _failMessage = failMessage;
                }
            }
            signalImpl();
        }

        public void Wait()
        {
            _event.WaitOne();
        }

        public void Dispose()
        {
            _event.Close();
        }


    }
}
