/*
 * Holds one hardware configuration request for the CDB board: a terminal pair, a set of
 * hardware-selection flag bits, a mode, voltage and current range limits, a force flag, an
 * expected topology and a DAC current, plus one status entry per terminal. The constructors fill
 * these fields and build the status list, which IsSelectedTerminalStatusValidToProceed later
 * indexes by the selected terminal pair. IsValidConfigPassed checks the mode and selection bits
 * against the chosen terminal pair. The remaining helpers apply a configuration by sending SetMode
 * or SetModeCharacterized requests. They then poll a voltage or current measurement with sleeps in
 * between, to wait for power-up, voltage bleed-off or voltage decay. Some decisions read shared
 * CdbApiManager state, namely the currently applied selection _mCurrentHrdwSel and the
 * IsHighAccuracyChecksRequired flag.
 */
using System;
using System.Diagnostics;
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.LibSystemMxInterfaces;
using System.Threading;
using System.Collections.Generic;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class HrdwCfg
        {
            public sealed partial class HardwareCfg : IHrdwCfg.IHardwareCfg, ICdbHardwareConfigurationApi
            {
                /// <summary>
                /// When false, IsValidConfigPassed rejects any selection that shares a bit with
                /// IdLimit, unless the mode is NoCommsNoDiags.
                /// </summary>
                private bool _mCdb2Present = false;
                private byte _mHwMajorRevision = 0;
                private byte _mHwMinorRevision = 0;
                private bool _mFaultStateIndicationReceived = false;
                private DelegateWaitForHardwareConfigConfirmation _mConfirmationDelegate = null;

                /// <summary>
                /// Default tolerance for IsZero when CdbApiManager.IsHighAccuracyChecksRequired is
                /// true; otherwise IsZero falls back to 5.0.
                /// </summary>
                private float _mHighAccuracyComparisionTolerance = 0.58f;

                #region -- PROPERTIES --

                private EStatus _mStatus = EStatus.NONE;
                /// <summary>
                /// Only when true does IsValidConfigPassed apply the topology and 167-ohm selection
                /// rules to the HART plus power terminal pair.
                /// </summary>
                private bool _mHartPsCurrentMeasNotAllowed = false;
                #endregion -- PROPERTIES --

                #region -- CONSTRUCTORS --
                /// <summary>
                /// The range limits are set to negative and positive infinity so that the
                /// low-greater-than-high check in IsValidConfigPassed passes when no limits are
                /// given.
                /// </summary>
                public HardwareCfg() // Constructor to default as No Comms, No Diags
                {
                    m_TermPairSelected = IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_PAIR_FF;
                    m_HrdwSel = IHrdwCfg.EHrdwSel.None;
                    m_Mode = IHrdwCfg.EMode.NoCommsNoDiags;
                    m_ExpectedTopology = IHrdwCfg.EExpectedTopology.None;
                    m_VoltRChkLo = float.NegativeInfinity;
                    m_VoltRChkHi = float.PositiveInfinity;
                    m_CurrRChkLo = float.NegativeInfinity;
                    m_CurrRChkHi = float.PositiveInfinity;
                    m_ForceConfig = false;
                    m_DacCurrent = 4.0f;

                    m_listTerminalStatus = new List<IHrdwCfg.TermStatus>();

                    // Picks the pair of selection bits (one FF, one HART) and the matching
                    // sub-status bits that stand for the local 4 mA loop, using the 1K-ohm load
                    // variants when that resistor is supported and the 500-ohm variants otherwise.
                    // IsValidConfigPassed and WaitForDeviceVoltageDrop compare selections against
                    // these masks.
                    if (Is1KOhmLoopResistorSupported)
                    {
                        _HrdwSelFor167Ohms = IHrdwCfg.EHrdwSel.FF_Term_4_mA_Loop_Active_For_1K_Ohm_Load | IHrdwCfg.EHrdwSel.HART_ActiveTerm_4mALoopIntoActiveTermWith1KOhmLoadSelect;
                        _HrdwConfigSubStatusFor167Ohms = IHrdwCfg.EConfigSubStatus.CDB_2_FF_Loop_Active_Configuration_Complete | IHrdwCfg.EConfigSubStatus.CDB_2_HART_Active_Term_4mA_Loop_Into_Active_Term_With_1KOhm_Load_Configuration_Complete;
                    }
                    else
                    {
                        _HrdwSelFor167Ohms = IHrdwCfg.EHrdwSel.FF_Term_and_Supply_4_mA_Loop_Active_Selected | IHrdwCfg.EHrdwSel.HART_ActiveTerm_4mALoopIntoActiveTermWith500Ohm167Selected;
                        _HrdwConfigSubStatusFor167Ohms = IHrdwCfg.EConfigSubStatus.CDB_2_FF_Loop_4mA_Activated | IHrdwCfg.EConfigSubStatus.CDB_2_HART_Active_Term_4mA_Loop_into_Active_Term_With_500_Ohm_Load_Plugged;
                    }


                    // Creates one INCOMPLETE entry, marked Last_Request_Received and
                    // Not_Configured, for each identifier value from 0 up to
                    // PHYSICAL_TERMINAL_AMMETER. The loop stops early once the count reaches
                    // NUMBER_OF_TERMINALS, so the list never holds more entries than that.
                    for (int i = 0; i < (int)(IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_AMMETER + 1); i++)
                    {
                        if (m_listTerminalStatus.Count >= (int)IHrdwCfg.ETermPairIdentifier.NUMBER_OF_TERMINALS)
                            break;

                        IHrdwCfg.TermStatus termStatusObj = new IHrdwCfg.TermStatus();
                        termStatusObj.status = IHrdwCfg.EConfigStatus.INCOMPLETE;
                        termStatusObj.subStatus = IHrdwCfg.EConfigSubStatus.Last_Request_Received;
                        termStatusObj.subStatus |= IHrdwCfg.EConfigSubStatus.Not_Configured;

                        m_listTerminalStatus.Add(termStatusObj);
                    }
                }

                /// <summary>
                /// Takes the same fields as arguments, and its defaults match the parameterless
                /// constructor's values. Its status list is built by the same capped loop.
                /// </summary>
                public HardwareCfg(IHrdwCfg.ETermPairIdentifier terminalPairSelected,
                                    IHrdwCfg.EHrdwSel hardwareSelect, IHrdwCfg.EMode mode,
                                    float voltRangeCheckLowLimit = float.NegativeInfinity,
                                    float voltRangeCheckHighLimit = float.PositiveInfinity,
                                    float currentRangeCheckLowLimit = float.NegativeInfinity,
                                    float currentRangeCheckHighLimit = float.PositiveInfinity,
                                    bool forceConfig = false,
                                     IHrdwCfg.EExpectedTopology expectedTopology = IHrdwCfg.EExpectedTopology.None,
                                    float dacCurrent = 4.0f)
                {
                    m_TermPairSelected = terminalPairSelected;
                    m_HrdwSel = hardwareSelect;
                    m_Mode = mode;
                    m_ExpectedTopology = expectedTopology;
                    m_VoltRChkLo = voltRangeCheckLowLimit;
                    m_VoltRChkHi = voltRangeCheckHighLimit;
                    m_CurrRChkLo = currentRangeCheckLowLimit;
                    m_CurrRChkHi = currentRangeCheckHighLimit;
                    m_ForceConfig = forceConfig;
                    m_DacCurrent = dacCurrent;

                    m_listTerminalStatus = new List<IHrdwCfg.TermStatus>();

                    for (int i = 0; i < (int)(IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_AMMETER + 1); i++)
                    {
                        if (m_listTerminalStatus.Count >= (int)IHrdwCfg.ETermPairIdentifier.NUMBER_OF_TERMINALS)
                            break;

                        IHrdwCfg.TermStatus termStatusObj = new IHrdwCfg.TermStatus();
                        termStatusObj.status = IHrdwCfg.EConfigStatus.INCOMPLETE;
                        termStatusObj.subStatus = IHrdwCfg.EConfigSubStatus.Last_Request_Received;
                        termStatusObj.subStatus |= IHrdwCfg.EConfigSubStatus.Not_Configured;

                        m_listTerminalStatus.Add(termStatusObj);
                    }
                }

                #endregion -- CONSTRUCTORS --

                #region --INTERNAL FUNCTIONS--
                /// <summary>
                /// Returns true for a COMPLETE terminal. An INCOMPLETE or INVALID terminal passes
                /// only when the force flag is set, and every other status returns false.
                /// </summary>
                private bool IsSelectedTerminalStatusValidToProceed()
                {
                    bool status = false;

                    // The list is indexed by the enum value of the selected terminal pair, so an
                    // identifier whose value is not below the list count throws
                    // ArgumentOutOfRangeException.
                    switch (m_listTerminalStatus[(int)this._mTermPairSelected].status)
                    {
                        case IHrdwCfg.EConfigStatus.COMPLETE:
                        case IHrdwCfg.EConfigStatus.INCOMPLETE when _mForceConfig == true:
                        case IHrdwCfg.EConfigStatus.INVALID when _mForceConfig == true:
                            {
                                status = true;
                                break;
                            }
                        default:
                            return status;
                    }

                    return status;
                }

                /// <summary>
                /// A NaN tolerance means that no tolerance was given, so the default is used. The
                /// test is strict: with the default tolerance of 5.0, an input of -3.0 gives true
                /// and an input of 5.0 gives false.
                /// </summary>
                private bool IsZero(float input, float tolerance = float.NaN)
                {
                    if (float.IsNaN(tolerance))
                    {
                        if (CdbApiManager.IsHighAccuracyChecksRequired == true)
                        {
                            tolerance = _mHighAccuracyComparisionTolerance;
                        }
                        else
                        {
                            tolerance = 5.0f;
                        }
                    }

                    return (Math.Abs(input) < tolerance);
                }
                /// <summary>
                /// Unlike IsZero, the default tolerance here comes from _mHighAccuracyChecks, with
                /// 0.3 when it is true and 5.0 otherwise. For example, x=10 and y=12 with tolerance
                /// 5.0 give a delta of 2, which is below 5, so the result is true.
                /// </summary>
                private bool IsSame(float x, float y, float comparisionTolerance = float.NaN)
                {
                    if (float.IsNaN(comparisionTolerance))
                    {
                        if (_mHighAccuracyChecks == true)
                        {
                            comparisionTolerance = 0.3f;
                        }
                        else
                        {
                            comparisionTolerance = 5.0f;
                        }
                    }

                    bool status;

                    float aX = Math.Abs(x);
                    float aY = Math.Abs(y);
                    float deltaXY = Math.Abs(x - y);

                    // Two NaNs count as equal, and so do any two infinities, because IsInfinity is
                    // true for both signs.
                    if ((float.IsNaN(x) && float.IsNaN(y)) || (float.IsInfinity(x) && float.IsInfinity(y)))
                    {
                        status = true;
                    }
                    else if (deltaXY < comparisionTolerance)
                    {
                        status = true;
                    }
                    else if (IsZero(x) || IsZero(y) || deltaXY < float.MinValue)
                    {
                        status = deltaXY < (float.MinValue * float.Epsilon);
                    }
                    else
                    {
                        // Relative-difference test against float.Epsilon. For x=10 and y=12 with
                        // tolerance 0.3, this gives 2/22, about 0.09, which is far above epsilon,
                        // so the result is false.
                        status = ((deltaXY / (aX + aY)) < float.Epsilon);
                    }

                    return status;
                }

                /// <summary>
                /// A NoCommsNoDiags request skips every check and is valid. Each failing rule logs
                /// a warning at QUIET verbosity, except the default case, which fails silently. The
                /// HART plus power case logs once at its end.
                /// </summary>
                private bool IsValidConfigPassed()
                {
                    bool isValid = true;

                    if (_mMode == IHrdwCfg.EMode.NoCommsNoDiags)
                    {
                        // Ignore checking for validation
                    }
                    else if (_mCdb2Present == false && (((int)_mHrdwSel & IdLimit) != 0))
                    {
                        CdbApiManager.Log("CDB Board 2 is not present", null, TraceEventType.Warning, EVerbosity.QUIET);
                        isValid = false;
                    }
                    else
                    {

                        switch (_mTermPairSelected)
                        {
                            case IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_PAIR_FF:
                                {
                                    // The non-short-circuit | evaluates both operands. The
                                    // configuration fails if the mode is not FF_ControlMode or
                                    // FF_NetworkMode, or if any selection bit is set outside
                                    // HART_Term and FF_4mA_Supply_Selected.
                                    if (!((_mMode == IHrdwCfg.EMode.FF_ControlMode) || (_mMode == IHrdwCfg.EMode.FF_NetworkMode)) | ((_mHrdwSel & ~(IHrdwCfg.EHrdwSel.HART_Term | IHrdwCfg.EHrdwSel.FF_4mA_Supply_Selected)) != IHrdwCfg.EHrdwSel.None))
                                    {
                                        CdbApiManager.Log("Not a valid Configuration for FF", null, TraceEventType.Warning, EVerbosity.QUIET);
                                        isValid = false;
                                    }
                                    // Without FF_4mA_Supply_Selected, the FF supply-enable and
                                    // Vswitch loop-driving bits are not allowed.
                                    if (((int)_mHrdwSel & (int)IHrdwCfg.EHrdwSel.FF_4mA_Supply_Selected) == 0)
                                    {
                                        if (((int)_mHrdwSel & (int)(IHrdwCfg.EHrdwSel.FF_Term_4mA_Supply_Enable | IHrdwCfg.EHrdwSel.FF_Term_Vswitch_For_4mALoopDriving)) != 0)
                                        {
                                            CdbApiManager.Log("Not a valid Configuration for FF", null, TraceEventType.Warning, EVerbosity.QUIET);
                                            isValid = false;
                                        }
                                    }
                                    break;
                                }
                            case IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_PAIR_HART:
                                {
                                    // HART needs HART_Communication or HART_MultiDropMode, and it
                                    // allows only the FF_Term and HART_Term_in_4_Mode selection
                                    // bits.
                                    if (!((_mMode == IHrdwCfg.EMode.HART_Communication) || (_mMode == IHrdwCfg.EMode.HART_MultiDropMode)) | ((_mHrdwSel & ~(IHrdwCfg.EHrdwSel.FF_Term | IHrdwCfg.EHrdwSel.HART_Term_in_4_Mode)) != IHrdwCfg.EHrdwSel.None))
                                    {
                                        CdbApiManager.Log("Not a valid configuration for HART", null, TraceEventType.Warning, EVerbosity.QUIET);
                                        isValid = false;
                                    }
                                    break;
                                }
                            case IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_PAIR_HART_AND_PWR:
                                {
                                    if (!((_mMode == IHrdwCfg.EMode.HART_Communication) || (_mMode == IHrdwCfg.EMode.HART_MultiDropMode)) | ((_mHrdwSel & ~(IHrdwCfg.EHrdwSel.FF_Term | IHrdwCfg.EHrdwSel.HART_Term_in_4_Mode | IHrdwCfg.EHrdwSel.HART_4mA_Supply_Selected)) != IHrdwCfg.EHrdwSel.None))
                                    {
                                        isValid = false;
                                    }
                                    if ((_mHrdwSel & IHrdwCfg.EHrdwSel.HART_4mA_Supply_Selected) == IHrdwCfg.EHrdwSel.HART_4mA_Supply_Selected)
                                    {
                                        if (_mHartPsCurrentMeasNotAllowed == true)
                                        {
                                            // With an active-into-active topology or the connector
                                            // option, a partial 167-ohm selection is rejected.
                                            // Partial means that some bits of _HrdwSelFor167Ohms
                                            // are set but not all of them; none or all are
                                            // accepted.
                                            if (((int)_mExpectedTopology == (int)IHrdwCfg.EExpectedTopology.ActiveTerminatorInToActiveTerminator) || ((_mHrdwSel & IHrdwCfg.EHrdwSel.HART_Connector_Option_Selected) == IHrdwCfg.EHrdwSel.HART_Connector_Option_Selected))
                                            {
                                                if (((_mHrdwSel & _HrdwSelFor167Ohms)) != IHrdwCfg.EHrdwSel.None &&
                                                    !((_mHrdwSel & _HrdwSelFor167Ohms) == _HrdwSelFor167Ohms))
                                                {
                                                    isValid = false;
                                                }
                                            }
                                            else if ((int)_mExpectedTopology != (int)IHrdwCfg.EExpectedTopology.ActiveTerminatorToLoadInSeries)
                                            {
                                                if (((_mHrdwSel & _HrdwSelFor167Ohms)) != _HrdwSelFor167Ohms && !((_mHrdwSel & IHrdwCfg.EHrdwSel.HART_ActiveTerm_4mALoopIntoActiveTermWith500Ohm167Selected) == IHrdwCfg.EHrdwSel.HART_ActiveTerm_4mALoopIntoActiveTermWith500Ohm167Selected))
                                                {
                                                    isValid = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        isValid = false;
                                    }
                                    if (!isValid)
                                    {
                                        CdbApiManager.Log("Not a valid configuration for HART+pwr", null, TraceEventType.Warning, EVerbosity.QUIET);
                                    }
                                    break;
                                }
                            case IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_AMMETER:
                                {
                                    if (!((_mMode == IHrdwCfg.EMode.HART_Communication) || (_mMode == IHrdwCfg.EMode.HART_MultiDropMode)) | ((_mHrdwSel & ~(IHrdwCfg.EHrdwSel.FF_Term | IHrdwCfg.EHrdwSel.HART_Term_in_4_Mode | IHrdwCfg.EHrdwSel.HART_4mA_Supply_Selected)) != IHrdwCfg.EHrdwSel.None))
                                    {
                                        CdbApiManager.Log("Not a valid configuration for Ammeter", null, TraceEventType.Warning, EVerbosity.QUIET);
                                        isValid = false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    isValid = false;
                                    break;
                                }
                        }

                        if (isValid)
                        {
                            // Runs only if the terminal checks passed. The infinite defaults
                            // always pass, and limits with low greater than high fail.
                            if ((_mCurrRChkLo) > (_mCurrRChkHi) || (_mVoltRChkLo > _mVoltRChkHi))
                            {
                                CdbApiManager.Log("Not a valid configuration for Voltage / Current ranges", null, TraceEventType.Warning, EVerbosity.QUIET);
                                isValid = false;
                            }
                        }
                    }

                    return isValid;
                }

                /// <summary>
                /// True if any one of the requested bits is set, not all of them. For example,
                /// asking for Not_Configured | Last_Request_Received on a value that holds only
                /// Not_Configured returns true.
                /// </summary>
                private bool IsSubStatusSet(IHrdwCfg.EConfigSubStatus sourceSubStatus, IHrdwCfg.EConfigSubStatus subStatusToLookFor)
                {
                    return ((sourceSubStatus & subStatusToLookFor) != 0);
                }

                /// <summary>
                /// Clears the given bits in place through the ref parameter, so the caller's
                /// variable changes.
                /// </summary>
                private void ClearSubStatus(ref IHrdwCfg.EConfigSubStatus sourceSubStatus, IHrdwCfg.EConfigSubStatus subStatusToLookFor)
                {
                    sourceSubStatus &= ~(subStatusToLookFor);
                }
                /// <summary>
                /// First applies the 500-ohm 167 selection in the current mode, with
                /// HighVoltageRangeCheckForBleedingOffVoltage as the upper voltage limit. It then
                /// sleeps and falls back to the default No Comms, No Diags mode. A failure of the
                /// first send is only logged: the sleep and the default-mode send still run, and
                /// only the second send's status is returned.
                /// </summary>
                private EStatus BleedOffVoltageForHartPowerSupply()
                {
                    EStatus ret;

                    IHrdwCfg.ISetModeCharacterized lBleedOffModeCfg = new HrdwCfg.SetModeCharacterized(IHrdwCfg.EHrdwSel.HART_ActiveTerm_4mALoopIntoActiveTermWith500Ohm167Selected, this._mMode); // Setting 500 Ohms to bleed off voltage
                    lBleedOffModeCfg.m_VoltRChkHi = HighVoltageRangeCheckForBleedingOffVoltage;
                    ret = lBleedOffModeCfg.Send();

                    if (ret != EStatus.SUCCESS)
                    {
                        CdbApiManager.Log("HrdwCfg(): Unsuccessful to set mode with 500 Ohm to bleed off the voltage", null, TraceEventType.Information);
                    }

                    Thread.Sleep(WaitForBleedingOffVoltage);
                    IHrdwCfg.ISetMode lDefaultModeCfg = new HrdwCfg.SetMode(); // Set Default mode (No Comms, No Diags)

                    ret = lDefaultModeCfg.Send();

                    if (ret != EStatus.SUCCESS)
                    {
                        CdbApiManager.Log("HrdwCfg(): Unsuccessful to set default mode to bleed off voltage", null, TraceEventType.Information);
                    }
                    else
                    {
                        CdbApiManager.Log("HrdwCfg(): Setting No Comm, No Diags Mode", null, TraceEventType.Information);
                    }

                    return ret;
                }

                /// <summary>
                /// Does nothing and returns SUCCESS unless the requested selection is non-empty and
                /// made only of _HrdwSelFor167Ohms bits. Otherwise it polls the voltage until it
                /// drops below a minimum tied to the selection currently applied, or until two
                /// readings in a row differ by less than 2.02 V, or until the timeout passes.
                /// Reaching the timeout still returns SUCCESS; only a failed Send is reported.
                /// </summary>
                private EStatus WaitForDeviceVoltageDrop(ref IDiagnostics.IDcVoltage voltageReq, int timeout = 1000)
                {
                    EStatus stat = EStatus.SUCCESS;


                    if (((_mHrdwSel & (~_HrdwSelFor167Ohms)) != IHrdwCfg.EHrdwSel.None) || ((_mHrdwSel & _HrdwSelFor167Ohms) == IHrdwCfg.EHrdwSel.None))
                    {
                        // No need to handle voltage decay check for non-local loop selections.
                    }
                    else
                    {
                        // If no branch below matches, the value stays 0. Since |v| < 0 is never
                        // true, only the stability test or the timeout can then end the loop.
                        float expectedMinimumVoltage = 0.0f;

                        // Reads CdbApiManager._mCurrentHrdwSel, the selection last applied to the
                        // board, not the one this object requests.
                        if ((CdbApiManager._mCurrentHrdwSel & _HrdwSelFor167Ohms) == _HrdwSelFor167Ohms)
                        {
                            expectedMinimumVoltage = (4.008f); // Approximate computation of terminal HART voltage drop in 1k loop option
                        }
                        else if ((((int)CdbApiManager._mCurrentHrdwSel & (int)IHrdwCfg.EHrdwSel.FF_Term_4_mA_Loop_Active_For_1K_Ohm_Load) == (int)IHrdwCfg.EHrdwSel.FF_Term_4_mA_Loop_Active_For_1K_Ohm_Load)) // 6.0f (corresponding CDB 12 Volt request)
                        {
                            expectedMinimumVoltage = 6.0f;
                        }
                        else if ((((int)CdbApiManager._mCurrentHrdwSel & (int)IHrdwCfg.EHrdwSel.FF_Term_4_mA_Loop_Active_Select) == (int)IHrdwCfg.EHrdwSel.FF_Term_4_mA_Loop_Active_Select))
                        {
                            expectedMinimumVoltage = FfTerminalVoltageMaxForCurrentLimited;
                        }
                        else if (Is1KOhmLoopResistorSupported && (((int)CdbApiManager._mCurrentHrdwSel & (int)IHrdwCfg.EHrdwSel.HART_Term_4mA_Loop_Into_Active_Term_With_1KOhm_Load_Select) == (int)IHrdwCfg.EHrdwSel.HART_Term_4mA_Loop_Into_Active_Term_With_1KOhm_Load_Select))
                        {
                            expectedMinimumVoltage = 24.0f;
                        }

                        float previousVoltageMeasurement = float.NaN;

                        Stopwatch timer = new Stopwatch();
                        timer.Start();
                        while (true)
                        {
                            // The timeout is checked only at the top of each pass, so the wait can
                            // overrun by one Send and one sleep.
                            if (timer.ElapsedMilliseconds > timeout)
                            {
                                break;
                            }

                            stat = voltageReq.Send();

                            if (stat != EStatus.SUCCESS)
                                break;

                            if (!float.IsNaN(expectedMinimumVoltage) && !float.IsInfinity(expectedMinimumVoltage))
                            {
                                if (Math.Abs(voltageReq.m_Voltage) < expectedMinimumVoltage)
                                {
                                    break;
                                }
                            }

                            if (!float.IsNaN(previousVoltageMeasurement))
                            {
                                // Stops once the voltage has settled. For example, readings of
                                // 20.0 then 18.5 differ by 1.5, which is below 2.02, so the loop
                                // ends.
                                if (Math.Abs(voltageReq.m_Voltage - previousVoltageMeasurement) < (0.020f + 2.0f))
                                {
                                    break;
                                }
                            }

                            previousVoltageMeasurement = voltageReq.m_Voltage;

                            Thread.Sleep(WaitForBleedingOffVoltage);
                        }
                        timer.Stop();
                    }

                    return stat;
                }

                /// <summary>
                /// measurementReq may be an IDcVoltage or an ICurrent. For null or any other type,
                /// the loop only sleeps until the timeout. A finite target is approached from the
                /// side its sign gives, and a NaN or infinite target means waiting for any
                /// non-zero, rising reading. Reaching the timeout returns SUCCESS.
                /// </summary>
                private EStatus WaitForDevicePowerup(object measurementReq = null, float measurementReadingToReach = float.NaN, int timeout = 1000)
                {
                    EStatus stat = EStatus.SUCCESS;
                    IDiagnostics.IDcVoltage voltageReq = null;
                    IDiagnostics.ICurrent currentReq = null;

                    if (measurementReq != null)
                    {
                        if (measurementReq is IDiagnostics.IDcVoltage)
                        {
                            voltageReq = measurementReq as IDiagnostics.IDcVoltage;
                        }
                        else if (measurementReq is IDiagnostics.ICurrent)
                        {
                            currentReq = measurementReq as IDiagnostics.ICurrent;
                        }
                    }

                    bool reachedWithMarginExactly = false;
                    bool beginCheckForReached = false;
                    int checkReachedLoopCount = 0;

                    float previousVoltageMeasurement = float.NaN;

                    Stopwatch timer = new Stopwatch();
                    timer.Start();
                    while (true)
                    {
                        if (timer.ElapsedMilliseconds > timeout)
                        {
                            break;
                        }

                        if (voltageReq != null)
                        {
                            stat = voltageReq.Send();

                            if (stat != EStatus.SUCCESS)
                                break;

                            if (!float.IsNaN(measurementReadingToReach) && !float.IsInfinity(measurementReadingToReach))
                            {
                                // A negative target counts as reached after three consecutive
                                // readings that are each below target-0.2 and not above the
                                // previous reading. A reading that rises, or one that is not past
                                // the margin, resets the count. For a target of -10, the readings
                                // -10.3, -10.4, -10.5 and -10.6 give counts 0, 1, 2 and 3, so at
                                // least four readings are needed.
                                if (measurementReadingToReach < 0.0f) // intend to check for approaching from negative
                                {

                                    if (!float.IsNaN(previousVoltageMeasurement))
                                    {
                                        if (voltageReq.m_Voltage <= previousVoltageMeasurement)
                                        {
                                            beginCheckForReached = true;
                                        }
                                        else
                                        {
                                            beginCheckForReached = false;
                                            checkReachedLoopCount = 0;
                                        }
                                    }

                                    if (voltageReq.m_Voltage < (measurementReadingToReach - 0.2f))
                                    {
                                        if (beginCheckForReached)
                                        {
                                            if (++checkReachedLoopCount >= 3)
                                                reachedWithMarginExactly = true;
                                        }
                                    }
                                    else
                                    {
                                        checkReachedLoopCount = 0;
                                    }

                                }
                                else // intend to check for approaching from positive (similar logic)
                                {
                                    // Mirror of the negative case: three consecutive readings
                                    // above target+0.2 that are not below the previous reading.
                                    if (!float.IsNaN(previousVoltageMeasurement))
                                    {
                                        if (voltageReq.m_Voltage >= previousVoltageMeasurement)
                                        {
                                            beginCheckForReached = true;
                                        }
                                        else
                                        {
                                            beginCheckForReached = false;
                                            checkReachedLoopCount = 0;
                                        }
                                    }

                                    if (voltageReq.m_Voltage > (measurementReadingToReach + 0.2f))   // check further before moving away
                                    {
                                        if (beginCheckForReached)
                                        {
                                            if (++checkReachedLoopCount >= 3)
                                                reachedWithMarginExactly = true;
                                        }
                                    }
                                    else
                                    {
                                        checkReachedLoopCount = 0;
                                    }

                                }

                            }
                            else // is NaN or infinity, special checks (usually to check power supply powerup)
                            {
                                if (!IsZero(voltageReq.m_Voltage))
                                {
                                    if (!float.IsNaN(previousVoltageMeasurement))
                                    {
                                        if (voltageReq.m_Voltage >= previousVoltageMeasurement)
                                        {
                                            beginCheckForReached = true;
                                        }
                                        else
                                        {
                                            beginCheckForReached = false;
                                            checkReachedLoopCount = 0;
                                        }
                                    }

                                    if (beginCheckForReached)
                                    {
                                        if (++checkReachedLoopCount >= 3)
                                            reachedWithMarginExactly = true;
                                    }

                                }
                            }

                            if (reachedWithMarginExactly)
                                break;

                            previousVoltageMeasurement = voltageReq.m_Voltage;

                        }
                        else if (currentReq != null)
                        {
                            stat = currentReq.Send();

                            if (stat != EStatus.SUCCESS)
                                break;

                            if (!float.IsNaN(measurementReadingToReach) && !float.IsInfinity(measurementReadingToReach))
                            {
                                if (measurementReadingToReach < 0.0f) // intend to check for approaching from negative
                                {
                                    // Unlike the voltage path, a single current reading past the
                                    // target by 0.9 ends the wait, with no trend or count.
                                    if (currentReq.m_Current < (measurementReadingToReach - 0.9f))
                                    {
                                        break;
                                    }
                                }
                                else // intend to check for approaching from positive (similar logic)
                                {
                                    if (currentReq.m_Current > (measurementReadingToReach + 0.9f))
                                    {
                                        break;
                                    }
                                }

                            }
                            else // is NaN or infinity, special checks (usually to check power supply powerup)
                            {
                                // With no finite target, any current reading of 1.0 or more in
                                // magnitude ends the wait.
                                if (!IsZero(currentReq.m_Current, (1.0f)))
                                {
                                    break;
                                }

                            }
                        }

                        Thread.Sleep(WaitForBleedingOffVoltage);
                    }
                    timer.Stop();

                    return stat;
                }

                /// <summary>
                /// Applies the selection and mode with no range limits and returns at once if that
                /// fails. Otherwise it waits for power-up, using rangeCheckLow as the reading to
                /// reach; its default of NaN selects the non-zero, rising-reading wait.
                /// </summary>
                private EStatus EnableConfigurationWithoutRangeChecksAndWaitForDevicePowerup(object measurementReq = null, float rangeCheckLow = float.NaN, int timeout = 3000)
                {
                    EStatus ret;

                    IHrdwCfg.ISetMode setMode = new HrdwCfg.SetMode(_mHrdwSel, _mMode);

                    ret = setMode.Send();

                    if (ret == EStatus.SUCCESS)
                    {
                        ret = WaitForDevicePowerup(measurementReq, rangeCheckLow, timeout);
                    }

                    return ret;
                }

                private EStatus EnableConfigurationWithRangeChecks()
                {

                    // Cleared before the new mode is sent, so a value left from an earlier
                    // configuration does not carry into this one.
                    _mFaultStateIndicationReceived = false;

                    // Removing the handler before adding it keeps repeated calls from attaching it
                    // more than once.
                    _miCdbStatus.evStatusIndicationReceived -= CdbIndicationHandler;
                    _miCdbStatus.evStatusIndicationReceived += CdbIndicationHandler;


                    EStatus ret;

                    // Unlike EnableConfigurationWithoutRangeChecksAndWaitForDevicePowerup, this
                    // passes the voltage and current limits to the board, and it does not wait for
                    // power-up.
                    IHrdwCfg.ISetModeCharacterized setMode = new HrdwCfg.SetModeCharacterized(_mHrdwSel, _mMode, _mVoltRChkLo, _mVoltRChkHi, _mCurrRChkLo, _mCurrRChkHi);

                    ret = setMode.Send();

                    return ret;
                }

                /// <summary>
                /// Takes up to five readings 25 ms apart. It stops early when a reading is near
                /// zero or when a reading has not fallen by more than 0.025 since the previous one.
                /// If the voltage is still falling at the fifth reading, m_Voltage is overwritten
                /// with 0 for the caller. For example, the readings 10, 9.9, 9.8, 9.7 and 9.6 end
                /// with m_Voltage set to 0, while 10 then 9.99 stops with m_Voltage at 9.99.
                /// </summary>
                private EStatus CheckForVoltageDecay(ref IDiagnostics.IDcVoltage voltageRequest)
                {
                    EStatus ret = EStatus.SUCCESS;

                    int i;
                    float previousVoltageRead = float.NaN;
                    for (i = 1; i <= 5; i++)
                    {
                        ret = voltageRequest.Send();

                        // A failed Send returns at once, leaving m_Voltage as that request left
                        // it.
                        if (ret != EStatus.SUCCESS)
                            return ret;

                        float currentVoltageRead = Math.Abs(voltageRequest.m_Voltage);

                        if (IsZero(currentVoltageRead))
                            break;

                        if (!float.IsNaN(previousVoltageRead))
                        {
                            if (currentVoltageRead < previousVoltageRead && ((previousVoltageRead - currentVoltageRead) > 0.025f))
                            {
                                if (i == 5)
                                {
                                    voltageRequest.m_Voltage = 0;
                                }
                            }
                            else
                            {
                                break;
                            }

                        }

                        // Re-reads m_Voltage rather than reusing currentVoltageRead, so after the
                        // fifth-reading overwrite this holds 0. The loop ends at that point, so
                        // the value is not used again.
                        previousVoltageRead = Math.Abs(voltageRequest.m_Voltage);

                        Thread.Sleep(25);
                    }

                    return ret;
                }

                #endregion --INTERNAL FUNCTIONS--
            }
        }
    }
}
