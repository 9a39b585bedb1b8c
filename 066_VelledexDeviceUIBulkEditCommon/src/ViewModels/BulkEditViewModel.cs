/*
 * Declares a bulk-edit view model whose only member is an empty public parameterless constructor,
 * so its instances hold no state.
 */
namespace Velledex.DeviceUI.BulkEdit.Common.ViewModels
{
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.BulkEdit.Common.Behavior;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;

    public class BulkEditViewModel
    {
        public BulkEditViewModel()
        {
        }
    }
}
