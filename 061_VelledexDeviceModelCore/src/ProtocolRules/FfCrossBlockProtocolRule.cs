using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core.ProtocolRules
{
    /// <summary>
    /// Request for Feature 2042 - support simple block / Trim/Tune
    /// This Protocol rule is similar to FieldBus Protocol rule but without
    /// Method-list. This is to avoid propoagation of Method-list for blocks.
    /// This is just a simple copy with only menu variation.
    /// </summary>
    public class FfCrossBlockProtocolRule : ProtocolRule, IDeviceProtocolRule
    {
        /// <summary>
        /// Public Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// Initializing with Base Protocol Rule 
        /// This is the creattion for FF similar to Hart device
        public FfCrossBlockProtocolRule(ILogger logger) : base(logger) { }

        /// <summary>
        /// Gets the Menu Rules
        /// </summary>
        /// <returns></returns>
        public Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            // Only a block menu builder is registered, so no device-level builder runs for this
            // rule. The rules are the same three as the block builder in FfDeviceProtocolRule. A
            // new dictionary and new builder and rule instances are built on each call, so callers
            // never share them between devices.
            return new Dictionary<IMenuBuilder, List<IMenuRule>>()
            {
                {
                    new BlockMenuBuilder(Logger), 
                   
                    new List<IMenuRule>()
                
                        {
                            new DeviceRootMenuRule(Logger),
                            new ResourceRootMenuRule(Logger),
                            new HandheldBlockRootMenuRule(Logger),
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
            // This reports the same protocol as FfDeviceProtocolRule, so the protocol value alone
            // cannot tell the two rules apart.
            return Protocol.FoundationFieldbus;
        }
    }
}
