namespace Velledex.CCS.Common.Data.BitEnumeration
{
    /// <summary>
    /// Used to store information about Bit Output Definition .
    /// </summary>
    public class BitOutputClass
    {
        /// <summary>
        /// Unlike the other bit classes, this one carries no IsDefined flag, so defined-ness is
        /// tracked only by the list that holds it.
        /// </summary>
        private BitOutputClassEnum _bitOutputClassEnum;
        private ModeAndReliabilityEnum _bitOutputModeAndReliabilityEnum;
        private ushort _whichOutput;

        /// <summary>
        /// Gets the Bit Output Class associated with the Bit Output Class List.
        /// </summary>
        /// <value>The <see cref="BitOutputClassEnum"/> associated with the Bit Output Class.</value>
        public BitOutputClassEnum BitOutputClassEnum
        {
            get { return _bitOutputClassEnum; }
            // All three properties have public setters, so an instance can be changed after
            // construction.
            set { _bitOutputClassEnum = value; }
        }

        /// <summary>
        /// Gets the Bit Output Mode and Reliability Enumeration associated with the Bit Output Class List.
        /// </summary>
        /// <value>The <see cref="ModeAndReliabilityEnum"/> associated with the Bit Output Class.</value>
        public ModeAndReliabilityEnum BitOutputModeAndReliabilityEnum
        {
            get { return _bitOutputModeAndReliabilityEnum; }
            set { _bitOutputModeAndReliabilityEnum = value; }
        }

        /// <summary>
        /// Gets the Which Output associated with the Bit Output Class List.
        /// </summary>
        /// <value>The Which Output per the Bit Output Class.</value>
        public ushort WhichOutput
        {
            // WhichOutput is stored as given; the constructor does no range check against the
            // block's outputs.
            get { return _whichOutput; }
            set { _whichOutput = value; }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="BitOutputClass"/> class.
        /// </summary>
        /// <param name="bitOutputClassEnum">The Bit Output Class associated with the Bit Output Class List.</param>
        /// <param name="bitOutputModeAndReliabilityEnum">The Bit Output Mode and Reliability Enumeration associated with the Bit Output Class List</param>
        /// <param name="whichOutput">The Which Output associated with the Bit Output Class.</param>        
        public BitOutputClass(BitOutputClassEnum bitOutputClassEnum, ModeAndReliabilityEnum bitOutputModeAndReliabilityEnum, ushort whichOutput)
        {
            BitOutputClassEnum = bitOutputClassEnum;
            BitOutputModeAndReliabilityEnum = bitOutputModeAndReliabilityEnum;
            WhichOutput = whichOutput;
        }
    }
}
