using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velledex.CCS.Common.Logging.Common
{
    /// <summary>
    /// Wraps a collection so logging it prints one item per line instead of the type name.
    /// </summary>
    public class PrintableList<T>
    {
        private readonly ICollection<T>
            data;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintableList{T}"/> class.
        /// </summary>
        /// <param name="categories">
        /// The categories.
        /// </param>
        public PrintableList(ICollection<T> categories)
        {
            // Null is rejected here so ToString can enumerate without its own check.
            if (categories == null)
                throw new ArgumentNullException("categories");

            this.data = categories;
        } // end public PrintableList(ICollection<T> categories)

        /// <summary>
        /// Represents the string.
        /// </summary>
        /// <returns>
        /// A list of strings representing categories.
        /// </returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Each item, including the last, is followed by a newline. Null items print as empty
            // lines, and an empty collection gives an empty string.
            foreach (T item in data)
                sb.Append(string.Format("{0}{1}", item, System.Environment.NewLine));

            return sb.ToString();
        } // end public override string ToString()
    } // end public class PrintableList
} // end namespace Velledex.CCS.Common.Logging.Common
