using System;
using System.Reflection;

namespace Renlerio.Core.Utility.Reflection
{
    /// <summary>
    /// Extension methods for the <see cref="Assembly" /> class.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public static class AssemblyExt
    {
        /// <summary>
        /// Gets the assembly file version.
        /// </summary>
        /// <param name="asm">The assembly instance.</param>
        /// <returns>The assembly file version string.  0.0.0.0 if the assembly has no file version.</returns>
        /// <remarks>
        /// The file version is typically set in via the [AssemblyFileVersion] attribute or by using the Resource Tab
        /// properties of the executable (if it is an executable).  C# will add an AssemblyFileVersion attribute automatically
        /// if it not defined internally with the same value as the assembly version.
        /// </remarks>
        public static string GetFileVersion(this Assembly asm)
        {
            try
            {
                // With inherit false, only attributes declared on this assembly are considered.
                object[] attribs = asm.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
                if (attribs.Length == 0)
                {
                    return asm.GetName().Version.ToString();
                }
                return
                    attribs[0] is AssemblyFileVersionAttribute ver
                        ? ver.Version
                        : "0.0.0.0"
                        ;
            }
            catch (Exception)
            {
                return "0.0.0.0";
            }

        }
    }
}
