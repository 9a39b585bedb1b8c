using Velledex.CCS.Common.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Interface to handle Pre and Post commit actions during Parameter Save
    /// </summary>
    public interface IPrePostCommitActionService
    {
        /// <summary>
        /// For a list of parameters, returns the list of pre commit actions to be triggered
        /// </summary>
        /// <param name="parameterName">Parameter list to be checked</param>
        /// <param name="systemId">Node system Id</param>
        /// <returns>List of actions to be triggered due to parameter save</returns>
        Task<List<string>> GetPreCommitActions(List<string> parameterName, SystemId systemId);

        /// <summary>
        /// For a list of parameters, returns the list of post commit actions to be triggered
        /// </summary>
        /// <param name="parameterName">Parameter list to be checked</param>
        /// <param name="systemId">Node system Id</param>
        /// <returns>List of actions to be triggered due to parameter save</returns>
        Task<List<string>> GetPostCommitActions(List<string> parameterName, SystemId systemId);
    }
}
