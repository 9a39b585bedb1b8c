namespace Velledex.CdbServices.CdbHrdwInterfaces
{
    /// <summary>
    /// Measurements and diagnostics of the CDB board. Measurement points go on the wire as one byte.
    /// </summary>
    public static class IDiagnostics
    {
        /// <summary>
        /// The converter whose temperature is read; the value is the temperature slot index.
        /// </summary>
        public enum EAdcId : byte
        {
            HART_TERM_TEMP = 0,
            Local = HART_TERM_TEMP,
            MA_TERM_TEMP = 1,
            HART_TERM_VOLTAGE = 2,
            SafetyAdc = 3
        }

        public enum EVoltMeasPt : byte
        {
            NoSel = 0,
            AnalogPos = 1,
            AnalogNeg = 2,
            AnalogPosHighCommonMode = 3,
            Pt100 = 4,
            IDdMeasure = 5,
            VddMeasure = 6,
            IDdHart = 7,
            Ff = 8,
            FfInternalResistor = 9,
            FfPwrSupplyInput = 10,
            HartInternalResistor = 11,
            HartPwrSupplyInput = 12,
            Hartgw = 13,
            PwrSupplyOutput = 14,
            FF_SEGF = 15,
            FF_SEGT = 16,
            SEG_A = 17,
            SEG_B = 18,
            SEG_T = 19
        }

        public enum ECurrentMeasPt : byte
        {
            NoSel = 0,
            Power = 1,
            Hi = 2,
            Lo = 3,
            Batt = 4,
            FiveVFixedSrc = 5,
            HighReference = 6,
            AmmeterCommonModeMonitorA = 7,
            AmmeterCommonModeMonitorB = 8,
            EXT = 9,
            FF = 10,
            FfPwrSource = 11,
            From4to20MaPwrSource = 12,
            No168OhmLoop = 13,
            No4UstLoop = 14
        }

        public enum ECurrentMeasPtEx : byte
        {
            HART_TERM_CURRENT_SENSE = 15
        }

        public enum ENoiseMeasPt : byte
        {
            Vdac = 0
        }

        public enum ESignalMeasPt : byte
        {
            GAIN_REF = 0
        }

        public enum ENetworkType : byte
        {
            NONE = 0,
            HART = 1,
            Hart = HART,
            FF = 2,
            Ff = FF,
            BRIDGE = 3
        }

        public enum ETrigger : byte
        {
            Immediate = 0,
            External = 1
        }

        public enum EAdcCaptureEvents : byte
        {
            MOBILIZER_BUTTON = 1
        }

        public enum EOutOpts : byte
        {
            None = 0,
            DAC_OUT_CONSTANT = 1
        }

        /// <summary>
        /// One signal amplitude sample and the node it was taken from.
        /// </summary>
        public class SignalSample
        {
            public byte m_NodeAddr;
            public float m_Signal;
        }

        public interface IDcVoltage : ICdbApi
        {
            EVoltMeasPt m_MeasPt { get; set; }
            float m_Voltage { get; set; }
        }

        public interface ICurrent : ICdbApi
        {
            ECurrentMeasPt m_MeasPt { get; set; }
            float m_Current { get; set; }
        }

        public interface INoise : ICdbApi
        {
            ENoiseMeasPt m_MeasPt { get; set; }
            float[] m_NoiseSamples { get; set; }
        }

        public interface ISignal : ICdbApi
        {
            ESignalMeasPt m_MeasPt { get; set; }
            short m_NumSamples { get; set; }
            SignalSample[] m_SignalSamples { get; set; }
        }

        public interface IDetectNetwork : ICdbApi
        {
            ENetworkType m_Network { get; set; }
        }

        public interface IDetectFfOnHart : ICdbApi
        {
            bool m_ffDetected { get; set; }
        }

        public interface IStartAdcCapture : ICdbApi
        {
        }

        public interface IStopAdcCapture : ICdbApi
        {
        }

        public interface IStartDacOutput : ICdbApi
        {
        }

        public interface IStopDacOutput : ICdbApi
        {
        }

        public interface IStartFbAnalyzer : ICdbApi
        {
        }

        public interface IStopFbAnalyzer : ICdbApi
        {
        }
    }

    /// <summary>
    /// Hardware selection bits that tell which source a signal measurement was taken from.
    /// </summary>
    public static class EDiagnostics
    {
        public static class MeasSrc
        {
            public const IHrdwCfg.EHrdwSel HA_MEAS = IHrdwCfg.EHrdwSel.HighAccuracyMeasurement;
            public const IHrdwCfg.EHrdwSel CH2_MEAS = IHrdwCfg.EHrdwSel.Channel2Measurement;
        }
    }

    /// <summary>
    /// Field device addresses on the FF segment.
    /// </summary>
    public enum EFieldDeviceAddress : byte
    {
        TF_FULL_SCALE_ADDR_MIN = 0x10
    }

    /// <summary>
    /// Channel of a board request.
    /// </summary>
    public enum EChannelSel : byte
    {
        ChannelA = 0
    }

    public enum EChannel : byte
    {
        APPL = 0
    }

    /// <summary>
    /// Transmit result of the serial link: NONE means the request was handed over.
    /// </summary>
    public enum ETP : uint
    {
        NONE = 0
    }
}
