/*
 * Supplies the refresh actions of a parameter node to the action attribute base class, fetching
 * them synchronously and wrapping the outcome in a completed task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes
{
    public class RefreshActionsAttributeViewModel
        : ActionAttributeViewModel, IParameterActionViewModel, IDisposable
    {
        public RefreshActionsAttributeViewModel(IBaseNode baseNode, ILogger logger)
            : base("RefreshActions", baseNode, logger)
        {
        }

        /// <summary>
        /// Gives an empty list for a non-parameter node or a failed overall request; otherwise
        /// filters item by item, keeping the data of successful items in order, so of four items
        /// with one failure three are returned.
        /// </summary>
        protected override Task<List<IAction>> InternalGetActions()
        {
            var parameter = BaseNode as IParameterBase;

            if (parameter == null)
            {
                return Task.FromResult(new List<IAction>());
            }

            var result = parameter.GetRefreshActionList();

            if (!result.Status.IsSuccessful)
            {
                return Task.FromResult(new List<IAction>());
            }

            var refreshActionList = new List<IAction>();
            foreach (var item in result.ItemsList)
            {
                if (item.Status.IsSuccessful)
                {
                    refreshActionList.Add(item.Data);
                }
            }

            return Task.FromResult(refreshActionList);
        }

        public void Dispose()
        {
        }
    }
}
