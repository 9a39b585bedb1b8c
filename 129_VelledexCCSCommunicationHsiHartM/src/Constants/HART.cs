namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants
{
    /// <summary>
    /// HART constants
    /// </summary>
    public static class HART
    {
        /// <summary>
        /// Max packet size
        /// </summary>
        public static readonly int MAX_PACKET_SIZE = 284;

        /// <summary>
        /// Max queue size
        /// </summary>
        public static readonly int MAX_QUEUE_SIZE = 100;

    }
}
