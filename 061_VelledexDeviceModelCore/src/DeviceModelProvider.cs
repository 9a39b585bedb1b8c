/*
 * Builds a device model from a screen type and a protocol. A type rule from DeviceTypeRuleFactory
 * answers the menu, action button and e-signature questions. A protocol rule from one of three
 * protocol rule factories feeds the menu providers and the high-latency warning. The second
 * constructor picks the protocol factory and renderer behavior by screen type, while the first
 * always uses the online factory and online renderer. Both rules are fixed at construction, but
 * SelectedPage and RendererBehavior stay settable afterwards.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Factories;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core
{
    public class DeviceModelProvider : IDeviceModelProvider
    {
        private readonly ILogger _logger;
        private readonly IDeviceProtocolRule _protocolRule;
        private readonly IDeviceTypeRule _typeRule;
        private DeviceScreenType _dsType;
        private Protocol _protocol;

        /// <summary>
        /// The protocol rule factory receives this page at construction, and each later menu
        /// provider reads it again, so setting SelectedPage afterwards changes only menu providers
        /// created after that point, not the already built protocol rule.
        /// </summary>
        private Page _selectedPage;

        private IRendererBehavior _rendererBehavior;

        public Page SelectedPage
        {
            get => this._selectedPage;
            set => this._selectedPage = value;
        }

        public IRendererBehavior RendererBehavior
        {
            get => this._rendererBehavior;
            set => this._rendererBehavior = value;
        }

        /// <summary>
        /// Unlike the other constructor, this one ignores dsType when choosing the protocol factory
        /// and renderer, so even an offline screen type gets online rules here.
        /// </summary>
        public DeviceModelProvider(
            DeviceScreenType dsType,
            Protocol protocol,
            bool isHighLatencyDevice,
            bool shouldShowHighLatencyWarning,
            Page selectedPage,
            ILogger logger)
        {
            IDeviceProtocolRuleFactory protocolRuleFactory =
                new DeviceProtocolRuleFactory(protocol, isHighLatencyDevice, shouldShowHighLatencyWarning,
                    selectedPage, logger);

            this.RendererBehavior = new DefaultOnlineRendererBehavior();
            this._dsType = dsType;
            this._selectedPage = selectedPage;
            this._protocol = protocol;

            IDeviceTypeRuleFactory typeRuleFactory = new DeviceTypeRuleFactory(dsType);
            _typeRule = typeRuleFactory.GetRule();

            _protocolRule = protocolRuleFactory.GetRule();

            _logger = logger;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null deviceScreenInformation before any factory is
        /// built.
        /// </summary>
        public DeviceModelProvider(IDeviceScreenInformation deviceScreenInformation, ILogger logger)
        {
            if (deviceScreenInformation == null)
                throw new ArgumentNullException(nameof(deviceScreenInformation));

            IDeviceProtocolRuleFactory protocolRuleFactory;
            IDeviceTypeRuleFactory typeRuleFactory = new DeviceTypeRuleFactory(deviceScreenInformation.DeviceScreenType);

            // Offline and Compare screens both use the template protocol factory with the default
            // offline renderer. For example, a Compare screen never reaches the OfflineTemplate
            // check below.
            if (deviceScreenInformation.DeviceScreenType == DeviceScreenType.Offline ||
                deviceScreenInformation.DeviceScreenType == DeviceScreenType.Compare)
            {
                protocolRuleFactory = new TemplateDeviceProtocolRuleFactory(deviceScreenInformation.DeviceProtocol,
                    deviceScreenInformation.IsHighLatencyDevice, deviceScreenInformation.ShouldShowHighLatencyWarning,
                    deviceScreenInformation.SelectedPage, logger);
                RendererBehavior = new DefaultOfflineRendererBehavior();
            }
            else
            {
                // Only OfflineTemplate gets the offline factory; every other screen type falls
                // through to the online factory.
                protocolRuleFactory = deviceScreenInformation.DeviceScreenType == DeviceScreenType.OfflineTemplate ? 
                    (IDeviceProtocolRuleFactory)new OfflineDeviceProtocolRuleFactory(deviceScreenInformation.DeviceProtocol,
                        deviceScreenInformation.IsHighLatencyDevice, deviceScreenInformation.ShouldShowHighLatencyWarning,
                        deviceScreenInformation.SelectedPage, logger) : 
                    new DeviceProtocolRuleFactory(deviceScreenInformation.DeviceProtocol,
                        deviceScreenInformation.IsHighLatencyDevice, deviceScreenInformation.ShouldShowHighLatencyWarning,
                        deviceScreenInformation.SelectedPage, logger);
                
                // Repeats the factory test above so the renderer matches the rules:
                // OfflineTemplate pairs offline rules with the Fdi offline renderer, and every
                // remaining screen type gets the default online renderer.
                RendererBehavior = deviceScreenInformation.DeviceScreenType == DeviceScreenType.OfflineTemplate ? 
                    (IRendererBehavior)new FdiOfflineRendererBehavior() : new DefaultOnlineRendererBehavior();
            }

            this._dsType = deviceScreenInformation.DeviceScreenType;
            this._selectedPage = deviceScreenInformation.SelectedPage;
            this._protocol = deviceScreenInformation.DeviceProtocol;

            _typeRule = typeRuleFactory.GetRule();

            _protocolRule = protocolRuleFactory.GetRule();

            _logger = logger;
        }

        /// <summary>
        /// Each call makes a new MenuProvider from the shared protocol rule and the page selected
        /// at call time, using the logger passed in rather than the stored one.
        /// </summary>
        public IMenuProvider GetMenuProvider(ILogger logger)
        {
            return new MenuProvider(logger, _protocolRule, _selectedPage);
        }

        public bool ShouldShowActionButton()
        {
            return _typeRule.IsActionButtonVisible();
        }

        /// <summary>
        /// Only a WirelessHart protocol rule can request the warning. Any other rule, or a null
        /// rule from the factory, gives false even when the warning flag passed at construction was
        /// true.
        /// </summary>
        public bool ShouldShowHighLatencyWarning()
        {
            if (this._protocolRule == null)
                return false;

            if (this._protocolRule is DeviceModel.Core.ProtocolRules.WirelessHartDeviceProtocolRule)
            {
                return ((Velledex.DeviceModel.Core.ProtocolRules.WirelessHartDeviceProtocolRule)this._protocolRule)
                    .ShouldShowHighLatencyWarning();
            }

            return false;
        }

        public DeviceScreenType GetDeviceScreenType()
        {
            return _dsType;
        }

        public Protocol GetProtocol()
        {
            return _protocol;
        }

        /// <summary>
        /// Menus come from the type rule alone, so they depend on the screen type and not on the
        /// protocol.
        /// </summary>
        public List<DeviceMenu> GetMenus()
        {
            return _typeRule.GetMenus();
        }

        public bool CanDisplayESignature()
        {
            return _typeRule.CanDisplayESignature();
        }
    }
}
