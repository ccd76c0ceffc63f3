/*
 * These tests run the directory and file helpers on real temporary folders and then delete them in
 * finally blocks. The directory tests go through one sequence of deleting and clearing steps,
 * where each step's result is the input of the next. Paths are made relative to the root and
 * sorted before comparing, so the helpers' enumeration order does not matter.
 */
using System;
using System.IO;
using System.Linq;
using Renlerio.Core.Utility.IO;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class FilesTests
    {
        /// <summary>
        /// Relative and sorted paths let asserts compare against fixed lists whatever the absolute
        /// temp path or enumeration order.
        /// </summary>
        private static string[] names(string root, string[] paths) => paths.Select(p => Path.GetRelativePath(root, p)).OrderBy(p => p).ToArray();

        private static string[] allFiles(string root) => names(root, Directory.GetFiles(root, "*", SearchOption.AllDirectories));

        [Fact]
        public void J34_DirectoryExtHousekeeping()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            try
            {
                Directory.CreateDirectory(Path.Combine(root, "sub", "deep"));
                foreach (var file in new[] { "a.txt", "b.log", "sub/c.txt", "sub/deep/d.txt" })
                    File.WriteAllText(Path.Combine(root, file), file);

                // GetTree lists subdirectories at all depths but leaves out the root. A depth of 1
                // stops after the first level, and true adds the root itself as ".".
                Assert.Equal(new[] { "sub", "sub/deep" }, names(root, DirectoryExt.GetTree(root)));
                Assert.Equal(new[] { "sub" }, names(root, DirectoryExt.GetTree(root, 1)));
                Assert.Equal(new[] { ".", "sub" }, names(root, DirectoryExt.GetTree(root, true, 1)));
                Assert.Equal(new[] { ".", "sub", "sub/deep" }, names(root, DirectoryExt.GetTree(root, true)));
                // A missing directory gives empty results instead of an exception. SafeGetFiles
                // looks only at the top level.
                Assert.Empty(DirectoryExt.GetTree(Path.Combine(root, "missing")));
                Assert.Equal(new[] { "a.txt" }, names(root, DirectoryExt.SafeGetFiles(root, "*.txt")));
                Assert.Empty(DirectoryExt.SafeGetFiles(Path.Combine(root, "missing")));

                // DeleteFiles only works at the top level unless true is passed. With no pattern
                // it deletes every file.
                DirectoryExt.DeleteFiles(root, "*.txt");
                Assert.Equal(new[] { "b.log", "sub/c.txt", "sub/deep/d.txt" }, allFiles(root));
                DirectoryExt.DeleteFiles(root, "*.txt", true);
                Assert.Equal(new[] { "b.log" }, allFiles(root));
                DirectoryExt.DeleteFiles(root);
                Assert.Empty(allFiles(root));

                File.WriteAllText(Path.Combine(root, "e.txt"), "e");
                File.WriteAllText(Path.Combine(root, "sub", "deep", "f.txt"), "f");
                // Files are deleted throughout, but both subdirectories remain.
                DirectoryExt.ClearFilesRecursively(root);
                Assert.Empty(allFiles(root));
                Assert.Equal(2, DirectoryExt.GetTree(root).Length);

                File.WriteAllText(Path.Combine(root, "g.txt"), "g");
                // Clear removes only subdirectories or only files when asked, and both by default.
                DirectoryExt.Clear(root, DirectoryContents.Directories);
                Assert.Equal(new[] { "g.txt" }, names(root, Directory.GetFileSystemEntries(root)));
                Directory.CreateDirectory(Path.Combine(root, "h"));
                DirectoryExt.Clear(root, DirectoryContents.Files);
                Assert.Equal(new[] { "h" }, names(root, Directory.GetFileSystemEntries(root)));
                File.WriteAllText(Path.Combine(root, "i.txt"), "i");
                DirectoryExt.Clear(root);
                Assert.Empty(Directory.GetFileSystemEntries(root));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void J35_DirectoryExtIsEmpty()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            try
            {
                Assert.True(DirectoryExt.IsEmpty(root));
                // A relative path works too. A missing directory is not reported as empty.
                Assert.True(DirectoryExt.IsEmpty(Path.GetRelativePath(Environment.CurrentDirectory, root)));
                File.WriteAllText(Path.Combine(root, "file.txt"), "x");
                Assert.False(DirectoryExt.IsEmpty(root));
                Assert.False(DirectoryExt.IsEmpty(Path.Combine(root, "missing")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void J36_DirectoryProvisionerCreatesAndRemovesAUniqueTempRoot()
        {
            string root;
            using (var provisioner = new DirectoryProvisioner())
            {
                // The root path is fixed under the temp folder, but the folder does not exist
                // until something is created in it.
                root = provisioner.RootDirectory;
                Assert.StartsWith(Path.GetTempPath(), root);
                Assert.False(provisioner.RootDirectoryExists());

                var child = provisioner.CreateSubDirectory("child");
                Assert.Equal(Path.Combine(root, "child"), child);
                Assert.True(Directory.Exists(child));
                Assert.True(provisioner.RootDirectoryExists());
                // With no name an arbitrary subdirectory is created. CreateRootDirectory on an
                // existing root just returns its path.
                Assert.True(Directory.Exists(provisioner.CreateSubDirectory()));
                Assert.Equal(root, provisioner.CreateRootDirectory());
            }
            // Disposing deletes the whole root tree.
            Assert.False(Directory.Exists(root));

            // AutoCreate creates the root in the constructor, and each instance gets its own root
            // path.
            using (var provisioner = new DirectoryProvisioner(DirectoryProvisioner.CreateBehavior.AutoCreate))
            {
                Assert.True(provisioner.RootDirectoryExists());
                Assert.NotEqual(root, provisioner.RootDirectory);
            }
        }

        [Fact]
        public void J37_FileUtilFindsTheProcessesHoldingAFileOpen()
        {
            var path = Path.GetTempFileName();
            try
            {
                Assert.False(FileUtil.IsLocked(path));
                Assert.Empty(FileUtil.IdentifyLockingProcesses(path));

                // Opening the file with FileShare.ReadWrite still counts as a lock, and the holder
                // reported is this process.
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    Assert.True(FileUtil.IsLocked(path));
                    Assert.Contains(Environment.ProcessId, FileUtil.IdentifyLockingProcesses(path).Select(p => p.Id));
                    // The predicate filters which processes count. With this process excluded, no
                    // other holder remains.
                    Assert.False(FileUtil.IsLocked(path, p => p.Id != Environment.ProcessId));
                }

                Assert.False(FileUtil.IsLocked(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
