/*
 * Lets an attribute view model report an attribute back to its owner.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IAttributeNotificationCallback
    {
        void Notify(IAttributeViewModel attribute);
    }
}
