using System;
using System.Collections.Generic;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// What the root menu of an FF device's configure-for-bulk-transfer menu is built from: the device's blocks,
    /// the menu source type and the layout format.
    /// </summary>
    public class FfConfigureForBulkTransferRootMenuSpecifier : IRootNavigationMenuSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FfConfigureForBulkTransferRootMenuSpecifier"/> class.
        /// </summary>
        public FfConfigureForBulkTransferRootMenuSpecifier(IEnumerable<IBlockMenuInformation> blockMenuInformationList, LayoutFormat layoutFormat, MenuSourceType menuSourceType)
        {
            this.BlockMenuInformationList = blockMenuInformationList ?? throw new ArgumentNullException(nameof(blockMenuInformationList));
            this.LayoutFormat = layoutFormat;
            this.MenuSourceType = menuSourceType;
        }

        /// <summary>Gets the device's blocks.</summary>
        public IEnumerable<IBlockMenuInformation> BlockMenuInformationList { get; }

        /// <summary>Gets the layout format.</summary>
        public LayoutFormat LayoutFormat { get; }

        /// <summary>Gets the menu source type.</summary>
        public MenuSourceType MenuSourceType { get; }
    }
}
