#region Using directives


#endregion // Using directives


namespace Renlerio.Core.Utility.Threading
{
  /// <summary>
  /// A method implemented by callers that run work in parallel.  Every
  /// instance of this method is invoked with the index of the thread that
  /// runs it.
  /// </summary>
  public delegate void ExecuteParallelCallback(int threadIndex);
}
