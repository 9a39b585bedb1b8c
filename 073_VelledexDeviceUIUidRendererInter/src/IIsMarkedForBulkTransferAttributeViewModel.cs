using System.Windows.Input;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The commands report checkbox changes back to the owner.
    /// </summary>
    public interface IIsMarkedForBulkTransferAttributeViewModel: IOverruleDataAttributeViewModel
    {
        /// <summary>
        /// tells the owner that the checkbox has been checked
        /// </summary>
        ICommand IsMarkedForTransferChecked { get; }

        /// <summary>
        /// tells the owner that the checkbox has been unchecked
        /// </summary>
        ICommand IsMarkedForTransferUnchecked { get; }           
    }
}
