namespace Renlerio.Core.Utility
{
  /// <summary>
  /// The different ways that fraction can be represented as a printable string.
  /// </summary>
  public enum ImproperFractionNotation
  {
    /// <summary>
    /// Any numbers above an integer are represented at a faction (in expanded
    /// notation).  For example, 7 can be represented as 7/1.
    /// </summary>
    Improper = 0,

    /// <summary>
    /// An expression such as 7 is represented as a combination of whole numbers
    /// and remainder.  For example, 8 yields 8 1/8 whereas 1 yields an empty
    /// string as 0/8's are silently dropped.
    /// </summary>
    Mixed = 1
  }
}
