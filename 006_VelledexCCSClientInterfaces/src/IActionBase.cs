using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// This interface defines an action method that can be called by a user.
    /// </summary>
    public interface IActionBase : IBaseNode, IModel
    {
        /// <summary>
        /// This method can be called by the user to invoke an action.
        /// </summary>
        /// <param name="actionRequestCallback">Callback to handle responses back from action complete method.</param>
        /// <param name="hostState">Identifier of the state of host</param>
        /// <returns>Action identifier of invoked action on success</returns>
        SingleResult<ActionId> InvokeAction(
                                   IActionRequestCallback actionRequestCallback, 
                                   object hostState);

        /// <summary>
        /// This method can be called by the user to abort an action.
        /// </summary>
        /// <param name="actionId">The actions corresponding to the hostState given during invoke action</param>
        /// <returns>Action aborted Success or Failure</returns>
        SingleResult<string> AbortAction(ActionId actionId);
    }

}
