/*
 * Defines the fixed binary layouts of characterization records, plus XML element names for the
 * same fields. The record types implement IFlash: SizeOf gives a byte count, Serialize writes
 * fields in declaration order, and Deserialize reads them back in that order after checking that
 * the stream still holds at least SizeOf bytes. CDefaultFormat holds a CReportAndData (a CReport
 * followed by a CData) and then a length-prefixed CUserBuffer, and each container calls its parts
 * in that same order, so reading must mirror writing exactly. CCharacterizationHeader is only
 * read, with each value passed through EvCdbTrans.ReverseBytes.
 */
using System;
using System.Text;

using System.Xml;
using System.Xml.Serialization;

using System.Runtime.InteropServices;
using System.IO;
using Velledex.CdbServices.CdbHrdwImplementation.CharacterizationData;
using Velledex.CdbServices.CdbHrdwImplementation;
using Velledex.CdbServices.CdbHrdwInterfaces;

namespace Velledex.CdbServices.CdbHrdwImplementation.CharacterizationData
{
    /// <summary>
    /// Contract shared by CReport, CReportAndData, CUserBuffer and CDefaultFormat: SizeOf returns
    /// the bytes a record occupies, Serialize appends it to the writer, and Deserialize fills it
    /// from the reader, returning false when fewer than SizeOf bytes remain.
    /// </summary>
    public interface IFlash
    {
        ushort SizeOf();
        void Serialize(ref BinaryWriter binWriter);
        bool Deserialize(ref BinaryReader binReader);
    }

    /// <summary>
    /// Fixed 132-byte report: a version byte, a format byte, a two-byte temperature, then four
    /// ASCII text fields of exactly 32 bytes each, space padded or truncated.
    /// </summary>
    public class CReport : IFlash
    {
       
        // Confirm that our version of the report struct matches the binary data
        const Byte InitialVersion = 1;
        
        // Max string length stored in binary data is 32 bytes.
        const Byte MaxStringSize = 32;

        /// <summary>
        /// Replaced in the constructor by 32 spaces; Serialize appends it to each text field so
        /// Substring(0, 32) always has enough characters, which pads short values and turns a null
        /// field into 32 spaces.
        /// </summary>
        readonly string _emptyString = string.Empty;

        [XmlElement("Version")]
        public Byte m_Version;

        public enum EFormatVersion : Byte
        {
            INVALID              = 0,
            DEFAULT_FORMAT       = 1,
            CDB_2_0_FORMAT       = 2,
            MAX_SUPPORTED_FORMAT = 3
        };

        /// <summary>
        /// Stored as one byte because the enum's underlying type is Byte; Deserialize casts
        /// whatever byte it reads, so values outside the listed members are accepted.
        /// </summary>
        [XmlElement("formatVersion")]
        public EFormatVersion m_FormatVersion;


        // Last Char. Temp of the Hart Device
        // X256 indicates a fixed-point temperature with 256 counts per degree Celsius
        // For example, a value of twenty-five and one half °C would be encoded as (25.5 * 256) = 0b0001_1001_1000_0000 = 0x1980.
        // The next 2 bytes contain this data. FFFF indicates invalid data
        [XmlElement("CharTempX256")]
        public UInt16 m_CharTempX256;

        [XmlElement("UserName")]
        public string m_UserName;

        [XmlElement("Location")]
        public string m_Location;

        [XmlElement("Date-Time")]
        public string m_Date;

        [XmlElement("HardwareSerialNumber")]
        public string m_HardwareSerialNumber;

        /*
        Marshal assumes tight packing. All fields will immediately follow eachother. 
        */
        public ushort SizeOf()
        {
            // Total is 1 + 1 + 2 + 4 × 32 = 132 bytes.
            int size = 0;
            size += Marshal.SizeOf(m_Version);
            // Measures the enum's underlying type (Byte) rather than a value, giving 1.
            size += Marshal.SizeOf(Enum.GetUnderlyingType(typeof(EFormatVersion)));
            size += Marshal.SizeOf(m_CharTempX256);
            size += MaxStringSize;
            size += MaxStringSize;
            size += MaxStringSize;
            size += MaxStringSize;
            return (ushort)size;
        }

