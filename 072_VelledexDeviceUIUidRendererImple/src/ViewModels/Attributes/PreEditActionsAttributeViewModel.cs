/*
 * Supplies the pre-edit actions of a parameter node to the action attribute base class, fetching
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
    public class PreEditActionsAttributeViewModel
        : ActionAttributeViewModel, IParameterActionViewModel, IDisposable
    {
        public PreEditActionsAttributeViewModel(IBaseNode baseNode, ILogger logger)
            : base("PreEditActions", baseNode, logger)
        {
        }

        /// <summary>
        /// A node that is not a parameter, or a failed overall request, yields an empty list;
        /// otherwise each item is kept only if its own status succeeded, in the original order, so
        /// two items with the first failed yield just the second.
        /// </summary>
        protected override Task<List<IAction>> InternalGetActions()
        {
            var parameter = BaseNode as IParameterBase;

            if (parameter == null)
            {
                return Task.FromResult(new List<IAction>());
            }

            var result = parameter.GetPreEditActionList();

            if (!result.Status.IsSuccessful)
            {
                return Task.FromResult(new List<IAction>());
            }

            var preEditActionList = new List<IAction>();
            foreach (var item in result.ItemsList)
            {
                if (item.Status.IsSuccessful)
                {
                    preEditActionList.Add(item.Data);
                }
            }

            return Task.FromResult(preEditActionList);
        }

        public void Dispose()
        {
        }
    }
}
