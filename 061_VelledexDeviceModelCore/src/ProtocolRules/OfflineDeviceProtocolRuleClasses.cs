/*
 * Protocol rules for offline screens, each mapping offline menu builders to the root menu rules
 * used with them. The FdiEddl and Mixed rules implement IDeviceProtocolRule directly and hold
 * their own logger. The Gpe variant inherits the Gpe protocol and the base logger and overrides
 * only the builder map.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core.ProtocolRules
{
    internal class OfflineFdiEddlDeviceProtocolRule : IDeviceProtocolRule
    {
        public OfflineFdiEddlDeviceProtocolRule(ILogger logger) => _logger = logger;

        private readonly ILogger _logger;

        /// <summary>
        /// A single offline device builder runs with both the Fdi/Eddl and the Eddl device root
        /// rules, and every call builds fresh instances.
        /// </summary>
        public Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            return new Dictionary<IMenuBuilder, List<IMenuRule>>
            {
                {
                    new OfflineDeviceMenuBuilder(_logger), new List<IMenuRule>
                    {
                        new OfflineFdiEddlDeviceRootMenuRule(_logger),
                        new OfflineEddlDeviceRootMenuRule(_logger)
                    }
                }
            };
        }

        /// <summary>
        /// Reports Hart, the same as the mixed rule, so the protocol alone does not tell these two
        /// rules apart.
        /// </summary>
        public Protocol GetProtocol()
        {
            return Protocol.Hart;
        }
    }

    internal class OfflineMixedDeviceProtocolRule : IDeviceProtocolRule
    {
        public OfflineMixedDeviceProtocolRule(ILogger logger) => _logger = logger;

        private readonly ILogger _logger;

        /// <summary>
        /// The device builder gets four root rules and the block builder three, the block list
        /// lacking the Fdi/Eddl device root rule. Both keys are new builder instances, created on
        /// every call.
        /// </summary>
        public Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            return new Dictionary<IMenuBuilder, List<IMenuRule>>
            {
                {
                    new OfflineDeviceMenuBuilder(_logger), new List<IMenuRule>
                    {
                        new OfflineFdiEddlDeviceRootMenuRule(_logger),
                        new OfflineEddlDeviceRootMenuRule(_logger),
                        new OfflineResourceRootMenuRule(_logger),
                        new OfflineHandheldBlockRootMenuRule(_logger)
                    }
                },
                {
                    new OfflineBlockMenuBuilder(_logger), new List<IMenuRule>
                    {
                        new OfflineEddlDeviceRootMenuRule(_logger),
                        new OfflineResourceRootMenuRule(_logger),
                        new OfflineHandheldBlockRootMenuRule(_logger)
                    }
                }
            };
        }

        public Protocol GetProtocol()
        {
            return Protocol.Hart;
        }
    }

    internal class OfflineGpeDeviceProtocolRule : GpeDeviceProtocolRule
    {
        public OfflineGpeDeviceProtocolRule(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Keeps the base's single-builder shape but swaps in the offline device builder, paired
        /// with only the offline Fdi/Eddl root rule.
        /// </summary>
        public override Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            return new Dictionary<IMenuBuilder, List<IMenuRule>>
            {
                {
                    new OfflineDeviceMenuBuilder(Logger), new List<IMenuRule>
                    {
                        new OfflineFdiEddlDeviceRootMenuRule(Logger)
                    }
                }
            };
        }
    }
}
