/*
 * A configuration node that runs a user action through the ConfigurationManager with begin/end
 * async pairs. The constructor reads the action type from node data once and throws if the
 * ActionType key is missing. Invoke builds its specifier from the node's identifier and workspace
 * handle, and cancel builds its specifier from a running action id. Configure and Abort are thin
 * wrappers over invoke and cancel. EndConfigureAction stores the reported running action id, which
 * GetActionId returns later. OnCompletion only raises Completed.
 */
using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Implementation.Actions;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class UserActionNode : ConfigurationNode,
        ConfigurationNode4, ActionNode, IActionTypeProvider, INode, IBookmarkable, IConfigurationReferenceNode, IConfigurationNode
    {
        /// <summary>
        /// actionType is fixed after construction; the bookmark generator type is assigned once, in
        /// the constructor, through the private setter.
        /// </summary>
        private readonly ActionTypeEnum actionType; private Type bookmarkGeneratorType;
        /// <summary>
        /// Written only by EndConfigureAction; it holds whatever the last invoke response reported,
        /// which is null after a failed invoke.
        /// </summary>
        private ActionId runningActionId;
        /// <summary>
        /// Only GetActionType takes this lock.
        /// </summary>
        readonly object actionTypeLock = new object();
        public UserActionNode(NodeData nodeData, INodeBuilder builder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
          : base(nodeData, builder, referenceProviderManager, attributeProviderManager)
        {
            var data = nodeData.Data;
            // Fails early, so a node never exists without a type; the cast below throws unless the
            // stored object is a boxed ActionTypeEnum or its underlying integer type.
            if (!data.ContainsKey("ActionType"))
                throw new ArgumentException("ActionType not found in Node Data", "nodeData");
            actionType = (ActionTypeEnum)data["ActionType"];
            // Every node starts with ReferenceItemWriter as its bookmark generator.
            BookmarkGeneratorType = typeof(ReferenceItemWriter);
        }

        public ActionTypeEnum GetActionType()
        {
            ActionTypeEnum returnValue;
            lock (actionTypeLock)
            {
                returnValue = actionType;
            }
            return returnValue;
        }

        public IAsyncResult BeginInvokeAction(ActionConfigureRequest ic, AsyncCallback callback, object state)
        {
            // The node's own identifier and workspace are used; from the request only the
            // callback, client state and context are taken, and the final flag is always false
            // here.
            var specifier = new InvokeActionSpecifier(ConfigurationReference.Identifier, WorkspaceHandle, ic.Callback, ic.ClientState, ic.Context, false);
            return ConfigurationManager.BeginInvokeAction(specifier, callback, state);
        }

        public InvokeActionResponse EndInvokeAction(IAsyncResult ar)
        {
            InvokeActionResult actionResult = this.ConfigurationManager.EndInvokeAction(ar);

            // On failure no running action is reported; in both branches the status becomes the
            // return value.
            if (actionResult.Status.IsSuccessful)
            {
                var invResult = new InvokeActionResponse();
                invResult.SetRunningAction(actionResult.RunningActionId);
                invResult.SetReturnValue(actionResult.Status);
                return (invResult);
            }
            else
            {
                var invResult = new InvokeActionResponse();
                invResult.SetRunningAction(null);
                invResult.SetReturnValue(actionResult.Status);
                return (invResult);
            }
        }

        public IAsyncResult BeginCancelAction(ActionId runningActionId, CallContext context, AsyncCallback callback, object state)
        {
            // Needs only the running action id and the context; the node's own identifier plays no
            // part.
            var specifier = new CancelActionSpecifier(runningActionId, context);
            return ConfigurationManager.BeginCancelAction(specifier, callback, state);
        }

        public CancelActionResponse EndCancelAction(IAsyncResult ar)
        {
            // Only the status of the cancel result is passed on.
            CancelActionResult actionResult = this.ConfigurationManager.EndCancelAction(ar);
            var invResult = new CancelActionResponse();
            invResult.SetReturnValue(actionResult.Status);
            return (invResult);
        }

        /// <summary>
        /// Raised by OnCompletion when the node's action has ended.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// The configuration's id of the action the last configure started (null before one started).
        /// </summary>
        public ActionId GetActionId() => runningActionId;

        /// <summary>
        /// The null-conditional invoke does nothing when there are no subscribers; context is not
        /// used.
        /// </summary>
        public void OnCompletion(CallContext context) => Completed?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Starts the node's action (BeginInvokeAction).
        /// </summary>
        public IAsyncResult BeginConfigureAction(ActionConfigureRequest request, AsyncCallback callback, object state) => BeginInvokeAction(request, callback, state);

        /// <summary>
        /// The invoke's status; a started action is Invoked and its id is kept for GetActionId.
        /// </summary>
        public ConfigureResult EndConfigureAction(IAsyncResult asyncResult)
        {
            // Example: a failed invoke yields a null id here, yet the state is still reported as
            // Invoked, alongside the failing status.
            InvokeActionResponse response = EndInvokeAction(asyncResult);
            runningActionId = response.GetRunningAction();
            return new ConfigureResult(response.GetReturnValue(), RunningActionState.Invoked);
        }

        /// <summary>
        /// Cancels the running action of that id (BeginCancelAction).
        /// </summary>
        public IAsyncResult BeginAbortAction(ActionId actionId, CallContext context, AsyncCallback callback, object state) => BeginCancelAction(actionId, context, callback, state);

        /// <summary>
        /// Reduces the cancel response to its status for the ActionCallResult.
        /// </summary>
        public ActionCallResult EndAbortAction(IAsyncResult asyncResult) => new ActionCallResult(EndCancelAction(asyncResult).GetReturnValue());

        /// <summary>
        /// Callers can only read this; only the constructor assigns it.
        /// </summary>
        public Type BookmarkGeneratorType
        {
            get { return bookmarkGeneratorType; }
            private set { bookmarkGeneratorType = value; }
        }
    }
}
