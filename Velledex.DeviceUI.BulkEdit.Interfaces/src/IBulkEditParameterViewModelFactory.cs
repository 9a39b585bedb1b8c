using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.BulkEdit.Interfaces
{
    /// <summary>
    /// Creates the bulk-edit view model of one parameter.
    /// </summary>
    public interface IBulkEditParameterViewModelFactory
    {
        /// <summary>
        /// Wraps a renderer parameter view model.
        /// </summary>
        IBulkEditParameterViewModel CreateViewModel(IParameterViewModel rendererParameterViewModel, ILogger logger);

        /// <summary>
        /// Creates the renderer view model of a client parameter and wraps it.
        /// </summary>
        IBulkEditParameterViewModel CreateViewModel(IParameterBase parameter, ILogger logger);
    }
}
