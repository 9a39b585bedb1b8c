namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Common.Status;
    using System.Threading.Tasks;
    using Status = CCS.Common.Status.Status;

    /// <summary>
    /// This class defines the interface to allow for subscription.
    /// </summary>
    public interface ISubscribable
    {
        /// <summary>
        /// For subscribable parameters, this will start the subscription process.
        /// </summary>
        Task<Status> InitiateSubscriptionAsync();

        /// <summary>
        /// Ends the subscription started by InitiateSubscriptionAsync.
        /// </summary>
        Task<Status> UnsubscribeAsync();
    }
}
