/*
 * Takes one current reading from the board and, unless the board is in characterized or
 * calibration mode, corrects it with stored characterization polynomials and a temperature
 * reading. Send checks state and runs CurrentMeasurementWithSanityCheck either on the caller's
 * thread or on the thread pool. That method calls CurrentMeasurement once or twice.
 * CurrentMeasurement may set the ammeter potentiometer and sends requests through
 * SendCurrentRequest, which blocks until a ConfirmPositiveReceived overload stores the result in
 * _mCurrent. All of these share _mCurrent, _mMeasPt and the manager-wide
 * CdbApiManager._mCurrentAmmeterPotValue, and Callback publishes the result at the end.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Velledex.CdbServices.CdbHrdwInterfaces;
using static Velledex.CdbServices.CdbHrdwInterfaces.IHrdwCfg;
using static Velledex.CdbServices.CdbHrdwInterfaces.IDiagnostics;
using static Velledex.CdbServices.CdbHrdwInterfaces.ICharacterization.CDataEnumeration;
using EStatus = Velledex.CdbServices.CdbHrdwInterfaces.EStatus;
using Velledex.CdbServices.CdbHrdwInterfaces.HrdwInterfaces;
using Velledex.CdbServices.CdbHrdwInterfaces.HrdwComm;
using Velledex.CdbServices.SerialCommInterfaces;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class Diagnostics
        {
            public sealed partial class Current : SyncConfirmation, ICurrent
            {

                /// <summary>
                /// Handles the non-high-accuracy reply. The raw current is stored first, so on a
                /// failed status _mCurrent still holds the raw value that is logged here and later
                /// published by Callback.
                /// </summary>
                internal void ConfirmPositiveReceived(ref CEvCdbCurrentCnf evCurrentCnf)
                {
                    _mCurrent = evCurrentCnf.m_Current;

                    // Correction runs only for an Ok reply. Any other status leaves the raw value
                    // and goes unchanged to ConfirmReceived.
                    if (evCurrentCnf.m_Status == EStatus.Ok)
                    {
                        EPointId curCharMeasPoint;
                        // Maps the hardware measurement point to the characterization point whose
                        // polynomial corrects it.
                        switch (_mMeasPt)
                        {
                            case ECurrentMeasPt.Power: curCharMeasPoint = EPointId.Current_Power; break;
                            case ECurrentMeasPt.Hi: curCharMeasPoint = EPointId.Current_LoopSenseHi; break;
                            case ECurrentMeasPt.Lo: 
                                // Lo has two polynomials, chosen by the pot value currently
                                // recorded. The positive value selects LoopSenseLo and the
                                // negative value selects LoopSenseLoNeg. Any other value, such as
                                // the forced 0x80 set by the sanity check, falls back to
                                // LoopSenseLo.
                                if (CdbApiManager._mCurrentAmmeterPotValue == _mPositiveAmmeterPotValue) 
                                    curCharMeasPoint = EPointId.Current_LoopSenseLo;
                                else if (CdbApiManager._mCurrentAmmeterPotValue == _mNegativeAmmeterPotValue)
                                    curCharMeasPoint = EPointId.Current_LoopSenseLoNeg;
                                else
                                    curCharMeasPoint = EPointId.Current_LoopSenseLo;
                                break;
                            case ECurrentMeasPt.Batt: curCharMeasPoint = EPointId.Current_BattHi; break;
                            case ECurrentMeasPt.FiveVFixedSrc: curCharMeasPoint = EPointId.Current_5Src; break;
                            case ECurrentMeasPt.HighReference: curCharMeasPoint = EPointId.Current_RrefHigh; break;
                            // An unmapped point logs a warning and yields None, which skips all
                            // correction, so the raw current is kept.
                            default:
                                {
                                    string err = "Not a valid Measurement Point to characterize: " + _mMeasPt.ToString();
                                    Log(err, null, TraceEventType.Warning);
                                    curCharMeasPoint = EPointId.None;
                                }
                                break;
                        }

                        // In characterized or calibration mode the raw reading is returned without
                        // correction.
                        if (!IsCharacterizedMode && !IsCalibrationMode && curCharMeasPoint != EPointId.None)
                        {
                            float measurement = _mCurrent;
                            // The status is overwritten, so a failed correction makes the whole
                            // confirmation fail while _mCurrent keeps the raw value. The legacy
                            // temperature index is used for every point in this handler.
                            evCurrentCnf.m_Status = Characterization.GetAdjustedMeasurement(
                                curCharMeasPoint, ref measurement, EUnits.Microamps, _TempMeasManager.GetTemp((EAdcId)TempMeasManager.LegacyTempMeasIndex));

                            //Read the current polarity polynomial based on what measurement point is active
                            //We want to use this to determine the polarity of the common mode
                            EPointId currentPolarityPointId = EPointId.None;
                            // Only the two Lo points have a polarity polynomial; every other point
                            // takes the plain adjusted value below.
                            switch (curCharMeasPoint)
                            {
                                case EPointId.Current_LoopSenseLo: currentPolarityPointId = EPointId.Current_CmSrc_Polarity; break;
                                case EPointId.Current_LoopSenseLoNeg: currentPolarityPointId = EPointId.Current_CmSrcNeg_Polarity; break;
                                default: break;
                            }

                            if (currentPolarityPointId != EPointId.None)
                            {
                                // The polarity correction starts again from the raw current, not
                                // from the already adjusted measurement.
                                float commonModeCurrentPolarity = _mCurrent;
                                EStatus commonModePolarityStatus = Characterization.GetAdjustedMeasurement(
                                                currentPolarityPointId, ref commonModeCurrentPolarity, EUnits.Microamps, _TempMeasManager.GetTemp((EAdcId)TempMeasManager.LegacyTempMeasIndex));

                                // If no polarity polynomial is available, the result is the mean
                                // of the two values. For example, 10.0 and 10.4 give 10.2.
                                if (commonModePolarityStatus != EStatus.Ok)
                                {
                                    const string MessageSavedPolynomialsFound = "Unable to find High Common Mode Voltage characterization";
                                    Log(MessageSavedPolynomialsFound, null, TraceEventType.Information, EVerbosity.LowVerbosityHi);
                                    //If a polarity polynomial is unable to be found then we use the average of the two adjusted currents
                                    commonModeCurrentPolarity = (measurement + commonModeCurrentPolarity) / 2;
                                }

                                //If the status is OK then we want to set the common mode current to the value read from the common mode polarity point
                                //If the above if-block fails, then we want to just use the average from the above
                                if (evCurrentCnf.m_Status == EStatus.Ok)
                                {
                                    // Takes effect only when the primary correction succeeded.
                                    // Otherwise _mCurrent stays raw and the primary error status
                                    // is reported.
                                    _mCurrent = measurement = commonModeCurrentPolarity;
                                }
                            }
                            else if (evCurrentCnf.m_Status == EStatus.Ok)
                            {
                                // For points without a polarity polynomial, the primary adjusted
                                // value replaces the raw one.
                                _mCurrent = measurement;
                            }
                        }
                    }

                    // Passes the final status, possibly replaced by the correction result,
                    // together with the request id from the reply handle.
                    ConfirmReceived(evCurrentCnf.m_Status, evCurrentCnf.m_Handle.m_UniqueId);

                    string msg = "Current.m_Current: " + _mCurrent.ToString();
                    Log(msg, null, TraceEventType.Information, EVerbosity.LowVerbosityLo);
                }

                /// <summary>
                /// Handles the high-accuracy reply. It differs from the legacy handler in choosing
                /// a temperature sensor per point, in having no polarity polynomial and in optional
                /// IIR filtering.
                /// </summary>
                internal void ConfirmPositiveReceived(ref CEvCdbCurrentHighAccCnf evCurrentCnf)
                {
                    _mCurrent = evCurrentCnf.m_Current;

                    // ADC 0 is the default temperature source. Only Lo uses a separate sensor.
                    EAdcId tempMeasAdcId = 0;
                    if (evCurrentCnf.m_Status == EStatus.Ok)
                    {
                        EPointId curCharMeasPoint;
                        switch (_mMeasPt)
                        {
                            case ECurrentMeasPt.Hi: tempMeasAdcId = 0; curCharMeasPoint = EPointId.Current_HA_LoopSenseHi; break;
                            // Lo uses the temperature sensor at LoopSsenseLoMeasIndex, the same
                            // index CurrentMeasurement refreshes before sending.
                            case ECurrentMeasPt.Lo: tempMeasAdcId = (EAdcId)TempMeasManager.LoopSsenseLoMeasIndex; curCharMeasPoint = EPointId.Current_HA_LoopSenseLo; break; //<-- UUT path specific measurement
                            // HighReference has no high-accuracy polynomial of its own here and is
                            // corrected with the LoopSenseHi polynomial and ADC 0.
                            case ECurrentMeasPt.HighReference: tempMeasAdcId = 0; curCharMeasPoint = EPointId.Current_HA_LoopSenseHi; break; //Use Hi meas point for Temperature
                            default:
                                tempMeasAdcId = 0;
                                {
                                    string err = "Not a valid Measurement Point to characterize: " + _mMeasPt.ToString();
                                    Log(err, null, TraceEventType.Warning);
                                    curCharMeasPoint = EPointId.None;
                                }
                                break;
                        }

                        // The else branch below covers characterized mode, calibration mode and an
                        // unmapped point alike.
                        if (!IsCharacterizedMode && !IsCalibrationMode && curCharMeasPoint != EPointId.None)
                        {
                            float measurement = _mCurrent;
                            evCurrentCnf.m_Status = Characterization.GetAdjustedMeasurement(
                                curCharMeasPoint, ref measurement, EUnits.Microamps, _TempMeasManager.GetTemp(tempMeasAdcId));

                            // Filtering runs only after a successful correction. A failed
                            // correction leaves _mCurrent raw, unfiltered and paired with the
                            // error status.
                            if (evCurrentCnf.m_Status == EStatus.Ok)
                            {
                                _mCurrent = measurement;
                                if (_mIsIIRFilterEnabled)
                                {
                                    // The filter is fed the adjusted value, so its state carries
                                    // over between successive measurements.
                                    _mCurrent = _mFilterIIR.Sample(_mCurrent);
                                }
                            }
                        }
                        else
                        {
                            // The raw reading is used, and it is still filtered when the filter is
                            // enabled.
                            _mCurrent = evCurrentCnf.m_Current;
                            if (_mIsIIRFilterEnabled)
                            {
                                _mCurrent = _mFilterIIR.Sample(evCurrentCnf.m_Current);
                            }
                        }
                    }

                    // Passes the final status and the request id from the reply handle.
                    ConfirmReceived(evCurrentCnf.m_Status, evCurrentCnf.m_Handle.m_UniqueId);

                    string msg = "Current.m_Current: " + _mCurrent.ToString();
                    Log(msg, null, TraceEventType.Information, EVerbosity.LowVerbosityLo);
                }
                
                /// <summary>
                /// Builds the request for _mMeasPt, transmits it and waits. It returns an error
                /// only if transmission fails; otherwise it returns this.m_Status after
                /// Block(Timeout).
                /// </summary>
                private EStatus SendCurrentRequest()
                {
                    base.Send();

                    EvCdbReq curReq;
                    // Hi, Lo and HighReference use the high-accuracy request when the board
                    // supports it; otherwise they use the plain request.
                    switch (_mMeasPt)
                    {
                        case ECurrentMeasPt.Hi:
                        case ECurrentMeasPt.Lo:
                        case ECurrentMeasPt.HighReference:
                            if (CdbApiManager.IsHighAccMeasAndSrcSupported)
                            {
                                curReq = new CEvCdbCurrentHighAccReq()
                                {
                                    m_Handle = { m_UniqueId = m_RequestId, m_Channel = 0, m_PcrId = 0 },
                                    m_MeasPt = _mMeasPt
                                };

                                break;
                            }
                            else
                            {
                                curReq = new CEvCdbCurrentReq()
                                {
                                    m_Handle = { m_UniqueId = m_RequestId, m_Channel = 0, m_PcrId = 0 },
                                    m_MeasPt = _mMeasPt
                                };

                                break;
                            }
                        // Power and any other point always use the plain request.
                        case ECurrentMeasPt.Power:
                        default:
                            curReq = new CEvCdbCurrentReq()
                            {
                                m_Handle = { m_UniqueId = m_RequestId, m_Channel = 0, m_PcrId = 0 },
                                m_MeasPt = _mMeasPt
                            };

                            break;
                    }

                    string msg = "Current.m_MeasPt: " + _mMeasPt.ToString();
                    Log(msg, null, TraceEventType.Information, EVerbosity.LowVerbosityLo);

                    IntPtr ptrMsg = curReq.Serialize();
                    CdbApiManager.DelegateTransmitRequesterType transmitRequester;
                    // Only the delegate read is locked, so the transmission itself runs outside
                    // MApiManagerLock.
                    lock (CdbApiManager.MApiManagerLock)
                    {
                        transmitRequester = CdbApiManager._mDelTransmitRequester;
                    }
                    // Any return value other than Returns.Success counts as a failed transmission.
                    bool transmitSuccessful = transmitRequester(EScClient.CanEvent, curReq.m_Handle.m_UniqueId, ptrMsg, curReq.SizeOf(), true) == Returns.Success ? true : false;

                    if (!transmitSuccessful)
                    {
                        Log("Current.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.LowVerbosityLo);
                        // On failure the request id reference is removed and the method returns
                        // without blocking, so no reply is awaited.
                        RemoveUniqueIdReference();
                        return EStatus.ApiCommunicationError;
                    }

                    // Waits for up to Timeout. The value returned is then whatever this.m_Status
                    // holds.
                    Block(Timeout);

                    return this.m_Status;
                }

                /// <summary>
                /// The object parameter matches the thread-pool callback signature and is not used.
                /// Every path ends in Callback, which clears the in-progress flag.
                /// </summary>
                private void CurrentMeasurementWithSanityCheck(object instance)
                {
                    EStatus status;
                    bool bothPolarityPointsCharacterized = false;

                    // Pot range switching applies only to the Lo point outside characterized and
                    // calibration modes, and only when both polarity polynomials exist.
                    if (!IsCharacterizedMode && !IsCalibrationMode && _mMeasPt == ECurrentMeasPt.Lo &&
                        CdbApiManager.Characterization.IsMeasurementPointCharacterized(EPointId.Current_LoopSenseLo) &&
                        CdbApiManager.Characterization.IsMeasurementPointCharacterized(EPointId.Current_LoopSenseLoNeg))
                    {
                        bothPolarityPointsCharacterized = true;
                    }

                    status = CurrentMeasurement(bothPolarityPointsCharacterized);
                    if (status != EStatus.Ok)
                    {
                        Callback(status);
                        return;
                    }

                    if (bothPolarityPointsCharacterized)
                    {
                        bool potChangeRequired = false;
                        // The band exists only when the two change points differ by more than 0.1
                        // and the current lies strictly between them. For example, with points -5
                        // and 5, a reading of 0 keeps the current pot.
                        if (Math.Abs(_mPotentiometerChangePointForPositiveRange - _mPotentiometerChangePointForNegativeRange) > 0.1f &&
                            _mCurrent > _mPotentiometerChangePointForPositiveRange && _mCurrent < _mPotentiometerChangePointForNegativeRange)
                        {
                            //We are in between the change points, so don't change the pot value
                        }
                        else 
                        {
                            // Outside the band, with points -5 and 5, a reading of 6 needs the
                            // positive pot and -6 needs the negative pot. A change is flagged only
                            // if that pot is not already set.
                            if (_mCurrent >= _mPotentiometerChangePointForPositiveRange &&
                                CdbApiManager._mCurrentAmmeterPotValue != _mPositiveAmmeterPotValue) 
                                potChangeRequired = true;
                            else if (_mCurrent < _mPotentiometerChangePointForNegativeRange &&
                                CdbApiManager._mCurrentAmmeterPotValue != _mNegativeAmmeterPotValue) 
                                potChangeRequired = true;
                        }

                        if (potChangeRequired == true)
                        {
                            // 0x80 normally matches neither stored pot value, so
                            // CurrentMeasurement's default branch rewrites the pot to the positive
                            // value. Its post-reading check then switches to negative if needed.
                            // That rewrite happens only when high-accuracy support is off.
                            CdbApiManager._mCurrentAmmeterPotValue = 0x80; //This forces us to change the pot value and re-establish the correct value
                            status = CurrentMeasurement(true); //When we re-run CurrentMeasurement, it'll set the correct pot value internally and do the characterization
                            if (status != EStatus.Ok)
                            {
                                Callback(status);
                                return;
                            }
                        }
                    }

                    // The status here is always Ok, because every failing status returned earlier.
                    Callback(status);
                    return;
                }

                /// <summary>
                /// Does one measurement cycle: refresh temperature, set the default pot, send a
                /// request, then at most one pot switch and one re-send.
                /// </summary>
                private EStatus CurrentMeasurement(bool bothPolarityPointsCharacterized = false)
                {
                    //Unless already in the right mode/range, set some field refs before triggering off the actual measurement call.
                    if (!IsCharacterizedMode && !IsCalibrationMode)
                    {
                        if (_mMeasPt == ECurrentMeasPt.Lo || _mMeasPt == ECurrentMeasPt.HighReference || _mMeasPt == ECurrentMeasPt.Hi)
                        {
                            // Picks the same temperature sensor that the matching confirmation
                            // handler reads, so the reading used for correction is the one
                            // refreshed here.
                            EAdcId tempMeasAdcId = 0;
                            if (IsHighAccMeasAndSrcSupported)
                            {
                                tempMeasAdcId = (_mMeasPt == ECurrentMeasPt.Lo) ? (EAdcId)TempMeasManager.LoopSsenseLoMeasIndex : 0;
                            }
                            else
                            {
                                tempMeasAdcId = (EAdcId)TempMeasManager.LegacyTempMeasIndex;
                            }

                            // Update Temperature Measurement Reading
                            _TempMeasManager.UpdateTempIfOld(tempMeasAdcId);

                            //set extra pot
                            if(_mMeasPt == ECurrentMeasPt.Lo && !IsHighAccMeasAndSrcSupported)
                            {
                                //default to positive pot value if we're in the middle
                                if (bothPolarityPointsCharacterized && 
                                    CdbApiManager._mCurrentAmmeterPotValue != _mPositiveAmmeterPotValue && CdbApiManager._mCurrentAmmeterPotValue != _mNegativeAmmeterPotValue)
                                {
                                    // When the recorded pot value is neither range, the pot
                                    // defaults to the positive range before measuring.
                                    byte desiredPotValue = _mPositiveAmmeterPotValue;

                                    // Pot writes happen only in legacy mode. In high-accuracy mode
                                    // the pot stays untouched.
                                    ISetPot setPot = new HrdwCfg.SetPot(desiredPotValue, EPotentiometerId.Feature1Pot);
                                    EStatus potStatus = setPot.Send();
                                    if (potStatus != EStatus.Ok)
                                    {
                                        return potStatus;
                                    }
                                    // The shared pot value is recorded only after a successful
                                    // write. The legacy handler's Lo mapping reads it to choose
                                    // the polynomial.
                                    CdbApiManager._mCurrentAmmeterPotValue = desiredPotValue;

                                    // Give the smoke pot time to set up before taking a measurement
                                    Thread.Sleep(PotentiometerSetWait);
                                }
                            }
                        }
                    }

                    //Send the current request
                    EStatus currentRequestStatus = SendCurrentRequest();
                    // A failed first request ends the cycle with no retry.
                    if (currentRequestStatus != EStatus.Ok)
                    {
                        return currentRequestStatus;
                    }

                    //Check if we're suffering from the additional bias as we approach the pot change region, re-set the pot, and re-try
                    if (!IsCharacterizedMode && !IsCalibrationMode && _mMeasPt == ECurrentMeasPt.Lo && bothPolarityPointsCharacterized)
                    {
                        // After the first reading, a current on the wrong side of its change point
                        // means the range is wrong. Negative pot with current at or above the
                        // positive change point switches to positive, and the reverse switches to
                        // negative.
                        bool potChangeRequired = false;
                        //check NEGATIVE potentiometer thresholds, and switch to POSITIVE if above threshold
                        if (CdbApiManager._mCurrentAmmeterPotValue == _mNegativeAmmeterPotValue && _mCurrent >= _mPotentiometerChangePointForPositiveRange)
                        {
                            potChangeRequired = true;
                        }
                        //check POSITIVE potentiometer thresholds, and switch to NEGATIVE if below threshold
                        else if (CdbApiManager._mCurrentAmmeterPotValue == _mPositiveAmmeterPotValue && _mCurrent < _mPotentiometerChangePointForNegativeRange)
                        {
                            potChangeRequired = true;
                        }
                        if (potChangeRequired == true)
                        {
                            //If our high accuracy source is enabled, we don't want to change the potentiometer, just re-run the measurement
                            if (!IsHighAccMeasAndSrcSupported)
                            {
                                //switch pot value and re-do current reading
                                byte desiredPotValue = _mPositiveAmmeterPotValue;
                                // Flips to whichever range is not set: positive becomes negative,
                                // and negative becomes positive.
                                if (CdbApiManager._mCurrentAmmeterPotValue == _mPositiveAmmeterPotValue)
                                {
                                    desiredPotValue = _mNegativeAmmeterPotValue;
                                }

                                ISetPot setPot = new HrdwCfg.SetPot(desiredPotValue, EPotentiometerId.Feature1Pot);
                                EStatus potStatus = setPot.Send();
                                if (potStatus != EStatus.Ok)
                                {
                                    return potStatus;
                                }
                                // Updated before the re-send, so the second reply is corrected
                                // with the polynomial for the new range.
                                CdbApiManager._mCurrentAmmeterPotValue = desiredPotValue;

                                // Give the smoke pot time to set up before taking a measurement
                                Thread.Sleep(PotentiometerSetWait);
                            }

                            // Only one retry is made. Its reading stands even if it crosses a
                            // change point again.
                            currentRequestStatus = SendCurrentRequest();
                            if (currentRequestStatus != EStatus.Ok)
                            {
                                return currentRequestStatus;
                            }
                        }
                    }

                    return currentRequestStatus;
                }

                /// <summary>
                /// Ends every measurement. It clears the in-progress flag, publishes status and
                /// current on the public fields, then invokes the caller's delegate if one was
                /// given.
                /// </summary>
                private void Callback(EStatus status)
                {
                    _mCurrentMeasIsInProgress = false;
                    this.m_Status = status;
                    this.m_Current = _mCurrent;
                    if (_mCurrentConfirmation != null)
                        _mCurrentConfirmation.Invoke(status);
                }

                /// <summary>
                /// Starts a measurement. With no delegate it runs synchronously and returns the
                /// result status. With a delegate it queues the work and returns Ok at once, and
                /// the result arrives through the delegate.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    EStatus status = EStatus.Ok;

                    // An uninitialized object or a measurement already running is rejected before
                    // any shared field is touched.
                    if (!IsInitialized())
                    {
                        Log("Current.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.LowVerbosityHi);
                        status = EStatus.NotInitialized;
                    }
                    else if (_mCurrentMeasIsInProgress)
                    {
                        Log("Current.Send(): Current Measurement in progress", null, TraceEventType.Error, EVerbosity.LowVerbosityHi);
                        status = EStatus.CurrentMeasurementInProgress;
                    }
                    else
                    {
                        // The flag is set before any work begins, so a second Send during a
                        // measurement gets CurrentMeasurementInProgress.
                        _mCurrentMeasIsInProgress = true;
                        _mMeasPt = this.m_MeasPt;
                        // Seeds _mCurrent from the public field, so the value persists if no reply
                        // ever arrives.
                        _mCurrent = this.m_Current;
                        InitPotSettings();

                        if (delWaitForConfirmation == null)
                        {
                            _mCurrentConfirmation = null;
                            CurrentMeasurementWithSanityCheck(null);
                            // Callback has already copied the result into m_Status by this point.
                            status = this.m_Status;
                        }
                        else
                        {
                            _mCurrentConfirmation = delWaitForConfirmation;
                            // Queued work runs CurrentMeasurementWithSanityCheck on a pool thread.
                            // Its Callback clears the flag and invokes _mCurrentConfirmation.
                            System.Threading.ThreadPool.QueueUserWorkItem(CurrentMeasurementWithSanityCheck);
                        }

                        // In asynchronous mode status is Ok here, so the flag stays set until
                        // Callback. In synchronous mode it is cleared here, except when the result
                        // is CurrentMeasurementInProgress.
                        if (delWaitForConfirmation == null || status != EStatus.Ok)
                        {
                            //Release the measurement in progress, unless there is an error during Send.
                            if (status != EStatus.CurrentMeasurementInProgress)
                            {
                                _mCurrentMeasIsInProgress = false;
                            }
                        }
                    }

                    return status;
                }
            }
        }
    }
}
