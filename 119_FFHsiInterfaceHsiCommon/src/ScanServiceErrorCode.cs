/*
 * Scan result codes with Description text; negative values are failures.
 */
using System.ComponentModel;

namespace FFHsiInterface.Hsi.Common
{
    public enum ScanServiceErrorCode {
        [Description("OK / scan completed")]
        Success = 0,

        /// <summary>
        /// The only positive code: the scan succeeded but the result is not yet complete, and
        /// calling Scan again returns the rest.
        /// </summary>
        [Description("OK / get complete scan result by calling Scan again")]
        ScanAgain = 1,

        [Description("Failed / not initialized")]
        NotInitialized = -1,

        [Description("Failed / not connected to a network")]
        NotConnectedToNetwork = -2,

        [Description("Failed / no device found, the topologyScanResult is empty")]
        NoDeviceFound = -3,

        [Description("Aborted, the topologyScanResult is empty")]
        Aborted = -4
    }
}
