/*
 * Builds an item view model from a model of type T, which is contravariant.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IItemViewModelFactory<in T>
    {
        IItemViewModel CreateItemViewModel(T uidModel);
    }
}
