namespace Renlerio.Core.Utility.Xml
{
  /// <summary>
  /// Specifies whether a node to place should be before or after another node.
  /// </summary>
  public enum NodePlacement
  {
    /// <summary>
    /// The node to place should be placed before an existing node.
    /// </summary>
    Before,

    /// <summary>
    /// The node to place should be placed after an existing node.
    /// </summary>
    After
  }
}
