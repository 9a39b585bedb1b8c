using System;
using System.Threading.Tasks;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes
{
    /// <summary>
    /// An attribute that no node stands behind (the default axes of charts and graphs): it holds
    /// the value it is given, has nothing to read or subscribe to, and tells its value-change
    /// callback when the value is set anew.
    /// </summary>
    public class DefaultAttributeViewModel : BaseViewModel, IAttributeViewModel
    {
        private object data;
        private bool isError;

        public DefaultAttributeViewModel(string name, object data)
        {
            Name = name;
            this.data = data;
            Status = new Status(null, StatusType.Success, true);
        }

        public string Name { get; }

        /// <summary>The value; setting another value raises PropertyChanged and tells the value-change callback.</summary>
        public object Data
        {
            get => data;
            set
            {
                if (Equals(data, value))
                {
                    return;
                }

                data = value;
                OnPropertyChanged(nameof(Data));
                NotifyValueChangeCallback?.NotifyValueChange(Name);
            }
        }

        public Status Status { get; }

        public IAttributeNotificationCallback PropertyErrorNotificationCallback { get; set; }

        public INotifyValueChangeCallback NotifyValueChangeCallback { get; set; }

        public SubscriptionId SubscriptionId => null;

        public bool IsError => isError;

        public bool IsSubscriptionActive => false;

        public bool IsSubscribable => false;

        public void SetIsError(bool isError)
        {
            this.isError = isError;
        }

        public void SetSubscriptionState(bool isSubscriptionActive, bool isSubscribable)
        {
        }

        /// <summary>Nothing to subscribe to: always true.</summary>
        public Task<bool> SubscribeAsync() => Task.FromResult(true);

        public Task<bool> UnsubscribeAsync() => Task.FromResult(true);

        /// <summary>The value held (there is nothing to read again).</summary>
        public Task<Tuple<bool, object>> GetDataAsync(bool bRefresh) => Task.FromResult(new Tuple<bool, object>(true, Data));

        public void Dispose()
        {
            NotifyValueChangeCallback = null;
            PropertyErrorNotificationCallback = null;
        }
    }
}