        public void Serialize(ref BinaryWriter binWriter)
        {

            binWriter.Write(m_Version);
            binWriter.Write((Byte)m_FormatVersion);
            // BinaryWriter writes the UInt16 temperature in little-endian byte order.
            binWriter.Write(m_CharTempX256);
            try
            {
                // Example: "Bob" plus 32 spaces gives 35 characters; Substring(0, 32) keeps "Bob"
                // and 29 spaces, and ASCII encoding turns them into exactly 32 bytes, one per
                // character, with non-ASCII characters becoming '?'.
                m_UserName += _emptyString;
                string padStr = m_UserName.Substring(0, MaxStringSize);
                byte[] buffer = System.Text.Encoding.ASCII.GetBytes(padStr);
                binWriter.Write(buffer);

                m_Location += _emptyString;
                padStr = m_Location.Substring(0, MaxStringSize);
                buffer = System.Text.Encoding.ASCII.GetBytes(padStr);
                binWriter.Write(buffer);

                m_Date += _emptyString;
                padStr = m_Date.Substring(0, MaxStringSize);
                buffer = System.Text.Encoding.ASCII.GetBytes(padStr);
                binWriter.Write(buffer);

                m_HardwareSerialNumber += _emptyString;
                padStr = m_HardwareSerialNumber.Substring(0, MaxStringSize);
                buffer = System.Text.Encoding.ASCII.GetBytes(padStr);
                binWriter.Write(buffer);
            }
            catch (Exception ex)
            {
                var st = ex.StackTrace;
                // Rethrows the original exception so callers see the failure with its stack trace
                // intact.
                throw;
            }
        }

