using Velledex.DeviceModel.Core.Interfaces;
using System.Collections.Generic;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.Utilities.Common;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceModel.Core.ProtocolRules
{
    /// <summary>
    /// This class defines the menu rules which are specific to
    /// HART devices and specific handheld
    /// devices.
    /// </summary>
    public class HartDeviceProtocolRule : ProtocolRule, IDeviceProtocolRule
    {
          /// <summary>
        /// Public Constructor
        /// </summary>
        /// <param name="logger"></param>
        public HartDeviceProtocolRule(ILogger logger) : base(logger) { }

        /// <summary>
        /// Gets the device menu commands for Hart.
        /// </summary>
        /// <returns></returns>
        public virtual Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            // This returns a single device builder with no block builder. The list is in the order
            // device, resource, then handheld non-EDDL root rule. Subclasses replace the whole
            // dictionary rather than extending it, so a change made here does not reach the
            // offline or template rules.
            return new Dictionary<IMenuBuilder, List<IMenuRule>>()
            {
                {
                    new DeviceMenuBuilder(Logger), 
                    new List<IMenuRule>()
                   
                        {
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
        /// <returns></returns>
        public Protocol GetProtocol()
        {
            // The offline and template subclasses inherit this value because they do not override
            // it.
            return Protocol.Hart;
        }
    }
}
