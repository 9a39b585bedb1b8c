/*
 * Declares the enums and request interfaces used to put the board's terminal pairs into a hardware
 * configuration and to report how each pair came out. A set-mode request pairs a 64-bit EHrdwSel
 * flag set with a one-byte EMode. The characterized variant adds volt and current range-check
 * limits. IHardwareCfg bundles the selected pair, the selection, the mode, the expected topology,
 * those limits, a force flag, a DAC current and a per-terminal list of TermStatus. Each TermStatus
 * joins an overall EConfigStatus with EConfigSubStatus detail bits. The remaining interfaces carry
 * single values: a HART shout enable flag, a temperature with its ADC id, a software revision
 * string, and a potentiometer id.
 */
using System;
using System.Collections.Generic;

namespace Velledex.CdbServices.CdbHrdwInterfaces
{
    /// <summary>
    /// Hardware configuration of the CDB board: terminal pairs, hardware selection, modes, and the
    /// requests that set them. Where callers spell one value in several ways, the value is one
    /// member under its fullest name and the other spellings point at it.
    /// </summary>
    public static class IHrdwCfg
    {
        /// <summary>
        /// The board's physical terminal pairs; the value indexes the terminal status list.
        /// </summary>
        public enum ETermPairIdentifier
        {
            /// <summary>
            /// The aliases share one number, so a switch can hold only one case per terminal pair,
            /// whichever spelling it uses.
            /// </summary>
            PHYSICAL_TERMINAL_PAIR_FF = 0,
            FF_TERM = PHYSICAL_TERMINAL_PAIR_FF,
            FfComm = PHYSICAL_TERMINAL_PAIR_FF,
            FF = PHYSICAL_TERMINAL_PAIR_FF,
            Primary = PHYSICAL_TERMINAL_PAIR_FF,

            PHYSICAL_TERMINAL_PAIR_HART = 1,
            HART_COMM_TERM = PHYSICAL_TERMINAL_PAIR_HART,
            HartComm = PHYSICAL_TERMINAL_PAIR_HART,
            HART = PHYSICAL_TERMINAL_PAIR_HART,
            Secondary = PHYSICAL_TERMINAL_PAIR_HART,

            PHYSICAL_TERMINAL_PAIR_HART_AND_PWR = 2,
            HART_COMM_POWER_TERM = PHYSICAL_TERMINAL_PAIR_HART_AND_PWR,
            HartCommAndPower = PHYSICAL_TERMINAL_PAIR_HART_AND_PWR,
            HART_AND_POWER = PHYSICAL_TERMINAL_PAIR_HART_AND_PWR,
            Auxiliary = PHYSICAL_TERMINAL_PAIR_HART_AND_PWR,

            PHYSICAL_TERMINAL_AMMETER = 3,
            AMMETER_TERM = PHYSICAL_TERMINAL_AMMETER,
            Ammeter = PHYSICAL_TERMINAL_AMMETER,

            /// <summary>
            /// This member is a count, not a terminal. The valid pair indices are 0 to 3, and a
            /// loop over the pairs runs while the index is below this value.
            /// </summary>
            NUMBER_OF_TERMINALS = 4
        }

        /// <summary>
        /// Hardware selection bits sent with a set-mode request. The low byte selects hardware on
        /// the second CDB board (HRDW_SEL_CDB2_MASK).
        /// </summary>
        [Flags]
        public enum EHrdwSel : ulong
        {
            /// <summary>
            /// As a [Flags] ulong, the bits combine with |. NONE, or a result of 0 after masking,
            /// means no hardware is selected.
            /// </summary>
            NONE = 0,
            None = NONE,

            FF_Term = 1UL << 0,
            FF_4mA_Supply_Selected = 1UL << 1,
            FF_Term_4mA_Supply_Enable = 1UL << 2,
            FF_Term_Vswitch_For_4mALoopDriving = 1UL << 3,
            FF_Term_4_mA_Loop_Active_Select = 1UL << 4,
            FF_Term_4_mA_Loop_Active_For_1K_Ohm_Load = 1UL << 5,
            FF_Term_and_Supply_4_mA_Loop_Active_Selected = 1UL << 6,
            FF_DEVINT = 1UL << 7,
            /// <summary>
            /// The mask 0xFF covers bits 0 to 7, which are exactly FF_Term through FF_DEVINT. For
            /// example, (FF_Term | HART_Term) &amp; HRDW_SEL_CDB2_MASK keeps FF_Term (0x1) and
            /// drops HART_Term (0x100).
            /// </summary>
            HRDW_SEL_CDB2_MASK = 0xFF,

