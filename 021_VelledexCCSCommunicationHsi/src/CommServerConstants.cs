/*
 * Holds string constants whose values are the key names for the communication server's address,
 * port, timeouts, scan retries, certificate directory and certificate acceptance.
 */
namespace Velledex.CCS.Communication.Hsi.FDICommServer.Common
{
    public static class CommServerConstants
    {
        public const string ConfigurationIpAddress = "CommServerIpAddress";
        public const string ConfigurationPort = "PortNumber";
        public const string ConfigurationTransferTimeout = "TransferTimeoutMs";
        public const string ConfigurationScanRetries = "ScanRetires";
        public const string ConfigurationScanRetrySleep = "ScanRetrySleepMs";
        public const string ConfigurationCertDir = "CommServerCertificateDir";
        /// <summary>
        /// Unlike the other constants, this one has no Configuration prefix, and its value is
        /// identical to its name.
        /// </summary>
        public const string AutoAcceptUntrustedCertificates = "AutoAcceptUntrustedCertificates";
    }
}
