using System;
using System.Collections.ObjectModel;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This interface exposes the menu items for the context menu.
    /// </summary>
    public interface IContextMenuViewModel : IDisposable
    {
        /// <summary>
        /// The collection of items to be displayed in the context menu.
        /// </summary>
        ObservableCollection<IMenuItemViewModel> MenuItems { get; set; }

        /// <summary>
        /// Specifies whether or not the context menu is actually visible.
        /// </summary>
        bool IsVisible { get; set; }
    }
}
