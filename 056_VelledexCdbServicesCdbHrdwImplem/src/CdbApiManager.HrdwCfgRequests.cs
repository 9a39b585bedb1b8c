/*
 * Sends hardware-configuration requests to the board and turns the board's confirmations into
 * results. HardwareCfg.Send gates a configuration behind an in-progress flag, copies the public
 * settings into working fields and checks them. It then runs SetHrdwConfig on the calling thread,
 * or queues it on the thread pool and reports the result later through Callback. SetMode,
 * EnableHartShoutDef and Temperature share one request path. Each checks initialization, calls
 * base.Send, builds and serializes a request event, and transmits it through a delegate copied
 * under MApiManagerLock. It then blocks until a ConfirmPositiveReceived handler calls
 * ConfirmReceived or the timeout expires. SetModeCharacterized converts float limits to ADC counts
 * before handing off to SetMode.Send.
 */
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.SerialCommInterfaces;
using System;
using System.Diagnostics;
using System.Threading;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class HrdwCfg
        {
            public sealed partial class HardwareCfg : IHrdwCfg.IHardwareCfg
            {
                /// <summary>
                /// Returns ConfigInProgress at once while another configuration owns the flag.
                /// Otherwise it takes the flag and copies the settings. It then stops at the first
                /// failing check: initialization, battery, then IsValidConfigPassed. If all pass,
                /// it configures synchronously or asynchronously depending on whether a
                /// confirmation delegate was given. The tail of the method decides whether the flag
                /// is released here or left for Callback.
                /// </summary>
                public EStatus Send(DelegateWaitForHardwareConfigConfirmation delWaitForConfirmation = null)
                {
                    var status = EStatus.Success;
                    // Set only by the battery check. It skips the whole configuration step while
                    // keeping status at NotEnoughBatteryCharge, so the flag is released at the end
                    // like any other failure.
                    bool forceCofigLater = false;

                    // This path must not clear _mConfigurationIsInProgress, because the running
                    // configuration still owns it. The end-of-method check excludes
                    // ConfigInProgress for that reason.
                    if (_mConfigurationIsInProgress)
                    {
                        Log("HardwareCfg.Send(): Configuration in progress", null, TraceEventType.Information, EVerbosity.Low);
                        status = EStatus.ConfigInProgress;
                    }
                    else
                    {
                        // Taken before any check. Every failing path below releases it again at
                        // the end of the method. On the successful asynchronous path it stays set
                        // until Callback clears it.
                        _mConfigurationIsInProgress = true;

                        // The public m_ settings are copied into the _m working fields here. The
                        // values logged below are these copies, not the public properties.
                        _mTermPairSelected = m_TermPairSelected;
                        _mHrdwSel = m_HrdwSel;
                        _mMode = m_Mode;
                        _mExpectedTopology = m_ExpectedTopology;
                        _mVoltRChkLo = m_VoltRChkLo;
                        _mVoltRChkHi = m_VoltRChkHi;
                        _mCurrRChkLo = m_CurrRChkLo;
                        _mCurrRChkHi = m_CurrRChkHi;
                        _mDacCurrent = m_DacCurrent;
                        _mForceConfig = m_ForceConfig;

                        if (!IsInitialized())
                        {
                            Log("HardwareCfg.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.Critical);
                            status = EStatus.Uninitialized;
                        }
                        else
                        {
                            // Read once and reused: for the battery gate just below and for
                            // choosing the comparison tolerance further down.
                            bool isChargerConnected = IsChargerConnected();
                            // The battery gate applies only when all three hold: no charger is
                            // connected, the currently applied selection lacks the ChannelReady
                            // bits, and this request sets all of them. In other words, it applies
                            // only when this configuration would newly turn ChannelReady on.
                            // Requests that keep it on, leave it off, or run on charger power skip
                            // the check.
                            if ((false == isChargerConnected) && ((int)IHrdwCfg.EHrdwSel.ChannelReady != ((int)_mCurrentHrdwSel & (int)IHrdwCfg.EHrdwSel.ChannelReady)) && (IHrdwCfg.EHrdwSel.ChannelReady == (_mHrdwSel & IHrdwCfg.EHrdwSel.ChannelReady)))
                            {
                                var batteryChargePercentage = GetBatteryChargePercentage();

                                // When the charge is below MinBatteryLifeToTurnOnPowerSupply,
                                // nothing is sent to the hardware. The caller gets
                                // NotEnoughBatteryCharge even if a confirmation delegate was
                                // given, and that delegate is never stored or called.
                                if (batteryChargePercentage < MinBatteryLifeToTurnOnPowerSupply)
                                {
                                    Log("HardwareCfg.Send(): Not enough battery charge to enable power supply", null, TraceEventType.Error, EVerbosity.Critical);
                                    status = EStatus.NotEnoughBatteryCharge;
                                    forceCofigLater = true;
                                }
                            }

                            if (false == forceCofigLater)
                            {
                                Log("HrdwCfg(): Send()", null, TraceEventType.Information, EVerbosity.Low);
                                // Capability flags and hardware revision numbers are re-read on
                                // every Send, so each configuration uses the values current at
                                // that moment rather than ones cached from an earlier call.
                                _mHartPsCurrentMeasNotAllowed = IsHartPsCurrentMeasProhibited;
                                _mCdb2Present = IsBothCdbBoardsPresent;

                                _mHwMajorRevision = GetHardwareMajorVersion;
                                _mHwMinorRevision = GetHardwareMinorVersion;

                                // The tolerance depends on the charger state read before the
                                // battery gate. A charger plugged in between that read and this
                                // line is not seen.
                                _mHighAccuracyComparisionTolerance = isChargerConnected ? 
                                    HighAccuracyComparisionToleranceChargerConnected : HighAccuracyComparisionToleranceChargerNotConnected;

                                var str = "HrdwCfg._mTermPairSelected: " + _mTermPairSelected.ToString();
                                str += "\nHrdwCfg._mHrdwSel: " + _mHrdwSel.ToString();
                                str += "\nHrdwCfg._mMode: " + _mMode.ToString();
                                str += "\nHrdwCfg._mExpectedTopology: " + _mExpectedTopology.ToString();
                                str += "\nHrdwCfg._mVoltRChkLo: " + _mVoltRChkLo.ToString();
                                str += "\nHrdwCfg._mVoltRChkHi: " + _mVoltRChkHi.ToString();
                                str += "\nHrdwCfg._mCurrRChkLo: " + _mCurrRChkLo.ToString();
                                str += "\nHrdwCfg._mCurrRChkHi: " + _mCurrRChkHi.ToString();
                                str += "\nHrdwCfg._mForceConfig: " + _mForceConfig.ToString();
                                str += "\nHrdwCfg._mCdb2Present: " + _mCdb2Present.ToString();
                                str += "\nHrdwCfg._mHartPsCurrentMeasNotAllowed: " + _mHartPsCurrentMeasNotAllowed.ToString();
                                Log(str, null, TraceEventType.Information, EVerbosity.Medium);

                                // Validation runs only after the working copies are filled and
                                // logged. On failure, the flag is released at the end and nothing
                                // is queued.
                                if (false == IsValidConfigPassed())
                                {
                                    Log("HrdwCfg(): Invalid Configuration passed", null, TraceEventType.Information, EVerbosity.Medium);
                                    status = EStatus.InvalidConfigPassed;
                                }
                                else
                                {
                                    // With no delegate, SetHrdwConfig runs on the calling thread
                                    // and its outcome is read back from _mStatus. With a delegate,
                                    // the work goes to the thread pool, Send returns Success at
                                    // once, and the real outcome reaches the delegate later
                                    // through Callback.
                                    if (null == delWaitForConfirmation)
                                    {
                                        // The null argument fills the WaitCallback state
                                        // parameter, so the same method serves both the direct
                                        // call and the thread-pool call.
                                        SetHrdwConfig(null);
                                        status = _mStatus;
                                    }
                                    else
                                    {
                                        // The delegate is stored before the work item is queued,
                                        // so it is already in place when the worker reaches
                                        // Callback.
                                        _mConfirmationDelegate = delWaitForConfirmation;
                                        ThreadPool.QueueUserWorkItem(SetHrdwConfig);
                                    }
                                }
                            }
                        }
                    }

                    // The flag is released for a synchronous call, or for any non-Success status,
                    // except ConfigInProgress, which belongs to the configuration already running.
                    // Example: delegate given and status Success leaves the flag set for Callback
                    // to clear. Delegate given and status InvalidConfigPassed clears it here.
                    if ((null == delWaitForConfirmation) || (EStatus.Success != status))
                    {
                        if (EStatus.ConfigInProgress != status)
                        {
                            _mConfigurationIsInProgress = false;
                        }
                    }
                    return status;
                }

                /// <summary>
                /// The flag is cleared before the delegate runs, so the delegate can start another
                /// HardwareCfg.Send from inside itself without getting ConfigInProgress. The status
                /// is stored first, so _mStatus already holds the result when the delegate is
                /// invoked. With no stored delegate, the null-conditional call does nothing.
                /// </summary>
                private void Callback(EStatus status)
                {
                    _mConfigurationIsInProgress = false;
                    _mStatus = status;
                    _mConfirmationDelegate?.Invoke(status, this);
                }

                /// <summary>
                /// Treats any of the Unknown, Init, Idle, Safe or Fault board states as a fault
                /// indication and latches _mFaultStateIndicationReceived. Other states leave the
                /// flag as it was, and nothing here clears it.
                /// </summary>
                private void CdbIndicationHandler(object myObject, IHrdwStatus.EvArgsCdbStatus myIndication)
                {
                    if ((IHrdwStatus.ECdbStatus.CdbStateUnknown == myIndication.m_Status) ||
                        (IHrdwStatus.ECdbStatus.CdbStateInit == myIndication.m_Status) ||
                        (IHrdwStatus.ECdbStatus.CdbStateIdle == myIndication.m_Status) ||
                        (IHrdwStatus.ECdbStatus.CdbStateSafe == myIndication.m_Status) ||
                        (IHrdwStatus.ECdbStatus.CdbStateFault == myIndication.m_Status))
                    {
                        _mFaultStateIndicationReceived = true;
                    }
                }
            }//class

            /// <summary>
            /// Requests a hardware selection and mode with voltage and current range-check limits
            /// given directly as Int16 counts. Send subscribes to board status indications while
            /// the request is pending, so a fault reported meanwhile changes what the confirmation
            /// records.
            /// </summary>
            public class SetMode : SyncConfirmation, IHrdwCfg.ISetMode
            {
                public IHrdwCfg.EHrdwSel m_HrdwSel { get; set; }
                public IHrdwCfg.EMode m_Mode { get; set; }
                public Int16 m_VoltRChkLo { get; set; }
                public Int16 m_VoltRChkHi { get; set; }
                public Int16 m_CurrRChkLo { get; set; }
                public Int16 m_CurrRChkHi { get; set; }

                /// <summary>
                /// Latched by CdbIndicationHandler while a request is pending. Cleared when a
                /// request is transmitted and again after each confirmation, so one request's fault
                /// never carries over to the next.
                /// </summary>
                private bool _mFaultStateIndicationReceived = false;

                /// <summary>
                /// The defaults span the whole Int16 range for voltage. The current limits are 0
                /// and -1 as written, matching the optional parameters of the other constructor.
                /// </summary>
                public SetMode()
                {
                    m_HrdwSel       = IHrdwCfg.EHrdwSel.NeedSelect;
                    m_Mode          = IHrdwCfg.EMode.Off;
                    m_VoltRChkLo    = Int16.MinValue;
                    m_VoltRChkHi    = Int16.MaxValue;
                    m_CurrRChkLo    = 0;
                    m_CurrRChkHi    = -1;
                }

                public SetMode(IHrdwCfg.EHrdwSel hardwareSelect, IHrdwCfg.EMode mode,
                    Int16 voltRangeCheckLowLimit = Int16.MinValue, Int16 voltRangeCheckHighLimit = Int16.MaxValue,
                    Int16 currentRangeCheckLowLimit = 0, Int16 currentRangeCheckHighLimit = -1)
                {
                    m_HrdwSel = hardwareSelect;
                    m_Mode = mode;
                    m_VoltRChkLo = voltRangeCheckLowLimit;
                    m_VoltRChkHi = voltRangeCheckHighLimit;
                    m_CurrRChkLo = currentRangeCheckLowLimit;
                    m_CurrRChkHi = currentRangeCheckHighLimit;
                }

                /// <summary>
                /// The handler is detached when the wait ends by timeout, so later board states no
                /// longer latch the fault flag for a request that has already finished.
                /// </summary>
                protected override void BlockingTimeout()
                {
                    _miCdbStatus.evStatusIndicationReceived -= CdbIndicationHandler;

                    base.BlockingTimeout();
                }

                /// <summary>
                /// Same detachment for the path where the wait ends through ResumeAsync, before the
                /// base class continues.
                /// </summary>
                protected override void ResumeAsync(byte uniqueId)
                {
                    _miCdbStatus.evStatusIndicationReceived -= CdbIndicationHandler;

                    base.ResumeAsync(uniqueId);
                }

                private void CdbIndicationHandler(object myObject, IHrdwStatus.EvArgsCdbStatus myIndication)
                {
                    if ((IHrdwStatus.ECdbStatus.CdbStateUnknown == myIndication.m_Status) ||
                        (IHrdwStatus.ECdbStatus.CdbStateInit == myIndication.m_Status) ||
                        (IHrdwStatus.ECdbStatus.CdbStateIdle == myIndication.m_Status) ||
                        (IHrdwStatus.ECdbStatus.CdbStateSafe == myIndication.m_Status) ||
                        (IHrdwStatus.ECdbStatus.CdbStateFault == myIndication.m_Status))
                    {
                        _mFaultStateIndicationReceived = true;
                    }
                }

                /// <summary>
                /// Records the requested mode and selection as current only if no fault state was
                /// reported since transmission. Otherwise it records Off and NeedSelect, because
                /// the board left its operating state. The flag is then reset, and ConfirmReceived
                /// is called last with the status and unique id, so the current mode and selection
                /// are updated before the confirmation is passed on.
                /// </summary>
                internal void ConfirmPositiveReceived(ref CEvCdbSetModeCnf evSetModeCnf)
                {
                    if (!_mFaultStateIndicationReceived)
                    {
                        _mCurrentMode   = this.m_Mode;
                        _mCurrentHrdwSel = this.m_HrdwSel;
                    }
                    else
                    {
                        _mCurrentMode   = IHrdwCfg.EMode.Off;
                        _mCurrentHrdwSel = IHrdwCfg.EHrdwSel.NeedSelect;
                    }
                    _mFaultStateIndicationReceived = false;
                    
                    ConfirmReceived(evSetModeCnf.m_Status, evSetModeCnf.m_Handle.m_UniqueId);
                }

                /// <summary>
                /// The order matters. The initialization check comes first, then base.Send, then
                /// the request is built from m_RequestId with channel and PcrId 0. The request is
                /// serialized to a pointer, transmitted through the copied delegate, and the status
                /// handler is attached before blocking for the confirmation.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("SetMode.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.Critical);
                        return EStatus.Uninitialized;
                    }

                    base.Send(delWaitForConfirmation);

                    CEvCdbSetModeReq evSetModeReq = new CEvCdbSetModeReq
                    {
                        m_Handle        = { m_UniqueId = m_RequestId, m_Channel = 0, m_PcrId = 0 },
                        m_HrdwSel       = m_HrdwSel,
                        m_Mode          = m_Mode,
                        m_VoltRChkLo    = m_VoltRChkLo,
                        m_VoltRChkHi    = m_VoltRChkHi,
                        m_CurrRChkLo    = m_CurrRChkLo,
                        m_CurrRChkHi    = m_CurrRChkHi
                    };

                    var str = "SetMode.m_HrdwSel: " + m_HrdwSel.ToString();
                    str += "\nSetMode.m_Mode: " + m_Mode.ToString();
                    str += "\nSetMode.m_VoltRChkLo: " + m_VoltRChkLo.ToString();
                    str += "\nSetMode.m_VoltRChkHi: " + m_VoltRChkHi.ToString();
                    str += "\nSetMode.m_CurrRChkLo: " + m_CurrRChkLo.ToString();
                    str += "\nSetMode.m_CurrRChkHi: " + m_CurrRChkHi.ToString();
                    Log(str, null, TraceEventType.Information, EVerbosity.Verbose);

                    IntPtr evPtr = evSetModeReq.Serialize();
                    DelegateTransmitRequesterType del = null;
                    // Only the read of the delegate is locked. The transmit call runs outside the
                    // lock, on the copy, so a concurrent replacement of _mDelTransmitRequester
                    // does not affect this call.
                    lock (MApiManagerLock)
                    {
                        del = _mDelTransmitRequester; //locally copying delegate is desired
                    }
                    // A non-zero return from the transmit delegate means failure. The unique id
                    // reference is dropped and TransmitFailed is returned. The status handler is
                    // not attached yet on this path, so there is nothing to detach.
                    if (0 != del(EScClient.Cdb, evSetModeReq.m_Handle.m_UniqueId, evPtr, evSetModeReq.SizeOf(), true))
                    {
                        Log("SetMode.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Verbose);
                        RemoveUniqueIdReference();
                        return EStatus.TransmitFailed;
                    }

                    // Removing the handler before adding it keeps exactly one subscription even if
                    // a previous request left it attached. Removing a handler that is not attached
                    // does nothing for a C# event.
                    _mFaultStateIndicationReceived = false;
                    _miCdbStatus.evStatusIndicationReceived -= CdbIndicationHandler;
                    _miCdbStatus.evStatusIndicationReceived += CdbIndicationHandler;

                    // Waits up to Timeout. m_Status is whatever the confirmation or timeout path
                    // left in it.
                    Block(Timeout);

                    return m_Status;
                }
            }//class

            /// <summary>
            /// Hides SetMode's four Int16 limits with float limits in volts and milliamps. Send
            /// converts each finite limit to an ADC count through the characterization data and
            /// writes it into the hidden base fields before delegating. Code that holds this object
            /// as a SetMode sees the Int16 fields, not the floats.
            /// </summary>
            public sealed class SetModeCharacterized : SetMode, IHrdwCfg.ISetModeCharacterized
            {
                public new float m_VoltRChkLo { get; set; }
                public new float m_VoltRChkHi { get; set; }
                public new float m_CurrRChkLo { get; set; }
                public new float m_CurrRChkHi { get; set; }

                /// <summary>
                /// The base SetMode() constructor runs first and sets the Int16 defaults. The
                /// infinite float defaults mean "no limit", and a limit left infinite is never
                /// converted, so the base Int16 default stays in place for it.
                /// </summary>
                public SetModeCharacterized()
                {
                    m_VoltRChkLo = float.NegativeInfinity;
                    m_VoltRChkHi = float.PositiveInfinity;
                    m_CurrRChkLo = float.NegativeInfinity;
                    m_CurrRChkHi = float.PositiveInfinity;
                }

                /// <summary>
                /// Also runs the parameterless base constructor implicitly, so the Int16 limits
                /// keep their defaults until Send converts any finite float limit.
                /// </summary>
                public SetModeCharacterized(IHrdwCfg.EHrdwSel hardwareSelect, IHrdwCfg.EMode mode,
                    float voltRangeCheckLowLimit = float.NegativeInfinity, float voltRangeCheckHighLimit = float.PositiveInfinity,
                    float currentRangeCheckLowLimit = float.NegativeInfinity, float currentRangeCheckHighLimit = float.PositiveInfinity)
                {
                    m_HrdwSel = hardwareSelect;
                    m_Mode = mode;
                    m_VoltRChkLo = voltRangeCheckLowLimit;
                    m_VoltRChkHi = voltRangeCheckHighLimit;
                    m_CurrRChkLo = currentRangeCheckLowLimit;
                    m_CurrRChkHi = currentRangeCheckHighLimit;
                }

                /// <summary>
                /// Picks a characterization point for voltage and for current from the mode, the
                /// selection and the hardware capabilities. It converts each finite limit with
                /// GetAdcCount, stores the result in the base Int16 field, and then sends through
                /// SetMode.Send. Any conversion failure returns before anything is transmitted.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("SetModeCharacterized.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.Critical);
                        return EStatus.Uninitialized;
                    }

                    // None means "do not convert". The base limits for that quantity are then sent
                    // unchanged.
                    ICharacterization.CDataEnumeration.EPointId pointIdVolts = ICharacterization.CDataEnumeration.EPointId.None;
                    ICharacterization.CDataEnumeration.EPointId pointIdCurrent = ICharacterization.CDataEnumeration.EPointId.None;

                    // Off converts nothing. Without all ChannelReady bits, only a voltage point is
                    // chosen, so the current limits go out as the base defaults. With them set,
                    // both a voltage and a current point are chosen.
                    if (IHrdwCfg.EMode.Off != m_Mode)
                    {
                        if (IHrdwCfg.EHrdwSel.ChannelReady != (m_HrdwSel & IHrdwCfg.EHrdwSel.ChannelReady))
                        {
                            switch (m_Mode)
                            {
                                case IHrdwCfg.EMode.CV:
                                    pointIdVolts = ICharacterization.CDataEnumeration.EPointId.CdbDacHartHighLimit; //need to use HART limits
                                    break;
                                case IHrdwCfg.EMode.CC:
                                    pointIdVolts = ICharacterization.CDataEnumeration.EPointId.CdbDacCCHighLimit;
                                    break;
                                case IHrdwCfg.EMode.CCKeyIn4MAVoltRange:
                                case IHrdwCfg.EMode.CVKeyIn4MACurrRange:
                                    // The high-accuracy point is also the one whose count needs
                                    // the 16-bit shift further down.
                                    if (IsHighAccVoltageMeasSupported)
                                    {
                                        pointIdVolts = ICharacterization.CDataEnumeration.EPointId.CdbHighAccAdcVoltageVMeasHighLimit; //need high limits here
                                    }
                                    else
                                    {
                                        pointIdVolts = ICharacterization.CDataEnumeration.EPointId.CdbAdcVoltageVMeasHighLimit; //need high limits here
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            switch (m_Mode)
                            {
                                case IHrdwCfg.EMode.CV:
                                    pointIdVolts = ICharacterization.CDataEnumeration.EPointId.CdbDacHartHighLimit; //need to use HART limits
                                    pointIdCurrent = ICharacterization.CDataEnumeration.EPointId.CdbAdcCurrentDeviceLowLimit;
                                    break;
                                case IHrdwCfg.EMode.CC:
                                    pointIdVolts = ICharacterization.CDataEnumeration.EPointId.CdbDacCCHighLimit;
                                    pointIdCurrent = ICharacterization.CDataEnumeration.EPointId.CdbAdcCurrentDeviceLowLimit;
                                    break;
                                case IHrdwCfg.EMode.CCKeyIn4MAVoltRange:
                                case IHrdwCfg.EMode.CVKeyIn4MACurrRange:
                                    pointIdVolts = ICharacterization.CDataEnumeration.EPointId.CdbAdcDeviceVoltageVLevelHighLimit;
                                    // The current point is chosen in priority order: high-accuracy
                                    // support first; then, if current measurement is prohibited, a
                                    // bus or device limited point depending on the ChannelBus
                                    // bits; otherwise the plain current-limit point.
                                    if (IsHighAccMeasAndSrcSupported)
                                    {
                                        pointIdCurrent = ICharacterization.CDataEnumeration.EPointId.CdbHighAccAdcCurrentCurrentILimitLowLimit;
                                    }
                                    else
                                    {
                                        if (IsHartPsCurrentMeasProhibited)
                                        {
                                            // The bus point is used only when every ChannelBus bit
                                            // is set in the selection.
                                            pointIdCurrent = (IHrdwCfg.EHrdwSel.ChannelBus == (m_HrdwSel & IHrdwCfg.EHrdwSel.ChannelBus)) ?
                                                ICharacterization.CDataEnumeration.EPointId.CdbAdcBusCurrentLimitedLowLimit :
                                                ICharacterization.CDataEnumeration.EPointId.CdbAdcLimitedDeviceCurrentLowLimit;
                                        }
                                        else
                                        {
                                            pointIdCurrent = ICharacterization.CDataEnumeration.EPointId.CdbAdcCurrentILimitLowLimit;
                                        }
                                    }
                                    break;
                            }
                        }
                    }

                    // A low limit is skipped only at negative infinity and a high limit only at
                    // positive infinity. Every other value, including the opposite infinity, is
                    // passed to GetAdcCount.
                    if (ICharacterization.CDataEnumeration.EPointId.None != pointIdVolts)
                    {
                        if (!float.IsNegativeInfinity(m_VoltRChkLo))
                        {
                            Single tempValue = m_VoltRChkLo;
                            // GetAdcCount rewrites tempValue in place. On failure, m_Status
                            // carries its status back to the caller and no request is sent.
                            m_Status = Characterization.GetAdcCount(pointIdVolts, ref tempValue, ICharacterization.CDataEnumeration.EUnits.Volt);
                            if (EStatus.Success != m_Status)
                            {
                                return m_Status;
                            }

                            // The high-accuracy point yields a 32-bit count, and only its upper 16
                            // bits are kept. Example: 1234567 becomes 18, since 1234567 / 65536 is
                            // about 18.8. An arithmetic shift of an Int32 by 16 always fits in a
                            // short.
                            if (ICharacterization.CDataEnumeration.EPointId.CdbHighAccAdcVoltageVMeasHighLimit == pointIdVolts) //need to convert here
                            {
                                var adcCount = (Int32)tempValue;
                                base.m_VoltRChkLo = (short)(adcCount >> 16);
                            }
                            else
                            {
                                // Other points are cast straight to short, and the
                                // float-to-integer conversion truncates any fraction toward zero.
                                base.m_VoltRChkLo = (short)tempValue;
                            }
                        }

                        if (!float.IsPositiveInfinity(m_VoltRChkHi))
                        {
                            Single tempValue = m_VoltRChkHi;
                            m_Status = Characterization.GetAdcCount(pointIdVolts, ref tempValue, ICharacterization.CDataEnumeration.EUnits.Volt);
                            if (EStatus.Success != m_Status)
                            {
                                return m_Status;
                            }

                            if (ICharacterization.CDataEnumeration.EPointId.CdbHighAccAdcVoltageVMeasHighLimit == pointIdVolts) //need to convert here
                            {
                                var adcCount = (Int32)tempValue;
                                base.m_VoltRChkHi = (short)(adcCount >> 16);
                            }
                            else
                            {
                                base.m_VoltRChkHi = (short)tempValue;
                            }
                        }
                    }

                    // Mirrors the voltage block in milliamps. The 16-bit shift applies only to the
                    // high-accuracy current point.
                    if (ICharacterization.CDataEnumeration.EPointId.None != pointIdCurrent)
                    {
                        if (!float.IsNegativeInfinity(m_CurrRChkLo))
                        {
                            Single tempValue = m_CurrRChkLo;
                            m_Status = Characterization.GetAdcCount(pointIdCurrent, ref tempValue, ICharacterization.CDataEnumeration.EUnits.MilliAmp);
                            if (EStatus.Success != m_Status)
                            {
                                return m_Status;
                            }

                            if (ICharacterization.CDataEnumeration.EPointId.CdbHighAccAdcCurrentCurrentILimitLowLimit == pointIdCurrent) //need to convert here
                            {
                                var adcCount = (Int32)tempValue;
                                base.m_CurrRChkLo = (short)(adcCount >> 16);
                            }
                            else
                            {
                                base.m_CurrRChkLo = (Int16)tempValue;
                            }
                        }

                        if (!float.IsPositiveInfinity(m_CurrRChkHi))
                        {
                            Single tempValue = m_CurrRChkHi;
                            m_Status = Characterization.GetAdcCount(pointIdCurrent, ref tempValue, ICharacterization.CDataEnumeration.EUnits.MilliAmp);
                            if (EStatus.Success != m_Status)
                            {
                                return m_Status;
                            }

                            if (ICharacterization.CDataEnumeration.EPointId.CdbHighAccAdcCurrentCurrentILimitLowLimit == pointIdCurrent) //need to convert here
                            {
                                var adcCount = (Int32)tempValue;
                                base.m_CurrRChkHi = (short)(adcCount >> 16);
                            }
                            else
                            {
                                base.m_CurrRChkHi = (Int16)tempValue;
                            }
                        }
                    }

                    // SetMode.Send transmits the converted base fields. Its result is stored in
                    // m_Status as well as returned.
                    m_Status = base.Send(delWaitForConfirmation);
                    return m_Status;
                }
            }//class

            /// <summary>
            /// Sends a single enable flag with the same transmit-and-block sequence as SetMode. It
            /// attaches no status-indication handler.
            /// </summary>
            public sealed class EnableHartShoutDef : SyncConfirmation, IHrdwCfg.IEnableHartShoutDef
            {
                public bool m_Enable { get; set; }

                public EnableHartShoutDef()
                {
                    m_Enable = false;
                }

                public EnableHartShoutDef(bool enable)
                {
                    m_Enable = enable;
                }

                /// <summary>
                /// The sequence is the same as SetMode.Send: check initialization, call base.Send,
                /// build the request from m_RequestId with channel and PcrId 0, serialize, transmit
                /// through a delegate copied under the lock, then block for the confirmation or
                /// timeout.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("EnableHartShoutDef.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.Critical);
                        return EStatus.Uninitialized;
                    }

                    base.Send(delWaitForConfirmation);

                    CEvCdbEnableHartShoutDeafReq evEnableHartShoutDefReq = new CEvCdbEnableHartShoutDeafReq
                    {
                        m_Handle = { m_UniqueId = m_RequestId, m_Channel = 0, m_PcrId = 0 },
                        m_Enable = m_Enable
                    };

                    var str = "EnableHartShoutDef.m_Enable: " + m_Enable.ToString();
                    Log(str, null, TraceEventType.Information, EVerbosity.Verbose);

                    IntPtr evPtr = evEnableHartShoutDefReq.Serialize();
                    DelegateTransmitRequesterType del = null;
                    lock (MApiManagerLock)
                    {
                        del = _mDelTransmitRequester; //locally copying delegate is desired
                    }
                    // A non-zero result means the transmit failed. The unique id reference is
                    // dropped before TransmitFailed is returned.
                    if (0 != del(EScClient.Cdb, evEnableHartShoutDefReq.m_Handle.m_UniqueId, evPtr, evEnableHartShoutDefReq.SizeOf(), true))
                    {
                        Log("EnableHartShoutDef.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Verbose);
                        RemoveUniqueIdReference();
                        return EStatus.TransmitFailed;
                    }
                    Block(Timeout);

                    return m_Status;
                }
            }//class

            /// <summary>
            /// m_Temperature stays NaN until a confirmation fills it, so a timeout or failed
            /// request leaves NaN. m_AdcId is used only by the request variant that carries a
            /// measurement point.
            /// </summary>
            public sealed class Temperature : SyncConfirmation, IHrdwCfg.ITemperature
            {
                public float m_Temperature { get; set; }
                public IDiagnostics.EAdcId m_AdcId { get; set; }

                public Temperature()
                {
                    m_Temperature = float.NaN;
                    m_AdcId = IDiagnostics.EAdcId.Local;
                }

                public Temperature(IDiagnostics.EAdcId adcId)
                {
                    m_Temperature = float.NaN;
                    m_AdcId = adcId;
                }

                /// <summary>
                /// The ref parameter is only read; nothing is written back to the caller's
                /// variable.
                /// </summary>
                public Temperature(IDiagnostics.EAdcId adcId, ref float temperature)
                {
                    m_Temperature = temperature;
                    m_AdcId = adcId;
                }

                /// <summary>
                /// The raw value is divided by 8 and then multiplied by 0.0625 in floating point,
                /// so no fraction is lost. Example: raw 1600 gives 200, then 12.5. Raw 1601 gives
                /// 12.5078125.
                /// </summary>
                internal void ConfirmPositiveReceived(ref CEvCdbTempCnf evTempCnf)
                {
                    var temp = (Single)evTempCnf.m_Temp;
                    temp /= 8;
                    m_Temperature = temp * 0.0625f;

                    // The status is read from the confirmation viewed as CEvCdbCnf, and the unique
                    // id from the original confirmation's handle.
                    CEvCdbCnf evCdbCnf = evTempCnf;
                    ConfirmReceived(evCdbCnf.m_Status, evTempCnf.m_Handle.m_UniqueId);

                    var str = "Temperature.m_Temperature: " + m_Temperature.ToString();
                    Log(str, null, TraceEventType.Information, EVerbosity.Verbose);
                }

                /// <summary>
                /// The raw value is scaled by 0.03125, and any result above 200 is folded to a
                /// negative value by subtracting 512. Example: raw 1600 gives 50. Raw 6400 gives
                /// exactly 200 and stays positive. Raw 16000 gives 500, which becomes -12.
                /// </summary>
                internal void ConfirmPositiveReceived(ref CEvCdbTempWithMeasPtCnf evTempCnf)
                {
                    m_Temperature = (Single)evTempCnf.m_Temp;
                    
                    m_Temperature *= 0.03125f;

                    if (m_Temperature > 200)
                    {
                        m_Temperature = -(512 - m_Temperature);
                    }

                    CEvCdbCnf evCdbCnf = evTempCnf;
                    ConfirmReceived(evCdbCnf.m_Status, evTempCnf.m_Handle.m_UniqueId);

                    var str = "Temperature.m_Temperature: " + m_Temperature.ToString();
                    Log(str, null, TraceEventType.Information, EVerbosity.Verbose);
                }

                /// <summary>
                /// The request type depends on IsHighAccMeasAndSrcSupported, and only the
                /// measurement-point variant carries m_AdcId. Each request type is answered by the
                /// matching ConfirmPositiveReceived overload with its own scaling.
                /// </summary>
                public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("Temperature.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.Critical);
                        return EStatus.Uninitialized;
                    }

                    base.Send(delWaitForConfirmation);

                    // Declaring the variable as the base request type lets both variants share the
                    // serialize, transmit and block steps below.
                    EvCdbReq evTempReq;
                    if (IsHighAccMeasAndSrcSupported)
                    {
                        evTempReq = new CEvCdbTempWithMeasPtReq
                        {
                            m_Handle = { m_UniqueId = m_RequestId, m_Channel = 0, m_PcrId = 0 },
                            m_AdcId = m_AdcId
                        };
                    }
                    else
                    {
                        evTempReq = new CEvCdbTempReq
                        {
                            m_Handle = { m_UniqueId = m_RequestId, m_Channel = 0, m_PcrId = 0 }
                        };
                    }

                    IntPtr evPtr = evTempReq.Serialize();
                    DelegateTransmitRequesterType del = null;
                    lock (MApiManagerLock)
                    {
                        del = _mDelTransmitRequester; //locally copying delegate is desired
                    }
                    if (0 != del(EScClient.Cdb, evTempReq.m_Handle.m_UniqueId, evPtr, evTempReq.SizeOf(), true))
                    {
                        Log("Temperature.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.Verbose);
                        RemoveUniqueIdReference();
                        return EStatus.TransmitFailed;
                    }
                    Block(Timeout);

                    return m_Status;
                }
            }//class

            public sealed partial class SoftwareRevision : SyncConfirmation, IHrdwCfg.ISoftwareRevision
            {
                public string m_SoftwareRevision { get; set; }

                public SoftwareRevision()
                {
                    // Starts empty, so a request that never gets a confirmation leaves an empty
                    // revision string.
                    m_SoftwareRevision = string.Empty;
                }

                /// <summary>
                /// Decodes the whole byte array as ASCII. Trailing zero bytes stay in the string as
                /// NUL characters, and bytes above 0x7F become '?'. The string is stored before
                /// ConfirmReceived runs, so it is already set when the confirmation is passed on.
                /// </summary>
                internal void ConfirmPositiveReceived(EStatus evConfirmStatus, ref CEvCdbSoftwareRevisionCnf evSoftwareRevisionCnf)
                {
                    m_SoftwareRevision = System.Text.Encoding.ASCII.GetString(evSoftwareRevisionCnf.m_SoftwareRevision, 0, evSoftwareRevisionCnf.m_SoftwareRevision.Length);

                    CEvCdbCnf evCdbCnf = evSoftwareRevisionCnf;
                    ConfirmReceived(evCdbCnf.m_Status, evSoftwareRevisionCnf.m_Handle.m_UniqueId);

                    var str = "\nCalCfgSoftwareRevision.m_SoftwareRevision: " + m_SoftwareRevision;
                    Log(str, null, TraceEventType.Information, EVerbosity.Verbose);
                }
            }//class
        }
    }
}
