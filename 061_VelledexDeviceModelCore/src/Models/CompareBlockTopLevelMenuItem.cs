namespace Velledex.DeviceModel.Core.Models
{
    using System.Collections.Generic;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    ///     This class contains all the information required to build the UI for the block level interface for an item in a left hand control menu while in device compare mode.
    /// </summary>
    /// <seealso cref="BlockTopLevelMenuItem" />
    public class CompareBlockTopLevelMenuItem : BlockTopLevelMenuItem
    {
        /// <summary>
        /// The items in compare mode sit next to the inherited Items list; the two lists are
        /// separate and are not required to match in length.
        /// </summary>
        private readonly List<IBlockMenuItem> compareMenuItems;

        /// <summary>
        ///     Gets the compare items.
        /// </summary>
        /// <value>
        ///     The compare items.
        /// </value>
        public List<IBlockMenuItem> CompareItems
        {
            get
            {
                return this.compareMenuItems;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="CompareBlockTopLevelMenuItem" /> class.
        /// </summary>
        /// <param name="compareMenuItems">The collection of compare menu items that should appear in the left hand control menu.</param>
        /// <param name="menuItems">The collection of menu items that should appear in the left hand control menu.</param>
        /// <param name="label">The label for this object in human readable form.</param>
        /// <param name="menu">The device menu that maps to the top level menu defined in the top level menu.</param>
        /// <param name="browsePath">The CCS navigation information for class object.</param>
        /// <param name="help">The help text.</param>
        /// <param name="compareRendererBehavior">The compare renderer.</param>
        public CompareBlockTopLevelMenuItem(
            List<IBlockMenuItem> compareMenuItems,
            List<IBlockMenuItem> menuItems,
            string label,
            DeviceMenu menu,
            string browsePath,
            string help,
            ICompareRendererBehavior compareRendererBehavior) : base(menuItems, label, menu, compareRendererBehavior, browsePath, help)
        {
            // The compare list is stored without a null check or copy, and is not validated
            // against menuItems.
            this.compareMenuItems = compareMenuItems;
        }
    }
}
