namespace Velledex.DeviceUI.BulkEdit.Interfaces
{
    /// <summary>
    /// Creates the top-level bulk-edit renderer for one kind of bulk edit.
    /// </summary>
    public interface IBulkEditBootstrapper
    {
        /// <summary>
        /// Builds the top-level bulk-edit renderer for <paramref name="type"/>.
        /// </summary>
        IBulkEditUidRenderer Bootstrap(BulkEditType type, IBulkEditParameterViewModelFactory bulkEditParameterViewModelFactory,
                                       IBulkEditParameterViewModelListProvider bulkEditParameterViewModelListProvider, IBulkEditHostCallback hostCallback);
    }
}
