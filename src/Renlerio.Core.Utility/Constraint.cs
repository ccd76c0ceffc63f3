/*
 * Holds an optional bound of a comparable value type, or a reference to another property written
 * as "[Category.Property]". An empty string or "*" means unconstrained. Parse builds an instance
 * from text, and ToString emits those same forms. IsModified is raised only by the Value setter on
 * a real change, and Reset clears it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Renlerio.Core.Utility
{	
	[SuppressMessage("ReSharper", "StaticMemberInGenericType")]
	public sealed class Constraint<T>
			where T : struct, System.IComparable<T>
	{
		private T? _value;

		private Constraint(string constraint)
		{
			if (string.IsNullOrEmpty(constraint) || string.Equals(constraint, "*"))
				_value = null;
			else
			{
				if (constraint.StartsWith("[") && constraint.EndsWith("]"))
				{
					var index = constraint.IndexOf('.');

					if (index > -1)
					{
						// Example: in "[Cat.Prop]" the first dot is at 4, which gives CategoryId
						// "Cat" and PropertyId "Prop". "[.Prop]" gives an empty CategoryId, which
						// IsRelativeProperty reports. Text without brackets and a dot falls
						// through to value conversion.
						CategoryId = constraint.Substring(1, index - 1);
						PropertyId = constraint.Substring(index + 1, constraint.Length - index - 2);
						return;
					}
				}

				CategoryId = null;
				PropertyId = null;

				try
				{
					// Any conversion failure leaves the constraint without a value instead of
					// throwing.
					var value = System.Convert.ChangeType(constraint, typeof(T));

					if (value != null)
					{
						_value = (T)value;
					}
				}
				catch
				{
					_value = null;
				}
			}
		}

		public Constraint(T? constraint)
		{
			_value = constraint;
		}

		public Constraint(T constraint)
		{
			_value = constraint;
		}

		[Pure]
		public static Constraint<T> Parse(string constraint)
		{
			return new Constraint<T>(constraint);
		}

		/// <summary>
		/// The copy starts with IsModified false, whatever the source's flag is.
		/// </summary>
		[Pure]
		public Constraint<T> Copy() => 
			new Constraint<T>(Value) {CategoryId = CategoryId, PropertyId = PropertyId};

		public void Reset() => 
			IsModified = false;

		#region Properties

		public T? Value
		{
			get => _value;

			set
			{
				// A change is going from having a value to not having one, or the reverse, or two
				// values whose CompareTo isn't 0. Assigning an equal value leaves IsModified
				// alone.
				if (_value.HasValue != value.HasValue ||
					(_value.HasValue && value.HasValue && _value.Value.CompareTo(value.Value) != 0))
				{
					_value = value;
					IsModified = true;
				}
			}
		}

		public string CategoryId { get; private set; }

		public string PropertyId { get; private set; }

		public bool IsModified { get; private set; }

		public bool IsRelativeProperty => IsProperty && string.IsNullOrEmpty(CategoryId);

		public bool IsProperty => !string.IsNullOrEmpty(PropertyId);

		#endregion

		public bool IsConstrained => Value.HasValue || IsProperty;

		public override string ToString() => 
			IsConstrained ? 
			IsProperty ? 
			"[" + CategoryId + "." + PropertyId + "]" 
			: Value.ToString() : "*";
	}
}
