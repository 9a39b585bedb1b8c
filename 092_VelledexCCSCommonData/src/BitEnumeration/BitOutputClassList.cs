using System.Collections.Generic;

namespace Velledex.CCS.Common.Data.BitEnumeration
{
    /// <summary>
    /// Used to store information about Bit Output Class List .
    /// </summary>
    public class BitOutputClassList
    {
        /// <summary>
        /// The sequence is kept as passed, not copied; if the caller passes a lazy query, it is
        /// re-run on each enumeration.
        /// </summary>
        private IEnumerable<BitOutputClass> _bitOutputClasses;
        private bool _isDefined;

        /// <summary>
        /// Gets the Bit Output Classes associated with the Bit Output Class List.
        /// </summary>
        /// <value>The <see cref="BitOutputClass"/> associated with the Bit Output Class List.</value>
        public IEnumerable<BitOutputClass> BitOutputClasses
        {
            get { return _bitOutputClasses; }
            private set { _bitOutputClasses = value; }
        }

        /// <summary>
        /// Indicates whether the data is defined or not.
        /// </summary>
        /// <returns><c>true</c> when the data is defined; <c>false</c> otherwise.</returns>
        public bool IsDefined
        {
            get { return _isDefined; }
            // IsDefined is set independently of the sequence, so a list can be marked defined
            // while empty, or undefined while holding entries.
            private set { _isDefined = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitOutputClassList"/> class.
        /// </summary>
        /// <param name="bitOutputClasses">The Bit Output Classes associated with the Bit Output Class List.</param>
        /// <param name="isDefined">The Indicator whether the Bit Output Classes are defined.</param>        
        public BitOutputClassList(IEnumerable<BitOutputClass> bitOutputClasses, bool isDefined)
        {
            BitOutputClasses = bitOutputClasses;
            IsDefined = isDefined;
        }
    }
}
