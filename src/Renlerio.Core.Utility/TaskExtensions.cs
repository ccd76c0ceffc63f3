/*
 * Reorders tasks by completion. Interleaved returns as many tasks as it received, and the n-th
 * returned task takes the outcome of the n-th input to finish, so awaiting the array in order
 * handles results as they arrive. In both overloads each finishing input runs a continuation that
 * claims the next free slot.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Renlerio.Core.Utility
{
    public static class TaskExt
    {
        public static Task<T>[] Interleaved<T>(this IEnumerable<Task<T>> tasks)
        {
            var inputTasks = tasks.ToArray();
            
            // An empty input gives an empty array.
            var buckets = new TaskCompletionSource<T>[inputTasks.Length];
            var results = new Task<T>[buckets.Length];

            for (var i = 0; i < buckets.Length; i++)
            {
                buckets[i] = new TaskCompletionSource<T>();
                results[i] = buckets[i].Task;
            }

            // Starts at -1 so the first Interlocked.Increment returns 0, and the atomic increment
            // gives concurrent completions distinct slots. Example: inputs A, B and C finishing
            // after 3 s, 1 s and 2 s fill slots 0, 1 and 2 with B, C and A.
            var nextTaskIndex = -1;
            void Continuation(Task<T> completed)
            {
                TaskCompletionSource<T> bucket = buckets[Interlocked.Increment(ref nextTaskIndex)];

                if (completed.IsFaulted)
                {
                    // A fault copies the inner exceptions and a cancellation is passed on as
                    // cancellation, so awaiting a slot throws the way the input would have.
                    if (completed.Exception?.InnerExceptions != null)
                        bucket.TrySetException(completed.Exception.InnerExceptions);
                    else
                        bucket.TrySetException(new TaskCanceledException("Unknown fault condition."));
                }
                else if (completed.IsCanceled)
                    bucket.TrySetCanceled();
                else
                    bucket.TrySetResult(completed.Result);
            }


            // ExecuteSynchronously lets the continuation run on the completing thread, and
            // CancellationToken.None means it is never cancelled.
            foreach (var inputTask in inputTasks)
                inputTask.ContinueWith(Continuation, CancellationToken.None,
                            TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            return results;
        }

        public static Task[] Interleaved(this IEnumerable<Task> tasks)
        {
            var inputTasks = tasks.ToArray();
            
            // TaskCompletionSource<bool> supplies the slots because Task<bool> is a Task. Callers
            // see only plain Task, not the true result.
            var buckets = new TaskCompletionSource<bool>[inputTasks.Length];
            var results = new Task[buckets.Length];

            for (var i = 0; i < buckets.Length; i++)
            {
                buckets[i] = new TaskCompletionSource<bool>();
                results[i] = buckets[i].Task;
            }

            var nextTaskIndex = -1;
            void Continuation(Task completed)
            {
                TaskCompletionSource<bool> bucket = buckets[Interlocked.Increment(ref nextTaskIndex)];
                
                if (completed.IsFaulted && completed.Exception != null)
                {
                    if (completed.Exception?.InnerExceptions != null)
                        bucket.TrySetException(completed.Exception.InnerExceptions);
                    else
                        bucket.TrySetException(new TaskCanceledException("Unknown fault condition."));
                }
                else if (completed.IsCanceled)
                    bucket.TrySetCanceled();
                else
                    bucket.TrySetResult(true);
            }

            foreach (var inputTask in inputTasks)
                inputTask.ContinueWith(Continuation, CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            return results;
        }
    }
}
