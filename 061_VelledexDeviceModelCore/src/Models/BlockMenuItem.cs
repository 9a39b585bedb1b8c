namespace Velledex.DeviceModel.Core.Models
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    ///     This class contains all the information required to build the UI for the block level interface for an item in a left hand control menu.
    /// </summary>
    /// <seealso cref="BlockTopLevelMenuItem" />
    public class BlockMenuItem : TopLevelMenuItem, IBlockMenuItem
    {
        /// <summary>
        /// Besides what the base class holds, this item keeps its layout, block and renderer, so
        /// one menu entry carries everything needed to render its page.
        /// </summary>
        private readonly LayoutStyle layout;
        private readonly IUidLayout uidLayout;
        private readonly MenuSourceType menuType;
        private readonly IBlockItem blockItem;
        private readonly ITopLevelFunctionalGroup topLevelFunctionalGroup;
        private readonly IRendererBehavior rendererBehavior;
          
        /// <summary>
        ///     Gets the layout style.
        /// </summary>
        public LayoutStyle MenuLayout
        {
            get
            {
                return this.layout;
            }
        }

        /// <summary>
        ///     Gets the UID layout that represents the content of the parameter page that should appear in a left hand control menu.
        /// </summary>
        /// <value>
        ///     The UID layout that represents the content of the parameter page that should appear in a left hand control menu.
        /// </value>
        public IUidLayout UidLayout
        {
            get
            {
                return this.uidLayout;
            }
        }

        /// <summary>
        ///     Gets the type of the menu.
        /// </summary>
        public MenuSourceType MenuSourceType
        {
            get
            {
                return this.menuType;
            }
        }

        /// <summary>
        ///     Gets the block item.
        /// </summary>
        public IBlockItem BlockItem
        {
            get
            {
                return this.blockItem;
            }
        }

        /// <summary>
        ///     Gets the top level functional group.
        /// </summary>
        public ITopLevelFunctionalGroup TopLevelFunctionalGroup
        {
            get
            {
                return this.topLevelFunctionalGroup;
            }
        }

        /// <summary>
        ///     Gets the renderer behavior.
        /// </summary>
        /// <value>
        ///     The renderer behavior <see cref="IRendererBehavior"/>.
        /// </value>
        public IRendererBehavior RendererBehavior
        {
            get
            {
                return this.rendererBehavior;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="BlockMenuItem" /> class.
        /// </summary>
        /// <param name="uidLayout">The UID layout.</param>
        /// <param name="layout">The layout style</param>
        /// <param name="menuType">
        ///     <para>Type of the menu.  This enum helps to identify if this menu item is part</para>
        ///     <para>of a top level menu, a left hand control menu, or a right hand control menu.</para>
        /// </param>
        /// <param name="label">The label for this object in human readable form</param>
        /// <param name="menu">
        ///     <para>The device menu. This enum can be used to narrow the information</para>
        ///     <para>that is used to populate a left hand and right hand control menu.</para>
        /// </param>
        /// <param name="blockItem">
        ///     The block item. The block item is what provides all the information related to a block.
        /// </param>
        /// <param name="help">Help information for this element in human readable form</param>
        /// <param name="topLevelFunctionalGroup">The top level functional group.</param>
        /// <param name="rendererBehavior">The renderer to be used when rendering the UidLayout for this menu item <see cref="IRendererBehavior"/>.</param>
        public BlockMenuItem(
            IUidLayout uidLayout,
            LayoutStyle layout,
            MenuSourceType menuType,
            string label, 
            DeviceMenu menu,
            IBlockItem blockItem,
            ITopLevelFunctionalGroup topLevelFunctionalGroup,
            string help,
            IRendererBehavior rendererBehavior):
            base(menu, label, topLevelFunctionalGroup.BrowsePath, help)
        {
            // The other arguments are stored without checks, so null layouts, block items or
            // renderers are kept and returned as they are.
            this.uidLayout = uidLayout;
            this.layout = layout;
            this.menuType = menuType;
            this.blockItem = blockItem;
            this.topLevelFunctionalGroup = topLevelFunctionalGroup;
            this.rendererBehavior = rendererBehavior;
        }
    }
}
