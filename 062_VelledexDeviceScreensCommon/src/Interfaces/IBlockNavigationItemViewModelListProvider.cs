using System.Collections.Generic;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// To create navigationItemViewModelList
    /// </summary>
    public interface IBlockNavigationItemViewModelListProvider
    {
        /// <summary>
        /// To CreateNavigationItem List
        /// </summary>
        /// <param name="specifier">IBuildMenuListSpecifier</param>
        /// <param name="blockMenuInformationList">An instance of IEnumerable&lt;IBlockMenuInformation&gt;</param>
        /// <param name="rootMenuLabel">string</param>
        /// <param name="navigationItemPath">string</param>
        /// <param name="menu">DeviceMenu</param>
        /// <param name="saveCancelServices">ISaveCancelServices</param>
        /// <returns>An instance of IEnumerable&lt;INavigationItemViewModel&gt;</returns>
        IEnumerable<INavigationItemViewModel> CreateNavigationItemList(IBuildMenuListSpecifier specifier,
                                                                      IEnumerable<IBlockMenuInformation> blockMenuInformationList,
                                                                      string rootMenuLabel,
                                                                      string navigationItemPath,
                                                                      DeviceMenu menu,
                                                                      ISaveCancelServices saveCancelServices);
    }
}
