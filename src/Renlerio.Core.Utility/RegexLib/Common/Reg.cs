using System.Text.RegularExpressions;

namespace Renlerio.Core.Utility.RegexLib.Common
{
  /// <summary>
  /// Identifier allows word characters and hyphens, with surrounding whitespace, captured as ID.
  /// SqlIdentifier allows up to four dot-separated, optionally bracketed parts.
  /// </summary>
  public static class Reg
  {
    /// <summary>
    /// Regular expression for an valid articulation (e.g. variable name)
    /// </summary>
    public static Regex Identifier = new Regex(@"^\s*?(?'ID'[-\w]+)\s*?$", RegexOptions.Singleline);

    /// <summary>
    /// Regular expression for an valid SQL server identifier
    /// </summary>
    public static Regex SqlIdentifier = new Regex(@"^[@#]{0,2}(\[?[A-Z_][\w_@$#]*\]?)(?:\.(\[?[A-Z_][\w_@$#]*\]?)){0,3}$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

  }
}
