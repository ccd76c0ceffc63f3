namespace Renlerio.Core.Utility
{
  /// <summary>
  /// Enumerates whether <see cref="string.String">string</see> delimiters should
  /// be included in the output, or whether only the found item is included in the
  /// output (delimiters are discarded).
  /// </summary>
  public enum NullEmptyTreatment
  {
    /// <summary>
    /// When any <see cref="string.String">String</see> routine encounters a
    /// delimiter, whether it results from scanning empty items in a series
    /// of items separated by delimiters or whether it results simply from finding
    /// a delimiter, the delimiter is included in the output state.
    /// </summary>
    IncludeDelimiter,

    /// <summary>
    /// Only applicable for those <see cref="string.String">String</see> class
    /// functions that return resulting items, which is stored in, or an array of
    /// strings, empty or whitespace-only items are discarded.  When these functions
    /// encounter a delimiter string, whether it results from a delimiter just being
    /// encountered or it results from an empty item separated by delimiters, the
    /// delimiter string is discarded.
    /// </summary>
    ExcludeDelimiter
  }
}
