namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Data
{
    /// <summary>
    /// A derived message used for the burst mode messages
    /// </summary>
    public class HartMessageBurst : HartMessage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HartMessageBurst(byte[] data) : base(data)
        {
        }
    }
}
