namespace Renlerio.Core.Utility
{
  /// <summary>
  /// The different ways that unconstrained ranges (that form either a half range
  /// or an empty range) are represented as strings.
  /// </summary>
  public enum UnconstrainedRangeStringBehavior
  {
    /// <summary>
    /// A default unconstrained range string output is one that is defined by each
    /// range type.
    /// </summary>
    Default,

    /// <summary>
    /// The output fo a null string will be the word "null".
    /// </summary>
    Null,

    /// <summary>
    /// The output of an empty string will be the closed empty braces "{}".
    /// </summary>
    Empty
  }
}
