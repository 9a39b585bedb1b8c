/*
 * Creates the item view model for a base node.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Client.Interfaces;

    public interface IMainItemViewModelFactory
    {
        IItemViewModel CreateItemViewModel(IUidBase uid);
    }
}
