using System.Text;

namespace Velledex.CCS.Common.Logging.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// Wraps a dictionary so logging it shows its contents rather than the type name.
    /// </summary>
    public class PrintableDictionary<TKey, TValue>
    {
        private readonly IDictionary<TKey, TValue>
            data;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintableDictionary{TKey, TValue}"/>
        /// class.
        /// </summary>
        /// <param name="dictionary">
        /// The dictionary.
        /// </param>
        public PrintableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            // The dictionary is kept by reference, so later changes to it appear in the output. A
            // null dictionary is accepted here but makes ToString throw.
            this.data = dictionary;
        } // end public PrintableDictionary(IDictionary<TKey, TValue> dictionary)

        /// <summary>
        /// Represents the string.
        /// </summary>
        /// <returns>
        /// A list of key value pair strings.
        /// </returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // One "key=value" line per entry in the dictionary's own enumeration order, each
            // ending with a newline. An empty dictionary gives an empty string.
            foreach (KeyValuePair<TKey, TValue> kvp in this.data)
                sb.Append(string.Format("{0}={1}{2}", kvp.Key, kvp.Value, System.Environment.NewLine));

            return sb.ToString();
        } // end public override string ToString()
    } // end public class PrintableDictionary
} // end namespace Velledex.CCS.Common.Logging.Common
