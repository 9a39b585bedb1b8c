/*
 * Picks the protocol rule for an online device screen from values fixed at construction: the
 * protocol, whether the link is high latency, whether to warn about that latency, and the selected
 * page. The fields are protected so the offline and template factories can reuse them with their
 * own GetRule. Each call builds a new rule that shares the same logger. An unsupported protocol is
 * logged as an error and then throws InvalidOperationException.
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
    public class DeviceProtocolRuleFactory : IDeviceProtocolRuleFactory
    {
        protected readonly ILogger Logger;
        protected readonly Protocol Protocol;
        protected readonly bool IsHighLatency;
        protected readonly bool ShouldShowHighLatencyWarning;
        protected readonly Page SelectedPage;

        public DeviceProtocolRuleFactory(Protocol protocol, bool isHighLatency,
            bool shouldShowHighLatencyWarning, Page page, ILogger logger)
        {
            Logger = logger;
            Protocol = protocol;
            IsHighLatency = isHighLatency;
            ShouldShowHighLatencyWarning = shouldShowHighLatencyWarning;
            SelectedPage = page;
        }

        public virtual IDeviceProtocolRule GetRule()
        {
            switch (Protocol)
            {
                case Protocol.Hart:
                    // Only Hart checks latency, and only the wireless rule receives the warning
                    // flag; on the wired path the flag is ignored.
                    if (IsHighLatency) 
                        return new WirelessHartDeviceProtocolRule(ShouldShowHighLatencyWarning, Logger);
                    else 
                        return new HartDeviceProtocolRule(Logger);

                case Protocol.FoundationFieldbus:
                    // Only the CrossBlock page gets the cross-block rule; Fieldbus on any other
                    // page gets the plain Fieldbus rule.
                    if (SelectedPage == Page.CrossBlock)
                        return new FfCrossBlockProtocolRule(Logger);
                    return new FfDeviceProtocolRule(Logger);

                case Protocol.Gpe:
                    return new GpeDeviceProtocolRule(Logger);

                default:
                    var log = new MenuBuilderLogEntry(
                        string.Format("ProtocolRule for {0} is not supported.", Protocol),
                        TraceEventType.Error);
                    // The protocol name is recorded only in this log entry, because the exception
                    // below carries no message.
                    Logger.Log(log);
                    throw new InvalidOperationException();
            }
        }
    }

}
