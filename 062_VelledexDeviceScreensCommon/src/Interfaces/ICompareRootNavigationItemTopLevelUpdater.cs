using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to Refresh the Root and children navigation item view model for Compare tree
    /// </summary>
    public interface ICompareRootNavigationItemTopLevelUpdater
    {
        /// <summary>
        /// To Update the Navigation Item Information and Children for the Root NavigationItemViewModel
        /// </summary>
        /// <param name="selectedNodeInformations">An instance of List&lt;ISelectedNodeInformation&gt;</param>
        /// <param name="rootNavigationItemViewModel">An instance of IRootNavigationItemViewModel</param>
        /// <param name="selectedNavigationItemPath">string</param>
        Task RefreshChildrenAsync(List<ISelectedNodeInformation> selectedNodeInformations, IRootNavigationItemViewModel rootNavigationItemViewModel, string selectedNavigationItemPath);
    }
}