            HART_Term = 1UL << 8,
            HART_Term_in_4_Mode = 1UL << 9,
            HART_4mA_Supply_Selected = 1UL << 10,
            HART_ActiveTerm_4mALoopIntoActiveTermWith1KOhmLoadSelect = 1UL << 11,
            HART_Term_4mA_Loop_Into_Active_Term_With_1KOhm_Load_Select = HART_ActiveTerm_4mALoopIntoActiveTermWith1KOhmLoadSelect,
            HART_ActiveTerm_4mALoopIntoActiveTermWith500Ohm167Selected = 1UL << 12,
            HART_Connector_Option_Selected = 1UL << 13,
            HART_465OHMS = 1UL << 14,

            /// <summary>
            /// This is bit 15 (0x8000), unrelated to EMode.NoCommNoDiags (1), so a value cannot be
            /// cast from one enum to the other.
            /// </summary>
            NoCommNoDiags = 1UL << 15,
            NeedSelect = 1UL << 16,

            /// <summary>
            /// Bp167R, Bp1KR, Bp59037R and BpHart also exist in EConfigSubStatus, but at bits 43 to
            /// 46. The same name therefore has a different bit in each enum.
            /// </summary>
            Bp = 1UL << 17,
            NcScBypass = 1UL << 18,
            Bp167R = 1UL << 19,
            Bp1KR = 1UL << 20,
            Bp59037R = 1UL << 21,
            BpExternalPs = 1UL << 22,
            BpHart = 1UL << 23,
            No595osr = 1UL << 24,
            ChannelBus = 1UL << 25,
            ChannelReady = 1UL << 26,
            Analog1 = 1UL << 27,

            HRDW_SEL_DAC_VF_LOOP = 1UL << 28,
            HRDW_SEL_DAC_VF_LOOP_SENSE = 1UL << 29,
            HRDW_SEL_DAC_VMA_TERM_PAIR = 1UL << 30,
            HRDW_SEL_LOOP_RESISTOR = 1UL << 31,
            /// <summary>
            /// The UL suffix matters from this bit on: with an int, 1 &lt;&lt; 32 evaluates to 1 in
            /// C#, because int shift counts are masked to five bits.
            /// </summary>
            HRDW_SEL_PS_12_28_V = 1UL << 32,
            HRDW_SEL_PS_12_28_V_NOM_RES = 1UL << 33,
            HRDW_SEL_PS_EXT = 1UL << 34,
            HRDW_SEL_PS_INT = 1UL << 35,
            HRDW_SEL_VF_TERM_PAIR = 1UL << 36,
            HRDW_SEL_VMA_TO_VF = 1UL << 37,
            HRDW_SEL_dVFILE_LOOP_SENSE = 1UL << 38,
            ONE_K_RESIST = 1UL << 39,
            TWO_K_RESIST = 1UL << 40,
            HARDWARE_RBLOCK_30_OHMS = 1UL << 41,
            HARDWARE_RBLOCK_43_OHMS = 1UL << 42,
            HARDWARE_TBLOCK_116_OHMS = 1UL << 43,

            // Measurement source of the signal (amplitude) measurement.
            HighAccuracyMeasurement = 1UL << 44,
            /// <summary>
            /// The two measurement-source bits are independent, and nothing in the enum stops both
            /// from being set at once.
            /// </summary>
            Channel2Measurement = 1UL << 45
        }

        /// <summary>
        /// Operating mode of the board, sent as one byte with a set-mode request.
        /// </summary>
        public enum EMode : byte
        {
            /// <summary>
            /// Stored as one byte. NONE (0) is also the default of an unset EMode field.
            /// </summary>
            NONE = 0,

            /// <summary>
            /// Off and INACTIVE are the same value as NoCommNoDiags, so code that tests for Off
            /// also matches the other spellings.
            /// </summary>
            NoCommNoDiags = 1,
            NoCommsNoDiags = NoCommNoDiags,
            Off = NoCommNoDiags,
            INACTIVE = NoCommNoDiags,

            /// <summary>
            /// FF_NetworkMode is FF itself, while FF_ControlMode and FF_Simulation are separate
            /// values.
            /// </summary>
            FF = 2,
            FF_NetworkMode = FF,
            FF_ControlMode = 3,
            FF_Simulation = 4,

