namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants
{
    /// <summary>
    /// Logger categories
    /// </summary>
	public class HartModemLoggerCategories
    {
        /// <summary>
        /// HartModem category used for logging
        /// </summary>
        public const string HartModem = "HartModem";

        /// <summary>
        /// Constructor
        /// </summary>
        public HartModemLoggerCategories()
        {
        }
    }
}
