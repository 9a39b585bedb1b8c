using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core.ProtocolRules
{
    /// <summary>
    /// This class defines the menu rules which are specific to
    /// Wireless HART devices.
    /// </summary>
	public class WirelessHartDeviceProtocolRule : ProtocolRule, IDeviceProtocolRule
    {        
        /// <summary>
        /// This value is fixed when the object is constructed, so a change in the latency condition
        /// needs a new rule instance.
        /// </summary>
        private readonly bool shouldShowHighLatencyWarning;

        /// <summary>
        /// Public Constructor
        /// </summary>
        /// <param name="shouldShowHighLatencyWarning"></param>
        /// <param name="logger"></param>
		public WirelessHartDeviceProtocolRule(bool shouldShowHighLatencyWarning, ILogger logger) : base(logger) 
        {
            this.shouldShowHighLatencyWarning = shouldShowHighLatencyWarning;
        }

        /// <summary>
        /// This method governs how menu commands to be displayed for wireless device.
        /// </summary>
        public Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            // The wireless root rule comes first, ahead of the device, resource and handheld rules
            // that HartDeviceProtocolRule uses in the same order. This class is not derived from
            // HartDeviceProtocolRule, so edits to that list are not shared with it.
            return new Dictionary<IMenuBuilder, List<IMenuRule>>()
            {
                {
                    new DeviceMenuBuilder(Logger), 
                    new List<IMenuRule>()
                   
                        {
                            new WirelessRootMenuRule(Logger),
                            new DeviceRootMenuRule(Logger),
                            new ResourceRootMenuRule(Logger),
                            new HandheldNonEddlRootMenuRule(Logger)
                        }

                }
            };
        }

        /// <summary>
        /// Gets the protocol rule
        /// </summary>
        /// <returns>returns protocol of Hart device</returns>
        public Protocol GetProtocol()
        {
            return Protocol.Hart;
        }

        /// <summary>
        /// This returns the constructor flag unchanged. The offline wireless rule instead always
        /// returns false.
        /// </summary>
        public bool ShouldShowHighLatencyWarning()
        {
            return shouldShowHighLatencyWarning;
        }
    }
}
