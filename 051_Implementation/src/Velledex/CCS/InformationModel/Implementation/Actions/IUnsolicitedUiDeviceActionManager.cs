using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.InformationModel.Implementation.Actions
{
    /// <summary>
    /// Represents an action manager that handles unsolicited actions originating from the device for the entire device.
    /// </summary>
    public interface IUnsolicitedUiDeviceActionManager : IActionResponseHandler
    {
        /// <summary>
        /// Gets a ConfigurationManager for the specified system id.
        /// </summary>
        /// <param name="view">
        /// The view to operate upon
        /// </param>
        /// <param name="systemId">
        /// The system Id for which to get a configuration manger
        /// </param>
        /// <param name="context">
        /// The call context for the operation.
        /// </param>
        Velledex.CCS.Configuration.Interfaces.IConfigurationManager GetConfigurationManager(IView view, string systemId, CallContext context);

        /// <summary>
        /// Unregisters the unsolicited ui action callback.
        /// </summary>
        /// <param name="systemId">
        /// The system id.
        /// </param>
        void UnregisterUnsolicitedUiActionCallback(SystemId systemId);

        /// <summary>
        /// Removes the configuration managers.
        /// </summary>
        /// <param name="systemId">
        /// The system id.
        /// </param>
        /// <returns>A list of ConfigurationManager.</returns>
        List<IConfigurationManager> RemoveConfigurationManagers(SystemId systemId);
    }
}
