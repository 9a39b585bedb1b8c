/*
 * Disposable menu entry view model with a display name, a command to run, a settable collection of
 * sub-menu entries and an enabled flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IMenuActionItemViewModel : IMenuItemViewModel, IDisposable
    {
        string DisplayName { get; set; }

        ICommand Action { get; set; }

        ObservableCollection<IMenuItemViewModel> SubMenuActions { get; set; }

        bool IsMenuItemEnabled { get; set; }
    }
}
