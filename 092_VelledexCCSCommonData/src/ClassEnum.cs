/*
 * Bit flags for item classes on a 64-bit ulong, one bit per member, so a single value can carry
 * several classes, for example Dynamic | Service = 2 | 4 = 6. Bits 12 and 35 to 37 have no member.
 */
using System;

namespace Velledex.CCS.Common.Data
{
    [Flags]
    public enum ClassEnum : ulong
    {
        NotDefined = 0,
        /// <summary>
        /// Diagnostic is bit 0, value 1; NotDefined, value 0, means that no class is set.
        /// </summary>
        Diagnostic = 1ul << 0,
        Dynamic = 1ul << 1,
        Service = 1ul << 2,
        Correction = 1ul << 3,
        Computation = 1ul << 4,
        AnalogInput = 1ul << 5,
        AnalogOutput = 1ul << 6,
        Hart = 1ul << 7,
        LocalDisplay = 1ul << 8,
        FrequencyInput = 1ul << 9,
        DiscrteInput = 1ul << 10,
        Device = 1ul << 11,
        Input = 1ul << 13,
        Operate = 1ul << 14,
        Alarm = 1ul << 15,
        AnalogChannel = 1ul << 16,
        Contained = 1ul << 17,
        DigitalInput = 1ul << 18,
        DigitalOutput = 1ul << 19,
        DiscreteOutput = 1ul << 20,
        FrequencyOutput = 1ul << 21,
        Tune = 1ul << 22,
        Output = 1ul << 23,
        Discrete = 1ul << 24,
        Background = 1ul << 25,
        Frequency = 1ul << 26,
        Mode = 1ul << 27,
        Range = 1ul << 28,
        Optional = 1ul << 29,
        Temporary = 1ul << 30,
        Factory = 1ul << 31,
        /// <summary>
        /// From bit 32 up the shift must be done on a ulong: with an int 1, C# masks the shift
        /// count to 5 bits, so 1 &lt;&lt; 32 would give 1 instead of 0x100000000.
        /// </summary>
        LocalImmediate = 1ul << 32,
        LocalDelayed = 1ul << 33,
        Constant = 1ul << 34,
        IsConfig = 1ul << 38,
        Specialist = 1ul << 39,
        CT_LOCAL_A = 1ul << 40,
        CT_LOCAL_B = 1ul << 41,
        eddwrapperAttributeClassLocal = 1ul << 42,
        eddwrapperAttributeClassTempDesc = 1ul << 43,
        Attribute = 1ul << 44,
        GLOBAL = 1ul << 45,
        NO_TRANSFER = 1ul << 46,
        Published = 1ul << 47,
        Pushed = 1ul << 48,
        ItemDirectory = 1ul << 49,

        // Other spellings of the members above.
        LocalA = CT_LOCAL_A,
        LocalB = CT_LOCAL_B,
    }
}