            /// <summary>
            /// HART_Communication names value 5 and HART_MultiDropMode names value 6, so the two
            /// HART names are different modes.
            /// </summary>
            Hart_4_20mA = 5,
            HART_Communication = Hart_4_20mA,
            Hart_1_5mA = 6,
            HART_MultiDropMode = Hart_1_5mA,
            LOOP_452OHMS = 7,
            SEND_BROADCAST = 8,
            MasterWithHart = 9,
            PassThru = 10,

            OnlineTransmitter = 11,
            OnlineValve = 12,
            OfflineShortCircuit = 13,
            OfflineOpenCircuit = 14,

            /// <summary>
            /// Volt is an alias of CV, while CC (16) has no alias.
            /// </summary>
            CV = 15,
            Volt = CV,
            CC = 16,
            CVKeyIn4MACurrRange = 17,
            CCKeyIn4MAVoltRange = 18,
            Ammeter = 19,

            LOW_VOLTAGE_SEGMENT = 20,
            SEGMENT_CHECK = 21,
            SAFETY_CHECK = 22
        }

        /// <summary>
        /// Has no explicit base type, so it is an int, unlike the byte-sized EMode.
        /// </summary>
        public enum EExpectedTopology
        {
            None = 0,
            Transmitter = 1,
            Valve = 2,
            OpenCircuit = 3,
            ActiveTerminatorInToActiveTerminator = 4,
            ActiveTerminatorToLoadInSeries = 5,
            EXPECTED_TOPOLOGY_LV_SEGMENT = 6
        }

        /// <summary>
        /// Overall status of one terminal pair after a configuration.
        /// </summary>
        public enum EConfigStatus
        {
            /// <summary>
            /// Unknown (0) is what a TermStatus.status field holds until it is assigned.
            /// </summary>
            Unknown = 0,

            COMPLETE = 1,
            Good = COMPLETE,
            Normal = COMPLETE,
            CFG_STATUS_GOOD = COMPLETE,

            CFG_STATUS_BAD = 2,
            Bad = CFG_STATUS_BAD,
            Fault = CFG_STATUS_BAD,
            CFG_TERM_ERR = CFG_STATUS_BAD,

            /// <summary>
            /// BadContinue, INCOMPLETE and INVALID have no aliases and are distinct from both Good
            /// and Bad.
            /// </summary>
            BadContinue = 3,
            INCOMPLETE = 4,
            INVALID = 5
        }

        /// <summary>
        /// Detail bits of a terminal pair's status.
        /// </summary>
        [Flags]
        public enum EConfigSubStatus : ulong
        {
            /// <summary>
            /// The HART and FF spellings share one bit, so a sub-status alone does not say which
            /// pair it came from. The entry's place in the terminal status list says that.
            /// </summary>
            CFG_ST_NONE = 0,
            Zero = CFG_ST_NONE,

            Ok = 1UL << 0,
            Good = Ok,
            Ready = Ok,
            MSC_DECTD_VALID = Ok,
            Standard = 1UL << 1,

            Last_Request_Received = 1UL << 2,
            Not_Configured = 1UL << 3,
            NoBlockExcecuted = 1UL << 4,
            FailToCommunicate = 1UL << 5,
            SelectedBad = 1UL << 6,
            NonSelectedBad = 1UL << 7,
            UnknownFault = 1UL << 8,
            VoltageReadBack = 1UL << 9,

            // A (valid) voltage was measured across the terminal pair.
            CFG_ST_EXT_POWER_DETCTD_COMM = 1UL << 10,
            External = CFG_ST_EXT_POWER_DETCTD_COMM,
            CFG_VOLTS_ACROSS_HART = CFG_ST_EXT_POWER_DETCTD_COMM,
            CFG_VOLTS_ACROSS_FF = CFG_ST_EXT_POWER_DETCTD_COMM,
            MVE_DECTD_VALID = CFG_ST_EXT_POWER_DETCTD_COMM,
            /// <summary>
            /// This is its own bit 11, apart from the bit-10 alias CFG_VOLTS_ACROSS_FF, so testing
            /// one of them does not test the other.
            /// </summary>
            CFG_ST_EXT_POWER_DETCTD_FF = 1UL << 11,

            NoVditPwrSignal = 1UL << 12,
            CFG_NO_VOLTS_ACROSS_HART = NoVditPwrSignal,
            CFG_NO_VOLTS_ACROSS_FF = NoVditPwrSignal,

