/*
 * Refreshes root navigation children from either a selected node or a node view, given the
 * previously selected item path. It also checks whether a view is loaded and reinitializes a
 * configure root menu.
 */
using Velledex.CCS.Client.Interfaces;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface ISingleNodeRootNavigationItemTopLevelUpdater
    {
        Task RefreshChildrenAsync(ISelectedNodeInformation selectedNodeInformation, string previouslySelectedNavigationItem);

        Task RefreshChildrenAsync(IView nodeView, string previouslySelectedNavigationItem);

        bool IsNodeViewLoaded(IView view);

        Task ReinitializeRootMenuAsync(ISelectedNodeInformation selectedNodeInformation, IRootNavigationItemViewModel configRootnavigationItemViewModel, string previouslySelectedNavigationItem);
    }
}
