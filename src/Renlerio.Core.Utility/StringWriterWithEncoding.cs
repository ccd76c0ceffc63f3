/*
 * A StringWriter whose Encoding property reports a chosen encoding rather than UTF-16, so writers
 * such as XDocument.Save declare that encoding.
 */
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Renlerio.Core.Utility
{
    [DebuggerStepThrough]
    public class StringWriterWithEncoding : StringWriter
    {
        readonly Encoding _encoding;

        public StringWriterWithEncoding(Encoding encoding)
        {
            _encoding = encoding;
        }

        public StringWriterWithEncoding(StringBuilder sb, Encoding encoding)
            : base(sb)
        {
            _encoding = encoding;
        }

        public override Encoding Encoding => _encoding;
    }
}
