/*
 * Holds the outcome of one delegate call from the iteration helpers: either a value with HasResult
 * true, or the thrown exception with HasResult false and Result left at default. The constructors
 * are internal, so outside code only receives these results.
 */
using System;

namespace Renlerio.Core.Utility
{
    public struct IterableDelegateResult<TResult>
	{
		public readonly TResult Result;
		public readonly Exception Exception;
		public readonly bool HasResult;

		internal IterableDelegateResult(TResult result)
		{
			Result = result;
			HasResult = true;
			Exception = null;
		}

		internal IterableDelegateResult(Exception exception)
		{
			Result = default(TResult);
			HasResult = false;
			Exception = exception;
		}
	}
}
