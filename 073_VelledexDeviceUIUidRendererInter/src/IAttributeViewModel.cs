/*
 * Describes an attribute bound to a data source. It has a name, the latest Data and a Status, and
 * it also carries error and subscription state. It can be subscribed to and unsubscribed from
 * asynchronously, and GetDataAsync reads its data on demand, with the result returned as a bool
 * and object pair. As an IDisposable, the owner must dispose of it.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using System;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IAttributeViewModel : IAttributeStatus, IDisposable, INotifyValueChange
    {
         /// <summary>
        /// Register the status
        /// </summary>
        Status Status { get; }

        IAttributeNotificationCallback PropertyErrorNotificationCallback { get; set; }

        //Getters
        string Name { get; }

        Object Data { get; }

        Task<bool> SubscribeAsync();
        Task<bool> UnsubscribeAsync();
        Task<Tuple<bool, Object>> GetDataAsync(bool bRefresh);

        SubscriptionId SubscriptionId { get;  }
    }
}