            EXPCTD_BUT_NOT_DETCTD_LV = 1UL << 13,
            MVE_LV_DETECTED = 1UL << 14,
            Low = MVE_LV_DETECTED,
            CFG_LOW_VOLTS_HART = MVE_LV_DETECTED,
            CFG_LOW_VOLTS_FF = MVE_LV_DETECTED,
            CFG_EXCEED_VOLT_LIMIT_HART = 1UL << 15,

            /// <summary>
            /// Correct, reversed and unknown polarity are three separate bits, so each needs its
            /// own mask test.
            /// </summary>
            CFG_ST_LEAD_POLARITY_CORRECT = 1UL << 16,
            CFG_ST_LEAD_POLARITY_REVERSED = 1UL << 17,
            CFG_ST_LEAD_POLAR_REVERSED = CFG_ST_LEAD_POLARITY_REVERSED,
            Reverse = CFG_ST_LEAD_POLARITY_REVERSED,
            CFG_REV_POLARITY_HART = CFG_ST_LEAD_POLARITY_REVERSED,
            CFG_REV_POLARITY_FF = CFG_ST_LEAD_POLARITY_REVERSED,
            CFG_ST_LEAD_POLARITY_UNKNWN = 1UL << 18,

            /// <summary>
            /// The current-present, no-current and exceeding bits are separate.
            /// CFG_AMPS_EXCEED_10AMP below is the same bit as CURRENT_EXCEEDING_INTERNALRESISTORS.
            /// </summary>
            CFG_CURRENT_IN_AMP = 1UL << 19,
            Active = CFG_CURRENT_IN_AMP,
            CFG_CURRENT_IN_FF = CFG_CURRENT_IN_AMP,
            CFG_NO_CURRENT_IN_AMP = 1UL << 20,
            Idle = CFG_NO_CURRENT_IN_AMP,
            CFG_NO_CURRENT_IN_FF = CFG_NO_CURRENT_IN_AMP,
            CURRENT_EXCEEDING_INTERNALRESISTORS = 1UL << 21,
            HighCurr = CURRENT_EXCEEDING_INTERNALRESISTORS,
            CFG_AMPS_EXCEED_10AMP = CURRENT_EXCEEDING_INTERNALRESISTORS,

            HartNetworkDetected = 1UL << 22,
            CFG_HART_PHY_DETECTED = HartNetworkDetected,
            MSC_HART_NET_DECTD = HartNetworkDetected,
            FfNetworkDetected = 1UL << 23,
            CFG_FF_PHY_DETECTED = FfNetworkDetected,
            NoNetworkDetected = 1UL << 24,
            CFG_NO_PHY_DETECTED = NoNetworkDetected,
            MVE_NO_NETWORK = NoNetworkDetected,

            /// <summary>
            /// Bits 25 to 30 each stand alone, so several of them can be set in one sub-status.
            /// </summary>
            CFG_INT_HART_ON_WITH_452 = 1UL << 25,
            CFG_INT_HART_ON_WITH_1K = 1UL << 26,
            CFG_INT_HART_ON_WITH_2K = 1UL << 27,
            CFG_ST_R11P6_BLOCKED = 1UL << 28,
            CFG_ST_R3P4_BLOCKED = 1UL << 29,
            CFG_ST_R4P3_BLOCKED = 1UL << 30,

            /// <summary>
            /// From bit 31 on the values lie beyond the int range, so the 1UL form is required for
            /// them.
            /// </summary>
            PsBad = 1UL << 31,
            PsCurrentLimited = 1UL << 32,
            PsCurrentExceeded = 1UL << 33,
            PsDisabled = 1UL << 34,
            PsShortCircuit = 1UL << 35,
            PsOpenCircuitIsNotOpen = 1UL << 36,

            TransmitterDetected = 1UL << 37,
            TransmitterNotDetected = 1UL << 38,
            ValveDetected = 1UL << 39,
            ValveNotDetected = 1UL << 40,
            ValveExpectedNetworkIsNotATrue2WireNetwork = 1UL << 41,
            Vloop167And36Similar = 1UL << 42,

            /// <summary>
            /// These bits carry the same names as the EHrdwSel bits 19 to 21 and 23, but they sit
            /// at 43 to 46, so a mask built from one enum cannot test the other.
            /// </summary>
            Bp167R = 1UL << 43,
            Bp1KR = 1UL << 44,
            Bp59037R = 1UL << 45,
            BpHart = 1UL << 46,

