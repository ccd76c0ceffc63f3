using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Renlerio.Core.Utility {
    /// <summary>
    /// Provides a more convenient way of writing client-side code.
    /// </summary>
    [DebuggerStepThrough]
    public sealed class JavascriptWriter : TextWriter {
        /// <summary>
        /// All output accumulates in _sb. ToString returns everything written so far, and nothing
        /// is ever flushed elsewhere.
        /// </summary>
        public const char EndOfLineChar = ';';
        private const string EOL = "\r\n";
        private readonly StringBuilder _sb;

        /// <summary>
        /// Initializes a new instance of the <see cref="JavascriptWriter"/> class.
        /// </summary>
        public JavascriptWriter() : this(new StringBuilder()) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JavascriptWriter"/> class with the specified <paramref name="sb"/>.
        /// </summary>
        /// <param name="sb">An existing instance of <see cref="StringBuilder"/>.</param>
        public JavascriptWriter(StringBuilder sb) {
            // A caller-supplied builder keeps its existing content, and this writer appends after
            // it.
            this._sb = sb ?? throw new ArgumentNullException(nameof(sb), "StringBuilder cannot be null.");
        }

        /// <summary>
        /// Writes a declaration for a Javascript array including a variable name and an array literal.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">The values to declare in the array.</param>
        public void WriteArrayDeclaration(string variableName, string[] values) {
            if (variableName == null) {
                throw new ArgumentNullException(nameof(variableName));
            }

            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            this._sb.Append("var ");
            this._sb.Append(variableName);
            this._sb.Append("=");
            // WriteArray quotes and escapes each element, and a null element becomes the literal
            // null.
            this.WriteArray(values);   // writes quoted strings
            this._sb.Append(EndOfLineChar);
            this._sb.Append(EOL);
        }

        /// <summary>
        /// Writes a declaration for a Javascript array including a variable name and an array literal.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">The values to declare in the array.</param>
        /// <remarks>
        /// This differs from <see cref="WriteArrayDeclaration" /> by not enclosing array elements in quotes. Useful with JSON.
        /// </remarks>
        public void WriteRawArrayDeclaration(string variableName, string[] values) {
            if (variableName == null) {
                throw new ArgumentNullException(nameof(variableName));
            }

            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            this._sb.Append("var ");
            this._sb.Append(variableName);
            this._sb.Append("=");
            // Elements go out verbatim, without quotes or escaping, so each one must already be a
            // valid Javascript expression, such as JSON text.
            this.WriteArrayRaw(values);
            this._sb.Append(EndOfLineChar);
            this._sb.Append(EOL);
        }

        /// <summary>
        /// Gets the client code for the declaration of a Javascript array including a variable name and an array literal.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">The values to declare in the array.</param>
        /// <returns>A string value containing Javascript code which can subsequently be bytescode'd and run in the browser.</returns>
        public static string GetArrayDeclaration(string variableName, string[] values) {
            if (variableName == null) {
                throw new ArgumentNullException(nameof(variableName));
            }

            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            // A fresh writer per call keeps the result limited to this one declaration. For
            // example, "a" with {"x","y"} gives var a=["x", "y"]; followed by CRLF.
            using (var writer = new JavascriptWriter()) {
                writer.WriteArrayDeclaration(variableName, values);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Writes a declaration for a Javascript array including a variable name and an array literal.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">The values to declare in the array.</param>
        public void WriteMultiDimensionalArrayDeclaration(string variableName, string[,] values) {
            if (variableName == null) {
                throw new ArgumentNullException(nameof(variableName));
            }

            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            this._sb.Append("var ");
            this._sb.Append(variableName);
            this._sb.Append("=");
            this.WriteMultiDimensionalArray(values); // array of strings
            this._sb.Append(EndOfLineChar);
            this._sb.Append(EOL);
        }

        /// <summary>
        /// Gets the client code for the declaration of a Javascript array including a variable name and an array literal.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">The values to declare in the array.</param>
        /// <returns>A string value containing Javascript code which can subsequently be bytescode'd and run in the browser.</returns>
        public static string GetMultiDimensionalArrayDeclaration(string variableName, string[,] values) {
            if (variableName == null) {
                throw new ArgumentNullException(nameof(variableName));
            }

            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            using (var writer = new JavascriptWriter()) {
                writer.WriteMultiDimensionalArrayDeclaration(variableName, values);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Emits client script for a complex array. 
        /// </summary>
        /// <param name="variableName">Name of the variable referencing the array.</param>
        /// <param name="values">The set of values to use for the array elements.</param>
        /// <remarks>
        /// An example of a complex array is:
        /// 	var siteOptions = [
        /// 	    ["site0", "Demo"],
        /// 	    ["site1", "Demo1"],
        /// 		["site2", "Demo2"]
        /// 	];
        /// </remarks>
        public void WriteComplexArrayDeclaration(string variableName, List<string[]> values) {
            if (variableName == null) {
                throw new ArgumentNullException(nameof(variableName));
            }

            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            this._sb.Append("var ");
            this._sb.Append(variableName);
            this._sb.Append("=");
            this.WriteComplexArray(values);
            this._sb.Append(EndOfLineChar);
            this._sb.Append(EOL);
        }

        /// <summary>
        /// Writes a declaration for a Javascript variable having an optional assigned value.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="value">The value to assign to the variable.</param>
        /// <param name="quoteValue">A flag specifying whether to quote the value as a JS string before assignment.</param>
        public void WriteVariableAssignment(string variableName, string value, bool quoteValue) {
            // Unlike the array declarations, this ends with ';' only and no line break.
            this._sb.Append("var ");
            this._sb.Append(variableName);
            this._sb.Append("=");

            if (value == null) {
                this._sb.Append("null");
            } else {
                if (quoteValue) {
                    this._sb.Append("\"");
                }

                // Without quoting, the value is emitted as-is and must be a valid Javascript
                // expression.
                this._sb.Append(quoteValue ? EscapeString(value) : value);

                if (quoteValue) {
                    this._sb.Append("\"");
                }
            }

            this.WriteEndOfLine();
        }

        /// <summary>
        /// Writes out a quoted text string using double-quote.
        /// </summary>
        /// <param name="text">The text to quote.</param>
        public void WriteQuotedText(string text) {
            if (text == null) {
                this._sb.Append("null");
            } else {
                this._sb.Append("\"");
                this._sb.Append(EscapeString(text));
                this._sb.Append("\"");
            }
        }

        /// <summary>
        /// Gets a quoted text string using double-quote.
        /// </summary>
        /// <param name="text">The text to quote.</param>
        public static string GetQuotedText(string text) {
            // Example: the text a"b becomes "a\"b", with the inner quote escaped.
            return text == null ? "null" : $"\"{EscapeString(text)}\"";
        }

        /// <summary>
        /// Writes out a Javascript array literal.
        /// </summary>
        /// <param name="values">The collection of values to write to the array.</param>
        /// <returns>A value representing an array literal.</returns>
        public void WriteArrayRaw(string[] values) {
            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            this._sb.Append("[");

            // An empty array yields "[]". The last element is written after the loop so no
            // trailing separator appears.
            if (values.Length != 0) {
                for (int i = 0; i < values.Length - 1; i++) {
                    // Elements are appended raw. A null element appends nothing and leaves only
                    // its separator, for example "[a, , b]".
                    this.Write(values[i]);
                    this.Write(", ");
                }

                this.Write(values[values.Length - 1]);
            }

            this._sb.Append("]");
        }

        /// <summary>
        /// Writes out a Javascript array literal.
        /// </summary>
        /// <param name="values">The collection of values to write to the array.</param>
        /// <returns>A value representing an array literal.</returns>
        /// <remarks>
        /// Embedded values are written as quotes strings.
        /// </remarks>
        public void WriteArray(string[] values) {
            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            this._sb.Append("[");

            if (values.Length != 0) {
                for (int i = 0; i < values.Length - 1; i++) {
                    // Elements are separated by a comma and space here, while rows in the
                    // two-dimensional form use a bare comma.
                    this.WriteQuotedText(values[i]);
                    this.Write(", ");
                }

                this.WriteQuotedText(values[values.Length - 1]);
            }

            this._sb.Append("]");
        }

        /// <summary>
        /// Gets a Javascript array literal.
        /// </summary>
        /// <param name="values">The collection of values to write to the array.</param>
        /// <returns>A value representing an array literal.</returns>
        /// <remarks>
        /// Embedded values are written as quotes strings.
        /// </remarks>
        public static string GetArray(string[] values) {
            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            using (var writer = new JavascriptWriter()) {
                writer.WriteArray(values);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Gets a Javascript array literal.
        /// </summary>
        /// <param name="values">The collection of values to write to the array.</param>
        /// <returns>A value representing an array literal.</returns>
        public static string GetArrayRaw(string[] values) {
            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            using (var writer = new JavascriptWriter()) {
                writer.WriteArrayRaw(values);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Gets a Javascript array literal.
        /// </summary>
        /// <param name="values">The collection of values to write to the array.</param>
        /// <returns>A value representing an array literal.</returns>
        /// <remarks>
        /// An example of a complex array is:
        /// 	var siteOptions = [
        /// 	    ["site0", "Demo"],
        /// 	    ["site1", "Demo1"],
        /// 		["site2", "Demo2"]
        /// 	];
        /// </remarks>
        public static string GetComplexArray(List<string[]> values) {
            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            using (var writer = new JavascriptWriter()) {
                writer.WriteComplexArray(values);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Writes out a Javascript multi-dimensional array literal.
        /// </summary>
        /// <param name="values">The collection of values to write to the array.</param>
        public void WriteMultiDimensionalArray(string[,] values) {
            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            this._sb.Append("[");
            // GetUpperBound(0) is the row count minus one, so zero rows gives -1, the loop is
            // skipped, and the output is "[]".
            int max = values.GetUpperBound(0);

            for (int outerLoop = 0; outerLoop <= max; outerLoop++) {
                this._sb.Append("[");

                // Each row becomes its own bracketed list. For example, {{"a","b"},{"c","d"}}
                // gives [["a", "b"],["c", "d"]].
                for (int inner = 0; inner < values.GetLength(1) - 1; inner++) {
                    this.WriteQuotedText(values[outerLoop, inner]);
                    this.Write(", ");
                }

                // This guard stops a zero-column array from reading column index -1, so each row
                // is written as "[]".
                if (values.GetLength(1) > 0) {
                    this.WriteQuotedText(values[outerLoop, values.GetLength(1) - 1]);
                }
                this._sb.Append("]");

                if (outerLoop < max) {
                    this._sb.Append(",");
                }
            }

            this._sb.Append("]");
        }

        /// <summary>
        /// Writes out a Javascript multi-dimensional array literal where each dimension is of length 2.
        /// </summary>
        /// <param name="values">The collection of values to write to the array.</param>
        public void WriteMultiDimensionalArray(IEnumerable<Pair<string>> values) {
            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            // Rows are separated by "],[". The opening and closing brackets added below complete
            // the first and last rows.
            var ds = new DelimitedString("],[");

            foreach (Pair<string> value in values) {
                ds.Append(GetQuotedText(value.First) + "," + GetQuotedText(value.Second));
            }

            this._sb.Append("[");

            // Inner brackets are added only when something was appended, so an empty sequence
            // gives "[]" rather than "[[]]".
            if (ds.Length > 0) {
                this._sb.Append("[");
                this._sb.Append(ds.ToString());
                this._sb.Append("]");
            }

            this._sb.Append("]");
        }

        /// <summary>
        /// Writes out a Javascript complex array literal.
        /// </summary>
        /// <param name="valueSet">The collection of values to write to the array.</param>
        /// <remarks>
        /// An example of a complex array is:
        /// 	var siteOptions = [
        /// 	    ["site0", "Demo"],
        /// 	    ["site1", "Demo1"],
        /// 		["site2", "Demo2"]
        /// 	];
        /// </remarks>
        public void WriteComplexArray(List<string[]> valueSet) {
            if (valueSet == null) {
                throw new ArgumentNullException(nameof(valueSet));
            }

            this._sb.Append("[");

            for (int i = 0; i < valueSet.Count; i++) {
                // Each inner array is quoted and escaped. A null inner array makes WriteArray
                // throw ArgumentNullException.
                this.WriteArray(valueSet[i]);

                if (i < valueSet.Count - 1) {
                    this._sb.Append(", ");
                }
            }

            this._sb.Append("]");
        }

        /// <summary>
        /// Gets the Javascript code equivalent for a two-dimensional array.
        /// </summary>
        /// <param name="values">The collection of values to write to the array.</param>
        /// <returns>A value representing an array literal.</returns>
        public static string GetMultiDimensionalArray(string[,] values) {
            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            using (var writer = new JavascriptWriter()) {
                writer.WriteMultiDimensionalArray(values);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Gets the Javascript code equivalent for a two-dimensional array.
        /// </summary>
        /// <param name="values">The collection of values to write to the array.</param>
        /// <returns>A value representing an array literal.</returns>
        public static string GetMultiDimensionalArray(IEnumerable<Pair<string>> values) {
            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }

            using (var writer = new JavascriptWriter()) {
                writer.WriteMultiDimensionalArray(values);
                return writer.ToString();
            }
        }

        #region Write overrides

        /// <summary>
        /// Appends a single character; may not have any effect depending upon the underlying type.
        /// </summary>
        public override void Write(char value) {
            // The other TextWriter Write and WriteLine overloads route through these overrides, so
            // their text also lands in _sb.
            this._sb.Append(value);
        }

        /// <summary>
        /// Appends a string; may not have any effect depending upon the underlying type.
        /// </summary>
        public override void Write(string value) {
            this._sb.Append(value);
        }

        public override void Write(char[] buffer, int index, int count) {
            if (buffer == null) {
                throw new ArgumentNullException(nameof(buffer));
            }

            // StringBuilder.Append validates index and count and throws
            // ArgumentOutOfRangeException when they fall outside the buffer.
            this._sb.Append(buffer, index, count);
        }
        #endregion

        public void WriteEndOfLine() {
            this._sb.Append(EndOfLineChar);
        }

        public override string ToString() {
            return this._sb.ToString();
        }

        /// <summary>
        /// The encoding is only reported, since the output stays a string and is never encoded
        /// here.
        /// </summary>
        public override Encoding Encoding => Encoding.UTF8;

        /// <summary>
        /// Return a string with newlines, carriage returns, tabs, and quotes escaped with backslashes.
        /// </summary>
        public static string? EscapeString(string value) {
            // Only \n, \r, \t, backslash and double quote are escaped. Other control characters
            // and single quotes pass through unchanged, so the result is meant for double-quoted
            // literals.
            if (value == null) return null;

            // The capacity starts at the input length and grows as escapes add characters.
            var b = new StringBuilder(value.Length);

            foreach (char c in value) {
                switch (c) {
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
                        b.Append(c);
                        break;
                }
            }

            return b.ToString();
        }
    }
}
