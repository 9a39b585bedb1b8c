/*
 * Holds a menu source type and a top-level functional group, both fixed at construction and
 * exposed read-only as an IMenuInformation.
 */
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class TopLevelMenuInformation : IMenuInformation
    {
        private readonly MenuSourceType _menuSourceType;
        // ReSharper disable once InconsistentNaming
        private readonly ITopLevelFunctionalGroup _topLevelFunctionalGroup;

        public MenuSourceType SourceType
        {
            get { return _menuSourceType; }
        }

        public ITopLevelFunctionalGroup TopLevelFunctionalGroup
        {
           get { return _topLevelFunctionalGroup; }
        }

        /// <summary>
        /// Neither argument is checked, so a null group is stored and later returned as null by
        /// TopLevelFunctionalGroup.
        /// </summary>
        public TopLevelMenuInformation(MenuSourceType menuSourceType, ITopLevelFunctionalGroup topLevelFunctionalGroup)
        {
            _menuSourceType = menuSourceType;
            _topLevelFunctionalGroup = topLevelFunctionalGroup;
        }
    }
}
