/*
 * Extends the menu builder specifier with a second view to compare against. The base class keeps
 * the primary view, menus and rules, and this class stores the compare view read-only.
 */
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.Models
{
    public class CompareMenuBuilderSpecifier : MenuBuilderSpecifier
    {
        public IView CompareView => _compareView;

        private readonly IView _compareView;

        /// <summary>
        /// Compare top level menu builder specifier.
        /// </summary>
        public CompareMenuBuilderSpecifier(IView view, IView compareView, List<DeviceMenu> deviceMenus,
                                   List<IMenuRule> menuRules) :base(view, deviceMenus, menuRules){
            _compareView = compareView;
        }
    }
}
