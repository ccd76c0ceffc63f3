using System;
using System.Diagnostics;
using System.IO;

#pragma warning disable 1591            // disables having to document everything

namespace Renlerio.Core.Utility.IO
{
    /// <summary>
    /// <para>
    /// Implements a root directory level and the ability to add any number and depth of
    /// subdirectories if necessary, both which are guaranteed unique on every instantiation
    /// (provided a non-volatile root location).  Releases resources on disposal, and can be
    /// used with a scoped <c>using</c> block.
    /// </para>
    /// </summary>
    [DebuggerStepThrough]
    public sealed class DirectoryProvisioner : IDisposable
    {
        /// <summary>
        /// Defer leaves the root uncreated until CreateRootDirectory or CreateSubDirectory runs.
        /// </summary>
        public enum CreateBehavior
        {
            Defer,
            AutoCreate
        }

        private readonly string _rootDirectory;


        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryProvisioner" /> class and 
        /// defers root directory creation until a method call has been placed for it.
        /// </summary>
        public DirectoryProvisioner()
            : this(CreateBehavior.Defer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryProvisioner"/> class using
        /// <see cref="Path.GetTempPath()"/> as the root directory location.
        /// </summary>
        public DirectoryProvisioner(CreateBehavior behavior)
        {
            // The random name is not checked against existing entries. The root sits directly
            // under the temp path, which Dispose relies on.
            this._rootDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            if (behavior == CreateBehavior.AutoCreate)
                this.CreateRootDirectory();
        }

        /// <summary>
        /// Determines whether the root directory exists.
        /// </summary>
        public bool RootDirectoryExists()
        {
            return Directory.Exists(_rootDirectory);
        }

        /// <summary>
        /// Gets the root directory path.
        /// </summary>
        public string RootDirectory
        {
            get { return _rootDirectory; }
        }

        /// <summary>
        /// Creates the root directory.
        /// </summary>
        /// <returns>The root directory path on success.</returns>
        public string CreateRootDirectory()
        {
            // Has no effect if the directory already exists.
            Directory.CreateDirectory(_rootDirectory);
            return _rootDirectory;
        }

        /// <summary>
        /// Creates a new subdirectory relative to the root, using a randomly-generated name.
        /// </summary>
        /// <returns>The relative subdirectory path on success.</returns>
        public string CreateSubDirectory()
        {
            return this.CreateSubDirectory(Path.GetRandomFileName());
        }

        /// <summary>
        /// Creates a new subdirectory relative to the root.
        /// </summary>
        /// <param name="directoryName">The directory name string (file system aware).</param>
        /// <returns>The relative subdirectory path on success.</returns>
        public string CreateSubDirectory(string directoryName)
        {
            // Expects a relative name, since Path.Combine returns a rooted name unchanged.
            // CreateDirectory also creates the root if needed, and the returned path includes the
            // root.
            var subDir = Path.Combine(_rootDirectory, directoryName);
            Directory.CreateDirectory(subDir);
            return subDir;
        }

        /// <summary>
        /// Releases resources identified on instantiation and throws <see cref="InvalidOperationException" />
        /// if asked to clear directory outside of <see cref="Path.GetTempPath()" />.
        /// </summary>
        public void Dispose()
        {
            // This can only fail if the temp path changed since construction, for example through
            // environment variables. The check runs before any deletion.
            if (!_rootDirectory.StartsWith(Path.GetTempPath()))
                throw new InvalidOperationException("Prohibited attempt to clear directory \"" 
                    + _rootDirectory + "\" which is outside the system temporary files location.");

            // Deletion is recursive, and errors such as files still open are swallowed, so nothing
            // thrown here leaves Dispose.
            try
            {
                if (Directory.Exists(_rootDirectory))
                    Directory.Delete(_rootDirectory, true);
            }
            catch (Exception)
            {
                // fail silently..
            }
        }
    }
}
