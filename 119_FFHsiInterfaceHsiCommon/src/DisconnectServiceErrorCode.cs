/*
 * Result codes for a disconnect service: 0 means success, negative values name the failure, and
 * each code carries Description text.
 */
using System.ComponentModel;

namespace FFHsiInterface.Hsi.Common
{
    public enum DisconnectServiceErrorCode {
        [Description("OK / disconnect finished successfully")]
        Success = 0,

        [Description("Disconnect Failed / no existing communication relation")]
        NoExistingComm = -1,

        [Description("Disconnect Failed / invalid communication relation identifier")]
        InvalidCommRelId = -2
    }
}
