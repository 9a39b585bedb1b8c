/*
 * Holds one fixed device interface class GUID as a shared read-only value; the same GUID text
 * begins DeviceIdText in HartKernelDriver.
 */
using System.Runtime.InteropServices;
#pragma warning disable CA1060 // Move pinvokes to native methods class
#pragma warning disable CA1401 // P-Invoke declarations should not be visible
namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet
{
    internal static class DeviceInterfaceIds
    {
        public static readonly System.Guid DeviceInterfaceGuid = new System.Guid("76F2EE18-E6E6-437e-A495-DDAD2DA743EA");
    }
}
