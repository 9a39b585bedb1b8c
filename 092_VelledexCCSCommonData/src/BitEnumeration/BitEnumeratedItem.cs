using Velledex.CCS.Common.Data.Enumeration;

namespace Velledex.CCS.Common.Data.BitEnumeration
{
    /// <summary>
    /// Used to store information about Bit Enumerated Data for an instance of a block parameter.
    /// </summary>
    public class BitEnumeratedItem : EnumeratedItem
    {
        /// <summary>
        /// Both class objects are supplied at construction and kept by reference.
        /// </summary>
        private FunctionalClass _bitFunctionalClass;
        private StatusClass _bitStatusClass;

        /// <summary>
        /// Gets the functional class associated with the enumeration.
        /// </summary>
        /// <value>The <see cref="FunctionalClass"/> associated with the enumeration.</value>
        public FunctionalClass BitFunctionalClass
        {
            get { return _bitFunctionalClass; }
            // The private setter fixes the value after construction, so the item's classes cannot
            // be changed afterwards.
            private set { _bitFunctionalClass = value; }
        }

        /// <summary>
        /// Gets the status class associated with the enumeration.
        /// </summary>
        /// <value>The <see cref="StatusClass"/> associated with the enumeration.</value>
        public StatusClass BitStatusClass
        {
            get { return _bitStatusClass; }
            private set { _bitStatusClass = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitEnumeratedItem"/> class.
        /// </summary>
        /// <param name="value">The value associated with the enumeration.</param>
        /// <param name="description">The description of the enumeration. This can contain the value.  
        ///   In the display it will be used in one of two ways:
        /// <list type="number">
        /// <item>If the string contains ~V, it will be replaced in the display with the Value</item>
        /// <item>If it does not contain ~V, it will be appended to the value in the display, with a space between them</item>
        /// </list>
        /// </param>
        /// <param name="help">The help data associated with an enumeration.</param>
        /// <param name="bitFunctionalClass">Functional Class of the bit enumerated item</param>
        /// <param name="bitStatusClass">Status Class of the bit enumerated item</param>
        public BitEnumeratedItem(uint value, string description, Help help, FunctionalClass bitFunctionalClass, StatusClass bitStatusClass)
            :base(value, description, help)
        {
            // Null is accepted for either class; readers must check for null before reading
            // IsDefined.
            BitFunctionalClass = bitFunctionalClass;
            BitStatusClass = bitStatusClass;
        }
    }
}
