/*
 * Reset-scan result codes: 0 when the scan is reset, and negative values when the service is not
 * initialized or not connected.
 */
using System.ComponentModel;

namespace FFHsiInterface.Hsi.Common
{
    public enum ResetScanServiceErrorCode {
        [Description("OK / scan reset")]
        Success = 0,

        [Description("Failed /not initialized")]
        NotInitialized = -1,

        [Description("Failed /not connected to a network")]
        NotConnected = -2
    }
}
