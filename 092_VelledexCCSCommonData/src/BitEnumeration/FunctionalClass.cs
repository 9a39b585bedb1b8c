namespace Velledex.CCS.Common.Data.BitEnumeration
{
    /// <summary>
    /// Used to store information about Bit Functional Class .
    /// </summary>
    public class FunctionalClass
    {
        /// <summary>
        /// When IsDefined is false, BitFunctionalClass holds whatever value the caller passed and
        /// carries no meaning.
        /// </summary>
        private ClassEnum _bitFunctionalClass;
        private bool _isDefined;

        /// <summary>
        /// Gets the functional class associated with the bit mapped enumeration.
        /// </summary>
        /// <value>The <see cref="ClassEnum"/> associated with the Functional Class List.</value>
        public ClassEnum BitFunctionalClass
        {
            get { return _bitFunctionalClass; }
            private set { _bitFunctionalClass = value; }
        }

        /// <summary>
        /// Indicates whether the data is defined or not.
        /// </summary>
        /// <returns><c>true</c> when the data is defined; <c>false</c> otherwise.</returns>
        public bool IsDefined
        {
            get { return _isDefined; }
            // Private setters make instances fixed after construction, so the class can be shared
            // between items.
            private set { _isDefined = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalClass"/> class.
        /// 
        /// <param name="bitFunctionalClass">The bit functional class associated with the bit item.</param>
        /// <param name="isDefined">True if the functional class and values are defined.</param>
        /// </summary>
        
        public FunctionalClass(ClassEnum bitFunctionalClass, bool isDefined)
        {
            BitFunctionalClass = bitFunctionalClass;
            IsDefined = isDefined;
        }
    }
}
