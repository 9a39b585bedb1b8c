/*
 * Sends diagnostic requests to the CDB2 card and runs the DAC setpoint control loop. Each Send
 * follows the same path: check initialization, call base.Send, build a request event whose handle
 * carries m_RequestId on the APPL channel, serialize it, and read the transmit delegate under
 * MApiManagerLock. It then transmits to the CDB2 client and blocks up to Timeout, returning
 * m_Status. StartDacOutput and StopDacOutput coordinate through the shared _DacState: the stop
 * request marks it PID_DISABLE_PENDING, and the start-side feedback callback acknowledges by
 * setting PID_DISABLED, which ends the loop. DetectFfOnHart also copies the detection flag and
 * power amplitude samples out of its confirmation.
 */
using System;
using System.Threading;
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.SerialCommInterfaces;
using System.Diagnostics;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class Diagnostics
        {
            public sealed partial class StartDacOutput : SyncConfirmation, IDiagnostics.IStartDacOutput
            {
                /// <summary>
                /// Completion handler for each DAC feedback current measurement, and the step of
                /// the control loop. On a failed status it does nothing, so no further measurement
                /// is requested and the loop stops. While the output is in transition, PID
                /// correction is held off until two consecutive feedback readings differ by less
                /// than _DacOutputStabilityThreshold. For example, with a threshold of 0.05,
                /// readings of 4.30 then 4.32 differ by 0.02 and end the transition.
                /// </summary>
                private void AdjDacSetpointCallback(EStatus status)
                {
                    if (status == EStatus.SUCCESS)
                    {
                        if (_IsOutputInTransition)
                        {
                            // NaN marks that no earlier reading exists, so the first sample after
                            // a transition only records a baseline and cannot end the transition.
                            if (float.IsNaN(m_LastFeedbackMeas))
                            {
                                m_LastFeedbackMeas = _HartTermCurrentDacFeedbackMeas.m_Current;
                            }
                            else
                            {
                                if (Math.Abs(
                                        _HartTermCurrentDacFeedbackMeas.m_Current - m_LastFeedbackMeas) <
                                    _DacOutputStabilityThreshold)
                                {
                                    // Stability is judged only between successive samples, not
                                    // against the configured setpoint.
                                    _IsOutputInTransition = false;
                                }

                                // The last reading is updated whether or not the output settled,
                                // so each comparison uses the immediately previous sample.
                                m_LastFeedbackMeas = _HartTermCurrentDacFeedbackMeas.m_Current;
                            }
                        }

                        // Placed after the transition check so that the sample which ends the
                        // transition already feeds the PID.
                        if (!_IsOutputInTransition)
                        {
                            // The PID takes the configured target and the measured feedback
                            // current, and its output replaces _Setpoint for the next cycle.
                            _Setpoint = _PID.Sample(_SetpointCfgd, _HartTermCurrentDacFeedbackMeas.m_Current);
                        }

                        if (_DacState == EDacState.PID_ENABLED)
                        {
                            // Each cycle calls _Send with no confirmation delegate, then requests
                            // a new feedback measurement with this method as its callback, so the
                            // loop runs one measurement per cycle for as long as the state stays
                            // PID_ENABLED.
                            _Send(null);
                            status = ((ICdbApi) _HartTermCurrentDacFeedbackMeas).Send(AdjDacSetpointCallback);
                        }
                        else if (_DacState == EDacState.PID_DISABLE_PENDING)
                        {
                            // Acknowledges StopDacOutput. No new measurement is requested, which
                            // ends the loop, and the polling in StopDacOutput.Send sees
                            // PID_DISABLED.
                            _DacState = EDacState.PID_DISABLED;
                        }
                        else
                        {
                            // Not Applicable;
                        }
                    }
                    else
                    {
                        // Not Applicable;
                    }
                }

                /// <summary>
                /// Completion handler for the DAC configuration request. It clears the in-progress
                /// flag and stores the status before forwarding the status to the confirmation
                /// delegate, if one is set.
                /// </summary>
                private void Callback(EStatus status)
                {
                    _mDacConfigurationIsInProgress = false;
                    m_Status = status;

                    if (_mDacConfiguredConfirmation != null)
                    {
                        _mDacConfiguredConfirmation(status);
                    }
                }

                private static readonly int TempMeasTargetRate_Sec = 5;
            }

            public sealed class StopDacOutput : SyncConfirmation, IDiagnostics.IStopDacOutput
            {
                /// <summary>
                /// Stops the PID loop before asking the card to stop the DAC output.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("StopDacOutput.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.TRACE_LEVEL_ERROR);
                        return EStatus.NOT_INITIALIZED;
                    }

                    _DacState = EDacState.PID_DISABLE_PENDING;

                    // Polls up to 10 times at 50 ms, about 500 ms in total. It then continues
                    // whether or not the callback reached PID_DISABLED, for example when no
                    // measurement is outstanding to observe the pending state.
                    for (var i = 0; i < 10; i++)
                    {
                        Thread.Sleep(50);
                        if (_DacState == EDacState.PID_DISABLED)
                        {
                            break;
                        }
                    }

                    // base.Send is called before the request is built; the handle's unique id is
                    // taken from m_RequestId right after it.
                    base.Send(delWaitForConfirmation);
                    var evCdbStopDacOutputReq = new CEvCdbStopDacOutputReq();
                    evCdbStopDacOutputReq.m_Handle.m_UniqueId = m_RequestId;
                    evCdbStopDacOutputReq.m_Handle.m_Channel = (byte) EChannel.APPL;
                    evCdbStopDacOutputReq.m_Handle.m_PcrId = 0;

                    var pReq = evCdbStopDacOutputReq.Serialize();

                    DelegateTransmitRequesterType delTransmitRequester;

                    // Only the delegate reference is read under the manager lock; the transmit
                    // itself runs outside the lock.
                    lock (MApiManagerLock)
                    {
                        delTransmitRequester = _mDelTransmitRequester;
                    }

                    var rc = delTransmitRequester(EScClient.EM_SC_CLIENT_CDB2, evCdbStopDacOutputReq.m_Handle.m_UniqueId, pReq,
                        evCdbStopDacOutputReq.SizeOf(), true);

                    // Any nonzero return code counts as a transmit failure.
                    if (rc != 0)
                    {
                        Log("StopDacOutput.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.TRACE_LEVEL_INFORMATION);
                        // Remove the entry from the request hash table
                        RemoveUniqueIdReference();
                        // The pending entry for this request id is dropped before returning, and
                        // Block is never reached.
                        return EStatus.SEND_FAILURE;
                    }

                    // Waits for the confirmation or for Timeout, then returns whatever status
                    // m_Status holds at that point.
                    Block(Timeout);
                    return m_Status;
                }
            }
            
            public sealed class StartFbAnalyzer : SyncConfirmation, IDiagnostics.IStartFbAnalyzer
            {
                /// <summary>
                /// Same request flow as StopDacOutput.Send without the PID handshake; the request
                /// carries only its handle.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("StartFbAnalyzer.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.TRACE_LEVEL_ERROR);
                        return EStatus.NOT_INITIALIZED;
                    }

                    base.Send(delWaitForConfirmation);
                    var evCdbStartFbAnalyzerReq = new CEvCdbStartFbAnalyzerReq();
                    evCdbStartFbAnalyzerReq.m_Handle.m_UniqueId = m_RequestId;
                    evCdbStartFbAnalyzerReq.m_Handle.m_Channel = (byte) EChannel.APPL;
                    evCdbStartFbAnalyzerReq.m_Handle.m_PcrId = 0;

                    var pReq = evCdbStartFbAnalyzerReq.Serialize();

                    DelegateTransmitRequesterType delTransmitRequester;

                    lock (MApiManagerLock)
                    {
                        delTransmitRequester = _mDelTransmitRequester;
                    }

                    var rc = delTransmitRequester(EScClient.EM_SC_CLIENT_CDB2, evCdbStartFbAnalyzerReq.m_Handle.m_UniqueId, pReq,
                        evCdbStartFbAnalyzerReq.SizeOf(), true);

                    if (rc != 0)
                    {
                        Log("StartFbAnalyzer.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.TRACE_LEVEL_INFORMATION);
                        // Remove the entry from the request hash table
                        RemoveUniqueIdReference();
                        return EStatus.SEND_FAILURE;
                    }

                    Block(Timeout);
                    return m_Status;
                }
            }

            public sealed class StopFbAnalyzer : SyncConfirmation, IDiagnostics.IStopFbAnalyzer
            {
                /// <summary>
                /// Same request flow as StartFbAnalyzer.Send with the stop request event.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("StopFbAnalyzer.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.TRACE_LEVEL_ERROR);
                        return EStatus.NOT_INITIALIZED;
                    }

                    base.Send(delWaitForConfirmation);
                    var evCdbStopFbAnalyzerReq = new CEvCdbStopFbAnalyzerReq();
                    evCdbStopFbAnalyzerReq.m_Handle.m_UniqueId = m_RequestId;
                    evCdbStopFbAnalyzerReq.m_Handle.m_Channel = (byte) EChannel.APPL;
                    evCdbStopFbAnalyzerReq.m_Handle.m_PcrId = 0;

                    var pReq = evCdbStopFbAnalyzerReq.Serialize();

                    DelegateTransmitRequesterType delTransmitRequester;

                    lock (MApiManagerLock)
                    {
                        delTransmitRequester = _mDelTransmitRequester;
                    }

                    var rc = delTransmitRequester(EScClient.EM_SC_CLIENT_CDB2, evCdbStopFbAnalyzerReq.m_Handle.m_UniqueId, pReq,
                        evCdbStopFbAnalyzerReq.SizeOf(), true);

                    if (rc != 0)
                    {
                        Log("StopFbAnalyzer.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.TRACE_LEVEL_INFORMATION);
                        // Remove the entry from the request hash table
                        RemoveUniqueIdReference();
                        return EStatus.SEND_FAILURE;
                    }

                    Block(Timeout);
                    return m_Status;
                }
            }

            public sealed class DetectFfOnHart : SyncConfirmation, IDiagnostics.IDetectFfOnHart
            {
                public bool m_ffDetected { get; set; }

                public float[] m_PowerAmplitudeSamples { get; set; }

                /// <summary>
                /// Starts with false and an empty array so the results can be read before any
                /// confirmation without meeting null.
                /// </summary>
                public DetectFfOnHart()
                {
                    m_ffDetected = false;
                    m_PowerAmplitudeSamples = new float[]
                    {
                    };
                }

                /// <summary>
                /// On SUCCESS, any nonzero m_FfDetected counts as detected, and the sample array is
                /// rebuilt at the confirmation's length with each amplitude copied in. On any other
                /// status the previous results are kept. ConfirmReceived runs for every status and
                /// only after the copy, so a thread waiting in Send sees the new values.
                /// </summary>
                internal void ConfirmPositiveReceived(ref CEvCdbDetectFfOnHartCnf evDetectFfOnHartCnf)
                {
                    var cnf = (CEvCdbCnf) evDetectFfOnHartCnf;

                    if (cnf.m_Status == EStatus.SUCCESS)
                    {
                        m_ffDetected = evDetectFfOnHartCnf.m_FfDetected > 0;
                        m_PowerAmplitudeSamples = new float[evDetectFfOnHartCnf.m_PowerAmplitude.Length];
                        for (var i = 0; i < m_PowerAmplitudeSamples.Length; i++)
                        {
                            m_PowerAmplitudeSamples[i] = 0.0f;
                        }

                        for (var i = 0; i < evDetectFfOnHartCnf.m_PowerAmplitude.Length; i++)
                        {
                            m_PowerAmplitudeSamples[i] = evDetectFfOnHartCnf.m_PowerAmplitude[i];
                        }
                    }

                    ConfirmReceived(cnf.m_Status, evDetectFfOnHartCnf.m_Handle.m_UniqueId);

                    var logMessage = "DetectFfOnHart.m_ffDetected: " + m_ffDetected;
                    logMessage = logMessage + "DetectFfOnHart.m_PowerAmplitude: " + m_PowerAmplitudeSamples;
                    Log(logMessage, null, TraceEventType.Information, EVerbosity.TRACE_LEVEL_INFORMATION);
                }

                /// <summary>
                /// Same request flow as the other diagnostic requests; the results arrive through
                /// ConfirmPositiveReceived.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("DetectFfOnHart.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.TRACE_LEVEL_ERROR);
                        return EStatus.NOT_INITIALIZED;
                    }

                    base.Send(delWaitForConfirmation);
                    var evCdbDetectFfOnHartReq = new CEvCdbDetectFfOnHartReq();
                    evCdbDetectFfOnHartReq.m_Handle.m_UniqueId = m_RequestId;
                    evCdbDetectFfOnHartReq.m_Handle.m_Channel = (byte) EChannel.APPL;
                    evCdbDetectFfOnHartReq.m_Handle.m_PcrId = 0;

                    var pReq = evCdbDetectFfOnHartReq.Serialize();

                    DelegateTransmitRequesterType delTransmitRequester;

                    lock (MApiManagerLock)
                    {
                        delTransmitRequester = _mDelTransmitRequester;
                    }

                    var rc = delTransmitRequester(EScClient.EM_SC_CLIENT_CDB2, evCdbDetectFfOnHartReq.m_Handle.m_UniqueId, pReq,
                        evCdbDetectFfOnHartReq.SizeOf(), true);

                    if (rc != 0)
                    {
                        Log("DetectFfOnHart.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.TRACE_LEVEL_INFORMATION);
                        // Remove the entry from the request hash table
                        RemoveUniqueIdReference();
                        return EStatus.SEND_FAILURE;
                    }

                    Block(Timeout);
                    return m_Status;
                }
            }

            /// <summary>
            /// States of the PID loop. The loop runs in PID_ENABLED; StopDacOutput sets
            /// PID_DISABLE_PENDING, and the feedback callback moves it to PID_DISABLED.
            /// </summary>
            public enum EDacState : byte
            {
                UNINITIALIZED = 0,
                PID_ENABLED,
                PID_DISABLE_PENDING,
                PID_DISABLED
            }
        }
    }
}
