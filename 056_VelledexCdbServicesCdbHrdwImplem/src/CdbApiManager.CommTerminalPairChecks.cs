/*
 * Classifies the measured state of three primary terminal pairs (FF communication, HART
 * communication, and HART communication with power) as a good or bad configuration. Each verifier
 * reads the measured TermStatus for its pair from m_listTerminalStatus and derives a polarity flag
 * from the entry of the currently selected pair. It then walks an ordered if/else chain over the
 * selection bits of _mHrdwSel, _mCdb2Present, _mMode, _mForceConfig and the measured sub-status
 * flags. The first matching branch builds a fresh TermStatus and logs a diagnostic, and every path
 * ends by overwriting the measured entry with that result, so a second call would classify its own
 * earlier result rather than a measurement. The HART verifier also rewrites _mHrdwSel when the
 * measurement reports a blocked resistor.
 */
namespace Velledex.CdbServices.CdbHrdwImplementation
{
    using CsvHelper;
    using Velledex.Orthrus.Logger;
    using Velledex.CdbServices;
    using Velledex.CdbServices.CdbHrdwInterfaces;
    using Velledex.CdbServices.LibSystemMxInterfaces;
    using Velledex.CdbServices.SerialCommInterfaces;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using static Velledex.CdbServices.CdbHrdwInterfaces.IHrdwCfg;

