namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The registry of attribute view model factories that the parameter view models are created with.
    /// </summary>
    public interface IAttributeViewModelFactoryRegistry
    {
    }
}
