using System;

namespace Renlerio.Core.Utility
{
  /// <summary>
  /// Returns the item paired with a flag through its out tuple, and reports success by its return
  /// value.
  /// </summary>
  internal delegate bool WalkPatternExtract<T>(out ValueTuple<T, bool> item);
  /// <summary>
  /// Takes the item and its flag as separate arguments.
  /// </summary>
  internal delegate void WalkPatternInject<in T>(T item, bool ignoreChildren);

  /// <summary>
  /// Enumerates how a recursive tree walker should return items in their tree.
  /// </summary>
  public enum HierarchyWalkPattern
  {
    /// <summary>
    /// Indicates that a walker should walk the tree in a depth first pattern.
    /// </summary>
    DepthFirst,

    /// <summary>
    /// Indicates that a walker should walk the tree in a breadth first pattern.
    /// </summary>
    BreadthFirst
  }
}
