/*
 * Wraps the raw burst message bytes passed to the HartBurstMessageReceived event; the array
 * reference is stored, not copied.
 */
namespace Velledex.Communication.HartInterfaces.AvengerXP
{
    public class HartBurstMessage
    {
        public byte[] BurstMessage { get; set; }

        public HartBurstMessage(byte[] burstMessage)
        {
            BurstMessage = burstMessage;
        }
    }
}
