/*
 * Bundles the inputs a menu builder needs: the view whose blocks are read, the device menus to
 * build in order, and the menu rules that are tried in list order. Everything is set once in the
 * constructor and exposed through read-only properties.
 */
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.Models
{
    public class MenuBuilderSpecifier : IMenuBuilderSpecifier
    {
        #region Private Fields 
        private readonly List<IMenuRule> _menuRules;
        private readonly List<DeviceMenu> _menus;
        private readonly IView _view;

        #endregion

        #region Public Properties 

        /// <summary>
        /// The list order sets rule priority, because BlockMenuBuilder stops at the first rule that
        /// matches a block.
        /// </summary>
        public List<IMenuRule> MenuRules
        {
            get { return _menuRules; }
        }

        public List<DeviceMenu> Menus
        {
            get { return _menus; }
        }

        public IView View
        {
            get { return _view; }
        }

        #endregion

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="view"></param>
        /// <param name="deviceMenus"></param>
        /// <param name="menuRules"></param>
        public MenuBuilderSpecifier(IView view, List<DeviceMenu> deviceMenus, List<IMenuRule> menuRules)
        {
            // The lists are stored by reference rather than copied, so later changes made by the
            // caller are visible to builders.
            _view = view;
            _menus = deviceMenus;
            _menuRules = menuRules;
        }

    }
}
