/*
 * Supplies the post-edit actions of a parameter node to the action attribute base class, reading
 * them synchronously from the node and returning them as an already completed task.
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
    public class PostEditActionsAttributeViewModel
        : ActionAttributeViewModel, IParameterActionViewModel, IDisposable
    {
        public PostEditActionsAttributeViewModel(IBaseNode baseNode, ILogger logger)
            : base("PostEditActions", baseNode, logger)
        {
        }

        /// <summary>
        /// Returns an empty list when the node is not a parameter or the overall request fails;
        /// otherwise keeps only items whose own status succeeded, in their original order, so with
        /// three items where the second failed the list holds the first and third.
        /// </summary>
        protected override Task<List<IAction>> InternalGetActions()
        {
            var parameter = BaseNode as IParameterBase;

            if (parameter == null)
            {
                return Task.FromResult(new List<IAction>());
            }

            var result = parameter.GetPostEditActionList();

            if (!result.Status.IsSuccessful)
            {
                return Task.FromResult(new List<IAction>());
            }

            var postEditActionList = new List<IAction>();
            foreach (var item in result.ItemsList)
            {
                if (item.Status.IsSuccessful)
                {
                    postEditActionList.Add(item.Data);
                }
            }

            return Task.FromResult(postEditActionList);
        }

        public void Dispose()
        {
        }
    }
}
