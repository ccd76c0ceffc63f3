/*
 * Builds one flat JSON object as text in a StringBuilder. The constructor writes the opening
 * brace, each WriteProperty call appends one name/value member, and ToString returns the buffer
 * with the closing brace added. A flag records whether a member has already been written, so each
 * later member is preceded by a comma. The Write overrides append raw text and leave that flag
 * alone, so text written through them gets no separator.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace Renlerio.Core.Utility
{
    [DebuggerStepThrough]
    public sealed class JsonWriter : TextWriter
    {
        private readonly StringBuilder _sb;
        /// <summary>
        /// Set by every WriteProperty after its value is written and read by writePropName, so the
        /// first member gets no leading comma.
        /// </summary>
        private bool _hasProp;

        public JsonWriter() : this(new StringBuilder())
        { }

        public JsonWriter(StringBuilder sb)
        {
            if (sb == null) throw new ArgumentNullException(nameof(sb), "StringBuilder cannot be null.");
            _sb = sb;
            // The opening brace goes into the supplied builder straight away, after any text it
            // already holds.
            _sb.Append('{');
        }

        public override string ToString()
        {
            // The closing brace is added only to the returned string, so repeated calls each close
            // the object once and more properties can still be appended.
            return _sb.ToString() + "}";
        }

        public override Encoding Encoding => System.Text.Encoding.UTF32;

        public override void Write(char value)
        {
            _sb.Append(value);
        }

        public override void Write(string value)
        {
            _sb.Append(value);
        }

        private void writePropName(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName)) throw new ArgumentException("Invalid property name; cannot be EMPTY or NULL.");

            if (_hasProp) _sb.Append(',');
            _sb.Append("\"");
            _sb.Append(propertyName);
            _sb.Append("\":");
        }

        public void WriteProperty(string propertyName, bool value)
        {
            writePropName(propertyName);
            _sb.Append(value ? "true" : "false");
            _hasProp = true;
        }

        public void WriteProperty(string propertyName, int value)
        {
            writePropName(propertyName);
            _sb.Append(value);
            _hasProp = true;
        }

        public void WriteProperty(string propertyName, double value)
        {
            writePropName(propertyName);
            // NaN and the infinities have no JSON number form and are written as null. Finite
            // values use the invariant culture, so 1.5 is never written with a comma.
            _sb.Append(double.IsFinite(value) ? value.ToString(CultureInfo.InvariantCulture) : "null");
            _hasProp = true;
        }

        public void WriteProperty(string propertyName, char value)
        {
            writePropName(propertyName);
            // The NUL character stands for no value here and becomes JSON null rather than a
            // one-character string.
            if (value == 0)
            {
                _sb.Append("null");
            }
            else
            {
                _sb.Append("\"");
                _sb.Append(EscapeString(value.ToString()));
                _sb.Append("\"");
            }
            _hasProp = true;
        }

        public void WriteProperty(string propertyName, string value)
        {
            writePropName(propertyName);
            if (value == null)
            {
                _sb.Append("null");
            }
            else
            {
                _sb.Append("\"");
                _sb.Append(EscapeString(value));
                _sb.Append("\"");
            }
            _hasProp = true;
        }

        /// <summary>
        /// Return a string with newlines, carriage returns, tabs, quotes and other control characters escaped with backslashes.
        /// </summary>
        public static string? EscapeString(string value)
        {
            if (value == null) return null;

            var b = new StringBuilder(value.Length);

            foreach (char c in value)
            {
                switch (c)
                {
                    case '\n':
                        b.Append("\\n");
                        break;
                    case '\r':
                        b.Append("\\r");
                        break;
                    case '\t':
                        b.Append("\\t");
                        break;
                    case '\\':
                        b.Append("\\\\");
                        break;
                    case '"':
                        b.Append("\\\"");
                        break;
                    default:
                        if (c < ' ') b.Append("\\u").Append(((int)c).ToString("x4"));
                        else b.Append(c);
                        break;
                }
            }

            return b.ToString();
        }
    }
}
