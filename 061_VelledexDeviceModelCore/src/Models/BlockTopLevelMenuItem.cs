namespace Velledex.DeviceModel.Core.Models
{
    using System.Collections.Generic;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    ///     This class contains all the information required to build the UI for the block level interface for an item in a left hand control menu.
    /// </summary>
    /// <seealso cref="TopLevelMenuItem" />
    public class BlockTopLevelMenuItem : TopLevelMenuItem, IBlockTopLevelMenuItem
    {
        /// <summary>
        /// The list is kept by reference, so items the caller adds or removes later show up in
        /// Items.
        /// </summary>
        private readonly List<IBlockMenuItem> menuItems;
        private readonly IRendererBehavior rendererBehavior;

        /// <summary>
        ///     Gets all the items in this top level menu.
        /// </summary>
        public List<IBlockMenuItem> Items
        {
            get
            {
                return this.menuItems;
            }
        }

        /// <summary>
        ///     Gets the renderer behavior.
        /// </summary>
        /// <value>
        ///     The Ui layout renderer.
        /// </value>
        public IRendererBehavior RendererBehavior
        {
            get
            {
                return this.rendererBehavior;
            }
        }
               
        /// <summary>
        ///     Initializes a new instance of the <see cref="BlockTopLevelMenuItem" /> class.
        /// </summary>
        /// <param name="menuItems">The collection of menu items that should appear in the left hand control menu.</param>
        /// <param name="label">The label for this object in human readable form.</param>
        /// <param name="menu">The device menu that maps to the top level menu defined in the top level menu.</param>
        /// <param name="rendererBehavior">The UidRenderer <see cref="IRendererBehavior"/>.</param> 
        /// <param name="browsePath">The CCS navigation information for class object.</param>
        /// <param name="help">The help text.</param>
        public BlockTopLevelMenuItem(
            List<IBlockMenuItem> menuItems,
            string label,
            DeviceMenu menu,
            IRendererBehavior rendererBehavior,
            string browsePath, 
            string help = "") : base(menu, label, browsePath, help)
        {
            this.menuItems = menuItems;
            this.rendererBehavior = rendererBehavior;
        }
    }
}
