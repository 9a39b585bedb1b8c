/*
 * Starts and stops the native stack through PInvokeSignatures. Initialize registers the managed
 * event callback and the helper callbacks, then opens the native interface. Shutdown closes the
 * interface and releases the callback handle, so Initialize must run before Shutdown.
 */
using System;
using System.Runtime.InteropServices;

using Velledex.CdbServices.FfLib.Interfaces;
using Velledex.CdbServices.FfLib.PInvoke;

namespace Velledex.CdbServices.FfLib.Implementation
{
    public class StkControl
    {
        /// <summary>
        /// These fields are static, so the callback pointer and its handle are shared by all
        /// instances. A second Initialize replaces the values stored by the first.
        /// </summary>
        static IntPtr _eventCallback;
        static GCHandle _gchEvents;

        /// <summary>
        /// Overwrites only the listed link settings with values from a fresh NetManagementParams.
        /// Any field not assigned here keeps the value the caller set.
        /// </summary>
        public void DefaultNetworkManagementParameters(ref NetworkManagementStruct asDlmeLinkSettings)
        {
            var defaults = new NetManagementParams();
            asDlmeLinkSettings.UiSlotTime = defaults.SlotTime;
            asDlmeLinkSettings.UcPerDlpduPhlOverhead = defaults.PerDlpduPhlOverhead;
            asDlmeLinkSettings.UcMaxResponseDelay = defaults.MaxResponseDelay;
            asDlmeLinkSettings.UcFirstUnpolledNodeId = defaults.FirstUnpolledNodeId;
            asDlmeLinkSettings.UiThisLink = defaults.ThisLink;
            asDlmeLinkSettings.UcMinInterPduDelay = defaults.MinInterPduDelay;
            asDlmeLinkSettings.UcNumConsecUnpolledNodeId = defaults.NumConsecUnpolledNodeId;
            asDlmeLinkSettings.UcPreambleExtension = defaults.PreambleExtension;
            asDlmeLinkSettings.UcPostTransGapExtension = defaults.PostTransGapExtension;
            asDlmeLinkSettings.UcMaxInterChanSignalSkew = defaults.MaxInterChanSignalSkew;
            asDlmeLinkSettings.UcTimeSyncClass = defaults.TimeSyncClass;
        }

        public void Initialize(InitializeSpecifier initializeSpecifier, NetworkManagementStruct mnParms, byte comPort, PInvokeSignatures.EventCallbackDelegate fpDelegate)
        {
            if (fpDelegate == null) throw new ArgumentNullException("fpDelegate");

            // The GCHandle keeps the delegate from being collected while native code holds the
            // function pointer made from it.
            _gchEvents = GCHandle.Alloc(fpDelegate);
            _eventCallback = Marshal.GetFunctionPointerForDelegate(fpDelegate);

            // Runs before the open call, because that call's arguments include delegates from
            // Callbacks.
            Callbacks.Initialize();

            PInvokeSignatures.Dragon_FI_Open(_eventCallback, initializeSpecifier.NodeAddress, initializeSpecifier.HostTag, initializeSpecifier.HostDevId, mnParms, comPort,
                                             Callbacks.IsdeviceUploadAllowedDelegate, Callbacks.IsFreeVcrOverwriteAllowedDelegate, Callbacks.IsAn013VcrCfgEnabledDelegate);
        }

        public void Shutdown()
        {
            // Closing first keeps the callback alive until the native side is shut down. Freeing a
            // handle that Initialize never allocated throws InvalidOperationException.
            PInvokeSignatures.Dragon_FI_Close();
            _gchEvents.Free();
        }
    }
}
