/*
 * Walks an exception and its chain of inner exceptions, outermost first, appending each Message to
 * a DelimitedString built with the caller's delimiter.
 */
using System;

namespace Renlerio.Core.Utility
{
    public static class ExceptionExt
    {

        public static string GetNestedMessages(this Exception er, string delimiter)
        {
            var buff = new DelimitedString(delimiter);
            while (er != null)
            {
                buff.Append(er.Message);
                er = er.InnerException;
            }
            return buff.ToString();
        }
    }
}
