/*
 * Probes each terminal pair of the hardware in turn and records, for each pair it runs, a bit-flag
 * sub status in m_listTerminalStatus, raising that pair's status to CFG_TERM_ERR when something is
 * found connected. Each pair follows the same path: a SetMode command configures the hardware,
 * diagnostic requests (network detection, voltage and current readings) are sent, their
 * confirmations are awaited, and the readings are turned into EConfigSubStatus flags. Asynchronous
 * requests for one pair share a BlockingCount that is incremented once per request and awaited
 * before any result field is read. The HART Comm pair can also step through a ladder of internal
 * loop resistors and a broadcast probe for FF on the HART terminals. Any non-OK EStatus from a
 * send, wait or helper ends the whole scan at once and is returned.
 */
using System;
using CsvHelper;
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.SerialCommInterfaces;
using Velledex.CdbServices.LibSystemMxInterfaces;
using Velledex.CdbServices.LibSystemMxImplementation;
using Velledex.CdbServices.SerialCommImplementation;
using static Velledex.CdbServices.CdbHrdwImplementation.Payload;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class HrdwCfg
        {
            public sealed partial class HardwareCfg : CdbHrdwInterfaces.IHrdwCfg.IHardwareCfg, ICdbHardwareConfigurationApi
            {
                /// <summary>
                /// Runs the FF, HART Comm, HART Comm and Power, and Ammeter checks in enum order,
                /// writing slots 0, 1, 2 and 3 of m_listTerminalStatus respectively. A slot's
                /// subStatus is overwritten whenever its pair runs, but its status is only ever set
                /// to CFG_TERM_ERR here and never cleared, so a value already in the slot survives
                /// when no fault flag is found. On an early failure, slots of the pairs not yet
                /// reached keep whatever they held before.
                /// </summary>
                private EStatus AllTerminalPairMeasurements()
                {
                    // Holds the result of the latest step; every assignment is followed by a
                    // return on non-OK, so reaching the final return means it is OK.
                    EStatus status = EStatus.OK;
                    //Loop for terminal Pair types in IHardwareCfg
                    for (IHrdwCfg.ETermPairIdentifier terminalmode = IHrdwCfg.ETermPairIdentifier.FF_TERM;
                        terminalmode <= IHrdwCfg.ETermPairIdentifier.AMMETER_TERM; terminalmode++)
                    {
                        // Without _mCdb2Present only the FF and HART Comm pairs are probed, and
                        // slots 2 and 3 of m_listTerminalStatus are left as they were.
                        if (!_mCdb2Present
                            && (terminalmode == IHrdwCfg.ETermPairIdentifier.HART_COMM_POWER_TERM
                            || terminalmode == IHrdwCfg.ETermPairIdentifier.AMMETER_TERM))
                            continue;
                        switch (terminalmode)
                        {
                            case IHrdwCfg.ETermPairIdentifier.FF_TERM:
                                Log("HrdwCfg(): Selected FF terminal pairs", null);
                                // One counter per pair; it must be created before the first Send
                                // so that every confirmation of this pair is counted against it.
                                BlockingCount blockingCountFFTerm = new BlockingCount();
                                // Puts the hardware in FF mode with no hardware selection before
                                // any FF measurement is requested.
                                IHrdwCfg.ISetMode isetMode = new SetMode(IHrdwCfg.EHrdwSel.NONE, IHrdwCfg.EMode.FF, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                // Each Increment is paired with exactly one Send that receives
                                // ConfirmationReceived, so the wait below covers every outstanding
                                // FF request.
                                blockingCountFFTerm.Increment();
                                status = isetMode.Send(blockingCountFFTerm.ConfirmationReceived);
                                if (status != EStatus.OK)
                                    return status;
                                // Created unconditionally because its m_Current is read further
                                // down even when the FF_DEVINT bit is absent and no current
                                // request is sent.
                                Diagnostics.Current currentFFMeas = new Diagnostics.Current(IDiagnostics.ECurrentMeasPt.FF, true);
                                // The FF current is measured only when FF_DEVINT is among the
                                // selected hardware bits in _mHrdwSel.
                                if ((_mHrdwSel & IHrdwCfg.EHrdwSel.FF_DEVINT) == IHrdwCfg.EHrdwSel.FF_DEVINT)
                                {
                                    blockingCountFFTerm.Increment();
                                    status = currentFFMeas.Send(blockingCountFFTerm.ConfirmationReceived);
                                    if (status != EStatus.OK)
                                        return status;
                                }
                                // The network type is requested in parallel with the current
                                // reading and read only after the shared wait.
                                Diagnostics.DetectNetwork detectNetwork = new Diagnostics.DetectNetwork();
                                blockingCountFFTerm.Increment();
                                status = detectNetwork.Send(blockingCountFFTerm.ConfirmationReceived);
                                if (status != EStatus.OK)
                                    return status;
                                // Blocks until all requests counted above have confirmed or the
                                // timeout passes; reading m_Current or m_Network before this would
                                // use results that may not have arrived.
                                status = blockingCountFFTerm.BlockExecutionAndGetStatus(MaxTimeoutTransmiterForValidAnalogOutputForInternalPowerSupply);
                                if (status != EStatus.OK)
                                    return status;
                                // The two FF voltages are read one after another through
                                // CheckForVoltageDecay after the wait, not through the counter;
                                // because the helper takes the variable by ref, m_Voltage is read
                                // from whatever object it leaves there.
                                IDiagnostics.IDcVoltage dcVoltageSegA = new Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.FF_SEGF);
                                status = CheckForVoltageDecay(ref dcVoltageSegA);
                                if (status != EStatus.OK)
                                    return status;
                                IDiagnostics.IDcVoltage dcVoltageFFSegT = new Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.FF_SEGT);
                                status = CheckForVoltageDecay(ref dcVoltageFFSegT);
                                if (status != EStatus.OK)
                                    return status;
                                Single fFSegfDetectVolt = dcVoltageSegA.m_Voltage;
                                Single fFSegTMeasVolt = dcVoltageFFSegT.m_Voltage;
                                Single fFSegTMeasAmp = currentFFMeas.m_Current;
                                IDiagnostics.ENetworkType networkType = detectNetwork.m_Network;
                                // Keeps the reading with the larger magnitude, sign included. For
                                // example SEGT = -12 and SEGF = 9.5 gives |-12| > |9.5|, so -12 is
                                // used, which yields the voltage flag, the reversed-polarity flag
                                // and, if 12 is below FF_VOLT_MIN, the low-voltage flag.
                                Single voltageToCheck = Math.Abs(fFSegTMeasVolt) > Math.Abs(fFSegfDetectVolt) ? fFSegTMeasVolt : fFSegfDetectVolt;
                                IHrdwCfg.EConfigSubStatus subStatus;
                                // The voltage flags start a fresh sub status with plain
                                // assignment; every later flag for this pair is ORed onto it.
                                if (!IsZero(voltageToCheck))
                                {
                                    subStatus = IHrdwCfg.EConfigSubStatus.CFG_VOLTS_ACROSS_FF;
                                    Log("HrdwCfg(): Detected voltage across FF terminals", null);
                                    // Low and reversed checks are independent, so both flags can
                                    // be set together for a small negative voltage.
                                    if (Math.Abs(voltageToCheck) < FF_VOLT_MIN)
                                    {
                                        subStatus |= IHrdwCfg.EConfigSubStatus.CFG_LOW_VOLTS_FF;
                                        Log("HrdwCfg(): Detected low voltage across FF terminals", null);
                                    }
                                    if (voltageToCheck < 0)
                                    {
                                        subStatus |= IHrdwCfg.EConfigSubStatus.CFG_REV_POLARITY_FF;
                                        Log("HrdwCfg(): FF terminal polarity reversed", null);
                                    }
                                }
                                else
                                {
                                    subStatus = IHrdwCfg.EConfigSubStatus.CFG_NO_VOLTS_ACROSS_FF;
                                    Log("HrdwCfg(): No voltage detected across FF terminals", null);
                                }
                                // Exactly one of the two current flags is always added, so the sub
                                // status says explicitly whether current was seen.
                                if (!IsZero(fFSegTMeasAmp))
                                {
                                    subStatus |= IHrdwCfg.EConfigSubStatus.CFG_CURRENT_IN_FF;
                                    Log("HrdwCfg(): Current detected in Power terminals", null);
                                }
                                else
                                {
                                    subStatus |= IHrdwCfg.EConfigSubStatus.CFG_NO_CURRENT_IN_FF;
                                    Log("HrdwCfg(): No current in Power terminals", null);
                                }
                                // An FF physical layer counts as detected only when the network
                                // type is FF and the chosen voltage reaches FF_VOLT_MIN; an FF
                                // network reading with a low voltage still yields
                                // CFG_NO_PHY_DETECTED.
                                if (networkType == IDiagnostics.ENetworkType.FF && Math.Abs(voltageToCheck) >= FF_VOLT_MIN)
                                {
                                    subStatus |= IHrdwCfg.EConfigSubStatus.CFG_FF_PHY_DETECTED;
                                    Log("HrdwCfg(): FF network detected", null);
                                }
                                else
                                {
                                    subStatus |= IHrdwCfg.EConfigSubStatus.CFG_NO_PHY_DETECTED;
                                    Log("HrdwCfg(): No network detected", null);
                                }
                                // The terminal counts as in error when voltage was found or an FF
                                // network was confirmed; current alone does not raise the error.
                                if (IsSubStatusSet(subStatus, IHrdwCfg.EConfigSubStatus.CFG_VOLTS_ACROSS_FF)
                                    || IsSubStatusSet(subStatus, IHrdwCfg.EConfigSubStatus.CFG_FF_PHY_DETECTED))
                                {
                                    m_listTerminalStatus[0].status = IHrdwCfg.EConfigStatus.CFG_TERM_ERR;
                                }
                                // The full set of flags is stored whether or not the error status
                                // was raised.
                                m_listTerminalStatus[0].subStatus = subStatus;
                                string terminalSubstatusValidation = "FF terminal pair sub status: " + subStatus;
                                Log(terminalSubstatusValidation, null);
                                break;

                            // Measures the HART Comm pair: network type and SEG_B voltage in loop
                            // mode, then, for some hardware selections, a stepwise check of how
                            // much current an external loop would drive through each internal
                            // resistor.
                            case IHrdwCfg.ETermPairIdentifier.HART_COMM_TERM:
                                Log("HrdwCfg(): Selected HART Comm terminal pairs", null);
                                // Separate counter for this pair; a fresh one is created again for
                                // the broadcast probe further down.
                                BlockingCount blockingCountComTerm = new BlockingCount();
                                IHrdwCfg.ISetMode setModeComTerm = new SetMode(IHrdwCfg.EHrdwSel.NONE, IHrdwCfg.EMode.LOOP_452OHMS, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                blockingCountComTerm.Increment();
                                status = setModeComTerm.Send(blockingCountComTerm.ConfirmationReceived);
                                if (status != EStatus.OK)
                                    return status;
                                Diagnostics.DetectNetwork detectNetworkForHartTerm = new Diagnostics.DetectNetwork();
                                blockingCountComTerm.Increment();
                                status = detectNetworkForHartTerm.Send(blockingCountComTerm.ConfirmationReceived);
                                if (status != EStatus.OK)
                                    return status;
                                // Waits for the mode change and network detection before the SEG_B
                                // voltage is read through CheckForVoltageDecay.
                                status = blockingCountComTerm.BlockExecutionAndGetStatus(MaxTimeoutTransmiterForValidAnalogOutputForInternalPowerSupply);
                                if (status != EStatus.OK)
                                    return status;
                                IDiagnostics.IDcVoltage dcVoltageHartA = new Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.SEG_B);
                                status = CheckForVoltageDecay(ref dcVoltageHartA);
                                if (status != EStatus.OK)
                                    return status;
                                Single hartMeasVolt = dcVoltageHartA.m_Voltage;
                                IDiagnostics.ENetworkType hartNetworkType = detectNetworkForHartTerm.m_Network;
                                // Starts with no flags set so that every flag below can be ORed
                                // in, including on the no-voltage path.
                                IHrdwCfg.EConfigSubStatus subStatusHart = default(IHrdwCfg.EConfigSubStatus);
                                //Check for volatge across HART Terminal
                                if (!IsZero(hartMeasVolt))
                                {
                                    subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_VOLTS_ACROSS_HART;
                                    Log("HrdwCfg(): Detected voltage across HART terminals", null);
                                    if (Math.Abs(hartMeasVolt) < FF_VOLT_MIN)
                                    {
                                        subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_LOW_VOLTS_HART;
                                        Log("HrdwCfg(): Detected low voltage across HART terminals", null);
                                    }
                                    if (hartMeasVolt < 0)
                                    {
                                        subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_REV_POLARITY_HART;
                                        Log("HrdwCfg(): Detected voltage polarity reversed across HART terminals", null);
                                    }

                                    // Passes only when _mHrdwSel has no bits outside
                                    // _HrdwSelFor167Ohms and at least one bit inside it. With
                                    // _HrdwSelFor167Ohms = A|B, a selection of B passes, while B|C
                                    // fails because C lies outside the mask and NONE fails because
                                    // no bit lies inside.
                                    if ((~(_HrdwSelFor167Ohms) & _mHrdwSel) == 0 // excluding the bit for 167 ohms.
                                    && ((_mHrdwSel & _HrdwSelFor167Ohms)) != 0)
                                    {
                                        // Collects the outcome of the resistor ladder as a single
                                        // flag; each later stage overwrites it, so it ends up
                                        // holding the furthest stage that stayed within the
                                        // current limit.
                                        IHrdwCfg.EConfigSubStatus hrdwConfigSubStatusFor167Ohms = default(IHrdwCfg.EConfigSubStatus);
                                        // One voltage object is reused by every resistor stage;
                                        // its m_Voltage is read right after each
                                        // WaitForDeviceVoltageDrop call, so each computed current
                                        // uses that stage's reading.
                                        IDiagnostics.IDcVoltage dcVoltageHartForExternalLoop = new Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.SEG_B);
                                        // Estimates the loop current from the voltage already
                                        // measured, divided by HART_EXT_RESISTOR and scaled by
                                        // SCALING_VALUE. If it is over
                                        // MaximumCurrentForInternalLoopResistor, no internal
                                        // resistor is switched in at all and only the exceed flag
                                        // is reported.
                                        Single current_mA = (hartMeasVolt / HART_EXT_RESISTOR) * SCALING_VALUE;
                                        if (Math.Abs(current_mA) > MaximumCurrentForInternalLoopResistor)
                                        {
                                            hrdwConfigSubStatusFor167Ohms = IHrdwCfg.EConfigSubStatus.CFG_EXCEED_VOLT_LIMIT_HART;
                                        }
                                        else
                                        {
                                            // Starts true so that hardware without 1K support goes
                                            // straight to the 2K stage; the 1K stage clears it
                                            // when the 1K result already settles the outcome.
                                            Boolean checkTwoKResistor = true;
                                            if (Is1KOhmLoopResistorSupported)
                                            {
                                                //For 2135, there is a need to go for 1K ohm resistor to check for 24V drop.
                                                //Legacy logic is followed here in C#. 
                                                //If there is a 1k resistor supported on hart comm terminal, follow the procedure of checking 1K resistance and respective voltage.
                                                //Check for 1K loop resistor
                                                IHrdwCfg.ISetMode setModeForInternalLoopWithOneKRes = new SetMode(IHrdwCfg.EHrdwSel.ONE_K_RESIST, IHrdwCfg.EMode.LOOP_452OHMS, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                                // The resistor stages use synchronous Send calls
                                                // with no BlockingCount, so each step finishes
                                                // before the voltage drop is awaited.
                                                status = setModeForInternalLoopWithOneKRes.Send();
                                                if (status != EStatus.OK)
                                                    return status;
                                                // Waits for the voltage to settle against
                                                // MIN_HART_OUT after the resistor change; a non-OK
                                                // result aborts the scan with the 1K resistor still
                                                // selected.
                                                status = WaitForDeviceVoltageDrop(ref dcVoltageHartForExternalLoop, MIN_HART_OUT);
                                                if (status != EStatus.OK)
                                                    return status;
                                                //To calculate in mA
                                                current_mA = (dcVoltageHartForExternalLoop.m_Voltage / HART_1K_ONE_RESIST) * SCALING_VALUE;
                                                // Over the limit with 1K switched in: the exceed
                                                // flag is recorded and the 2K stage is skipped.
                                                if (Math.Abs(current_mA) > MaximumCurrentForInternalLoopResistor)
                                                {
                                                    hrdwConfigSubStatusFor167Ohms = IHrdwCfg.EConfigSubStatus.CFG_EXCEED_VOLT_LIMIT_HART;
                                                    checkTwoKResistor = false;
                                                }
                                                else
                                                {
                                                    ////Begin internal loop with 1K
                                                    hrdwConfigSubStatusFor167Ohms = IHrdwCfg.EConfigSubStatus.CFG_INT_HART_ON_WITH_1K;
                                                    // The ladder continues only when the 1K current is
                                                    // at most 24 and HART_465OHMS is among the selected
                                                    // bits; the hardware is then set INACTIVE before the
                                                    // next resistor is selected.
                                                    if (Math.Abs(current_mA) <= 24f
                                                        && (_mHrdwSel & IHrdwCfg.EHrdwSel.HART_465OHMS) == IHrdwCfg.EHrdwSel.HART_465OHMS)
                                                    {
                                                        IHrdwCfg.ISetMode setModeNoInternalLoadIfLowV = new SetMode(IHrdwCfg.EHrdwSel.NONE, IHrdwCfg.EMode.INACTIVE, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                                        status = setModeNoInternalLoadIfLowV.Send();
                                                        if (status != EStatus.OK)
                                                            return status;
                                                    }
                                                    else
                                                    {
                                                        // Otherwise the result stays at
                                                        // CFG_INT_HART_ON_WITH_1K and the remaining stages
                                                        // are skipped.
                                                        checkTwoKResistor = false;
                                                    }
                                                }
                                            }

                                            // Reached either without 1K support, or after a 1K
                                            // stage that stayed within limits and was switched off
                                            // to continue.
                                            if (checkTwoKResistor)
                                            {
                                                IHrdwCfg.ISetMode setModeForInternalLoopWithTwoKRes = new SetMode(IHrdwCfg.EHrdwSel.TWO_K_RESIST, IHrdwCfg.EMode.LOOP_452OHMS, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                                status = setModeForInternalLoopWithTwoKRes.Send();
                                                if (status != EStatus.OK)
                                                    return status;
                                                //Check for resistance through 2k
                                                status = WaitForDeviceVoltageDrop(ref dcVoltageHartForExternalLoop, MIN_HART_OUT);
                                                if (status != EStatus.OK)
                                                    return status;
                                                // The 2K stage current is the reading divided by 500
                                                // and scaled by SCALING_VALUE; a 5 V reading gives
                                                // 0.01 before scaling.
                                                Single current_mA2k = dcVoltageHartForExternalLoop.m_Voltage / 500f * SCALING_VALUE;
                                                if (Math.Abs(current_mA2k) > MaximumCurrentForInternalLoopResistor)
                                                {
                                                    hrdwConfigSubStatusFor167Ohms = IHrdwCfg.EConfigSubStatus.CFG_EXCEED_VOLT_LIMIT_HART;
                                                }
                                                else
                                                {
                                                    ////Begin internal loop with 2K
                                                    hrdwConfigSubStatusFor167Ohms = IHrdwCfg.EConfigSubStatus.CFG_INT_HART_ON_WITH_2K;
                                                    // Same rule as the 1K stage: go further only for a
                                                    // current of at most 24 with HART_465OHMS selected,
                                                    // switching to INACTIVE before selecting the next
                                                    // resistor.
                                                    if (Math.Abs(current_mA2k) <= 24f
                                                        && (_mHrdwSel & IHrdwCfg.EHrdwSel.HART_465OHMS) == IHrdwCfg.EHrdwSel.HART_465OHMS)
                                                    {
                                                        IHrdwCfg.ISetMode setModeNoInternalLoad = new SetMode(IHrdwCfg.EHrdwSel.NONE, IHrdwCfg.EMode.INACTIVE, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                                        status = setModeNoInternalLoad.Send();
                                                        if (status != EStatus.OK)
                                                            return status;
                                                        //Check for 452Ohms
                                                        IHrdwCfg.ISetMode setModeForInternalLoopWith452Ohms = new SetMode(IHrdwCfg.EHrdwSel.HART_465OHMS, IHrdwCfg.EMode.LOOP_452OHMS, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                                        status = setModeForInternalLoopWith452Ohms.Send();
                                                        if (status != EStatus.OK)
                                                            return status;
                                                        status = WaitForDeviceVoltageDrop(ref dcVoltageHartForExternalLoop, MIN_HART_OUT);
                                                        if (status != EStatus.OK)
                                                            return status;
                                                        // The HART_465OHMS stage current divides the reading
                                                        // by 250 before scaling. If the result is over the
                                                        // limit, the flag stays CFG_INT_HART_ON_WITH_2K from
                                                        // the previous stage instead of becoming the exceed
                                                        // flag.
                                                        Single current_mA452 = (dcVoltageHartForExternalLoop.m_Voltage / 250f) * SCALING_VALUE;
                                                        if (Math.Abs(current_mA452) <= MaximumCurrentForInternalLoopResistor)
                                                        {
                                                            hrdwConfigSubStatusFor167Ohms = IHrdwCfg.EConfigSubStatus.CFG_INT_HART_ON_WITH_452;
                                                            // The last stage needs every bit of
                                                            // _HrdwSelFor167Ohms selected, a stricter test than
                                                            // the outer check, which accepted any subset.
                                                            if (Math.Abs(current_mA452) <= 24f
                                                                && (_mHrdwSel & _HrdwSelFor167Ohms) == _HrdwSelFor167Ohms)
                                                            {
                                                                //Check for 167Ohms
                                                                IHrdwCfg.ISetMode setModeForInternalLoopWith167Ohms = new SetMode((IHrdwCfg.EHrdwSel.NONE), IHrdwCfg.EMode.INACTIVE, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                                                // As in the earlier stages, the hardware is set
                                                                // INACTIVE first and only then switched to the new
                                                                // resistor selection in loop mode.
                                                                status = setModeForInternalLoopWith167Ohms.Send();
                                                                if (status != EStatus.OK)
                                                                    return status;
                                                                setModeForInternalLoopWith167Ohms = new SetMode(_HrdwSelFor167Ohms, IHrdwCfg.EMode.LOOP_452OHMS, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                                                status = setModeForInternalLoopWith167Ohms.Send();
                                                                if (status != EStatus.OK)
                                                                    return status;
                                                                status = WaitForDeviceVoltageDrop(ref dcVoltageHartForExternalLoop, MIN_HART_OUT);
                                                                if (status != EStatus.OK)
                                                                    return status;
                                                                // The current is calculated against HART_167_RESIST;
                                                                // only a result within the limit replaces the
                                                                // HART_465OHMS outcome with
                                                                // _HrdwConfigSubStatusFor167Ohms.
                                                                Single current_mA167 = dcVoltageHartForExternalLoop.m_Voltage / (HART_167_RESIST) * SCALING_VALUE;
                                                                if (Math.Abs(current_mA167) <= MaximumCurrentForInternalLoopResistor)
                                                                {
                                                                    hrdwConfigSubStatusFor167Ohms = _HrdwConfigSubStatusFor167Ohms;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Restores loop mode with no resistor selection after the
                                        // ladder, on every path that did not return early,
                                        // including when the very first estimate already exceeded
                                        // the limit.
                                        IHrdwCfg.ISetMode setModeForSelExtLoopExit = new SetMode(IHrdwCfg.EHrdwSel.NONE, IHrdwCfg.EMode.LOOP_452OHMS, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                        status = setModeForSelExtLoopExit.Send();
                                        if (status != EStatus.OK)
                                            return status;
                                        //Finding out the correct Sub status for HART
                                        if (IsSubStatusSet(hrdwConfigSubStatusFor167Ohms, IHrdwCfg.EConfigSubStatus.CFG_EXCEED_VOLT_LIMIT_HART))
                                        {
                                            // The exceed flag takes precedence; none of the
                                            // internal-loop flags are reported together with it.
                                            subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_EXCEED_VOLT_LIMIT_HART;
                                            Log("HrdwCfg(): Detected external HART loop voltage exceeded for internal resistors", null);
                                        }
                                        else
                                        {
                                            // Only the 1K, 2K and HART_465OHMS flags are copied
                                            // from the ladder result into the pair's sub status.
                                            if (IsSubStatusSet(hrdwConfigSubStatusFor167Ohms, IHrdwCfg.EConfigSubStatus.CFG_INT_HART_ON_WITH_1K))
                                                subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_INT_HART_ON_WITH_1K;
                                            if (IsSubStatusSet(hrdwConfigSubStatusFor167Ohms, IHrdwCfg.EConfigSubStatus.CFG_INT_HART_ON_WITH_2K))
                                                subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_INT_HART_ON_WITH_2K;
                                            if (IsSubStatusSet(hrdwConfigSubStatusFor167Ohms, IHrdwCfg.EConfigSubStatus.CFG_INT_HART_ON_WITH_452))
                                                subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_INT_HART_ON_WITH_452;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without voltage on SEG_B the resistor ladder is skipped
                                    // entirely, and only this flag plus the network flag are
                                    // reported.
                                    subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_NO_VOLTS_ACROSS_HART;
                                    Log("HrdwCfg(): No voltage across HART terminals", null);
                                }

                                //Check for which network protocol exists. On Hart Terminal, This will showup for FF when Jumper is applied for FF.
                                if (hartNetworkType == IDiagnostics.ENetworkType.HART)
                                {
                                    subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_HART_PHY_DETECTED;
                                    Log("HrdwCfg(): HART network detected", null);
                                }
                                else
                                {
                                    // Any network type other than HART, including FF, gives
                                    // CFG_NO_PHY_DETECTED at this point; the broadcast probe below
                                    // can replace it with the FF flag.
                                    subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_NO_PHY_DETECTED;
                                    Log("HrdwCfg(): no network detected", null);
                                }

                                //broadcasting on the loop.
                                if (Math.Abs(hartMeasVolt) > FF_VOLT_MIN && IsSubStatusSet(subStatusHart, IHrdwCfg.EConfigSubStatus.CFG_NO_PHY_DETECTED))
                                {
                                    // A fresh counter is needed because the previous one has
                                    // already been waited on; this probe runs only when the
                                    // voltage exceeds FF_VOLT_MIN and no network was recognised.
                                    blockingCountComTerm = new BlockingCount();
                                    // Reuses the initial SetMode object with only its mode
                                    // changed, so the other settings match the ones sent at the
                                    // start of this pair.
                                    setModeComTerm.m_Mode = IHrdwCfg.EMode.SEND_BROADCAST;
                                    blockingCountComTerm.Increment();
                                    status = setModeComTerm.Send(blockingCountComTerm.ConfirmationReceived);
                                    if (status != EStatus.OK)
                                        return status;
                                    IDiagnostics.IDetectFfOnHart detectFFOnHart = new Diagnostics.DetectFfOnHart();
                                    blockingCountComTerm.Increment();
                                    status = detectFFOnHart.Send(blockingCountComTerm.ConfirmationReceived);
                                    if (status != EStatus.OK)
                                        return status;
                                    // Both the broadcast mode change and the FF detection must be
                                    // confirmed before m_ffDetected is read.
                                    status = blockingCountComTerm.BlockExecutionAndGetStatus(MaxTimeoutTransmiterForValidAnalogOutputForInternalPowerSupply);
                                    if (status != EStatus.OK)
                                        return status;
                                    // On success the no-network flag is cleared before the FF flag
                                    // is added, so the two are never reported together.
                                    if (detectFFOnHart.m_ffDetected)
                                    {
                                        ClearSubStatus(ref subStatusHart, IHrdwCfg.EConfigSubStatus.CFG_NO_PHY_DETECTED);
                                        subStatusHart |= IHrdwCfg.EConfigSubStatus.CFG_FF_PHY_DETECTED;
                                        Log("HrdwCfg(): FF network detected on HART terminals", null);
                                    }
                                }
                                // The error status is raised for voltage or a HART network; an FF
                                // network found by the probe implies voltage above FF_VOLT_MIN, so
                                // the voltage flag already covers that case.
                                if (IsSubStatusSet(subStatusHart, IHrdwCfg.EConfigSubStatus.CFG_VOLTS_ACROSS_HART)
                                    || IsSubStatusSet(subStatusHart, IHrdwCfg.EConfigSubStatus.CFG_HART_PHY_DETECTED))
                                {
                                    m_listTerminalStatus[1].status = IHrdwCfg.EConfigStatus.CFG_TERM_ERR;
                                }
                                m_listTerminalStatus[1].subStatus = subStatusHart;
                                string terminalSubstatusHartValidation = "HART Comm" + " terminal pair sub status: " + subStatusHart;
                                Log(terminalSubstatusHartValidation, null);
                                break;

                            // Runs only with _mCdb2Present. Measures SEG_A and SEG_B together with
                            // the network type and uses them to decide whether the external SEG_T
                            // voltage should be measured at all.
                            case IHrdwCfg.ETermPairIdentifier.HART_COMM_POWER_TERM:
                                Log("HrdwCfg(): Selected HART Comm and Power terminal pairs", null);
                                // Four requests (mode change, network detection, and two voltages)
                                // share this counter and are awaited together.
                                BlockingCount blockingCountComPowTerm = new BlockingCount();
                                IHrdwCfg.ISetMode setModeComPowerTerm = new SetMode(IHrdwCfg.EHrdwSel.NONE, IHrdwCfg.EMode.LOOP_452OHMS, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                blockingCountComPowTerm.Increment();
                                status = setModeComPowerTerm.Send(blockingCountComPowTerm.ConfirmationReceived);
                                if (status != EStatus.OK)
                                    return status;
                                Diagnostics.DetectNetwork detectNetworkForPowerTerm = new Diagnostics.DetectNetwork();
                                blockingCountComPowTerm.Increment();
                                status = detectNetworkForPowerTerm.Send(blockingCountComPowTerm.ConfirmationReceived);
                                if (status != EStatus.OK)
                                    return status;
                                IDiagnostics.IDcVoltage segAVolt_hartPowerterm = new Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.SEG_A);
                                blockingCountComPowTerm.Increment();
                                status = segAVolt_hartPowerterm.Send(blockingCountComPowTerm.ConfirmationReceived);
                                if (status != EStatus.OK)
                                    return status;
                                IDiagnostics.IDcVoltage hartMeasVolt_hartPowerterm = new Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.SEG_B);
                                blockingCountComPowTerm.Increment();
                                status = hartMeasVolt_hartPowerterm.Send(blockingCountComPowTerm.ConfirmationReceived);
                                if (status != EStatus.OK)
                                    return status;
                                // After this wait, the SEG_A and SEG_B readings and the network
                                // type are read directly from their request objects.
                                status = blockingCountComPowTerm.BlockExecutionAndGetStatus(MaxTimeoutTransmiterForValidAnalogOutputForInternalPowerSupply);
                                if (status != EStatus.OK)
                                    return status;
                                // SEG_T is measured only when SEG_A is nonzero under a 0.5
                                // tolerance and either SEG_A is at least 2, or SEG_B is below 0.1
                                // and smaller in magnitude than SEG_A. For example SEG_A = 1.5
                                // with SEG_B = 0.05 verifies, SEG_A = 1.5 with SEG_B = 0.3 does
                                // not, and a negative SEG_A such as -3 never verifies because no
                                // magnitude is below it.
                                Boolean verifyHartVoltage = false;
                                Single segAMeasVolt_hartPowerterm = segAVolt_hartPowerterm.m_Voltage;
                                Single hartMeasVoltValue_hartPowerterm = hartMeasVolt_hartPowerterm.m_Voltage;
                                if (!IsZero(segAMeasVolt_hartPowerterm, 0.5f))
                                {
                                    if (segAMeasVolt_hartPowerterm < 2f)
                                    {
                                        if (hartMeasVoltValue_hartPowerterm < 0.1 && Math.Abs(hartMeasVoltValue_hartPowerterm) < segAMeasVolt_hartPowerterm)
                                            verifyHartVoltage = true;
                                    }
                                    else
                                        verifyHartVoltage = true;
                                }
                                // When the voltage is not verified, no measurement is sent, and
                                // m_Voltage is forced to 0 so the checks below work on 0 rather
                                // than on an unmeasured value.
                                IDiagnostics.IDcVoltage extVoltage_hartPowerterm = new Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.SEG_T);
                                if (verifyHartVoltage)
                                {
                                    status = CheckForVoltageDecay(ref extVoltage_hartPowerterm);
                                    if (status != EStatus.OK)
                                        return status;
                                }
                                else
                                {
                                    extVoltage_hartPowerterm.m_Voltage = 0;
                                }
                                Single externalVoltage = extVoltage_hartPowerterm.m_Voltage;
                                IDiagnostics.ENetworkType networkType_hartPowerterm = detectNetworkForPowerTerm.m_Network;
                                IHrdwCfg.EConfigSubStatus subStatus_hartPowerterm;
                                // Flag rules match the HART Comm pair, applied to the SEG_T
                                // voltage; plain assignment starts the sub status fresh for this
                                // pair.
                                if (!IsZero(externalVoltage))
                                {
                                    subStatus_hartPowerterm = IHrdwCfg.EConfigSubStatus.CFG_VOLTS_ACROSS_HART;
                                    Log("HrdwCfg(): Detected voltage across HART Power terminals", null);
                                    if (Math.Abs(externalVoltage) < FF_VOLT_MIN)
                                    {
                                        subStatus_hartPowerterm |= IHrdwCfg.EConfigSubStatus.CFG_LOW_VOLTS_HART;
                                        Log("HrdwCfg(): Detected low voltage across HART Power terminals", null);
                                    }
                                    if (externalVoltage < 0)
                                    {
                                        subStatus_hartPowerterm |= IHrdwCfg.EConfigSubStatus.CFG_REV_POLARITY_HART;
                                        Log("HrdwCfg(): Detected voltage polarity reversed across HART Power terminals", null);
                                    }
                                }
                                else
                                {
                                    subStatus_hartPowerterm = IHrdwCfg.EConfigSubStatus.CFG_NO_VOLTS_ACROSS_HART;
                                    Log("HrdwCfg(): No Voltage detected across HART terminals", null);
                                }
                                // No FF probe is made here, so anything other than a HART network
                                // yields CFG_NO_PHY_DETECTED.
                                if (networkType_hartPowerterm == IDiagnostics.ENetworkType.HART)
                                {
                                    subStatus_hartPowerterm |= IHrdwCfg.EConfigSubStatus.CFG_HART_PHY_DETECTED;
                                    Log("HrdwCfg(): HART network detected", null);
                                }
                                else
                                {
                                    subStatus_hartPowerterm |= IHrdwCfg.EConfigSubStatus.CFG_NO_PHY_DETECTED;
                                    Log("HrdwCfg(): no network detected", null);
                                }
                                // The error status is raised for voltage or a HART network on the
                                // Comm and Power pair.
                                if (IsSubStatusSet(subStatus_hartPowerterm, IHrdwCfg.EConfigSubStatus.CFG_VOLTS_ACROSS_HART)
                                    || IsSubStatusSet(subStatus_hartPowerterm, IHrdwCfg.EConfigSubStatus.CFG_HART_PHY_DETECTED))
                                {
                                    m_listTerminalStatus[2].status = IHrdwCfg.EConfigStatus.CFG_TERM_ERR;
                                }
                                m_listTerminalStatus[2].subStatus = subStatus_hartPowerterm;
                                string terminalSubstatusHartPowerTermValidation = "HART Comm and Power terminal pair sub status: " + subStatus_hartPowerterm;
                                Log(terminalSubstatusHartPowerTermValidation, null);
                                break;

                            // Runs only with _mCdb2Present; it uses synchronous sends with no
                            // BlockingCount, so each call finishes before the next begins.
                            case IHrdwCfg.ETermPairIdentifier.AMMETER_TERM:
                                Log("HrdwCfg(): Selected Ammeter terminal pairs", null);
                                // Loop mode with no hardware selection is set before the external
                                // current is read.
                                IHrdwCfg.ISetMode setModeExtTerminal = new SetMode(IHrdwCfg.EHrdwSel.NONE, IHrdwCfg.EMode.LOOP_452OHMS, EMABVAL_VOLT_MIN, EMABVAL_VOLT_MAX, 0, -1);
                                status = setModeExtTerminal.Send();
                                if (status != EStatus.OK)
                                    return status;
                                // The external current measurement point is read synchronously;
                                // m_Current is used straight after the Send returns.
                                IDiagnostics.ICurrent currentExtMeasure = new Diagnostics.Current(IDiagnostics.ECurrentMeasPt.EXT, true);
                                status = currentExtMeasure.Send();
                                if (status != EStatus.OK)
                                    return status;
                                Single extCurrentMeasure = currentExtMeasure.m_Current;
                                IHrdwCfg.EConfigSubStatus substatusAmmeter;
                                // A tolerance of 2 is passed to IsZero, so small readings that it
                                // treats as zero under that tolerance count as no current.
                                if (!IsZero(extCurrentMeasure, 2f))
                                {
                                    substatusAmmeter = IHrdwCfg.EConfigSubStatus.CFG_CURRENT_IN_AMP;
                                    Log("HrdwCfg(): Current Detected in Ammeter", null);
                                    // The exceed flag is added on top of CFG_CURRENT_IN_AMP only
                                    // when the magnitude goes above
                                    // MaxAllowedExternalAmmeterCurrent.
                                    if (Math.Abs(extCurrentMeasure) > MaxAllowedExternalAmmeterCurrent)
                                    {
                                        substatusAmmeter |= IHrdwCfg.EConfigSubStatus.CFG_AMPS_EXCEED_10AMP;
                                        Log("HrdwCfg(): Ammeter current is exceeded", null);
                                    }
                                }
                                else
                                {
                                    substatusAmmeter = IHrdwCfg.EConfigSubStatus.CFG_NO_CURRENT_IN_AMP;
                                    Log("HrdwCfg(): No Current detected in Ammeter", null);
                                }
                                // For the ammeter only detected current raises the error; the
                                // exceed flag always comes with the current flag, so it is covered
                                // by the same test.
                                if (IsSubStatusSet(substatusAmmeter, IHrdwCfg.EConfigSubStatus.CFG_CURRENT_IN_AMP))
                                {
                                    m_listTerminalStatus[3].status = IHrdwCfg.EConfigStatus.CFG_TERM_ERR;
                                }
                                m_listTerminalStatus[3].subStatus = substatusAmmeter;
                                string terminalSubstatusAmmeterValidation = "Ammeter" + " terminal pair sub status: " + substatusAmmeter;
                                Log(terminalSubstatusAmmeterValidation, null);
                                break;
                        }
                    }
                    // Reached only after every probed pair has succeeded, so this returns OK.
                    return status;
                }
            }
        }
    }
}
