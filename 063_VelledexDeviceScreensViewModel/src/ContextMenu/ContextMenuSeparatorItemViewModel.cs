/*
 * A context menu entry whose only role is to draw a divider, marked by setting IsSeparator.
 */
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.ContextMenu
{
    public class ContextMenuSeparatorItemViewModel : ContextMenuItemViewModelBase, IMenuSeparatorItemViewModel
    {
        public ContextMenuSeparatorItemViewModel()
        {
            IsSeparator = true;
        }
    }
}
