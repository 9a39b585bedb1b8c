using System.Collections.Generic;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceModel.Core.ProtocolRules
{    
    /// <summary>
    /// Offline Hart device rule.
    /// </summary>
    public class OfflineHartDeviceProtocolRule : HartDeviceProtocolRule
    {
        /// <summary>
        /// Public Constructor_ for OFFLINE Hart Device
        /// </summary>
        /// <param name="logger"></param>
        public OfflineHartDeviceProtocolRule(ILogger logger) : base(logger) { }

        /// <summary>
        /// This method govern how menu commands to be displayed for OFFLINE device.
        /// </summary>
        /// <returns>Dictionary containing menu builder as key and list of corresponding menu rules as value</returns>
        public override Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            // Every entry is an offline variant. The FDI EDDL rule comes before the plain EDDL
            // rule, and both come before the resource and handheld rules. There is no wireless
            // rule here; OfflineWirelessHartDeviceProtocolRule adds one after the FDI EDDL rule.
            // The protocol is still HART, inherited from the base class.
            return new Dictionary<IMenuBuilder, List<IMenuRule>>()
            {
                {
                    new OfflineDeviceMenuBuilder(Logger), 
                    new List<IMenuRule>()
                   
                        {
                            new OfflineFdiEddlDeviceRootMenuRule(Logger),
                            new OfflineEddlDeviceRootMenuRule(Logger),
                            new OfflineResourceRootMenuRule(Logger),
                            new OfflineHandheldNonEddlRootMenuRule(Logger)
                        }
                }

            };
        }       
    }
}
