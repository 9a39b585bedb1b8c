/*
 * Bit flags for status classes, each made by shifting 1u left by a BitOutputClassEnum number, so a
 * flag's bit index equals that class's position there. Values combine with |, for example Error |
 * Warning = (1 << 18) | (1 << 19) = 0xC0000. The uint base holds bits 0 to 31, and the highest
 * shift used is 24.
 */
using System;

namespace Velledex.CCS.Common.Data.BitEnumeration
{
    [Flags]
    public enum BitStatusClassEnum : uint
    {
        None = 0,
        /// <summary>
        /// Info is 1u &lt;&lt; 20 = 0x100000; the cast to int is needed because C# takes an int
        /// shift count and an enum does not convert to int implicitly.
        /// </summary>
        Info = 1u << (int)BitOutputClassEnum.FDI_INFO_STATUS,
        Warning = 1u << (int)BitOutputClassEnum.FDI_WARNING_STATUS,
        Error = 1u << (int)BitOutputClassEnum.FDI_ERROR_STATUS,
        IgnoreInHost = 1u << (int)BitOutputClassEnum.FDI_IGNORE_IN_HOST,
        IgnoreInHandheld = 1u << (int)BitOutputClassEnum.FDI_IGNORE_IN_HANDHELD,
        /// <summary>
        /// Members are not listed in bit order, and only the shift amount fixes each value, so
        /// Hardware is 1u &lt;&lt; 0 = 1.
        /// </summary>
        Hardware = 1u << (int)BitOutputClassEnum.FDI_HARDWARE_STATUS,
        Software = 1u << (int)BitOutputClassEnum.FDI_SOFTWARE_STATUS,
        Process = 1u << (int)BitOutputClassEnum.FDI_PROCESS_STATUS,
        Mode = 1u << (int)BitOutputClassEnum.FDI_MODE_STATUS,
        Data = 1u << (int)BitOutputClassEnum.FDI_DATA_STATUS,
        Misc = 1u << (int)BitOutputClassEnum.FDI_MISC_STATUS,
        Event = 1u << (int)BitOutputClassEnum.FDI_EVENT_STATUS,
        State = 1u << (int)BitOutputClassEnum.FDI_STATE_STATUS,
        SelfCorrecting = 1u << (int)BitOutputClassEnum.FDI_SELF_CORRECTING_STATUS,
        Correctable = 1u << (int)BitOutputClassEnum.FDI_CORRECTABLE_STATUS,
        Uncorrectable = 1u << (int)BitOutputClassEnum.FDI_UNCORRECTABLE_STATUS,
        Summary = 1u << (int)BitOutputClassEnum.FDI_SUMMARY_STATUS,
        Detail = 1u << (int)BitOutputClassEnum.FDI_DETAIL_STATUS,
        MoreStatus = 1u << (int)BitOutputClassEnum.FDI_MORE_STATUS,
        CommError = 1u << (int)BitOutputClassEnum.FDI_COMM_ERROR_STATUS,
        BadOutput = 1u << (int)BitOutputClassEnum.FDI_BAD_OUTPUT_STATUS,
        DynamicVariables = 1u << (int)BitOutputClassEnum.FDI_DV_STATUS,
        TransmitterVariables = 1u << (int)BitOutputClassEnum.FDI_TV_STATUS,
        AnalogOutputs = 1u << (int)BitOutputClassEnum.FDI_AO_STATUS,
        /// <summary>
        /// AllOutputs is the single bit 1u &lt;&lt; 24 = 0x1000000, not the union of the other
        /// flags.
        /// </summary>
        AllOutputs = 1u << (int)BitOutputClassEnum.FDI_ALL_STATUS,
        DEVICE,
        PRIMARY_LOOP,
        SECONDARY_LOOP,
        MAINTENANCE,
        ALARM,
        MIRROR,
        DEVICE_SPECIFIC_0,
        DEVICE_SPECIFIC_1,
        DEVICE_SPECIFIC_2,
        DEVICE_SPECIFIC_3,
        CONFIGURATION_CHANGED,
        COLD_RESTART,
        WARM_RESTART,
        UPLOAD_TO_HOST,
        NEEDS_MAINTENANCE,
        DEVICE_VARIABLE_ALERT,
        SIMULATION_ACTIVE,
        FAILURE,
        FUNCTION_CHECK,
        OUT_OF_SPECIFICATION,

        // Other spellings of the members above.
        PROCESS = Process,
        CORRECTABLE = Correctable,
        UNCORRECTABLE = Uncorrectable,
        SUMMARY = Summary,
        DETAILS = Detail,
        /// <summary>
        /// UNDEFINED equals None, which is 0, so HasFlag(UNDEFINED) returns true for every value.
        /// </summary>
        UNDEFINED = None,
    }
}
