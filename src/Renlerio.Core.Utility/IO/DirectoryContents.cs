using System;

namespace Renlerio.Core.Utility.IO
{
  /// <summary>
  /// Indications for which types of files system items types should be included
  /// in the results of a directory enumeration.
  /// </summary>
  [Flags]
  public enum DirectoryContents
  {
    /// <summary>
    /// Results from enumeration will include only files.
    /// </summary>
    Files = 1,
    /// <summary>
    /// Results from enumeration will include only directories.
    /// </summary>
    Directories = 2,
    /// <summary>
    /// Results from enumeration will include both files and directories.
    /// </summary>
    All = 3
  }
}
