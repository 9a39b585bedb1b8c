/*
 * Declares a serial-communication client whose calls each take an EScClient to pick the client,
 * plus events that carry no data or carry the argument types defined alongside it.
 */
using System;

namespace Velledex.CdbServices.SerialCommInterfaces
{    
    public interface IScClient
    {                                      
        void Create(EScClient scClientId);
        void Dispose(EScClient scClientId);
        void OpenSerialComm(EScClient scClientId, EPortId portId, EBaudRate baudRate, EScChan scChan);
        void CloseSerialComm(EScClient scClientId);
        /// <summary>
        /// The byte identifier has the same type as the result of CUniqueId.Generate and as
        /// MsgRspNegArgs.UniqueId, and the uint result shares the base type of ESerialCommStatus.
        /// </summary>
        uint XmitReq(EScClient scClientId, byte ucUniqueId, IntPtr pvData, ushort usLength, bool bIsRspExpected);
        
        event EventHandler EvLinkBroken;
        event EventHandler EvLinkEstablished;
        event EventHandler<MsgRcvIndArgs> EvMsgRcvInd;
        event EventHandler<MsgRspPosArgs> EvMsgRspPos;
        event EventHandler<MsgRspNegArgs> EvMsgRspNeg;
    }
}
