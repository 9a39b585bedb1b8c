using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Common.Logging.Common
{
    /// <summary>
    /// Turns objects into log text, preferring a registered formatter for the exact runtime type
    /// before falling back to built-in handling.
    /// </summary>
    public class Formatter : IFormatter
    {
        private readonly Dictionary<Type, IObjectFormatter>
            formatterMap = new Dictionary<Type, IObjectFormatter>();

        public void AddFormatter(IObjectFormatter formatter)
        {
            // Registering a second formatter for the same type throws, since Dictionary.Add
            // rejects duplicate keys.
            this.formatterMap.Add(formatter.TypeToFormat, formatter);
        } // end public void AddFormatter(IObjectFormatter formatter)

        /// <summary>
        /// Format the format typetoformat.
        /// </summary>
        /// <param name="objectToFormat">The object to format.</param>
        /// <param name="indentationCount">The indentation count.</param>
        /// <returns>
        /// The format.
        /// </returns>
        public string Format(object objectToFormat, uint indentationCount)
        {
            // Null is rendered as the literal "Null" instead of throwing on GetType.
            if (objectToFormat == null)
                return "Null";

            Type objectType = objectToFormat.GetType();

            // Lookup is by exact runtime type, so a formatter registered for a base class or
            // interface is not used for derived types.
            if (this.formatterMap.ContainsKey(objectType))
                return this.formatterMap[objectType].Format(objectToFormat, indentationCount, this);

            // Special case to show bytes as hexidecimal rather than as a group
            // of individual bytes.
            if (typeof(byte[]).IsAssignableFrom(objectType))
            {
                StringBuilder sb = new StringBuilder();
                byte[] bytes = (byte[]) objectToFormat;
                sb.Append("0x");
                foreach (byte b in bytes)
                    sb.Append(b.ToString("X2"));

                return sb.ToString();
            } // end if (typeof(Byte[]).IsAssignableFrom(objectType))

            // Strings are IEnumerable too, but an unregistered string is rendered as its text
            // rather than character by character.
            if (typeof(IEnumerable).IsAssignableFrom(objectType) && objectType != typeof(string))
            {
                StringBuilder sb = new StringBuilder();
                IEnumerable enumerable = (IEnumerable) objectToFormat;
                sb.Append("IEnumerable - ");
                // Each item is formatted recursively one indentation level deeper. For {1, 2} the
                // result is "IEnumerable - {1} {2} ", with a trailing space.
                foreach (object item in enumerable)
                    sb.Append(string.Format("{{{0}}} ", this.Format(item, indentationCount + 1)));

                return sb.ToString();
            } // end if (typeof(IEnumerable).IsAssignableFrom(objectType))

            // An object implementing both IEnumerable and this IFormattable is handled by the
            // enumerable branch above, never here.
            if (typeof(Interfaces.IFormattable).IsAssignableFrom(objectType))
                return ((Interfaces.IFormattable) objectToFormat).Format(indentationCount, this);

            return objectToFormat.ToString();
        } // end public string Format(object objectToFormat, uint indentationCount)

        /// <summary>
        /// Get the formatter indentation count.
        /// </summary>
        /// <param name="indentationCount">The indentation count.</param>
        /// <returns>
        /// The indentation.
        /// </returns>
        public string GetIndentation(uint indentationCount)
        {
            // Returns one tab per level, and an empty string when the count is zero.
            StringBuilder sb = new StringBuilder();
            for (int count = 0; count < indentationCount; count++)
                sb.Append("\t");

            return sb.ToString();
        } // end public string GetIndentation(uint indentationCount)
    } // end public class Formatter : IFormatter
} // end namespace Velledex.CCS.Common.Logging.Common
