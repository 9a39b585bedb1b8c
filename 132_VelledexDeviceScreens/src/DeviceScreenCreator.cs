/*
 * Validates a device screen request, checks it against the host options, then asks the factory for
 * a screen object. That object gets the request's nodes, providers and contexts and is returned to
 * the caller as its callback. A null request or a null or empty node list is thrown back to the
 * caller. A request the host options forbid, or any exception while creating or starting the
 * screen, is shown to the user as a modal error popup instead, and the method returns null. The
 * host option check runs before any screen is created.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Factory;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.View;
using Velledex.DeviceScreens.ViewModel;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ConfigCommon = Velledex.DeviceScreens.Common.LanguageResource.DeviceScreenResource;

namespace Velledex.DeviceScreens
{
    /// <summary>
    /// This class handles creation of all types of DeviceScreens and returns the DeviceScreenCallback.
    /// </summary>
    public class DeviceScreenCreator : IDeviceScreenCreator
    {
        private readonly ILogger logger;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// May be null; IsHostOptionsValid then accepts every request.
        /// </summary>
        private readonly IDeviceScreenHostOptions hostOptions;
        /// <summary>
        /// Must already hold an activator for DeviceScreenMode.FullHosted, the mode
        /// OpenDeviceScreen requests.
        /// </summary>
        private readonly DeviceScreenFactory deviceScreenFactory;

        public DeviceScreenCreator(ILogger logger,
                                   DeviceScreenFactory deviceScreenFactory,
                                   IEventAggregator eventAggregator,
                                   IDeviceScreenHostOptions hostOptions)
        {
            this.logger = logger;
            this.eventAggregator = eventAggregator;
            this.hostOptions = hostOptions;

            this.deviceScreenFactory = deviceScreenFactory;
        }

        /// <summary>
        /// Method to handle the different types of DeviceScreens using Factory design pattern
        /// and returns the DeviceScreenCallback.
        /// </summary>
        public IDeviceScreenCallback OpenDeviceScreen(IDeviceScreenInformation deviceScreenInformation, IDeviceModelProvider modelProvider, IDeviceModelProvider secondaryModelProvider)
        {
            string deviceType = string.Empty;
            // These checks throw to the caller rather than showing a popup, and they guarantee
            // that DeviceNodes[0] exists when the catch block below reads it.
            if (deviceScreenInformation == null)
            {
                throw new ArgumentNullException("deviceScreenInformation");
            }

            if (deviceScreenInformation.DeviceNodes == null)
            {
                throw new InvalidDataException("DeviceNodes cannot be null!");
            }

            if (deviceScreenInformation.DeviceNodes.Count < 1)
            {
                throw new InvalidDataException("DeviceNodes cannot be empty!");
            }

            // A forbidden request is not treated as an exception: IsHostOptionsValid has already
            // logged the reason, the user sees the generic popup, and the caller gets null.
            if (!IsHostOptionsValid(deviceScreenInformation))
            {
                ShowError(ConfigCommon.HostOptionsAndDeviceScreenTypeError, ConfigCommon.DeviceScreenError);
                return null;
            }
            // default device screen Type 
            DeviceScreenMode DeviceScreenMode = DeviceScreenMode.FullHosted;

            try
            {
                int? deviceCount = deviceScreenInformation.DeviceNodes == null
                    ? (int?)null
                    : deviceScreenInformation.DeviceNodes.Count;

                if (deviceCount < 1)
                {
                    throw new InvalidDataException("Device Information List cannot be empty!");
                }

                // The mode is always FullScreen here, whatever DeviceScreenType the request carries;
                // the factory throws KeyNotFoundException if no activator was registered for it,
                // and that lands in the catch below.
                DeviceScreen deviceScreen = (DeviceScreen)this.deviceScreenFactory.CreateDeviceScreen(DeviceScreenMode);

                // The screen gets the request's data plus this creator's event aggregator. The
                // same object is returned as the callback, so an activator that returns something
                // other than a DeviceScreen fails at the cast above with InvalidCastException,
                // which the catch handles.
                deviceScreen.HandleDeviceScreenDisplay(modelProvider,
                                         secondaryModelProvider,
                                         deviceScreenInformation.DeviceNodes,
                                         deviceScreenInformation.DeviceScreenNotifierCallback,
                                         deviceScreenInformation.ModelContext,
                                         deviceScreenInformation.Toolbar,
                                         this.eventAggregator,
                                         deviceScreenInformation.CallContext,
                                         deviceScreenInformation.ModelFactory);

                return deviceScreen;
            }
            catch (Exception ex)
            {
                // The message is chosen from the first node only: Online gives the online launch
                // text, and any other source or a null first node gives the offline text.
                string dsStartFailureText = deviceScreenInformation != null && deviceScreenInformation.DeviceNodes[0] != null && deviceScreenInformation.DeviceNodes[0].NodeViewDataSource == ViewDataSource.Online
                    ? string.Format(ConfigCommon.OnlineDeviceScreenFailedToLaunch, deviceType)
                    : string.Format(ConfigCommon.OfflineConfigureFailedToLaunch, deviceType);
                
                // The failure is logged before ShowError, which does not return until the dialog's
                // ShowDialog call does.
                this.logger.Log(new LogEntry(dsStartFailureText, TraceEventType.Error));
                // The exception's message becomes the popup's detail text under the chosen header.
                ShowError(dsStartFailureText, ConfigCommon.DeviceScreenError, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Show a error message
        /// </summary>
        /// <param name="errorHeader">Error header to display</param>
        /// <param name="errorModule">Error module</param>
        /// <param name="errormessage">Error Message</param>
        private void ShowError(string errorHeader, string errorModule, string errormessage = null)
        {
            // The title comes from the DeviceScreen resource, and the popup has Error severity and
            // a single OK button. The detail text is null when the caller omits it.
            var popUpModelView = new DeviceScreenPopUpWindowViewModel(Common.LanguageResource.DeviceScreenResource.DeviceScreen, errorModule, errorHeader, PopoUpMessageSeverity.Error, PopUpMessageButton.OK, errormessage, false);
            PopUpDialog popUpCoordinationView = new PopUpDialog()
            {
                DataContext = popUpModelView
            };
            // The calling thread waits here until ShowDialog returns.
            popUpCoordinationView.ShowDialog();
        }

        /// <summary>
        /// Public, so a host can run the same check before calling OpenDeviceScreen. Only two
        /// combinations are rejected. For example, a Compare request with Offline disabled passes
        /// the first test and is rejected only if Compare is also among the disabled menus.
        /// </summary>
        public bool IsHostOptionsValid(IDeviceScreenInformation dsInfo)
        {
            //validate all of host options here
            if (this.hostOptions != null)
            {
                //if offline is disabled for an offline DeviceScreen log error and return
                List<ViewDataSource> configViewOptions = this.hostOptions.DisabledTimeConfigurations();
                // An Offline request is blocked only when Offline appears in the disabled time
                // configurations; Online requests are never checked here.
                if (configViewOptions.Contains(ViewDataSource.Offline) && dsInfo.DeviceScreenType == DeviceScreenType.Offline)
                {
                    string msg = "Invalid Host Options: Offline is disabled but creating an offline DeviceScreens";
                    this.logger.Log(new LogEntry(msg, TraceEventType.Error));
                    return false;
                }
                List<DeviceMenu> disabledMenus = this.hostOptions.DisabledMenuNavigationItems();
                if (disabledMenus.Contains(DeviceMenu.Compare) && dsInfo.DeviceScreenType == DeviceScreenType.Compare)
                {
                    string msg = "Invalid Host Options: Compare is disabled but creating a Compare DeviceScreens";
                    this.logger.Log(new LogEntry(msg, TraceEventType.Error));
                    return false;
                }
            }
            return true;
        }
    }
}
