/*
 * Host-side callback pair, awaited when a parameter's mark for edit or transfer is checked or
 * unchecked.
 */
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IIsMarkedForTransferParameterHostCallback
    {
        Task ParameterMarkedForEditCheckedAsync(IParameterViewModel parameter);

        Task ParameterMarkedForEditUncheckedAsync(IParameterViewModel parameter);
    }
}
