/*
 * Exposes a parameter node's pre-edit actions as an action attribute named "PreEditActions";
 * InternalGetActions fetches them from the node when it is an IParameterBase and drops entries
 * whose own status failed.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public class PreEditActionsAttributeViewModel : ActionAttributeViewModel, IParameterActionViewModel, IDisposable
    {
        #region Constructors

        public PreEditActionsAttributeViewModel(IBaseNode baseNode, ILogger logger) : base("PreEditActions", baseNode, logger)
        {
        }

        #endregion
        #region Override base methods

        /// <summary>
        /// The result is never null: a non-parameter node or a failed list fetch gives an empty
        /// list, and the synchronous result is wrapped with Task.FromResult.
        /// </summary>
        protected override Task<List<IAction>> InternalGetActions()
        {
            var baseNode = BaseNode as IParameterBase;
            if (baseNode !=null)
            {
                var preEditActionListResult = baseNode.GetPreEditActionList();
                if (preEditActionListResult.Status.IsSuccessful)
                {
                    var actions = new List<IAction>();
                    foreach (var action in preEditActionListResult.ItemsList)
                    {
                        // Only successful entries pass, so a list whose entries all failed yields
                        // an empty list, the same as a failed fetch.
                        if (action.Status.IsSuccessful)
                        {
                            actions.Add(action.Data);
                        }
                    }
                    return Task.FromResult(actions);
                }
            }
            return Task.FromResult(new List<IAction>());
        }

        #endregion

        #region Dispose
        public void Dispose()
        {

        }
        #endregion

    }
}
