/*
 * Block kinds with fixed integer codes: UNKNOWN is -1 and NONE is 0, leaving 1 through 7 for
 * resource, transducer and function blocks and their variants.
 */
using Velledex.CCS.Common.Data.BlockInfoManager;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces
{
    public enum BlockTypeEnum
    {
        UNKNOWN                 = -1,
        NONE                    = 0,
        RESOURCE                = 1,
        TRANSDUCER              = 2,
        TRANSDUCER_DIAGNOSTIC   = 3,
        TRANSDUCER_CALIBRATION  = 4,
        FUNCTION                = 5,
        FUNCTION_COMPENSATION   = 6,
        FUNCTION_DIAGNOSTIC     = 7,
    };
}