            /// <summary>
            /// Bits 47 to 50 are the highest defined bits, and a ulong has room for flags up to bit
            /// 63.
            /// </summary>
            CDB_2_FF_Loop_4mA_Activated = 1UL << 47,
            CDB_2_FF_Loop_Active_Configuration_Complete = 1UL << 48,
            CDB_2_HART_Active_Term_4mA_Loop_into_Active_Term_With_500_Ohm_Load_Plugged = 1UL << 49,
            CDB_2_HART_Active_Term_4mA_Loop_Into_Active_Term_With_1KOhm_Load_Configuration_Complete = 1UL << 50
        }

        /// <summary>
        /// Stored as one byte. Feature1Pot is the same value as POT_1.
        /// </summary>
        public enum EPotentiometerId : byte
        {
            DAC_POTENTIOMETER = 0,
            POT_1 = 1,
            Feature1Pot = POT_1
        }

        /// <summary>
        /// Status of one terminal pair.
        /// </summary>
        public class TermStatus
        {
            /// <summary>
            /// A new TermStatus starts as Unknown with no detail bits (0), until both fields are
            /// assigned.
            /// </summary>
            public EConfigStatus status;
            public EConfigSubStatus subStatus;
        }

        public interface IHardwareCfg : ICdbHardwareConfigurationApi
        {
            /// <summary>
            /// The selected pair, whose value is also the index of its entry in
            /// m_listTerminalStatus.
            /// </summary>
            ETermPairIdentifier m_TermPairSelected { get; set; }
            EHrdwSel m_HrdwSel { get; set; }
            EMode m_Mode { get; set; }
            EExpectedTopology m_ExpectedTopology { get; set; }
            /// <summary>
            /// These fields have the same names as on ISetModeCharacterized, whose summary gives
            /// the limits in volts and milliamps. Each Lo/Hi pair bounds one quantity.
            /// </summary>
            float m_VoltRChkLo { get; set; }
            float m_VoltRChkHi { get; set; }
            float m_CurrRChkLo { get; set; }
            float m_CurrRChkHi { get; set; }
            bool m_ForceConfig { get; set; }
            float m_DacCurrent { get; set; }
            /// <summary>
            /// The list is indexed by ETermPairIdentifier value: for example, the HART pair's
            /// status is element 1 and the ammeter's is element 3. TermStatus is a class, so a
            /// change made to an element is seen by everyone who holds the list.
            /// </summary>
            List<TermStatus> m_listTerminalStatus { get; set; }
        }

        public interface ISetMode : ICdbApi
        {
            /// <summary>
            /// Carries the same selection and mode types as IHardwareCfg, without the topology, the
            /// limits or the status list.
            /// </summary>
            EHrdwSel m_HrdwSel { get; set; }
            EMode m_Mode { get; set; }
        }

        /// <summary>
        /// Set-mode with range check limits in volts and milliamps.
        /// </summary>
        public interface ISetModeCharacterized : ISetMode
        {
            /// <summary>
            /// Adds only the four range-check limits, and inherits the selection and mode from
            /// ISetMode.
            /// </summary>
            float m_VoltRChkLo { get; set; }
            float m_VoltRChkHi { get; set; }
            float m_CurrRChkLo { get; set; }
            float m_CurrRChkHi { get; set; }
        }

        public interface IEnableHartShoutDef : ICdbApi
        {
            bool m_Enable { get; set; }
        }

        public interface ITemperature : ICdbApi
        {
            /// <summary>
            /// The reading is paired with an IDiagnostics.EAdcId through m_AdcId.
            /// </summary>
            float m_Temperature { get; set; }
            IDiagnostics.EAdcId m_AdcId { get; set; }
        }

        public interface ISoftwareRevision : ICdbApi
        {
            /// <summary>
            /// The revision is kept as a string and is not parsed into numbers.
            /// </summary>
            string m_SoftwareRevision { get; set; }
        }

        /// <summary>
        /// Has no fields, so the request type itself is the whole request.
        /// </summary>
        public interface ISetIcr : ICdbApi
        {
        }

        public interface ISetPot : ICdbApi
        {
            /// <summary>
            /// Uses EPotentiometerId, where 0 is DAC_POTENTIOMETER and 1 is POT_1.
            /// </summary>
            EPotentiometerId m_PotId { get; set; }
        }
    }
}
