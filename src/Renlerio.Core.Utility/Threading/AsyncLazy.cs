using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Renlerio.Core.Utility.Threading
{
    /// <summary>
    /// Async version of a Lazy evaluation object.
    /// </summary>
    public sealed class AsyncLazy<T>
    {
        /// <summary>
        /// Lazy's default thread-safe mode runs the factory at most once. Every awaiter shares the
        /// same task, so a faulted result is kept and never retried.
        /// </summary>
        readonly Lazy<Task<T>> _instance;

        /// <summary>
        /// Starts the lazy evaluation
        /// </summary>
        /// <param name="factory">The function which provides the lazy value</param>
        public AsyncLazy(Func<T> factory)
        {
            // Task.Run keeps the factory's synchronous work off the thread that first awaits.
            _instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        /// <summary>
        /// Starts the lazy evaluation as an extended task
        /// </summary>
        /// <param name="factory">Function which returns the task providing the result of the operation.</param>
        public AsyncLazy(Func<Task<T>> factory)
        {
            // This Task.Run overload unwraps the inner task, so the stored task completes with the
            // inner result rather than a nested task.
            _instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        /// <summary>
        /// Gets an awaitable object that will evaluate the value.
        /// </summary>
        public TaskAwaiter<T> GetAwaiter()
        {
            // The first await creates and starts the task; later awaits reuse it.
            return _instance.Value.GetAwaiter();
        }


        /// <summary>
        /// Forces the evaluation to start if it hasn't already.
        /// </summary>
        public void Start()
        {
            // Reading Value is what starts the work; the task itself is not needed here.
            var cachedTask = _instance.Value;
        }
    }

    /// <summary>
    /// Async version of a Lazy evaluation object.
    /// </summary>
    public sealed class AsyncLazy
    {
        /// <summary>
        /// Even this already-completed work goes through Task.Run once, on first access.
        /// </summary>
        public static AsyncLazy Completed = new AsyncLazy(() => Task.CompletedTask);

        readonly Lazy<Task> _instance;

        /// <summary>
        /// Starts the lazy evaluation
        /// </summary>
        /// <param name="factory">The function which provides the lazy value</param>
        public AsyncLazy(Action factory)
        {
            _instance = new Lazy<Task>(() => Task.Run(factory));
        }

        /// <summary>
        /// Starts the lazy evaluation as an extended task
        /// </summary>
        /// <param name="factory">Function which returns the task providing the result of the operation.</param>
        public AsyncLazy(Func<Task> factory)
        {
            _instance = new Lazy<Task>(() => Task.Run(factory));
        }

        /// <summary>
        /// Gets an awaitable object that will evaluate the value.
        /// </summary>
        public TaskAwaiter GetAwaiter()
        {
            return _instance.Value.GetAwaiter();
        }


        /// <summary>
        /// Forces the evaluation to start if it hasn't already.
        /// </summary>
        public void Start()
        {
            var cachedTask = _instance.Value;
        }
    }
}
