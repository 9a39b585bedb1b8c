/*
 * Says how a poll should find devices: the enum picks the search mode and the string holds the
 * matching value as text.
 */
namespace Velledex.Communication.HartInterfaces.AvengerXP
{
    public enum HartPollingType
    {
        ByPollingAddress,
        ByPollingAddressNoRetry,
        ByTag,
        ByLongTag,
        ByUniqueId
    }

    public class HartPollingSpecifier
    {
        public HartPollingType PollingType { get; private set; }
        /// <summary>
        /// This is text for every mode and is not checked here, so whatever consumes it must
        /// interpret it according to PollingType.
        /// </summary>
        public string PollingValue { get; private set; }

        public HartPollingSpecifier(HartPollingType pollingType, string pollingValue)
        {
            PollingType = pollingType;
            PollingValue = pollingValue;
        }
    }
}
