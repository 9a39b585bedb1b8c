/*
 * Carries the burst-mode state and polling address from a received HART message, delivered through
 * the HartMessageReceived event and read-only outside the class.
 */
namespace Velledex.Communication.HartInterfaces.AvengerXP
{
    public class HartActivity
    {
        public bool BurstModeEnabled { get; private set; }
        public int PollingAddress { get; private set; }

        public HartActivity(bool burstModeEnabled, int pollingAddress)
        {
            BurstModeEnabled = burstModeEnabled;
            PollingAddress = pollingAddress;
        }
    }
}
