using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core.ProtocolRules
{    
    /// <summary>
    /// Offline Wireless Hart Device.
    /// </summary>
    public class OfflineWirelessHartDeviceProtocolRule : ProtocolRule, IDeviceProtocolRule
    {
        /// <summary>
        /// Public Constructor_ for OFFLINE Wireless Hart Device
        /// </summary>
        /// <param name="logger"></param>
        public OfflineWirelessHartDeviceProtocolRule(ILogger logger) : base(logger) { }

        /// <summary>
        /// This method govern how menu commands to be displayed for OFFLINE Wireless device.
        /// </summary>
        /// <returns>Dictionary containing menu builder as key and list of corresponding menu rules as value</returns>
        public Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            // This matches OfflineHartDeviceProtocolRule except that the offline wireless rule is
            // inserted second, between the FDI EDDL rule and the EDDL rule. The class derives from
            // ProtocolRule rather than from the offline HART rule, so any change to that class's
            // list has to be repeated here by hand.
            return new Dictionary<IMenuBuilder, List<IMenuRule>>()
            {
                {
                    new OfflineDeviceMenuBuilder(Logger), 
                    new List<IMenuRule>()
                   
                        {
                            new OfflineFdiEddlDeviceRootMenuRule(Logger),
                            new OfflineWirelessRootMenuRule(Logger),
                            new OfflineEddlDeviceRootMenuRule(Logger),
                            new OfflineResourceRootMenuRule(Logger),
                            new OfflineHandheldNonEddlRootMenuRule(Logger)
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
        /// Do not Show High Latency Waring for OFFLINE Wireless Device
        /// </summary>
        /// <returns></returns>
        public bool ShouldShowHighLatencyWarning()
        {
            // The result is false whatever the device state, unlike the online wireless rule,
            // which returns the flag supplied to its constructor.
            return false;
        }
    }
}
