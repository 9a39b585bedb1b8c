using System;

namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Backed by ulong because bits reach 39; bits 12 and 35 to 37 are unassigned, so a combined
    /// value can be checked against the defined bits only.
    /// </summary>
    [Flags]
    public enum ClassEnum : ulong
    {
        NotDefined = 0,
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
        LocalImmediate = 1ul << 32,
        LocalDelayed = 1ul << 33,
        Constant = 1ul << 34,
        /// <summary>
        /// IsConfig and Specialist sit above bit 31, so casting a combined value to int or uint
        /// drops them.
        /// </summary>
        IsConfig = 1ul << 38,
        Specialist = 1ul << 39,
        CT_LOCAL_A = 1ul << 40,
        CT_LOCAL_B = 1ul << 41,
        eddwrapperAttributeClassLocal = 1ul << 42,
        eddwrapperAttributeClassTempDesc = 1ul << 43,

        // Other spellings of the members above.
        CT_NONE = NotDefined,
        None = NotDefined,
        CT_DIAGNOSTIC = Diagnostic,
        CT_DYNAMIC = Dynamic,
        CT_SERVICE = Service,
        CT_CORRECTION = Correction,
        CT_COMPUTATION = Computation,
        CT_ANALOG_INPUT = AnalogInput,
        CT_ANALOG_OUTPUT = AnalogOutput,
        CT_HART = Hart,
        CT_LOCAL_DISPLAY = LocalDisplay,
        CT_FREQUENCY_INPUT = FrequencyInput,
        CT_DISCRETE_INPUT = DiscrteInput,
        DiscreteInput = DiscrteInput,
        CT_DEVICE = Device,
        CT_INPUT = Input,
        CT_OPERATE = Operate,
        CT_ALARM = Alarm,
        CT_ANALOG_CHANNEL = AnalogChannel,
        CT_CONTAINED = Contained,
        CT_DIGITAL_INPUT = DigitalInput,
        CT_DIGITAL_OUTPUT = DigitalOutput,
        CT_DISCRETE_OUTPUT = DiscreteOutput,
        CT_FREQUENCY_OUTPUT = FrequencyOutput,
        CT_TUNE = Tune,
        CT_OUTPUT = Output,
        CT_DISCRETE = Discrete,
        CT_BACKGROUND = Background,
        CT_FREQUENCY = Frequency,
        CT_MODE = Mode,
        CT_RANGE = Range,
        CT_OPTIONAL = Optional,
        CT_TEMPORARY = Temporary,
        CT_FACTORY = Factory,
        LocalA = CT_LOCAL_A,
        LocalB = CT_LOCAL_B,
    }
}
