namespace Velledex.CdbServices.CdbHrdwImplementation.CharacterizationData
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.IO;
    using System.Linq;
    using ICharacterization = CdbHrdwInterfaces.ICharacterization;

    /// <summary>
    /// Implement CData defined in the CDB API document
    /// </summary>
    public class CData : IFlash
    {
        /// <summary>
        /// Size of the data
        /// </summary>
        private static byte _DataSize;

        [XmlElement("CharacterizationData")]
        public CCharacterizationDataList m_Characterization;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CData()
        {
            // The ADC count width is static, so it is shared by every CData. Each constructor
            // overwrites it, and every CValue created afterwards, including those built during
            // Deserialize, sizes its count from whichever CData was constructed last. This
            // constructor uses 4 bytes.
            _DataSize = 4;
            m_Characterization = new CCharacterizationDataList();
        }


        /// <summary>
        /// DataSize becomes the byte width of every ADC count created after this call. The CValue
        /// code handles only 2 and 4; any other width makes m_AdcCount read as 0 and ignore writes.
        /// </summary>
        public CData(byte DataSize)
        {
            _DataSize = DataSize;
            m_Characterization = new CCharacterizationDataList();
        }
        #region Serialization

        /// <summary>
        /// total serialized bytes
        /// </summary>
        /// <returns>total bytes</returns>
        public UInt16 SizeOf()
        {
            int size = 0;
            size += m_Characterization.SizeOf();
            return (UInt16)size;
        }

        /// <summary>
        /// Serialize the class object into bytes
        /// </summary>
        /// <param name="binWriter">BinaryWriter</param>
        public void Serialize(ref BinaryWriter binWriter)
        {
            m_Characterization.Serialize(ref binWriter);
        }

        /// <summary>
        /// Deserialize the bytes into the class object
        /// </summary>
        /// <param name="binReader">binary reader</param>
        /// <returns>true, false</returns>
        public bool Deserialize(ref BinaryReader binReader)
        {
            // This compares against SizeOf of the current contents, not of the incoming image. For
            // an empty object that is only the overall-status header, and each nested level
            // repeats its own check.
            if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
            {
                return false;
            }
            // The nested result is passed on, so false means some level could not be read.
            return m_Characterization.Deserialize(ref binReader);
        }
        #endregion
        #region CPointValue

        /// <summary>
        /// Holds one slope/offset pair, serialized as two 4-byte floats (8 bytes). Both start as
        /// NaN, so an instance that has not been filled or read is recognisable.
        /// </summary>
        public class CConstant : IFlash
        {
            /// <summary>
            /// Non-linear constant
            /// </summary>
            [XmlElement("Slope_OR_Power-Noise")]
            public float m_Slope;

            /// <summary>
            /// Constant offset value
            /// </summary>
            [XmlElement("Offset")]
            public float m_Offset;

            /// <summary>
            /// Constructor
            /// </summary>
            public CConstant()
            {
                // NaN rather than 0 keeps an unset constant distinct from a real zero slope or
                // offset.
                m_Slope = float.NaN;
                m_Offset = float.NaN;
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="constant">A copy</param>
            public CConstant(CConstant constant)
            {
                // Both fields are floats, so this is a full value copy.
                m_Slope = constant.m_Slope;
                m_Offset = constant.m_Offset;
            }

            #region Serialization

            /// <summary>
            /// total serialized bytes
            /// </summary>
            /// <returns>total bytes</returns>
            public UInt16 SizeOf()
            {
                int size = 0;
                size += Marshal.SizeOf(m_Slope);
                size += Marshal.SizeOf(m_Offset);
                return (UInt16)size;
            }

            /// <summary>
            /// Serialize the class object into bytes
            /// </summary>
            /// <param name="binWriter">BinaryWriter</param>
            public void Serialize(ref BinaryWriter binWriter)
            {
                // The field order slope-then-offset is the binary layout, and Deserialize reads it
                // in the same order.
                binWriter.Write(m_Slope);
                binWriter.Write(m_Offset);
            }

            /// <summary>
            /// Deserialize the bytes into the class object
            /// </summary>
            /// <param name="binReader">binary reader</param>
            /// <returns>true, false</returns>
            public bool Deserialize(ref BinaryReader binReader)
            {
                bool retVal = false;
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return retVal;
                }
                m_Slope = binReader.ReadSingle();
                m_Offset = binReader.ReadSingle();
                retVal = true;
                return retVal;
            }
            #endregion
        }

        /// <summary>
        /// Temperature constants
        /// </summary>
        public class CTemperatureConstants : IFlash
        {
            /// <summary>
            /// These four constants are written C3, C2, C1, B, for 4 x 8 = 32 bytes. Serialize and
            /// Deserialize must keep this order.
            /// </summary>
            [XmlElement("C3-Polynomial")]
            public CConstant m_C3Polynomial;

            [XmlElement("C2-Polynomial")]
            public CConstant m_C2Polynomial;

            [XmlElement("C1-Polynomial")]
            public CConstant m_C1Polynomial;

            [XmlElement("B-Polynomial")]
            public CConstant m_BPolynomial;

            public CTemperatureConstants()
            {
                m_C3Polynomial = new CConstant();
                m_C2Polynomial = new CConstant();
                m_C1Polynomial = new CConstant();
                m_BPolynomial = new CConstant();
            }

            /// <summary>
            /// Only the references are copied, so the new object and the source share the same four
            /// CConstant instances. Changing a constant through either one changes both.
            /// </summary>
            public CTemperatureConstants(CTemperatureConstants temperatureConstants)
            {
                m_C3Polynomial = temperatureConstants.m_C3Polynomial;
                m_C2Polynomial = temperatureConstants.m_C2Polynomial;
                m_C1Polynomial = temperatureConstants.m_C1Polynomial;
                m_BPolynomial = temperatureConstants.m_BPolynomial;
            }
            #region Serialization

            /// <summary>
            /// total serialized bytes
            /// </summary>
            /// <returns>total bytes</returns>
            public UInt16 SizeOf()
            {
                int size = 0;
                size += m_C3Polynomial.SizeOf();
                size += m_C2Polynomial.SizeOf();
                size += m_C1Polynomial.SizeOf();
                size += m_BPolynomial.SizeOf();
                return (UInt16)size;
            }

            /// <summary>
            /// Serialize the class object into bytes
            /// </summary>
            /// <param name="binWriter">BinaryWriter</param>
            public void Serialize(ref BinaryWriter binWriter)
            {
                m_C3Polynomial.Serialize(ref binWriter);
                m_C2Polynomial.Serialize(ref binWriter);
                m_C1Polynomial.Serialize(ref binWriter);
                m_BPolynomial.Serialize(ref binWriter);
            }

            /// <summary>
            /// Deserialize the bytes into the class object
            /// </summary>
            /// <param name="binReader">binary reader</param>
            /// <returns>true, false</returns>
            public bool Deserialize(ref BinaryReader binReader)
            {
                bool retVal = false;
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return retVal;
                }
                retVal = m_C3Polynomial.Deserialize(ref binReader) &&
                         m_C2Polynomial.Deserialize(ref binReader) &&
                         m_C1Polynomial.Deserialize(ref binReader) &&
                         m_BPolynomial.Deserialize(ref binReader);
                return retVal;
            }
            #endregion
        }
        /// <summary>
        /// Value: Unit, Value, and ADC count
        /// </summary>
        public class CValue : IFlash
        {
            /// <summary>
            /// The binary layout is unit (2 bytes as written), value (2 bytes), then the ADC count
            /// (2 or 4 bytes, fixed when the object is created). With a width of 4 that is 8 bytes.
            /// </summary>
            [XmlElement("Unit")]
            public ICharacterization.CDataEnumeration.EUnits m_Unit;

            [XmlElement("Value")]
            public short m_Value;

            /// <summary>
            /// The length of this array, set from _DataSize at construction, decides how the count
            /// is read, written and serialized. The m_AdcCount setter keeps that length.
            /// </summary>
            [XmlElement("ADC-Count")]
            private byte[] _AdcCountBytes;

            /// <summary>
            /// Convert a byte array of _AdcCountBytes into an integer
            /// </summary>
            public int m_AdcCount
            {
                get
                {
                    int adcNum = 0;

                    // A 2-byte count is sign-extended. For example, bytes giving 0xFFFF read back
                    // as -1, not 65535.
                    if (_AdcCountBytes.Length == 2)
                    {
                        adcNum = BitConverter.ToInt16(_AdcCountBytes, 0);
                    }
                    else if (_AdcCountBytes.Length == 4)
                    {
                        adcNum = BitConverter.ToInt32(_AdcCountBytes, 0);
                    }

                    // Any length other than 2 or 4 returns 0.
                    return adcNum;
                }

                set
                {
                    if (_AdcCountBytes.Length == 2)
                    {
                        // The value is truncated to 16 bits. For example, 70000 is stored as 4464
                        // and reads back as 4464.
                        _AdcCountBytes = BitConverter.GetBytes((Int16)value);
                    }
                    else if (_AdcCountBytes.Length == 4)
                    {
                        _AdcCountBytes = BitConverter.GetBytes(value);
                    }
                }
            }

            /// <summary>
            /// Constructor
            /// </summary>
            public CValue()
            {
                m_Unit = ICharacterization.CDataEnumeration.EUnits.NOT_AVAILABLE;
                m_Value = 0;
                // The width comes from the static _DataSize at the moment of construction, not
                // from the CData this value ends up in.
                _AdcCountBytes = new byte[_DataSize];
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="value">a copy</param>
            public CValue(CValue value)
            {
                m_Unit = value.m_Unit;
                m_Value = value.m_Value;
                // The array is shared, not cloned. Because the m_AdcCount setter replaces the
                // array instead of writing into it, setting the count on one copy does not change
                // the other.
                _AdcCountBytes = value._AdcCountBytes;
            }

            #region Serialization

            /// <summary>
            /// total serialized bytes
            /// </summary>
            /// <returns>total bytes</returns>
            public UInt16 SizeOf()
            {
                int size = 0;
                // This counts the size of the enum's underlying type, while Serialize always
                // writes the unit as 2 bytes. The two agree only if that type is 2 bytes wide.
                size += Marshal.SizeOf(Enum.GetUnderlyingType(typeof(ICharacterization.CDataEnumeration.EUnits)));
                size += Marshal.SizeOf(m_Value);
                size += _AdcCountBytes.Length;
                return (UInt16)size;
            }

            /// <summary>
            /// Serialize the class object into bytes
            /// </summary>
            /// <param name="binWriter">BinaryWriter</param>
            public void Serialize(ref BinaryWriter binWriter)
            {
                // The unit is written as Int16 whatever its underlying type, and Deserialize reads
                // it back as Int16.
                binWriter.Write((Int16)m_Unit);
                binWriter.Write(m_Value);
                if (_AdcCountBytes.Length == 2)
                {
                    // Any width other than 2 is written as a 4-byte Int32, so the image length
                    // matches _AdcCountBytes only for widths 2 and 4.
                    binWriter.Write((Int16) m_AdcCount);
                }
                else
                {
                    binWriter.Write(m_AdcCount);
                }

            }

            /// <summary>
            /// Deserialize the bytes into the class object
            /// </summary>
            /// <param name="binReader">binary reader</param>
            /// <returns>true, false</returns>
            public bool Deserialize(ref BinaryReader binReader)
            {
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return false;
                }
                m_Unit = (ICharacterization.CDataEnumeration.EUnits)binReader.ReadInt16();
                m_Value = binReader.ReadInt16();
                // The width is taken from this object's own array, so the reader must be set to
                // the same _DataSize that the writer used.
                if (_AdcCountBytes.Length == 2)
                {
                    m_AdcCount = (Int16)binReader.ReadInt16();
                }
                else
                {
                    m_AdcCount = binReader.ReadInt32();
                }

                return true;
            }
            #endregion
        }
        /// <summary>
        /// Contains the starting and ending of the range checking criteria
        /// </summary>
        public class CRange : IFlash
        {
            /// <summary>
            /// Starting of the range
            /// </summary>
            [XmlElement("Start")]
            public CValue m_Start;

            /// <summary>
            /// Ending of the range
            /// </summary>
            [XmlElement("End")]
            public CValue m_End;

            /// <summary>
            /// A per-instance lock. It guards only the reads inside IsValidUnit(unit), not the
            /// m_Start and m_End fields.
            /// </summary>
            private readonly object _thisLock = new object();

            /// <summary>
            /// Constructor
            /// </summary>
            public CRange()
            {
                m_Start = new CValue();
                m_End = new CValue();
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="range">a copy</param>
            public CRange(CRange range)
            {
                // The copy shares the same CValue instances as the source, so changing
                // m_Start.m_Value on the copy also changes the source range.
                m_Start = range.m_Start;
                m_End = range.m_End;
            }

            /// <summary>
            /// Check if the unit is between the start/end unit
            /// </summary>
            /// <param name="unit">unit to be checked</param>
            /// <returns>true, false</returns>
            public bool IsValidUnit(ICharacterization.CDataEnumeration.EUnits unit)
            {
                // True only when the given unit and the start unit belong to the same family
                // (current, voltage, frequency, power or temperature). This relies on each
                // family's units being contiguous in EUnits, from MILLI_x up to x.
                bool retVal = false;
                lock (_thisLock)
                {
                    ICharacterization.CDataEnumeration.EUnits startUnit = m_Start.m_Unit;

                    // Only the start unit is checked against the family, and the end unit is not.
                    // IsValidUnit() covers the end unit separately.
                    if (unit >= ICharacterization.CDataEnumeration.EUnits.MILLI_AMP && unit <= ICharacterization.CDataEnumeration.EUnits.AMP &&
                        startUnit >= ICharacterization.CDataEnumeration.EUnits.MILLI_AMP && startUnit <= ICharacterization.CDataEnumeration.EUnits.AMP)
                    {
                        retVal = true;
                    }
                    else if (unit >= ICharacterization.CDataEnumeration.EUnits.MILLI_VOLT && unit <= ICharacterization.CDataEnumeration.EUnits.VOLT &&
                             startUnit >= ICharacterization.CDataEnumeration.EUnits.MILLI_VOLT && startUnit <= ICharacterization.CDataEnumeration.EUnits.VOLT)
                    {
                        retVal = true;
                    }
                    else if (unit >= ICharacterization.CDataEnumeration.EUnits.MILLI_HERTZ && unit <= ICharacterization.CDataEnumeration.EUnits.HERTZ &&
                             startUnit >= ICharacterization.CDataEnumeration.EUnits.MILLI_HERTZ && startUnit <= ICharacterization.CDataEnumeration.EUnits.HERTZ)
                    {
                        retVal = true;
                    }
                    else if (unit >= ICharacterization.CDataEnumeration.EUnits.MILLI_WATT && unit <= ICharacterization.CDataEnumeration.EUnits.WATT &&
                            startUnit >= ICharacterization.CDataEnumeration.EUnits.MILLI_WATT && startUnit <= ICharacterization.CDataEnumeration.EUnits.WATT)
                    {
                        retVal = true;
                    }
                    else if (unit >= ICharacterization.CDataEnumeration.EUnits.MILLI_DEGREE_CELSIUS && unit <= ICharacterization.CDataEnumeration.EUnits.DEGREE_CELSIUS &&
                             startUnit >= ICharacterization.CDataEnumeration.EUnits.MILLI_DEGREE_CELSIUS && startUnit <= ICharacterization.CDataEnumeration.EUnits.DEGREE_CELSIUS)
                    {
                        retVal = true;
                    }
                }
                return retVal;
            }

            /// <summary>
            /// Check if both the start and end unit are within a family
            /// </summary>
            /// <returns>true, false</returns>
            public bool IsValidUnit()
            {
                bool retVal;
                // An end unit ordered below the start unit is rejected before the family check.
                // For example, start VOLT and end MILLI_VOLT fails here.
                if (m_End.m_Unit < m_Start.m_Unit)
                {
                    retVal = false;
                }
                else
                {
                    // Checking the end unit against the start unit's family means both ends are in
                    // the same family.
                    retVal = IsValidUnit(m_End.m_Unit);
                }
                return retVal;
            }

            #region Serialization

            /// <summary>
            /// total serialized bytes
            /// </summary>
            /// <returns>total bytes</returns>
            public UInt16 SizeOf()
            {
                int size = 0;
                size += m_Start.SizeOf();
                size += m_End.SizeOf();
                return (UInt16)size;
            }

            /// <summary>
            /// Serialize the class object into bytes
            /// </summary>
            /// <param name="binWriter">BinaryWriter</param>
            public void Serialize(ref BinaryWriter binWriter)
            {
                m_Start.Serialize(ref binWriter);
                m_End.Serialize(ref binWriter);
            }

            /// <summary>
            /// Deserialize the bytes into the class object
            /// </summary>
            /// <param name="binReader">binary reader</param>
            /// <returns>true, false</returns>
            public bool Deserialize(ref BinaryReader binReader)
            {
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return false;
                }
                return m_Start.Deserialize(ref binReader) && m_End.Deserialize(ref binReader);
            }
            #endregion
        }

        /// <summary>
        /// Class containing the range and temperature constants
        /// </summary>
        /// <remarks>
        /// Since class(reference type) is equivalent to pointers, we need to make a copy when returning the results 
        /// so that we don't return the reference but a copy
        /// </remarks>
        public class CTemperatureConstantsRange : IFlash
        {
            /// <summary>
            /// Contains the range information
            /// </summary>
            [XmlElement("Range")]
            public CRange m_Range;

            /// <summary>
            /// Contains the temperature constants
            /// </summary>
            [XmlElement("Temperature-Constants")]
            public CTemperatureConstants m_TemperatureConstants;

            /// <summary>
            /// A per-instance lock. It does not stop the shared m_Range from changing through
            /// another object that holds it.
            /// </summary>
            private readonly object _thisLock = new object();

            public CTemperatureConstantsRange()
            {
                m_Range = new CRange();
                m_TemperatureConstants = new CTemperatureConstants();
            }

            public CTemperatureConstantsRange(CTemperatureConstantsRange temperatureConstantsRange)
            {
                // This is a new CRange and a new CTemperatureConstants, but both share their inner
                // CValue and CConstant objects with the source.
                m_Range = new CRange(temperatureConstantsRange.m_Range);
                m_TemperatureConstants = new CTemperatureConstants(temperatureConstantsRange.m_TemperatureConstants);
            }

            /// <summary>
            /// Verify if a Value with Unit is within a range
            /// </summary>
            /// <remarks>Caller must ensure value.m_Unit and Range.m_Unit is Units.VOLT, Units.AMP, etc...</remarks>
            /// <param name="value">Value and its unit to be checked</param>
            /// <returns>true, false</returns>
            public bool IsWithinRange(CValue value)
            {
                // The range is half-open, [start, end): the end value itself is outside. Unlike
                // CConstantRange, raw m_Value numbers are compared with no scaling between units.
                bool retVal = false;
                lock (_thisLock)
                {
                    if (!m_Range.IsValidUnit(value.m_Unit))
                    {
                        return retVal;
                    }

                    // The value's unit must lie between the start and end units in EUnits order,
                    // as well as being in the same family.
                    if (value.m_Unit >= m_Range.m_Start.m_Unit && value.m_Unit <= m_Range.m_End.m_Unit)
                    {
                        if (value.m_Value >= m_Range.m_Start.m_Value && value.m_Value < m_Range.m_End.m_Value)
                        {
                            retVal = true;
                        }
                    }

                }
                return retVal;
            }

            /// <summary>
            /// Verify if a ADC raw count is within a range
            /// </summary>
            /// <param name="adcCount">Adc count to be verified</param>
            /// <returns>true, false</returns>
            /// <remarks>Temperature Constants range have double range check condition: m_Unit is unused, 
            /// This function addresses m_Unit issue
            /// </remarks>
            public bool IsWithinRange(int adcCount)
            {
                bool retVal = false;

                // The signed half-open test comes first. For example, start -10 and end 10 accepts
                // -10 through 9.
                if (adcCount >= m_Range.m_Start.m_AdcCount && adcCount < m_Range.m_End.m_AdcCount)
                {
                    retVal = true;
                }
                else if (m_Range.m_Start.m_AdcCount >= 0 && m_Range.m_End.m_AdcCount < 0)
                {
                    // A non-negative start with a negative end is compared unsigned,
                    // e.g. start 0 and end -1 makes nearly every count valid

                    UInt32 rangeStart = (UInt32)m_Range.m_Start.m_AdcCount;
                    // As UInt32, -1 becomes 4294967295. So with start 100 and end -1, a count of
                    // -5 becomes 4294967291 and is accepted.
                    UInt32 rangeEnd = (UInt32)m_Range.m_End.m_AdcCount;
                    UInt32 adcCountVal = (UInt32)adcCount;

                    if (adcCountVal >= rangeStart && adcCountVal < rangeEnd)
                    {
                        retVal = true;
                    }
                }

                return retVal;
            }
            #region Serialization

            /// <summary>
            /// total serialized bytes
            /// </summary>
            /// <returns>total bytes</returns>
            public UInt16 SizeOf()
            {
                int size = 0;
                size += m_Range.SizeOf();
                size += m_TemperatureConstants.SizeOf();
                return (UInt16)size;
            }

            /// <summary>
            /// Serialize the class object into bytes
            /// </summary>
            /// <param name="binWriter">BinaryWriter</param>
            public void Serialize(ref BinaryWriter binWriter)
            {
                m_Range.Serialize(ref binWriter);
                m_TemperatureConstants.Serialize(ref binWriter);
            }

            /// <summary>
            /// Deserialize the bytes into the class object
            /// </summary>
            /// <param name="binReader">binary reader</param>
            /// <returns>true, false</returns>
            public bool Deserialize(ref BinaryReader binReader)
            {
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return false;
                }
                return m_Range.Deserialize(ref binReader) && m_TemperatureConstants.Deserialize(ref binReader);
            }
            #endregion

        }

        /// <summary>
        /// Class containing the range and constant
        /// </summary>
        /// <remarks>
        /// Since class(reference type) is equivalent to pointers, we need to make a copy when returning the results 
        /// so that we don't return the reference but a copy
        /// </remarks>
        public class CConstantRange : IFlash
        {
            /// <summary>
            /// Contains the range information
            /// </summary>
            [XmlElement("Range")]
            public CRange m_Range;

            /// <summary>
            /// Contains the non-linear constant and the offset value
            /// </summary>
            [XmlElement("Constant")]
            public CConstant m_Constant;

            /// <summary>
            /// A per-instance lock. It guards only this object's own IsWithinRange(CValue) call.
            /// </summary>
            private readonly object _thisLock = new object();

            public CConstantRange()
            {
                m_Range = new CRange();
                m_Constant = new CConstant();
            }

            public CConstantRange(CConstantRange constantRange)
            {
                // The CConstant is copied by value. The new CRange still shares its start and end
                // CValue objects with the source.
                m_Range = new CRange(constantRange.m_Range);
                m_Constant = new CConstant(constantRange.m_Constant);
            }

            /// <summary>
            /// Verify if a Value with Unit is within a range
            /// </summary>
            /// <remarks>Caller must ensure value.m_Unit and Range.m_Unit is Units.VOLT, Units.AMP, etc...</remarks>
            /// <param name="value">Value and its unit to be checked</param>
            /// <returns>true, false</returns>
            public bool IsWithinRange(CValue value)
            {
                // When the start and end units are equal, raw values are compared as a half-open
                // range. When they differ, all three values are scaled to the start unit before
                // comparing.
                bool retVal = false;
                lock (_thisLock)
                {
                    if (!m_Range.IsValidUnit(value.m_Unit))
                    {
                        return retVal;
                    }

                    if (value.m_Unit >= m_Range.m_Start.m_Unit && value.m_Unit <= m_Range.m_End.m_Unit)
                    {
                        // This branch returns true whenever start and end are both 0, whatever the
                        // input value is, provided the unit checks above passed.
                        if (m_Range.m_Start.m_Unit == m_Range.m_End.m_Unit)
                        {
                            // In this code block, value.m_Unit is not used intentionally
                            if (value.m_Value >= m_Range.m_Start.m_Value && 
                                value.m_Value < m_Range.m_End.m_Value ||
                                m_Range.m_Start.m_Value == 0 && m_Range.m_End.m_Value == 0 
                                // Start value = 0 and end value = 0 make an unsupported reading supported
                                )
                            {
                                // Because && binds tighter than ||, the condition reads as (start
                                // <= v < end) or (start == 0 and end == 0).
                                retVal = true;
                            }
                        }
                        else 
                        {
                            // The start value is already in the start unit and needs no scaling.
                            Int64 minValue = m_Range.m_Start.m_Value;
                            // Values are scaled by 1000 for each EUnits step above the start unit.
                            // For example, if the end unit is one step above the start unit, an
                            // end value of 2 becomes 2000. This depends on adjacent units within a
                            // family being exactly 1000 apart.
                            Int64 maxValue = (Int64)(m_Range.m_End.m_Value * Math.Pow(1000, (Int16)m_Range.m_End.m_Unit - (Int16)m_Range.m_Start.m_Unit));
                            // The input is scaled to the start unit in the same way. Math.Pow
                            // returns a double and the cast to Int64 truncates, so a negative step
                            // count gives a fraction that truncates toward zero.
                            Int64 inValue = (Int64) (value.m_Value * Math.Pow(1000, (Int16)value.m_Unit - (Int16)m_Range.m_Start.m_Unit));

                            // The test is half-open on the scaled values. For example, with start
                            // 500 and a scaled end of 2000, a scaled input of 1999 is accepted and
                            // 2000 is not.
                            if ( (inValue>= minValue) && (inValue < maxValue))
                            {
                                retVal = true;
                            }
                        }
                    }
                }
                return retVal;
            }

            /// <summary>
            /// Verify if a ADC raw count is within a range
            /// </summary>
            /// <param name="adcCount">Adc count to be verified</param>
            /// <returns>true, false</returns>
            /// <remarks>Temperature Constants range have double range check condition: m_Unit is unused, 
            ///          This function addresses m_Unit issue</remarks>
            public bool IsWithinRange(int adcCount)
            {
                bool retVal = false;

                // This logic is the same as CTemperatureConstantsRange.IsWithinRange(int). A
                // non-negative start with a negative end falls through to the unsigned comparison.
                if (adcCount >= m_Range.m_Start.m_AdcCount && adcCount < m_Range.m_End.m_AdcCount)
                {
                    retVal = true;
                }
                else if (m_Range.m_Start.m_AdcCount >= 0 && m_Range.m_End.m_AdcCount < 0)
                {
                    // A non-negative start with a negative end is compared unsigned,
                    // e.g. start 0 and end -1 makes nearly every count valid

                    UInt32 rangeStart = (UInt32) m_Range.m_Start.m_AdcCount;
                    // As UInt32, -1 becomes 4294967295. So with start 0 and end -1, every count
                    // except -1 passes.
                    UInt32 rangeEnd = (UInt32) m_Range.m_End.m_AdcCount;
                    UInt32 adcCountVal = (UInt32) adcCount;

                    if (adcCountVal >= rangeStart && adcCountVal < rangeEnd)
                    {
                        retVal = true;
                    }
                }

                return retVal;
            }

            #region Serialization

            /// <summary>
            /// total serialized bytes
            /// </summary>
            /// <returns>total bytes</returns>
            public UInt16 SizeOf()
            {
                int size = 0;
                size += m_Range.SizeOf();
                size += m_Constant.SizeOf();
                // With a 4-byte ADC width this is 16 (range) + 8 (constant) = 24 bytes. The
                // temperature version is 16 + 32 = 48 bytes.
                return (UInt16) size;
            }

            /// <summary>
            /// Serialize the class object into bytes
            /// </summary>
            /// <param name="binWriter">BinaryWriter</param>
            public void Serialize(ref BinaryWriter binWriter)
            {
                m_Range.Serialize(ref binWriter);
                m_Constant.Serialize(ref binWriter);
            }

            /// <summary>
            /// Deserialize the bytes into the class object
            /// </summary>
            /// <param name="binReader">binary reader</param>
            /// <returns>true, false</returns>
            public bool Deserialize(ref BinaryReader binReader)
            {
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return false;
                }
                return m_Range.Deserialize(ref binReader) && m_Constant.Deserialize(ref binReader);
            }
            #endregion
        }

        /// <summary>
        /// Contains the general extra information about the data in the CPointValue class
        /// </summary>
        public class CAttribute
        {
            /// <summary>
            /// Contains the point Id (name)
            /// </summary>
            [XmlElement("PointID")]
            public ICharacterization.CDataEnumeration.EPointId m_Id;

            /// <summary>
            /// Contains the point type/status
            /// </summary>
            [XmlElement("Type")]
            public ICharacterization.CDataEnumeration.EStatus m_Status;

            /// <summary>
            /// Contains the number of constants ranges that exist in this class 
            /// </summary>
            [XmlElement("NumberOfConstantRanges")]
            public byte m_NumOfConstantsRanges;

            /// <summary>
            /// Contains the number of temperature constants ranges that exist in this class
            /// </summary>
            [XmlElement("NumberOfTemperatureRanges")]
            public byte m_NumOfTemperatureConstantsRanges;

            /// <summary>
            /// Constructor
            /// </summary>
            public CAttribute()
            {
                // The two counts must stay equal to the list lengths in CPointValue, because
                // Serialize and Deserialize loop over these counts and not over the lists.
                m_Id = ICharacterization.CDataEnumeration.EPointId.NOT_AVAILABLE;
                m_Status = ICharacterization.CDataEnumeration.EStatus.NOT_AVAILABLE;
                m_NumOfConstantsRanges = 0;
                m_NumOfTemperatureConstantsRanges = 0;
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="attribute">a copy</param>
            public CAttribute(CAttribute attribute)
            {
                m_Id = attribute.m_Id;
                m_Status = attribute.m_Status;
                m_NumOfConstantsRanges = attribute.m_NumOfConstantsRanges;
                m_NumOfTemperatureConstantsRanges = attribute.m_NumOfTemperatureConstantsRanges;
            }
            #region Serialization

            /// <summary>
            /// total serialized bytes
            /// </summary>
            /// <returns>total bytes</returns>
            public UInt16 SizeOf()
            {
                int size = 0;
                // This counts the underlying type sizes, while Serialize writes the id and status
                // as one byte each. The two agree only for byte-sized enums, giving 4 bytes in
                // that case.
                size += Marshal.SizeOf(Enum.GetUnderlyingType(typeof(ICharacterization.CDataEnumeration.EPointId)));
                size += Marshal.SizeOf(Enum.GetUnderlyingType(typeof(ICharacterization.CDataEnumeration.EStatus)));
                size += Marshal.SizeOf(m_NumOfConstantsRanges);
                size += Marshal.SizeOf(m_NumOfTemperatureConstantsRanges);
                return (UInt16)size;
            }

            /// <summary>
            /// Serialize the class object into bytes
            /// </summary>
            /// <param name="binWriter">BinaryWriter</param>
            public void Serialize(ref BinaryWriter binWriter)
            {
                // Casting to Byte keeps only the low 8 bits of the id and status.
                binWriter.Write((Byte)m_Id);
                binWriter.Write((Byte)m_Status);
                binWriter.Write(m_NumOfConstantsRanges);
                binWriter.Write(m_NumOfTemperatureConstantsRanges);
            }

            /// <summary>
            /// Deserialize the bytes into the class object
            /// </summary>
            /// <param name="binReader">binary reader</param>
            /// <returns>true, false</returns>
            public bool Deserialize(ref BinaryReader binReader)
            {
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return false;
                }
                // This is a single byte per enum, so only values 0 to 255 survive the round trip.
                m_Id = (ICharacterization.CDataEnumeration.EPointId)binReader.ReadByte();
                m_Status = (ICharacterization.CDataEnumeration.EStatus)binReader.ReadByte(); ;
                m_NumOfConstantsRanges = binReader.ReadByte();
                m_NumOfTemperatureConstantsRanges = binReader.ReadByte();
                return true;
            }
            #endregion
        }

        /// <summary>
        /// Class containing the characterized data of a point
        /// </summary>
        /// <remarks>
        /// Since class(reference type) is equivalent to pointers, we need to make a copy when returning the results 
        /// so that we don't return the reference but a copy
        /// </remarks>
        public class CPointValue : IFlash
        {
            /// <summary>
            /// Attribute (i.e. extra information) for the list in this class
            /// </summary>
            [XmlElement("Attribute")]
            public CAttribute m_Attribute;

            /// <summary>
            /// The point constant values 
            /// </summary>
            [XmlElement("List-ConstantRange")]
            public List<CConstantRange> m_ConstantRanges;

            /// <summary>
            /// The point temperature constants
            /// </summary>
            [XmlElement("List-TemperatureConstantsRange")]
            public List<CTemperatureConstantsRange> m_TemperatureConstantsRanges;

            /// <summary>
            /// This lock is also taken by ClearConstantRangesList and ClearTemperatureRangesList
            /// from inside Clear. That works because C# lock (Monitor) is reentrant for the same
            /// thread.
            /// </summary>
            private readonly object _thisLock = new object();

            /// <summary>
            /// Constructor
            /// </summary>
            public CPointValue()
            {
                m_Attribute = new CAttribute();
                m_ConstantRanges = new List<CConstantRange>();
                m_TemperatureConstantsRanges = new List<CTemperatureConstantsRange>();
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="pointValue">a copy</param>
            public CPointValue(CPointValue pointValue)
            {
                // The lists are new, but they hold the same range objects as the source, so
                // editing a range through either point changes both.
                m_Attribute = new CAttribute(pointValue.m_Attribute);
                m_ConstantRanges = new List<CConstantRange>(pointValue.m_ConstantRanges);
                m_TemperatureConstantsRanges = new List<CTemperatureConstantsRange>(pointValue.m_TemperatureConstantsRanges);
            }

            /// <summary>
            /// Set the status of the point
            /// </summary>
            /// <param name="status">point status to be set</param>
            /// <returns>true, false</returns>
            public bool SetStatus(ICharacterization.CDataEnumeration.EStatus status)
            {
                bool retVal = false;
                lock (_thisLock)
                {
                    // Only the constant-range count is checked. A point with temperature ranges
                    // but no constant ranges still cannot take any status other than
                    // NOT_AVAILABLE.
                    if ((status != ICharacterization.CDataEnumeration.EStatus.NOT_AVAILABLE) && (m_Attribute.m_NumOfConstantsRanges <= 0))
                    {
                        // Will not allow to set status other then NOT_AVAILABLE when there are no a single range
                        // Number of ranges is zero
                        return retVal; 
                    }

                    // Setting NOT_AVAILABLE always succeeds, even with ranges present.
                    retVal = true;
                    m_Attribute.m_Status = status;
                }

                return retVal;
            }

            /// <summary>
            /// Add a new constant range to the point
            /// </summary>
            /// <param name="constantRange">constant range to be added</param>
            public void Add(CConstantRange constantRange)
            {
                lock (_thisLock)
                {
                    // The count is a byte, so more than 255 ranges wraps. For example, 256 ranges
                    // store a count of 0, and Serialize would then write none of them.
                    m_ConstantRanges.Add(constantRange);
                    // Update the number of ranges to be synchronized with the list
                    m_Attribute.m_NumOfConstantsRanges = (Byte) m_ConstantRanges.Count;
                }

            }

            /// <summary>
            /// Add a new temperature ranges to the point
            /// </summary>
            /// <param name="temperatureConstantsRanges">temperature range to be added</param>
            public void Add(CTemperatureConstantsRange temperatureConstantsRanges)
            {
                lock (_thisLock)
                {
                    m_TemperatureConstantsRanges.Add(temperatureConstantsRanges);
                    // Update the number of ranges to be synchronized with the list
                    m_Attribute.m_NumOfTemperatureConstantsRanges = (Byte)m_TemperatureConstantsRanges.Count;
                }

            }

            /// <summary>
            /// Chooses which IsWithinRange overload the lookups below use.
            /// </summary>
            internal enum EInputValueType
            {
                ADC_COUNT,
                VALUE_WITH_UNIT
            }
            /// <summary>
            /// Obtain the non-linear constants and offset value
            /// </summary>
            /// <param name="inputValueType">adcCount or value with a unit</param>
            /// <param name="value">value and its unit</param>
            /// <param name="adcCount">Raw adc count</param>
            /// <returns>null: no valid constant found. Otherwise, the constant object is returned</returns>
            private CConstantRange GetConstantRange(EInputValueType inputValueType, CValue value, int adcCount = 0)
            {
                CConstantRange constRange = null;
                lock (_thisLock)
                {
                    // The first range in list order that matches wins, so overlapping ranges
                    // resolve to the one added earliest.
                    foreach (CConstantRange item in m_ConstantRanges)
                    {
                        if (inputValueType == EInputValueType.ADC_COUNT) 
                        {
                            if (item.IsWithinRange(adcCount))
                            {
                                // A copy is returned so callers cannot replace the stored range's
                                // fields. Its inner CValue objects are still shared with the
                                // stored range.
                                constRange = new CConstantRange(item);
                            }
                        }
                        else if (inputValueType == EInputValueType.VALUE_WITH_UNIT)
                        {
                            if (item.IsWithinRange(value))
                            {
                                constRange = new CConstantRange(item);
                            }
                        }

                        if (constRange != null)
                        {
                            break;
                        }
                    }
                }
                return constRange;
            }

                        /// <summary>
            /// Obtain the non-linear constants and offset value
            /// </summary>
            /// <param name="inputValueType">adcCount or value with a unit</param>
            /// <param name="value">value and its unit</param>
            /// <param name="adcCount">Raw adc count</param>
            /// <returns>null: no valid constant found. Otherwise, the constant object is returned</returns>
            private CTemperatureConstantsRange GetTemperatureConstantsRange(EInputValueType inputValueType, CValue value, int adcCount = 0)
            {
                CTemperatureConstantsRange constRange = null;
                lock (_thisLock)
                {
                    // The first match in list order wins, the same rule as for constant ranges.
                    foreach (CTemperatureConstantsRange item in m_TemperatureConstantsRanges)
                    {
                        if (inputValueType == EInputValueType.ADC_COUNT) 
                        {
                            if (item.IsWithinRange(adcCount))
                            {
                                // A copy is returned. Its CConstant objects and its start and end
                                // CValue objects are still shared with the stored range.
                                constRange = new CTemperatureConstantsRange(item);
                            }
                        }
                        else if (inputValueType == EInputValueType.VALUE_WITH_UNIT)
                        {
                            if (item.IsWithinRange(value))
                            {
                                constRange = new CTemperatureConstantsRange(item);
                            }
                        }

                        if (constRange != null)
                        {
                            break;
                        }
                    }
                }
                return constRange;
            }


            /// <summary>
            /// Obtain the non-linear constants and offset value
            /// </summary>
            /// <param name="value">value and its unit</param>
            /// <returns>null: no valid constant found. Otherwise, the constant object is returned</returns>
            public CConstantRange GetConstantRange(CValue value)
            {
                return GetConstantRange(EInputValueType.VALUE_WITH_UNIT, value);
            }

            /// <summary>
            /// Obtain the non-linear constants and offset value
            /// </summary>
            /// <param name="adcCount">Adc Count</param>
            /// <returns>null: no valid constant found. Otherwise, the constant object is returned</returns>
            public CConstantRange GetConstantRange(int adcCount)
            {
                // value is null on this path, which is safe because only the ADC_COUNT branch
                // runs.
                return GetConstantRange(EInputValueType.ADC_COUNT, null, adcCount);
            }

            /// <summary>
            /// Obtain the temperature constants 
            /// </summary>
            /// <param name="value">value and its unit</param>
            /// <returns>null: no valid constant found. Otherwise, the temperature constants is returned</returns>
            public CTemperatureConstantsRange GetTemperatureConstantsRange(CValue value)
            {
                return GetTemperatureConstantsRange(EInputValueType.VALUE_WITH_UNIT, value);
            }

            /// <summary>
            /// Obtain the temperature constants 
            /// </summary>
            /// <param name="adcCount">Adc Count</param>
            /// <returns>null: no valid constants found. Otherwise, the constant object is returned</returns>
            public CTemperatureConstantsRange GetTemperatureConstantsRange(int adcCount)
            {
                return GetTemperatureConstantsRange(EInputValueType.ADC_COUNT, null, adcCount);
            }

            /// <summary>
            /// Remove a constant from the point object
            /// </summary>
            /// <param name="constantRange">constant to be removed from the List object</param>
            /// <returns>true, false</returns>
            public bool Remove(CConstantRange constantRange)
            {
                bool retVal;
                lock (_thisLock)
                {
                    // List.Remove uses reference equality here. A copy returned by
                    // GetConstantRange is a different instance and is never found.
                    retVal = m_ConstantRanges.Remove(constantRange);
                    if (retVal)
                    {
                        // Update the number of ranges to be synchronized with the list
                        m_Attribute.m_NumOfConstantsRanges--;
                    }
                }

                return retVal;
            }

            /// <summary>
            /// Remove a temperature ranges from the point object
            /// </summary>
            /// <param name="temperatureConstantsRange">temperature constant range to be removed from the List object</param>
            /// <returns>true, false</returns>
            public bool Remove(CTemperatureConstantsRange temperatureConstantsRange)
            {
                bool retVal;
                lock (_thisLock)
                {
                    // This is also reference equality, so a copy from GetTemperatureConstantsRange
                    // does not match.
                    retVal = m_TemperatureConstantsRanges.Remove(temperatureConstantsRange);
                    if (retVal)
                    {
                        // Update the number of ranges to be synchronized with the list
                        m_Attribute.m_NumOfTemperatureConstantsRanges--;
                    }
                }
                return retVal;
            }

            /// <summary>
            /// Clear all constants from the list
            /// </summary>
            public void ClearConstantRangesList()
            {
                lock (_thisLock)
                {
                    m_ConstantRanges.Clear();
                    // Update the number of constant ranges to be synchronized with the list
                    m_Attribute.m_NumOfConstantsRanges = (Byte) m_ConstantRanges.Count;
                }
            }

            /// <summary>
            /// Clear all temperatures ranges  from the list
            /// </summary>
            public void ClearTemperatureRangesList()
            {
                lock (_thisLock)
                {
                    m_TemperatureConstantsRanges.Clear();
                    // Update the number of temperature constant count  to be synchronized with the list
                    m_Attribute.m_NumOfTemperatureConstantsRanges = (Byte)m_TemperatureConstantsRanges.Count;
                }
            }

            /// <summary>
            /// Clear all constants objects
            /// </summary>
            public void Clear()
            {
                // The lists are cleared before the attribute is replaced. Afterwards the id is
                // NOT_AVAILABLE, so lookups by the old id no longer find this point.
                lock (_thisLock)
                {
                    ClearConstantRangesList();
                    ClearTemperatureRangesList();

                    // Clear the attribute
                    m_Attribute = new CAttribute();
                }
            }

            #region Serialization

            /// <summary>
            /// total serialized bytes
            /// </summary>
            /// <returns>total bytes</returns>
            public UInt16 SizeOf()
            {
                // The size counts every list entry, while Serialize writes only as many as the
                // attribute counts say. The two agree while the counts match the lists.
                int size = 0;
                size += m_Attribute.SizeOf();
                foreach (CConstantRange t in m_ConstantRanges)
                {
                    size += t.SizeOf();
                }
                foreach (CTemperatureConstantsRange t in m_TemperatureConstantsRanges)
                {
                    size += t.SizeOf();
                }
                return (UInt16)size;
            }

            /// <summary>
            /// Serialize the class object into bytes
            /// </summary>
            /// <param name="binWriter">BinaryWriter</param>
            public void Serialize(ref BinaryWriter binWriter)
            {
                m_Attribute.Serialize(ref binWriter);
                // Serialize loops over the stored count, not m_ConstantRanges.Count. If the count
                // were larger than the list, this would throw ArgumentOutOfRangeException.
                for (int i = 0; i < m_Attribute.m_NumOfConstantsRanges; i++)
                {
                    m_ConstantRanges[i].Serialize(ref binWriter);
                }

                for (int i = 0; i < m_Attribute.m_NumOfTemperatureConstantsRanges; i++)
                {
                    m_TemperatureConstantsRanges[i].Serialize(ref binWriter);
                }
            }

            /// <summary>
            /// Deserialize the bytes into the class object
            /// </summary>
            /// <param name="binReader">binary reader</param>
            /// <returns>true, false</returns>
            public bool Deserialize(ref BinaryReader binReader)
            {
                // SizeOf here is that of the current contents. On an empty point this is just the
                // 4-byte attribute, so the ranges read below have only their own per-item checks.
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return false;
                }
                // The counts read here decide how many ranges follow, and the constant ranges come
                // before the temperature ranges. New ranges are appended to whatever the lists
                // already hold.
                if (!m_Attribute.Deserialize(ref binReader))
                {
                    return false;
                }
                for (int i = 0; i < m_Attribute.m_NumOfConstantsRanges; i++)
                {
                    // Each new range takes the ADC width from the static _DataSize current at this
                    // moment.
                    CConstantRange constantRange = new CConstantRange();
                    if (!constantRange.Deserialize(ref binReader))
                    {
                        return false;
                    }
                    m_ConstantRanges.Add(constantRange);
                }

                for (int i = 0; i < m_Attribute.m_NumOfTemperatureConstantsRanges; i++)
                {
                    CTemperatureConstantsRange temperatureConstantsRange = new CTemperatureConstantsRange();
                    if (!temperatureConstantsRange.Deserialize(ref binReader))
                    {
                        return false;
                    }
                    m_TemperatureConstantsRanges.Add(temperatureConstantsRange);
                }

                return true;
            }
            #endregion
        }
        #endregion
        #region COverallStatus
        /// <summary>
        /// Serialized as the status (2 bytes as written), then the point count (2 bytes).
        /// </summary>
        public class COverallStatus : IFlash
        {
            /// <summary>
            /// Overall status
            /// </summary>
            [XmlElement("Status")]
            public ICharacterization.CDataEnumeration.EOverAllStatus m_OverallStatus;

            /// <summary>
            /// Number of points
            /// </summary>
            [XmlElement("NumberOfPoints")]
            public UInt16 m_NumberOfPoints;

            public COverallStatus()
            {
                m_OverallStatus = ICharacterization.CDataEnumeration.EOverAllStatus.NOT_SET;
                m_NumberOfPoints = 0;
            }

            #region Serialization

            /// <summary>
            /// total serialized bytes
            /// </summary>
            /// <returns>total bytes</returns>
            public UInt16 SizeOf()
            {
                int size = 0;
                size += Marshal.SizeOf(Enum.GetUnderlyingType(typeof(ICharacterization.CDataEnumeration.EOverAllStatus)));
                size += Marshal.SizeOf(m_NumberOfPoints);
                return (UInt16)size;
            }

            /// <summary>
            /// Serialize the class object into bytes
            /// </summary>
            /// <param name="binWriter">BinaryWriter</param>
            public void Serialize(ref BinaryWriter binWriter)
            {
                // The status is written as UInt16 and read back as Int16, so both ends use the
                // same two bytes.
                binWriter.Write((UInt16) m_OverallStatus);
                binWriter.Write(m_NumberOfPoints);
            }

            /// <summary>
            /// Deserialize the bytes into the class object
            /// </summary>
            /// <param name="binReader">binary reader</param>
            /// <returns>true, false</returns>
            public bool Deserialize(ref BinaryReader binReader)
            {
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return false;
                }
                m_OverallStatus = (ICharacterization.CDataEnumeration.EOverAllStatus) binReader.ReadInt16();
                m_NumberOfPoints = binReader.ReadUInt16();
                return true;
            }
            #endregion

        }
        #endregion
        #region CCharacterizationDataList

        /// <summary>
        /// Class containing a collection of point values
        /// </summary>
        public class CCharacterizationDataList : IFlash
        {
            /// <summary>
            /// Contains the overall status and the number of points
            /// </summary>
            [XmlElement("OverallStatus")]
            public COverallStatus m_OverallStatus;

            /// <summary>
            /// The points
            /// </summary>
            [XmlElement("List-Points")]
            public List<CPointValue> m_PointValues;

            /// <summary>
            /// GetPoint and Add(id) take this lock again while it is already held, which C# lock
            /// allows on the same thread.
            /// </summary>
            private readonly object _thisLock = new object();

            /// <summary>
            /// Constructor
            /// </summary>
            public CCharacterizationDataList()
            {
                m_OverallStatus = new COverallStatus();
                m_PointValues = new List<CPointValue>();
            }

            /// <summary>
            /// Obtain a point in the List collection by Id
            /// </summary>
            /// <param name="id">Point Id</param>
            /// <returns>null: point doesn't exist. Otherwise, the point object</returns>
            private CPointValue GetPoint(ICharacterization.CDataEnumeration.EPointId id)
            {
                CPointValue retVal = null;
                lock (_thisLock)
                {
                    // The loop does not stop at the first match, so when ids repeat, the last
                    // matching point in the list is returned.
                    foreach (CPointValue item in m_PointValues)
                    {
                        if (item.m_Attribute.m_Id == id)
                        {
                            retVal = item;
                        }
                    }
                }
                return retVal;
            }

            /// <summary>
            /// Obtain the point by Id, adding a new point to the List when it doesn't exist
            /// </summary>
            /// <param name="id">Point Id</param>
            /// <returns>the point object</returns>
            private CPointValue Add(ICharacterization.CDataEnumeration.EPointId id)
            {
                // This finds or creates a point by id. A point created here goes into
                // m_PointValues and m_NumberOfPoints is incremented, as in
                // Add(CPointValue).
                CPointValue pointValue;
                lock (_thisLock)
                {
                    pointValue = GetPoint(id);
                    if (pointValue == null)
                    {
                        pointValue = new CPointValue();
                        pointValue.m_Attribute.m_Id = id;
                        m_PointValues.Add(pointValue);
                        m_OverallStatus.m_NumberOfPoints++;
                    }
                }
                return pointValue;
            }

            /// <summary>
            /// Chooses between constant-range and temperature-constant-range lookups in
            /// GetConstantRange.
            /// </summary>
            internal enum EReturnConstantType
            {
                NON_TEMPERATURE_CONSTANT,
                TEMPERATURE_CONSTANT
            }
            /// <summary>
            /// Obtain a point in the List collection by Id
            /// </summary>
            /// <param name="returnConstantType">non-temperature or temperature constant</param>
            /// <param name="inputValueType">adcCount or value with a unit</param>
            /// <param name="value">value and its unit</param>
            /// <param name="adcCount">Raw adc count</param>
            /// <returns>null: no valid constant found. Otherwise, the constant object is returned</returns>
            private object GetConstantRange(
                ICharacterization.CDataEnumeration.EPointId id,
                EReturnConstantType returnConstantType,
                CPointValue.EInputValueType inputValueType,
                CValue value,
                int adcCount = 0
                )
            {
                // retVal holds a match from a fully characterized point. tempRetVal holds a match
                // from a degraded one and is used only if no full match is found.
                object retVal = null;
                object tempRetVal = null;

                lock (_thisLock)
                {
                    // Points with the same id are all searched, in list order.
                    foreach (CPointValue item in m_PointValues)
                    {
                        if (item.m_Attribute.m_Id == id)
                        {
                            object constObject = null;

                            if (returnConstantType == EReturnConstantType.NON_TEMPERATURE_CONSTANT)
                            {
                                if (inputValueType == CPointValue.EInputValueType.ADC_COUNT)
                                {
                                    constObject = item.GetConstantRange(adcCount);
                                }
                                else if (inputValueType == CPointValue.EInputValueType.VALUE_WITH_UNIT)
                                {
                                    constObject = item.GetConstantRange(value);
                                }
                            }
                            else if (returnConstantType == EReturnConstantType.TEMPERATURE_CONSTANT)
                            {
                                if (inputValueType == CPointValue.EInputValueType.ADC_COUNT)
                                {
                                    constObject = item.GetTemperatureConstantsRange(adcCount);
                                }
                                else if (inputValueType == CPointValue.EInputValueType.VALUE_WITH_UNIT)
                                {
                                    constObject = item.GetTemperatureConstantsRange(value);
                                }
                            }

                            if (constObject != null)
                            {
                                // High priority
                                if ((item.m_Attribute.m_Status == ICharacterization.CDataEnumeration.EStatus.STATUS_SAFETY_CRITICAL) ||
                                    (item.m_Attribute.m_Status == ICharacterization.CDataEnumeration.EStatus.STATUS_NON_CRITICAL))
                                {
                                    // The first match from a SAFETY_CRITICAL or NON_CRITICAL point
                                    // ends the search at once.
                                    retVal = constObject;
                                    break;
                                }

                                // Nominal condition
                                if ((item.m_Attribute.m_Status == ICharacterization.CDataEnumeration.EStatus.STATUS_DEGRADED_SAFETY_CRITICAL) ||
                                    (item.m_Attribute.m_Status == ICharacterization.CDataEnumeration.EStatus.STATUS_DEGRADED_NON_CRITICAL))
                                {
                                    // A later degraded match overwrites an earlier one, so the
                                    // last degraded match in the list is kept. Matches on points
                                    // with any other status are ignored.
                                    tempRetVal = constObject;
                                }
                            }
                        }
                    }
                    if (retVal == null && tempRetVal != null)
                    {
                        retVal = tempRetVal;
                    }
                }

                return retVal;
            }

            /// <summary>
            /// Determine if the point is characterized and it contains a constant object that matches the data
            /// </summary>
            /// <param name="id">Point Id</param>
            /// <returns>true, false</returns>
            public bool IsPointCharacterized(ICharacterization.CDataEnumeration.EPointId id)
            {
                // A point with a characterized status counts as characterized even when it has no
                // ranges. No range contents are checked here.
                bool retVal = false;

                lock (_thisLock)
                {
                    foreach (CPointValue item in m_PointValues)
                    {
                        if (item.m_Attribute.m_Id == id)
                        {
                            switch (item.m_Attribute.m_Status)
                            {
                                case ICharacterization.CDataEnumeration.EStatus.STATUS_SAFETY_CRITICAL:
                                case ICharacterization.CDataEnumeration.EStatus.STATUS_NON_CRITICAL:
                                case ICharacterization.CDataEnumeration.EStatus.STATUS_DEGRADED_SAFETY_CRITICAL:
                                case ICharacterization.CDataEnumeration.EStatus.STATUS_DEGRADED_NON_CRITICAL:
                                    retVal = true;
                                    break;
                            }
                        }
                    }
                }
                return retVal;
            }

            /// <summary>
            /// Returns the stored point itself, not a copy. When ids repeat, the last point with a
            /// characterized status wins, and null is returned if none has one.
            /// </summary>
            public CPointValue GetPointValue(ICharacterization.CDataEnumeration.EPointId id)
            {
                CPointValue retVal = null;
                
                lock (_thisLock)
                {
                    foreach (CPointValue item in m_PointValues)
                    {
                        if (item.m_Attribute.m_Id == id)
                        {
                            switch (item.m_Attribute.m_Status)
                            {
                                case ICharacterization.CDataEnumeration.EStatus.STATUS_SAFETY_CRITICAL:
                                case ICharacterization.CDataEnumeration.EStatus.STATUS_NON_CRITICAL:
                                case ICharacterization.CDataEnumeration.EStatus.STATUS_DEGRADED_SAFETY_CRITICAL:
                                case ICharacterization.CDataEnumeration.EStatus.STATUS_DEGRADED_NON_CRITICAL:
                                    retVal = item;
                                    break;
                            }
                        }
                    }
                }
                return retVal;
            }


            /// <summary>
            /// Obtain constant range object by Point Id and adc count
            /// </summary>
            /// <param name="id">Point Id</param>
            /// <param name="adcCount">Raw adc count</param>
            /// <returns>A copy of the constant range object</returns>
            public CConstantRange GetConstantRange(ICharacterization.CDataEnumeration.EPointId id, int adcCount)
            {
                // The cast is valid because the NON_TEMPERATURE_CONSTANT path only ever yields a
                // CConstantRange or null.
                return (CConstantRange)GetConstantRange(
                    id, 
                    EReturnConstantType.NON_TEMPERATURE_CONSTANT, 
                    CPointValue.EInputValueType.ADC_COUNT, 
                    null, 
                    adcCount);
            }

            /// <summary>
            /// Obtain constant range object by Point Id and value with unit
            /// </summary>
            /// <param name="id">Point Id</param>
            /// <param name="value">Value with its unit</param>
            /// <returns>A copy of the constant range object</returns>
            public CConstantRange GetConstantRange(ICharacterization.CDataEnumeration.EPointId id, CValue value)
            {
                return (CConstantRange)GetConstantRange(
                    id, 
                    EReturnConstantType.NON_TEMPERATURE_CONSTANT, 
                    CPointValue.EInputValueType.VALUE_WITH_UNIT, 
                    value);
            }

            /// <summary>
            /// Obtain temperature constant range object by Point Id and adc count
            /// </summary>
            /// <param name="id">Point Id</param>
            /// <param name="adcCount">Raw adc count</param>
            /// <returns>A copy of the temperature constant range object</returns>
            public CTemperatureConstantsRange GetTemperatureConstantsRange(ICharacterization.CDataEnumeration.EPointId id, int adcCount)
            {
                return (CTemperatureConstantsRange)GetConstantRange(
                    id, 
                    EReturnConstantType.TEMPERATURE_CONSTANT, 
                    CPointValue.EInputValueType.ADC_COUNT, 
                    null, 
                    adcCount);
            }

            /// <summary>
            /// Obtain temperature constant range object by Point Id and value with unit
            /// </summary>
            /// <param name="id">Point Id</param>
            /// <param name="value">Value with its unit</param>
            /// <returns>A copy of the temperature constant range object</returns>
            public CTemperatureConstantsRange GetTemperatureConstantsRange(ICharacterization.CDataEnumeration.EPointId id, CValue value)
            {
                return (CTemperatureConstantsRange)GetConstantRange(
                    id, 
                    EReturnConstantType.TEMPERATURE_CONSTANT, 
                    CPointValue.EInputValueType.VALUE_WITH_UNIT, 
                    value);
            }
    
            /// <summary>
            /// Add a new constant to the point object (from the List)
            /// </summary>
            /// <param name="id">point Id</param>
            /// <param name="constantRange">constant object to be added</param>
            public void AddConstant(ICharacterization.CDataEnumeration.EPointId id, CConstantRange constantRange)
            {
                lock (_thisLock)
                {
                    // Add(id) creates the point when it is missing. Such a point is counted in
                    // m_NumberOfPoints, which Serialize uses to decide how many points to write.
                    CPointValue pointValue = this.Add(id);
                    pointValue.Add(constantRange);
                }
            }

            /// <summary>
            /// Add a new temperature range to the point object (from the List)
            /// </summary>
            /// <param name="id">point Id</param>
            /// <param name="temperatureConstantsRnage">temperature range to be added</param>
            public void AddTemperatureRange(ICharacterization.CDataEnumeration.EPointId id, CTemperatureConstantsRange temperatureConstantsRnage)
            {
                lock (_thisLock)
                {
                    CPointValue pointValue = this.Add(id);
                    pointValue.Add(temperatureConstantsRnage);
                }
            }

            /// <summary>
            /// Add a point object to the List
            /// </summary>
            /// <param name="pointValue">Point object to be added</param>
            public void Add(CPointValue pointValue)
            {
                lock (_thisLock)
                {
                    // There is no duplicate-id check, so two points with the same id can exist.
                    // Lookups then follow the first-or-last rules described above.
                    m_PointValues.Add(pointValue);
                    // Update the number of points to be synchronized with the list
                    m_OverallStatus.m_NumberOfPoints++;
                }
            }

            /// <summary>
            /// Remove a point object by Id
            /// </summary>
            /// <param name="pointValue">pointValue point object to be removed from the List object</param>
            /// <returns>true, false</returns>
            public bool Remove(CPointValue pointValue)
            {
                bool retVal;
                lock (_thisLock)
                {
                    retVal = m_PointValues.Remove(pointValue);
                    if (retVal)
                    {
                        // Update the number of ranges to be synchronized with the list
                        m_OverallStatus.m_NumberOfPoints--;
                    }
                }
                return retVal;
            }

            /// <summary>
            /// Clear the status, the number of points, clear the list
            /// </summary>
            public void Clear()
            {
                // A new COverallStatus resets both the status (NOT_SET) and the point count to 0,
                // so the count matches the now-empty list.
                lock (_thisLock)
                {
                    // Clear all objects in the point values list
                    m_PointValues.Clear();

                    // Clear the status, and the number of points
                    m_OverallStatus = new COverallStatus();
                }
            }
            #region Serialization

            /// <summary>
            /// Set the overall status 
            /// </summary>
            /// <param name="status">overall status to be set</param>
            /// <returns>true, false</returns>
            public bool SetStatus(ICharacterization.CDataEnumeration.EOverAllStatus status)
            {
                bool retVal = false;
                lock (_thisLock)
                {
                    // Only NOT_SET is allowed while the point count is 0. The check uses
                    // m_NumberOfPoints, not m_PointValues.Count.
                    if ((status != ICharacterization.CDataEnumeration.EOverAllStatus.NOT_SET) && (m_OverallStatus.m_NumberOfPoints <= 0))
                    {
                        // Will not allow to set status other then NOT_SET when there are no a single point
                        // Number of points is zero
                        return retVal;
                    }
                    
                    retVal = true;
                    m_OverallStatus.m_OverallStatus = status;
                }

                return retVal;
            }

            /// <summary>
            /// Set the status for a specific point
            /// </summary>
            /// <param name="id">point Id</param>
            /// <param name="status">status to be set</param>
            /// <returns>true: point was found. false: point doesn't exist</returns>
            public bool SetPointStatus(ICharacterization.CDataEnumeration.EPointId id, ICharacterization.CDataEnumeration.EStatus status)
            {
                bool retVal = false;
                lock (_thisLock)
                {

                    CPointValue pointValue = this.GetPoint(id);
                    if (pointValue != null)
                    {
                        // false here can mean either that the point has no constant ranges or that
                        // the point does not exist.
                        retVal = pointValue.SetStatus(status);
                    }
                }

                return retVal;
            }

            /// <summary>
            /// Total serialized bytes
            /// </summary>
            /// <returns>total bytes</returns>
            public UInt16 SizeOf()
            {
                // This sums every listed point. The total is cast to UInt16, so sizes above 65535
                // wrap.
                int size = 0;
                size += m_OverallStatus.SizeOf();
                foreach (CPointValue t in m_PointValues)
                {
                    size += t.SizeOf();
                }
                return (UInt16)size;
            }

            /// <summary>
            /// Serialize the class object into bytes
            /// </summary>
            /// <param name="binWriter">BinaryWriter</param>
            public void Serialize(ref BinaryWriter binWriter)
            {
                m_OverallStatus.Serialize(ref binWriter);
                // Serialize writes m_NumberOfPoints entries from the start of the list. Points
                // beyond that count are not written, and a count larger than the list throws.
                for (int i = 0; i < m_OverallStatus.m_NumberOfPoints; i++)
                {
                    m_PointValues[i].Serialize(ref binWriter);
                }
            }

            /// <summary>
            /// Deserialize the bytes into the class object
            /// </summary>
            /// <param name="binReader">binary reader</param>
            /// <returns>true, false</returns>
            public bool Deserialize(ref BinaryReader binReader)
            {
                if (binReader.BaseStream.Length - binReader.BaseStream.Position < SizeOf())
                {
                    return false;
                }
                
                // The header read here decides how many points follow. New points are appended to
                // any already in the list.
                if (!m_OverallStatus.Deserialize(ref binReader))
                {
                    return false;
                }
                for (int i = 0; i < m_OverallStatus.m_NumberOfPoints; i++)
                {
                    CPointValue pointValue = new CPointValue();
                    if (!pointValue.Deserialize(ref binReader))
                    {
                        return false;
                    }
                    m_PointValues.Add(pointValue);
                }
                return true;
            }
            #endregion
        }
        #endregion
        
    }

}
