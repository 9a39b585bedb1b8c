/*
 * Adds a save/cancel services reference to the launch data of LaunchUipMessage, with every value
 * set once in the constructor because the setters are private.
 */
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using System;

namespace Velledex.DeviceScreens.Common.Messages
{
    public class LaunchUipWithSaveCancelMessage : LaunchUipMessage
    {
        public ISaveCancelServices SaveCancelServices { get; private set; }

        /// <summary>
        /// No argument is checked, so nulls are kept as given.
        /// </summary>
        public LaunchUipWithSaveCancelMessage(Guid uipId, string uipLabel, IContent parentContent, UipContext uipContext, ISaveCancelServices saveCancelServices) : base(uipId, uipLabel, parentContent, uipContext)
        {
            this.SaveCancelServices = saveCancelServices;
        }
    }
}
