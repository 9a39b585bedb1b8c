/*
 * Requests noise samples from the hardware and post-processes the confirmation. Send serializes a
 * noise request under the current request id, transmits it through the delegate held by
 * CdbApiManager and blocks until the confirmation or Timeout. ConfirmPositiveReceived copies the
 * samples, corrects each through the Aogndref characterization, then scales it by a factor from a
 * static table chosen by the current loop mode. The FF and Hart tables are rebuilt from their
 * temperature constants whenever the manager's update flag is set, and the resulting status goes
 * to ConfirmReceived.
 */
using System;
using System.Diagnostics;
using Velledex.CdbServices.CdbHrdwInterfaces;
using static Velledex.CdbServices.CdbHrdwInterfaces.IDiagnostics;
using static Velledex.CdbServices.CdbHrdwInterfaces.ICharacterization.CDataEnumeration;
using EStatus = Velledex.CdbServices.CdbHrdwInterfaces.EStatus;
using Velledex.CdbServices.CdbHrdwInterfaces.HrdwInterfaces;
using static Velledex.CdbServices.CdbHrdwImplementation.CharacterizationData.CData;
using Velledex.CdbServices.CdbHrdwInterfaces.HrdwComm;
using Velledex.CdbServices.SerialCommInterfaces;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class Diagnostics
        {
            /// <summary>
            /// Reads noise samples and applies the Aogndref characterization, then a per-sample
            /// amplitude factor chosen by the current loop mode.
            /// </summary>
            public sealed class Noise : SyncConfirmation, INoise
            {
                /// <summary>
                /// NaN is passed as the temperature argument when adjusting noise samples.
                /// </summary>
                private const float DefaultCorrectionFactor = float.NaN;

                /// <summary>
                /// Static, so one rebuild serves every Noise instance; each table has
                /// MaximumLoopRate entries indexed by sample position.
                /// </summary>
                private static float[] _mFfAmplitudeCorrectionFactor;
                private static float[] _mHartAmplitudeCorrectionFactor;

                /// <summary>
                /// Chooses the characterization point; only Vdac maps to one.
                /// </summary>
                public ENoiseMeasPt m_MeasPt { get; set; }

                public float[] m_NoiseSamples { get; set; }

                /// <summary>
                /// Rebuilds both factor tables. A mode without temperature constants keeps NaN
                /// entries, which are then skipped when scaling.
                /// </summary>
                private void UpdateCorrectionFactors()
                {
                    // Starting from NaN rather than zero means that a table without constants
                    // leaves samples unscaled instead of multiplying them to zero.
                    _mFfAmplitudeCorrectionFactor = new float[IHrdwLoopRate.MaximumLoopRate];
                    _mHartAmplitudeCorrectionFactor = new float[IHrdwLoopRate.MaximumLoopRate];
                    for (int i = 0; i < IHrdwLoopRate.MaximumLoopRate; i++)
                    {
                        _mFfAmplitudeCorrectionFactor[i] = 0.0f;
                        _mFfAmplitudeCorrectionFactor[i] = float.NaN;
                        _mHartAmplitudeCorrectionFactor[i] = 0.0f;
                        _mHartAmplitudeCorrectionFactor[i] = float.NaN;
                    }

                    CTemperatureConstants ffTemperatureConstants = null;
                    // Only an Ok status together with a non-null result fills the FF table; any
                    // other outcome keeps its NaN entries.
                    EStatus status = CdbApiManager.Characterization.GetTemperatureConstant(EPointId.Temperature_Ff, ref ffTemperatureConstants, EUnits.Ffstep, 1);

                    if (status == EStatus.Ok && ffTemperatureConstants != null)
                    {
                        for (int i = 0; i < IHrdwLoopRate.MaximumLoopRate; i++)
                        {
                            float slopeXCubed = ffTemperatureConstants.m_C3Polynomial.m_Slope;
                            float slopeXSquared = ffTemperatureConstants.m_C2Polynomial.m_Slope;
                            float slopeX = ffTemperatureConstants.m_C1Polynomial.m_Slope;
                            float slopeInt = ffTemperatureConstants.m_BPolynomial.m_Slope;

                            // The cubic is evaluated at i + 1 using the polynomials' slope terms
                            // only. Example: slopes 0, 0, 0.5, 1 at i = 1 give 0.5*2 + 1 = 2.0.
                            float tempAmpliChange = slopeXCubed * (float)System.Math.Pow(i + 1, 3) +
                                                    slopeXSquared * (float)System.Math.Pow(i + 1, 2) +
                                                    slopeX * (i + 1) + slopeInt;
                            _mFfAmplitudeCorrectionFactor[i] = tempAmpliChange;
                        }
                    }

                    CTemperatureConstants hartTemperatureConstants = null;
                    // The Hart table is built the same way from the Hart temperature constants,
                    // using the same unit and last argument as the FF lookup.
                    status = CdbApiManager.Characterization.GetTemperatureConstant(EPointId.Temperature_Hart, ref hartTemperatureConstants, EUnits.Ffstep, 1);

                    if (status == EStatus.Ok && hartTemperatureConstants != null)
                    {
                        for (int i = 0; i < IHrdwLoopRate.MaximumLoopRate; i++)
                        {
                            float slopeXCubed = hartTemperatureConstants.m_C3Polynomial.m_Slope;
                            float slopeXSquared = hartTemperatureConstants.m_C2Polynomial.m_Slope;
                            float slopeX = hartTemperatureConstants.m_C1Polynomial.m_Slope;
                            float slopeInt = hartTemperatureConstants.m_BPolynomial.m_Slope;

                            float tempAmpliChange = slopeXCubed * (float)System.Math.Pow(i + 1, 3) +
                                                    slopeXSquared * (float)System.Math.Pow(i + 1, 2) +
                                                    slopeX * (i + 1) + slopeInt;
                            _mHartAmplitudeCorrectionFactor[i] = tempAmpliChange;
                        }
                    }
                }

                /// <summary>
                /// Starts with an empty sample array, so reading m_NoiseSamples before any
                /// confirmation gives zero samples.
                /// </summary>
                public Noise(ENoiseMeasPt measPt = ENoiseMeasPt.Vdac)
                {
                    this.m_MeasPt = measPt;
                    this.m_NoiseSamples = new float[0];
                }
                
                /// <summary>
                /// Samples are copied first and corrected in place. A correction failure leaves
                /// that sample raw and sets the overall status.
                /// </summary>
                internal void ConfirmPositiveReceived(ref CEvCdbNoiseCnf evNoiseCnf)
                {
                    // The status read and overwritten below goes through this base-typed
                    // reference, and its final value is what ConfirmReceived reports.
                    CEvCdbCnf evNoiseCnfBase = evNoiseCnf;

                    // A non-Ok confirmation skips all processing, leaves the previous samples in
                    // place and only passes its status on.
                    if (evNoiseCnfBase.m_Status == EStatus.Ok)
                    {
                        EPointId curCharMeasPoint;
                        switch (this.m_MeasPt)
                        {
                            // Only Vdac has a characterization point; any other point logs a
                            // warning and uses None, which later leaves every sample raw.
                            case ENoiseMeasPt.Vdac: curCharMeasPoint = EPointId.Geninfo_Aogndref; break;
                            default:
                                {
                                    string err = "Not a valid Measurement Point to characterize: " + this.m_MeasPt.ToString();
                                    Log(err, null, TraceEventType.Warning);
                                    curCharMeasPoint = EPointId.None;
                                }
                                break;
                        }

                        // Check if we need to update AmplitudeCorrectionFactor
                        if (_mUpdateRequiredForNoiseCorrectionFactor)
                        {
                            // The flag is cleared before the rebuild. A rebuild that finds no
                            // constants still leaves NaN factors until the flag is set again.
                            _mUpdateRequiredForNoiseCorrectionFactor = false;
                            UpdateCorrectionFactors();
                        }

                        // The output length follows the confirmation. Indexing the factor tables
                        // by sample position assumes there are at most MaximumLoopRate samples.
                        this.m_NoiseSamples = new float[evNoiseCnf.m_NoiseSamples.Length];
                        for (int i = 0; i < m_NoiseSamples.Length; i++)
                        {
                            this.m_NoiseSamples[i] = 0;
                        }

                        for (int i = 0; i < evNoiseCnf.m_NoiseSamples.Length; i++)
                        {
                            // The raw value is written first, so a sample keeps it when adjustment
                            // is skipped or fails.
                            this.m_NoiseSamples[i] = evNoiseCnf.m_NoiseSamples[i];

                            // Adjustment is skipped in characterized or calibration mode and when
                            // no point was chosen, so the samples are then copied exactly as
                            // received.
                            if ((!IsCharacterizedMode) && (!IsCalibrationMode) && (curCharMeasPoint != EPointId.None))
                            {
                                float measurement = evNoiseCnf.m_NoiseSamples[i];
                                // Each sample overwrites the shared status, so the reported status
                                // reflects the last sample that was adjusted.
                                evNoiseCnfBase.m_Status = Characterization.GetAdjustedMeasurement(
                                    curCharMeasPoint, ref measurement, EUnits.Microvolts, DefaultCorrectionFactor);
                                if (evNoiseCnfBase.m_Status == EStatus.Ok)
                                {
                                    this.m_NoiseSamples[i] = measurement;

                                    // Apply Amplitude Change given loop rate selected
                                    float ampliChange = float.NaN;

                                    // Modes not listed leave ampliChange as NaN, so no amplitude
                                    // scaling is applied.
                                    switch (CdbApiManager._mCurrentMode)
                                    {
                                        case IHrdwCfg.EMode.Hart_4_20mA:
                                        case IHrdwCfg.EMode.Hart_1_5mA:
                                            // Both Hart current modes share one table, and both FF
                                            // modes share the other.
                                            ampliChange = _mHartAmplitudeCorrectionFactor[i];
                                            break;

                                        case IHrdwCfg.EMode.FF:
                                        case IHrdwCfg.EMode.FF_Simulation:
                                            ampliChange = _mFfAmplitudeCorrectionFactor[i];
                                            break;
                                    }

                                    if (!float.IsNaN(ampliChange))
                                    {
                                        // Example: a sample adjusted to 10 microvolts at position
                                        // 3 in FF mode, with an FF factor of 2.0 at index 3, ends
                                        // as 20.
                                        this.m_NoiseSamples[i] *= ampliChange;
                                    }
                                }
                            }
                        }
                    }

                    // The status is reported under the confirmation's unique id, which matches the
                    // m_RequestId that Send placed in the request handle.
                    ConfirmReceived(evNoiseCnfBase.m_Status, evNoiseCnf.m_Handle.m_UniqueId);

                    // This logs the array type name, not the sample values.
                    string msg = "Noise.m_NoiseSamples: " + m_NoiseSamples?.ToString();
                    Log(msg, null, TraceEventType.Information, EVerbosity.LowVerbosityLo);
                }

                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    // Without initialization nothing is sent and NotInitialized is returned at
                    // once.
                    if (!IsInitialized())
                    {
                        Log("Noise.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.LowVerbosityHi);
                        return EStatus.NotInitialized;
                    }

                    // base.Send is called with the delegate, but this method still blocks below
                    // until the confirmation arrives.
                    base.Send(delWaitForConfirmation);

                    // The handle carries m_RequestId as its unique id, with channel and PCR id
                    // both 0.
                    EvCdbReq noiseReq = new CEvCdbNoiseReq()
                    {
                        m_Handle = { m_UniqueId = m_RequestId, m_Channel = 0, m_PcrId = 0 },
                    };

                    IntPtr ptrMsg = noiseReq.Serialize();

                    CdbApiManager.DelegateTransmitRequesterType transmitRequester;
                    lock (CdbApiManager.MApiManagerLock)
                    {
                        // Only the read of the delegate is locked; the transmit itself runs
                        // outside MApiManagerLock.
                        transmitRequester = CdbApiManager._mDelTransmitRequester;
                    }
                    // Any return other than Returns.Success counts as a failed transmit.
                    bool transmitSuccessful = transmitRequester(EScClient.CanEvent, noiseReq.m_Handle.m_UniqueId, ptrMsg, noiseReq.SizeOf(), true) == Returns.Success ? true : false;

                    if (!transmitSuccessful)
                    {
                        Log("Noise.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.LowVerbosityLo);
                        // On failure the id reference is dropped and ApiCommunicationError is
                        // returned without blocking, so no confirmation is awaited.
                        RemoveUniqueIdReference();
                        return EStatus.ApiCommunicationError;
                    }

                    // Waits up to Timeout; m_Status is returned once Block returns.
                    Block(Timeout);

                    return this.m_Status;
                }
            }
        }

    }
}
