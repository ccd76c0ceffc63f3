/*
 * Tests AsyncLazy, the lock-step Barrier.ExecuteParallel runner and CountdownLatch.
 * ExecuteParallel takes a thread count and one or more callbacks, and each callback receives the
 * zero-based thread index. The facts check that every thread finishes a step before any thread
 * starts the next, how a failing callback surfaces, and that numbering restarts in each run. The
 * Barrier alias selects the library type over System.Threading.Barrier.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Renlerio.Core.Utility.Threading;
using Xunit;
using Barrier = Renlerio.Core.Utility.Threading.Barrier;

namespace Renlerio.Core.Utility.Tests
{
    public class ThreadingTests
    {
        [Fact]
        public async Task J43_AsyncLazyRunsTheFactoryOnce()
        {
            var calls = 0;
            var lazy = new AsyncLazy<int>(() => Interlocked.Increment(ref calls) * 42);
            // Construction does not run the factory. The first await runs it, and later awaits
            // reuse its result.
            Assert.Equal(0, calls);
            Assert.Equal(42, await lazy);
            Assert.Equal(42, await lazy);
            Assert.Equal(1, calls);

            var started = new AsyncLazy<int>(async () => { await Task.Yield(); return Interlocked.Increment(ref calls); });
            started.Start();
            // Calling Start twice still runs the factory only once, so calls moves from 1 to 2.
            started.Start();
            Assert.Equal(2, await started);

            var ran = 0;
            var plain = new AsyncLazy(() => { Interlocked.Increment(ref ran); });
            Assert.Equal(0, ran);
            plain.Start();
            await plain;
            await plain;
            Assert.Equal(1, ran);

            await new AsyncLazy(async () => { await Task.Yield(); Interlocked.Increment(ref ran); });
            Assert.Equal(2, ran);
            await AsyncLazy.Completed;
        }

        [Fact]
        public void J44_ExecuteParallelRunsEachCallbackOnEveryThreadInLockStep()
        {
            var firstStep = 0;
            var sawAllFirst = new ConcurrentBag<bool>();
            var threads = new ConcurrentBag<int>();

            // The second callback reads firstStep on every thread and sees 3. So no thread starts
            // step two until all three threads have finished step one.
            Barrier.ExecuteParallel(3, new ExecuteParallelCallback[]
            {
                i => { threads.Add(i); Interlocked.Increment(ref firstStep); },
                i => sawAllFirst.Add(Volatile.Read(ref firstStep) == 3),
            });

            Assert.Equal(new[] { 0, 1, 2 }, threads.OrderBy(i => i));
            Assert.Equal(new[] { true, true, true }, sawAllFirst);
        }

        [Fact]
        public void J44_ExecuteParallelReportsAFailingCallback()
        {
            var secondStep = new ConcurrentBag<int>();

            // The ArgumentException thrown on thread 1 comes back as an InvalidOperationException
            // with the same message. The second step still ran on both threads.
            var error = Assert.Throws<InvalidOperationException>(() => Barrier.ExecuteParallel(2, new ExecuteParallelCallback[]
            {
                i => { if (i == 1) throw new ArgumentException("bad input"); },
                i => secondStep.Add(i),
            }));

            Assert.Equal("bad input", error.Message);
            Assert.Equal(new[] { 0, 1 }, secondStep.OrderBy(i => i));
        }

        [Fact]
        public void J44_ExecuteParallelNumbersThreadsFromZeroInEveryRun()
        {
            for (var run = 0; run < 2; run++)
            {
                var threads = new ConcurrentBag<int>();
                Barrier.ExecuteParallel(3, i => threads.Add(i));
                Assert.Equal(new[] { 0, 1, 2 }, threads.OrderBy(i => i));
            }
        }

        [Fact]
        public void J44_CountdownLatchSuccessFailureAndReset()
        {
            using (var latch = new CountdownLatch(3))
            {
                latch.SignalSuccess();
                Assert.Equal(2, latch.RemainingThreadCount);
                // Reset throws while the count has not yet reached zero.
                Assert.Throws<InvalidOperationException>(latch.Reset);
                latch.SignalFailure("first failure");
                // Failures also count down, and only the first failure's message is kept. Once the
                // count reaches zero, Wait returns.
                latch.SignalFailure("second failure");
                latch.Wait();

                Assert.False(latch.Successful);
                Assert.Equal("first failure", latch.FailureMessage);

                // Reset restores the starting count and clears the failure state.
                latch.Reset();
                Assert.Equal(3, latch.RemainingThreadCount);
                Assert.True(latch.Successful);
                Assert.Null(latch.FailureMessage);
            }
        }
    }
}
