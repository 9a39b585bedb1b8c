/*
 * Declares the wire codes and request shapes for moving the board's characterization data to and
 * from its flash in segments. The nested enums fix both the code values and their stored width: a
 * byte for point ids and point status, and a short for units and overall status. Download and
 * upload each have an init request, a segment request and a term request. The download init
 * carries the total length, and each segment carries a more-follows byte, a length byte and a data
 * array. Revert and restart carry no fields, so the request type alone tells which operation is
 * meant.
 */
namespace Velledex.CdbServices.CdbHrdwInterfaces
{
    /// <summary>
    /// Characterization (calibration) data of the CDB board, kept in its flash and moved in segments.
    /// </summary>
    public static class ICharacterization
    {
        /// <summary>
        /// Groups the enums whose numeric values are read from and written to flash, so changing a
        /// member's number changes what is stored.
        /// </summary>
        public static class CDataEnumeration
        {
            /// <summary>
            /// Characterized points; stored as one byte. 0 is no (valid) point.
            /// </summary>
            public enum EPointId : byte
            {
                /// <summary>
                /// All four names share the value 0, so a comparison with any of them tests the
                /// same thing. Enum.ToString on 0 may print any one of the four names.
                /// </summary>
                None = 0,
                Invalid = None,
                NOT_AVAILABLE = None,
                COUNT = None,

                /// <summary>
                /// The codes come in blocks of ten (1–7, 10–20, 30–32, 40–49, 60–69, 80–96), with
                /// unused numbers between the blocks. A byte from flash that lands in a gap matches
                /// no named member, and Enum.IsDefined returns false for it.
                /// </summary>
                Adc2Ch0 = 1,
                Adc2Ch3 = 2,
                Adc2Ch8 = 3,
                Adc2Ch9 = 4,
                Adc2Ch11 = 5,
                Adc2Ch12 = 6,
                Adc3Vdd24VAn4 = 7,

                Current_Power = 10,
                Current_LoopSenseHi = 11,
                Current_LoopSenseLo = 12,
                Current_LoopSenseLoNeg = 13,
                Current_BattHi = 14,
                Current_5Src = 15,
                Current_RrefHigh = 16,
                Current_CmSrc_Polarity = 17,
                Current_CmSrcNeg_Polarity = 18,
                Current_HA_LoopSenseHi = 19,
                Current_HA_LoopSenseLo = 20,

                Geninfo_Aogndref = 30,
                Temperature_Ff = 31,
                Temperature_Hart = 32,

                CdbAdcBusCurrentLimitedLowLimit = 40,
                CdbAdcCurrentDeviceLowLimit = 41,
                CdbAdcCurrentILimitLowLimit = 42,
                CdbAdcDeviceVoltageVLevelHighLimit = 43,
                CdbAdcLimitedDeviceCurrentLowLimit = 44,
                CdbAdcVoltageVMeasHighLimit = 45,
                CdbDacCCHighLimit = 46,
                CdbDacHartHighLimit = 47,
                CdbHighAccAdcCurrentCurrentILimitLowLimit = 48,
                CdbHighAccAdcVoltageVMeasHighLimit = 49,

                AMRC_GAIN_REF_ADC_COUNT = 60,
                AMRC_VAR_GAIN = 61,
                AMRC_HA_CH1_CH2_DB_GAIN = 62,
                AMRC_HA_TF_DB_GAIN = 63,
                AMRC_HF_VAR_GAIN_CH1 = 64,
                AMRC_HF_VAR_GAIN_CH2 = 65,
                AMRC_HF_CH1_DB_GAIN = 66,
                AMRC_HF_CH1_G_CH2_DB_GAIN = 67,
                AMRC_HF_TF_DB_GAIN = 68,
                AMRC_TDC_HF_TF_DB_PGA_SG_INFO = 69,

                AcCurrent = 80,
                AcFrequency = 81,
                AcVolt = 82,
                AnalogInput = 83,
                AnalogOutput = 84,
                DCCurrent = 85,
                DcVoltAndPower = 86,
                InternalLithiumBatteryCurrent = 87,
                InternalLithiumBatteryVoltage = 88,
                IoCurrent = 89,
                LocalOperatorInterfaceVoltage = 90,
                Pf = 91,
                Phase = 92,
                RealPower = 93,
                TemperatureA_SensorE = 94,
                TemperatureB_SensorF = 95,
                TemperatureMotor = 96
            }

