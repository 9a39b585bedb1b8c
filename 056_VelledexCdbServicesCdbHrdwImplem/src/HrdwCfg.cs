/*
 * Applies a requested hardware selection and mode to one terminal pair, checks the resulting power
 * supply and loop by measurement, records the result in m_listTerminalStatus and reports a final
 * EStatus through Callback. SetHrdwConfig calls ApplyHrdwConfig, which sends configuration and
 * diagnostic requests, writes the last request status through its ref parameter and returns a
 * ConfigOutcome. SetHrdwConfig then turns that outcome into status flags, a voltage bleed-off, a
 * rebuilt status list or a switch to No Comm, No Diags mode. Both methods share the requested
 * fields (_mHrdwSel, _mMode, _mTermPairSelected, _mExpectedTopology) and the current ones
 * (_mCurrentHrdwSel, _mCurrentMode), and ApplyHrdwConfig adds and removes bits in _mHrdwSel as it
 * goes. Status edits for the chosen pair index m_listTerminalStatus by (int)_mTermPairSelected, so
 * the list must already hold an entry at that index.
 */
#region

using System.Diagnostics;
using System.Threading;
using Velledex.CdbServices.CdbHrdwInterfaces;

#endregion

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        #region Nested Types

        public sealed partial class HrdwCfg
        {
            #region Nested type: HrdwCfgApi

            public sealed partial class HardwareCfg : IHrdwCfg.IHardwareCfg, ICdbHardwareConfigurationApi
            {
                #region Private Types

                /// <summary>
                /// Number of entries written when the status list is rebuilt. It is used both when
                /// the mode is forced to No Comm, No Diags and when a request failure replaces
                /// every pair's status with the same template.
                /// </summary>
                private const int TerminalStatusEntryCount = 4;

                /// <summary>
                /// Result of ApplyHrdwConfig that tells SetHrdwConfig which recovery to run. The
                /// numeric EStatus travels separately through the ref parameter, so a Failed
                /// outcome can come with retStatus still Success when a measurement, not a request,
                /// was rejected.
                /// </summary>
                private enum ConfigOutcome
                {
                    /// <summary>
                    /// No recovery; the status list is left as ApplyHrdwConfig wrote it.
                    /// </summary>
                    Done,
                    /// <summary>
                    /// A Bp selection was enabled while _mCurrentMode reads NoCommNoDiags;
                    /// SetHrdwConfig overwrites the selected pair's status with Bad.
                    /// </summary>
                    ModeMismatch,
                    /// <summary>
                    /// Measurements rejected the detected topology or supply; SetHrdwConfig bleeds
                    /// off the supply voltage and keeps the flags already recorded.
                    /// </summary>
                    BleedOff,
                    /// <summary>
                    /// A request failed or the measured supply was bad; SetHrdwConfig may rebuild
                    /// the list and then commands No Comm, No Diags mode.
                    /// </summary>
                    Failed
                }

                #endregion

                #region Private Member Functions

                /// <summary>
                /// Drives one configuration pass: ApplyHrdwConfig does the work, the switch applies
                /// the recovery for its outcome, a pending fault indication can then override the
                /// result, and Callback receives the final status. Done has no case and goes
                /// straight to the shared tail.
                /// </summary>
                private void SetHrdwConfig(object instance)
                {
                    // ApplyHrdwConfig overwrites this through ref with the status of each request
                    // it sends, so after it returns this holds the last request's status; on
                    // outcomes decided by measurements it is still Success.
                    var retStatus = EStatus.Success;

                    switch (ApplyHrdwConfig(ref retStatus))
                    {
                        case ConfigOutcome.ModeMismatch:
                            // The sub-status is replaced, not ORed, so any good or network flags
                            // written earlier in this pass are dropped; the pair then reads Bad
                            // with PsBad, NoVditPwrSignal and NoNetworkDetected.
                            m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus = IHrdwCfg.EConfigSubStatus.PsBad;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.NoVditPwrSignal;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.NoNetworkDetected;
                            break;
                        case ConfigOutcome.BleedOff:
                            // retStatus keeps the value ApplyHrdwConfig left. BleedOff is only
                            // returned after every request of the pass succeeded, so Callback
                            // receives Success and the rejection shows only in the selected pair's
                            // status flags.
                            BleedOffVoltageForHartPowerSupply();
                            break;
                        case ConfigOutcome.Failed:
                            // Failed covers two cases: a request returned an error, or a
                            // measurement check marked the pair Bad with retStatus still Success.
                            // Only the first case rebuilds the list; both cases end by commanding
                            // No Comm, No Diags mode.
                            Log("HrdwCfg(): Returning with bad status. Status: " + retStatus, null,
                                TraceEventType.Information, EVerbosity.Deeper);
                            // Template status for the rebuilt list below. Its status and
                            // sub-status fields are copied into the new entries.
                            IHrdwCfg.TermStatus terminalStatus = new IHrdwCfg.TermStatus
                            {
                                status = IHrdwCfg.EConfigStatus.Bad
                            };

                            // Picks the template sub-status from the error. Example:
                            // ErrorLimitedCommunication gives SelectedBad; an error whose numeric
                            // value lies strictly between ErrorVerlRtryDvrBusy and
                            // ErrorInvldHstRtryDlrBusy gives VoltageReadBack; any other error
                            // gives FailToCommunicate. With Success the sub-status keeps its
                            // default value.
                            if (retStatus == EStatus.ErrorDegradedCommunication ||
                                retStatus == EStatus.ErrorLimitedCommunication ||
                                retStatus == EStatus.ErrorValveDetected)
                                terminalStatus.subStatus = IHrdwCfg.EConfigSubStatus.SelectedBad;
                            else if (retStatus > EStatus.ErrorVerlRtryDvrBusy &&
                                     retStatus < EStatus.ErrorInvldHstRtryDlrBusy)
                                terminalStatus.subStatus = IHrdwCfg.EConfigSubStatus.VoltageReadBack;
                            else if (retStatus != EStatus.Success)
                                terminalStatus.subStatus = IHrdwCfg.EConfigSubStatus.FailToCommunicate;

                            // Only a request error discards the per-pair results: the list is
                            // cleared and refilled with TerminalStatusEntryCount copies of the
                            // template, so all pairs report the same Bad status. A measurement
                            // failure, with retStatus Success, keeps the detailed flags already
                            // written for the selected pair.
                            if (retStatus != EStatus.Success)
                            {
                                m_listTerminalStatus.Clear();

                                for (var id = 0; id < TerminalStatusEntryCount; id++)
                                {
                                    if (m_listTerminalStatus.Count >= TerminalStatusEntryCount) break;

                                    // Each entry copies only status and subStatus from the
                                    // template; other TermStatus members keep their defaults.
                                    var pairStatus = new IHrdwCfg.TermStatus();
                                    pairStatus.status = terminalStatus.status;
                                    pairStatus.subStatus = terminalStatus.subStatus;
                                    m_listTerminalStatus.Add(pairStatus);
                                }
                            }

                            Log("HrdwCfg(): Setting No Comm, No Diags Mode", null,
                                TraceEventType.Information, EVerbosity.Deep);
                            // Commanded on both Failed cases, after the list has been settled, so
                            // the hardware is left in No Comm, No Diags whatever the cause.
                            IHrdwCfg.ISetMode noCommNoDiagsMode = new HrdwCfg.SetMode(IHrdwCfg.EHrdwSel.NoCommNoDiags,
                                IHrdwCfg.EMode.NoCommNoDiags);
                            noCommNoDiagsMode.Send();
                            break;
                    }

                    // Detaches CdbIndicationHandler from evStatusIndicationReceived once the
                    // configuration requests are finished, before the fault flag is read and reset
                    // below.
                    _miCdbStatus.evStatusIndicationReceived -= CdbIndicationHandler;
                    // A fault state indication seen while a Bp selection was requested overrides
                    // the outcome above: the selected pair gets the same Bad flags as ModeMismatch
                    // and the hardware is commanded to No Comm, No Diags. This also runs after a
                    // Done outcome.
                    if ((_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == IHrdwCfg.EHrdwSel.Bp && _mFaultStateIndicationReceived)
                    {
                        m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                        m_listTerminalStatus[(int)_mTermPairSelected].subStatus = IHrdwCfg.EConfigSubStatus.PsBad;
                        m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                            IHrdwCfg.EConfigSubStatus.NoVditPwrSignal;
                        m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                            IHrdwCfg.EConfigSubStatus.NoNetworkDetected;
                        Log("HrdwCfg(): CDB Indication, setting No Comm, No Diags Mode", null,
                            TraceEventType.Information, EVerbosity.Deeper);
                        IHrdwCfg.ISetMode noCommHrdwCfg = new HrdwCfg.SetMode(IHrdwCfg.EHrdwSel.NoCommNoDiags,
                            IHrdwCfg.EMode.NoCommNoDiags);
                        noCommHrdwCfg.Send();
                    }

                    // The flag is reset here so the next pass starts clear. When an indication was
                    // seen, ErrorHardware is passed to Callback as Success; every other status
                    // passes through unchanged, whether or not the Bp block above ran.
                    if (_mFaultStateIndicationReceived)
                    {
                        _mFaultStateIndicationReceived = false;
                        switch (retStatus)
                        {
                            case EStatus.ErrorHardware:
                                retStatus = EStatus.Success;
                                break;
                            default:
                                break;
                        }
                    }

                    // Single exit of the pass: the caller gets the numeric result here and reads
                    // per-pair details from m_listTerminalStatus.
                    Callback(retStatus);
                }

                /// <summary>
                /// Chooses among three ways to reach the requested configuration and returns how
                /// SetHrdwConfig should finish. A requested NoCommNoDiags mode resets the list;
                /// when the Bp bits and the mode family are unchanged the configuration is
                /// re-enabled without re-measuring the terminals; otherwise all terminal pairs are
                /// measured and validated first. When a Bp selection ends up enabled and
                /// _mCdb2Present is set, the supply and loop of the Primary (Ff) or Secondary
                /// (Hart) pair are checked by measurement. A failing request returns Failed at
                /// once, with its status left in retStatus.
                /// </summary>
                private ConfigOutcome ApplyHrdwConfig(ref EStatus retStatus)
                {
                    // Network flag ORed into the Bad sub-statuses below. It stays
                    // NoNetworkDetected unless the full measurement path finds the selected pair's
                    // sub-status equal to exactly HartNetworkDetected or FfNetworkDetected; a
                    // sub-status that carries other bits as well keeps the default.
                    var errorFlag = IHrdwCfg.EConfigSubStatus.NoNetworkDetected;

                    // Leaving a Bp selection while online for a plain NoCommNoDiags selection
                    // first bleeds off the supply voltage. Example: current selection has Bp,
                    // current mode OnlineValve, requested selection exactly NoCommNoDiags, so the
                    // bleed-off runs; if it fails the pass stops with Failed before any mode
                    // change.
                    if ((_mCurrentHrdwSel & IHrdwCfg.EHrdwSel.Bp) == IHrdwCfg.EHrdwSel.Bp &&
                        (_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == 0 &&
                        (_mCurrentMode == IHrdwCfg.EMode.OnlineTransmitter ||
                         _mCurrentMode == IHrdwCfg.EMode.OnlineValve) &&
                        _mHrdwSel == IHrdwCfg.EHrdwSel.NoCommNoDiags)
                    {
                        retStatus = BleedOffVoltageForHartPowerSupply();

                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                    }

                    // A requested NoCommNoDiags mode whose selection lacks the NoCommNoDiags bit
                    // is sent with that selection instead. On success the list is reset to
                    // TerminalStatusEntryCount entries with status Good and a default sub-status,
                    // and no measurement follows.
                    if (_mMode == IHrdwCfg.EMode.NoCommNoDiags &&
                        (_mHrdwSel & IHrdwCfg.EHrdwSel.NoCommNoDiags) == 0)
                    {
                        IHrdwCfg.ISetMode hrdwCfg = new HrdwCfg.SetMode(IHrdwCfg.EHrdwSel.NoCommNoDiags,
                            IHrdwCfg.EMode.NoCommNoDiags);
                        // A failed Send ends the pass before the list is cleared, so the old
                        // per-pair statuses remain for SetHrdwConfig's failure handling.
                        retStatus = hrdwCfg.Send();

                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;

                        m_listTerminalStatus.Clear();

                        for (var id = 0; id < TerminalStatusEntryCount; id++)
                        {
                            if (m_listTerminalStatus.Count >= TerminalStatusEntryCount) break;

                            var pairStatus = new IHrdwCfg.TermStatus();
                            pairStatus.status = IHrdwCfg.EConfigStatus.Good;
                            m_listTerminalStatus.Add(pairStatus);
                        }

                        return ConfigOutcome.Done;
                    }

                    // True when both the current and the requested mode are online, for example
                    // OnlineTransmitter to OnlineValve.
                    var verifyNonSCSelected =
                        (_mCurrentMode == IHrdwCfg.EMode.OnlineTransmitter ||
                         _mCurrentMode == IHrdwCfg.EMode.OnlineValve) &&
                        (_mMode == IHrdwCfg.EMode.OnlineTransmitter ||
                         _mMode == IHrdwCfg.EMode.OnlineValve);
                    // True when both the current and the requested mode are offline short or open
                    // circuit; with the flag above it tells whether the mode stays within its
                    // family.
                    var verifySCSelected = (_mCurrentMode == IHrdwCfg.EMode.OfflineShortCircuit ||
                                            _mCurrentMode == IHrdwCfg.EMode.OfflineOpenCircuit) &&
                                           (_mMode == IHrdwCfg.EMode.OfflineShortCircuit ||
                                            _mMode == IHrdwCfg.EMode.OfflineOpenCircuit);

                    // Fast path: the Bp bits are requested, already current, and the mode stays
                    // within its family, so the terminals are not re-measured. Example: current
                    // OnlineTransmitter with Bp and requested OnlineValve with the same Bp bits
                    // takes this path; OnlineTransmitter to OfflineShortCircuit does not.
                    if ((_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == (_mCurrentHrdwSel & IHrdwCfg.EHrdwSel.Bp) &&
                        (_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == IHrdwCfg.EHrdwSel.Bp &&
                        (verifyNonSCSelected || verifySCSelected))
                    {
                        // Any difference outside the Bp bits passes through No Comm, No Diags
                        // first, so the new selection is enabled from that mode rather than from
                        // the old selection.
                        if (_mHrdwSel != _mCurrentHrdwSel)
                        {
                            Log(
                                "HrdwCfg(): Setting mode to NO_COMM, NO_DIAGS as hardware selection does not match with previous one",
                                null, TraceEventType.Information, EVerbosity.Deep);
                            IHrdwCfg.ISetMode hrdwCfg = new HrdwCfg.SetMode(IHrdwCfg.EHrdwSel.NoCommNoDiags,
                                IHrdwCfg.EMode.NoCommNoDiags);
                            retStatus = hrdwCfg.Send();

                            if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        }

                        Log("HrdwCfg(): Good Config. Applying...");

                        // On the Secondary pair with NcScBypass or an expected transmitter, the
                        // _HrdwSelFor167Ohms bits are added; the test adds them only when none of
                        // them is set, so a partly set mask is left as it is.
                        if (_mTermPairSelected == IHrdwCfg.ETermPairIdentifier.Secondary &&
                            ((_mHrdwSel & IHrdwCfg.EHrdwSel.NcScBypass) == IHrdwCfg.EHrdwSel.NcScBypass ||
                             _mExpectedTopology == IHrdwCfg.EExpectedTopology.Transmitter))
                        {
                            if ((_mHrdwSel & _HrdwSelFor167Ohms) == 0) _mHrdwSel |= _HrdwSelFor167Ohms;
                        }
                        else if (_mTermPairSelected == IHrdwCfg.ETermPairIdentifier.Secondary &&
                                 _mExpectedTopology == IHrdwCfg.EExpectedTopology.Valve)
                        {
                            // For an expected valve on the Secondary pair, Bp59037R is added and
                            // the DAC output is started at _mDacCurrent, the value that later
                            // valve checks compare the loop current with.
                            _mHrdwSel |= IHrdwCfg.EHrdwSel.Bp59037R;
                            IDiagnostics.IStartDacOutput dacOutput =
                                new Diagnostics.StartDacOutput(_mDacCurrent, _mDacCurrent, 1,
                                    IDiagnostics.EOutOpts.None);
                            retStatus = dacOutput.Send();

                            if (retStatus != EStatus.Success) return ConfigOutcome.Failed;

                            // Blocks the calling thread for one second after the DAC output starts
                            // and before the configuration is enabled.
                            Thread.Sleep(1000);
                        }

                        Log("HrdwCfg(): Setting requested mode with requested parameters now", null,
                            TraceEventType.Information, EVerbosity.Deep);
                        // Enables the possibly widened _mHrdwSel with the range checks. On success
                        // the pass goes on to the supply verification below when _mCdb2Present is
                        // set, otherwise it ends with Done.
                        retStatus = EnableConfigurationWithRangeChecks();

                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        // A Bp selection with _mCurrentMode reading NoCommNoDiags at this point is
                        // reported as ModeMismatch, and SetHrdwConfig then marks the pair Bad.
                        if (_mCurrentMode == IHrdwCfg.EMode.NoCommNoDiags &&
                            (_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == IHrdwCfg.EHrdwSel.Bp)
                            return ConfigOutcome.ModeMismatch;
                    }
                    else
                    {
                        // Full path: every terminal pair is measured first; the selected entry is
                        // read right after to pick errorFlag.
                        retStatus = AllTerminalPairMeasurements();

                        if (retStatus != EStatus.Success)
                        {
                            Log("HrdwCfg(): All terminals Status failed", null);
                            return ConfigOutcome.Failed;
                        }

                        if (m_listTerminalStatus[(int)_mTermPairSelected].subStatus ==
                            IHrdwCfg.EConfigSubStatus.HartNetworkDetected)
                            errorFlag = IHrdwCfg.EConfigSubStatus.HartNetworkDetected;
                        else if (m_listTerminalStatus[(int)_mTermPairSelected].subStatus ==
                                 IHrdwCfg.EConfigSubStatus.FfNetworkDetected)
                            errorFlag = IHrdwCfg.EConfigSubStatus.FfNetworkDetected;

                        VerifyPrimaryTermianlPairStatus();
                        // Voltage range checks run only when the selected pair may proceed, no Bp
                        // bit is requested, and at least one bound is finite. Example:
                        // _mVoltRChkLo = -infinity and _mVoltRChkHi = +infinity skip the check; a
                        // finite low bound alone is enough to run it.
                        if (IsSelectedTerminalStatusValidToProceed() &&
                            (_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == 0)
                            if (!float.IsNegativeInfinity(_mVoltRChkLo) ||
                                !float.IsPositiveInfinity(_mVoltRChkHi))
                            {
                                retStatus = VerifyVoltageRangeChecks();

                                if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                            }

                        // Captured once, before the status edits below change the selected entry.
                        var nonSelectedTerminalPairStatusValid = IsNonSelectedTerminalPairStatusValid();

                        // Decision table: selected valid and non-selected invalid gives Bad with
                        // NonSelectedBad and errorFlag, or Good when _mForceConfig is set;
                        // selected invalid only adds NonSelectedBad. When the non-selected pairs
                        // are valid the status is not touched here.
                        if (IsSelectedTerminalStatusValidToProceed())
                        {
                            if (!nonSelectedTerminalPairStatusValid)
                            {
                                if (!_mForceConfig)
                                {
                                    m_listTerminalStatus[(int)_mTermPairSelected].status =
                                        IHrdwCfg.EConfigStatus.Bad;
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                        IHrdwCfg.EConfigSubStatus.NonSelectedBad;
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                                }
                                else
                                {
                                    m_listTerminalStatus[(int)_mTermPairSelected].status =
                                        IHrdwCfg.EConfigStatus.Good;
                                }
                            }
                        }
                        else
                        {
                            if (!nonSelectedTerminalPairStatusValid)
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.NonSelectedBad;
                        }

                        // Taken after the edits above and before BadContinue is turned into Bad,
                        // so that downgrade does not change the decision below.
                        var selectedTerminalStatusValidToProceed = IsSelectedTerminalStatusValidToProceed();

                        // BadContinue is stored as plain Bad for the caller.
                        if (m_listTerminalStatus[(int)_mTermPairSelected].status ==
                            IHrdwCfg.EConfigStatus.BadContinue)
                            m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;

                        // Applies the configuration: a pair-specific preparation first, then the
                        // range-checked enable. A selection without Bp ends with Done; with Bp it
                        // falls through to the supply verification.
                        if (selectedTerminalStatusValidToProceed)
                        {
                            Log("HrdwCfg(): Good Config. Applying...");
                            if (_mTermPairSelected == IHrdwCfg.ETermPairIdentifier.Secondary &&
                                ((_mHrdwSel & IHrdwCfg.EHrdwSel.NcScBypass) == IHrdwCfg.EHrdwSel.NcScBypass ||
                                 _mExpectedTopology == IHrdwCfg.EExpectedTopology.Transmitter))
                            {
                                if ((_mHrdwSel & _HrdwSelFor167Ohms) == 0)
                                    _mHrdwSel |= _HrdwSelFor167Ohms;

                                // Chooses where the powerup current is measured: No4UstLoop when
                                // _mHartPsCurrentMeasNotAllowed is set, otherwise
                                // From4to20MaPwrSource. The enable then waits for device powerup
                                // on that measurement, passing _mCurrRChkLo and 3000.
                                var current = _mHartPsCurrentMeasNotAllowed
                                    ? IDiagnostics.ECurrentMeasPt.No4UstLoop
                                    : IDiagnostics.ECurrentMeasPt.From4to20MaPwrSource;
                                IDiagnostics.ICurrent measurement = new Diagnostics.Current(current, true);
                                retStatus = EnableConfigurationWithoutRangeChecksAndWaitForDevicePowerup(
                                    measurement, _mCurrRChkLo, 3000);
                                if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                            }
                            else if (_mTermPairSelected == IHrdwCfg.ETermPairIdentifier.Secondary &&
                                     _mExpectedTopology == IHrdwCfg.EExpectedTopology.Valve)
                            {
                                // Same valve preparation as the fast path, but the DAC start is
                                // followed by an enable that waits on the No168OhmLoop current
                                // instead of a fixed sleep.
                                _mHrdwSel |= IHrdwCfg.EHrdwSel.Bp59037R;
                                IDiagnostics.IStartDacOutput dacOutput =
                                    new Diagnostics.StartDacOutput(_mDacCurrent, _mDacCurrent, 1,
                                        IDiagnostics.EOutOpts.None);
                                retStatus = dacOutput.Send();

                                if (retStatus != EStatus.Success) return ConfigOutcome.Failed;

                                IDiagnostics.ICurrent measurement = new Diagnostics.Current(
                                    IDiagnostics.ECurrentMeasPt.No168OhmLoop, true);
                                retStatus = EnableConfigurationWithoutRangeChecksAndWaitForDevicePowerup(
                                    measurement, _mCurrRChkLo, 3000);

                                if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                            }
                            else if (_mTermPairSelected == IHrdwCfg.ETermPairIdentifier.Primary &&
                                     (_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == IHrdwCfg.EHrdwSel.Bp)
                            {
                                // On the Primary pair with Bp, No595osr and BpExternalPs are ORed
                                // into the selection that the range-checked enable below applies.
                                _mHrdwSel |= IHrdwCfg.EHrdwSel.No595osr | IHrdwCfg.EHrdwSel.BpExternalPs;
                            }
                            else if (_mTermPairSelected == IHrdwCfg.ETermPairIdentifier.Auxiliary
                                     && (_mHrdwSel & _HrdwSelFor167Ohms) != 0)
                            {
                                // On the Auxiliary pair with any _HrdwSelFor167Ohms bit, the
                                // enable waits on the power supply output voltage, passing
                                // _mVoltRChkLo and the external-supply timeout constant.
                                IDiagnostics.IDcVoltage volt = new Diagnostics.DcVoltage(
                                    IDiagnostics.EVoltMeasPt.PwrSupplyOutput);
                                retStatus = EnableConfigurationWithoutRangeChecksAndWaitForDevicePowerup(
                                    volt, _mVoltRChkLo,
                                    MaxTimeoutTransmiterForValidAnalogOutputForExternalPowerSupply);
                                if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                            }

                            Log("HrdwCfg(): Setting requested mode with requested parameters now", null,
                                TraceEventType.Information, EVerbosity.Deep);
                            retStatus = EnableConfigurationWithRangeChecks();

                            if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                            if (_mCurrentMode == IHrdwCfg.EMode.NoCommNoDiags &&
                                (_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == IHrdwCfg.EHrdwSel.Bp)
                                return ConfigOutcome.ModeMismatch;
                            // Without Bp no supply verification applies, so the pass ends here;
                            // with Bp it continues to the checks below.
                            if ((_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) != IHrdwCfg.EHrdwSel.Bp)
                                return ConfigOutcome.Done;
                        }
                        else if (m_listTerminalStatus[(int)_mTermPairSelected].status ==
                                 IHrdwCfg.EConfigStatus.Bad)
                        {
                            return ConfigOutcome.Failed;
                        }
                        else
                        {
                            return ConfigOutcome.Done;
                        }
                    }

                    // Ff supply verification for the Primary pair: three readings are requested
                    // asynchronously and collected in one wait, the pair is classified as no
                    // power, disabled, short circuit, current exceeded or current limited, and a
                    // network detection runs last.
                    if (_mCdb2Present && (_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == IHrdwCfg.EHrdwSel.Bp &&
                        _mTermPairSelected == IHrdwCfg.ETermPairIdentifier.Primary)
                    {
                        Log("HrdwCfg(): Applied Good Config. Verify Power Supply", null,
                            TraceEventType.Warning, EVerbosity.Deeper);
                        // One Increment is made before each asynchronous Send that reports to
                        // ConfirmationReceived; a request added here needs its own Increment
                        // before its Send.
                        var blockingCounter = new BlockingCount();
                        IDiagnostics.IDcVoltage supplyInputVoltage =
                            new Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.FfPwrSupplyInput);
                        blockingCounter.Increment();
                        retStatus = supplyInputVoltage.Send(blockingCounter.ConfirmationReceived);
                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        IDiagnostics.IDcVoltage internalResistorVoltage =
                            new Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.FfInternalResistor);
                        blockingCounter.Increment();
                        retStatus = internalResistorVoltage.Send(blockingCounter.ConfirmationReceived);
                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        IDiagnostics.ICurrent measurement = new Diagnostics.Current(
                            IDiagnostics.ECurrentMeasPt.FfPwrSource,
                            true);

                        if ((_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == IHrdwCfg.EHrdwSel.Bp)
                        {
                            blockingCounter.Increment();
                            retStatus = measurement.Send(blockingCounter.ConfirmationReceived);
                            if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        }

                        // Waits for the queued confirmations with the internal-supply timeout; the
                        // m_Voltage and m_Current fields are read only after this returns Success.
                        retStatus = blockingCounter.BlockExecutionAndGetStatus(
                            MaxTimeoutTransmiterForValidAnalogOutputForInternalPowerSupply);
                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        var measuredVoltage = supplyInputVoltage.m_Voltage;
                        var measuredUpperTerminalOfInternalResistor = internalResistorVoltage.m_Voltage;
                        var measuredCurrent = measurement.m_Current;
                        float maxTerminalVoltageForCurrentLimited;
                        float maxCurrentForCurrentLimited;
                        float maxCurrentForCurrentExceeded;

                        // Revision 0 is treated like FfHardwareMajorRevision3 or later. Both
                        // branches use 8 for the two current-related limits; only the
                        // terminal-voltage limit for the current-limited case differs.
                        if (_mHwMajorRevision >= FfHardwareMajorRevision3 || _mHwMajorRevision == 0)
                        {
                            maxTerminalVoltageForCurrentLimited =
                                FfTerminalVoltageMaxForCurrentLimitedRev3;
                            maxCurrentForCurrentLimited = 8f;
                            maxCurrentForCurrentExceeded = 8f;
                        }
                        else
                        {
                            maxTerminalVoltageForCurrentLimited =
                                FfTerminalVoltageMaxForCurrentLimited;
                            maxCurrentForCurrentLimited = 8f;
                            maxCurrentForCurrentExceeded = 8f;
                        }

                        // No supply at all: the input voltage is zero and the current is zero
                        // within tolerance 1. The sub-status is replaced, not ORed, so it lists
                        // only PsBad, NoVditPwrSignal and errorFlag.
                        if (IsZero(measuredVoltage) && IsZero(measuredCurrent, 1f))
                        {
                            m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                IHrdwCfg.EConfigSubStatus.PsBad;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.NoVditPwrSignal;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                            Log("HrdwCfg(): Bad Config. No voltage at Power terminals, Power supply disabled",
                                null);
                            return ConfigOutcome.Failed;
                        }

                        var psDisabled = false;

                        // psDisabled is decided only for the offline modes: OfflineShortCircuit
                        // with zero current (tolerance 1), or OfflineOpenCircuit with a non-zero
                        // current below VfPosCurrentMaxForOpenCircuit. In every other mode it
                        // stays false and the disabled check below cannot fire.
                        switch (_mMode)
                        {
                            case IHrdwCfg.EMode.OfflineShortCircuit:
                                if (IsZero(measuredCurrent, 1f)) psDisabled = true;
                                break;
                            case IHrdwCfg.EMode.OfflineOpenCircuit:
                                if (!IsZero(measuredCurrent, 1f) &&
                                    measuredCurrent < VfPosCurrentMaxForOpenCircuit)
                                    psDisabled = true;
                                break;
                        }

                        // Disabled supply: the input voltage matches the internal resistor voltage
                        // and the mode check above agreed.
                        if (IsSame(measuredVoltage, measuredUpperTerminalOfInternalResistor) && psDisabled)
                        {
                            m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                IHrdwCfg.EConfigSubStatus.PsBad;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.PsDisabled;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                            Log("HrdwCfg(): Bad Config. Power supply disabled", null);
                            return ConfigOutcome.Failed;
                        }

                        // Above FfPowerSupplyCurrentLimited the internal resistor voltage picks
                        // the case. Example: a reading of 0.5 is zero within 1 and gives
                        // PsShortCircuit; 5 is at most 8 and gives PsCurrentExceeded; 9 adds only
                        // PsCurrentLimited when it is at most the revision's terminal-voltage
                        // limit, and checking goes on.
                        if (measuredCurrent > FfPowerSupplyCurrentLimited)
                        {
                            if (IsZero(measuredUpperTerminalOfInternalResistor, 1f))
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                    IHrdwCfg.EConfigSubStatus.PsBad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.PsShortCircuit;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                                Log("HrdwCfg(): Power Supply Short Circuit", null);
                                return ConfigOutcome.Failed;
                            }

                            // The internal resistor voltage is compared with
                            // maxCurrentForCurrentExceeded, which is 8 on both revisions.
                            if (measuredUpperTerminalOfInternalResistor <= maxCurrentForCurrentExceeded)
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                    IHrdwCfg.EConfigSubStatus.PsBad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.PsCurrentExceeded;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                                Log("HrdwCfg(): Power Supply Current Exceeded", null);
                                return ConfigOutcome.Failed;
                            }

                            // Current-limited is a warning: only the flag is ORed in, the status
                            // is not changed, and checking continues.
                            if (measuredUpperTerminalOfInternalResistor <= maxTerminalVoltageForCurrentLimited &&
                                measuredUpperTerminalOfInternalResistor > maxCurrentForCurrentLimited)
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.PsCurrentLimited;
                                Log("HrdwCfg(): Power Supply Current Limited", null);
                            }
                        }

                        // Network detection runs synchronously after the supply checks; a failed
                        // request ends the pass with Failed.
                        var detectNetwork = new Diagnostics.DetectNetwork();
                        retStatus = detectNetwork.Send();
                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;

                        // The sub-status is marked good: NoBlockExcecuted and Good are added and
                        // NoVditPwrSignal and UnknownFault are removed, while flags such as
                        // PsCurrentLimited stay. ClearSubStatus works through ref on the stored
                        // entry.
                        m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                            IHrdwCfg.EConfigSubStatus.NoBlockExcecuted;
                        ClearSubStatus(ref m_listTerminalStatus[(int)_mTermPairSelected].subStatus,
                            IHrdwCfg.EConfigSubStatus.NoVditPwrSignal);
                        ClearSubStatus(ref m_listTerminalStatus[(int)_mTermPairSelected].subStatus,
                            IHrdwCfg.EConfigSubStatus.UnknownFault);
                        m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                            IHrdwCfg.EConfigSubStatus.Good;
                        // An Ff network replaces NoNetworkDetected with FfNetworkDetected; any
                        // other result leaves the network bits unchanged.
                        if (detectNetwork.m_Network == IDiagnostics.ENetworkType.Ff)
                        {
                            ClearSubStatus(ref m_listTerminalStatus[(int)_mTermPairSelected].subStatus,
                                IHrdwCfg.EConfigSubStatus.NoNetworkDetected);
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.FfNetworkDetected;
                        }
                    }
                    else if (_mCdb2Present && (_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == IHrdwCfg.EHrdwSel.Bp &&
                             _mTermPairSelected == IHrdwCfg.ETermPairIdentifier.Secondary)
                    {
                        // Hart supply verification for the Secondary pair: after an optional
                        // powerup wait, four to six requests are queued on one BlockingCount, the
                        // readings are classified like the Ff branch, and the result is then
                        // checked against _mExpectedTopology and, with NcScBypass, used to pick a
                        // transmitter or valve setup.
                        Log("HrdwCfg(): Applied Good Config. Verify Power Supply", null,
                            TraceEventType.Warning, EVerbosity.Deeper);

                        // rev3167 holds when the revision is 0 or at least
                        // HartHardwareMajorRevision3 and every _HrdwSelFor167Ohms bit is selected;
                        // it decides whether the No4UstLoop current is measured and where the
                        // powerup current is read.
                        var rev3167 = (_mHwMajorRevision == 0 || _mHwMajorRevision >= HartHardwareMajorRevision3) &&
                                      (_mHrdwSel & _HrdwSelFor167Ohms) == _HrdwSelFor167Ohms;
                        // An expected transmitter is first given time to power up: the wait
                        // watches the chosen current, passing 2.5 and the internal-supply timeout.
                        if (_mExpectedTopology == IHrdwCfg.EExpectedTopology.Transmitter)
                        {
                            var current =
                                _mHartPsCurrentMeasNotAllowed || rev3167
                                    ? IDiagnostics.ECurrentMeasPt.No4UstLoop
                                    : IDiagnostics.ECurrentMeasPt.From4to20MaPwrSource;
                            IDiagnostics.ICurrent currentParameter = new Diagnostics.Current(current,
                                true);
                            retStatus = WaitForDevicePowerup(currentParameter, 2.5f,
                                MaxTimeoutTransmiterForValidAnalogOutputForInternalPowerSupply);
                            if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        }

                        var blockingCounter = new BlockingCount();
                        IDiagnostics.IDcVoltage supplyInputVoltage = new Diagnostics.DcVoltage(
                            IDiagnostics.EVoltMeasPt.HartPwrSupplyInput);
                        blockingCounter.Increment();
                        retStatus = supplyInputVoltage.Send(blockingCounter.ConfirmationReceived);
                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        IDiagnostics.IDcVoltage internalResistorVoltage = new Diagnostics.DcVoltage(
                            IDiagnostics.EVoltMeasPt.HartInternalResistor);
                        blockingCounter.Increment();
                        retStatus = internalResistorVoltage.Send(blockingCounter.ConfirmationReceived);
                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        var measurement = new Diagnostics.Current(
                            IDiagnostics.ECurrentMeasPt.From4to20MaPwrSource,
                            true);

                        // When the From4to20MaPwrSource current may not be measured, no request is
                        // queued and m_Current is set to 0; measuredCurrent is replaced from
                        // another reading after the wait.
                        if (!_mHartPsCurrentMeasNotAllowed)
                        {
                            blockingCounter.Increment();
                            retStatus = measurement.Send(blockingCounter.ConfirmationReceived);
                            if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        }
                        else
                        {
                            measurement.m_Current = 0;
                        }

                        IDiagnostics.ICurrent measurement167 = new Diagnostics.Current(
                            IDiagnostics.ECurrentMeasPt.No168OhmLoop, true);
                        blockingCounter.Increment();
                        retStatus = measurement167.Send(blockingCounter.ConfirmationReceived);
                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        var measurement4ua = new Diagnostics.Current(
                            IDiagnostics.ECurrentMeasPt.No4UstLoop,
                            true);

                        // NaN marks that no No4UstLoop reading exists. The transmitter and
                        // NcScBypass checks use float.IsNaN on it to choose MaxTransmitterCurrent
                        // with measuredCurrent, instead of MaxTransmitterCurrentForInternalAmmeter
                        // with this reading.
                        if (rev3167)
                        {
                            blockingCounter.Increment();
                            retStatus = measurement4ua.Send(blockingCounter.ConfirmationReceived);
                            if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        }
                        else
                        {
                            measurement4ua.m_Current = float.NaN;
                        }

                        var detectNetwork = new Diagnostics.DetectNetwork();
                        blockingCounter.Increment();
                        retStatus = detectNetwork.Send(blockingCounter.ConfirmationReceived);
                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;

                        // Collects the queued confirmations: four always (two voltages, the
                        // No168OhmLoop current and network detection), one more when the
                        // From4to20MaPwrSource current is allowed and one more when rev3167 holds.
                        retStatus = blockingCounter.BlockExecutionAndGetStatus(
                            MaxTimeoutTransmiterForValidAnalogOutputForInternalPowerSupply);
                        if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                        var measuredVoltage = supplyInputVoltage.m_Voltage;
                        var measuredUpperTerminalOfInternalResistor = internalResistorVoltage.m_Voltage;
                        var measuredCurrent = measurement.m_Current;
                        var measured167CurrentWhenInternalIsSelected = measurement167.m_Current;
                        var measured4UstCurrentWhenInternalIsSelected = measurement4ua.m_Current;

                        // Without the From4to20MaPwrSource reading, measuredCurrent comes from the
                        // No4UstLoop reading when Bp59037R is not selected and from the
                        // No168OhmLoop reading when it is.
                        if (_mHartPsCurrentMeasNotAllowed)
                            measuredCurrent = (_mHrdwSel & IHrdwCfg.EHrdwSel.Bp59037R) == 0
                                ? measured4UstCurrentWhenInternalIsSelected
                                : measured167CurrentWhenInternalIsSelected;

                        float maxTerminalVoltageForCurrentLimited;
                        float maxPoweredPsCurrent;
                        float maxPotentialInternalAnelogOutForCurrentLimited;

                        // Revision 0 counts as HartHardwareMajorRevision3 or later. Newer hardware
                        // uses 7 for both thresholds the internal resistor voltage is compared
                        // with, older hardware 6.
                        if (_mHwMajorRevision >= HartHardwareMajorRevision3 || _mHwMajorRevision == 0)
                        {
                            maxTerminalVoltageForCurrentLimited = HartPowerSupplyTerminalVoltageMaxForCurrentLimitedRev3;
                            maxPoweredPsCurrent = 7f;
                            maxPotentialInternalAnelogOutForCurrentLimited = 7f;
                        }
                        else
                        {
                            maxTerminalVoltageForCurrentLimited =
                                HartPowerSupplyTerminalVoltageMaxForCurrentLimited;
                            maxPoweredPsCurrent = 6f;
                            maxPotentialInternalAnelogOutForCurrentLimited = 6f;
                        }

                        // No supply: voltage and current both zero at the default IsZero
                        // tolerance; the sub-status is replaced the same way as in the Ff branch.
                        if (IsZero(measuredVoltage) && IsZero(measuredCurrent))
                        {
                            m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                IHrdwCfg.EConfigSubStatus.PsBad;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.NoVditPwrSignal;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                            Log("HrdwCfg(): Bad Config. No voltage at Power terminals, Power supply disabled",
                                null);
                            return ConfigOutcome.Failed;
                        }

                        // Disabled supply: input and internal resistor voltages within 0.5 and
                        // current zero within 0.75. An expected OpenCircuit is excluded because
                        // the OpenCircuit check below accepts this same reading as an open
                        // circuit.
                        if (IsSame(measuredVoltage, measuredUpperTerminalOfInternalResistor, 0.5f) &&
                            IsZero(measuredCurrent, 0.75f) &&
                            !(_mExpectedTopology == IHrdwCfg.EExpectedTopology.OpenCircuit))
                        {
                            m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                IHrdwCfg.EConfigSubStatus.PsBad;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.PsDisabled;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                            Log("HrdwCfg(): Bad Config. Power supply disabled", null);
                            return ConfigOutcome.Failed;
                        }

                        // Same three-tier test as the Ff branch with the Hart limits, except that
                        // current exceeded returns BleedOff instead of Failed. Example on newer
                        // hardware: resistor voltage 0.8 gives PsShortCircuit (Failed), 6.5 gives
                        // PsCurrentExceeded (BleedOff), 7.5 adds PsCurrentLimited when it is
                        // within HartPowerSupplyTerminalVoltageMaxForCurrentLimitedRev3.
                        if (measuredCurrent > HartPowerSupplyCurrentLimited)
                        {
                            if (IsZero(measuredUpperTerminalOfInternalResistor, 1f))
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                    IHrdwCfg.EConfigSubStatus.PsBad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.PsShortCircuit;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                                Log("HrdwCfg(): Bad Config. Power supply Short Circuit", null);
                                return ConfigOutcome.Failed;
                            }

                            if (measuredUpperTerminalOfInternalResistor <=
                                maxPotentialInternalAnelogOutForCurrentLimited)
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                    IHrdwCfg.EConfigSubStatus.PsBad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.PsCurrentExceeded;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                                Log("HrdwCfg(): Bad Config. Power supply current exceeded", null);
                                return ConfigOutcome.BleedOff;
                            }

                            if (measuredUpperTerminalOfInternalResistor <=
                                maxTerminalVoltageForCurrentLimited &&
                                measuredUpperTerminalOfInternalResistor > maxPoweredPsCurrent)
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.PsCurrentLimited;
                                Log("HrdwCfg(): Power Supply Current Limited", null);
                            }
                        }

                        // Adds the good flags before the topology checks, which may still replace
                        // the sub-status and set the status Bad.
                        m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                            IHrdwCfg.EConfigSubStatus.NoBlockExcecuted;
                        ClearSubStatus(ref m_listTerminalStatus[(int)_mTermPairSelected].subStatus,
                            IHrdwCfg.EConfigSubStatus.NoVditPwrSignal);
                        ClearSubStatus(ref m_listTerminalStatus[(int)_mTermPairSelected].subStatus,
                            IHrdwCfg.EConfigSubStatus.UnknownFault);
                        m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                            IHrdwCfg.EConfigSubStatus.Good;
                        // A Hart network replaces NoNetworkDetected with HartNetworkDetected.
                        if (detectNetwork.m_Network == IDiagnostics.ENetworkType.Hart)
                        {
                            ClearSubStatus(ref m_listTerminalStatus[(int)_mTermPairSelected].subStatus,
                                IHrdwCfg.EConfigSubStatus.NoNetworkDetected);
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.HartNetworkDetected;
                        }

                        // Each of these Bp options set in _mHrdwSel, including bits added earlier
                        // in this pass, is mirrored into the sub-status under the same name.
                        if ((_mHrdwSel & IHrdwCfg.EHrdwSel.Bp167R) == IHrdwCfg.EHrdwSel.Bp167R)
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.Bp167R;
                        if ((_mHrdwSel & IHrdwCfg.EHrdwSel.BpHart) == IHrdwCfg.EHrdwSel.BpHart)
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.BpHart;
                        if ((_mHrdwSel & IHrdwCfg.EHrdwSel.Bp1KR) == IHrdwCfg.EHrdwSel.Bp1KR)
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.Bp1KR;
                        if ((_mHrdwSel & IHrdwCfg.EHrdwSel.Bp59037R) == IHrdwCfg.EHrdwSel.Bp59037R)
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                IHrdwCfg.EConfigSubStatus.Bp59037R;

                        // Transmitter check. With a No4UstLoop reading the limit is
                        // MaxTransmitterCurrentForInternalAmmeter and that reading is compared;
                        // without it (NaN) MaxTransmitterCurrent and measuredCurrent are used. A
                        // current within the limit together with differing voltages confirms a
                        // transmitter.
                        if (_mExpectedTopology == IHrdwCfg.EExpectedTopology.Transmitter)
                        {
                            var transmitterCurrentLimit = float.IsNaN(measured4UstCurrentWhenInternalIsSelected)
                                ? MaxTransmitterCurrent
                                : MaxTransmitterCurrentForInternalAmmeter;
                            var current = float.IsNaN(measured4UstCurrentWhenInternalIsSelected) ?
                                measuredCurrent : measured4UstCurrentWhenInternalIsSelected;

                            if (current <= transmitterCurrentLimit && !IsSame(measuredVoltage, measuredUpperTerminalOfInternalResistor))
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.TransmitterDetected;
                                // A measuredCurrent under 3 also adds Vloop167And36Similar to the
                                // detected transmitter.
                                if (measuredCurrent < 3f)
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                        IHrdwCfg.EConfigSubStatus.Vloop167And36Similar;

                                Log("HrdwCfg(): Expected Transmitter and detected too", null);
                            }
                            else if (current > transmitterCurrentLimit)
                            {
                                // Current above the limit: with no internal reading it is taken as
                                // a current-limited transmitter and the pair is Good; with an
                                // internal reading it is taken as a valve, which is Bad and bled
                                // off when the requested mode is OnlineValve, and Good with
                                // ValveDetected otherwise.
                                if (float.IsNaN(measured4UstCurrentWhenInternalIsSelected))
                                {
                                    Log("HrdwCfg(): Expected Transmitter but current limited", null);
                                    m_listTerminalStatus[(int)_mTermPairSelected].status =
                                        IHrdwCfg.EConfigStatus.Good;
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                        IHrdwCfg.EConfigSubStatus.PsCurrentLimited;
                                }
                                else
                                {
                                    Log("HrdwCfg(): Expected Transmitter but Valve detected", null);
                                    m_listTerminalStatus[(int)_mTermPairSelected].status =
                                        _mMode == IHrdwCfg.EMode.OnlineValve
                                            ? IHrdwCfg.EConfigStatus.Bad
                                            : IHrdwCfg.EConfigStatus.Good;

                                    if (m_listTerminalStatus[(int)_mTermPairSelected].status ==
                                        IHrdwCfg.EConfigStatus.Bad)
                                    {
                                        m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                            IHrdwCfg.EConfigSubStatus.PsBad;
                                        m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                            IHrdwCfg.EConfigSubStatus.ValveDetected;
                                        return ConfigOutcome.BleedOff;
                                    }
                                    else
                                    {
                                        m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                            IHrdwCfg.EConfigSubStatus.ValveDetected;
                                    }
                                }
                            }
                            else
                            {
                                // Remaining case: current within the limit but equal voltages, so
                                // no transmitter is seen; the pair is Bad and the voltage is bled
                                // off.
                                m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                    IHrdwCfg.EConfigSubStatus.PsBad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.TransmitterNotDetected;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                                Log("HrdwCfg(): Expected Transmitter but not detected", null);
                                return ConfigOutcome.BleedOff;
                            }
                        }
                        else if (_mExpectedTopology == IHrdwCfg.EExpectedTopology.Valve)
                        {
                            // Valve check: the No168OhmLoop current must equal the started
                            // _mDacCurrent and the voltages must differ. A current different from
                            // _mDacCurrent is a source conflict, which only adds a flag under
                            // _mForceConfig and is otherwise Bad with bleed-off. A matching
                            // current with equal voltages is ValveNotDetected.
                            if (IsSame(measured167CurrentWhenInternalIsSelected, _mDacCurrent) &&
                                !IsSame(measuredVoltage, measuredUpperTerminalOfInternalResistor))
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.ValveDetected;
                                Log("HrdwCfg(): Expected Valve and detected too", null);
                            }
                            else if (!IsSame(measured167CurrentWhenInternalIsSelected, _mDacCurrent))
                            {
                                Log("HrdwCfg(): Expected Valve but detected current source conflict", null);
                                if (_mForceConfig)
                                {
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                        IHrdwCfg.EConfigSubStatus.ValveExpectedNetworkIsNotATrue2WireNetwork;
                                }
                                else
                                {
                                    m_listTerminalStatus[(int)_mTermPairSelected].status =
                                        IHrdwCfg.EConfigStatus.Bad;
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                        IHrdwCfg.EConfigSubStatus.PsBad;
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                        IHrdwCfg.EConfigSubStatus.ValveExpectedNetworkIsNotATrue2WireNetwork;
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                                    return ConfigOutcome.BleedOff;
                                }
                            }
                            else
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                    IHrdwCfg.EConfigSubStatus.PsBad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.ValveNotDetected;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                                Log("HrdwCfg(): Expected Valve but not detected", null);
                                return ConfigOutcome.BleedOff;
                            }
                        }
                        else if (_mExpectedTopology == IHrdwCfg.EExpectedTopology.OpenCircuit)
                        {
                            // Open circuit check: zero current within 0.75 and voltages within 0.5
                            // are the expected reading, so only PsDisabled is added and the status
                            // is not changed. Any other reading gives PsOpenCircuitIsNotOpen with
                            // bleed-off.
                            if (IsZero(measuredCurrent, 0.75f) &&
                                IsSame(measuredVoltage, measuredUpperTerminalOfInternalResistor, 0.5f))
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.PsDisabled;
                                Log("HrdwCfg(): Open Circuit detected", null);
                            }
                            else if (!IsZero(measuredCurrent, 0.75f) ||
                                     !IsSame(measuredVoltage, measuredUpperTerminalOfInternalResistor, 0.5f))
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                    IHrdwCfg.EConfigSubStatus.PsBad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.PsOpenCircuitIsNotOpen;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                                Log("HrdwCfg(): Expected Open Circuit but detected unexpected devices",
                                    null);
                                return ConfigOutcome.BleedOff;
                            }
                            else
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Bad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus =
                                    IHrdwCfg.EConfigSubStatus.PsBad;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= errorFlag;
                                Log("HrdwCfg(): Expected Open Circuit but not detected", null);
                                return ConfigOutcome.BleedOff;
                            }
                        }

                        // NcScBypass lets the measurements choose the topology. The transmitter
                        // test uses the limit and current chosen as in the transmitter check and
                        // also accepts a TransmitterDetected flag set above; && binds tighter than
                        // ||, so that flag alone is enough.
                        if ((_mHrdwSel & IHrdwCfg.EHrdwSel.NcScBypass) == IHrdwCfg.EHrdwSel.NcScBypass)
                        {
                            var transmitterCurrentLimit = float.IsNaN(measured4UstCurrentWhenInternalIsSelected) ?
                                MaxTransmitterCurrent :
                                MaxTransmitterCurrentForInternalAmmeter;
                            var current = float.IsNaN(measured4UstCurrentWhenInternalIsSelected) ?
                                measuredCurrent : measured4UstCurrentWhenInternalIsSelected;

                            if (IsSubStatusSet(m_listTerminalStatus[(int)_mTermPairSelected].subStatus,
                                    IHrdwCfg.EConfigSubStatus.TransmitterDetected) ||
                                current <= transmitterCurrentLimit && !IsSame(measuredVoltage, measuredUpperTerminalOfInternalResistor))
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.TransmitterDetected;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.Bp167R;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.BpHart;

                                // Bp1KR is added only when Is1KOhmLoopResistorSupported is true.
                                if (Is1KOhmLoopResistorSupported)
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                        IHrdwCfg.EConfigSubStatus.Bp1KR;
                                if (measuredCurrent < 3f)
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                        IHrdwCfg.EConfigSubStatus.Vloop167And36Similar;
                            }
                            else if (IsSubStatusSet(m_listTerminalStatus[(int)_mTermPairSelected].subStatus,
                                         IHrdwCfg.EConfigSubStatus.ValveDetected) ||
                                     (current > MaxTransmitterCurrent) &&
                                     !IsSame(measuredVoltage, measuredUpperTerminalOfInternalResistor))
                            {
                                // Valve case, taken when ValveDetected is already set or the
                                // current exceeds MaxTransmitterCurrent with differing voltages:
                                // the DAC output is started, the selection is switched to the
                                // valve resistor, the configuration is re-enabled waiting on the
                                // No168OhmLoop current, and the full mode is sent with the range
                                // bounds.
                                Log("HrdwCfg(): Starting default power supply for valve", null,
                                    TraceEventType.Information, EVerbosity.Deep);

                                IDiagnostics.IStartDacOutput dacOutput =
                                    new Diagnostics.StartDacOutput(_mDacCurrent, _mDacCurrent, 1,
                                        IDiagnostics.EOutOpts.None);
                                retStatus = dacOutput.Send();

                                if (retStatus != EStatus.Success) return ConfigOutcome.Failed;

                                Log(
                                    "HrdwCfg():Valve detected, disabling loop resistor",
                                    null);
                                // The selection is rewritten before the enable and
                                // SetModeCharacterized below, so both apply the valve selection:
                                // every _HrdwSelFor167Ohms bit is cleared and Bp59037R set.
                                _mHrdwSel &= ~_HrdwSelFor167Ohms;
                                _mHrdwSel |= IHrdwCfg.EHrdwSel.Bp59037R;
                                IDiagnostics.ICurrent loopMeasurement = new Diagnostics.Current(
                                    IDiagnostics.ECurrentMeasPt.No168OhmLoop, true);
                                retStatus = EnableConfigurationWithoutRangeChecksAndWaitForDevicePowerup(
                                    loopMeasurement, _mCurrRChkLo, 3000);
                                if (retStatus != EStatus.Success) return ConfigOutcome.Failed;

                                Log(
                                    "HrdwCfg(): Setting requested mode with requested parameters now for Valve",
                                    null, TraceEventType.Information, EVerbosity.Deep);
                                // Sends the requested mode with the rewritten _mHrdwSel and the
                                // voltage and current range bounds in one request.
                                IHrdwCfg.ISetModeCharacterized hrdwCfg = new HrdwCfg.SetModeCharacterized(_mHrdwSel,
                                    _mMode, _mVoltRChkLo, _mVoltRChkHi, _mCurrRChkLo, _mCurrRChkHi);
                                retStatus = hrdwCfg.Send();

                                if (retStatus != EStatus.Success) return ConfigOutcome.Failed;
                                if (_mCurrentMode == IHrdwCfg.EMode.NoCommNoDiags &&
                                    (_mHrdwSel & IHrdwCfg.EHrdwSel.Bp) == IHrdwCfg.EHrdwSel.Bp)
                                    return ConfigOutcome.ModeMismatch;
                                // One synchronous reading confirms the valve: a No168OhmLoop
                                // current equal to _mDacCurrent adds Bp59037R and ValveDetected;
                                // any other current adds PsOpenCircuitIsNotOpen and bleeds off.
                                IDiagnostics.ICurrent currentPs = new Diagnostics.Current(
                                    IDiagnostics.ECurrentMeasPt.No168OhmLoop, true);
                                retStatus = currentPs.Send();
                                if (retStatus != EStatus.Success) return ConfigOutcome.Failed;

                                if (IsSame(currentPs.m_Current, _mDacCurrent))
                                {
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                        IHrdwCfg.EConfigSubStatus.Bp59037R;
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                        IHrdwCfg.EConfigSubStatus.ValveDetected;
                                }
                                else
                                {
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                        IHrdwCfg.EConfigSubStatus.PsOpenCircuitIsNotOpen;
                                    return ConfigOutcome.BleedOff;
                                }
                            }
                            else
                            {
                                // Neither a transmitter nor a valve was recognised:
                                // PsOpenCircuitIsNotOpen is added without changing the status, and
                                // the voltage is bled off.
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |=
                                    IHrdwCfg.EConfigSubStatus.PsOpenCircuitIsNotOpen;
                                return ConfigOutcome.BleedOff;
                            }
                        }
                    }

                    // Reached when the fast path or the Bp full path finishes without a rejecting
                    // check, including when no supply verification applies because _mCdb2Present
                    // is false or the pair is neither Primary nor Secondary.
                    return ConfigOutcome.Done;
                }

                #endregion
            }

            #endregion
        }

        #endregion
    }
}
