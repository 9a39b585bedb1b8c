/*
 * View that is shown as an owned dialog and can enable or disable windows by handle.
 */
using System;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IModalView
    {
        void HandleEnableWindow(IntPtr handle, bool enable, IModalView callingView);

        void ShowAsDialogToOwner();
    }
}
