namespace Renlerio.Core.Utility
{
  /// <summary>
  /// The different ways that fraction strings can be generated from fractional
  /// values.
  /// </summary>
  public enum FractionFormatMode
  {
    /// <summary>
    /// When generating fractional strings round from decimal-value onto the
    /// nearest factional value with a given precision.  For example, a fractional
    /// type with a precision of 1 will yield fraction values with a denominator
    /// size of 2 (1/2/3/4/5/6/7/8/9...).
    /// </summary>
    GivenPrecision = 0,

    /// <summary>
    /// When generating fractional strings round from decimal-value onto the
    /// nearest fractional value with a given denominator size.  For example,
    /// a denominator of 32 can yield fractional values as precise as 1/32.
    /// </summary>
    GivenDenominator = 1
  }
}
