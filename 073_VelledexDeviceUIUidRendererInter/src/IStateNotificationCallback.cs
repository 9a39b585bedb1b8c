/*
 * Receives an item's new state, given as an ItemState value.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IStateNotificationCallback
    {
        void Notify(ItemState state);
    }
}
