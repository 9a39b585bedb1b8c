/*
 * Registers a factory lambda for each diagnostics and calibration signal, so that EvFactory can
 * turn a signal identifier plus h into the matching event object. The registrations sit in the
 * type's static constructor. C# runs that constructor once per application domain, before the
 * first CdbHrdwScClient instance is created or any static member is used, so every mapping exists
 * before the client can handle a message. The Sig alias shortens the EDiagsSignals enum nested in
 * EvCdbTrans.
 */
using Velledex.CdbServices.CdbHrdwInterfaces;
using Sig = Velledex.CdbServices.CdbHrdwInterfaces.EvCdbTrans.EDiagsSignals;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public partial class CdbHrdwScClient
    {
        /// <summary>
        /// Makes EvFactory build this assembly's confirmation and indication classes for their
        /// signals, before the first message of the link is parsed.
        /// </summary>
        static CdbHrdwScClient()
        {
            // Each lambda only defers the constructor call: no event object is built here, only
            // when EvFactory later invokes the lambda for that signal.
            EvFactory.Register(Sig.Q_SIG_DIAGS_TEMP_CNF, h => new CEvCdbTempCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_TEMP_WITH_MEAS_PT_CNF, h => new CEvCdbTempWithMeasPtCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_DETECT_NETWORK_CNF, h => new CEvCdbDetectNetworkCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_DETECT_FF_CNF, h => new CEvCdbDetectFfOnHartCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_ENABLE_HART_SHOUT_DEAF_CNF, h => new CEvCdbEnableHartShoutDeafCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_SET_ICR_REG_CNF, h => new CEvCdbSetIcrCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_SET_POT_CNF, h => new CEvCdbSetPotCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_SOFTWARE_REVISION_CNF, h => new CEvCdbSoftwareRevisionCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_FF_LOOPBACK_TEST_CNF, h => new CEvCdbFfLoopbackTestCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_START_ADC_CAPTURE_CNF, h => new CEvCdbStartAdcCaptureCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_STOP_ADC_CAPTURE_CNF, h => new CEvCdbStopAdcCaptureCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_START_DAC_OUTPUT_CNF, h => new CEvCdbStartDacOutputCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_STOP_DAC_OUTPUT_CNF, h => new CEvCdbStopDacOutputCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_START_FB_ANALYZER_CNF, h => new CEvCdbStartFbAnalyzerCnf(h));
            EvFactory.Register(Sig.Q_SIG_DIAGS_STOP_FB_ANALYZER_CNF, h => new CEvCdbStopFbAnalyzerCnf(h));
            // The calibration configuration download and upload are each registered as three steps
            // (init, segment, terminate), followed by revert and restart.
            EvFactory.Register(Sig.Q_SIG_CAL_CFG_INIT_DWNLD_CNF, h => new CEvCdbCalCfgInitDwnldCnf(h));
            EvFactory.Register(Sig.Q_SIG_CAL_CFG_DWNLD_SEG_CNF, h => new CEvCdbCalCfgDwnldSegCnf(h));
            EvFactory.Register(Sig.Q_SIG_CAL_CFG_TERM_DWNLD_CNF, h => new CEvCdbCalCfgTermDwnldCnf(h));
            EvFactory.Register(Sig.Q_SIG_CAL_CFG_INIT_UPLD_CNF, h => new CEvCdbCalCfgInitUpldCnf(h));
            EvFactory.Register(Sig.Q_SIG_CAL_CFG_UPLD_SEG_CNF, h => new CEvCdbCalCfgUpldSegCnf(h));
            EvFactory.Register(Sig.Q_SIG_CAL_CFG_TERM_UPLD_CNF, h => new CEvCdbCalCfgTermUpldCnf(h));
            EvFactory.Register(Sig.Q_SIG_CAL_CFG_REVERT_CNF, h => new CEvCdbCalCfgRevertCnf(h));
            EvFactory.Register(Sig.Q_SIG_CAL_RESTART_CNF, h => new CEvCdbCalRestartCnf(h));
            // The one signal here whose identifier and class end in Ind rather than Cnf; it is
            // registered the same way as the others.
            EvFactory.Register(Sig.Q_SIG_DIAGS_CDB_STATUS_IND, h => new CEvCdbCdbStatusInd(h));
        }
    }
}
