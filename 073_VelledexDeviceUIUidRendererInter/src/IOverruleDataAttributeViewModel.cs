/*
 * Attribute view model whose data can be overruled locally: it can be set along with a validity
 * flag, reverted, removed, and compared against a cached value.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IOverruleDataAttributeViewModel : IAttributeViewModel,
                                                       IAttributeStatus,
                                                       INotifyValueChange
    {
        void SetValidity(bool isValid);

        void SetData(object data);

        void RevertToPreviousValue();

        void RemoveOverruledData();

        bool IsCurrentDataEqualToCache();
    }
}
