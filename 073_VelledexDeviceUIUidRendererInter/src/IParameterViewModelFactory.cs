namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Client.Interfaces;
    /// <summary>
    /// This factory is responsible for generating the parameter item view model factory.
    /// </summary>
    public interface IParameterViewModelFactory
    {
        /// <summary>
        /// This creates the parameter specific item view model.
        /// </summary>
        IParameterViewModel CreateParameterViewModel(IParameterBase uid);
    }
}
