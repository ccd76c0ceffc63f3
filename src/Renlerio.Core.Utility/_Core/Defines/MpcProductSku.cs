using System;
using System.Xml.Serialization;

namespace Renlerio.Core.Utility
{
  /// <summary>
  /// Models all the product purchase SKUs that the product currently allows.
  /// </summary>
  public enum MpcProductSku : Int16
  {
    /// <summary>
    /// Indicates that a DMDC license has not been registered.  Enforcement of the
    /// registration license is subject to a dialog nudge to install a license.
    /// </summary>
    Unregistered = 0,

    /// <summary>
    /// Indicates that a product is programmatically downgraded as a "Quick Quote"
    /// clone discounted installation.
    /// </summary>
    [XmlEnum("Quick Quote")]
    QuickQuote = 1,

    /// <summary>
    /// Indicates that a product is the base-line Standard operating product.
    /// </summary>
    Standard = 2,

    /// <summary>
    /// Indicates that a product is programmatically upleveled as "Professional".
    /// </summary>
    Professional = 3
  }
}
