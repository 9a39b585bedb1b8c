using Velledex.DeviceScreens.Interfaces;
using System.Collections.Concurrent;
using System.Windows;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Hosts the navigation tree. It also receives save and cancel updates and can close all open
    /// renderers.
    /// </summary>
    public interface INavigationControlViewModel : IRendererHandler, ISaveCancelCallback
    {
        INodeModelHandlerFactory NodeModelHandlerFactory { get; set; }

        /// <summary>
        /// Concurrent because root menus can be added from background build tasks while the UI
        /// reads them.
        /// </summary>
        ConcurrentDictionary<DeviceMenu, IRootNavigationItemViewModel> RootMenus { get; }

        /// <summary>
        /// Returns the DisplayArea currently selected by user for the given TopLevelMenu
        /// </summary>
        /// <param name="menu"> Menutype</param>
        /// <returns>Returns the DisplayArea Viewmodelinterface with the user selection</returns>
        IDisplayAreaViewModel GetCurrentlySelectedDisplayArea(DeviceMenu menu);

        /// <summary>
        /// Stores the path to restore. RevertSelectedNavigationItemPath returns to it, with
        /// behavior depending on whether the device is connected.
        /// </summary>
        void SetSelectedNavigationItemPath(string navigationItemPath);

        /// <summary>
        /// Gets the path of the navigation item selected last.
        /// </summary>
        string SelectedNavigationItemPath { get; }

        void RevertSelectedNavigationItemPath(bool isDeviceConnected);
    }
}