            /// <summary>
            /// Units; stored as two bytes. Within a family (current, voltage, frequency, power,
            /// temperature) the units run from MILLI_x up to x, one step per factor 1000.
            /// </summary>
            public enum EUnits : short
            {
                /// <summary>
                /// Every alias shares its base member's number, so a switch cannot have a case for
                /// both an alias and its base without a duplicate-case error.
                /// </summary>
                NOT_AVAILABLE = 0,
                NotApplicable = NOT_AVAILABLE,

                /// <summary>
                /// As a worked case of the stepping rule, 1500 stored with MILLI_VOLT (3) is the
                /// same value as 1.5 stored with VOLT (4).
                /// </summary>
                MILLI_AMP = 1,
                MilliAmp = MILLI_AMP,
                Microamps = MILLI_AMP,
                AMP = 2,

                MILLI_VOLT = 3,
                Microvolts = MILLI_VOLT,
                VOLT = 4,
                Volt = VOLT,
                Volts = VOLT,

                MILLI_HERTZ = 5,
                HERTZ = 6,

                MILLI_WATT = 7,
                WATT = 8,

                MILLI_DEGREE_CELSIUS = 9,
                DEGREE_CELSIUS = 10,
                Celsius = DEGREE_CELSIUS,

                /// <summary>
                /// Codes 11 to 14 are outside the milli/base pairs, so stepping up by one within a
                /// family must stop at DEGREE_CELSIUS (10).
                /// </summary>
                DegreesCelsiusPerWatt = 11,
                COUNT = 12,
                dB = 13,
                Ffstep = 14
            }

            /// <summary>
            /// Status of one characterized point; stored as one byte.
            /// </summary>
            public enum EStatus : byte
            {
                /// <summary>
                /// The value 0 means the status is absent, which is also the default of an
                /// uninitialised EStatus field.
                /// </summary>
                NOT_AVAILABLE = 0,
                STATUS_SAFETY_CRITICAL = 1,
                STATUS_NON_CRITICAL = 2,
                STATUS_DEGRADED_SAFETY_CRITICAL = 3,
                STATUS_DEGRADED_NON_CRITICAL = 4
            }

            /// <summary>
            /// Overall status of a characterization data set; stored as two bytes. Anything below
            /// PASS counts as failed.
            /// </summary>
            public enum EOverAllStatus : short
            {
                /// <summary>
                /// A single test of status &lt; PASS covers both NOT_SET (0) and FAIL (1).
                /// </summary>
                NOT_SET = 0,
                FAIL = 1,
                PASS = 2
            }
        }

        public interface ICalCfgInitDwnld : ICdbApi
        {
            /// <summary>
            /// Total byte count of the data that the following segments will carry.
            /// </summary>
            uint m_Downloadlength { get; set; }
        }

        public interface ICalCfgDwnldSeg : ICdbApi
        {
            /// <summary>
            /// This is a byte and not a bool, so a reader should test for zero or non-zero rather
            /// than for one.
            /// </summary>
            byte m_moreFollows { get; set; }
            /// <summary>
            /// Because the length is a byte, one segment can declare at most 255 bytes. The
            /// interface does not tie this value to the length of m_DownloadData.
            /// </summary>
            byte m_Length { get; set; }
            byte[] m_DownloadData { get; set; }
        }

        public interface ICalCfgTermDwnld : ICdbApi
        {
        }

        public interface ICalCfgInitUpld : ICdbApi
        {
        }

        public interface ICalCfgUpldSeg : ICdbApi
        {
            /// <summary>
            /// Has the same byte form as on the download segment, here set for the data that comes
            /// back from the board.
            /// </summary>
            byte m_moreFollows { get; set; }
            byte m_Length { get; set; }
            byte[] m_UploadedData { get; set; }
        }

        public interface ICalCfgTermUpld : ICdbApi
        {
        }

        public interface ICalCfgRevert : ICdbApi
        {
        }

        public interface ICalRestart : ICdbApi
        {
        }
    }
}
