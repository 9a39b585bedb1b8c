using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.Interfaces
{
    /// <summary>
    /// Provides access to the IDeviceDatasource which is needed for the decision rule check.
    /// </summary>
    public interface IDeviceDataSource
    {
        /// <summary>
        /// Gets the top level functional groups.
        /// </summary>
        /// <param name="deviceView">The device view.</param>
        /// <returns>List of ITopLevelFunctionalGroups</returns>
        List<ITopLevelFunctionalGroup> GetTopLevelFunctionalGroups(IView deviceView);

        /// <summary>
        /// Gets the blocks.
        /// </summary>
        /// <param name="view">The view scope.</param>
        /// <returns>List of blocks.</returns>
        List<IBlock> GetBlocks(IView view);

        /// <summary>
        /// Gets the blocks info.
        /// </summary>
        /// <param name="view">The view scope.</param>
        /// <returns>List of type IBlockItem</returns>
        List<IBlockItem> GetBlocksInfo(IView view);

        /// <summary>
        /// Gets the UID layout.
        /// </summary>
        /// <param name="topLevelFunctionalGroup">The Top level functional group.</param>
        /// <returns>IUidLayout</returns>
        IUidLayout GetUidLayout(ITopLevelFunctionalGroup topLevelFunctionalGroup);

        /// <summary>
        /// Gets the Menu label.
        /// </summary>
        /// <param name="topLevelFunctionalGroup">The Top level functional group.</param>
        /// <returns>Functional group label string</returns>
        string GetMenuLabel(ITopLevelFunctionalGroup topLevelFunctionalGroup);
    }
}
