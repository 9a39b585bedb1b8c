/*
 * Binds native libSerialComm entry points and exposes overridable hook methods that the native
 * library calls back through function pointers. A subclass overrides the virtual hooks.
 * RegisterSelfWithScClientCallbacks then wraps each hook in a delegate, stores the delegate in an
 * instance field, converts it to an unmanaged pointer and hands all eight pointers to the native
 * register call for one client id. Because the hooks are virtual, the registered pointers run the
 * subclass overrides.
 */
using System;
using System.Runtime.InteropServices;
using Velledex.CdbServices.SerialCommInterfaces;

namespace Velledex.CdbServices.SerialCommImplementation
{
    // class ScClient contains the deep functionality (the business logic) of the SerialComm framework. It contains
    //  the external c function calls, plus the c# delegates that are registered with the c functionality 
    //  loaded from libSerialComm. Using these c# delegates is the strategy followed to allow for callback
    //  events.

    public class ScClient
    {
        // c functions loaded from libSerialComm
        [DllImport("libSerialComm", EntryPoint = "ScClientBc_Create", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ScClientBc_Create(EScClient scClientId);

        /// <summary>
        /// These externs share EScClient as the handle that selects which native client instance an
        /// operation applies to.
        /// </summary>
        [DllImport("libSerialComm", EntryPoint = "ScClientBc_Dispose", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ScClientBc_Dispose(EScClient scClientId);

        [DllImport("libSerialComm", EntryPoint = "ScClientBc_OpenSerialComm", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ScClientBc_OpenSerialComm(EScClient scClientId, EPortId portId, EBaudRate baudRate, EScChan scChan);

        [DllImport("libSerialComm", EntryPoint = "ScClientBc_CloseSerialComm", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ScClientBc_CloseSerialComm(EScClient scClientId);

        /// <summary>
        /// usLength is a ushort, so one transmit call can describe at most 65535 bytes. The uint
        /// result is returned unchanged to the caller.
        /// </summary>
        [DllImport("libSerialComm", EntryPoint = "ScClientBc_XmitReq", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ScClientBc_XmitReq(EScClient ucScClientId, byte ucUniqueId, IntPtr pvData,
            ushort usLength, bool bIsRspExpected, bool bPrependUniqueIdToData);

        /// <summary>
        /// The eight pointers are positional, so their order here must match the order in which
        /// RegisterSelfWithScClientCallbacks passes them.
        /// </summary>
        [DllImport("libSerialComm", EntryPoint = "ScClientBcCallbacks_Register", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ScClientBcCallbacks_Register(EScClient ucScClientId, IntPtr pLinkBroken, IntPtr pLinkEstablished,
            IntPtr pMsgRcvInd, IntPtr pMsgRspNeg, IntPtr pMsgRspPos, IntPtr pGetUniqueId, IntPtr pGetMsgType, IntPtr pLog);



        // Delegate stuff
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CfLinkBroken();
        /// <summary>
        /// Each delegate is kept in a field so it stays reachable while native code holds its
        /// function pointer. A delegate held only in a local could be collected, leaving the native
        /// side with a dangling pointer.
        /// </summary>
        private CfLinkBroken _linkBrokenDel;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CfLinkEstablished();
        private CfLinkEstablished _linkEstablishedDel;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CfMsgRcvInd(IntPtr pData, IntPtr pUserId, ushort dataLen);
        private CfMsgRcvInd _msgRcvIndDel;

        /// <summary>
        /// The native status arrives as a 64-bit unsigned value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CfMsgRspNeg(byte uniqueId, ulong status);
        private CfMsgRspNeg _msgRspNegDel;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CfMsgRspPos(IntPtr pData, IntPtr pUserId, ushort dataLen);
        private CfMsgRspPos _msgRspPosDel;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate byte CfGetUniqueIdPosition();
        private CfGetUniqueIdPosition _getUniqueIdPositionDel;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate byte CfGetMsgTypePosition();
        private CfGetMsgTypePosition _getMsgTypePositionDel;

        /// <summary>
        /// CharSet.Unicode makes the marshaller read LogTag and LogString from native memory as
        /// UTF-16 strings.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private delegate void CfLog(byte LogPriority, string LogTag, string LogString);
        private CfLog _logDel;

        /// <summary>
        /// The base hooks do nothing, so any callback a subclass does not override is ignored.
        /// </summary>
        protected virtual void LinkBroken() { }

        protected virtual void LinkEstablished() { }

        protected virtual void MsgRcvInd(IntPtr pData, IntPtr pUserId, ushort dataLen) { }

        protected virtual void MsgRspNeg(byte uniqueId, UInt64 status) { }

        protected virtual void MsgRspPos(IntPtr pData, IntPtr pUserId, ushort dataLen) { }

        /// <summary>
        /// The base class reports byte 2 for the unique id and byte 0 for the message type.
        /// ScClientHstStk overrides both.
        /// </summary>
        protected virtual byte GetUniqueIdPosition() { return 2; }

        protected virtual byte GetMsgTypePosition() { return 0; }

        protected virtual void Log(byte ELogPriority, string LogTag, string LogString) { }


        /// <summary>
        /// Call this after the native client exists for the same id. A repeat call replaces the
        /// stored delegates and registers new pointers for them.
        /// </summary>
        public void RegisterSelfWithScClientCallbacks(EScClient ucScClientId)
        {
            // assign delegate callback functions to local delegate vars
            _linkBrokenDel = LinkBroken;
            _linkEstablishedDel = LinkEstablished;
            _msgRcvIndDel = MsgRcvInd;
            _msgRspNegDel = MsgRspNeg;
            _msgRspPosDel = MsgRspPos;
            _getUniqueIdPositionDel = GetUniqueIdPosition;
            _getMsgTypePositionDel = GetMsgTypePosition;
            _logDel = Log;

            // obtain delegate function pointers
            IntPtr pLinkBroken = Marshal.GetFunctionPointerForDelegate(_linkBrokenDel);
            IntPtr pLinkEstablished= Marshal.GetFunctionPointerForDelegate(_linkEstablishedDel);
            IntPtr pMsgRcvInd = Marshal.GetFunctionPointerForDelegate(_msgRcvIndDel);
            IntPtr pMsgRspNeg = Marshal.GetFunctionPointerForDelegate(_msgRspNegDel);
            IntPtr pMsgRspPos = Marshal.GetFunctionPointerForDelegate(_msgRspPosDel);
            IntPtr pGetUniqueID = Marshal.GetFunctionPointerForDelegate(_getUniqueIdPositionDel);
            IntPtr pGetMsgType = Marshal.GetFunctionPointerForDelegate(_getMsgTypePositionDel);
            IntPtr pLog = Marshal.GetFunctionPointerForDelegate(_logDel);

            // register the callback delegate function pointers with c library
            ScClientBcCallbacks_Register(ucScClientId, pLinkBroken, pLinkEstablished, pMsgRcvInd, 
                pMsgRspNeg, pMsgRspPos, pGetUniqueID, pGetMsgType, pLog);
        }
    } // end ScClient
} // end namespace Velledex.CdbServices.SerialCommImplementation
