/*
 * Initialize result: 0 for success and -1 for failure, each with Description text.
 */
using System.ComponentModel;

namespace FFHsiInterface.Hsi.Common
{
    public enum InitializeServiceErrorCode {
        [Description("OK")]
        Success = 0,

        [Description("Failed")]
        Failed = -1
    }
}
