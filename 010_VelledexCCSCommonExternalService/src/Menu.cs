/*
 * Models a labelled menu that is itself a menu item, so menus can nest inside one another through
 * Items.
 */
#region Using Directives

using System.Collections.Generic;

using Velledex.CCS.Common.Data;
#endregion Using Directives

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    public class Menu : IMenuItem
    {
        private string label;

        private List<IMenuItem> items;

        private MenuStyleEnum menuStyle;

        public string Label
        {
            get { return this.label; }
            set { this.label = value; }
        }

        public List<IMenuItem> Items
        {
            get { return this.items; }
            // The list reference is fixed after construction, but its contents can still be
            // changed.
            private set { this.items = value; }
        }

        public MenuStyleEnum MenuStyle
        {
            get { return this.menuStyle; }
            set { this.menuStyle = value; }
        }

        /// <summary>
        /// Sets the defaults: an empty item list, table style and an empty label, so none of them
        /// starts null.
        /// </summary>
        public Menu()
        {
            this.Items = new List<IMenuItem>();
            this.MenuStyle = MenuStyleEnum.Table;
            this.Label = string.Empty;
        }

    }
}
