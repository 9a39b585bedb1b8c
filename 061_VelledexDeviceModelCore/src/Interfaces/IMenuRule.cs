using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using System.Collections.Generic;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceModel.Core.Interfaces
{
    /// <summary>
    /// Menu Rule determines the Layout and the Menu Source type for a given Menu.
    /// </summary>
    public interface IMenuRule
    {
        /// <summary>
        /// Determines the Layout of a Menu.
        /// </summary>
        /// <returns>The <see cref="LayoutStyle"/>.</returns>
        LayoutStyle GetMenuLayout();

        /// <summary>
        /// sets layoutstyle of a Menu.
        /// </summary>
        /// <param name="layoutStyle">The layout style.</param>
        void SetMenuLayout(LayoutStyle layoutStyle);

        /// <summary>
        /// Determines the Source type of a Menu.
        /// </summary>
        /// <returns>The <see cref="MenuSourceType"/>.</returns>
        MenuSourceType GetMenuType();

        /// <summary>
        /// Find Top Level Functional group which is either Basic Device Variables or Essential Variables.
        /// </summary>
        /// <param name="functionalGroups">The list of <see cref="ITopLevelFunctionalGroup"/>.</param>
        /// <param name="menu">The Menu specified.</param>
        /// <returns>The Top level functional group representing the device menu.</returns>
        ITopLevelFunctionalGroup TryGetMenu(List<ITopLevelFunctionalGroup> functionalGroups, DeviceMenu menu);

        /// <summary>
        /// Try to get the root menu based on UID renderer behavior.
        /// </summary>
        /// <param name="functionalGroups">The list of <see cref="ITopLevelFunctionalGroup"/>.</param>
        /// <param name="rootMenu">root menu label</param>
        /// <returns>Root menu functional group</returns>
        ITopLevelFunctionalGroup TryGetMenu(List<ITopLevelFunctionalGroup> functionalGroups, string rootMenu);

        /// <summary>
        /// Gets the menu layout from UID.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="functionalGroup">The functional group.</param>
        /// <returns>The <see cref="LayoutStyle"/>.</returns>
        LayoutStyle GetMenuLayoutFromUid(IDeviceDataSource dataSource, ITopLevelFunctionalGroup functionalGroup);

        /// <summary>
        /// Gets the behavior.
        /// </summary>
        /// <returns>behavior</returns>
        IRendererBehavior GetBehavior();
    }
}
