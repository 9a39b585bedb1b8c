/*
 * Online protocol rule for Gpe devices, pairing a single device menu builder with the device root
 * menu rule, and reporting Gpe as its protocol.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core.ProtocolRules
{
    public class GpeDeviceProtocolRule :
        ProtocolRule,
        IDeviceProtocolRule
    {        
        public GpeDeviceProtocolRule(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Virtual so the offline Gpe rule can replace the builder map. Each call creates new
        /// builder and rule instances, all sharing the logger held by the ProtocolRule base.
        /// </summary>
        public virtual Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            return new Dictionary<IMenuBuilder, List<IMenuRule>>
            {
                {
                    new DeviceMenuBuilder(Logger),
                    new List<IMenuRule>
                    {
                        new DeviceRootMenuRule(Logger)
                    }
                }
            };
        }

        /// <summary>
        /// Not virtual, so subclasses such as the offline Gpe rule also report Gpe.
        /// </summary>
        public Protocol GetProtocol()
        {
            return Protocol.Gpe;
        }
    }
}
