/*
 * Declares the Win32 calls and flag values used to open the HART driver's device file, exchange
 * fixed-layout structures with it through DeviceIoControl, and move frame bytes with ReadFile and
 * WriteFile. Every import sets SetLastError, so Marshal.GetLastWin32Error gives the failure reason
 * right after a false or invalid result.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Models;

/// <summary>
/// The kernel32 functions through which the driver client reaches the HART modem's kernel driver.
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    /// Win32 access rights, combined as flags: GENERIC_READ | GENERIC_WRITE gives a handle that
    /// both reads and writes.
    /// </summary>
    [Flags]
    internal enum FileAccess : uint
    {
        GENERIC_WRITE = 0x40000000,
        GENERIC_READ = 0x80000000
    }

    [Flags]
    internal enum FileShare : uint
    {
        None = 0,
        FILE_SHARE_READ = 0x00000001,
        FILE_SHARE_WRITE = 0x00000002
    }

    internal enum FileMode : uint
    {
        OpenExisting = 3
    }

    [Flags]
    internal enum FileFlags : uint
    {
        FILE_ATTRIBUTE_NORMAL = 0x00000080,
        /// <summary>
        /// With this flag, every ReadFile and WriteFile on the handle needs an OVERLAPPED pointer
        /// and finishes through GetOverlappedResult.
        /// </summary>
        FILE_FLAG_OVERLAPPED = 0x40000000
    }

    /// <summary>
    /// On failure the returned SafeFileHandle is invalid rather than null; a valid one closes the
    /// handle when it is disposed.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern SafeFileHandle CreateFile(string lpFileName, FileAccess dwDesiredAccess, FileShare dwShareMode, IntPtr lpSecurityAttributes, FileMode dwCreationDisposition, FileFlags dwFlagsAndAttributes, IntPtr hTemplateFile);

    /// <summary>
    /// One overload per structure. The same struct is both the input and the output buffer, so the
    /// driver's reply overwrites the caller's request in place.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, ref ProtocolConfig lpInBuffer, int nInBufferSize, ref ProtocolConfig lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, ref ReadMaskData lpInBuffer, int nInBufferSize, ref ReadMaskData lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, ref DeviceLinkRequest lpInBuffer, int nInBufferSize, ref DeviceLinkRequest lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);

    /// <summary>
    /// The count is an IntPtr so that IntPtr.Zero can be passed with overlapped I/O, where
    /// GetOverlappedResult reports the count instead.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool WriteFile(SafeFileHandle hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, IntPtr lpNumberOfBytesWritten, IntPtr lpOverlapped);

    /// <summary>
    /// The buffer is unmanaged memory passed as a pointer, so it must stay allocated until an
    /// overlapped read completes.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool ReadFile(SafeFileHandle hFile, IntPtr lpBuffer, uint nNumberOfBytesToRead, IntPtr lpNumberOfBytesRead, IntPtr lpOverlapped);

    /// <summary>
    /// With bWait true, the call blocks until the pending operation on that OVERLAPPED finishes and
    /// then reports its byte count.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool GetOverlappedResult(SafeFileHandle hFile, IntPtr lpOverlapped, out uint lpNumberOfBytesTransferred, bool bWait);
}
