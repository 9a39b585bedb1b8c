using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;

namespace Velledex.DeviceModel.Core.ProtocolRules
{
    /// <summary>
    /// This class defines the menu rules which are specific to
    /// Template Ff Devices.
    /// </summary>
    public class TemplateFFDeviceProtocolRule : FfDeviceProtocolRule
    {
         /// <summary>
        /// Public Constructor_ FOR TEMPLATE FFDevice
        /// </summary>
        /// <param name="logger"></param>
        public TemplateFFDeviceProtocolRule(ILogger logger) : base(logger) { }

        /// <summary>
        /// This class inherits from FfDeviceProtocolRule, so GetProtocol returns Fieldbus, and the
        /// menus follow the FF layout. The device builder gets only the template device root
        /// rule. The block builder gets the template device, resource and handheld block rules,
        /// mirroring the two builders in FfDeviceProtocolRule.
        /// </summary>
        public override Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {
            return new Dictionary<IMenuBuilder, List<IMenuRule>>()
            {
                {
                    new DeviceMenuBuilder(Logger), 
                    new List<IMenuRule>()
                   
                        {
                            new TemplateDeviceRootMenuRule(Logger),
                        }
                },

               {
                    new BlockMenuBuilder(Logger), 
                   
                    new List<IMenuRule>()
                
                        {
                            new TemplateDeviceRootMenuRule(Logger),
                            new TemplateResourceRootMenuRule(Logger),
                            new TemplateHandheldBlockRootMenuRule(Logger),
                        }

                        
                }
            };
        }       
    }
}
