using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;

namespace Velledex.DeviceModel.Core.ProtocolRules
{
    /// <summary>
    /// This class defines the menu rules which are specific to
    /// Template HART devices
    /// </summary>
    public class TemplateDeviceProtocolRule : HartDeviceProtocolRule
    {
        /// <summary>
       /// Public Constructor_ for TEMPLATE Hart Device
       /// </summary>
       /// <param name="logger"></param>
        public TemplateDeviceProtocolRule(ILogger logger) : base(logger) { }

        /// <summary>
       /// This method govern how menu commands to be displayed for TEMPLATE device.
       /// </summary>
       /// <returns>Dictionary containing menu builder as key and list of corresponding menu rules as value</returns>
        public override Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            // The builder is the same online DeviceMenuBuilder used by the HART rule, and only the
            // three root rules are swapped for their template variants, in the same order. The
            // inherited GetProtocol still returns HART.
            return new Dictionary<IMenuBuilder, List<IMenuRule>>()
            {
                {
                    new DeviceMenuBuilder(Logger), 
                    new List<IMenuRule>()
                   
                        {
                            new TemplateDeviceRootMenuRule(Logger),
                            new TemplateResourceRootMenuRule(Logger),
                            new TemplateHandheldNonEddlRootMenuRule(Logger),
                        }
                }

            };
        }       
    }
}
