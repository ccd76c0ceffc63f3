using System.Globalization;

namespace Renlerio.Core.Utility.Globalization
{
    public static class CultureUtil
    {
        /// <summary>
        /// The culture that diagnostic output is formatted with (en-US).
        /// </summary>
        public static readonly CultureInfo DefaultCulture = CultureInfo.GetCultureInfo("en-US");
    }
}
