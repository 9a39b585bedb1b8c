/*
 * Turns callbacks from the serial link into calls on CdbApiManager objects and forwards API calls
 * back to the base ScClient. An unsolicited status indication goes to the one
 * HardwareStatusIndication instance. A positive or negative response is matched to the request
 * object waiting for it: its unique ID is looked up in CdbApiManager.m_IdAcknList, the weak
 * reference there is checked, and the event signal picks the concrete event and request class.
 * Link up and link down are logged, passed to the base class and then raised as public events.
 * Create, Dispose, OpenSerialComm, CloseSerialComm and XmitReq forward to the static ScClientBc_
 * methods, and Create also registers this instance for callbacks.
 */
using System;
using System.Diagnostics;

using CdbSI = Velledex.CdbServices.CdbHrdwInterfaces;
using SciSI = Velledex.CdbServices.SerialCommInterfaces;

using HrdwCfgHwStatusIndObj = Velledex.CdbServices.CdbHrdwImplementation.CdbApiManager.Hardwarestatus.HardwareStatusIndication;

using static Velledex.CdbServices.CdbHrdwInterfaces.EvCdbTrans.EDiagsSignals;


namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public partial class CdbHrdwScClient : SerialCommImplementation.ScClient, SciSI.IScClient
    {
        #region Interface event handlers
        /// <summary>
        /// Handles unsolicited messages. Only a parsed status indication is accepted; anything that
        /// fails to parse or has another signal is logged at Debug level and dropped.
        /// </summary>
        protected sealed override void MsgRcvInd(IntPtr pData, IntPtr pUserId, ushort dataLen)
        {
            // The factory builds a typed event from dataLen raw bytes at pData; a null result
            // means the bytes could not be turned into an event.
            CdbSI.EvCdbTrans evMsg = CdbSI.EvFactory.GetEvent(pData, dataLen);
            if (evMsg == null || evMsg.m_EventSig != Q_SIG_DIAGS_CDB_STATUS_IND)
            {
                CdbApiManager.Log("MsgRcvInd: Unable to parse received serial message Indication and can't covert it into event ", null, TraceEventType.Information, CdbSI.EVerbosity.Debug);
                return;
            }

            // The cast matches the type to the signal tested just above.
            CEvCdbCdbStatusInd rcvMsg = (CEvCdbCdbStatusInd)evMsg;
            // No request ID is involved here, so the indication goes to the shared instance
            // returned by InvokeSingleInstance rather than to a waiting request object.
            HrdwCfgHwStatusIndObj hwStatus = HrdwCfgHwStatusIndObj.InvokeSingleInstance;
            hwStatus.IndicationReceived(rcvMsg);
        }

        /// <summary>
        /// Handles a rejected request. uniqueId is the ID the request put in its message handle
        /// from m_RequestId when it was sent, and status is passed on cast to EStatus.
        /// </summary>
        protected sealed override void MsgRspNeg(byte uniqueId, ulong status)
        {
            // get weak reference associated with the unique ID, can throw an exception
            WeakReference confirmObj;
            confirmObj = CdbApiManager.m_IdAcknList[uniqueId].reference; // WeakReference object in the unique ID table
            // A null entry means no request object is registered under this ID, so there is nobody
            // to notify.
            if (confirmObj == null)
            {
                string msg = "MsgRspNeg: Unable to find weak reference associated with Unique ID: " + uniqueId.ToString();
                CdbApiManager.Log(msg, null, TraceEventType.Information, CdbSI.EVerbosity.Debug);
                return;
            }

            // Validate the weak reference
            if (!confirmObj.IsAlive)
            {
                // The request object has been garbage collected, so no one is waiting for this
                // response and it is only logged.
                string msg = "MsgRspNeg: Weak reference is not alive for Unique ID: " + uniqueId.ToString();
                msg += "\nConfirmation already sent";
                CdbApiManager.Log(msg, null, TraceEventType.Information, CdbSI.EVerbosity.Debug);
                return;
            }

            // convert the target to ConfirmObj object and call the function if it returns true
            CdbApiManager.SyncConfirmation cfmObj = CdbApiManager.m_IdAcknList[uniqueId].reference.Target as CdbApiManager.SyncConfirmation;
            // The target is read again from the table. If it is gone or is not a SyncConfirmation,
            // the as cast gives null and the negative response is ignored.
            if (cfmObj != null)
                cfmObj.ConfirmNegativeReceived((CdbSI.EStatus)status, uniqueId);
        }

        /// <summary>
        /// Handles a successful response. The message is parsed, its signal is logged, the waiting
        /// request is found through the unique ID in the parsed handle, and the switch below hands
        /// the typed confirmation to that request.
        /// </summary>
        protected sealed override void MsgRspPos(IntPtr pData, IntPtr pUserId, ushort dataLen)
        {
            CdbSI.EvCdbTrans evMsg = CdbSI.EvFactory.GetEvent(pData, dataLen);
            if (evMsg == null)
            {
                CdbApiManager.Log("MsgRspPos: Unable to parse received serial message Indication and can't covert it into event ", null, TraceEventType.Information, CdbSI.EVerbosity.Debug);
                return;
            }
            string logMsg = "Received Confirmation Event: " + evMsg.m_EventSig.ToString();
            CdbApiManager.Log(logMsg, null, TraceEventType.Information, CdbSI.EVerbosity.Debug);

            // get weak reference associated with the unique ID
            WeakReference confirmObj;
            // Here the ID comes from the parsed message handle, not from a parameter as in
            // MsgRspNeg. The Send methods fill that handle from m_RequestId.
            confirmObj = CdbApiManager.m_IdAcknList[evMsg.m_Handle.m_UniqueId].reference; // WeakReference object in the unique ID table
            if (confirmObj == null)
            {
                string msg = "MsgRspPos: Unable to find weak reference associated with Unique ID: " + evMsg.m_Handle.m_UniqueId.ToString();
                CdbApiManager.Log(msg, null, TraceEventType.Information, CdbSI.EVerbosity.Debug);
                return;
            }

            // Validate the weak reference
            if (!confirmObj.IsAlive)
            {
                string msg = "MsgRspPos: Weak reference is not alive for Unique ID: " + evMsg.m_Handle.m_UniqueId.ToString();
                msg += "\nConfirmation already sent";
                CdbApiManager.Log(msg, null, TraceEventType.Information, CdbSI.EVerbosity.Debug);
                return;
            }

            // The signal picks both the event type to cast to and the request class to notify. For
            // example, SET_POT_CNF uses the generic CEvCdbCnf and the base SyncConfirmation, while
            // DC_VOLTAGE_CNF uses CEvCdbDcVoltageCnf and Diagnostics.DcVoltage. A signal with no
            // case here is ignored.
            switch (evMsg.m_EventSig)
            {
                // These confirmations carry only a generic CEvCdbCnf, so any request object that
                // derives from SyncConfirmation can receive them through the base
                // ConfirmPositiveReceived.
                case Q_SIG_DIAGS_ENABLE_HART_SHOUT_DEAF_CNF:
                case Q_SIG_DIAGS_SET_ICR_REG_CNF:
                case Q_SIG_DIAGS_FF_LOOPBACK_TEST_CNF:
                case Q_SIG_DIAGS_START_ADC_CAPTURE_CNF:
                case Q_SIG_DIAGS_STOP_ADC_CAPTURE_CNF:
                case Q_SIG_DIAGS_START_DAC_OUTPUT_CNF:
                case Q_SIG_DIAGS_STOP_DAC_OUTPUT_CNF:
                case Q_SIG_DIAGS_START_FB_ANALYZER_CNF:
                case Q_SIG_DIAGS_STOP_FB_ANALYZER_CNF:
                case Q_SIG_DIAGS_SET_POT_CNF:
                case Q_SIG_CAL_CFG_INIT_DWNLD_CNF:
                case Q_SIG_CAL_CFG_DWNLD_SEG_CNF:
                case Q_SIG_CAL_CFG_TERM_DWNLD_CNF:
                case Q_SIG_CAL_CFG_INIT_UPLD_CNF:
                case Q_SIG_CAL_CFG_TERM_UPLD_CNF:
                case Q_SIG_CAL_CFG_REVERT_CNF:
                case Q_SIG_CAL_RESTART_CNF:
                    {
                        // This explicit cast throws InvalidCastException if the factory returned
                        // an event that is not a CEvCdbCnf for one of these signals.
                        CdbSI.CEvCdbCnf evCdbCnf = (CdbSI.CEvCdbCnf)evMsg;
                        CdbApiManager.SyncConfirmation cfmObj = confirmObj.Target as CdbApiManager.SyncConfirmation;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                // Each case from here on needs a specific request class. If the waiting object is
                // of a different class, as gives null and the confirmation is not delivered.
                case Q_SIG_DIAGS_SET_MODE_CNF:
                    {
                        CdbSI.CEvCdbSetModeCnf evCdbCnf = (CdbSI.CEvCdbSetModeCnf)evMsg;
                        CdbApiManager.HrdwCfg.SetMode cfmObj = confirmObj.Target as CdbApiManager.HrdwCfg.SetMode;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                case Q_SIG_DIAGS_DC_VOLTAGE_CNF:
                    {
                        CdbSI.CEvCdbDcVoltageCnf evCdbCnf = (CdbSI.CEvCdbDcVoltageCnf)evMsg;
                        CdbApiManager.Diagnostics.DcVoltage cfmObj = confirmObj.Target as CdbApiManager.Diagnostics.DcVoltage;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                case Q_SIG_DIAGS_CURRENT_CNF:
                    {
                        CdbSI.CEvCdbCurrentCnf evCdbCnf = (CdbSI.CEvCdbCurrentCnf)evMsg;
                        CdbApiManager.Diagnostics.Current cfmObj = confirmObj.Target as CdbApiManager.Diagnostics.Current;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                case Q_SIG_DIAGS_NOISE_CNF:
                    {
                        CdbSI.CEvCdbNoiseCnf evCdbCnf = (CdbSI.CEvCdbNoiseCnf)evMsg;
                        CdbApiManager.Diagnostics.Noise cfmObj = confirmObj.Target as CdbApiManager.Diagnostics.Noise;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                case Q_SIG_DIAGS_SIGNAL_CNF:
                    {
                        CdbSI.CEvCdbSignalCnf evCdbCnf = (CdbSI.CEvCdbSignalCnf)evMsg;
                        CdbApiManager.Diagnostics.Signal cfmObj = confirmObj.Target as CdbApiManager.Diagnostics.Signal;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                case Q_SIG_DIAGS_TEMP_CNF:
                    {
                        CEvCdbTempCnf evCdbCnf = (CEvCdbTempCnf)evMsg;
                        CdbApiManager.HrdwCfg.Temperature cfmObj = confirmObj.Target as CdbApiManager.HrdwCfg.Temperature;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                // SoftwareRevision, like CalCfgUpldSeg below, receives the event's m_Status as a
                // separate first argument along with the event itself.
                case Q_SIG_DIAGS_SOFTWARE_REVISION_CNF:
                    {
                        CEvCdbSoftwareRevisionCnf evCdbCnf = (CEvCdbSoftwareRevisionCnf)evMsg;
                        CdbApiManager.HrdwCfg.SoftwareRevision cfmObj = confirmObj.Target as CdbApiManager.HrdwCfg.SoftwareRevision;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(evCdbCnf.m_Status, ref evCdbCnf);
                        }
                    }
                    break;
                case Q_SIG_DIAGS_DETECT_FF_CNF:
                    {
                        CEvCdbDetectFfOnHartCnf evCdbCnf = (CEvCdbDetectFfOnHartCnf)evMsg;
                        CdbApiManager.Diagnostics.DetectFfOnHart cfmObj = confirmObj.Target as CdbApiManager.Diagnostics.DetectFfOnHart;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                case Q_SIG_DIAGS_DETECT_NETWORK_CNF:
                    {
                        CEvCdbDetectNetworkCnf evCdbCnf = (CEvCdbDetectNetworkCnf)evMsg;
                        CdbApiManager.Diagnostics.DetectNetwork cfmObj = confirmObj.Target as CdbApiManager.Diagnostics.DetectNetwork;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                case Q_SIG_CAL_CFG_UPLD_SEG_CNF:
                    {
                        CEvCdbCalCfgUpldSegCnf evCdbCnf = (CEvCdbCalCfgUpldSegCnf)evMsg;
                        CdbApiManager.Characterization.CalCfgUpldSeg cfmObj = confirmObj.Target as CdbApiManager.Characterization.CalCfgUpldSeg;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(evCdbCnf.m_Status, ref evCdbCnf);
                        }
                    }
                    break;
                // The high-accuracy voltage result goes to the same DcVoltage request class as the
                // plain DC voltage result, but through its own event type. Current and
                // temperature-with-measurement-point below work the same way.
                case Q_SIG_DIAGS_VOLTAGE_HIGH_ACC_CNF:
                    {
                        CdbSI.CEvCdbDcVoltageHighAccCnf evCdbCnf = (CdbSI.CEvCdbDcVoltageHighAccCnf)evMsg;
                        CdbApiManager.Diagnostics.DcVoltage cfmObj = confirmObj.Target as CdbApiManager.Diagnostics.DcVoltage;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                case Q_SIG_DIAGS_CURRENT_HIGH_ACC_CNF:
                    {
                        CdbSI.CEvCdbCurrentHighAccCnf evCdbCnf = (CdbSI.CEvCdbCurrentHighAccCnf)evMsg;
                        CdbApiManager.Diagnostics.Current cfmObj = confirmObj.Target as CdbApiManager.Diagnostics.Current;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                case Q_SIG_DIAGS_TEMP_WITH_MEAS_PT_CNF:
                    {
                        CEvCdbTempWithMeasPtCnf evCdbCnf = (CEvCdbTempWithMeasPtCnf)evMsg;
                        CdbApiManager.HrdwCfg.Temperature cfmObj = confirmObj.Target as CdbApiManager.HrdwCfg.Temperature;
                        if (cfmObj != null)
                        {
                            cfmObj.ConfirmPositiveReceived(ref evCdbCnf);
                        }
                    }
                    break;
                // A status indication that arrives as a positive response is routed like one in
                // MsgRcvInd. It only gets this far when the weak-reference checks above found a
                // live entry for its unique ID.
                case Q_SIG_DIAGS_CDB_STATUS_IND:
                    {
                        CEvCdbCdbStatusInd evCdbCnf = (CEvCdbCdbStatusInd)evMsg;
                        CdbApiManager.Hardwarestatus.HardwareStatusIndication.InvokeSingleInstance.IndicationReceived(evCdbCnf);
                    }
                    break;

            }
        }

        /// <summary>
        /// These tell the base class that the unique ID is at position 2 and the message type at
        /// position 0 of a message.
        /// </summary>
        protected sealed override byte GetUniqueIdPosition() { return 2; }
        protected sealed override byte GetMsgTypePosition() { return 0; }

        /// <summary>
        /// Log output from the base class is raised through EvLog rather than written through
        /// CdbApiManager.Log.
        /// </summary>
        protected sealed override void Log(byte LogPriority, string LogTag, string LogString)
        {
            OnLogEvent(new SciSI.LogArgs(LogPriority, LogTag, LogString));
        }

        /// <summary>
        /// The link is logged first, then the base class handles it, and only then are subscribers
        /// notified. Subscribers therefore run after the base class has seen the new link state.
        /// </summary>
        protected sealed override void LinkEstablished()
        {
            CdbApiManager.Log("SerialComm Link Established", null, TraceEventType.Start, CdbSI.EVerbosity.Normal);

            EventArgs e = new EventArgs();

            // MAKE ACTUAL CALL TO BASE CLASS !!!
            base.LinkEstablished();
            OnLinkEstablishedEvent(e);
        }
        /// <summary>
        /// Uses the same order as LinkEstablished: log, then the base class, then the EvLinkBroken
        /// event.
        /// </summary>
        protected sealed override void LinkBroken()
        {
            CdbApiManager.Log("SerialComm Link broken", null, TraceEventType.Stop, CdbSI.EVerbosity.Normal);
            
            EventArgs e = new EventArgs();

            // MAKE ACTUAL CALL TO BASE CLASS !!!
            base.LinkBroken();
            OnLinkBrokenEvent(e);
        }

        /// <summary>
        /// The base client channel is created first and this instance is registered afterwards, so
        /// that MsgRcvInd, MsgRspPos and the other overrides above are called for this client ID.
        /// </summary>
        public void Create(SciSI.EScClient scClientId)
        {
            string logMsg = "Creating SerialComm link for client: " + scClientId.ToString();
            CdbApiManager.Log(logMsg, null, TraceEventType.Information, CdbSI.EVerbosity.Detailed);
            Velledex.CdbServices.SerialCommImplementation.ScClient.ScClientBc_Create(scClientId);
            RegisterSelfWithScClientCallbacks(scClientId);
        }
        /// <summary>
        /// Only logs and forwards to the base static dispose for the given client ID.
        /// </summary>
        public void Dispose(SciSI.EScClient scClientId)
        {
            string logMsg = "Disposing SerialComm link for client: " + scClientId.ToString();
            CdbApiManager.Log(logMsg, null, TraceEventType.Information, CdbSI.EVerbosity.Detailed);
            Velledex.CdbServices.SerialCommImplementation.ScClient.ScClientBc_Dispose(scClientId);
        }

        /// <summary>
        /// Forwards the port, baud rate and channel choice unchanged to the base static method.
        /// </summary>
        public void OpenSerialComm(SciSI.EScClient scClientId, SciSI.EPortId portId, SciSI.EBaudRate baudRate, SciSI.EScChan scChan)
        {
            Velledex.CdbServices.SerialCommImplementation.ScClient.ScClientBc_OpenSerialComm(scClientId, portId, baudRate, scChan);
        }

        public void CloseSerialComm(SciSI.EScClient scClientId)
        {
            Velledex.CdbServices.SerialCommImplementation.ScClient.ScClientBc_CloseSerialComm(scClientId);
        }

        /// <summary>
        /// Its parameters and return type match DelegateTransmitRequesterType, the delegate the
        /// CdbApiManager Send methods call. Those callers compare the returned value with
        /// TX_REQ_STATUS_SUCCESS and, on any other value, drop the unique-ID reference and report
        /// CDB_E_SERIAL_COMM.
        /// </summary>
        public uint XmitReq(SciSI.EScClient scClientId, byte uniqueId, IntPtr pvData, ushort length, bool isRspExpected)
        {
            string logMsg = "SerialComm XmitReq: UID" + uniqueId.ToString();
            CdbApiManager.Log(logMsg, null, TraceEventType.Information, CdbSI.EVerbosity.Debug);
            return Velledex.CdbServices.SerialCommImplementation.ScClient.ScClientBc_XmitReq(scClientId, uniqueId, pvData, length, isRspExpected, false);
        }
        #endregion

        #region Public Events
        /// <summary>
        /// These are raised from LinkBroken and LinkEstablished through the On...Event methods
        /// below.
        /// </summary>
        public event EventHandler EvLinkBroken;
        public event EventHandler EvLinkEstablished;

        /// <summary>
        /// Typed events for received messages, responses and log output, each raised through its
        /// matching On...Event method.
        /// </summary>
        public event EventHandler<SciSI.MsgRcvIndArgs> EvMsgRcvInd;
        public event EventHandler<SciSI.MsgRspPosArgs> EvMsgRspPos;
        public event EventHandler<SciSI.MsgRspNegArgs> EvMsgRspNeg;
        public event EventHandler<SciSI.LogArgs> EvLog;
        #endregion

        #region Public Event Handlers
        protected void OnLinkBrokenEvent(EventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate to invoke.
            EventHandler eWrk = EvLinkBroken;
            if (eWrk != null)
                eWrk(this, e);
        }

        protected void OnLinkEstablishedEvent(EventArgs e)
        {
            EventHandler eWrk = EvLinkEstablished;
            if (eWrk != null)
                eWrk(this, e);
        }

        /// <summary>
        /// Uses the same copy-then-invoke pattern as OnLinkBrokenEvent.
        /// </summary>
        protected void OnMsgRcvIndEvent(SciSI.MsgRcvIndArgs e)
        {
            EventHandler<SciSI.MsgRcvIndArgs> eWrk = EvMsgRcvInd;
            if (eWrk != null)
                eWrk(this, e);
        }

        protected void OnMsgRspPosEvent(SciSI.MsgRspPosArgs e)
        {
            EventHandler<SciSI.MsgRspPosArgs> eWrk = EvMsgRspPos;
            if (eWrk != null)
                eWrk(this, e);
        }
        protected void OnMsgRspNegEvent(SciSI.MsgRspNegArgs e)
        {
            EventHandler<SciSI.MsgRspNegArgs> eWrk = EvMsgRspNeg;
            if (eWrk != null)
                eWrk(this, e);
        }
        /// <summary>
        /// Called by the Log override above, so subscribers to EvLog receive the base class's log
        /// priority, tag and text.
        /// </summary>
        protected void OnLogEvent(SciSI.LogArgs e)
        {
            EventHandler<SciSI.LogArgs> eWrk = EvLog;
            if (eWrk != null)
                eWrk(this, e);
        }
        #endregion
    }

}
