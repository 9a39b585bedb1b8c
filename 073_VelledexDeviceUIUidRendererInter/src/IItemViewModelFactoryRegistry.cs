/*
 * Looks up a view model factory by key; the in and out variance allows wider key or narrower
 * factory types.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IItemViewModelFactoryRegistry<in TKeyType, out TViewModelFactory>
    {
        TViewModelFactory GetViewModelFactory(TKeyType key);
    }
}
