using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace Renlerio.Core.Utility.IO
{
  /// <summary>
  /// Deletion order in this class is always files before subdirectories. Every listing is taken in
  /// full before anything is deleted.
  /// </summary>
  [System.Diagnostics.DebuggerStepThrough()]
  public static class DirectoryExt
  {
    /// <summary>
    /// Deletes the contents of the directory from disk
    /// </summary>
    /// <param name="directoryName">Directory name.</param>
    public static void Clear(string directoryName)
    {
      Clear(directoryName, DirectoryContents.All);
    }

    /// <summary>
    /// Deletes the contents of the directory from disk
    /// </summary>
    /// <param name="directoryName">Directory name.</param>
    /// <param name="toDelete"></param>
    public static void Clear(string directoryName, DirectoryContents toDelete)
    {
      // The two flags are tested independently. A value carrying both clears the files first, then
      // the subdirectories.
      if ((toDelete & DirectoryContents.Files) > 0)
      {
        string[] files = Directory.GetFiles(directoryName);
        foreach (string s in files) File.Delete(s);
      }
      if ((toDelete & DirectoryContents.Directories) > 0)
      {
        string[] directories = Directory.GetDirectories(directoryName);
        // The recursive flag removes each subdirectory together with everything beneath it.
        foreach (string s in directories) Directory.Delete(s, true);
      }
    }


    /// <summary>
    /// Recursively deletes the contents of the directory from disk, directories are not removed.
    /// </summary>
    /// <param name="directoryName">Directory name.</param>
    public static void ClearFilesRecursively(string directoryName)
    {
      // Files at this level go first, then each subdirectory is visited. Directories are never
      // deleted, so the folder tree keeps its shape.
      Clear(directoryName, DirectoryContents.Files);
      string[] subdirectories = Directory.GetDirectories(directoryName);
      foreach (string subdir in subdirectories)
        ClearFilesRecursively(subdir);
    }

    /// <summary>
    /// Deletes the files matching the specified pattern
    /// </summary>
    /// <param name="directoryName"></param>
    public static void DeleteFiles(string directoryName)
    {
      // Matches every file in the top directory only; subdirectories are left alone.
      DeleteFiles(directoryName, @"*.*", false);
    }
    /// <summary>
    /// Deletes the files matching the specified pattern
    /// </summary>
    /// <param name="directoryName"></param>
    /// <param name="pattern"></param>
    /// <param name="subDirectories">If true, will also delete matching files in subdirectories</param>
    public static void DeleteFiles(string directoryName, string pattern, bool subDirectories = false)
    {
      // The full list of matching paths is gathered before the first delete. With AllDirectories
      // the search covers the whole subtree.
      string[] files = Directory.GetFiles(directoryName, pattern, subDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
      foreach (string filename in files)
        File.Delete(filename);
    }

    /// <summary>
    /// Determines if the directory is empty or not.
    /// </summary>
    /// <param name="directoryName">The name of the directory to check.</param>
    /// <returns></returns>
    public static bool IsEmpty(string directoryName)
    {
      // FindFirstFile returns -1 on failure. A directory that cannot be opened, including one that
      // does not exist, reports false.
      var INVALID_HANDLE_VALUE = new IntPtr(-1);

      NativeMethods.WIN32_FIND_DATA findData;
      IntPtr findHandle = IntPtr.Zero;

      try
      {
        // The \\?\ prefix lifts the 260-character path limit but turns off path normalisation, so
        // the path is made absolute first. The "*" lists every entry.
        findHandle = NativeMethods.FindFirstFile(@"\\?\" + Path.Combine(Path.GetFullPath(directoryName), "*"), out findData);
        if (INVALID_HANDLE_VALUE == findHandle)
        {
          return false;
        }

        do
        {
          // "." and ".." are skipped. The first other name ends the scan, so cost does not grow
          // with the size of the directory.
          if (".." != findData.cFileName && "." != findData.cFileName)
            return false;  // found an actual file in the directory...

        } while (NativeMethods.FindNextFile(findHandle, out findData));
        // didn't find any files, not counting . and ..
        return true;
      }
      finally
      {
        // A zero handle means FindFirstFile threw before assigning one, so there is nothing to
        // close.
        if (IntPtr.Zero != findHandle) NativeMethods.FindClose(findHandle);
      }
    }

    /// <summary>
    /// Searches the top directory only. A missing directory yields an empty array. Any other error
    /// also yields an empty array unless throwOnError is set, and then the original exception is
    /// rethrown.
    /// </summary>
    public static string[] SafeGetFiles(string path, string searchPattern = @"*.*", bool throwOnError = false)
    {
      try
      {
        if (Directory.Exists(path))
        {
          return Directory.GetFiles(path, searchPattern);
        }
        return new string[] { };
      }
      catch (Exception)
      {
        if (throwOnError) throw;
        return new string[] { };
      }
    }


    /// <summary>
    /// These layouts are passed to kernel32 directly. Field order and sizes must stay exactly as
    /// declared.
    /// </summary>
    private static class NativeMethods
    {
      private const int MAX_PATH = 260;
      private const int MAX_ALTERNATE = 14;

      /// <summary>
      /// Unicode charset pairs with the wide-character entry points. Names are fixed buffers of 260
      /// and 14 characters.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      public struct WIN32_FIND_DATA
      {
        public FileAttributes dwFileAttributes;
        public FILETIME ftCreationTime;
        public FILETIME ftLastAccessTime;
        public FILETIME ftLastWriteTime;
        public int nFileSizeHigh;
        public int nFileSizeLow;
        public int dwReserved0;
        public int dwReserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
        public string cFileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ALTERNATE)]
        public string cAlternate;
      }

      /// <summary>
      /// A 64-bit time split into low and high 32-bit halves.
      /// </summary>
      public struct FILETIME
      {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
      }

      [DllImport("kernel32", CharSet = CharSet.Unicode)]
      public static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData);

      [DllImport("kernel32", CharSet = CharSet.Unicode)]
      public static extern bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData);

      [DllImport("kernel32")]
      public static extern bool FindClose(IntPtr hFindFile);
    }

    /// <summary>
    /// Gets the directories beyond the given root directory and places it into an array.
    /// </summary>
    /// <param name="rootDirectory"></param>
    /// <returns></returns>
    public static string[] GetTree(string rootDirectory) { return getFolders(rootDirectory, false, -1); }

    /// <summary>
    /// Gets the directories and subdirectories of a root directory and places
    /// it into an array. This will also include the directory passed in through rootDirectory.
    /// </summary>
    /// <param name="rootDirectory"></param>
    /// <param name="includeRootDirectory"></param>
    /// <returns></returns>
    public static string[] GetTree(string rootDirectory, bool includeRootDirectory) { return getFolders(rootDirectory, includeRootDirectory, -1); }

    /// <summary>
    /// Gets the directory tree, but with a limit to the number of subdirectories deep 
    /// the tree can go.
    /// </summary>
    /// <param name="rootDirectory"></param>
    /// <param name="depth"></param>
    /// <returns></returns>
    public static string[] GetTree(string rootDirectory, int depth) { return getFolders(rootDirectory, false, depth); }


    /// <summary>
    /// Gets the directory tree, but with a limit to the number of subdirectories deep 
    /// the tree can go.
    /// </summary>
    /// <param name="rootDirectory"></param>
    /// <param name="includeRootDirectory"></param>
    /// <param name="depth"></param>
    /// <returns></returns>
    public static string[] GetTree(string rootDirectory, bool includeRootDirectory, int depth) { return getFolders(rootDirectory, includeRootDirectory, depth); }

    /// <summary>
    /// Gets the list of folders from a specific directory and outputs them into an array.
    /// </summary>
    /// <param name="rootDirectory"></param>
    /// <param name="includeRootDirectory"></param>
    /// <param name="maxDepth"></param>
    /// <returns></returns>
    private static string[] getFolders(string rootDirectory, bool includeRootDirectory, int maxDepth)
    {
      // A missing root yields an empty array even when includeRootDirectory is true.
      if (!Directory.Exists(rootDirectory)) return new string[0];
      var list = new List<string>();
      if (includeRootDirectory) list.Add(rootDirectory);
      // The root's children are depth 1. With maxDepth 1 only immediate subfolders are returned;
      // -1 means no limit.
      recurseFolders(rootDirectory, list, 1, maxDepth);
      return list.ToArray();
    }

    private static void recurseFolders(string path, List<string> list, int depth, int maxDepth)
    {

      // Only -1 disables the limit. Example: maxDepth 2 returns children and grandchildren, and
      // the call at depth 3 returns at once. A maxDepth of 0 or another negative value returns
      // nothing below the root.
      if (-1 != maxDepth && depth > maxDepth) return;
      string[] folders = Directory.GetDirectories(path);
      foreach (string f in folders)
      {
        // Pre-order: each folder is listed before its descendants.
        list.Add(f);
        recurseFolders(f, list, depth + 1, maxDepth);
      }
    }

  }

}
