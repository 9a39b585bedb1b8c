using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to create the block menu information for the different process variable and diagnostic menus.
    /// </summary>
    public interface IBlockMenuInformationListProvider
    {
        /// <summary>
        /// To get the block configure menu information.
        /// </summary>
        IEnumerable<IBlockMenuInformation> GetBlockConfigureMenuInformation();

        /// <summary>
        /// To get the block diagnostic menu information.
        /// </summary>
        IEnumerable<IBlockMenuInformation> GetBlockDiagnosticMenuInformation();

        /// <summary>
        /// To get the block process variable menu information.
        /// </summary>
        IEnumerable<IBlockMenuInformation> GetBlockProcessVariableMenuInformation();

        /// <summary>
        /// To get the block compare menu information.
        /// </summary>
        /// <returns>An instance of IEnumerable&lt;IBlockMenuInformation&gt;</returns>
        IEnumerable<IBlockMenuInformation> GetBlockCompareMenuInformation();

        /// <summary>
        /// GetBlockConfigureMenuInfoPerView
        /// </summary>
        /// <param name="view">IView</param>
        /// <returns>An instance of IEnumerable&lt;IBlockMenuInformation&gt;</returns>
        IEnumerable<IBlockMenuInformation> GetBlockConfigureMenuInfoPerView(IView view);

        /// <summary>
        /// GetBlockCompareMenuInfoPerView
        /// </summary>
        /// <param name="view">IView</param>
        /// <returns>An instance of IEnumerable&lt;IBlockMenuInformation&gt;</returns>
        IEnumerable<IBlockMenuInformation> GetBlockCompareMenuInfoPerView(IView view);
    }
}
