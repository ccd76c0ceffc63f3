/*
 * Runs callbacks on several new threads in lockstep. Every thread calls each callback with its own
 * index, then meets the others at a reusable barrier before going on to the next callback. Each
 * thread reports its first callback failure to a CountdownLatch. The caller blocks on that latch
 * and throws with the recorded message if any thread failed.
 */
using System;
using System.Threading;

namespace Renlerio.Core.Utility.Threading
{
    public class Barrier
    {
        int _threadCount;
        readonly int _origThreadCount;
        readonly ManualResetEvent _odd = new ManualResetEvent(false);
        readonly ManualResetEvent _even = new ManualResetEvent(false);
        enum Sense { Odd = 0, Even = 1 }
        /// <summary>
        /// The sense flips every time the barrier releases a round, so rounds take turns blocking
        /// on _odd and _even. The event for the next round is reset before the current one is set.
        /// </summary>
        Sense _sense = Sense.Even;

        public Barrier(int count)
        {
            _threadCount = count;
            _origThreadCount = count;
        }

        public static void ExecuteParallel(int threadCount, ExecuteParallelCallback callback)
        {
            ExecuteParallel(threadCount, new ExecuteParallelCallback[] { callback }); 
        }

        public static void ExecuteParallel(int threadCount, ExecuteParallelCallback[] callbacks)
        {
            try
            {
                using CountdownLatch latch = new CountdownLatch(threadCount);
                Barrier barrier = new Barrier(threadCount);

                TaskWorker worker = new TaskWorker(latch, barrier, callbacks);

                for (int i = 0; i < threadCount; ++i)
                {
                    Thread thread = new Thread(new ThreadStart(worker.Execute));
                    thread.Start();
                }

                latch.Wait();
                if (!latch.Successful)
                    throw new InvalidOperationException(latch.FailureMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Wait()
        {
            var prevSense = _sense;

            // The last thread to arrive (count reaches zero, or the barrier has a count of one)
            // restores the count and releases the round. For example, with a count of 3 and Even
            // sense, two threads take the count to 2 and 1 and wait on _odd. The third takes it to
            // 0, resets it to 3, flips the sense to Odd and sets _odd, so the next round waits on
            // _even.
            if (1 == _threadCount || Interlocked.Decrement(ref _threadCount) == 0)
            {
                _threadCount = _origThreadCount;
                _sense = (prevSense == Sense.Even) ? Sense.Odd : Sense.Even;
                if (prevSense == Sense.Even)
                {
                    _even.Reset();
                    _odd.Set();
                }
                else
                {
                    _odd.Reset();
                    _even.Set();
                }
            }
            else
                (prevSense == Sense.Even ? _odd : _even).WaitOne();
        }

        class TaskWorker
        {
            readonly CountdownLatch _latch;
            readonly Barrier _barrier;
            readonly ExecuteParallelCallback[] _callbacks;
            [ThreadStatic]
            static int _threadIndex;
            int _threadIndexCounter = -1;

            public TaskWorker(CountdownLatch latch, Barrier barrier, ExecuteParallelCallback[] callbacks)
            {
                _latch = latch;
                _barrier = barrier;
                _callbacks = callbacks;
            }

            public void Execute()
            {
                // Indices run from 0 to threadCount-1 because the shared counter starts at -1.
                // Each index is kept per thread.
                _threadIndex = Interlocked.Increment(ref _threadIndexCounter);
                string failMessage = null;

                foreach (ExecuteParallelCallback c in _callbacks)
                {
                    try { c(_threadIndex); }
                    catch (Exception e) { failMessage ??= e.Message; }
                    // Threads still wait here after a failing callback, so the others are not left
                    // blocked at this round.
                    _barrier.Wait();
                }

                if (failMessage == null) _latch.SignalSuccess();
                else _latch.SignalFailure(failMessage);
            }
        }


    }
}
