/*
 * Forwards each IScClient call directly to the matching native function and turns native callbacks
 * into .NET events. Each sealed override wraps the callback arguments in an EventArgs type and
 * raises the matching event through a protected On method. Create has to run first, because it
 * both creates the native client and registers this object's callbacks.
 */
using System;
using Velledex.CdbServices.SerialCommInterfaces;

namespace Velledex.CdbServices.SerialCommImplementation
{
    public class ScClientHstStk : ScClient, IScClient
    {
        // overrides

        protected sealed override void LinkBroken()
        {
            // A fresh EventArgs is built for each callback, even when no handler is attached.
            OnLinkBrokenEvent(new EventArgs());
        }

        protected sealed override void LinkEstablished()
        {
            OnLinkEstablishedEvent(new EventArgs());
        }

        protected sealed override void MsgRcvInd(IntPtr pData, IntPtr pUserId, ushort dataLen)
        {
            // The raw pointers and length pass through unchanged to the event arguments.
            OnMsgRcvIndEvent(new MsgRcvIndArgs(pData, pUserId, dataLen));
        }

        protected sealed override void MsgRspNeg(byte uniqueId, ulong status)
        {
            OnMsgRspNegEvent(new MsgRspNegArgs(uniqueId, status));
        }

        protected sealed override void MsgRspPos(IntPtr pData, IntPtr pUserId, ushort dataLen)
        {
            OnMsgRspPosEvent(new MsgRspPosArgs(pData, pUserId, dataLen));
        }

        /// <summary>
        /// The fixed positions place the unique id at byte 0 and the message type at byte 1,
        /// replacing the base values of 2 and 0.
        /// </summary>
        protected sealed override byte GetUniqueIdPosition() { return 0; }

        protected sealed override byte GetMsgTypePosition() { return 1; }

        protected sealed override void Log(byte LogPriority, string LogTag, string LogString)
        {
            OnLogEvent(new LogArgs(LogPriority, LogTag, LogString));
        }
        //
        // Interface Implementations

        public void Create(EScClient scClientId)
        {
            // The native client is created before registration, so the callbacks attach to an
            // existing client id.
            ScClientBc_Create(scClientId);
            RegisterSelfWithScClientCallbacks(scClientId);
        }

        public void Dispose(EScClient scClientId)
        {
            // Only the native dispose is called. The delegate fields remain set on this object.
            ScClientBc_Dispose(scClientId);
        }

        public void OpenSerialComm(EScClient scClientId, EPortId portId, EBaudRate baudRate, EScChan scChan)
        {
            ScClientBc_OpenSerialComm(scClientId, portId, baudRate, scChan);
        }

        public void CloseSerialComm(EScClient scClientId)
        {
            ScClientBc_CloseSerialComm(scClientId);
        }

        public uint XmitReq(EScClient ucScClientId, byte ucUniqueId, IntPtr pvData,
    ushort usLength, bool bIsRspExpected)
        {
            // The prepend flag is always passed as false, so callers of this interface cannot
            // request that the unique id be prepended to the data.
            return ScClientBc_XmitReq(ucScClientId, ucUniqueId, pvData, usLength, bIsRspExpected, false);
        }


        //
        // Interface Events

        // Event handlers
        public event EventHandler EvLinkBroken;

        protected void OnLinkBrokenEvent(EventArgs e)
        {
            // The null-conditional invoke makes a callback with no subscribers a no-op rather than
            // a NullReferenceException.
            EvLinkBroken?.Invoke(this, e);
        }

        public event EventHandler EvLinkEstablished;
        protected void OnLinkEstablishedEvent(EventArgs e)
        {
            EvLinkEstablished?.Invoke(this, e);
        }

        public event EventHandler<MsgRcvIndArgs> EvMsgRcvInd;
        protected void OnMsgRcvIndEvent(MsgRcvIndArgs e)
        {
            EvMsgRcvInd?.Invoke(this, e);
        }

        public event EventHandler<MsgRspPosArgs> EvMsgRspPos;
        protected void OnMsgRspPosEvent(MsgRspPosArgs e)
        {
            EvMsgRspPos?.Invoke(this, e);
        }

        public event EventHandler<MsgRspNegArgs> EvMsgRspNeg;
        protected void OnMsgRspNegEvent(MsgRspNegArgs e)
        {
            EvMsgRspNeg?.Invoke(this, e);
        }

        /// <summary>
        /// Native log callbacks reach subscribers only through this event. With no handler
        /// attached, the messages are dropped.
        /// </summary>
        public event EventHandler<LogArgs> EvLog;
        protected void OnLogEvent(LogArgs e)
        {
            EvLog?.Invoke(this, e);
        }
    } // end ScClientHstStk
} // end namespace Velledex.CdbServices.SerialCommImplementation
