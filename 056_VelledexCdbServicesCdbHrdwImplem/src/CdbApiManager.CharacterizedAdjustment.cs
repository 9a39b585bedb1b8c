/*
 * Turns raw point readings into characterized values and back, and defines the request objects for
 * calibration configuration transfers. The static methods share the same guards: they act only
 * when neither IsCharacterizedMode nor IsCalibrationMode is set and AdjustmentSanityCheck
 * succeeds. They then read slope/offset or temperature constants from the CData held in
 * _mLatestCharacterizationData. GetAdjustedMeasurement reinterprets the raw value by point type,
 * applies the formula chosen by unit and point, and calls GetMeasurementAdjustedDueToTemperature
 * before or after the formula depending on IsHighAccMeasAndSrcSupported. Each request class builds
 * one event with a handle from m_RequestId, serializes it and hands it to the transmit delegate
 * read under MApiManagerLock. It then blocks for a confirmation and returns m_Status;
 * CalCfgUpldSeg also takes segment data back through ConfirmPositiveReceived.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.CdbHrdwImplementation.CharacterizationData;
using static Velledex.CdbServices.CdbHrdwImplementation.CdbApiManager;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class Characterization
        {

            #region Internal Members
            /// <summary>
            /// Applies temperature compensation to a value passed by ref, using the constants for
            /// pointId at the given temperature, which is truncated to a whole degree Celsius (25.9
            /// becomes 25). In characterized or calibration mode it returns Success and leaves the
            /// value unchanged. If no temperature constants are found it returns
            /// CalCfgTempConstJsonSectNotFound, and the value is still unchanged. Unlike the other
            /// lookup methods it does not check the report format version.
            /// TempCompAdj_DesiredAccuracyInMeasUnit is passed straight through to
            /// TemperatureAdjustment.
            /// </summary>
            internal static EStatus GetMeasurementAdjustedDueToTemperature(ICharacterization.CDataEnumeration.EPointId pointId, float measuredtemperature, ref float measurementWithoutAdjustment, float TempCompAdj_DesiredAccuracyInMeasUnit = 0.5f)
            {
                EStatus evStatus = EStatus.Success;

                // Adjustment is skipped entirely while characterizing or calibrating, so raw
                // values pass through unchanged with a Success status.
                if ((IsCharacterizedMode == false) && (IsCalibrationMode == false))
                {
                    // A failed sanity check is returned before _mLatestCharacterizationData is
                    // touched, so the later dereferences rely on this check passing.
                    evStatus = AdjustmentSanityCheck();
                    if (evStatus != EStatus.Success)
                    {
                        return evStatus;
                    }

                    CData characterizationData = (_mLatestCharacterizationData.m_DataObject as CData);

                    // Characteristic curve based on the measurement temperature
                    // We can do this only if we have that much capability of measuring the temperature in the field.
                    // And as well calibrate the sensor

                    CData.CValue temperature = new CData.CValue
                    {
                        m_Unit = ICharacterization.CDataEnumeration.EUnits.Celsius,
                        m_Value = (short)measuredtemperature
                    };

                    // Get the Temperature Constant for the Point ID with the Measered Temperature
                    CData.CTemperatureConstantsRange temperatureConstantsRange = characterizationData.m_Characterization.GetTemperatureConstantsRange(pointId, temperature);
                    CData.CTemperatureConstants temperatureConstants = null;
                    // A range object without its m_TemperatureConstants is treated the same as no
                    // range at all.
                    if (temperatureConstantsRange != null && temperatureConstantsRange.m_TemperatureConstants != null)
                    {
                        temperatureConstants = temperatureConstantsRange.m_TemperatureConstants;
                    }
                    else
                    {
                        evStatus = EStatus.CalCfgTempConstJsonSectNotFound;
                    }

                    // TemperatureAdjustment rewrites the measurement through the ref parameter;
                    // its own result is not inspected here, so the returned status only reflects
                    // the lookup.
                    if (temperatureConstants != null)
                    {
                        #region TemperatureAdjustment
                        // Adjustment
                        TemperatureAdjustment(ref measurementWithoutAdjustment, measuredtemperature, temperatureConstants, TempCompAdj_DesiredAccuracyInMeasUnit);
                        #endregion
                    }
                }

                return evStatus;
            }

            /// <summary>
            /// Converts a raw reading for pointId into a characterized value in place and returns a
            /// status. Steps: guards, a format-version filter, a lookup of the slope/offset
            /// constant, and reinterpretation of the raw bits by point type. Then comes the
            /// characterization formula, with optional temperature compensation before or after it.
            /// A NaN measuredtemperature (the default) means no compensation at all. Report formats
            /// other than DEFAULT_FORMAT and CDB_2_0_FORMAT leave the value untouched and still
            /// return Success.
            /// </summary>
            internal static EStatus GetAdjustedMeasurement(ICharacterization.CDataEnumeration.EPointId pointId, ref float measurementWithoutAdjustment, ICharacterization.CDataEnumeration.EUnits unit = ICharacterization.CDataEnumeration.EUnits.NotApplicable, float measuredtemperature = float.NaN)
            {
                EStatus evStatus = EStatus.Success;

                if ((IsCharacterizedMode == false) && (IsCalibrationMode == false))
                {
                    evStatus = AdjustmentSanityCheck();
                    if (evStatus != EStatus.Success)
                    {
                        return evStatus;
                    }
                    else
                    {
                        if ((_mLatestCharacterizationData.m_Report.m_FormatVersion == CReport.EFormatVersion.DEFAULT_FORMAT) || (_mLatestCharacterizationData.m_Report.m_FormatVersion == CReport.EFormatVersion.CDB_2_0_FORMAT))
                        {
                            CData characterizationData = (_mLatestCharacterizationData.m_DataObject as CData);
                            // Default compensation accuracy; the 24-bit DC voltage/power and
                            // current cases below tighten it to 0.00001 before it is handed to the
                            // temperature step.
                            float TempCompAdj_DesiredAccuracyInMeasUnit = 0.5f;
                            // Based on correspondinglb pointID , use the slope and offset of the pointID and return the adjustment value

                            CData.CConstantRange constantRange = characterizationData.m_Characterization.GetConstantRange(pointId, (int)((short)measurementWithoutAdjustment));

                            // The constant range was looked up with the raw value truncated to
                            // short and then widened to int, so 1234.8 looks up range entry 1234.
                            CData.CConstant pointIdConstant = null;
                            if (constantRange != null && constantRange.m_Constant != null)
                            {
                                pointIdConstant = constantRange.m_Constant;
                                // When the caller gives no unit, the unit of the matched range's
                                // start is used, and that unit later selects which formula runs.
                                if (unit == ICharacterization.CDataEnumeration.EUnits.NotApplicable)
                                {
                                    unit = constantRange.m_Range.m_Start.m_Unit;
                                }
                            }

                            // Without a constant the point is treated as not characterized; a
                            // critical log is written and the value is returned unchanged.
                            if (pointIdConstant == null)
                            {
                                evStatus = EStatus.CalCfgPointConstJsonSectNotFound;
                                string msg = "Point Not Characterized: " + pointId.ToString();
                                Log(msg, null, TraceEventType.Critical);
                                return evStatus;
                            }

                            // Reinterprets the raw number according to how the device encodes each
                            // point; point IDs not listed here keep the value exactly as passed
                            // in.
                            switch (pointId)
                            {
                                // 16-bit unsigned value
                                case ICharacterization.CDataEnumeration.EPointId.AcVolt:
                                // These points arrive as signed 16-bit values and are read back as
                                // unsigned: -1 becomes 65535, -32768 becomes 32768, and 0..32767
                                // stay as they are.
                                case ICharacterization.CDataEnumeration.EPointId.TemperatureA_SensorE:
                                case ICharacterization.CDataEnumeration.EPointId.TemperatureB_SensorF:
                                case ICharacterization.CDataEnumeration.EPointId.TemperatureMotor:
                                case ICharacterization.CDataEnumeration.EPointId.AnalogInput:
                                case ICharacterization.CDataEnumeration.EPointId.AnalogOutput:
                                case ICharacterization.CDataEnumeration.EPointId.IoCurrent:
                                case ICharacterization.CDataEnumeration.EPointId.LocalOperatorInterfaceVoltage:
                                case ICharacterization.CDataEnumeration.EPointId.InternalLithiumBatteryVoltage:
                                case ICharacterization.CDataEnumeration.EPointId.InternalLithiumBatteryCurrent:
                                    {
                                        // Adjustment
                                        #region GENERAL_16_BIT_UNSIGNED
                                        measurementWithoutAdjustment = (ushort)((short)measurementWithoutAdjustment);
                                        #endregion
                                    }
                                    break;

                                // 24-bit unsigned value, stored in a 32-bit variable
                                case ICharacterization.CDataEnumeration.EPointId.DcVoltAndPower:
                                    {
                                        // Adjustment
                                        #region DC_VOLT_AND_POWER
                                        measurementWithoutAdjustment = ((UInt32)(int)measurementWithoutAdjustment);
                                        // The int-to-UInt32 cast keeps the bit pattern, so a
                                        // negative count such as -1 becomes 4294967295;
                                        // non-negative values only lose their fraction.
                                        TempCompAdj_DesiredAccuracyInMeasUnit = 0.00001f;
                                        #endregion
                                    }
                                    break;

                                // 24-bit signed value, stored in a 32-bit variable
                                case ICharacterization.CDataEnumeration.EPointId.DCCurrent:
                                case ICharacterization.CDataEnumeration.EPointId.AcCurrent:
                                    {
                                        // Adjustment
                                        #region DC_AND_AC_CURRENT
                                        measurementWithoutAdjustment = ((Int32)measurementWithoutAdjustment);
                                        // Currents stay signed; the Int32 cast only drops the
                                        // fraction toward zero, so -12.7 becomes -12.
                                        TempCompAdj_DesiredAccuracyInMeasUnit = 0.00001f;
                                        #endregion
                                    }
                                    break;

                                // 16-bit unsigned value, centered to a value of 7FFFHex, decimal-equivalent = 32767
                                case ICharacterization.CDataEnumeration.EPointId.AcFrequency:
                                // Shifts the value by 32767 and wraps it into 16 bits, so 0
                                // becomes 32767, 100 becomes 32867, -32767 becomes 0 and -32768
                                // wraps to 65535.
                                case ICharacterization.CDataEnumeration.EPointId.RealPower:
                                    {
                                        // Adjustment
                                        #region AC_FREQUENCY_AND_ACTIVE_POWER
                                        measurementWithoutAdjustment = ((UInt16)((long)measurementWithoutAdjustment + 32767));
                                        #endregion
                                    }
                                    break;

                                // 16-bit signed value, not-centered to a value of 0000Hex, decimal-equivalent = 0
                                // and the magnitude should be positive
                                case ICharacterization.CDataEnumeration.EPointId.Phase:
                                case ICharacterization.CDataEnumeration.EPointId.Pf:
                                    {
                                        // Adjustment
                                        #region PHASE_AND_POWER_FACTOR
                                        measurementWithoutAdjustment = -(measurementWithoutAdjustment);
                                        // Phase and power factor are negated before the same
                                        // centering, so 100 ends up as 32667 and -100 as 32867.
                                        measurementWithoutAdjustment = ((UInt16)((long)measurementWithoutAdjustment + 32767));
                                        #endregion
                                    }
                                    break;
                            }

                            #region IsHighAccMeasAndSrcSupported
                            // Without high-accuracy support, compensation acts on the
                            // reinterpreted raw value before the slope/offset formula; its status
                            // is discarded.
                            if (IsHighAccMeasAndSrcSupported == false)
                            {
                                if (float.IsNaN(measuredtemperature) == false)
                                {
                                    // Make a Temperature adjustment for the point ID
                                    GetMeasurementAdjustedDueToTemperature(pointId, measuredtemperature, ref measurementWithoutAdjustment, TempCompAdj_DesiredAccuracyInMeasUnit);
                                }
                            }
                            #endregion

                            #region Adjust
                            {
                                // Logs the slope and offset actually used, at normal verbosity, so
                                // a wrong adjustment can be traced to its constants.
                                string str = "Characterization Adjustment: ";
                                str += "\npointIdConstant.m_Slope: " + pointIdConstant.m_Slope.ToString();
                                str += "\npointIdConstant.m_Offset: " + pointIdConstant.m_Offset.ToString();
                                Log(str, null, TraceEventType.Information, EVerbosity.Normal);
                            }
                            #endregion

                            // Adjust the value
                            try
                            {
                                #region ADJUST_CHARACTERISED_VALUE

                                // The unit check relies on enum ordinal order: every unit from
                                // Volts up to, but not including, DegreesCelsiusPerWatt uses the
                                // power form (x/offset)^(1/slope). For example, slope 1, offset 2
                                // and x 100 give 50, and slope 2, offset 1 and x 100 give 10.
                                // Math.Pow returns NaN for a negative base with a fractional
                                // exponent instead of throwing, so that result is returned with
                                // Success.
                                if ((unit >= ICharacterization.CDataEnumeration.EUnits.Volts) && (unit < ICharacterization.CDataEnumeration.EUnits.DegreesCelsiusPerWatt))
                                {
                                    measurementWithoutAdjustment = (float)(Math.Pow((double)(1.0f / pointIdConstant.m_Offset), (double)((1.0f) / (pointIdConstant.m_Slope))) * Math.Pow((double)measurementWithoutAdjustment, (double)(1.0f / (float)(pointIdConstant.m_Slope))));
                                }
                                else if ((pointId == ICharacterization.CDataEnumeration.EPointId.AcFrequency) || (pointId == ICharacterization.CDataEnumeration.EPointId.RealPower))
                                {
                                    // For frequency and real power in other units the centering is
                                    // undone linearly: x/slope − offset, so 32867 with slope 1 and
                                    // offset 32767 gives 100.
                                    measurementWithoutAdjustment = ((float)(((float)measurementWithoutAdjustment / pointIdConstant.m_Slope) - (float)pointIdConstant.m_Offset));
                                }
                                else
                                {
                                    // All remaining cases use (x + offset) × slope; x 1000, offset
                                    // -24 and slope 0.5 give 488, which GetAdcCount maps back to
                                    // 1000.
                                    measurementWithoutAdjustment = (float)((float)(float)(measurementWithoutAdjustment + pointIdConstant.m_Offset) * (float)(pointIdConstant.m_Slope));
                                }

                                // With high-accuracy support, compensation acts on the already
                                // characterized value rather than the raw one.
                                if (IsHighAccMeasAndSrcSupported == true)
                                {
                                    if (float.IsNaN(measuredtemperature) == false)
                                    {
                                        // Make a Temperature adjustment for the point ID
                                        GetMeasurementAdjustedDueToTemperature(pointId, measuredtemperature, ref measurementWithoutAdjustment, TempCompAdj_DesiredAccuracyInMeasUnit);
                                    }
                                }
                                #endregion
                            }
                            catch (Exception)
                            {
                                // Float arithmetic here does not throw on division by zero, so the
                                // catch mostly covers exceptions from the temperature step. In
                                // that case the formula result has already been written to the ref
                                // parameter.
                                evStatus = EStatus.CalCfgCalculationError;
                                Log("Characterization adjustment calculation error", null, TraceEventType.Critical);
                            }
                        }
                    }
                }

                return evStatus;
            }

            /// <summary>
            /// Maps a characterized value back to a raw count with count = x/slope − offset, the
            /// inverse of the general (x + offset) × slope formula. For example, 488 with slope 0.5
            /// and offset -24 gives 1000. Unlike GetAdjustedMeasurement, the caller must supply the
            /// unit, and there is no per-point reinterpretation or temperature step. Unsupported
            /// report formats leave the value unchanged and return Success.
            /// </summary>
            internal static EStatus GetAdcCount(ICharacterization.CDataEnumeration.EPointId pointId, ref float measurementWithoutAdjustment, ICharacterization.CDataEnumeration.EUnits unit)
            {
                EStatus evStatus = EStatus.Success;

                if ((IsCharacterizedMode == false) && (IsCalibrationMode == false))
                {
                    evStatus = AdjustmentSanityCheck();
                    if (evStatus != EStatus.Success)
                    {
                        return evStatus;
                    }
                    else
                    {
                        if ((_mLatestCharacterizationData.m_Report.m_FormatVersion == CReport.EFormatVersion.DEFAULT_FORMAT) || (_mLatestCharacterizationData.m_Report.m_FormatVersion == CReport.EFormatVersion.CDB_2_0_FORMAT))
                        {

                            CData characterizationData = (_mLatestCharacterizationData.m_DataObject as CData);
                            // The lookup key carries the caller's unit and the value truncated to
                            // short, so the range is matched on whole units.
                            CData.CValue cDataValue = new CData.CValue();
                            cDataValue.m_Unit = unit;
                            cDataValue.m_Value = (short)measurementWithoutAdjustment;
                            // Based on correspondinglb pointID , use the slope and offset of the pointID and return the adjustment value
                            CData.CConstantRange constantRange = characterizationData.m_Characterization.GetConstantRange(pointId, cDataValue);
                            // A missing range or constant is reported as an uncharacterized point
                            // and the value is left unchanged.
                            if (constantRange == null || constantRange.m_Constant == null)
                            {
                                evStatus = EStatus.CalCfgPointConstJsonSectNotFound;
                                string msg = "Point Not Characterized: " + pointId.ToString();
                                Log(msg, null, TraceEventType.Critical);
                                return evStatus;
                            }
                            CData.CConstant pointIdConstant = constantRange.m_Constant;

                            {
                                string str = "Characterization Adjustment: ";
                                str += "\npointIdConstant.m_Slope: " + pointIdConstant.m_Slope.ToString();
                                str += "\npointIdConstant.m_Offset: " + pointIdConstant.m_Offset.ToString();
                                Log(str, null, TraceEventType.Information, EVerbosity.Normal);
                            }

                            // Adjust the value
                            try
                            {
                                // A zero slope produces an infinite or NaN float instead of an
                                // exception, so it comes back with a Success status.
                                measurementWithoutAdjustment = (float)((float)(float)((float)measurementWithoutAdjustment / pointIdConstant.m_Slope) - (float)pointIdConstant.m_Offset);
                            }
                            catch (Exception)
                            {
                                evStatus = EStatus.CalCfgCalculationError;
                                Log("Characterization adjustment calculation error", null, TraceEventType.Critical);
                            }
                        }
                    }
                }

                return evStatus;
            }

            /// <summary>
            /// Looks up the temperature constants for pointId at measuredtemperature, truncated to
            /// short and tagged with the caller's unit. On a match it stores a new
            /// CTemperatureConstants built from the found one in the ref parameter. A NaN
            /// temperature, an unsupported format or no match leaves the caller's object untouched
            /// and still returns Success. The only failure status comes from AdjustmentSanityCheck.
            /// </summary>
            internal static EStatus GetTemperatureConstant(ICharacterization.CDataEnumeration.EPointId pointId, ref CData.CTemperatureConstants temperatureconstants, ICharacterization.CDataEnumeration.EUnits unit, float measuredtemperature)
            {
                EStatus evStatus = EStatus.Success;

                if ((IsCharacterizedMode == false) && (IsCalibrationMode == false))
                {
                    evStatus = AdjustmentSanityCheck();
                    if (evStatus != EStatus.Success)
                    {
                        return evStatus;
                    }
                    else
                    {
                        if ((_mLatestCharacterizationData.m_Report.m_FormatVersion == CReport.EFormatVersion.DEFAULT_FORMAT) || (_mLatestCharacterizationData.m_Report.m_FormatVersion == CReport.EFormatVersion.CDB_2_0_FORMAT))
                        {

                            CData characterizationData = (_mLatestCharacterizationData.m_DataObject as CData);

                            if (!float.IsNaN(measuredtemperature))
                            {

                                CData.CValue measuredValue = new CData.CValue();
                                measuredValue.m_Unit = unit;
                                measuredValue.m_Value = (short)measuredtemperature;

                                // Get the Temperature Constant for the Point ID with the Measered Temperature
                                CData.CTemperatureConstantsRange temperatureConstantsRange = characterizationData.m_Characterization.GetTemperatureConstantsRange(pointId, measuredValue);
                                if (temperatureConstantsRange != null && temperatureConstantsRange.m_TemperatureConstants != null)
                                {
                                    temperatureconstants = new CData.CTemperatureConstants(temperatureConstantsRange.m_TemperatureConstants);
                                }
                            }
                        }
                    }
                }
                return evStatus;
            }
            #endregion


            #region Characterized_Adjustment


            /// <summary>
            /// Request that announces a download by sending only its total length, m_Downloadlength
            /// (0 by default), then waits for the confirmation.
            /// </summary>
            public sealed class CalCfgInitDwnld : SyncConfirmation, ICharacterization.ICalCfgInitDwnld, ICdbApi
            {
                #region public fields and methods
                /// <summary>
                ///  Member mapped to one to one for Model 260 "CalCfgInitDwnldReq"
                /// </summary>
                public uint m_Downloadlength { get; set; }

                public CalCfgInitDwnld()
                {
                    m_Downloadlength = 0;
                }

                public CalCfgInitDwnld(uint uiDownloadlength)
                {
                    m_Downloadlength = uiDownloadlength;
                }

                /// <summary>
                /// Every Send here follows one pattern. It refuses to run before initialization,
                /// calls base.Send with the wait delegate, then builds the event with a handle of
                /// m_RequestId, channel 0 and PcrId 0. It serializes and transmits the event, then
                /// blocks until a confirmation or the wait limit. The result is m_Status as it
                /// stands after Block returns.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (IsInitialized() == false)
                    {
                        Log("CalCfgInitDwnld.Send(): Not Initialized");
                        return EStatus.ApiNotInitialized;
                    }
                    base.Send(delWaitForConfirmation);

                    CEvCdbCalCfgInitDwnldReq evCalCfgInitDwnReq = new CEvCdbCalCfgInitDwnldReq
                    {
                        m_Handle = { m_UniqueId = this.m_RequestId, m_Channel = 0, m_PcrId = 0 },
                        m_DataLen = m_Downloadlength,
                    };
                    {
                        string str = "CalCfgInitDwnld.m_Downloadlength: " + m_Downloadlength.ToString();
                        Log(str, null, TraceEventType.Information, EVerbosity.Detailed);
                    }
                    #region Serialize/Transmit
                    IntPtr ptrData = evCalCfgInitDwnReq.Serialize();
                    DelegateTransmitRequesterType local_DelTransmitRequester;
                    // The delegate is copied under MApiManagerLock and invoked outside it, so the
                    // lock is not held during transmission.
                    lock (MApiManagerLock)
                    {
                        local_DelTransmitRequester = _mDelTransmitRequester;
                    }
                    // A nonzero return from the transmit delegate means the request was not sent;
                    // the unique-ID reference is dropped and the method returns without waiting.
                    if (local_DelTransmitRequester(Velledex.CdbServices.SerialCommInterfaces.EScClient.Application, evCalCfgInitDwnReq.m_Handle.m_UniqueId, ptrData, evCalCfgInitDwnReq.SizeOf(), true) != 0)
                    {
                        Log("CalCfgInitDwnld.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Detailed);
                        RemoveUniqueIdReference();
                        return EStatus.TransmitUnsuccessful;
                    }
                    #endregion

                    // Waits with a fixed 60000 rather than the shared Timeout that the segment and
                    // upload requests use.
                    Block(60000);

                    return m_Status;
                }
                #endregion
            }
            #endregion

            #region Characterized Adjustment

            /// <summary>
            /// CEvCdbCalCfgDwnldSeg
            /// </summary>
            public sealed class CalCfgDwnldSeg : SyncConfirmation, ICharacterization.ICalCfgDwnldSeg, ICdbApi
            {
                #region private fields
                #endregion

                #region internal methods
                #endregion

                #region public fields and methods
                /// <summary>
                /// Flag byte sent as m_MoreFollows; it is forwarded unchanged and not interpreted
                /// here.
                /// </summary>
                public byte m_moreFollows
                {
                    get;
                    set;
                }
                /// <summary>
                /// Byte count carried in the request; as a byte it cannot exceed 255, and neither
                /// constructor compares it with m_DownloadData.Length.
                /// </summary>
                public byte m_Length
                {
                    get;
                    set;
                }
                public byte[] m_DownloadData
                {
                    get;
                    set;
                }
                /// <summary>
                /// Defaults to an empty segment: flag 0, length 0 and a zero-length array, so
                /// m_DownloadData is not null.
                /// </summary>
                public CalCfgDwnldSeg()
                {
                    m_moreFollows = 0;
                    m_Length = 0;
                    m_DownloadData = new byte[0];
                }
                public CalCfgDwnldSeg(byte moreFollows, byte byteLength, byte[] downloadData)
                {
                    m_moreFollows = moreFollows;
                    m_Length = byteLength;
                    m_DownloadData = downloadData;
                }

                /// <summary>
                /// Sends one segment with its flag, length and data bytes, then waits up to
                /// Timeout.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (IsInitialized() == false)
                    {
                        Log("CalCfgDwnldSeg.Send(): Not Initialized");
                        return EStatus.ApiNotInitialized;
                    }
                    base.Send(delWaitForConfirmation);

                    CEvCdbCalCfgDwnldSegReq evCalCfgDwnSegReq = new CEvCdbCalCfgDwnldSegReq
                    {
                        m_Handle = { m_UniqueId = this.m_RequestId, m_Channel = 0, m_PcrId = 0 },
                        m_MoreFollows = m_moreFollows,
                        m_Length = m_Length,
                        m_DownloadData = m_DownloadData
                    };
                    {
                        string str = "CalCfgInitDwnld.m_MoreFollows: " + m_moreFollows.ToString();
                        str += "\nCalCfgInitDwnld.m_Length: " + m_Length.ToString();
                        // ToString on a byte array yields its type name, so this log line does not
                        // show the segment's bytes.
                        str += "\nCalCfgInitDwnld.m_DownloadData: " + m_DownloadData?.ToString();
                        Log(str, null, TraceEventType.Information, EVerbosity.Detailed);
                    }
                    #region Serialize/Transmit
                    IntPtr ptrData = evCalCfgDwnSegReq.Serialize();
                    DelegateTransmitRequesterType local_DelTransmitRequester;
                    lock (MApiManagerLock)
                    {
                        local_DelTransmitRequester = _mDelTransmitRequester;
                    }
                    if (local_DelTransmitRequester(Velledex.CdbServices.SerialCommInterfaces.EScClient.Application, evCalCfgDwnSegReq.m_Handle.m_UniqueId, ptrData, evCalCfgDwnSegReq.SizeOf(), true) != 0)
                    {
                        Log("CalCfgDwnldSeg.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Detailed);
                        RemoveUniqueIdReference();
                        return EStatus.TransmitUnsuccessful;
                    }
                    #endregion

                    Block(Timeout);

                    return m_Status;
                }
                #endregion
            }

            /// <summary>
            /// CEvCdbCalCfgTermDwnldReq
            /// </summary>
            public sealed class CalCfgTermDwnld : SyncConfirmation, ICharacterization.ICalCfgTermDwnld, ICdbApi
            {
                #region public fields and methods
                /// <summary>
                /// Sends a request that carries only the handle, then waits with the same fixed
                /// 60000 as CalCfgInitDwnld.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (IsInitialized() == false)
                    {
                        Log("CalCfgTermDwnld.Send(): Not Initialized");
                        return EStatus.ApiNotInitialized;
                    }
                    base.Send(delWaitForConfirmation);

                    CEvCdbCalCfgTermDwnldReq evCalCfgTermDwnReq = new CEvCdbCalCfgTermDwnldReq
                    {
                        m_Handle = { m_UniqueId = this.m_RequestId, m_Channel = 0, m_PcrId = 0 },
                    };
                    #region Serialize/Transmit
                    IntPtr ptrData = evCalCfgTermDwnReq.Serialize();
                    DelegateTransmitRequesterType local_DelTransmitRequester;
                    lock (MApiManagerLock)
                    {
                        local_DelTransmitRequester = _mDelTransmitRequester;
                    }
                    if (local_DelTransmitRequester(Velledex.CdbServices.SerialCommInterfaces.EScClient.Application, evCalCfgTermDwnReq.m_Handle.m_UniqueId, ptrData, evCalCfgTermDwnReq.SizeOf(), true) != 0)
                    {
                        Log("CalCfgTermDwnld.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Detailed);
                        RemoveUniqueIdReference();
                        return EStatus.TransmitUnsuccessful;
                    }
                    #endregion

                    Block(60000);

                    return m_Status;

                }
                #endregion

            }
            /// <summary>
            /// CEvCdbCalCfgInitUpldReq
            /// </summary>
            public sealed class CalCfgInitUpld : SyncConfirmation, ICharacterization.ICalCfgInitUpld, ICdbApi
            {
                #region public fields and methods
                /// <summary>
                /// Sends a request that carries only the handle and waits up to Timeout; no data is
                /// returned into this object.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (IsInitialized() == false)
                    {
                        Log("CalCfgInitUpld.Send(): Not Initialized");
                        return EStatus.ApiNotInitialized;
                    }
                    base.Send(delWaitForConfirmation);

                    CEvCdbCalCfgInitUpldReq evCalCfgInitUpldReq = new CEvCdbCalCfgInitUpldReq
                    {
                        m_Handle = { m_UniqueId = this.m_RequestId, m_Channel = 0, m_PcrId = 0 },
                    };

                    #region Serialize/Transmit
                    IntPtr ptrData = evCalCfgInitUpldReq.Serialize();
                    DelegateTransmitRequesterType local_DelTransmitRequester;
                    lock (MApiManagerLock)
                    {
                        local_DelTransmitRequester = _mDelTransmitRequester;
                    }
                    if (local_DelTransmitRequester(Velledex.CdbServices.SerialCommInterfaces.EScClient.Application, evCalCfgInitUpldReq.m_Handle.m_UniqueId, ptrData, evCalCfgInitUpldReq.SizeOf(), true) != 0)
                    {
                        Log("CalCfgInitUpld.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Detailed);
                        RemoveUniqueIdReference();
                        return EStatus.TransmitUnsuccessful;
                    }
                    #endregion

                    Block(Timeout);

                    return m_Status;
                }
                #endregion
            }
            /// <summary>
            /// CEvCdbCalCfgUpldSegReq
            /// </summary>
            public sealed class CalCfgUpldSeg : SyncConfirmation, ICharacterization.ICalCfgUpldSeg, ICdbApi
            {
                #region private fields
                #endregion

                #region internal methods
                /// <summary>
                /// Fills this request from a received segment confirmation: more-follows flag,
                /// length and data. It then passes the confirmation's status and unique ID to
                /// ConfirmReceived. The fields are set before that call, so they already hold the
                /// new segment when ConfirmReceived runs.
                /// </summary>
                internal void ConfirmPositiveReceived(EStatus evConfirmStatus, ref CEvCdbCalCfgUpldSegCnf evCalCfgUpldSegCnf)
                {
                    #region update members

                    m_moreFollows = evCalCfgUpldSegCnf.m_MoreFollows;
                    m_Length = evCalCfgUpldSegCnf.m_Length;
                    m_UploadedData = evCalCfgUpldSegCnf.m_UploadedData;
                    #endregion

                    // The confirmation is viewed through its CEvCdbCnf base to read the shared
                    // m_Status field.
                    CEvCdbCnf evCdbCnf = evCalCfgUpldSegCnf;
                    this.ConfirmReceived(evCdbCnf.m_Status, evCalCfgUpldSegCnf.m_Handle.m_UniqueId);
                    {
                        string str = "CalCfgUpldSeg.m_MoreFollows: " + m_moreFollows.ToString();
                        str += "\nCalCfgUpldSeg.m_Length: " + m_Length.ToString();
                        str += "\nCalCfgUpldSeg.m_DownloadData: " + m_UploadedData?.ToString();
                        Log(str, null, TraceEventType.Information, EVerbosity.Detailed);
                    }
                }

                #endregion
                #region public fields and methods
                /// <summary>
                /// Set from the confirmation in ConfirmPositiveReceived; the caller reads it after
                /// Send to see the device's more-follows value.
                /// </summary>
                public byte m_moreFollows
                {
                    get;
                    set;
                }
                public byte m_Length
                {
                    get;
                    set;
                }
                /// <summary>
                /// Starts as an empty array and is replaced by the confirmation's data, so it holds
                /// only the most recent segment.
                /// </summary>
                public byte[] m_UploadedData
                {
                    get;
                    set;
                }

                public CalCfgUpldSeg()
                {
                    m_moreFollows = 0;
                    m_Length = 0;
                    m_UploadedData = new byte[0];
                }
                /// <summary>
                /// The request carries only the handle; the segment itself comes back through
                /// ConfirmPositiveReceived into m_moreFollows, m_Length and m_UploadedData.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (IsInitialized() == false)
                    {
                        Log("CalCfgUpldSeg.Send(): Not Initialized");
                        return EStatus.ApiNotInitialized;
                    }
                    base.Send(delWaitForConfirmation);

                    CEvCdbCalCfgUpldSegReq evCalCfgUpldSegReq = new CEvCdbCalCfgUpldSegReq
                    {
                        m_Handle = { m_UniqueId = this.m_RequestId, m_Channel = 0, m_PcrId = 0 },
                    };

                    #region Serialize/Transmit
                    IntPtr ptrData = evCalCfgUpldSegReq.Serialize();
                    DelegateTransmitRequesterType local_DelTransmitRequester;
                    lock (MApiManagerLock)
                    {
                        local_DelTransmitRequester = _mDelTransmitRequester;
                    }
                    if (local_DelTransmitRequester(Velledex.CdbServices.SerialCommInterfaces.EScClient.Application, evCalCfgUpldSegReq.m_Handle.m_UniqueId, ptrData, evCalCfgUpldSegReq.SizeOf(), true) != 0)
                    {
                        Log("CalCfgUpldSeg.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Detailed);
                        RemoveUniqueIdReference();
                        return EStatus.TransmitUnsuccessful;
                    }



                    #endregion

                    Block(Timeout);

                    return m_Status;

                }
                #endregion
            }
            /// <summary>
            /// CEvCdbCalCfgTermUpldReq
            /// </summary>
            public sealed class CalCfgTermUpld : SyncConfirmation, ICharacterization.ICalCfgTermUpld, ICdbApi
            {
                #region public fields and methods
                /// <summary>
                /// Sends a request that carries only the handle and waits up to Timeout, returning
                /// the confirmation status like the other requests.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (IsInitialized() == false)
                    {
                        Log("CalCfgTermUpld.Send(): Not Initialized");
                        return EStatus.ApiNotInitialized;
                    }

                    base.Send(delWaitForConfirmation);

                    CEvCdbCalCfgTermUpldReq evCalCfgTermUpldReq = new CEvCdbCalCfgTermUpldReq
                    {
                        m_Handle = { m_UniqueId = this.m_RequestId, m_Channel = 0, m_PcrId = 0 },
                    };


                    #region Serialize/Transmit
                    IntPtr ptrData = evCalCfgTermUpldReq.Serialize();
                    DelegateTransmitRequesterType local_DelTransmitRequester;
                    lock (MApiManagerLock)
                    {
                        local_DelTransmitRequester = _mDelTransmitRequester;
                    }
                    if (local_DelTransmitRequester(Velledex.CdbServices.SerialCommInterfaces.EScClient.Application, evCalCfgTermUpldReq.m_Handle.m_UniqueId, ptrData, evCalCfgTermUpldReq.SizeOf(), true) != 0)
                    {
                        Log("CalCfgTermUpld.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Detailed);
                        RemoveUniqueIdReference();
                        return EStatus.TransmitUnsuccessful;
                    }
                    #endregion

                    Block(Timeout);

                    return m_Status;

                }
                #endregion

            }
            #endregion
        }
    }
}
