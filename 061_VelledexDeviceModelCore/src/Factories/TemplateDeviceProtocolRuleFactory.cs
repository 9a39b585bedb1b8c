/*
 * Chooses protocol rules for template screens. Fieldbus gets its own template rule, and every
 * other protocol, including ones the other factories reject, shares the general template rule.
 * This factory never logs or throws.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.ProtocolRules;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core.Factories
{
    public class TemplateDeviceProtocolRuleFactory : DeviceProtocolRuleFactory
    {

        public TemplateDeviceProtocolRuleFactory(Protocol protocol, bool isHighLatency, bool shouldShowHighLatencyWarning,
            Page page, ILogger logger)
            : base(protocol, isHighLatency, shouldShowHighLatencyWarning, page, logger)
        {
        }
        
        public override IDeviceProtocolRule GetRule()
        {

            if (Protocol == Protocol.FoundationFieldbus)
                return new TemplateFFDeviceProtocolRule(Logger);
            return new TemplateDeviceProtocolRule(Logger);

        }
      
    }
}