    public sealed partial class CdbApiManager
    {
        public sealed partial class HrdwCfg
        {
            public sealed partial class HardwareCfg : IHardwareCfg, ICdbHardwareConfigurationApi
            {
                /// <summary>
                /// Builds the FF pair result, where branch order settles overlapping readings: the
                /// first true condition wins. For example, with bit 0x0010 set but _mCdb2Present
                /// false, every branch fails because the two external-power branches require CDB2
                /// and all others require the bit clear, so the result is the SW116H fallback.
                /// </summary>
                private void VerifyFfCommPrimaryTerminalPairStatus()
                {
                    // The measured FF entry; every condition below tests it, while the result is
                    // assembled separately in lTermStatus and stored in the same slot at the end.
                    TermStatus termStatus = m_listTerminalStatus[(int)ETermPairIdentifier.FF];

                    // The result starts from a default TermStatus; branches that assign only the
                    // status, such as the SW116H fallback, leave subStatus at whatever this
                    // constructor gives and add no polarity.
                    TermStatus lTermStatus = new TermStatus();

                    // Polarity is read from the entry of the selected pair, not necessarily the FF
                    // entry, and before this method writes anything. Because it uses equality
                    // rather than a flag test, it is REVERSED or CORRECT only when that sub-status
                    // holds exactly that single value. Any combination with other flags yields
                    // CFG_ST_LEAD_POLARITY_UNKNWN.
                    EConfigSubStatus lPolarityStatus;
                    {
                        if (m_listTerminalStatus[(int)_mTermPairSelected].subStatus == EConfigSubStatus.CFG_ST_LEAD_POLAR_REVERSED)
                            lPolarityStatus = EConfigSubStatus.CFG_ST_LEAD_POLAR_REVERSED;
                        else if (m_listTerminalStatus[(int)_mTermPairSelected].subStatus == EConfigSubStatus.CFG_ST_LEAD_POLARITY_CORRECT)
                            lPolarityStatus = EConfigSubStatus.CFG_ST_LEAD_POLARITY_CORRECT;
                        else
                            lPolarityStatus = EConfigSubStatus.CFG_ST_LEAD_POLARITY_UNKNWN;
                    }

                    // (_mHrdwSel & 0x0010 == External power)
                    if ( (_mCdb2Present) && ((((int)_mHrdwSel & 0x0010) == 0x0010)) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_LV_DETECTED)))
                    {
                        // SW114A: Good configuration
                        lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                        // Reached only with CDB2 present, bit 0x0010 set and MVE_LV_DETECTED
                        // measured. For example, when the selected pair's sub-status is exactly
                        // CFG_ST_LEAD_POLAR_REVERSED, the result is MVE_LV_DETECTED combined with
                        // that flag.
                        lTermStatus.subStatus = EConfigSubStatus.MVE_LV_DETECTED;
                        lTermStatus.subStatus |= lPolarityStatus;

                        // Log
                        CdbApiManager.Log("HrdwCfg(): SW114A: Good configuration", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x000) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_DECTD_VALID)) &&
                              (!IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.CFG_ST_LEAD_POLARITY_REVERSED)) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_NO_NETWORK))))
                    {
                        // Keeps EXPCTD_BUT_NOT_DETCTD_LV from the measurement if it is present,
                        // otherwise starts from CFG_ST_NONE; the later branches that use this
                        // pattern carry the same flag through into the result.
                        lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                        lTermStatus.subStatus |= lPolarityStatus;

                        // Only SEGMENT_CHECK turns an expected-but-undetected low voltage into
                        // BAD; in every other mode the same reading is GOOD.
                        if ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV)) && (_mMode == EMode.SEGMENT_CHECK))
                        {
                            // SW116N: Bad configuration, Low Voltage Detected
                            CdbApiManager.Log("HrdwCfg(): SW116N: Bad configuration, Low Voltage Detected", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                            lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                        }
                        else
                        {
                            // SW114B: Good configuration
                            CdbApiManager.Log("HrdwCfg(): SW114B: Good configuration, voltage detected", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                            lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                        }

                        // Runs after the GOOD/BAD choice above and can only downgrade it. In
                        // SEGMENT_CHECK, any expected topology other than
                        // EXPECTED_TOPOLOGY_LV_SEGMENT forces BAD, even after the SW114B outcome.
                        // Other modes are unaffected.
                        if ((_mMode == EMode.SEGMENT_CHECK) && (_mExpectedTopology != EExpectedTopology.EXPECTED_TOPOLOGY_LV_SEGMENT))
                        {
                            // Segment check accepts only a low voltage segment topology
                            // Bad configuration
                            lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                        }
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x000) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_DECTD_VALID)) &&
                              (!IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.CFG_ST_LEAD_POLARITY_REVERSED)) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MSC_HART_NET_DECTD))))
                    {
                        // Builds the sub-status as the no-network branch does. This branch is
                        // reached only when MVE_NO_NETWORK was absent, because that branch has the
                        // same selection, voltage and polarity conditions and is tested first.
                        lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                        lTermStatus.subStatus |= lPolarityStatus;

                        // No topology check follows here, so a reading in this branch ends GOOD
                        // unless SEGMENT_CHECK meets an expected-but-undetected low voltage.
                        if (((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV)) && (_mMode == EMode.SEGMENT_CHECK)))
                        {
                            lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                            // SW116O: Bad configuration, Low Voltage Detected
                            CdbApiManager.Log("HrdwCfg(): SW116O: Bad configuration, Low Voltage Detected", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                        }
                        else
                        {
                            lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                            // SW114M: Good configuration, FF Network Detected
                            CdbApiManager.Log("HrdwCfg(): SW114M: Good configuration, FF Network Detected", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                        }
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x0000) && ((_mMode != EMode.SEGMENT_CHECK) && (_mMode != EMode.LOW_VOLTAGE_SEGMENT)) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_LV_DETECTED))))
                    {
                        // SW114F Logic
                        lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                        // Covers low voltage with bit 0x0010 clear in any mode except
                        // SEGMENT_CHECK and LOW_VOLTAGE_SEGMENT. SEGMENT_CHECK readings with the
                        // same flag fall to SW116C below. LOW_VOLTAGE_SEGMENT readings that
                        // matched no earlier branch reach the SW116H fallback, since SW116C and
                        // SW116D test only SEGMENT_CHECK.
                        lTermStatus.subStatus = EConfigSubStatus.MVE_LV_DETECTED;
                        lTermStatus.subStatus |= lPolarityStatus;

                        // SW114F: Good configuration, no voltage detected.
                        CdbApiManager.Log("HrdwCfg(): SW114F: Good configuration, no voltage detected", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x0000) && (((_mMode != EMode.SEGMENT_CHECK) && (_mMode != EMode.LOW_VOLTAGE_SEGMENT)) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_DECTD_VALID))) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.CFG_ST_LEAD_POLARITY_REVERSED)))))
                    {
                        // SW114G Logic
                        lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                        // Reached for a reversed polarity outside the two segment modes, because
                        // the earlier valid-voltage branches exclude
                        // CFG_ST_LEAD_POLARITY_REVERSED. The status stays GOOD, but the result
                        // records the reversal explicitly alongside the selected pair's polarity
                        // flag.
                        lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                        lTermStatus.subStatus |= EConfigSubStatus.CFG_ST_LEAD_POLARITY_REVERSED;
                        lTermStatus.subStatus |= lPolarityStatus;

                        // SW114G: Good configuration
                        CdbApiManager.Log("HrdwCfg(): SW114G: Good configuration, voltage polarity reversed", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x0010) && (_mCdb2Present) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_DECTD_VALID)))))
                    {
                        // SW116B Logic
                        lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                        // Sets CFG_ST_EXT_POWER_DETCTD_FF with CDB2 present, bit 0x0010 set and a
                        // valid voltage. A reading that also has MVE_LV_DETECTED never gets here,
                        // because the SW114A branch tests that first.
                        lTermStatus.subStatus |= EConfigSubStatus.CFG_ST_EXT_POWER_DETCTD_FF;
                        lTermStatus.subStatus |= lPolarityStatus;

                        // SW116B I: Bad configuration, external power detected
                        if (!_mForceConfig)
                        {
                            lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                            CdbApiManager.Log("HrdwCfg(): SW116B I: Bad configuration, external power detected", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                        }
                        // SW116B II: Good configuration, external power detected (overridden)
                        else
                        {
                            // _mForceConfig changes only the status; the sub-status built above
                            // still reports the external-power flag.
                            lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                            CdbApiManager.Log("HrdwCfg(): SW116B II: Good configuration, external power detected (overridden)", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                        }
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x000) && ((_mMode == EMode.SEGMENT_CHECK) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_LV_DETECTED)))))
                    {
                        // SW116C Logic
                        lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                        // The same low-voltage reading that SW114F passes in other modes is BAD in
                        // SEGMENT_CHECK; the sub-status is built identically.
                        lTermStatus.subStatus = EConfigSubStatus.MVE_LV_DETECTED;
                        lTermStatus.subStatus |= lPolarityStatus;
                        // SW116C: Bad configuration, no voltage detected
                        CdbApiManager.Log("HrdwCfg(): SW116C: Bad configuration, no voltage detected", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x000) && (((_mMode == EMode.SEGMENT_CHECK) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_DECTD_VALID))) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.CFG_ST_LEAD_POLARITY_REVERSED)))))))
                    {
                        // SW116D Logic
                        lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                        // SEGMENT_CHECK counterpart of SW114G: the same sub-status, including the
                        // explicit reversal flag, but the status is BAD.
                        lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                        lTermStatus.subStatus |= EConfigSubStatus.CFG_ST_LEAD_POLARITY_REVERSED;
                        lTermStatus.subStatus |= lPolarityStatus;
                        // SW116D: Bad configuration, Voltage polarity reversed
                        CdbApiManager.Log("HrdwCfg(): SW116D: Bad configuration, Voltage polarity reversed", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else
                    {
                        // SW116H: Bad configuration, internal logic error
                        lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                        // Catches every combination the branches above leave out; only the status
                        // is set, so no measured flags or polarity reach the result.
                        CdbApiManager.Log("HrdwCfg(): SW116H: Bad configuration, internal logic error", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }

                    // Replaces the measured FF entry, so later readers see the classified result,
                    // and any raw flags not copied into lTermStatus are gone.
                    m_listTerminalStatus[(int)ETermPairIdentifier.FF] = lTermStatus;
                }

                /// <summary>
                /// Builds the HART pair result in the same way as the FF verifier, but every branch
                /// of the chain requires bit 0x0010 of the selection to be clear, so with that bit
                /// set the chain always ends in SW116H. After the chain, the blocked-resistor flags
                /// can still rewrite _mHrdwSel and extend the sub-status.
                /// </summary>
                private void VerifyHartCommPrimaryTerminalPairStatus()
                {
                    // The measured HART entry, read by the chain and again by the blocked-resistor
                    // checks after it.
                    TermStatus termStatus = m_listTerminalStatus[(int)ETermPairIdentifier.HART];

                    TermStatus lTermStatus = new TermStatus();

                    EConfigSubStatus lPolarityStatus;
                    {
                        // Same exact-match polarity derivation as in the FF verifier, read from
                        // the selected pair before this method writes anything.
                        if (m_listTerminalStatus[(int)_mTermPairSelected].subStatus == EConfigSubStatus.CFG_ST_LEAD_POLAR_REVERSED)
                            lPolarityStatus = EConfigSubStatus.CFG_ST_LEAD_POLAR_REVERSED;
                        else if (m_listTerminalStatus[(int)_mTermPairSelected].subStatus == EConfigSubStatus.CFG_ST_LEAD_POLARITY_CORRECT)
                            lPolarityStatus = EConfigSubStatus.CFG_ST_LEAD_POLARITY_CORRECT;
                        else
                            lPolarityStatus = EConfigSubStatus.CFG_ST_LEAD_POLARITY_UNKNWN;
                    }

                    // Tested first, so an over-current reading is BAD even when it also reports no
                    // network or a valid signal that the later GOOD branches would accept. The
                    // selection must equal one of the four listed values exactly, not merely
                    // contain their bits.
                    if (((((int)_mHrdwSel & 0x0010) == 0x0000) && ((_mHrdwSel == EHrdwSel.HARDWARE_RBLOCK_30_OHMS) || (_mHrdwSel == EHrdwSel.HARDWARE_RBLOCK_43_OHMS) || (_mHrdwSel == EHrdwSel.HARDWARE_TBLOCK_116_OHMS) || (_mHrdwSel == _HrdwSelFor167Ohms)) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_DECTD_VALID)) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.CURRENT_EXCEEDING_INTERNALRESISTORS))))
                    {
                        // SW116M Logic
                        lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                        lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                        // The over-current flag is added explicitly; a measured reversal is not
                        // copied in this branch, only the selected pair's polarity.
                        lTermStatus.subStatus |= EConfigSubStatus.CURRENT_EXCEEDING_INTERNALRESISTORS;
                        lTermStatus.subStatus |= lPolarityStatus;
                        CdbApiManager.Log("HrdwCfg(): SW116M: BAD configuration, Voltage detected but current exceeding for internal resistors", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x0000) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_DECTD_VALID)) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_NO_NETWORK)))))
                    {
                        // SW114C Logic
                        lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                        // A valid voltage with no network is GOOD in every mode. Unlike in the FF
                        // verifier, a measured reversal does not send the reading to another
                        // branch; it is only copied into the result when present.
                        lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                        lTermStatus.subStatus |= EConfigSubStatus.MVE_NO_NETWORK;
                        if (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.CFG_ST_LEAD_POLARITY_REVERSED))
                        {
                            lTermStatus.subStatus |= EConfigSubStatus.CFG_ST_LEAD_POLARITY_REVERSED;
                        }
                        lTermStatus.subStatus |= lPolarityStatus;
                        CdbApiManager.Log("HrdwCfg(): SW114C: Good configuration, Voltage detected but No Network", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x0000) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_DECTD_VALID)) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MSC_DECTD_VALID))))))
                    {
                        // SW114E Logic
                        lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                        lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                        // As in SW114C, a measured reversal is carried into the result when
                        // present, and the status is GOOD in every mode.
                        if (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.CFG_ST_LEAD_POLARITY_REVERSED)) lTermStatus.subStatus |= EConfigSubStatus.CFG_ST_LEAD_POLARITY_REVERSED;
                        lTermStatus.subStatus |= lPolarityStatus;
                        CdbApiManager.Log("HrdwCfg(): SW114E: Good configuration, Voltage detected and HART", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x0000) && (((int)_mHrdwSel & 0x0004) == 0x0004) && (_mMode == EMode.SAFETY_CHECK) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_LV_DETECTED)))))
                    {
                        // SW114P Logic
                        lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                        // Requires bit 0x0004 of the selection as well as SAFETY_CHECK. For
                        // example, a selection of 0x0004 passes both bit tests, while 0x0014
                        // already fails the 0x0010 test.
                        lTermStatus.subStatus = EConfigSubStatus.MVE_LV_DETECTED;
                        lTermStatus.subStatus |= lPolarityStatus;

                        // SW114P: Good configuration, no voltage detected.
                        CdbApiManager.Log("HrdwCfg(): SW114P: Good configuration, No Voltage detected", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x0000) && ((_mMode == EMode.SEGMENT_CHECK) || (_mMode == EMode.LOW_VOLTAGE_SEGMENT)) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_LV_DETECTED)))))
                    {
                        // SW114R Logic
                        lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                        // Here SEGMENT_CHECK and LOW_VOLTAGE_SEGMENT accept low voltage as GOOD,
                        // the opposite of the FF verifier's SW116C, with the same sub-status as
                        // SW114P.
                        lTermStatus.subStatus = EConfigSubStatus.MVE_LV_DETECTED;
                        lTermStatus.subStatus |= lPolarityStatus;

                        // SW114R: Good configuration, no voltage detected.
                        CdbApiManager.Log("HrdwCfg(): SW114R: Good configuration, No Voltage detected", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else if (((((int)_mHrdwSel & 0x0010) == 0x0000) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_DECTD_VALID)) && ((IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MSC_HART_NET_DECTD))))))
                    {
                        // SW116J Logic
                        if (!_mForceConfig)
                        {
                            // Reached only when a valid voltage with MSC_HART_NET_DECTD matched
                            // neither the no-network branch nor the MSC_DECTD_VALID branch above;
                            // without _mForceConfig the result is BAD.
                            lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                            lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                            lTermStatus.subStatus |= lPolarityStatus;

                            // SW116J I: BAD configuration, FF Network detected at HART terminals
                            CdbApiManager.Log("HrdwCfg(): SW116J I: BAD configuration, FF Network detected at HART terminals", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                        }
                        else
                        {
                            // Forcing changes only the status; the sub-status is built exactly as
                            // in the BAD case.
                            lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                            lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                            lTermStatus.subStatus |= lPolarityStatus;

                            // SW116J II: GOOD configuration, Voltage detected at HART terminals
                            CdbApiManager.Log("HrdwCfg(): SW116J II: GOOD configuration, Voltage detected at HART terminals", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                        }
                    }
                    else
                    {
                        // SW116H: Bad configuration, internal logic error
                        lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                        // Reached, for example, whenever bit 0x0010 is set, or for a
                        // low-voltage-only reading in a mode that is neither SAFETY_CHECK nor one
                        // of the two segment modes.
                        CdbApiManager.Log("HrdwCfg(): SW116H: Bad configuration, internal logic error", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }


                    // Runs after the chain whatever branch matched, including the fallback, so a
                    // blocked-resistor flag always reaches the result. The chain itself evaluated
                    // the selection as it was before these updates.
                    if (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.CFG_ST_R3P4_BLOCKED))
                    {
                        // Clears every bit of _HrdwSelFor167Ohms from the selection and keeps the
                        // other bits, then ORs in the 30-ohm block value. For example, a selection
                        // equal to _HrdwSelFor167Ohms becomes 0 and then exactly
                        // HARDWARE_RBLOCK_30_OHMS.
                        _mHrdwSel &= (EHrdwSel)(~((int)(_HrdwSelFor167Ohms)));
                        _mHrdwSel |= EHrdwSel.HARDWARE_RBLOCK_30_OHMS;
                        lTermStatus.subStatus |= EConfigSubStatus.CFG_ST_R3P4_BLOCKED;
                    }
                    // The three blocked checks are independent. If several flags are set, each
                    // later one clears the _HrdwSelFor167Ohms bits again and ORs its own block
                    // value onto the result of the earlier ones.
                    if (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.CFG_ST_R4P3_BLOCKED))
                    {
                        _mHrdwSel &= (EHrdwSel)(~((int)(_HrdwSelFor167Ohms)));
                        _mHrdwSel |= EHrdwSel.HARDWARE_RBLOCK_43_OHMS;
                        lTermStatus.subStatus |= EConfigSubStatus.CFG_ST_R4P3_BLOCKED;
                    }
                    // Same update for the 116-ohm block; being last, its value is applied after
                    // any 30-ohm or 43-ohm change above.
                    if (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.CFG_ST_R11P6_BLOCKED))
                    {
                        _mHrdwSel &= (EHrdwSel)(~((int)(_HrdwSelFor167Ohms)));
                        _mHrdwSel |= EHrdwSel.HARDWARE_TBLOCK_116_OHMS;
                        lTermStatus.subStatus |= EConfigSubStatus.CFG_ST_R11P6_BLOCKED;
                    }


                    // Stores the HART result; the _mHrdwSel changes above stay in the field after
                    // this call returns.
                    m_listTerminalStatus[(int)ETermPairIdentifier.HART] = lTermStatus;
                }

                /// <summary>
                /// Builds the result for the combined HART-and-power pair. Unlike the other two
                /// verifiers, every non-fallback branch requires both CDB2 present and bit 0x0010
                /// set, so without both the result is SW116H.
                /// </summary>
                private void VerifyHartCommAndPowerPrimaryTerminalPairStatus()
                {
                    TermStatus termStatus = m_listTerminalStatus[(int)ETermPairIdentifier.HART_AND_POWER];

                    TermStatus lTermStatus = new TermStatus();

                    EConfigSubStatus lPolarityStatus;
                    {
                        // Same exact-match polarity derivation from the selected pair, taken
                        // before this method writes anything.
                        if (m_listTerminalStatus[(int)_mTermPairSelected].subStatus == EConfigSubStatus.CFG_ST_LEAD_POLAR_REVERSED)
                            lPolarityStatus = EConfigSubStatus.CFG_ST_LEAD_POLAR_REVERSED;
                        else if (m_listTerminalStatus[(int)_mTermPairSelected].subStatus == EConfigSubStatus.CFG_ST_LEAD_POLARITY_CORRECT)
                            lPolarityStatus = EConfigSubStatus.CFG_ST_LEAD_POLARITY_CORRECT;
                        else
                            lPolarityStatus = EConfigSubStatus.CFG_ST_LEAD_POLARITY_UNKNWN;
                    }

                    // (_mHrdwSel & 0x0010 == External power)
                    if ((_mCdb2Present) && ((((int)_mHrdwSel & 0x0010) == 0x0010)) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_LV_DETECTED)) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_NO_NETWORK)))
                    {
                        // The polarity is ORed onto the default sub-status rather than replacing
                        // it, so the result holds whatever new TermStatus() set plus the polarity
                        // flag.
                        lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                        lTermStatus.subStatus |= lPolarityStatus;

                        // SW114D: Good configuration, No network
                        CdbApiManager.Log("HrdwCfg(): SW114D: Good configuration, No network", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else if (_mCdb2Present && (((int)_mHrdwSel & 0x0010) == 0x0010) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_DECTD_VALID)))
                    {
                        // SW116G Logic
                        lTermStatus.subStatus = IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV) ? EConfigSubStatus.EXPCTD_BUT_NOT_DETCTD_LV : EConfigSubStatus.CFG_ST_NONE;
                        // Like SW116B, this sets an external-power flag, here
                        // CFG_ST_EXT_POWER_DETCTD_COMM, and is BAD unless _mForceConfig. It only
                        // sees readings that lack MVE_LV_DETECTED or MVE_NO_NETWORK, because
                        // SW114D tests that pair first.
                        lTermStatus.subStatus |= EConfigSubStatus.CFG_ST_EXT_POWER_DETCTD_COMM;
                        lTermStatus.subStatus |= lPolarityStatus;

                        // SW116G I: Bad configuration, external power detected
                        if (!_mForceConfig)
                        {
                            lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                            CdbApiManager.Log("HrdwCfg(): SW116G I: Bad configuration, external power detected", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                        }
                        // SW116G II: Good configuration, external power detected (overridden)
                        else
                        {
                            lTermStatus.status = EConfigStatus.CFG_STATUS_GOOD;
                            CdbApiManager.Log("HrdwCfg(): SW116G II: Good configuration, external power detected (overridden)", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                        }
                    }
                    else if (_mCdb2Present && (((int)_mHrdwSel & 0x0010) == 0x0010) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MVE_LV_DETECTED)) && (IsSubStatusSet(termStatus.subStatus, EConfigSubStatus.MSC_DECTD_VALID)))
                    {
                        // SW116P Logic
                        lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                        // Reachable only when MVE_DECTD_VALID is absent, since the branch above
                        // has the same CDB2 and selection conditions and tests MVE_DECTD_VALID
                        // first. The sub-status is built with |= as in SW114D.
                        lTermStatus.subStatus |= lPolarityStatus;

                        // SW116P: Bad configuration, HART network
                        CdbApiManager.Log("HrdwCfg(): SW116P: Bad configuration, HART network", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }
                    else
                    {
                        // SW116H: Bad configuration, internal logic error
                        lTermStatus.status = EConfigStatus.CFG_STATUS_BAD;
                        // Only the status is set here, so the result keeps the constructor's
                        // sub-status with no polarity.
                        CdbApiManager.Log("HrdwCfg(): SW116H: Bad configuration, internal logic error", null, TraceEventType.Information, EVerbosity.CLASS_DIAGNOSTIC);
                    }

                    // Replaces the measured HART_AND_POWER entry with the classified result.
                    m_listTerminalStatus[(int)ETermPairIdentifier.HART_AND_POWER] = lTermStatus;
                }
            }
        }
    }
}
