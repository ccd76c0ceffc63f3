/*
 * Collects strings in order and joins them with Delimiter in ToString. It keeps a running total of
 * item characters, so the joined size is known without building the string. Every Append goes
 * through the private append, which keeps Length in step with the list; Clear resets both.
 * NullEmptyTreatment decides whether null or empty items are kept as empty entries
 * (IncludeDelimiter) or dropped. Parse splits text and Build joins a sequence, both through that
 * same Append path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.Core.Utility
{
	[System.Diagnostics.DebuggerStepThrough]
	public sealed class DelimitedString : IEnumerable<string>
	{
		private const NullEmptyTreatment DefaultNullEmptyTreatment = NullEmptyTreatment.IncludeDelimiter;
		public const string DefaultDelimiter = ",";

		public DelimitedString() : 
			this(DefaultNullEmptyTreatment, DefaultDelimiter) { }

		public DelimitedString(string delimiter) : 
			this(DefaultNullEmptyTreatment, delimiter) { }

		private readonly List<string> _list = new List<string>();

		public DelimitedString(NullEmptyTreatment nullEmpty, string delimiter = DefaultDelimiter)
		{
			NullEmptyTreatment = nullEmpty;
			Delimiter = delimiter;
			Length = 0;
		}

		#region properties

		public string Delimiter { get; set; }

		public int Length { get; private set; }

		/// <summary>
		/// Example: items "ab" and "c" with "," give Length 3 and TotalLength 4. The current
		/// Delimiter is used, so changing it later still gives the right total. Zero or one item
		/// adds no delimiter length.
		/// </summary>
		public int TotalLength =>
			
			string.IsNullOrEmpty(Delimiter) == false && _list.Count > 1 ? 
				Length + Delimiter.Length * (_list.Count - 1) : Length;

		public NullEmptyTreatment NullEmptyTreatment { get; private set; }

		#endregion

		public string this[int index] => _list[index];

		public static string Build(IEnumerable<string> values, string delimiter = DefaultDelimiter, NullEmptyTreatment nullEmpty = NullEmptyTreatment.IncludeDelimiter)
		{
			var result = new DelimitedString(nullEmpty, delimiter);
			result.AppendRange(values);
			return result.ToString();
		}

		public static DelimitedString Parse(string value, string delimiter = DefaultDelimiter, NullEmptyTreatment nullEmpty = NullEmptyTreatment.IncludeDelimiter)
		{
			var ds = new DelimitedString(nullEmpty, delimiter);
			
			if (string.IsNullOrEmpty(value)) 
				return ds;

			// With ExcludeDelimiter, Split drops empty tokens. Otherwise empty tokens reach
			// Append, which keeps them only under IncludeDelimiter, so by default "a,,b" yields
			// "a", "", "b".
			var options = nullEmpty == NullEmptyTreatment.ExcludeDelimiter ? 
				StringSplitOptions.RemoveEmptyEntries : 
				StringSplitOptions.None;
				
			var tokens = value.Split(new[] {delimiter}, options);

			foreach (var item in tokens)
			{
				ds.Append(item);
			}

			return ds;
		}

		/// <summary>
		/// Matching ignores case by default.
		/// </summary>
		public bool Contains(string item, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase) => 
			_list.Any(entry => entry.Equals(item, comparison));

		public void Clear()
		{
			_list.Clear();
			Length = 0;
		}

		public void Append(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				// Null is stored as an empty string, so append can always read its Length.
				if (NullEmptyTreatment == NullEmptyTreatment.IncludeDelimiter)
					// ReSharper disable once AssignNullToNotNullAttribute
					append(string.Empty);
			}
			else
				append(value);
		}

		public void AppendRange(IEnumerable<string> values)
		{
			foreach (var value in values)
				Append(value);
		}

		public void AppendIfTrue(bool condition, string value)
		{
			if (condition) 
				Append(value);
		}

		public void AppendRangeIfTrue(bool condition, IEnumerable<string> values)
		{
			if (condition) 
				AppendRange(values);
		}

		public override string ToString() => string.Join(Delimiter, _list);

		private void append(string value)
		{
			_list.Add(value);
			Length += value.Length;
		}

		#region IEnumerable

		public IEnumerator<string> GetEnumerator() => _list.GetEnumerator();

		IEnumerator<string> IEnumerable<string>.GetEnumerator() => _list.GetEnumerator();

		/// <summary>
		/// The non-generic enumerator is served by the generic one.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => 
			((IEnumerable<string>)this).GetEnumerator();

		#endregion
	}
}
