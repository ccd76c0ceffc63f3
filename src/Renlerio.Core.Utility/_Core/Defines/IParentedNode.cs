namespace Renlerio.Core.Utility
{
  /// <summary>
  /// A node whose parent can be determined. Note that hierarchical nodes do not
  /// necessarily require a parent.
  /// </summary>
  public interface IParentedNode
  {
    /// <summary>
    /// Gets the parent of the object.
    /// </summary>
    IParentedNode Parent { get; }
  }
}
