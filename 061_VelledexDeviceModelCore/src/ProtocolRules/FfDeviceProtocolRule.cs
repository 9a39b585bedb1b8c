using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core.ProtocolRules
{
    /// <summary>
    /// This class defines the menu rules which are specific to
    /// FF devices(example - DFI302)
    /// </summary>
    public class FfDeviceProtocolRule : ProtocolRule, IDeviceProtocolRule
    {
         /// <summary>
        /// Public Constructor
        /// </summary>
        /// <param name="logger"></param>
        public FfDeviceProtocolRule(ILogger logger) : base(logger) { }

        /// <summary>
        /// This method is virtual so that TemplateFFDeviceProtocolRule, which derives from this
        /// class, can swap in its template rules. The device builder gets only the device
        /// root rule, while the block builder also gets the resource and handheld block rules. Both
        /// builders share the device root rule type, but each list holds its own instance of it.
        /// </summary>
        public virtual Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess()
        {           
            return new Dictionary<IMenuBuilder, List<IMenuRule>>()
            {
                {
                    new DeviceMenuBuilder(Logger), 
                    new List<IMenuRule>()
                   
                        {
                            new DeviceRootMenuRule(Logger),
                        }
                },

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

        public Protocol GetProtocol()
        {
            // This is the same value that FfCrossBlockProtocolRule returns.
            return Protocol.FoundationFieldbus;
        }
    }
}
