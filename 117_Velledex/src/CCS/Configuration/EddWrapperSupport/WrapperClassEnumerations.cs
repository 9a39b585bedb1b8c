/*
 * Bit flags for classifying wrapper items, held in a 64-bit ulong because several members lie
 * above bit 31. Each member except CT_NONE sets one bit, so flags combine with bitwise OR, for
 * example CT_DIAGNOSTIC | CT_HART gives 0x81, and are tested with AND.
 */
using System;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    /// <summary>
    /// Flags lets combined values print as lists of member names; CT_NONE as zero means no
    /// classification, and HasFlag(CT_NONE) is true for any value.
    /// </summary>
    [Flags]
    public enum WrapperClassEnumerations : ulong
    {
        CT_NONE = 0x0000000000000000,
        CT_DIAGNOSTIC = 0x0000000000000001,
        CT_DYNAMIC = 0x0000000000000002,
        CT_SERVICE = 0x0000000000000004,
        CT_CORRECTION = 0x0000000000000008,
        CT_COMPUTATION = 0x0000000000000010,
        CT_ANALOG_INPUT = 0x0000000000000020,
        CT_ANALOG_OUTPUT = 0x0000000000000040,
        CT_HART = 0x0000000000000080,
        CT_LOCAL_DISPLAY = 0x0000000000000100,
        CT_FREQUENCY_INPUT = 0x0000000000000200,
        CT_DISCRETE_INPUT = 0x0000000000000400,
        CT_DEVICE = 0x0000000000000800,
        CT_LOCAL_deprecated = 0x0000000000001000,
        CT_INPUT = 0x0000000000002000,
        CT_OPERATE = 0x0000000000004000,
        CT_ALARM = 0x0000000000008000,
        CT_ANALOG_CHANNEL = 0x0000000000010000,
        CT_CONTAINED = 0x0000000000020000,
        CT_DIGITAL_INPUT = 0x0000000000040000,
        CT_DIGITAL_OUTPUT = 0x0000000000080000,
        CT_DISCRETE_OUTPUT = 0x0000000000100000,
        CT_FREQUENCY_OUTPUT = 0x0000000000200000,
        CT_TUNE = 0x0000000000400000,
        CT_OUTPUT = 0x0000000000800000,
        CT_DISCRETE = 0x0000000001000000,
        CT_BACKGROUND = 0x0000000002000000,
        CT_FREQUENCY = 0x0000000004000000,
        CT_MODE = 0x0000000008000000,
        CT_RANGE = 0x0000000010000000,
        CT_OPTIONAL = 0x0000000020000000,
        CT_TEMPORARY = 0x0000000040000000,
        CT_FACTORY = 0x0000000080000000,
        /// <summary>
        /// CT_LOCAL_A is bit 32, the first bit that would not fit a 32-bit enum.
        /// </summary>
        CT_LOCAL_A = 0x0000000100000000,
        CT_LOCAL_B = 0x0000000200000000,
        CT_CONSTANT = 0x0000000400000000,
        /// <summary>
        /// CT_IS_CONFIG is bit 38; bits 35 to 37 have no member, so a value with them set will not
        /// print as member names.
        /// </summary>
        CT_IS_CONFIG = 0x0000004000000000,
        CT_SPECIALIST = 0x0000008000000000,
    }
}
