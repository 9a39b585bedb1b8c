/*
 * Exposes a parameter node's post-edit actions as an action attribute named "PostEditActions".
 * InternalGetActions reads the list from the node when it is an IParameterBase and keeps only
 * entries whose own status succeeded.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public class PostEditActionsAttributeViewModel : ActionAttributeViewModel, IParameterActionViewModel, IDisposable
    {
        #region Constructors

        public PostEditActionsAttributeViewModel(IBaseNode baseNode, ILogger logger) : base("PostEditActions", baseNode, logger)
        {
        }

        #endregion
        #region Override base methods

        /// <summary>
        /// Always yields a non-null list, which is empty when the node is not an IParameterBase or
        /// the list fetch failed; the fetch is synchronous, so the returned task is already
        /// completed.
        /// </summary>
        protected override Task<List<IAction>> InternalGetActions()
        {
            var baseNode = BaseNode as IParameterBase;
            if (baseNode != null)
            {
                var postEditActionListResult = baseNode.GetPostEditActionList();
                if (postEditActionListResult.Status.IsSuccessful)
                {
                    var actions = new List<IAction>();
                    foreach (var action in postEditActionListResult.ItemsList)
                    {
                        // Failed entries are skipped one by one, so two good entries and one
                        // failed entry give a two-item list.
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
