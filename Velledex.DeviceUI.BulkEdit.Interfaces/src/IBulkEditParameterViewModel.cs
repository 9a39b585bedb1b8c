using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.BulkEdit.Interfaces
{
    /// <summary>
    /// One parameter of a bulk-edit list: wraps the renderer's parameter view model.
    /// </summary>
    public interface IBulkEditParameterViewModel : ISubscribable, IItemViewModelDataInitialization
    {
        /// <summary>
        /// The renderer's view model of the parameter.
        /// </summary>
        IParameterViewModel ParameterRendererViewModel { get; }
    }
}
