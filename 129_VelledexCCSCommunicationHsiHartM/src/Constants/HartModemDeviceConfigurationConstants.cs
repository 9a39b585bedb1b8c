namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants
{
    /// <summary>
    /// Defines all values that can be assigned to the baud rate field 
    /// If the 10 bit serial parameter is 12.
    /// </summary>
    public enum BaudRate
    {
        /// <summary>
        /// Each value is the serial divisor, the rate times the value is 115200, so 384 times 300
        /// and 12 times 9600 both give 115200.
        /// </summary>
        BPS300 = 384,

        BPS600 = 192,

        BPS1200 = 96,

        BPS2400 = 48,

        BPS4800 = 24,

        BPS9600 = 12,

        BPS19200 = 6,

        BPS38400 = 3
    }

    /// <summary>
    /// Hart message return codes
    /// </summary>
	public enum HARTMessageReturnCodes
	{
		/// <summary>
		/// Zero means success and every failure is negative.
		/// </summary>
		HMSG_SUCCESS = 0,

        HMSG_NO_RESPONSE = -1,

        HMSG_COMM_ERROR = -2,

        HMSG_FAILURE = -3,

        HMSG_LOCKED = -4,

        HMSG_ABORTED = -5,

        HMSG_REQUEST_QUEUE_FULL = -6,
        
        HMSG_TIMEOUT_EXPIRED = -7,

        COMM_FATAL_FAILURE = -8,

        COMM_CHECKSUM_ERR = -9,

        // Other spellings of the members above.
        HART_MODEM_FAILED = HMSG_FAILURE
    }

    /// <summary>
    /// Master type value
    /// </summary>
    public enum MasterType
    {
        /// <summary>
        /// The primary master is 128 and the secondary is 0.
        /// </summary>
        Primary = 128,

        Secondary = 0
    }
}
