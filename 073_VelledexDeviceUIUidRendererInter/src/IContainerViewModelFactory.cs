namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Container View Model factory Interface
    /// </summary>
    public interface IContainerViewModelFactory
    {
        /// <summary>
        ///  Extract the base node and create a container view model.
        /// </summary>
        /// <returns>Container view model</returns>
        IItemViewModel CreateContainerViewModel();
    }
}