        public bool Deserialize(ref BinaryReader binReader)
        {
            // Fewer than 132 remaining bytes returns false before any field is changed or the
            // stream position moves.
            if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
            {
                return false;
            }

            // Reads in the same order Serialize writes: version, format, temperature, then the
            // four 32-byte text fields.
            m_Version = binReader.ReadByte();
            m_FormatVersion = (EFormatVersion)binReader.ReadByte();
            m_CharTempX256 = binReader.ReadUInt16();

            try
            {
                byte[] bytes = binReader.ReadBytes(MaxStringSize);
                // Each text field comes back exactly 32 characters long, including any padding
                // spaces written by Serialize; nothing is trimmed.
                m_UserName = System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length);
                bytes = binReader.ReadBytes(MaxStringSize);
                m_Location = System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length);
                bytes = binReader.ReadBytes(MaxStringSize);
                m_Date = System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length);
                bytes = binReader.ReadBytes(MaxStringSize);
                m_HardwareSerialNumber = System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                // Any exception while reading the text fields is caught here, and the method still
                // returns true.
                var st = ex.StackTrace;
            }

            return true;
        }

        public CReport()
        {
            // A readonly field may be reassigned in the constructor; char.Parse(" ") gives the
            // space character, repeated 32 times.
            _emptyString = new string(char.Parse(" "), MaxStringSize);
            m_Version = InitialVersion;
            m_FormatVersion = EFormatVersion.INVALID;
            // 0xFFFF is the invalid-data marker described on the field, so a new report carries no
            // temperature until one is set.
            m_CharTempX256 = 0xFFFF;
            // Location and date come from the machine's current region and local clock, the date
            // formatted with the current culture; UserName and HardwareSerialNumber stay null
            // until assigned.
            m_Location = System.Globalization.RegionInfo.CurrentRegion.EnglishName; 
            m_Date = DateTime.Now.ToString();
        }
    }

    /// <summary>
    /// Report followed immediately by data; the size is 132 plus whatever CData.SizeOf returns for
    /// the chosen data size.
    /// </summary>
    [XmlRoot("Report_Data")]
    public class CReportAndData : IFlash
    {
        [XmlElement("Report")]
        public CReport m_Report;

        [XmlElement("Data")]
        public CData m_Data;

        public ushort SizeOf()
        {
            int size = 0;
            size += m_Report.SizeOf();
            size += m_Data.SizeOf();
            return (ushort)size;
        }

        public void Serialize(ref BinaryWriter binWriter)
        {
            m_Report.Serialize(ref binWriter);
            m_Data.Serialize(ref binWriter);
        }

        public bool Deserialize(ref BinaryReader binReader)
        {
            // Only the combined size is checked up front; the results of the two inner Deserialize
            // calls are ignored, so true means enough bytes were present at the start.
            if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
            {
                return false;
            }

            m_Report.Deserialize(ref binReader);
            m_Data.Deserialize(ref binReader);
            return true;
        }

        /// <summary>
        /// The parameterless form builds data with size 4, the same value as
        /// CDefaultFormat.Cdb_2_0_DataSize.
        /// </summary>
        private CReportAndData()
        {
            m_Report = new CReport();
            m_Data = new CData(4);
        }

        public CReportAndData(byte DataSize)
        {
            m_Report = new CReport();
            m_Data = new CData(DataSize);
        }
    }

    /// <summary>
    /// Eight-byte header of checksum, data-section signature and a 32-bit length; this class only
    /// reads it and has no Serialize.
    /// </summary>
    public class CCharacterizationHeader
    {
        public const ushort CharacterizationSignature = 0xDEAF;

        public UInt16 m_Checksum;

        public UInt16 m_DataSectionSignature; //signature of the data section where report data resides

        public UInt32 m_Length;

        /* The size of this structure when marshaled.
        Marshal assumes tight packing. All fields will immediately follow eachother. 
        */

        public UInt16 SizeOf()
        {
            // Total is 2 + 2 + 4 = 8 bytes.
            int size = 0;
            size += Marshal.SizeOf(m_Checksum);
            size += Marshal.SizeOf(m_DataSectionSignature);
            size += Marshal.SizeOf(m_Length);
            return (ushort) size;
        }

        public bool Deserialize(ref BinaryReader binReader)
        {
            bool bOk = false;

            // With fewer than 8 bytes left nothing is read and false is returned, leaving the
            // fields at their previous values.
            if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
            {
            }
            else
            {
                // BinaryReader reads little-endian; each value is then passed through
                // EvCdbTrans.ReverseBytes before it is stored.
                m_Checksum = EvCdbTrans.ReverseBytes(binReader.ReadUInt16());
                m_DataSectionSignature = EvCdbTrans.ReverseBytes(binReader.ReadUInt16());
                m_Length = EvCdbTrans.ReverseBytes(binReader.ReadUInt32());

                bOk = true;
            }
            return bOk;
        }

        public CCharacterizationHeader()
        {
            m_Checksum = 0;
            m_DataSectionSignature = 0;
            m_Length = 0;
        }
    }

    /// <summary>
    /// Serves only as a container for the nested CUserBuffer.
    /// </summary>
    public class CUser
    {

        /// <summary>
        /// Variable-length user text stored as a UInt16 byte count followed by that many ASCII
        /// bytes.
        /// </summary>
        public class CUserBuffer : IFlash
        {
            /// <summary>
            /// Count of valid bytes in _mUserBuffer; the setter, Serialize and a short read all
            /// keep it equal to the buffer length.
            /// </summary>
            private UInt16 _mLength;

            private byte[] _mUserBuffer;

            [XmlElement("UserString")]
            public string UserString
            {
                get
                {
                    string str = String.Empty;
                    // A zero length returns String.Empty without reading the buffer.
                    if (_mLength != 0)
                    {
                        str = System.Text.Encoding.ASCII.GetString(_mUserBuffer, 0, _mLength);
                    }
                    return str;
                }

                set
                {
                    string tempStr = value;
                    // Truncating to 65535 characters keeps the byte count within a UInt16, since
                    // ASCII uses one byte per character; a null value throws at the Length check.
                    if (tempStr.Length > ushort.MaxValue)
                    {
                        tempStr = tempStr.Substring(0, ushort.MaxValue);
                    }
                    _mUserBuffer = System.Text.Encoding.ASCII.GetBytes(tempStr);
                    _mLength = (ushort)_mUserBuffer.Length;
                }
            }

            public ushort SizeOf()
            {
                int size = 0;
                size += Marshal.SizeOf(_mLength);
                size += _mUserBuffer.Length;
                return (ushort)size;
            }

            public void Serialize(ref BinaryWriter binWriter)
            {
                // Odd lengths get one trailing space so the text written is even. Example: "abc"
                // has length 3 and becomes the 4 bytes "abc ", written as the UInt16 4 plus those
                // bytes, 6 in all. The padding stays in the buffer, so UserString afterwards ends
                // with the space.
                if (_mLength % 2 != 0)
                {
                    _mLength += 1;
                    Array.Resize(ref _mUserBuffer, _mLength);
                    _mUserBuffer[_mLength - 1] = 0x20;  // add space at end to pad it to an even length
                }
                binWriter.Write(_mLength);
                binWriter.Write(_mUserBuffer);
            }

            public bool Deserialize(ref BinaryReader binReader)
            {
                // The check uses the size of the text currently held, not the length about to be
                // read from the stream.
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return false;
                }

                _mLength = binReader.ReadUInt16();
                _mUserBuffer = binReader.ReadBytes(_mLength);
                // ReadBytes returns fewer bytes when the stream ends early; the length is then cut
                // to what was read and false is returned, keeping the partial text.
                if (_mUserBuffer.Length < _mLength)
                {
                    _mLength = (ushort)_mUserBuffer.Length;
                    return false;
                }

                return true;
            }

            public CUserBuffer()
            {
                // Starts with zero length and an empty buffer, so SizeOf is 2.
                this.UserString = string.Empty;
            }

            public CUserBuffer(string userString)
            {
                this.UserString = userString;
            }
        }
    }

    /// <summary>
    /// Complete default record: report and data, then the length-prefixed user string.
    /// </summary>
    [XmlRoot("DefaultFormat")]
    public class CDefaultFormat : IFlash
    {
        /// <summary>
        /// Data sizes passed through CReportAndData to the CData constructor.
        /// </summary>
        public static readonly Byte Cdb_1_0_DataSize = 2;
        public static readonly Byte Cdb_2_0_DataSize = 4;

        [XmlElement("ReportAndData")]
        public CReportAndData m_ReportAndData;

        [XmlElement("UserString")]
        public CUser.CUserBuffer m_UserData;

        public ushort SizeOf()
        {
            int size = 0;
            size += m_ReportAndData.SizeOf();
            size += m_UserData.SizeOf();
            return (ushort)size;
        }

        public void Serialize(ref BinaryWriter binWriter)
        {
            m_ReportAndData.Serialize(ref binWriter);
            m_UserData.Serialize(ref binWriter);
        }

        public bool Deserialize(ref BinaryReader binReader)
        {
            if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
            {
                return false;
            }

            // As in CReportAndData, the inner results are ignored once the combined size check
            // passes.
            m_ReportAndData.Deserialize(ref binReader);
            m_UserData.Deserialize(ref binReader);
            return true;
        }

        /// <summary>
        /// The parameterless form uses Cdb_2_0_DataSize.
        /// </summary>
        private CDefaultFormat()
        {
            m_ReportAndData = new CReportAndData(Cdb_2_0_DataSize);
            m_UserData = new CUser.CUserBuffer();
        }

        public CDefaultFormat(byte DataSize)
        {
            m_ReportAndData = new CReportAndData(DataSize);
            m_UserData = new CUser.CUserBuffer();
        }
    }
}
