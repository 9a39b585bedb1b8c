/*
 * Holds two mutable static strings, each initialized to its own name.
 */
namespace Velledex.CdbServices.FfLib.Implementation
{
    public static class FfLibConfig
    {
        public static string ComPort = "ComPort";
        public static string NetManagement = "NetManagement";
    }
}
