/*
 * These are kernel32 P/Invoke declarations. CreateFile opens the driver's device with the access,
 * sharing and overlapped flags declared here. DeviceIoControl exchanges the protocol, receive-mask
 * and link buffers. The read, write, overlapped-result and comm-error calls move frames and report
 * port state. Every import sets SetLastError, so Marshal.GetLastWin32Error gives the failure code
 * after a false result.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    /// <summary>
    /// The kernel32 functions through which the library reaches the modem's kernel driver.
    /// </summary>
    internal static class Kernel32
    {
        /// <summary>
        /// These are Win32 codes: 995 means I/O was cancelled, 996 an overlapped operation has not
        /// finished, and 997 it was queued to finish later.
        /// </summary>
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_OPERATION_ABORTED = 995;
        public const int ERROR_IO_INCOMPLETE = 996;
        public const int ERROR_IO_PENDING = 997;

        [Flags]
        public enum FileAccess : uint
        {
            GenericWrite = 0x40000000,
            GenericRead = 0x80000000
        }

        [Flags]
        public enum FileShare : uint
        {
            Read = 0x00000001
        }

        public enum CreationDisposition : uint
        {
            OpenExisting = 3
        }

        [Flags]
        public enum FileAttributes : uint
        {
            /// <summary>
            /// This has the same value as GenericWrite but goes in the flags argument; with it,
            /// reads and writes may return false with ERROR_IO_PENDING.
            /// </summary>
            Overlapped = 0x40000000
        }

        /// <summary>
        /// This is the Win32 COMSTAT layout: Flags packs its bit fields, cbInQue counts bytes
        /// received but unread, and cbOutQue counts bytes still to send.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COMSTAT
        {
            public uint Flags;
            public uint cbInQue;
            public uint cbOutQue;
        }

        /// <summary>
        /// Completion routine of ReadFileEx.
        /// </summary>
        public delegate void FileIoCompletionRoutine(uint dwErrorCode, uint dwNumberOfBytesTransfered, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern SafeFileHandle CreateFile(string lpFileName, FileAccess dwDesiredAccess, FileShare dwShareMode, IntPtr lpSecurityAttributes, CreationDisposition dwCreationDisposition, FileAttributes dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        /// The overloads differ only in buffer type, passing one struct type as both input and
        /// output, so the sizes are those of that struct.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, ref HARTPROTOCOL_DATA lpInBuffer, int nInBufferSize, ref HARTPROTOCOL_DATA lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, ref HART_RECEIVE_MASK lpInBuffer, int nInBufferSize, ref HART_RECEIVE_MASK lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, ref HART_MODEM_INIT_INFO lpInBuffer, int nInBufferSize, ref HART_MODEM_INIT_INFO lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool WriteFile(SafeFileHandle hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, ref NativeOverlapped lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadFile(SafeFileHandle hFile, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);

        /// <summary>
        /// The completion routine runs only when the calling thread enters an alertable wait, and
        /// the delegate must stay referenced until then.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadFileEx(SafeFileHandle hFile, IntPtr lpBuffer, uint nNumberOfBytesToRead, IntPtr lpOverlapped, FileIoCompletionRoutine lpCompletionRoutine);

        /// <summary>
        /// With bWait true this blocks until the operation ends; with false it returns false with
        /// ERROR_IO_INCOMPLETE while still running.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetOverlappedResult(SafeFileHandle hFile, ref NativeOverlapped lpOverlapped, out uint lpNumberOfBytesTransferred, bool bWait);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ClearCommError(SafeFileHandle hFile, out uint lpErrors, out COMSTAT lpStat);
    }
}
