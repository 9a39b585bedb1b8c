/*
 * Image view model that takes on item, layout, subscription and sub-window roles. Its help, link,
 * validity and image data are attribute view models, while its label is a plain string.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IImageViewModel : IItemViewModel, ILayoutItem, ISubscribable, IItemViewModelDataInitialization, ISubWindowViewModel, IContainSubWindowCallback, IUipLaunchCallback, IAttributeNotificationCallback
    {
        string Label { get; set; }
        IAttributeViewModel Help { get; set; }
        IAttributeViewModel HasLink { get; set; }
        IAttributeViewModel Validity { get; set; }
        IAttributeViewModel ImageData { get; set; }
        bool IsInLineImage { get; }
    }
}
