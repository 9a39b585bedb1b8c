/*
 * Declares static entry points into the native fflib.DLL.dll library, plus a managed callback
 * signature for its events. Each import sets SetLastError, so right after a call
 * Marshal.GetLastWin32Error can read the native error code. Results come back in three ways: as a
 * uint return value, through ref or out IntPtr pointers to native structures, or written into a
 * StringBuilder that the caller supplies.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Velledex.CdbServices.FfLib.PInvoke;
using PISignatures = Velledex.CdbServices.FfLib.PInvoke.PInvokeSignatures;

namespace Velledex.CdbServices.FfLib.Implementation
{
    public class PInvokeWrap
    {
        /// <summary>
        /// The three delegate arguments are marshaled as function pointers, so the caller must keep
        /// those delegate instances reachable for as long as native code may call them.
        /// </summary>
        [DllImport("fflib.DLL.dll", SetLastError = true)]
        public static extern void Taz_FI_Open(IntPtr eventCallback, byte na, [MarshalAs(UnmanagedType.LPStr)] string tag, [MarshalAs(UnmanagedType.LPStr)] string devid, [In] NetworkManagementStruct nmp, PISignatures.FfIsDeviceUploadAllowedDelegate pfIsDeviceUploadAllowed, PISignatures.FfIsFreeVcrOverwriteAllowedDelegate pfIsFreeVcrOverwriteAllowed, PISignatures.FfIsAn013VcrCfgEnabledDelegate pfIsAn013VcrCfgEnabled);
        [DllImport("fflib.DLL.dll", SetLastError = true)]
        public static extern void Taz_FI_Close();
        [DllImport("fflib.DLL.dll", SetLastError = true)]
        public static extern uint Taz_FI_GetDeviceInfo([In] byte[] aDeviceId, ref IntPtr aDeviceInfoStruct);
        [DllImport("fflib.DLL.dll", SetLastError = true)]
        public static extern void Taz_FI_GetDeviceList(out uint aNumActiveNodes, out IntPtr aLiveListStruct);
        [DllImport("fflib.DLL.dll", SetLastError = true)]
        public static extern uint Taz_FI_ReadIndexAndReturnResponse([In] byte[] aDeviceId, ushort aWOdIndex, byte aUcOdSubIndex, ref IntPtr respStruct);
        [DllImport("fflib.DLL.dll", SetLastError = true)]
        public static extern uint Taz_FI_WriteIndexAndReturnResponse([In] byte[] aDeviceId, byte aVfdEnum, ushort aWOdIndex, byte aUcOdSubIndex, [In] byte[] apucData, byte aUcNumBytes, ref IntPtr respStruct);
        /// <summary>
        /// Pass the StringBuilder's own capacity as capacity, because marshaling gives the native
        /// code a buffer of exactly that size to fill.
        /// </summary>
        [DllImport("fflib.DLL.dll", SetLastError = true)]
        public static extern void Taz_FI_GetFFLibErrorString(StringBuilder aStrErrorString, uint fflibErrorCode, out uint errorClass, int capacity);
        [DllImport("fflib.DLL.dll", SetLastError = true)]
        public static extern void Taz_FI_GetSMErrorString(StringBuilder strErrorString, uint smReasonCode, int capacity);
        [DllImport("fflib.DLL.dll", SetLastError = true)]
        public static extern void Taz_FI_GetSerialCommErrorString(StringBuilder strErrorString, uint serialCommStatus, int capacity);
        public delegate void EventCallbackDelegate(Byte type, IntPtr wp, IntPtr lp);
    }
}
