/*
 * A page item with a scroll setting, selection and modified flags, and an updatable horizontal
 * span.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IPageContainerViewModel : IItemViewModel, IPageLayout
    {
        void UpdatePageXSpan(ushort updatedXSpan);

        bool IsSelected { get; set; }

        bool IsModified { get; }
    }
}
