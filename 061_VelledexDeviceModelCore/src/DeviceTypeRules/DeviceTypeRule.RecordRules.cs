/*
 * Maps four device kinds to fixed screen rules by subclassing DeviceTypeRule: each returns its own
 * DeviceMenu set and answers visibility checks with constants. All four show the action button;
 * only the offline and online rules override CanDisplayESignature, leaving the other two on the
 * base behaviour.
 */
using System.Collections.Generic;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.DeviceTypeRules
{
    public class HistoricDeviceRule : DeviceTypeRule
    {
        /// <summary>
        /// Builds a new list on every call, so a caller that edits the result does not change later
        /// results.
        /// </summary>
        public override List<DeviceMenu> GetMenus()
        {
            return new List<DeviceMenu>()
            {
                DeviceMenu.Details,
                DeviceMenu.Configure
            };
        }

        public override bool IsActionButtonVisible()
        {
            return true;
        }
    }

    public class OfflineDeviceRule : DeviceTypeRule
    {
        public override List<DeviceMenu> GetMenus()
        {
            // Offline devices get only the monitoring menu, unlike the other three rules.
            return new List<DeviceMenu>() { DeviceMenu.Monitoring };
        }

        public override bool IsActionButtonVisible()
        {
            return true;
        }

        public override bool CanDisplayESignature()
        {
            return true;
        }
    }

    public class OnlineDeviceRule : DeviceTypeRule
    {
        public override List<DeviceMenu> GetMenus()
        {
            // The widest menu set of the four rules, returned in this listed order.
            return new List<DeviceMenu>()
            {
                DeviceMenu.ProcessVariables,
                DeviceMenu.Details,
                DeviceMenu.DeviceDiagnostics,
                DeviceMenu.Maintenance,
                DeviceMenu.Configure
            };
        }

        public override bool IsActionButtonVisible()
        {
            return true;
        }

        public override bool CanDisplayESignature()
        {
            return true;
        }
    }

    public class TemplateDeviceRule : DeviceTypeRule
    {
        public override List<DeviceMenu> GetMenus()
        {
            // Same two menus as the historic rule.
            return new List<DeviceMenu>() { DeviceMenu.Details, DeviceMenu.Configure };
        }

        public override bool IsActionButtonVisible()
        {
            return true;
        }
    }
}
