/*
 * Contract for items that record error states and forward them to another error callback, which is
 * registered through SetErrorNotificationCallback.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using System.Collections.Generic;

    public interface IItemErrorCallback
    {
        IItemErrorCallback ErrorCallback { get; }

        void SetErrorState(ErrorState errorState, bool willNotify = true);

        void SetErrorNotificationCallback(IItemErrorCallback cb);

        void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T  itemViewModel);
    }
}
