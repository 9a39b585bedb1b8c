namespace Velledex.DeviceModel.Core.Models
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    ///     This class contains all the information required to build the UI for the device level interface for an item in a left hand control menu while in device compare mode.
    /// </summary>
    /// <seealso cref="DeviceTopLevelMenuItem" />
    public class CompareDeviceTopLevelMenuItem : DeviceTopLevelMenuItem
    {
        /// <summary>
        /// The functional group of the compared device is kept apart from the one the base item
        /// receives.
        /// </summary>
        private readonly ITopLevelFunctionalGroup compareTopLevelFunctionalGroup;

        /// <summary>
        ///     Gets the compare top level functional group.
        /// </summary>
        /// <value>
        ///     The compare top level functional group.
        /// </value>
        public ITopLevelFunctionalGroup CompareTopLevelFunctionalGroup
        {
            get
            {
                return this.compareTopLevelFunctionalGroup;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="CompareDeviceTopLevelMenuItem" /> class.
        /// </summary>
        /// <param name="compareTopLevelfunctionalGroup">The compare top level functional group.</param>
        /// <param name="topLevelfunctionalGroup">The top level functional group.</param>
        /// <param name="layout">The UI layout.</param>
        /// <param name="menuType">Type of the menu <see cref="MenuSourceType"/>.</param>
        /// <param name="label">The label.</param>
        /// <param name="menu">The menu <see cref="DeviceMenu"/>.</param>
        /// <param name="help">The help.</param>
        /// <param name="compareRendererBehavior">The renderer behavior <see cref="ICompareRendererBehavior"/>.</param>
        public CompareDeviceTopLevelMenuItem(
            ITopLevelFunctionalGroup compareTopLevelfunctionalGroup,
            ITopLevelFunctionalGroup topLevelfunctionalGroup,
            LayoutStyle layout,
            MenuSourceType menuType,
            string label,
            DeviceMenu menu,
            string help,
            ICompareRendererBehavior compareRendererBehavior) : base(topLevelfunctionalGroup, layout, menuType, label, menu, compareRendererBehavior, help)
        {
            // Stored as given, with no null check.
            this.compareTopLevelFunctionalGroup = compareTopLevelfunctionalGroup;
        }
    }
}
