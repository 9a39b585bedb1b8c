using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core.ProtocolRules
{
    /// <summary>
    /// This class defines the protocol rules which are generic.
    /// </summary>
    public abstract class ProtocolRule
    {
        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        protected ILogger Logger { get; set; }

         /// <summary>
        /// Initializes an instance of <seealso cref="ProtocolRule"/>
        /// </summary>
        protected ProtocolRule(ILogger logger)
        {
            // Every builder and rule made by the derived classes receives this logger. The value
            // is stored as passed, with no null check here, and it may be reassigned later because
            // the setter is protected.
            Logger = logger;
        }  
    }
}
