/*
 * Represents a top-level menu item backed by one functional group, holding its layout style, menu
 * source type, renderer behaviour and an optional parameter list provider. Both constructors pass
 * the group's BrowsePath to the base, so a null group throws before any field is set. All state is
 * read-only after construction.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceModel.Core.Models
{
    public class DeviceTopLevelMenuItem : TopLevelMenuItem, IDeviceTopLevelMenuItem
    {
        private readonly LayoutStyle _layout;
        private readonly MenuSourceType _menuSourceType;
        private readonly ITopLevelFunctionalGroup _topLevelfunctionalGroup;
        private readonly IParameterModelListProvider _parameterListProvider;
        private readonly IRendererBehavior _rendererBehavior;


        public LayoutStyle Layout => _layout;

        /// <summary>
        /// Set from the constructor parameter named menuType.
        /// </summary>
        public MenuSourceType MenuSourceType => _menuSourceType;

        public ITopLevelFunctionalGroup TopLevelFunctionalGroup => _topLevelfunctionalGroup;

        public IParameterModelListProvider ParameterListProvider => _parameterListProvider;

        public IRendererBehavior RendererBehavior => _rendererBehavior;

        #region Construtor
        /// <summary>
        /// Leaves ParameterListProvider null, so callers of this overload must cope with a missing
        /// provider.
        /// </summary>
        public DeviceTopLevelMenuItem(ITopLevelFunctionalGroup topLevelfunctionalGroup, LayoutStyle layout, MenuSourceType menuType, string label, DeviceMenu menu, IRendererBehavior rendererBehavior, string help = "") 
            : base(menu, label, topLevelfunctionalGroup.BrowsePath, help)
        {
            _topLevelfunctionalGroup = topLevelfunctionalGroup;
            _menuSourceType = menuType;
            _layout = layout;
            _rendererBehavior = rendererBehavior;
        }

        /// <summary>
        /// Same as the first constructor but also stores a parameter list provider; the help text
        /// defaults to empty in both.
        /// </summary>
        public DeviceTopLevelMenuItem(ITopLevelFunctionalGroup topLevelfunctionalGroup, LayoutStyle layout, MenuSourceType menuType, string label, DeviceMenu menu, IRendererBehavior rendererBehavior, IParameterModelListProvider parameterListProvider, string help = "")
            : base(menu, label, topLevelfunctionalGroup.BrowsePath, help)
        {
            _topLevelfunctionalGroup = topLevelfunctionalGroup;
            _menuSourceType = menuType;
            _layout = layout;
            _parameterListProvider = parameterListProvider;
            _rendererBehavior = rendererBehavior;
        } 
        #endregion
    }
}
