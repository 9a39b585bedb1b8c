namespace Velledex.CCS.Common.Data.BitEnumeration
{
    /// <summary>
    /// Used to store information about Bit Status Class .
    /// </summary>
    public class BitStatusClass
    {
        /// <summary>
        /// When IsDefined is false, the enum value is whatever the caller passed and should not be
        /// read as a real status class.
        /// </summary>
        private BitStatusClassEnum _bitStatusClassEnum;
        private bool _isDefined;

        /// <summary>
        /// Gets the Bit Status Class Enum associated with the Bit Status Class.
        /// </summary>
        /// <value>The <see cref="BitStatusClassEnum"/> associated with the Bit Status Class List.</value>
        public BitStatusClassEnum BitStatusClassEnum
        {
            get { return _bitStatusClassEnum; }
            private set { _bitStatusClassEnum = value; }
        }

        /// <summary>
        /// Indicates whether the data is defined or not.
        /// </summary>
        /// <returns><c>true</c> when the data is defined; <c>false</c> otherwise.</returns>
        public bool IsDefined
        {
            get { return _isDefined; }
            // The private setters make instances fixed after construction.
            private set { _isDefined = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitStatusClass"/> class.
        /// </summary>
        /// <param name="bitStatusClassEnum">The bit status class associated with the bit enumerated list.</param>
        /// <param name="isDefined">Indicator of whether the class and settings are defined.</param>
        
        public BitStatusClass(BitStatusClassEnum bitStatusClassEnum, bool isDefined)
        {
            BitStatusClassEnum = bitStatusClassEnum;
            IsDefined = isDefined;
        }
    }
}
