using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface defining access to properties on a parameter data point.
    /// </summary>
    public interface IParameterDataPoint:
        IItemViewModelDataInitialization
    {
        /// <summary>
        /// Gets or sets the value associated with the parameter data point.
        /// </summary>
        ISimpleValueAttributeViewModel Value { get; set; }

        /// <summary>
        /// Gets the underlying UID parameter model.
        /// </summary>
        IUidParameter UidParameter { get; }

        /// <summary>
        /// Notification callback for data point update.
        /// </summary>
        IDataPointUpdatedNotifcationCallback DataPointUpdatedNotificationCallback { get; set; }
    }
}
