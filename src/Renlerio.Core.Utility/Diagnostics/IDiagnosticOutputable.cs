/*
 * Declares one method that renders an object as debug text, given a line prefix.
 */
namespace Renlerio.Core.Utility.Diagnostics
{
  public interface IDiagnosticOutputable
  {
    string ToDebugString(string linePrefix = "");
  }

}
