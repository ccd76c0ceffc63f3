using System.Collections.Generic;
using System.Diagnostics;

namespace Renlerio.Core.Utility
{
	[DebuggerDisplay("{FirstValue},{SecondValue}")]
    public abstract class PairBase<T1, T2>
	{
		/// <summary>
		/// Protected storage lets subclasses expose the values under their own names, such as
		/// First/Second or Id/Desc, without keeping a second copy.
		/// </summary>
		protected T1 FirstValue;
		protected T2 SecondValue;

	    protected PairBase(T1 first, T2 second)
		{
			this.FirstValue = first;
			this.SecondValue = second;
		}
	}

	/// <summary>
    /// A simple pair.
    /// </summary>
	/// <typeparam name="T1">The first type of object</typeparam>
	/// <typeparam name="T2">The second type of object</typeparam>
    [DebuggerDisplay("{First},{Second}")]
    public class Pair<T1, T2> : PairBase<T1, T2>
	{
		public Pair(T1 first, T2 second) : base(first, second)
		{
		}

		/// <summary>
		/// Pairs are mutable, so a pair shared between holders sees every change made through
		/// either one.
		/// </summary>
		public T1 First
		{
			get => this.FirstValue;
            set => this.FirstValue = value;
        }

		public T2 Second
		{
			get => this.SecondValue;
            set => this.SecondValue = value;
        }
	}

	/// <summary>
	/// A simple pair when two types agree.
	/// </summary>
	/// <typeparam name="T">The type of both objects</typeparam>
	[DebuggerDisplay("{First},{Second}")]
	public class Pair<T> : Pair<T, T>
	{
		public Pair(T first, T second) : base(first, second)
		{
		}
	}

	/// <summary>
	/// A simple pair when two types agree.
	/// </summary>
	[DebuggerDisplay("{First},{Second}")]
	public class StringPair : Pair<string, string>
	{
		public StringPair(string first, string second) : base(first, second)
		{
		}

		/// <summary>
		/// Key becomes First and Value becomes Second.
		/// </summary>
		public StringPair(KeyValuePair<string, string> pair) : base(pair.Key, pair.Value)
		{
		}
	}

	[DebuggerDisplay("{Id},{Desc}")]
	public class IdDescPair : PairBase<string, string>
	{
		public IdDescPair(string id, string desc) : base(id, desc)
		{
		}

		public string Id
		{
			get => this.FirstValue;
            set => this.FirstValue = value;
        }

		public string Desc
		{
			get => this.SecondValue;
            set => this.SecondValue = value;
        }
	}
}
