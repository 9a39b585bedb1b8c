/*
 * Defines the request, confirmation and indication messages for diagnostics and calibration, plus
 * an adaptive low-pass filter for noisy temperature inputs. Each request adds its payload size to
 * base.SizeOf() and writes its fields after base.Serialize, in the same order the sizes are
 * counted. Each confirmation reads its fields after base.Deserialize from the same reader.
 * FilterIIR keeps one smoothed value per instance, and its instances share one CSV log on Windows.
 * Call the filter's constructor first, then optionally Reset, then Sample once per measurement,
 * and Close once per instance so the shared file closes when the last instance does.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Velledex.CdbServices.CdbHrdwInterfaces;
using System.Text;
using Velledex.Orthrus.Logger;
using CsvHelper.Configuration;
using System.Globalization;
using CsvHelper;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    #region Message classes
    /// <summary>
    /// Confirmation carrying a signed temperature. The base fields are read first, which leaves the
    /// reader positioned at the two-byte value.
    /// </summary>
    internal class CEvCdbTempCnf : CEvCdbCnf
    {
        public short m_Temp { get; set; }

        public CEvCdbTempCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }

        public override void Deserialize(ref System.IO.BinaryReader binReader)
        {
            base.Deserialize(ref binReader);
            // The raw UInt16 goes through EvCdbTrans.ReverseBytes and is then reinterpreted as
            // signed, so a reversed value of 0xFFF6 becomes -10.
            m_Temp = (short)EvCdbTrans.ReverseBytes(binReader.ReadUInt16());
        }
    }

    /// <summary>
    /// Request whose payload is one ADC id after the base fields.
    /// </summary>
    internal class CEvCdbTempWithMeasPtReq : EvCdbReq
    {
        public IDiagnostics.EAdcId m_AdcId { get; set; }

        /// <summary>
        /// The parameterless form fills uniqueId, channel and pcrId with 0. The second constructor
        /// passes the caller's values to the base, and every request class below follows this
        /// pattern.
        /// </summary>
        public CEvCdbTempWithMeasPtReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_TEMP_WITH_MEAS_PT_REQ, 0, 0, 0)
        { }

        public CEvCdbTempWithMeasPtReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_TEMP_WITH_MEAS_PT_REQ, uniqueId, channel, pcrId)
        { }

        public override UInt16 SizeOf()
        {
            int iSzPld = 0;
            iSzPld += base.SizeOf();
            // The ADC id adds the size of EAdcId's underlying integral type to the base size.
            iSzPld += Marshal.SizeOf(Enum.GetUnderlyingType(typeof(IDiagnostics.EAdcId)));
            return (UInt16)iSzPld;
        }

        public override void Serialize(ref System.IO.BinaryWriter binWriter)
        {
            base.Serialize(ref binWriter);
            // The enum is cast to a byte, so only its low eight bits reach the writer.
            binWriter.Write((byte)m_AdcId);
        }
    }

    /// <summary>
    /// Confirmation for the measurement-point temperature request, read after the base fields.
    /// </summary>
    internal class CEvCdbTempWithMeasPtCnf : CEvCdbCnf
    {
        public short m_Temp { get; set; }

        public CEvCdbTempWithMeasPtCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }

        public override void Deserialize(ref System.IO.BinaryReader binReader)
        {
            base.Deserialize(ref binReader);
            m_Temp = (short)EvCdbTrans.ReverseBytes(binReader.ReadUInt32());
        }
    }

    /// <summary>
    /// Adds no payload, so it inherits the base SizeOf and Serialize unchanged, as do the other
    /// requests without overrides below.
    /// </summary>
    internal class CEvCdbDetectNetworkReq : EvCdbReq
    {
        public CEvCdbDetectNetworkReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_DETECT_NETWORK_REQ, 0, 0, 0)
        { }

        public CEvCdbDetectNetworkReq(Byte uniqueId, Byte channel, UInt32 pcrId) :
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_DETECT_NETWORK_REQ, uniqueId, channel, pcrId)
        { }
     }

    internal class CEvCdbDetectNetworkCnf : CEvCdbCnf
    {
        /// <summary>
        /// Filled only by Deserialize.
        /// </summary>
        public IDiagnostics.ENetworkType m_Network { get; set; }

        public CEvCdbDetectNetworkCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }

        public override void Deserialize(ref System.IO.BinaryReader binReader)
        {
            base.Deserialize(ref binReader);
            // The network type is one byte cast straight to ENetworkType with no range check, so
            // an unknown code gives an undefined enum value rather than an exception.
            m_Network = (IDiagnostics.ENetworkType)binReader.ReadByte();
        }
    }

    /// <summary>
    /// Request whose payload is one Boolean flag after the base fields.
    /// </summary>
    internal class CEvCdbEnableHartShoutDeafReq : EvCdbReq
    {
        public Boolean m_Enable { get; set; }
        
        public CEvCdbEnableHartShoutDeafReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_ENABLE_HART_SHOUT_DEAF_REQ, 0, 0, 0)
        { }

        public CEvCdbEnableHartShoutDeafReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_ENABLE_HART_SHOUT_DEAF_REQ, uniqueId, channel, pcrId)
        { }

        public override UInt16 SizeOf()
        {
            int iSzPld = 0;
            iSzPld += base.SizeOf();
            // sizeof(Boolean) is 1, matching the single byte BinaryWriter.Write(bool) emits, so
            // the declared size and the written bytes agree.
            iSzPld += sizeof(Boolean);

            return (UInt16)iSzPld;
        }

        public override void Serialize(ref System.IO.BinaryWriter binWriter)
        {
            base.Serialize(ref binWriter);
            binWriter.Write(m_Enable);
        }
    }

    /// <summary>
    /// Adds nothing to the base confirmation, like the other confirmation classes without a
    /// Deserialize override.
    /// </summary>
    internal class CEvCdbEnableHartShoutDeafCnf : CEvCdbCnf
    {
        public CEvCdbEnableHartShoutDeafCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbSetIcrReq : EvCdbReq
    {
        public UInt16 m_RegisterValue { get; set; }
        
        public CEvCdbSetIcrReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_SET_ICR_REG_REQ, 0, 0, 0)
        { }

        public CEvCdbSetIcrReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_SET_ICR_REG_REQ, uniqueId, channel, pcrId)
        { }

        public override UInt16 SizeOf()
        {
            int iSzPld = 0;
            iSzPld += base.SizeOf();
            // Marshal.SizeOf of a UInt16 is 2 whatever value is passed, so the payload is the base
            // size plus 2.
            iSzPld += Marshal.SizeOf<UInt16>(m_RegisterValue);

            return (UInt16)iSzPld;
        }

        public override void Serialize(ref System.IO.BinaryWriter binWriter)
        {
            base.Serialize(ref binWriter);
            // The register value goes through EvCdbTrans.ReverseBytes before writing, as the other
            // multi-byte request fields do.
            binWriter.Write(EvCdbTrans.ReverseBytes(m_RegisterValue));
        }
    }

    internal class CEvCdbSetIcrCnf : CEvCdbCnf
    {
        public CEvCdbSetIcrCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbFfLoopbackTestReq : EvCdbReq
    {
        public CEvCdbFfLoopbackTestReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_FF_LOOPBACK_TEST_REQ, 0, 0, 0)
        { }

        public CEvCdbFfLoopbackTestReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_FF_LOOPBACK_TEST_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbFfLoopbackTestCnf : CEvCdbCnf
    {
        public CEvCdbFfLoopbackTestCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbStartAdcCaptureReq : EvCdbReq
    {
        public IDiagnostics.ETrigger m_Trigger { get; set; }
        public Byte m_Address { get; set; }
        public Byte m_PreCaptureSizeSelect { get; set; }

        public CEvCdbStartAdcCaptureReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_START_ADC_CAPTURE_REQ, 0, 0, 0)
        { }

        public CEvCdbStartAdcCaptureReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_START_ADC_CAPTURE_REQ, uniqueId, channel, pcrId)
        { }

        public override UInt16 SizeOf()
        {
            int iSzPld = 0;
            iSzPld += base.SizeOf();
            // The payload is the base size, then the trigger's underlying-type size, then one byte
            // each for the address and the pre-capture size select.
            iSzPld += Marshal.SizeOf(Enum.GetUnderlyingType(typeof(IDiagnostics.ETrigger)));
            iSzPld += Marshal.SizeOf<Byte>(m_Address);
            iSzPld += Marshal.SizeOf<Byte>(m_PreCaptureSizeSelect);
            return (UInt16)iSzPld;
        }

        public override void Serialize(ref System.IO.BinaryWriter binWriter)
        {
            base.Serialize(ref binWriter);
            // The write order here must follow the order in which SizeOf counts the fields. The
            // trigger is truncated to one byte.
            binWriter.Write((Byte)m_Trigger);
            binWriter.Write(m_Address);
            binWriter.Write(m_PreCaptureSizeSelect);
        }
    }

    internal class CEvCdbStartAdcCaptureCnf : CEvCdbCnf
    {
        public CEvCdbStartAdcCaptureCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbStopAdcCaptureReq : EvCdbReq
    {
        public CEvCdbStopAdcCaptureReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_STOP_ADC_CAPTURE_REQ, 0, 0, 0)
        { }

        public CEvCdbStopAdcCaptureReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_STOP_ADC_CAPTURE_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbStopAdcCaptureCnf : CEvCdbCnf
    {
        public CEvCdbStopAdcCaptureCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    /// <summary>
    /// Request whose payload is three 16-bit values followed by an options enum and a period byte.
    /// </summary>
    internal class CEvCdbStartDacOutputReq : EvCdbReq
    {
        public Int16 m_StartVal { get; set; }
        public Int16 m_EndVal { get; set; }
        public UInt16 m_NumSteps { get; set; }
        public IDiagnostics.EOutOpts m_OutOpts { get; set; }
        public Byte m_OutPeriod { get; set; }

        public CEvCdbStartDacOutputReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_START_DAC_OUTPUT_REQ, 0, 0, 0)
        { }

        public CEvCdbStartDacOutputReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_START_DAC_OUTPUT_REQ, uniqueId, channel, pcrId)
        { }

        public override UInt16 SizeOf()
        {
            int iSzPld = 0;
            iSzPld += base.SizeOf();
            iSzPld += Marshal.SizeOf<Int16>(m_StartVal);
            iSzPld += Marshal.SizeOf<Int16>(m_EndVal);
            iSzPld += Marshal.SizeOf<UInt16>(m_NumSteps);
            // With a one-byte underlying type for EOutOpts, the payload adds 2+2+2+1+1 = 8 bytes
            // to the base size.
            iSzPld += Marshal.SizeOf(Enum.GetUnderlyingType(typeof(IDiagnostics.EOutOpts)));
            iSzPld += Marshal.SizeOf<Byte>(m_OutPeriod);
            return (UInt16)iSzPld;
        }

        public override void Serialize(ref System.IO.BinaryWriter binWriter)
        {
            base.Serialize(ref binWriter);
            // The signed start and end values are cast to UInt16 to use the unsigned ReverseBytes
            // overload. The cast keeps the bit pattern, so -1 becomes 0xFFFF before it is
            // reversed.
            binWriter.Write(EvCdbTrans.ReverseBytes((UInt16)m_StartVal));
            binWriter.Write(EvCdbTrans.ReverseBytes((UInt16)m_EndVal));
            binWriter.Write(EvCdbTrans.ReverseBytes(m_NumSteps));
            // The options enum is truncated to one byte, and the period byte is written as is.
            binWriter.Write((Byte)m_OutOpts);
            binWriter.Write(m_OutPeriod);
        }
    }

    internal class CEvCdbStartDacOutputCnf : CEvCdbCnf
    {
        public CEvCdbStartDacOutputCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbStopDacOutputReq : EvCdbReq
    {
        public CEvCdbStopDacOutputReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_STOP_DAC_OUTPUT_REQ, 0, 0, 0)
        { }

        public CEvCdbStopDacOutputReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_STOP_DAC_OUTPUT_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbStopDacOutputCnf : CEvCdbCnf
    {
        public CEvCdbStopDacOutputCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbStartFbAnalyzerReq : EvCdbReq
    {
        public CEvCdbStartFbAnalyzerReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_START_FB_ANALYZER_REQ, 0, 0, 0)
        { }

        public CEvCdbStartFbAnalyzerReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_START_FB_ANALYZER_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbStartFbAnalyzerCnf : CEvCdbCnf
    {
        public CEvCdbStartFbAnalyzerCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbStopFbAnalyzerReq : EvCdbReq
    {
        public CEvCdbStopFbAnalyzerReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_STOP_FB_ANALYZER_REQ, 0, 0, 0)
        { }

        public CEvCdbStopFbAnalyzerReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_STOP_FB_ANALYZER_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbStopFbAnalyzerCnf : CEvCdbCnf
    {
        public CEvCdbStopFbAnalyzerCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbSetPotReq : EvCdbReq
    {
        public Byte m_PotVal { get; set; }
        public Byte m_PotId { get; set; }

        public CEvCdbSetPotReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_SET_POT_REQ, 0, 0, 0)
        { }

        public CEvCdbSetPotReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_SET_POT_REQ, uniqueId, channel, pcrId)
        { }

        /// <summary>
        /// Two one-byte fields, so the payload is the base size plus 2.
        /// </summary>
        public override UInt16 SizeOf()
        {
            int iSzPld = 0;
            iSzPld += base.SizeOf();
            iSzPld += Marshal.SizeOf<Byte>(m_PotVal);
            iSzPld += Marshal.SizeOf<Byte>(m_PotId);
            return (UInt16)iSzPld;
        }

        public override void Serialize(ref System.IO.BinaryWriter binWriter)
        {
            base.Serialize(ref binWriter);
            // The value byte is written before the id byte, the same order SizeOf counts them in.
            binWriter.Write(m_PotVal);
            binWriter.Write(m_PotId);
        }
    }

    internal class CEvCdbSetPotCnf : CEvCdbCnf
    {
        public CEvCdbSetPotCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbSoftwareRevisionReq : EvCdbReq
    {
        public CEvCdbSoftwareRevisionReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_SOFTWARE_REVISION_REQ, 0, 0, 0)
        { }

        public CEvCdbSoftwareRevisionReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_SOFTWARE_REVISION_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbSoftwareRevisionCnf : CEvCdbCnf
    {
        /// <summary>
        /// Declared for callers. Deserialize takes its length from the message byte instead.
        /// </summary>
        public const UInt32 MaxSoftwareRevisionSize = 32;

        public byte m_Length { get; set; }
        /// <summary>
        /// Starts as an empty array so the field is never null before a message is read.
        /// </summary>
        public byte[] m_SoftwareRevision = new byte[0];

        public CEvCdbSoftwareRevisionCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }

        public override void Deserialize(ref System.IO.BinaryReader binReader)
        {
            base.Deserialize(ref binReader);
            // The length byte comes first, then exactly that many bytes are requested. If the
            // stream ends early, ReadBytes returns a shorter array, so m_SoftwareRevision.Length
            // can be less than m_Length. A length of 0 gives an empty array.
            m_Length = binReader.ReadByte();
            m_SoftwareRevision = binReader.ReadBytes(m_Length);
        }
    }

    internal class CEvCdbDetectFfOnHartReq : EvCdbReq
    {
        public CEvCdbDetectFfOnHartReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_DETECT_FF_REQ, 0, 0, 0)
        { }

        public CEvCdbDetectFfOnHartReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_DETECT_FF_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbDetectFfOnHartCnf : CEvCdbCnf
    {
        public const UInt32 MaxFfSamplesSupported = 120;

        public byte m_FfDetected { get; set; }
        /// <summary>
        /// Allocated once at construction and overwritten in place each time Deserialize runs.
        /// </summary>
        public UInt16[] m_PowerAmplitude = new UInt16[MaxFfSamplesSupported];

        public CEvCdbDetectFfOnHartCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }

        public override void Deserialize(ref System.IO.BinaryReader binReader)
        {
            base.Deserialize(ref binReader);
            m_FfDetected = binReader.ReadByte();
            // Exactly MaxFfSamplesSupported (120) two-byte samples are read after the flag byte,
            // 240 bytes in all, with no length taken from the message. A shorter stream makes
            // ReadUInt16 throw EndOfStreamException.
            for (int i = 0; i < MaxFfSamplesSupported; i++)
            {
                // Each sample is reversed with EvCdbTrans.ReverseBytes, like the 16-bit fields of
                // the requests.
                UInt16 powerAmplitude = EvCdbTrans.ReverseBytes(binReader.ReadUInt16());
                m_PowerAmplitude[i] = powerAmplitude;
            }
        }
    }

    internal class CEvCdbCalCfgInitDwnldReq : EvCdbReq
    {
        /// <summary>
        /// Serialized as four bytes through ReverseBytes after the base fields.
        /// </summary>
        public UInt32 m_DataLen { get; set; }

        public CEvCdbCalCfgInitDwnldReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_INIT_DWNLD_REQ, 0, 0, 0)
        { }

        public CEvCdbCalCfgInitDwnldReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_INIT_DWNLD_REQ, uniqueId, channel, pcrId)
        { }

        public override UInt16 SizeOf()
        {
            int iSzPld = 0;
            iSzPld += base.SizeOf();
            iSzPld += Marshal.SizeOf<UInt32>(m_DataLen);

            return (UInt16)iSzPld;
        }

        public override void Serialize(ref System.IO.BinaryWriter binWriter)
        {
            base.Serialize(ref binWriter);
            binWriter.Write(EvCdbTrans.ReverseBytes(m_DataLen));
        }
    }

    internal class CEvCdbCalCfgInitDwnldCnf : CEvCdbCnf
    {
        public CEvCdbCalCfgInitDwnldCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    /// <summary>
    /// Segment request whose payload is a flag byte, a length byte and then m_Length bytes from
    /// m_DownloadData.
    /// </summary>
    internal class CEvCdbCalCfgDwnldSegReq : EvCdbReq
    {
        public const UInt32 MaxCalDwnldUpldMsgSize = 128;
        public byte m_MoreFollows { get; set; }
        public byte m_Length { get; set; }
        public byte[] m_DownloadData = new byte[0];

        public CEvCdbCalCfgDwnldSegReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_DWNLD_SEG_REQ, 0, 0, 0)
        { }

        public CEvCdbCalCfgDwnldSegReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_DWNLD_SEG_REQ, uniqueId, channel, pcrId)
        { }

        public override UInt16 SizeOf()
        {
            int iSzPld = 0;
            iSzPld += base.SizeOf();
            iSzPld += Marshal.SizeOf<byte>(m_MoreFollows);
            iSzPld += Marshal.SizeOf<byte>(m_Length);
            // The data bytes counted are m_Length, not m_DownloadData.Length. For example,
            // m_Length 100 gives the base size + 1 + 1 + 100. Because m_Length is a byte, at most
            // 255 data bytes can be declared.
            iSzPld += m_Length;

            return (UInt16)iSzPld;
        }

        public override void Serialize(ref System.IO.BinaryWriter binWriter)
        {
            base.Serialize(ref binWriter);
            binWriter.Write(m_MoreFollows);
            binWriter.Write(m_Length);
            // Only the first m_Length bytes of the array are written. BinaryWriter throws
            // ArgumentException if the array is shorter than m_Length, so with the default empty
            // array m_Length must be 0.
            binWriter.Write(m_DownloadData, 0, m_Length);
        }
    }

    internal class CEvCdbCalCfgDwnldSegCnf : CEvCdbCnf
    {
        public CEvCdbCalCfgDwnldSegCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbCalCfgTermDwnldReq : EvCdbReq
    {
        public CEvCdbCalCfgTermDwnldReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_TERM_DWNLD_REQ, 0, 0, 0)
        { }

        public CEvCdbCalCfgTermDwnldReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_TERM_DWNLD_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbCalCfgTermDwnldCnf : CEvCdbCnf
    {
        public CEvCdbCalCfgTermDwnldCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbCalCfgInitUpldReq : EvCdbReq
    {
        public CEvCdbCalCfgInitUpldReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_INIT_UPLD_REQ, 0, 0, 0)
        { }

        public CEvCdbCalCfgInitUpldReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_INIT_UPLD_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbCalCfgInitUpldCnf : CEvCdbCnf
    {
        public CEvCdbCalCfgInitUpldCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbCalCfgUpldSegReq : EvCdbReq
    {
        public CEvCdbCalCfgUpldSegReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_UPLD_SEG_REQ, 0, 0, 0)
        { }

        public CEvCdbCalCfgUpldSegReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_UPLD_SEG_REQ, uniqueId, channel, pcrId)
        { }
    }

    /// <summary>
    /// Upload segment confirmation, laid out like the download segment request: a flag byte, a
    /// length byte, then the data.
    /// </summary>
    internal class CEvCdbCalCfgUpldSegCnf : CEvCdbCnf
    {
        public const UInt32 MaxCalDwnldUpldMsgSize = 128;
        
        public byte m_MoreFollows { get; set; }
        public byte m_Length { get; set; }
        public byte[] m_UploadedData = new byte[0];

        public CEvCdbCalCfgUpldSegCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }

        public override void Deserialize(ref System.IO.BinaryReader binReader)
        {
            base.Deserialize(ref binReader);
            m_MoreFollows = binReader.ReadByte();
            m_Length = binReader.ReadByte();
            // ReadBytes returns fewer than m_Length bytes if the stream ends first. Callers
            // relying on the data length should use m_UploadedData.Length.
            m_UploadedData = binReader.ReadBytes(m_Length);
        }
    }

    internal class CEvCdbCalCfgTermUpldReq : EvCdbReq
    {
        public CEvCdbCalCfgTermUpldReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_TERM_UPLD_REQ, 0, 0, 0)
        { }

        public CEvCdbCalCfgTermUpldReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_TERM_UPLD_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbCalCfgTermUpldCnf : CEvCdbCnf
    {
        public CEvCdbCalCfgTermUpldCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbCalCfgRevertReq : EvCdbReq
    {
        public CEvCdbCalCfgRevertReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_REVERT_REQ, 0, 0, 0)
        { }

        public CEvCdbCalCfgRevertReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_CFG_REVERT_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbCalCfgRevertCnf : CEvCdbCnf
    {
        public CEvCdbCalCfgRevertCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    internal class CEvCdbCalRestartReq : EvCdbReq
    {
        public CEvCdbCalRestartReq() : base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_RESTART_REQ, 0, 0, 0)
        { }

        public CEvCdbCalRestartReq(Byte uniqueId, Byte channel, UInt32 pcrId) : 
            base(EvCdbTrans.EDiagsSignals.Q_SIG_CAL_RESTART_REQ, uniqueId, channel, pcrId)
        { }
    }

    internal class CEvCdbCalRestartCnf : CEvCdbCnf
    {
        public CEvCdbCalRestartCnf(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        {
        }
    }

    /// <summary>
    /// Indication carrying a single status byte.
    /// </summary>
    internal class CEvCdbCdbStatusInd : CEvCdbInd
    {
        public IHrdwStatus.ECdbStatus m_Status { get; set; }

        public CEvCdbCdbStatusInd(EvCdbTrans evCdbTrans) : base(evCdbTrans)
        { }

        public override void Deserialize(ref System.IO.BinaryReader binReader)
        {
            // The byte is cast to ECdbStatus without a range check.
            m_Status = (IHrdwStatus.ECdbStatus)binReader.ReadByte();
        }
    }
    #endregion


    /// <summary>
    /// FilterIIR
    /// Low pass filter to smooth out noisy RTD / Thermocouple inputs to be used for HART temperature publishing
    /// </summary>
    public class FilterIIR
    {
        /// <summary>
        /// Placeholder output before any sample. The first filtered sample replaces it with the
        /// input, so this value is never returned.
        /// </summary>
        private readonly float OUT_VAL_UNINIT = 0.0f;
        /// <summary>
        /// Each filtered output moves by K times the gap to the input. A gain of 1/64 closes about
        /// 1.6% of the gap per sample, 1/16 about 6%, and 1/4 closes 25%.
        /// </summary>
        private readonly float K_NORMAL = 0.015625f;          // 1/64
        private readonly float K_FAST_CHANGE = 0.0625f;       // 1/16
        private readonly float K_ABRUPT_CHANGE = 0.25f;       // 1/4

        /// <summary>
        /// Filter state, and also the returned value.
        /// </summary>
        private float _OutValue;
        /// <summary>
        /// Set by the first filtered sample, which seeds _OutValue, and cleared by Reset.
        /// </summary>
        private bool _bIsFilteringStarted;
        /// <summary>
        /// Counts consecutive samples whose difference exceeded _FastThreshold while the output was
        /// held. Once it reaches _AboveFastThresholdLimit, the next such sample is allowed to move
        /// the output.
        /// </summary>
        private int _AboveFastThresholdCount;
        private int _AboveFastThresholdLimit;

        // For Windows for debug only
        static private FileStream _fileStream;
        /// <summary>
        /// Shared by all instances: one CSV file, its writers, and a count of open instances that
        /// decides when Close shuts the file.
        /// </summary>
        static private CsvWriter _csvWriter;
        static private StreamWriter _textWriter;
        static private int _instanceCount;

        // PV FasTrack Values
        private int _NumMeasToSkipPriorToFiltering;
        /// <summary>
        /// Thresholds are absolute differences in the samples' own units. Reset replaces them along
        /// with the skip count.
        /// </summary>
        private float _AbruptThreshold;
        private float _FastThreshold;

        public FilterIIR()
        {
            _OutValue = OUT_VAL_UNINIT;
            _bIsFilteringStarted = false;

            _AboveFastThresholdCount = 0;
            // Three held samples are needed before a large difference is accepted. Reset leaves
            // this limit unchanged.
            _AboveFastThresholdLimit = 3;

            _AbruptThreshold = 0.010f;
            _FastThreshold = 0.002f;
            _NumMeasToSkipPriorToFiltering = 5;

            // The constructor opens the log only on Windows, where Sample and Close also touch the
            // static writers.
            if (CdbApiManager.bIsWindows)
            {
                // Set up this once per module but only in Windows
                if (_fileStream == null)
                {
                    // FileMode.Create truncates any existing FilterIIR.csv in the working
                    // directory. The header row is written only when the shared stream is first
                    // opened.
                    _fileStream = File.Open("FilterIIR.csv", FileMode.Create, FileAccess.Write);
                    // leaveOpen is true, so disposing this StreamWriter would not close
                    // _fileStream. Close shuts the stream directly.
                    _textWriter = new StreamWriter(_fileStream, Encoding.UTF8, 1024, true);
                    // CsvHelper formats the logged floats and the header with the current culture.
                    var csvConfig = new CsvHelper.Configuration.CsvConfiguration(CultureInfo.CurrentCulture);
                    _csvWriter = new CsvWriter(_textWriter, csvConfig);
                    _csvWriter.WriteField("Timestamp");
                    _csvWriter.WriteField("K");
                    _csvWriter.WriteField("MeasIn");
                    _csvWriter.WriteField("MeasOut");
                    _csvWriter.NextRecord();
                }
                // To ensure appending data for next filter
                _fileStream.Seek(0, SeekOrigin.End);
                // Every Windows construction is counted, so each instance must call Close once for
                // the file to be closed.
                _instanceCount++;
            }
        }

        /// <summary>
        /// Restarts the filter with new thresholds. The skip countdown begins again, and the next
        /// filtered sample reseeds the output. The shared instance count is not changed.
        /// </summary>
        public void Reset(float AbruptThreshold, float FastThreshold, int NumMeasToSkipPriorToFiltering)
        {
            _AbruptThreshold = AbruptThreshold;
            _FastThreshold = FastThreshold;
            _NumMeasToSkipPriorToFiltering = NumMeasToSkipPriorToFiltering;
            _AboveFastThresholdCount = 0;
            _OutValue = OUT_VAL_UNINIT;
            _bIsFilteringStarted = false;
        }

        public void Close()
        {
            if (CdbApiManager.bIsWindows)
            {
                // The shared stream is closed only when the last open filter closes, and the
                // static field is cleared so a later filter creates the file again.
                if (_instanceCount > 0 && --_instanceCount == 0)
                {
                    _fileStream.Close();
                    _fileStream = null;
                }
            }
        }

        /// <summary>
        /// Returns the smoothed value for one input. On Windows, the first
        /// _NumMeasToSkipPriorToFiltering calls pass the input through and log it with empty K and
        /// output columns. On other platforms the countdown is not consulted, and filtering starts
        /// with the first call.
        /// </summary>
        public float Sample(float SampleIn)
        {
            float K = 0;
            float MeasAbsDiff;

            if ((CdbApiManager.bIsWindows) && (_NumMeasToSkipPriorToFiltering > 0))
            {
                // Skip processing. Just log, output as is and return
                _NumMeasToSkipPriorToFiltering--;

                // The timestamp uses a 12-hour clock with an AM/PM designator. This skip path logs
                // without flushing, unlike the filtered path below.
                _csvWriter.WriteField((DateTime.Now.ToString("h\\:mm:ss tt")));
                _csvWriter.WriteField("");
                _csvWriter.WriteField(SampleIn);
                _csvWriter.WriteField("");
                _csvWriter.NextRecord();
                return (SampleIn);
            }
            else
            {

                if (!_bIsFilteringStarted)
                {
                    // First sample; Do not filter the 1st sample.
                    _OutValue = SampleIn;
                    _bIsFilteringStarted = true;
                }

                // Filter the measurement value
                MeasAbsDiff = _OutValue - SampleIn;
                // Makes the difference an absolute value, so rising and falling inputs are treated
                // alike.
                if (MeasAbsDiff < 0)
                {
                    MeasAbsDiff = -MeasAbsDiff;
                }

                // K_NORMAL is the default. The branches below may hold the output with K = 0 or
                // raise K.
                K = K_NORMAL;

                // Small differences take this branch and clear the hold count. A large difference
                // also takes it while fewer than _AboveFastThresholdLimit consecutive large
                // differences have been seen, which holds the output. With the defaults, an output
                // of 10.000 and inputs of 10.050 give K = 0 for three samples. The fourth sample's
                // difference of 0.05 exceeds 0.010, so K = 1/4 and the output becomes 10.0125.
                if (MeasAbsDiff <= _FastThreshold || _AboveFastThresholdCount < _AboveFastThresholdLimit)
                {
                    if (MeasAbsDiff > _FastThreshold)
                    {
                        // In middle of checking whether abrupt change has triggered, so use K = 0 to prevent any change in output value
                        _AboveFastThresholdCount++;
                        K = 0;
                    }
                    else
                    {
                        // A small difference breaks any run of held samples, so an isolated spike
                        // never moves the output.
                        _AboveFastThresholdCount = 0;
                    }
                }
                else
                {
                    // Reached only when the difference exceeds _FastThreshold, so K becomes at
                    // least 1/16. The next test raises it to 1/4 when the difference also exceeds
                    // _AbruptThreshold.
                    if (MeasAbsDiff > _FastThreshold)
                    {
                        K = K_FAST_CHANGE;
                    }
                    if (MeasAbsDiff > _AbruptThreshold)
                    {
                        K = K_ABRUPT_CHANGE;
                    }
                    // Clearing the count means a continuing large difference is held again for the
                    // next three samples. A step change is therefore followed in one move every
                    // fourth sample: 10.0125 stays put for three more 10.050 inputs before moving
                    // again.
                    _AboveFastThresholdCount = 0;
                }

                if (CdbApiManager.bIsWindows)
                {
                    _csvWriter.WriteField((DateTime.Now.ToString("h\\:mm:ss tt")));
                    _csvWriter.WriteField(K);
                    _csvWriter.WriteField(SampleIn);
                    // The logged output is the value before this sample's update, because
                    // _OutValue changes only below.
                    _csvWriter.WriteField(_OutValue);
                    _csvWriter.NextRecord();

                    // All three layers are flushed after each filtered sample, so each row reaches
                    // the file at once instead of waiting in the 1024-character writer buffer.
                    _csvWriter.Flush();
                    _textWriter.Flush();
                    _fileStream.Flush();
                }

                // First-order IIR step. For example, an output of 10.000, an input of 10.001 and K
                // = 1/64 give 10.000 + 0.001/64 ≈ 10.0000156. With K = 0 the output stays where it
                // was.
                _OutValue = _OutValue + (K * (SampleIn - _OutValue));
                return (_OutValue);
            }
        }
    }
}
