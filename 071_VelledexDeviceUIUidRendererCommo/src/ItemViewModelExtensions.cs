using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// Steps on item view models that every kind of item takes.
    /// </summary>
    public static class ItemViewModelExtensions
    {
        /// <summary>
        /// Ends the item's subscriptions before it is dropped (the caller disposes it).
        /// </summary>
        public static void Cleanup(this IItemViewModel item)
        {
            if (item is ISubscribable subscribable)
            {
                _ = subscribable.UnsubscribeAsync();
            }
        }
    }
}
