/*
 * Maps a screen type, fixed at construction, to the rule that sets that screen's menus,
 * action-button visibility and e-signature flag. GetRule builds a new rule on each call, so
 * callers never share rule state. Unlike the protocol factories, this factory never throws for an
 * unknown value.
 */
#region Using Directives

using Velledex.DeviceModel.Core.DeviceTypeRules;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Interfaces;

#endregion

namespace Velledex.DeviceModel.Core.Factories
{
    public class DeviceTypeRuleFactory : IDeviceTypeRuleFactory
    {
        private readonly DeviceScreenType _type;

        public DeviceTypeRuleFactory(DeviceScreenType type)
        {
            _type = type;
        }

        /// <summary>
        /// Returns the constructor's value unchanged.
        /// </summary>
        public DeviceScreenType GetDeviceScreenType()
        {
            return _type;
        }

        public IDeviceTypeRule GetRule()
        {
            switch (_type)
            {
                case DeviceScreenType.Classic:
                    return new ClassicDeviceRule();

                case DeviceScreenType.Offline:
                    return new OfflineDeviceRule();

                case DeviceScreenType.Online:
                    return new OnlineDeviceRule();

                case DeviceScreenType.Template:
                    return new TemplateDeviceRule();

                case DeviceScreenType.Configurator:
                    return new ConfiguratorDeviceRule();

                case DeviceScreenType.Conventional:
                    return new ConventionalDeviceRule();

                case DeviceScreenType.Historic:
                    return new HistoricDeviceRule();

                case DeviceScreenType.Compare:
                    return new CompareDeviceRule();

                case DeviceScreenType.Diagnostics:
                    return new DiagnosticsDeviceRule();

                case DeviceScreenType.BulkEdit:
                    return new BulkEditDeviceRule();                    

                // Any enum value without a case above falls through to here. For example, such a
                // value gets only the calibration and device-configuration menus, with the action
                // button hidden.
                default:
                    return new DefaultDeviceRule();
            }
        }
    }
}
