/*
 * Runs the auto-detect checks for the hardware configuration. They read and rewrite
 * m_listTerminalStatus, the shared per-terminal-pair entries, each holding a status and a
 * combinable set of sub-status flags. VerifyVoltageRangeChecks sends a mode command, measures DC
 * voltage on the selected FF or HART Comm pair, and classifies the reading against the
 * _mVoltRChkLo/_mVoltRChkHi window in both polarities. VerifyPrimaryTermianlPairStatus routes to a
 * verifier picked by _mTermPairSelected. The ammeter verifier combines the ammeter entry with the
 * HART Comm entry, so that entry must already hold its result.
 * IsNonSelectedTerminalPairStatusValid checks the pairs the user did not select, reports whether
 * any shows unwanted voltage or current, and adjusts some of their entries on the way.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Velledex.CdbServices.CdbHrdwInterfaces;
using static Velledex.CdbServices.CdbHrdwImplementation.CdbApiManager.HrdwCfg;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class HrdwCfg
        {
            public sealed partial class HardwareCfg : IHrdwCfg.IHardwareCfg, ICdbHardwareConfigurationApi
            {
                #region Auto Detect Verification Functions
                /// <summary>
                /// This function verifies the primary terminal pair status for ammeter. 
                /// </summary>
                private void VerifyAmmeterPrimaryTerminalPairStatus()
                {
                    // The ammeter entry is read once here and then overwritten as a whole at the
                    // end. Every branch below tests this snapshot for the ammeter side and reads
                    // the HART Comm entry directly for the supply side.
                    var currentStatus = m_listTerminalStatus[(short)IHrdwCfg.ETermPairIdentifier.Ammeter];
                    var ammeterStatus = new IHrdwCfg.TermStatus();
                    // The branches are tested in order, so an ammeter entry carrying both Low and
                    // Ok takes this first branch. Every branch also requires Ammeter mode, so any
                    // other mode falls straight through to Unknown.
                    if (_mMode == IHrdwCfg.EMode.Ammeter && IsSubStatusSet(m_listTerminalStatus[(short)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus, IHrdwCfg.EConfigSubStatus.Standard) && IsSubStatusSet(currentStatus.subStatus, IHrdwCfg.EConfigSubStatus.Low))
                    {
                        ammeterStatus.status = IHrdwCfg.EConfigStatus.Fault;
                        // External or Standard is copied from the HART Comm pair so the ammeter
                        // result shows which kind of loop supply was seen. Any other bits from
                        // currentStatus are dropped, because ammeterStatus starts empty.
                        ammeterStatus.subStatus = (IHrdwCfg.EConfigSubStatus)(IsSubStatusSet(m_listTerminalStatus[(short)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus, IHrdwCfg.EConfigSubStatus.External) ? IHrdwCfg.EConfigSubStatus.External : IHrdwCfg.EConfigSubStatus.Standard);
                        ammeterStatus.subStatus |= IHrdwCfg.EConfigSubStatus.Low;
                        Log("HrdwCfg(): SW117A: Warning, No current detected", null, TraceEventType.Warning);
                    }
                    else if (_mMode == IHrdwCfg.EMode.Ammeter && IsSubStatusSet(m_listTerminalStatus[(short)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus, IHrdwCfg.EConfigSubStatus.Standard) && IsSubStatusSet(currentStatus.subStatus, IHrdwCfg.EConfigSubStatus.Ok))
                    {
                        // Standard is already known to be set on HART Comm here, so the ternary
                        // picks External only when HART Comm also carries External. For example,
                        // HART Comm Standard|External gives External|Ok, and HART Comm Standard
                        // alone gives Standard|Ok.
                        ammeterStatus.subStatus = (IHrdwCfg.EConfigSubStatus)(IsSubStatusSet(m_listTerminalStatus[(short)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus, IHrdwCfg.EConfigSubStatus.External) ? IHrdwCfg.EConfigSubStatus.External : IHrdwCfg.EConfigSubStatus.Standard);
                        ammeterStatus.subStatus |=  IHrdwCfg.EConfigSubStatus.Ok;
                        // Ok stays in the result either way. HighCurr on the measurement alone
                        // decides between Normal and Fault.
                        if (!IsSubStatusSet(currentStatus.subStatus, IHrdwCfg.EConfigSubStatus.HighCurr))
                        {
                            ammeterStatus.status = IHrdwCfg.EConfigStatus.Normal;
                            Log("HrdwCfg(): SW114D: Good configuration, current detected");
                        }
                        else
                        {
                            ammeterStatus.status = IHrdwCfg.EConfigStatus.Fault;
                            // HighCurr is copied in so the fault keeps its reason, giving for
                            // example Standard|Ok|HighCurr.
                            ammeterStatus.subStatus |= IHrdwCfg.EConfigSubStatus.HighCurr;
                            Log("HrdwCfg(): Current too high");
                        }
                    }
                    else if (_mMode == IHrdwCfg.EMode.Ammeter && IsSubStatusSet(m_listTerminalStatus[(short)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus, IHrdwCfg.EConfigSubStatus.Zero) && IsSubStatusSet(currentStatus.subStatus, IHrdwCfg.EConfigSubStatus.Ok))
                    {
                        // With HART Comm at Zero, no supply kind and no Ok are copied. The result
                        // keeps its default sub-status when Normal, and holds only HighCurr when
                        // Fault.
                        if (!IsSubStatusSet(currentStatus.subStatus, IHrdwCfg.EConfigSubStatus.HighCurr))
                        {
                            ammeterStatus.status = IHrdwCfg.EConfigStatus.Normal;
                            Log("HrdwCfg(): SW114D: Good configuration, current detected");
                        }
                        else
                        {
                            ammeterStatus.status = IHrdwCfg.EConfigStatus.Fault;
                            ammeterStatus.subStatus |= IHrdwCfg.EConfigSubStatus.HighCurr;
                            Log("HrdwCfg(): Current too high");
                        }
                    }
                    else
                    {
                        // Also reached when HART Comm carries neither Standard nor Zero, or when
                        // the ammeter shows neither Low nor Ok. For example, HART Comm Zero with
                        // ammeter Low matches none of the branches above and ends here with a
                        // default sub-status.
                        ammeterStatus.status = IHrdwCfg.EConfigStatus.Unknown;
                        Log("HrdwCfg(): SW116H: Bad configuration, internal logic error");
                    }

                    // The whole entry is replaced rather than merged, so bits from the earlier
                    // ammeter measurement that were not copied into ammeterStatus are lost.
                    m_listTerminalStatus[(short)IHrdwCfg.ETermPairIdentifier.Ammeter] = ammeterStatus;
                }
                /// <summary>
                /// Primary Verify Terminal Pair Status
                /// </summary>
                private void VerifyPrimaryTermianlPairStatus()
                {
                    // Only the ammeter verifier is in this file. The other three are reached by
                    // name, each after a log line naming the selected pair.
                    switch (_mTermPairSelected)
                    {
                        case IHrdwCfg.ETermPairIdentifier.FfComm:
                            {
                                Log("HrdwCfg(): User has Selected FF Comm terminals pair");
                                VerifyFfCommPrimaryTerminalPairStatus();
                                break;
                            }
                        case IHrdwCfg.ETermPairIdentifier.HartComm:
                            {
                                Log("HrdwCfg(): User has Selected HART Comm terminals pair");
                                VerifyHartCommPrimaryTerminalPairStatus();
                                break;
                            }
                        case IHrdwCfg.ETermPairIdentifier.HartCommAndPower:
                            {
                                Log("HrdwCfg(): User has Selected HART Comm And Power terminals pair");
                                VerifyHartCommAndPowerPrimaryTerminalPairStatus();
                                break;
                            }
                        case IHrdwCfg.ETermPairIdentifier.Ammeter:
                            {
                                Log("HrdwCfg(): User has Selected Ammeter terminals pair");
                                VerifyAmmeterPrimaryTerminalPairStatus();
                                break;
                            }
                        // Any other selection leaves every entry unchanged and logs nothing.
                        default:
                        {
                            break;
                        }
                    }
                }
                /// <summary>
                /// This function verifies the voltage range status. 
                /// </summary>
                /// <returns>EStatus: Returns the feedback as EStatus</returns>
                private EStatus VerifyVoltageRangeChecks()
                {
                    // retVal changes only through the two Send results, and each non-Ok result
                    // returns at once. Reaching the final return therefore always yields Ok.
                    var retVal = EStatus.Ok;
                    
                    IHrdwCfg.EConfigSubStatus defaultSubStatus;
                    // defaultSubStatus is the base every classification below starts from. The
                    // tests use exact equality, so an entry holding Ready together with another
                    // flag, such as Ready|Standard from an earlier run, falls through to Idle.
                    if (m_listTerminalStatus[(int)_mTermPairSelected].subStatus == IHrdwCfg.EConfigSubStatus.Ready)
                    {
                        defaultSubStatus = IHrdwCfg.EConfigSubStatus.Ready;
                    }
                    else if (m_listTerminalStatus[(int)_mTermPairSelected].subStatus == IHrdwCfg.EConfigSubStatus.Active)
                    {
                        defaultSubStatus = IHrdwCfg.EConfigSubStatus.Active;
                    }
                    else
                    {
                        defaultSubStatus = IHrdwCfg.EConfigSubStatus.Idle;
                    }

                    // This stays false when the selected pair is FfComm outside Volt mode,
                    // Ammeter, or HartCommAndPower. In those cases no command is sent, the entry
                    // is left as it was, and Ok is returned.
                    bool termPairForVoltCheck = false;
                   
                    CdbApiManager.Diagnostics.DcVoltage voltRangeCheck = new CdbApiManager.Diagnostics.DcVoltage();

                    
                    // The FF pair is measured only in Volt mode, while the HART Comm pair below is
                    // measured in any mode.
                    if (_mTermPairSelected == IHrdwCfg.ETermPairIdentifier.FfComm && _mMode == IHrdwCfg.EMode.Volt)
                    {
                        termPairForVoltCheck = true;
                        // The mode command is sent with the current hardware selection and mode
                        // before measuring. If it fails, its status is returned with no
                        // measurement taken and no entry changed.
                        IHrdwCfg.ISetMode setMode = new CdbApiManager.HrdwCfg.SetMode(_mHrdwSel, _mMode, -32768, 32767, 0, -1);
                        retVal = ((ICdbApi)setMode).Send(null);
                        if (retVal != EStatus.Ok)
                            return retVal;

                        // The measurement point must be set before Send. m_Voltage is read further
                        // down only after Send has returned Ok.
                        voltRangeCheck.m_MeasPt = IDiagnostics.EVoltMeasPt.Ff;                            
                        retVal = voltRangeCheck.Send(null);
                        
                        if (retVal != EStatus.Ok)
                            return retVal;
                    }
                    else if (_mTermPairSelected == IHrdwCfg.ETermPairIdentifier.HartComm)
                    {
                        termPairForVoltCheck = true;
                        IHrdwCfg.ISetMode setMode = new CdbApiManager.HrdwCfg.SetMode(_mHrdwSel, _mMode, -32768, 32767, 0, -1);
                        retVal = ((ICdbApi)setMode).Send(null);
                        if (retVal != EStatus.Ok)
                            return retVal;

                        // Same sequence as the FF branch, but measured at the HART point.
                        voltRangeCheck.m_MeasPt = IDiagnostics.EVoltMeasPt.Hartgw;
                        retVal = voltRangeCheck.Send(null);

                        if (retVal != EStatus.Ok)
                            return retVal;
                    }
                    if (termPairForVoltCheck)
                    {
                        // Two open windows are accepted: (_mVoltRChkLo, _mVoltRChkHi) and its
                        // mirror (-_mVoltRChkHi, -_mVoltRChkLo). With Lo = 9 and Hi = 32, both 24
                        // and -24 fall inside, but 9, 32 and -9 do not, because the bounds are
                        // exclusive.
                        float voltage = voltRangeCheck.m_Voltage;
                        float detectionValMinimumNegative = -_mVoltRChkHi;
                        float detectionValMaximumNegative = -_mVoltRChkLo;

                        if (((voltage > _mVoltRChkLo && voltage < _mVoltRChkHi) || (voltage > detectionValMinimumNegative && voltage < detectionValMaximumNegative)) && !IsZero(voltage))
                        {
                            // Like the other branches, this one first resets the sub-status to
                            // defaultSubStatus before adding bits.
                            m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Normal;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus = defaultSubStatus;
                            // Magnitude below 8 is tagged External, otherwise Standard. For
                            // example, 5 gives External, and 24 or -24 gives Standard.
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= ( Math.Abs(voltage) < 8f ) ? IHrdwCfg.EConfigSubStatus.External : IHrdwCfg.EConfigSubStatus.Standard;

                            if (voltage < 0)
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= IHrdwCfg.EConfigSubStatus.Reverse;
                                // While both thresholds are positive, a negative reading flips
                                // them into the negative range. Lo = 9, Hi = 32 becomes Lo = -32,
                                // Hi = -9, whose mirror is (9, 32), so later calls still accept
                                // either polarity. A second negative reading does not flip them
                                // back, because the condition no longer holds.
                                if (_mVoltRChkLo > 0 && _mVoltRChkHi > 0)
                                {
                                    float lowVoltEquivalentHold = _mVoltRChkLo;
                                    _mVoltRChkLo = -_mVoltRChkHi;
                                    _mVoltRChkHi = -lowVoltEquivalentHold;
                                }
                            }
                        }
                        else if ((voltage > _mVoltRChkLo && voltage < _mVoltRChkHi) && IsZero(voltage))
                        {
                            m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Normal;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus = defaultSubStatus;
                            m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= IHrdwCfg.EConfigSubStatus.Zero;
                        }
                        else
                        {
                            // An out-of-window reading still records magnitude and polarity, but
                            // the thresholds are not flipped. With Lo = 9 and Hi = 32, a reading
                            // of 40 gives Unknown with Standard, and -3 gives Unknown with
                            // External|Reverse.
                            if (!IsZero(voltage))
                            {
                                m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Unknown;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus = defaultSubStatus;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= ( Math.Abs(voltage) < 8f) ? IHrdwCfg.EConfigSubStatus.External : IHrdwCfg.EConfigSubStatus.Standard;
                                if (voltage < 0)
                                {
                                    m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= IHrdwCfg.EConfigSubStatus.Reverse;
                                }
                            }
                            else
                            {
                                // A zero reading outside the first window is reported as Unknown
                                // with the Zero flag.
                                m_listTerminalStatus[(int)_mTermPairSelected].status = IHrdwCfg.EConfigStatus.Unknown;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus = defaultSubStatus;
                                m_listTerminalStatus[(int)_mTermPairSelected].subStatus |= IHrdwCfg.EConfigSubStatus.Zero;
                            }
                        }
                    }

                    return retVal;
                }
                
                /// <summary>
                /// This function checks the non-selected terminal pair status and return its status. 
                /// </summary>
                /// <returns>bool: Returns the term pair status</returns>
                private bool IsNonSelectedTerminalPairStatusValid()
                {
                    // The result starts true, and the checks below can only turn it false. The
                    // method also writes entries: it clears Standard where External is present and
                    // sets some statuses to Normal. A selection outside the four cases returns
                    // true with nothing changed.
                    bool TermPairStatus = true;

                    switch (_mTermPairSelected)
                    {
                        case IHrdwCfg.ETermPairIdentifier.FfComm:
                            {
                                //Check HART Comm terminal pair status
                                var statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus;
                                // Standard on another voltage pair counts as unwanted voltage.
                                // When External is also set, only Standard is removed, so the
                                // entry keeps External. statusHold is a copy taken before the
                                // clear, so the External test still sees the earlier flags.
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard))
                                {
                                    TermPairStatus = false;
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.External))
                                    {
                                        ClearSubStatus(ref m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus, IHrdwCfg.EConfigSubStatus.Standard);
                                    }
                                    Log("HrdwCfg(): Non Selected Terminal Pair HART_COMM, Voltage detected", null, TraceEventType.Warning);
                                }

                                //Check HART Comm and Power terminal pair status
                                statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartCommAndPower].subStatus;
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard))
                                {
                                    TermPairStatus = false;
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.External))
                                    {
                                        ClearSubStatus(ref m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartCommAndPower].subStatus, IHrdwCfg.EConfigSubStatus.Standard);
                                    }
                                    Log("HrdwCfg(): Non Selected Terminal Pair HART_COMM_AND_POWER, Voltage detected", null, TraceEventType.Warning);
                                }

                                //Check Ammeter terminal pair status
                                statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.Ammeter].subStatus;
                                // An ammeter entry showing Ok fails the check only when HighCurr
                                // is also set. Otherwise the ammeter is marked Normal and the
                                // result is unaffected.
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Ok))
                                {
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.HighCurr))
                                    {
                                        TermPairStatus = false;
                                        Log("HrdwCfg(): Non Selected Terminal Pair AMMETER, High Current detected", null, TraceEventType.Warning);
                                    }
                                    else
                                    {
                                        m_listTerminalStatus[(int) IHrdwCfg.ETermPairIdentifier.Ammeter].status =
                                            IHrdwCfg.EConfigStatus.Normal;
                                    }
                                }

                                break;
                            }
                        case IHrdwCfg.ETermPairIdentifier.HartComm:
                            {
                                //Check FF Comm terminal pair status
                                var statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.FfComm].subStatus;
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard))
                                {
                                    TermPairStatus = false;
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.External))
                                    {
                                        ClearSubStatus(ref m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.FfComm].subStatus, IHrdwCfg.EConfigSubStatus.Standard);
                                    }
                                    Log("HrdwCfg(): Non Selected Terminal Pair FF_COMM, Voltage Detected", null, TraceEventType.Warning);
                                }

                                //Check HART Comm and Power terminal pair status
                                statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartCommAndPower].subStatus;
                                // HART Comm and Power showing Ready without Standard is marked
                                // Normal. Both tests on this pair use the copy taken before the
                                // clear below, so the clear cannot change which of them matches.
                                if (!IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard) &&
                                    IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Ready))
                                {
                                    m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartCommAndPower].status =
                                        IHrdwCfg.EConfigStatus.Normal;
                                }
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard))
                                {
                                    TermPairStatus = false;
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.External))
                                    {
                                        ClearSubStatus(ref m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartCommAndPower].subStatus, IHrdwCfg.EConfigSubStatus.Standard);
                                    }
                                    Log("HrdwCfg(): Non Selected Terminal Pair HART_COMM_AND_POWER, Voltage detected", null, TraceEventType.Warning);
                                }

                                //Check Ammeter terminal pair status
                                statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.Ammeter].subStatus;
                                // Same ammeter rule as in the FF case: Ok with HighCurr fails, and
                                // Ok alone is marked Normal.
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Ok))
                                {
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.HighCurr))
                                    {
                                        TermPairStatus = false;
                                        Log("HrdwCfg(): Non Selected Terminal Pair AMMETER, High Current detected", null, TraceEventType.Warning);
                                    }
                                    else
                                    {
                                        m_listTerminalStatus[(int) IHrdwCfg.ETermPairIdentifier.Ammeter].status =
                                            IHrdwCfg.EConfigStatus.Normal;
                                    }
                                }

                                break;
                            }
                        case IHrdwCfg.ETermPairIdentifier.HartCommAndPower:
                            {
                                //Check FF Comm terminal pair status
                                var statusHold = m_listTerminalStatus[(int) IHrdwCfg.ETermPairIdentifier.FfComm].subStatus;
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard))
                                {
                                    TermPairStatus = false;
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.External))
                                    {
                                        ClearSubStatus(ref m_listTerminalStatus[(int) IHrdwCfg.ETermPairIdentifier.FfComm].subStatus, IHrdwCfg.EConfigSubStatus.Standard);
                                    }
                                    Log("HrdwCfg(): Non Selected Terminal Pair FF_COMM, Voltage detected", null, TraceEventType.Warning);
                                }

                                //Check HART Comm terminal pair status
                                statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus;
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard))
                                {
                                    TermPairStatus = false;
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.External))
                                    {
                                        ClearSubStatus(ref m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus, IHrdwCfg.EConfigSubStatus.Standard);
                                    }
                                    Log("HrdwCfg(): Non Selected Terminal Pair HART_COMM, Voltage detected", null, TraceEventType.Warning);
                                }

                                //Check Ammeter terminal pair status
                                statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.Ammeter].subStatus;
                                // When HART Comm and Power is selected, any Ok on the ammeter
                                // fails the check, with or without HighCurr, unlike the FF and
                                // HART Comm cases.
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Ok))
                                {
                                    TermPairStatus = false;
                                    Log("HrdwCfg(): Non Selected Terminal Pair AMMETER, Current detected", null, TraceEventType.Warning);
                                }

                                break;
                            }
                        case IHrdwCfg.ETermPairIdentifier.Ammeter:
                            {
                                //Check FF Comm terminal pair status
                                var statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.FfComm].subStatus;
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard))
                                {
                                    TermPairStatus = false;
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.External))
                                    {
                                        ClearSubStatus(ref m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.FfComm].subStatus, IHrdwCfg.EConfigSubStatus.Standard);
                                    }
                                    Log("HrdwCfg(): Non Selected Terminal Pair FF_COMM, Voltage Detected", null, TraceEventType.Warning);
                                }

                                //Check HART Comm terminal pair status
                                statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus;
                                // When the ammeter is selected, only FF voltage fails the check.
                                // Standard on HART Comm is tolerated: the entry is marked Normal,
                                // with Standard removed when External is also set.
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard))
                                {
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.External))
                                    {
                                        ClearSubStatus(ref m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartComm].subStatus, IHrdwCfg.EConfigSubStatus.Standard);
                                    }
                                    m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartComm].status = IHrdwCfg.EConfigStatus.Normal;
                                }

                                //Check HART Comm and Power terminal pair status
                                statusHold = m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartCommAndPower].subStatus;
                                // As in the HART Comm case, Ready without Standard is marked
                                // Normal. Here, Standard on this pair is also tolerated and marked
                                // Normal rather than failing the check.
                                if (!IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard) &&
                                    IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Ready))
                                {
                                    m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartCommAndPower].status =
                                        IHrdwCfg.EConfigStatus.Normal;
                                }
                                if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.Standard))
                                {
                                    if (IsSubStatusSet(statusHold, IHrdwCfg.EConfigSubStatus.External))
                                    {
                                        ClearSubStatus(ref m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartCommAndPower].subStatus, IHrdwCfg.EConfigSubStatus.Standard);
                                    }
                                    m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.HartCommAndPower].status = IHrdwCfg.EConfigStatus.Normal;
                                }

                                break;
                            }
                    }

                    // true means no unselected pair showed voltage or current that fails the rules
                    // of the selected case.
                    return TermPairStatus;
                }
                
                #endregion
            }
        }
    }
}
