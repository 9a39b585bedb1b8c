/*
 * Base for context-menu item view models; its change-notifying IsSeparator flag lets one submenu
 * collection hold both action items and separators.
 */
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceScreens.ViewModel.ContextMenu
{
    public abstract class ContextMenuItemViewModelBase : BaseViewModel, IMenuItemViewModel
    {
        private bool _isSeparator;

        public bool IsSeparator
        {
            get => _isSeparator;
            set => RaiseAndSetIfChanged(nameof(IsSeparator), ref _isSeparator, value);
        }
    }
}
