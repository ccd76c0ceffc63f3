using System;

namespace Renlerio.Core.Utility
{
  /// <summary>
  /// Indications for the range bounds checking behavior for the
  /// Decimal.IsInRangeOf method.
  /// </summary>
  [Flags]
  public enum RangeBoundsCheck
  {
    /// <summary>
    /// Specifies that an item can be both equal to its minimum value and maximum
    /// value while being considered "in range" (bounds are <em>inclusive</em>).
    /// </summary>
    Inclusive = 0,

    /// <summary>
    /// Specifies that an item can be equal to its maximum value, but not its
    /// minimum value while being considered "in range" (only high bound is <em>
    /// inclusive</em>).
    /// </summary>
    ExcludeMin = 1,

    /// <summary>
    /// Specifies that an item can be equal to its minimum value, but not its
    /// maximum value while being considered "in range" (only low bound is <em>
    /// inclusive</em>).
    /// </summary>
    ExcludeMax = 2,

    /// <summary>
    /// Specifies that an item cannot be neither equal to its minimum value,
    /// nor can it be equal to its maximum value while being considered "in range"
    /// (bounds are <em>exclusive</em>).
    /// </summary>
    Exclusive = 3
  }
}
