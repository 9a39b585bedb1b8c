/*
 * Exposes a parameter node's refresh actions as an action attribute named "RefreshActions", built
 * by InternalGetActions from the node's refresh list when the node is an IParameterBase.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public class RefreshActionsAttributeViewModel : ActionAttributeViewModel, IParameterActionViewModel, IDisposable
    {
        #region Constructors

        public RefreshActionsAttributeViewModel(IBaseNode baseNode, ILogger logger) : base("RefreshActions", baseNode, logger)
        {
        }

        #endregion
        #region Override base methods

        /// <summary>
        /// Returns an empty list rather than null when the node is not an IParameterBase or the
        /// refresh list status is unsuccessful; nothing is awaited, so the task is completed on
        /// return.
        /// </summary>
        protected override Task<List<IAction>> InternalGetActions()
        {
            var baseNode = BaseNode as IParameterBase;
            if (baseNode != null)
            {
                var refreshActionListResult = baseNode.GetRefreshActionList();
                if (refreshActionListResult.Status.IsSuccessful)
                {
                    var actions = new List<IAction>();
                    foreach (var action in refreshActionListResult.ItemsList)
                    {
                        // Each entry carries its own status and failed ones are left out, so three
                        // entries with one failure give two actions.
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
