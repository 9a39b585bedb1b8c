using System;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This interface defines the callback information used for the populate items callbacks
    /// e.g. EndPopulateItems(IAsyncResult ar) 
    /// </summary>
    public interface IPopulateItemsCallbackInfo
    {
        /// <summary>
        /// This returns the async result.
        /// </summary>
        IAsyncResult AsyncResult { get; }
    }
}
