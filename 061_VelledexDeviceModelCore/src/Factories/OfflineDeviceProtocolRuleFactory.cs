/*
 * Chooses protocol rules for offline device screens, reusing the base factory's stored values. It
 * ignores the selected page and never uses the high-latency warning flag. Hart picks the wireless
 * or wired offline rule by latency, Fieldbus always gets the mixed offline rule, and Gpe gets its
 * own offline rule.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.ProtocolRules;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;
using System.Diagnostics;

namespace Velledex.DeviceModel.Core.Factories
{
    public class OfflineDeviceProtocolRuleFactory : DeviceProtocolRuleFactory
    {
        public OfflineDeviceProtocolRuleFactory(Protocol protocol, bool isHighLatency, bool shouldShowHighLatencyWarning,
            Page page, ILogger logger)
            : base(protocol, isHighLatency, shouldShowHighLatencyWarning, page, logger)
        {
        }

        public override IDeviceProtocolRule GetRule()
        {
            switch (Protocol)
            {
                case Protocol.Hart:
                    // Unlike the online factory, the wireless rule here is built without the
                    // warning flag.
                    if (IsHighLatency)
                        return new OfflineWirelessHartDeviceProtocolRule(Logger);
                    return new OfflineHartDeviceProtocolRule(Logger);
                case Protocol.FoundationFieldbus:
                    return new OfflineMixedDeviceProtocolRule(Logger);
                case Protocol.Gpe:
                    return new OfflineGpeDeviceProtocolRule(Logger);
                // Unsupported protocols are logged at warning level and then throw
                // ArgumentNullException, not the InvalidOperationException of the base. A caller
                // that catches only InvalidOperationException will not catch this.
                default:
                    var log = new MenuBuilderLogEntry(
                                              string.Format("ProtocolRule for {0} - Offline is not supported.", Protocol),
                                              TraceEventType.Warning);
                    Logger.Log(log);
                    throw new ArgumentNullException();
            }

        }
    }
}
