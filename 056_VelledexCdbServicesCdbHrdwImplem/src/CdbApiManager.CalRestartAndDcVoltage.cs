/*
 * Sends calibration-configuration revert and calibration-restart requests, takes DC voltage
 * readings at selectable measurement points, and picks ammeter potentiometer settings from the
 * hardware revision. Each request follows the same path: check initialization, let the
 * SyncConfirmation base start the request, stamp a handle with m_RequestId on channel A,
 * serialize, hand the buffer to the transmit delegate copied under MApiManagerLock, then Block
 * until m_Status is set. DcVoltage adds a measurement worker that may first read common-mode
 * monitor currents through Current objects and then sends the voltage request. Its confirmation
 * handlers adjust and filter the reading before Callback publishes it. IsCharacterizedMode and
 * IsCalibrationMode decide whether those adjustments and the current correction are applied.
 */
using Velledex.CdbServices.SerialCommInterfaces;
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.Orthrus.Logger;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Velledex.CdbServices.CdbHrdwImplementation.CharacterizationData;
using CsvHelper.Configuration.Attributes;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class Characterization
        {
            /// <summary>
            /// Requests a revert of the calibration configuration and waits synchronously for the
            /// confirmation; the returned status is whatever m_Status holds once Block returns.
            /// </summary>
            public sealed class CalCfgRevert :SyncConfirmation, ICharacterization.ICalCfgRevert
            {
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    // Checked first, so an uninitialized manager returns ApiManagerNotInitialized
                    // before base.Send runs or anything is transmitted.
                    if (!IsInitialized())
                    {
                        Log("CalCfgRevert.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.Level1);
                        return EStatus.ApiManagerNotInitialized;
                    }

                    // base.Send runs before m_RequestId is read below, so the handle carries the
                    // id of this request.
                    base.Send(delWaitForConfirmation);
                    CEvCdbCalCfgRevertReq Request = new CEvCdbCalCfgRevertReq();
                    Request.m_Handle.m_UniqueId = m_RequestId;
                    Request.m_Handle.m_Channel = (byte)EChannelSel.ChannelA;
                    // Every request built in this file uses channel A and a PcrId of zero.
                    Request.m_Handle.m_PcrId = 0;
                    IntPtr RequestBuffer = Request.Serialize();
                    DelegateTransmitRequesterType transmitRequester;
                    // The delegate is copied under MApiManagerLock and called outside it, so the
                    // lock is not held while transmitting.
                    lock (MApiManagerLock)
                    {
                        transmitRequester = _mDelTransmitRequester;
                    }
                    UInt32 Result = transmitRequester(EScClient.ClientA, Request.m_Handle.m_UniqueId, RequestBuffer, Request.SizeOf(),
                        isRspExpected: true);
                    // On any result other than Ok, the unique-id reference is removed and Block is
                    // skipped, so the caller gets Tx_Rx_Error at once instead of waiting.
                    if (Result != (UInt32)EStatus.Ok)
                    {
                        Log("CalCfgRevert.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Level5);
                        RemoveUniqueIdReference();
                        return EStatus.Tx_Rx_Error;
                    }
                    // Waits with a fixed 60000 rather than the Timeout the other requests use;
                    // afterwards m_Status holds either the confirmed status or the timeout status.
                    Block(60000);
                    return m_Status;
                } 
            }
            
            /// <summary>
            /// Same request sequence as CalCfgRevert, built with a CEvCdbCalRestartReq and waiting
            /// with Timeout.
            /// </summary>
            public sealed class CalRestart : SyncConfirmation, ICharacterization.ICalRestart
            {
              
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("CalRestart.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.Level1);
                        return EStatus.ApiManagerNotInitialized;
                    }

                    base.Send(delWaitForConfirmation);
                    CEvCdbCalRestartReq Request = new CEvCdbCalRestartReq();
                    Request.m_Handle.m_UniqueId = m_RequestId;
                    Request.m_Handle.m_Channel = (byte)EChannelSel.ChannelA;
                    Request.m_Handle.m_PcrId = 0;
                    IntPtr RequestBuffer = Request.Serialize();
                    DelegateTransmitRequesterType transmitRequester;
                    lock (MApiManagerLock)
                    {
                        transmitRequester = _mDelTransmitRequester;
                    }
                    UInt32 Result = transmitRequester(EScClient.ClientA, Request.m_Handle.m_UniqueId, RequestBuffer, Request.SizeOf(),
                        isRspExpected: true);
                    if (Result != (UInt32)EStatus.Ok)
                    {
                        Log("CalRestart.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Level5);
                        RemoveUniqueIdReference();
                        return EStatus.Tx_Rx_Error;
                    }
                    Block(Timeout);
                    return m_Status;
                }
            }
        }

        /// <summary>
        /// Plain holder pairing a report, a data object and a user buffer; all three start null.
        /// </summary>
        public class CRetrievedCharacterizedData
        {
            public CReport m_Report = null;
            public object m_DataObject = default;
            public CUser.CUserBuffer m_User = null;
        }
       

        public sealed partial class Diagnostics
        {
            internal static EDacState _DacState;

            public Diagnostics()
            {
            }

            // IDiagnostics DC Voltage interface
            public sealed class DcVoltage : SyncConfirmation, IDiagnostics.IDcVoltage
            {
                // This classifies the "delta" by which data is accepted by the filter.
                // We conservatively expect changes to be less than 50mv/ADC-read,
                // while accepting changes by 10mv/ADC-read at a faster rate.
                // Adjust these if the filter is sluggish or does not filter out ground bounce enough.
                // 50mv is the largest amount of ground bounce we are willing to accept.
                private const float _defaultAbruptThreshold = 0.05f;
                // 10mv is the amount of change we are willing to accept for things that don't bounce with ground noise
                private const float _defaultFastThreshold = 0.01f;
                // 0 is a no-op that does not skip any measurements on startup of us ADC reads.
                private const int _defaultNumMeasToSkipPriorToFiltering = 0;

                private static readonly int TempMeasTargetRate_Sec = 5;

                /// <summary>
                /// m_MeasPt and m_Voltage are the public input and output: Send copies them into
                /// _mMeasPt and _mVoltage, and Callback writes the result back to m_Voltage.
                /// </summary>
                public IDiagnostics.EVoltMeasPt m_MeasPt { get; set; }
                public float m_Voltage { get; set; }

                /// <summary>
                /// _mVoltageMeasIsInProgress makes a second Send fail until Callback clears it;
                /// _mVoltageConfirmation holds the caller's delegate on the queued path and is null
                /// on the synchronous one.
                /// </summary>
                private bool _mVoltageMeasIsInProgress = false;
                private DelegateWaitForConfirmation _mVoltageConfirmation = null;

                private IDiagnostics.EVoltMeasPt _mMeasPt = IDiagnostics.EVoltMeasPt.NoSel;
                private float _mVoltage = 0;
                private FilterIIR _mFilterIIR = null;
                /// <summary>
                /// Temperature source for the high-accuracy reading, obtained with a target rate of
                /// TempMeasTargetRate_Sec (5).
                /// </summary>
                private TempMeasManager _TempMeasManager = TempMeasManager.InvokeSingleInstance(TempMeasTargetRate_Sec);

                public DcVoltage()
                {
                    m_MeasPt = IDiagnostics.EVoltMeasPt.NoSel;
                    m_Voltage = 0;
                    _mFilterIIR = new FilterIIR();
                }
                /// <summary>
                /// Unlike the parameterless constructor, this one leaves m_Voltage at its default
                /// 0; both create the filter without setting thresholds, which is left to
                /// ResetFilterIIR.
                /// </summary>
                public DcVoltage(IDiagnostics.EVoltMeasPt measPt)
                {
                    m_MeasPt = measPt;
                    _mFilterIIR = new FilterIIR();
                }

                public void ResetFilterIIR(float AbruptThreshold, float FastThreshold, int NumMeasToSkipPriorToFiltering)
                {
                    _mFilterIIR.Reset(AbruptThreshold, FastThreshold, NumMeasToSkipPriorToFiltering);
                }

                /// <summary>
                /// Resets with an abrupt threshold of 0.05, a fast threshold of 0.01 and no skipped
                /// measurements.
                /// </summary>
                public void ResetFilterIIR()
                {
                    _mFilterIIR.Reset(_defaultAbruptThreshold, _defaultFastThreshold, _defaultNumMeasToSkipPriorToFiltering);
                }

                /// <summary>
                /// Handles a standard DC voltage confirmation; the switch below reads the public
                /// m_MeasPt at the moment the confirmation arrives.
                /// </summary>
                internal void ConfirmPositiveReceived(ref CEvCdbDcVoltageCnf evDcVoltageCnf)
                {
                    // The raw reading is stored even when the status is not Ok, so it is still
                    // what Callback later publishes.
                    _mVoltage = evDcVoltageCnf.m_Voltage;
					
                    if (evDcVoltageCnf.m_Status == EStatus.Ok)
                    {
                        ICharacterization.CDataEnumeration.EPointId pointId;
                        switch (m_MeasPt)
                        {
                            // ANALOG+ (AN4 on cDB ADC2)
                            case IDiagnostics.EVoltMeasPt.AnalogPos:
                                pointId = ICharacterization.CDataEnumeration.EPointId.Adc2Ch9;
                                break;
                            // IDD-MEASURE (PT100_4+)
                            case IDiagnostics.EVoltMeasPt.IDdMeasure:
                                pointId = ICharacterization.CDataEnumeration.EPointId.Adc2Ch0;
                                break;
                            // PT-100 (AN3- on cDB ADC1)
                            case IDiagnostics.EVoltMeasPt.Pt100:
                                pointId = ICharacterization.CDataEnumeration.EPointId.Adc2Ch11;
                                break;
                            // ANALOG- (AN1- on cDB ADC1)
                            case IDiagnostics.EVoltMeasPt.AnalogNeg:
                                pointId = ICharacterization.CDataEnumeration.EPointId.Adc2Ch12;
                                break;
                            // VDD (AN3+ on cDB ADC2)
                            case IDiagnostics.EVoltMeasPt.VddMeasure:
                                pointId = ICharacterization.CDataEnumeration.EPointId.Adc2Ch8;
                                break;
                            // IDD-HART (PWR_I) (AN7 on CPU on cDB ADC2)
                            case IDiagnostics.EVoltMeasPt.IDdHart:
                                pointId = ICharacterization.CDataEnumeration.EPointId.Adc2Ch3;
                                break;
                            // No match? Indicator of error.
                            default:
                                string unknownMeaPtWarning = "Not a valid Measurement Point to characterize: " + m_MeasPt.ToString();
                                Log(unknownMeaPtWarning, null, TraceEventType.Warning, EVerbosity.Level1);
                                pointId = ICharacterization.CDataEnumeration.EPointId.Invalid;
                                break;
                        }

                        // Adjustment runs only outside characterized and calibration modes and for
                        // a mapped point; if GetAdjustedMeasurement fails, its status replaces the
                        // confirmation status, and the raw reading is kept because tempVoltage is
                        // copied back only on Ok.
                        if (!IsCharacterizedMode && !IsCalibrationMode && pointId != ICharacterization.CDataEnumeration.EPointId.Invalid)
                        {
                            float tempVoltage = _mVoltage;
                            evDcVoltageCnf.m_Status = Characterization.GetAdjustedMeasurement(pointId, ref tempVoltage, ICharacterization.CDataEnumeration.EUnits.Volt);
                            if (evDcVoltageCnf.m_Status == EStatus.Ok)
                            {
                                _mVoltage = tempVoltage;
                            }
                        }
                    }
                    // The confirmation is passed on as its base type with the possibly changed
                    // status, so after an adjustment failure ConfirmReceived gets that failure
                    // rather than the device's Ok.
                    CEvCdbCnf evCdbCnf = evDcVoltageCnf;
                    ConfirmReceived(evCdbCnf.m_Status, evDcVoltageCnf.m_Handle.m_UniqueId);

                    string strTemp = "DcVoltage.m_Voltage: " + _mVoltage.ToString();
                    Log(strTemp, null, TraceEventType.Information, EVerbosity.Level5);
                }

                /// <summary>
                /// High-accuracy counterpart: only AnalogPosHighCommonMode maps to a point, the
                /// adjustment also takes the SafetyAdc temperature, and Ok readings pass through
                /// the IIR filter unless the adjustment itself fails.
                /// </summary>
                internal void ConfirmPositiveReceived(ref CEvCdbDcVoltageHighAccCnf evDcVoltageCnf)
                {
                    _mVoltage = evDcVoltageCnf.m_Voltage;

                    if (evDcVoltageCnf.m_Status == EStatus.Ok)
                    {
                        ICharacterization.CDataEnumeration.EPointId pointId;
                        switch (m_MeasPt)
                        {
                            // ANALOG+ (AN4 on cDB ADC2)
                            case IDiagnostics.EVoltMeasPt.AnalogPosHighCommonMode:
                                pointId = ICharacterization.CDataEnumeration.EPointId.Adc3Vdd24VAn4;
                                break;
                            // No match? Indicator of error.
                            default:
                                string unknownMeaPtWarning = "Not a valid Measurement Point to characterize: " + m_MeasPt.ToString();
                                Log(unknownMeaPtWarning, null, TraceEventType.Warning, EVerbosity.Level1);
                                pointId = ICharacterization.CDataEnumeration.EPointId.Invalid;
                                break;
                        }

                        if (!IsCharacterizedMode && !IsCalibrationMode && pointId != ICharacterization.CDataEnumeration.EPointId.Invalid)
                        {
                            float tempVoltage = _mVoltage;
                            evDcVoltageCnf.m_Status = Characterization.GetAdjustedMeasurement(pointId, ref tempVoltage, ICharacterization.CDataEnumeration.EUnits.Volt, _TempMeasManager.GetTemp(IDiagnostics.EAdcId.SafetyAdc));
                            if (evDcVoltageCnf.m_Status == EStatus.Ok)
                            {
                                _mVoltage = tempVoltage;
                                // Filtering comes after adjustment, so the filter sees adjusted
                                // volts; when the adjustment fails, the stored value stays raw and
                                // unfiltered and the filter is not sampled.
                                _mVoltage = _mFilterIIR.Sample(_mVoltage);
                            }
                        }
                        else
                        {
                            // In characterized or calibration mode, or for an unmapped point, the
                            // raw reading is filtered without adjustment.
                            _mVoltage = _mFilterIIR.Sample(evDcVoltageCnf.m_Voltage);
                        }
                    }
                    CEvCdbCnf evCdbCnf = evDcVoltageCnf;
                    ConfirmReceived(evCdbCnf.m_Status, evDcVoltageCnf.m_Handle.m_UniqueId);

                    string strTemp = "DcVoltage.m_Voltage: " + _mVoltage.ToString();
                    Log(strTemp, null, TraceEventType.Information, EVerbosity.Level5);
                }

                /// <summary>
                /// Transmits one voltage request for _mMeasPt and blocks until it is confirmed or
                /// times out; VoltageMeasurement calls it after any current readings.
                /// </summary>
                private EStatus SendVoltageRequest()
                {
                    base.Send(null);

                    CEvCdbDcVoltageReq vCdbEventRequest;
                    // The high-accuracy request is chosen only for AnalogPosHighCommonMode when
                    // IsHighAccVoltageMeasSupported is set; it is held in the base request
                    // variable, so the same handle and measurement-point fields are filled for
                    // either type.
                    if ((_mMeasPt == IDiagnostics.EVoltMeasPt.AnalogPosHighCommonMode) && IsHighAccVoltageMeasSupported)
                    {
                        vCdbEventRequest = new CEvCdbDcVoltageHighAccReq();
                    }
                    else
                    {
                        vCdbEventRequest = new CEvCdbDcVoltageReq();
                    }
                    vCdbEventRequest.m_Handle.m_UniqueId = m_RequestId;
                    vCdbEventRequest.m_Handle.m_Channel = (byte)EChannelSel.ChannelA;
                    vCdbEventRequest.m_Handle.m_PcrId = 0;
                    vCdbEventRequest.m_MeasPt = _mMeasPt;

                    String strTemp = "DcVoltage.m_MeasPt: " + _mMeasPt.ToString();
                    Log(strTemp, null, TraceEventType.Information, EVerbosity.Level5);

                    IntPtr RequestBuffer = vCdbEventRequest.Serialize();

                    DelegateTransmitRequesterType transmitRequester;
                    lock (MApiManagerLock)
                    {
                        transmitRequester = _mDelTransmitRequester;
                    }
                    UInt32 Result = transmitRequester(EScClient.ClientA, vCdbEventRequest.m_Handle.m_UniqueId, RequestBuffer, vCdbEventRequest.SizeOf(),
                        isRspExpected: true);

                    if (Result != (UInt32)EStatus.Ok)
                    {
                        Log("DcVoltage.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Level5);
                        RemoveUniqueIdReference();
                        return EStatus.Tx_Rx_Error;
                    }

                    Block(Timeout); // Wait till Confirmation interrupt occurs, or Timer Cb makes it as (Status = Timeout).

                    // Status is either confirmation is received status OR Status = Timeout from timer.
                    return m_Status;
                }
                /// <summary>
                /// Worker for one measurement, run inline or on the thread pool, whose object
                /// parameter fits the pool callback; each exit, early or final, goes through
                /// Callback, which clears the in-progress flag and reports the status.
                /// </summary>
                private void VoltageMeasurement(object instance)
                {
                    EStatus Status;

                    float commMonCurrentA = 0;
                    float commMonCurrentB = 0;

                    // Mode and hardware selection are copied once, so the current requests and the
                    // later correction use the same values.
                    IHrdwCfg.EMode mode = _mCurrentMode;
                    IHrdwCfg.EHrdwSel hrdwSelCopy = _mCurrentHrdwSel;

                    // Before a high-accuracy reading outside characterized and calibration modes,
                    // the SafetyAdc temperature is refreshed if old, so the confirmation handler
                    // adjusts with a recent value.
                    if(!IsCharacterizedMode && !IsCalibrationMode)
                    {
                        if ((_mMeasPt == IDiagnostics.EVoltMeasPt.AnalogPosHighCommonMode) && IsHighAccVoltageMeasSupported)
                        {
                            _TempMeasManager.UpdateTempIfOld(IDiagnostics.EAdcId.SafetyAdc);
                        }
                    }

                    if(!IsCharacterizedMode && !IsCalibrationMode)
                    {
                        if (_mMeasPt == IDiagnostics.EVoltMeasPt.AnalogPos)
                        {
                            // Each current request increments blockingCount before sending and
                            // gets its ConfirmationReceived as the confirmation delegate;
                            // BlockExecutionAndGetStatus is then called once with Timeout to wait
                            // and collect a single status.
                            BlockingCount blockingCount = new BlockingCount();

                            Diagnostics.Current currentMeasurementA = new Diagnostics.Current(IDiagnostics.ECurrentMeasPt.AmmeterCommonModeMonitorA);
                            Diagnostics.Current currentMeasurementB = new Diagnostics.Current(IDiagnostics.ECurrentMeasPt.AmmeterCommonModeMonitorB);

                            // useCmm records whether any current was requested; when none was, the
                            // wait is skipped and both currents stay 0, so the later correction
                            // adds nothing.
                            bool useCmm = false;
                            if (mode == IHrdwCfg.EMode.PassThru)
                            {
                                blockingCount.Increment();
                                Status = currentMeasurementA.Send(blockingCount.ConfirmationReceived);
                                if (Status != EStatus.Ok)
                                {
                                    Callback(Status);
                                    return;
                                }

                                useCmm = true;
                            }

                            // Monitor B is read in any mode, but only when both boards are present
                            // and Analog1 is in the selection; monitor A is read only in PassThru.
                            if (IsBothCdbBoardsPresent && (hrdwSelCopy & IHrdwCfg.EHrdwSel.Analog1) == IHrdwCfg.EHrdwSel.Analog1)
                            {
                                blockingCount.Increment();
                                Status = currentMeasurementB.Send(blockingCount.ConfirmationReceived);
                                if (Status != EStatus.Ok)
                                {
                                    Callback(Status);
                                    return;
                                }

                                useCmm = true;
                            }

                            if (useCmm)
                            {
                                Status = blockingCount.BlockExecutionAndGetStatus(Timeout);

                                if (Status != EStatus.Ok)
                                {
                                    Callback(Status);
                                    return;
                                }

                                // A Current whose request was never sent keeps m_Current at its
                                // default 0, so only the measured monitors contribute.
                                commMonCurrentA = currentMeasurementA.m_Current;
                                commMonCurrentB = currentMeasurementB.m_Current;
                            }
                        }
                    }

                    // The voltage request comes after the current readings, and a failure here
                    // ends the measurement before any correction.
                    Status = SendVoltageRequest();
                    if (Status != EStatus.Ok)
                    {
                        Callback(Status);
                        return;
                    }

                    //Voltage accounting logic
                    if(!IsCharacterizedMode && !IsCalibrationMode)
                    {
                        // Corrects the ANALOG+ reading already set by the confirmation handler by
                        // adding diff divided by 1000. Example in PassThru with both boards and
                        // Analog1 selected, A = 0.002 and B = 0.004: diff = 0.012 − 0.046 =
                        // −0.034, which adds −0.000034. With one board in PassThru, A = 0.002
                        // gives 0.035 and adds 0.000035. MasterWithHart with one board, or any
                        // other mode, adds nothing.
                        if (_mMeasPt == IDiagnostics.EVoltMeasPt.AnalogPos)
                        {
                            float diff = 0;
                            if (IsBothCdbBoardsPresent && (hrdwSelCopy & IHrdwCfg.EHrdwSel.Analog1) == IHrdwCfg.EHrdwSel.Analog1)
                            {
                                switch (mode)
                                {
                                    case IHrdwCfg.EMode.MasterWithHart:
                                        diff += -(commMonCurrentB * 11.5f);
                                        break;
                                    case IHrdwCfg.EMode.PassThru:
                                        diff += (commMonCurrentA * 6.0f) - (commMonCurrentB * 11.5f);
                                        break;
                                }
                            }
                            else
                            {
                                switch (mode)
                                {
                                    case IHrdwCfg.EMode.MasterWithHart:
                                        break;
                                    case IHrdwCfg.EMode.PassThru:
                                        diff += commMonCurrentA * 17.5f;
                                        break;
                                }
                            }

                            _mVoltage += (diff / 1000);
                        }
                    }

                    Callback(Status);
                }

                /// <summary>
                /// Publishes the result: clears the in-progress flag, copies the status and voltage
                /// to m_Status and m_Voltage, then calls the caller's delegate, if any, with the
                /// same status.
                /// </summary>
                private void Callback(EStatus status)
                {
                    _mVoltageMeasIsInProgress = false;

                    m_Status = status;
                    m_Voltage = _mVoltage;

                    if (_mVoltageConfirmation != null)
                    {
                        _mVoltageConfirmation(status);
                    }
                }

                /// <summary>
                /// With no delegate, VoltageMeasurement runs on the calling thread and its final
                /// status is returned; with a delegate, the work is queued to the thread pool, Ok
                /// is returned at once, and the delegate later receives the final status.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    EStatus status = EStatus.Ok;
                    if (!IsInitialized())
                    {
                        Log("DcVoltage.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.Level1);
                        status = EStatus.ApiManagerNotInitialized;
                    }
                    else if (_mVoltageMeasIsInProgress)
                    {
                        Log("Current.Send(): Voltage Measurement in progress", null, TraceEventType.Error, EVerbosity.Level1);
                        status = EStatus.DiagOperationInProgress;
                    }
                    else
                    {
                        _mVoltageMeasIsInProgress = true;

                        // The public inputs are copied so the request uses the point selected at
                        // Send time; _mVoltage starts from the previous m_Voltage, which is what
                        // gets published if no confirmation sets a new reading.
                        _mMeasPt = m_MeasPt;
                        _mVoltage = m_Voltage;

                        if (delWaitForConfirmation == null)
                        {
                            _mVoltageConfirmation = null;

                            VoltageMeasurement(null);
                            status = m_Status;
                        }
                        else
                        {
                            _mVoltageConfirmation = delWaitForConfirmation;
                            ThreadPool.QueueUserWorkItem(VoltageMeasurement);
                        }

                        // On the queued path status is still Ok here, so this branch only runs
                        // after a synchronous run; for a queued run the flag stays set until
                        // Callback clears it.
                        if ((delWaitForConfirmation == null) || (status != EStatus.Ok))
                        {
                            if (status != EStatus.DiagOperationInProgress)
                            {
                                _mVoltageMeasIsInProgress = false;
                            }
                        }
                    }

                    return status;
                }
            }
            
            // IDiagnostics Current interface
            public sealed partial class Current : SyncConfirmation, IDiagnostics.ICurrent
            {
                public const int PotentiometerSetWait = 1000;
                
                /// <summary>
                /// Two sets of ammeter potentiometer values and change points, non-overlapped and
                /// overlapped; InitPotSettings copies one set into the instance fields according to
                /// the hardware revision.
                /// </summary>
                public const byte PositiveAmmeterPotValueForNonOverlapped = 0x00;
                public const byte NegativeAmmeterPotValueForNonOverlapped = 0xFF;
                public const float PotentiometerChangePointForPositiveRangeNonOverlapped = -0.9f;
                public const float PotentiometerChangePointForNegativeRangeNonOverlapped = 0.9f;

                /// <summary>
                /// Revision 3.1.7 is the first that InitPotSettings treats as overlapped when the
                /// major version is 3.
                /// </summary>
                public const byte AllowedHwMajorRevPotForOverlapped = 0x03;
                public const byte AllowedHwMinorRevPotForOverlapped = 0x01;
                public const byte AllowedHwBuildNumPotForOverlapped = 0x07;

                public const byte PositiveAmmeterPotValueForOverlapped = 0x0F;
                public const byte NegativeAmmeterPotValueForOverlapped = 0xF0;
                public const float PotentiometerChangePointForPositiveRangeOverlapped = -0.4f;
                public const float PotentiometerChangePointForNegativeRangeOverlapped = -0.4f;
                private const float AmmeterHighCommonModeVoltagePointStart = 16;

                // This classifies the "delta" by which data is accepted by the filter.
                // We conservatively expect changes to be less than 5mA/ADC-read,
                // while accepting changes by 1mA/ADC-read at a faster rate.
                // Adjust these if the filter is sluggish or does not filter out ground bounce enough.
                // 5mA is quite a large amount of current
                private const float _defaultAbruptThreshold = 0.005f;
                // 1mA is some noise in our readhing that we will filter out.
                private const float _defaultFastThreshold = 0.001f;
                /// <summary>
                /// Unlike DcVoltage's default, this default reset skips the first 5 measurements
                /// before filtering.
                /// </summary>
                private const int _defaultNumMeasToSkipPriorToFiltering = 5;

                private FilterIIR _mFilterIIR;
                /// <summary>
                /// Set from the constructor argument, which defaults to true.
                /// </summary>
                private bool _mIsIIRFilterEnabled;

                private static readonly int TempMeasTargetRate_Sec = 5;
                private TempMeasManager _TempMeasManager = TempMeasManager.InvokeSingleInstance(TempMeasTargetRate_Sec);

                public IDiagnostics.ECurrentMeasPt m_MeasPt { get; set; }
                public float m_Current { get; set; }

                private bool _mCurrentMeasIsInProgress = false;
                private DelegateWaitForConfirmation _mCurrentConfirmation = null;

                /// <summary>
                /// These start with the non-overlapped values and keep them until InitPotSettings
                /// runs.
                /// </summary>
                private byte _mPositiveAmmeterPotValue = PositiveAmmeterPotValueForNonOverlapped;
                private byte _mNegativeAmmeterPotValue = NegativeAmmeterPotValueForNonOverlapped;
                private float _mPotentiometerChangePointForPositiveRange = PotentiometerChangePointForPositiveRangeNonOverlapped;
                private float _mPotentiometerChangePointForNegativeRange = PotentiometerChangePointForNegativeRangeNonOverlapped;

                private IDiagnostics.ECurrentMeasPt _mMeasPt = IDiagnostics.ECurrentMeasPt.NoSel;
                private float _mCurrent = 0;
                public Current(bool IsIIRFilterEnabled = true)
                {
                    _mMeasPt = IDiagnostics.ECurrentMeasPt.NoSel;
                    _mCurrent = 0;
                    m_MeasPt = IDiagnostics.ECurrentMeasPt.NoSel;
                    m_Current = 0;
                    _mIsIIRFilterEnabled = IsIIRFilterEnabled;
                    _mFilterIIR = new FilterIIR();
                }

                /// <summary>
                /// Leaves _mMeasPt, _mCurrent and m_Current at their defaults of NoSel and 0;
                /// DcVoltage's AnalogPos correction relies on m_Current staying 0 when no request
                /// is sent.
                /// </summary>
                public Current(IDiagnostics.ECurrentMeasPt measPt, bool IsIIRFilterEnabled = true)
                {
                    m_MeasPt = measPt;
                    _mIsIIRFilterEnabled = IsIIRFilterEnabled;
                    _mFilterIIR = new FilterIIR();
                }

                public void ResetFilterIIR(float AbruptThreshold, float FastThreshold, int NumMeasToSkipPriorToFiltering)
                {
                    _mFilterIIR.Reset(AbruptThreshold, FastThreshold, NumMeasToSkipPriorToFiltering);
                }

                public void ResetFilterIIR()
                {
                    _mFilterIIR.Reset(_defaultAbruptThreshold, _defaultFastThreshold, _defaultNumMeasToSkipPriorToFiltering);
                }

                /// <summary>
                /// Chooses overlapped or non-overlapped potentiometer values from the stored
                /// hardware revision. Major version 0, or major version 3 and above when
                /// IsOrthrusCdb is false, goes through the revision test; anything else gets the
                /// non-overlapped values.
                /// </summary>
                private void InitPotSettings()
                {
                    byte hwMajorVersion = _mHardwareMajorVersion;
                    byte hwMinorVersion = _mHardwareMinorVersion;
                    byte hwBuildNumber = _mHardwareBuildNumber;

                    // Traced: 3.1.7, 3.2.0 and 4.0.0 are overlapped; 3.1.6 and 3.0.9 are not;
                    // 0.0.0 is overlapped but 0.1.0 is not, since major 0 passes this test but
                    // only all-zero matches inside it; 2.x.x, or any board with IsOrthrusCdb set,
                    // takes the else branch.
                    if ((hwMajorVersion == 0) || ((hwMajorVersion >= 3) && !IsOrthrusCdb))
                    {
                        bool isOverlappedCdb = false;
                        if (hwMajorVersion > 3)
                        {
                            isOverlappedCdb = true;
                        }
                        else if (hwMajorVersion == 3 && hwMinorVersion > 1)
                        {
                            isOverlappedCdb = true;
                        }
                        else if (hwMajorVersion == 3 && hwMinorVersion == 1 && hwBuildNumber >= 7)
                        {
                            isOverlappedCdb = true;
                        }
                        else if (hwMajorVersion == 0 && hwMinorVersion == 0 && hwBuildNumber == 0)
                        {
                            isOverlappedCdb = true;
                        }

                        // Both pot bytes and both change points switch together on one flag, so
                        // the fields never mix the overlapped and non-overlapped sets.
                        _mPositiveAmmeterPotValue = isOverlappedCdb ? PositiveAmmeterPotValueForOverlapped : PositiveAmmeterPotValueForNonOverlapped;
                        _mNegativeAmmeterPotValue = isOverlappedCdb ? NegativeAmmeterPotValueForOverlapped : NegativeAmmeterPotValueForNonOverlapped;

                        _mPotentiometerChangePointForPositiveRange = isOverlappedCdb ? PotentiometerChangePointForPositiveRangeOverlapped :
                            PotentiometerChangePointForPositiveRangeNonOverlapped;
                        _mPotentiometerChangePointForNegativeRange = isOverlappedCdb ? PotentiometerChangePointForNegativeRangeOverlapped :
                            PotentiometerChangePointForNegativeRangeNonOverlapped;
                    }
                    else
                    {
                        _mPositiveAmmeterPotValue = PositiveAmmeterPotValueForNonOverlapped;
                        _mNegativeAmmeterPotValue = NegativeAmmeterPotValueForNonOverlapped;

                        _mPotentiometerChangePointForPositiveRange = PotentiometerChangePointForPositiveRangeNonOverlapped;
                        _mPotentiometerChangePointForNegativeRange = PotentiometerChangePointForNegativeRangeNonOverlapped;
                    }
                }
            }
        }
    }
}
