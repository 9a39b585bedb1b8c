using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// Specifier for creating and updating a comparison between two top-level functional group-based menu.
    /// </summary>
    public class CompareTopLevelBasedRootMenuSpecifier : TopLevelBasedRootMenuSpecifier
    {
        #region Fields

        /// <summary>
        /// This holds the second device; the first is passed to the base class and kept there.
        /// </summary>
        private ITopLevelFunctionalGroup _compareToTopLevelFunctionalGroup;
        #endregion

        #region Construtor

        /// <summary>
        /// Gets the second top-level group for comparison.
        /// </summary>
        public ITopLevelFunctionalGroup CompareToTopLevelFunctionalGroup
        {
            get { return _compareToTopLevelFunctionalGroup; }
            // The private setter means the compare target can only be set during construction.
            private set { _compareToTopLevelFunctionalGroup = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareTopLevelBasedRootMenuSpecifier"/> class.
        /// </summary>
        /// <param name="compareFromTopLevelFunctionalGroup">The <see cref="ITopLevelFunctionalGroup"/> which represents the primary comparison device.</param>
        /// <param name="compareToTopLevelFunctionalGroup">The <see cref="ITopLevelFunctionalGroup"/> which represents the secondary comparison device.</param>
        /// <param name="layoutFormat">The <see cref="LayoutFormat"/> to use when building the root menu.</param>
        /// <param name="menuSourceType">The MenuSourceType.</param>
        /// <param name="selectedRootMenuOnStartup">The device screen menu (if any) to be selected when the root menu is loaded.</param>
        public CompareTopLevelBasedRootMenuSpecifier(ITopLevelFunctionalGroup compareFromTopLevelFunctionalGroup, ITopLevelFunctionalGroup compareToTopLevelFunctionalGroup, LayoutFormat layoutFormat, MenuSourceType menuSourceType, Page selectedRootMenuOnStartup)
            : base(compareFromTopLevelFunctionalGroup, layoutFormat, menuSourceType, selectedRootMenuOnStartup, false)
        {
            // This runs after the base constructor, so any argument the base rejects is reported
            // before a null compare-to group is.
            if (compareToTopLevelFunctionalGroup == null)
                throw new ArgumentNullException("compareToTopLevelFunctionalGroup");

            CompareToTopLevelFunctionalGroup = compareToTopLevelFunctionalGroup;
        }
        #endregion Construtor
    }
}
