/*
 * Reads resources from an assembly in two ways. An instance wraps a ResourceManager and the
 * ResourceSet loaded for one culture at construction, then looks up strings, bitmaps, byte arrays
 * and icons by key. The static GetString and GetImage instead open a manifest resource stream by
 * its full name through getResourceStream, which on failure lists every manifest resource name in
 * its error. An instance holds its set until Dispose or the finalizer closes the set and releases
 * the manager.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Renlerio.Core.Utility
{
    public sealed class EmbeddedResources : IDisposable
    {
        private ResourceManager _mgr;
        private ResourceSet _res;
        private bool _disposed;

        /// <summary>
        /// With no assembly given, the assembly that called this constructor is read, using the
        /// invariant culture.
        /// </summary>
        public EmbeddedResources(string baseName) : this(baseName, Assembly.GetCallingAssembly(), CultureInfo.InvariantCulture) { }

        public EmbeddedResources(string baseName, Assembly assembly) : this(baseName, assembly, CultureInfo.InvariantCulture)
        {
        }

        public EmbeddedResources(string baseName, Assembly assembly, CultureInfo cultureInfo)
        {
            _mgr = new ResourceManager(baseName, assembly);
            // tryParents is false, so only the exact culture's set is returned; if that culture
            // has no set, the result is null rather than a parent culture's set.
            _res = _mgr.GetResourceSet(cultureInfo, true, false);
            if (_res == null)
            {
                string msg = "Unable to load the resource set from the assembly '" + assembly.FullName + "'.";
                // A missing set makes construction fail, so a constructed instance starts out
                // holding a loaded set.
                throw new TypeInitializationException("EmbeddedResources", new Exception(msg));
            }
        }

        public void Dispose()
        {
            // The flag turns repeat calls into no-ops, and suppressing finalization keeps the
            // finalizer from running cleanUp a second time.
            if (_disposed) return;
            _disposed = true;
            GC.SuppressFinalize(this);
            cleanUp();
        }

        ~EmbeddedResources()
        {
            cleanUp();
        }

        /// <summary>
        /// Closes the set before releasing the manager's cached sets, then nulls both fields so a
        /// later run skips them.
        /// </summary>
        private void cleanUp()
        {
            if (_res != null)
            {
                _res.Close();
                _res = null;
            }
            if (_mgr != null)
            {
                _mgr.ReleaseAllResources();
                _mgr = null;
            }
        }

        /// <summary>
        /// Returns the string representation of an embedded resource. The resource name
        /// must be fully qualified (i.e.: MyNamespace.MyFolder.MyResource.txt).
        /// </summary>
        public static string GetString(string fullResourceName, Assembly assembly)
        {
            using Stream stream = getResourceStream(assembly, fullResourceName);
            using StreamReader reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        public string String(string key)
        {
            // ResourceSet.GetString returns null for an unknown key and throws
            // InvalidOperationException when the value under that key is not a string.
            return _res.GetString(key);
        }

        /// <summary>
        /// Returns the Bitmap representation of an embedded image resource. The resource 
        /// name must be fully qualified (i.e.: MyNamespace.MyFolder.MyResource.bmp).
        /// </summary>
        public static Bitmap GetImage(string fullResourceName, Assembly assembly)
        {
            Stream stream = getResourceStream(assembly, fullResourceName);
            // The as cast yields null when the decoded image is not a Bitmap, for example a
            // metafile.
            return System.Drawing.Image.FromStream(stream) as Bitmap;
        }

        public Bitmap Image(string key)
        {
            // GetObject returns null for an unknown key, and a null casts without error, so this
            // method, Binary and Icon return null for a missing key and throw InvalidCastException
            // for a value of another type.
            return (Bitmap)_res.GetObject(key);
        }

        public byte[] Binary(string key)
        {
            return (byte[])_res.GetObject(key);
        }

        public Icon Icon(string key)
        {
            return (Icon)_res.GetObject(key);
        }

        private static Stream getResourceStream(Assembly asm, string resourceName)
        {
            try
            {
                Stream stream = asm.GetManifestResourceStream(resourceName);
                // This throw is caught just below and wrapped like any other lookup failure.
                if (stream == null) throw new ArgumentNullException("Invalid resource name: " + resourceName);
                return stream;
            }
            catch (Exception ex)
            {
                // The message names the assembly and the requested name, then lists each existing
                // manifest resource name on its own line, with the original exception kept as the
                // inner one.
                string[] resources = asm.GetManifestResourceNames();
                string msg = "Unable to locate the following resource in " + asm.FullName + Environment.NewLine +
                    resourceName + Environment.NewLine + Environment.NewLine +
                    "Existing resources:\r\n" + string.Join(Environment.NewLine, resources);
                throw new Exception(msg, ex);
            }
        }
    }
}
