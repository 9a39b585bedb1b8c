/*
 * Menu action entry that also carries the host services and the user action it runs.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IMethodMenuItemViewModel : IMenuActionItemViewModel
    {
        IHostServices ActionHostServices { get; set; }

        IAction UserAction { get; set; }
    }
}
