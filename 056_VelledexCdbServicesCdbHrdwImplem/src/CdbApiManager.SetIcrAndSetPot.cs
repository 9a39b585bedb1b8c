using System;
using System.Diagnostics;
using System.Linq;

using CdbSI = Velledex.CdbServices.CdbHrdwInterfaces;
using SciSI = Velledex.CdbServices.SerialCommInterfaces;
using CdbSigs = Velledex.CdbServices.CdbHrdwInterfaces.EvCdbTrans.EDiagsSignals;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    //----------------------------------
    // CDB API Manager
    //----------------------------------
    public sealed partial class CdbApiManager
    {
        /// <summary>
        /// Signature of the transmit hook the Send methods call; a return value other than
        /// TX_REQ_STATUS_SUCCESS makes them release the request's unique ID and report
        /// CDB_E_SERIAL_COMM.
        /// </summary>
        public delegate uint DelegateTransmitRequesterType(Velledex.CdbServices.SerialCommInterfaces.EScClient scClientId, byte uniqueId, IntPtr pvData, ushort length, bool isRspExpected);

        #region HrdwCfg
        /// <summary>
        /// CDB HrdwCfg class
        /// </summary>
        public sealed partial class HrdwCfg
        {
            /// <summary>
            /// nested class SoftwareRevision
            /// </summary>
            public sealed partial class SoftwareRevision : SyncConfirmation, CdbSI.IHrdwCfg.ISoftwareRevision
            {
                /// <summary>
                /// sends the software revision event
                /// </summary>
                /// <param name="delWaitForConfirmation"></param>
                /// <returns></returns>
                public override CdbSI.EStatus Send(CdbSI.DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    // The initialization check comes before base.Send so that an uninitialized
                    // manager returns CDB_E_NOT_INIT without reserving a request ID.
                    if (!IsInitialized())
                    {
                        Log("SoftwareRevision.Send(): Not Initialized", null, TraceEventType.Error, CdbSI.EVerbosity.Critical);
                        return CdbSI.EStatus.CDB_E_NOT_INIT;
                    }

                    // base.Send must run before the message is built, because the handle below
                    // reads m_RequestId, which the message then carries as its unique ID.
                    base.Send(delWaitForConfirmation);

                    // Create the message to send
                    CEvCdbSoftwareRevisionReq msgToSend = new CEvCdbSoftwareRevisionReq { m_Handle = { m_UniqueId = this.m_RequestId, m_Channel = 0, m_PcrId = 0u } };

                    // Serialize message data
                    IntPtr pMsg = msgToSend.Serialize();

                    // Create local reference to the delegate in a thread safe manner, then make the call.
                    DelegateTransmitRequesterType delTransmitRequester;
                    // The delegate is copied under the lock and invoked outside it, so a slow
                    // serial transmit never holds MApiManagerLock.
                    lock (MApiManagerLock) { delTransmitRequester = _mDelTransmitRequester; }
                    if (delTransmitRequester(SciSI.EScClient.CDB_CLIENT, msgToSend.m_Handle.m_UniqueId, pMsg, msgToSend.SizeOf(), true) != (uint)SciSI.ETxReqStatus.TX_REQ_STATUS_SUCCESS)
                    {
                        Log("SoftwareRevision.Send(): Transmit unsuccessful", null, TraceEventType.Information, CdbSI.EVerbosity.Verbose);
                        // On a failed transmit no confirmation can arrive, so the unique ID entry
                        // is released here instead of waiting for a reply.
                        RemoveUniqueIdReference();
                        return CdbSI.EStatus.CDB_E_SERIAL_COMM;
                    }

                    // Wait for confirmation
                    Block(Timeout);
                    
                    // m_Status holds whatever the confirmation handler stored, or whatever value
                    // it had when Block(Timeout) returned without a confirmation.
                    return m_Status;
                }
            }

            /// <summary>
            /// nested class SetIcr
            /// </summary>
            public sealed class SetIcr : SyncConfirmation, CdbSI.IHrdwCfg.ISetIcr
            {
                /// <summary>
                /// the register value
                /// </summary>
                public ushort m_RegisterValue { get; set; }

                /// <summary>
                /// ctor
                /// </summary>
                /// <param name="registerValue"></param>
                public SetIcr(ushort registerValue)
                {
                    // The value is captured at construction but can be changed through the
                    // property before each Send, which reads it again.
                    this.m_RegisterValue = registerValue;
                }

                /// <summary>
                /// sends the request 
                /// </summary>
                /// <param name="delWaitForConfirmation"></param>
                /// <returns></returns>
                public override CdbSI.EStatus Send(CdbSI.DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("SetIcr.Send(): Not Initialized", null, TraceEventType.Error, CdbSI.EVerbosity.Critical);
                        return CdbSI.EStatus.CDB_E_NOT_INIT;
                    }

                    // Same order as SoftwareRevision.Send: reserve the request ID first, then
                    // stamp it into the message handle.
                    base.Send(delWaitForConfirmation);

                    // Create the message to send
                    CEvCdbSetIcrReq msgToSend = new CEvCdbSetIcrReq { m_Handle = { m_UniqueId = this.m_RequestId, m_Channel = 0, m_PcrId = 0u } };

                    // copy data from the request object to the event payload
                    msgToSend.m_RegisterValue = this.m_RegisterValue;

                    // Logged before serialization so the value is recorded even when the transmit
                    // fails.
                    string logMsg = "SetIcr.m_RegisterValue: " + m_RegisterValue.ToString();
                    Log(logMsg, null, TraceEventType.Information, CdbSI.EVerbosity.Verbose);

                    // Serialize message data
                    IntPtr pMsg = msgToSend.Serialize();

                    // Create local reference to the delegate in a thread safe manner, then make the call.
                    DelegateTransmitRequesterType delTransmitRequester;
                    lock (MApiManagerLock) { delTransmitRequester = _mDelTransmitRequester; }
                    if (delTransmitRequester(SciSI.EScClient.CDB_CLIENT, msgToSend.m_Handle.m_UniqueId, pMsg, msgToSend.SizeOf(), true) != (uint)SciSI.ETxReqStatus.TX_REQ_STATUS_SUCCESS)
                    {
                        Log("SetIcr.Send(): Transmit unsuccessful", null, TraceEventType.Information, CdbSI.EVerbosity.Verbose);
                        // Releases the ID reserved by base.Send, because a failed transmit will
                        // never be answered.
                        RemoveUniqueIdReference();
                        return CdbSI.EStatus.CDB_E_SERIAL_COMM;
                    }

                    // Wait for confirmation
                    Block(Timeout);

                    // Either the status set by the confirmation handler or the value left when
                    // Block(Timeout) returned without one.
                    return m_Status;
                }
            }

            /// <summary>
            /// nested class SetPot
            /// </summary>
            public sealed class SetPot : SyncConfirmation, CdbSI.IHrdwCfg.ISetPot
            {
                /// <summary>
                /// the value to be set to POT
                /// </summary>
                public byte m_PotVal { get; set; }

                /// <summary>
                /// POT identifier
                /// </summary>
                public CdbSI.IHrdwCfg.EPotentiometerId m_PotId { get; set; }

                /// <summary>
                /// ctor
                /// </summary>
                public SetPot()
                {
                    // With no arguments the potentiometer value stays 0 and the target is the DAC
                    // potentiometer.
                    this.m_PotId = CdbSI.IHrdwCfg.EPotentiometerId.DAC_POTENTIOMETER;
                }

                /// <summary>
                /// ctor
                /// </summary>
                /// <param name="potVal"></param>
                /// <param name="potId"></param>
                public SetPot(byte potVal, CdbSI.IHrdwCfg.EPotentiometerId potId = CdbSI.IHrdwCfg.EPotentiometerId.DAC_POTENTIOMETER)
                {
                    this.m_PotVal = potVal;
                    this.m_PotId = potId;
                }

                // IHrdwCfg.ISetPot
                /// <summary>
                /// sends the request
                /// </summary>
                /// <param name="delWaitForConfirmation"></param>
                /// <returns></returns>
                public override CdbSI.EStatus Send(CdbSI.DelegateWaitForConfirmation delWaitForConfirmation = null)
                {
                    if (!IsInitialized())
                    {
                        Log("SetPot.Send(): Not Initialized", null, TraceEventType.Error, CdbSI.EVerbosity.Critical);
                        return CdbSI.EStatus.CDB_E_NOT_INIT;
                    }

                    base.Send(delWaitForConfirmation);

                    // Create the message to send
                    CEvCdbSetPotReq msgToSend = new CEvCdbSetPotReq { m_Handle = { m_UniqueId = this.m_RequestId, m_Channel = 0, m_PcrId = 0u } };

                    // copy data from the request object to the event payload
                    msgToSend.m_PotVal = this.m_PotVal;
                    // The enum is narrowed to one byte for the wire payload, so only identifiers
                    // that fit in a byte can be sent unchanged.
                    msgToSend.m_PotId = (byte) this.m_PotId;

                    string logMsg = "SetPot.m_PotVal: " + m_PotVal.ToString();
                    logMsg += "\nSetPot.m_PotId: " + m_PotId.ToString();
                    Log(logMsg, null, TraceEventType.Information, CdbSI.EVerbosity.Verbose);

                    // Serialize message data
                    IntPtr pMsg = msgToSend.Serialize();

                    // Create local reference to the delegate in a thread safe manner, then make the call.
                    DelegateTransmitRequesterType delTransmitRequester;
                    lock (MApiManagerLock) { delTransmitRequester = _mDelTransmitRequester; }
                    if (delTransmitRequester(SciSI.EScClient.CDB_CLIENT, msgToSend.m_Handle.m_UniqueId, pMsg, msgToSend.SizeOf(), true) != (uint)SciSI.ETxReqStatus.TX_REQ_STATUS_SUCCESS)
                    {
                        Log("SetPot.Send(): Transmit unsuccessful", null, TraceEventType.Information, CdbSI.EVerbosity.Verbose);
                        // Releases the reserved unique ID, since no confirmation will come for a
                        // message that was never sent.
                        RemoveUniqueIdReference();
                        return CdbSI.EStatus.CDB_E_SERIAL_COMM;
                    }

                    // Wait for confirmation
                    Block(Timeout);

                    // The result comes from the confirmation handler, or is the value left after
                    // the timeout.
                    return m_Status;
                }
            }
        }
        #endregion
    }
}
