/*
 * Builds a delimited list that keeps each distinct item once. Items are the keys of _items, and
 * each int value counts repeat appends, starting at 0. ToString joins the keys with Delimiter, and
 * EnumParts packs them into delimited chunks no longer than a given length. As in DelimitedString,
 * null or empty input becomes an empty item only under IncludeDelimiter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.Core.Utility
{
	[System.Diagnostics.DebuggerStepThrough]
	public sealed class UniqueDelimitedString
	{
		public const string DefaultDelimiter = ",";

		private readonly NullEmptyTreatment _nullEmpty;
		
		public UniqueDelimitedString() : 
			this(NullEmptyTreatment.IncludeDelimiter, DefaultDelimiter) { }

		public UniqueDelimitedString(NullEmptyTreatment nullEmpty) : 
			this(nullEmpty, DefaultDelimiter) { }

		private readonly CaseInsensitiveDictionary<int> _items = new CaseInsensitiveDictionary<int>();

		public UniqueDelimitedString(NullEmptyTreatment nullEmpty, string delimiter)
		{
			_nullEmpty = nullEmpty;
			Delimiter = delimiter;
		}

		public string Delimiter { get; set; }

		public void Append(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				if (_nullEmpty == NullEmptyTreatment.IncludeDelimiter)
					append(string.Empty);
			}
			else
				append(value);
		}
			
		public void AppendIfTrue(bool condition, string value)
		{
			if (condition) 
				Append(value);
		}

		private void append(string item)
		{
			// A repeat only raises its count, so the key stays once in the output.
			if (_items.ContainsKey(item))
				_items[item]++;
			else
				_items.Add(item, 0);
		}

		public override string ToString() =>
			string.Join(Delimiter, _items.Keys.ToArray());

		// ReSharper disable once CommentTypo
		/// <summary>
		/// splits this string into chunks that don't exceed the given split length.
		/// Only splits on a the given delimiter to maintain the integrity of each split
		/// </summary>
		public IEnumerable<string> EnumParts(int maxListLength)
		{
			StringBuilder sb = null;
			var len = 0;

			// This is greedy packing, where len is the size the chunk would have with item added.
			// With "," and a maximum of 5, the items "ab", "cd", "ef" yield "ab,cd" and then "ef".
			// An item longer than the maximum still gets a chunk of its own, and no items yield
			// nothing.
			foreach (var item in _items.Keys)
			{
				if (sb == null)
				{
					sb = new StringBuilder(item);
					len = item.Length;
				}
				else
				{
					len += Delimiter.Length + item.Length;

					if (len <= maxListLength)
					{
						if (sb != null)
						{
							sb.Append(Delimiter);
							sb.Append(item);
						}
					}
					else
					{
						yield return sb.ToString();
						sb = new StringBuilder(item);
						len = item.Length;
					}
				}
			}

			// This emits the last chunk, which the loop never yields itself.
			if (sb != null)
			{
				yield return sb.ToString();
			}
		}
	}
}
