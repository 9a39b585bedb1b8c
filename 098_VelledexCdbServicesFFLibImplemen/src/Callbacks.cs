/*
 * Supplies static callback methods matching the PInvoke delegate types, and each one writes its
 * node address to debug output and returns 1 whatever the input. Initialize must run first: until
 * then the three delegate fields are null.
 */
using Velledex.CdbServices.FfLib.PInvoke;
using System;
using System.Diagnostics;
using static Velledex.CdbServices.FfLib.PInvoke.PInvokeSignatures;

namespace Velledex.CdbServices.FfLib.Implementation
{
    public class Callbacks
    {
        public static FfIsDeviceUploadAllowedDelegate IsdeviceUploadAllowedDelegate;
        public static FfIsFreeVcrOverwriteAllowedDelegate IsFreeVcrOverwriteAllowedDelegate;
        public static FfIsAn013VcrCfgEnabledDelegate IsAn013VcrCfgEnabledDelegate;

        /// <summary>
        /// Storing the delegates in static fields keeps them reachable, so they are not
        /// garbage-collected while anything still holds them.
        /// </summary>
        public static void Initialize()
        {
            IsdeviceUploadAllowedDelegate = IsDeviceUploadAllowedCallback;
            IsFreeVcrOverwriteAllowedDelegate = IsFreeVcrOverwriteAllowedCallback;
            IsAn013VcrCfgEnabledDelegate = IsAn013VcrCfgEnabledCallback;
        } 

        /// <summary>
        /// Returns 1 for any device and node address, and aPDevId is never read.
        /// </summary>
        public static int IsDeviceUploadAllowedCallback(UIntPtr aPDevId, Byte ucNodeAddress)
        {
            Debug.WriteLine($"IsDeviceUploadAllowed has been called with NA:<{ucNodeAddress}>\n");
            return 1;
        }

        public static int IsFreeVcrOverwriteAllowedCallback(Byte ucNodeAddress)
        {
            Debug.WriteLine($"IsFreeVcrOverwriteAllowedCallback has been called with NA:<{ucNodeAddress}>\n");
            return 1;
        }

        public static int IsAn013VcrCfgEnabledCallback(Byte ucNodeAddress)
        {
            Debug.WriteLine($"IsAN013VcrCfgEnabledCallback has been called with NA:<{ucNodeAddress}>\n");
            return 1;
        }
    }
}
