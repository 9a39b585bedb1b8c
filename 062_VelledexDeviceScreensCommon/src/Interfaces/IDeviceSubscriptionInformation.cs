using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Store the device information for subscription
    /// </summary>
    public interface IDeviceSubscriptionInformation
    {
        /// <summary>
        /// Gets or sets the device node
        /// </summary>
        IView DeviceView { get; set; }

        /// <summary>
        /// Gets or sets the status for subscription.
        /// </summary>
        Status DeviceSubscriptionStatus { get; set; }

        /// <summary>
        /// Gets or sets the subscription id for the device.
        /// </summary>
        SubscriptionId DeviceSubscriptionId { get; set; }

        /// <summary>
        /// Gets or sets the subscribe to model gone result from data provider.
        /// </summary>
        SubscribeToModelGoneResult DeviceNotifySubscriptionGoneResult { get; set; }

        /// <summary>
        /// Gets the device modified parameter list
        /// </summary>
        List<SingleResult<IParameter>> DeviceModifiedParameterList { get; }

        /// <summary>
        /// Try to set the device's modified parameter list, 
        /// and save the timestamp when a new modified list is passed in
        /// </summary>
        bool TrySetDeviceModifiedParameterList(System.DateTime timeStamp, List<SingleResult<IParameter>> modifiedList);

        /// <summary>
        /// To Check Edit In Progress
        /// </summary>
        bool IsEditInProgress();
    }
}
