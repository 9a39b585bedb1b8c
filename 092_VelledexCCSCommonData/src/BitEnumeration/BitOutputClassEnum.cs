/*
 * Output status classes numbered by position from 0 to 25. BitStatusClassEnum uses each number as
 * a bit position, so reordering or inserting members here moves those flag bits too.
 */
namespace Velledex.CCS.Common.Data.BitEnumeration
{
    public enum BitOutputClassEnum
    {
        FDI_HARDWARE_STATUS,        // 0
        FDI_SOFTWARE_STATUS,        // 1
        FDI_PROCESS_STATUS,         // 2
        FDI_MODE_STATUS,            // 3
        FDI_DATA_STATUS,            // 4

        FDI_MISC_STATUS,            // 5
        FDI_EVENT_STATUS,           // 6
        FDI_STATE_STATUS,           // 7
        FDI_SELF_CORRECTING_STATUS, // 8
        FDI_CORRECTABLE_STATUS,     // 9

        FDI_UNCORRECTABLE_STATUS,   // 10
        FDI_SUMMARY_STATUS,         // 11
        FDI_DETAIL_STATUS,          // 12
        FDI_MORE_STATUS,            // 13
        FDI_COMM_ERROR_STATUS,      // 14
        
        FDI_IGNORE_IN_HANDHELD,     // 15
        FDI_BAD_OUTPUT_STATUS,      // 16
        FDI_IGNORE_IN_HOST,         // 17
        FDI_ERROR_STATUS,           // 18
        FDI_WARNING_STATUS,         // 19
        
        FDI_INFO_STATUS,            // 20
        FDI_DV_STATUS,              // 21
        FDI_TV_STATUS,              // 22
        FDI_AO_STATUS,              // 23
        FDI_ALL_STATUS,             // 24
        
        FDI_UNDEFINED_STATUS,       // 25
        /// <summary>
        /// FDI_BASE_CLASS_ITEM_MAX takes 26, one past the last class, so it equals the count of
        /// classes before it; neither it nor FDI_UNDEFINED_STATUS has a flag in BitStatusClassEnum.
        /// </summary>
        FDI_BASE_CLASS_ITEM_MAX
    }
}
