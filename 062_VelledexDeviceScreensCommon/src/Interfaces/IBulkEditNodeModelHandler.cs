using Velledex.DeviceUI.BulkEdit.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// To get Bulk Edit Parameter Handlers
    /// </summary> 
    public interface IBulkEditNodeModelHandler : INodeModelHandler
    {
        /// <summary>
        /// To retrieve IBulkEditBootstrapper.
        /// </summary>
        IBulkEditBootstrapper BulkEditBootstrapper { get; }

        /// <summary>
        /// To CreateOtherParametersBulkEditUidRenderer
        /// </summary>
        /// <param name="bulkEditParameterViewModelFactory">IBulkEditParameterViewModelFactory</param>
        /// <param name="bulkEditParameterViewModelListProvider">IBulkEditParameterViewModelListProvider</param>
        /// <param name="hostServices">IHostServices</param>
        /// <param name="bulkEditHostCallback">IBulkEditHostCallback</param>
        /// <returns>IBulkEditUidRenderer</returns>
        IBulkEditUidRenderer CreateOtherParametersBulkEditUidRenderer(IBulkEditParameterViewModelFactory bulkEditParameterViewModelFactory,
                                                                      IBulkEditParameterViewModelListProvider bulkEditParameterViewModelListProvider,
                                                                      IHostServices hostServices,
                                                                      IBulkEditHostCallback bulkEditHostCallback);

        /// <summary>
        /// To CreateForTransferBulkEditUidRenderer
        /// </summary>
        /// <param name="bulkEditParameterViewModelFactory">IBulkEditParameterViewModelFactory</param>
        /// <param name="bulkEditParameterViewModelListProvider">IBulkEditParameterViewModelListProvider</param>
        /// <param name="hostServices">IHostServices</param>
        /// <param name="bulkEditHostCallback">IBulkEditHostCallback</param>
        /// <returns>IBulkEditUidRenderer</returns>
        IBulkEditUidRenderer CreateForTransferBulkEditUidRenderer(IBulkEditParameterViewModelFactory bulkEditParameterViewModelFactory,
                                                                  IBulkEditParameterViewModelListProvider bulkEditParameterViewModelListProvider,
                                                                  IHostServices hostServices,
                                                                  IBulkEditHostCallback bulkEditHostCallback);
    }
}
