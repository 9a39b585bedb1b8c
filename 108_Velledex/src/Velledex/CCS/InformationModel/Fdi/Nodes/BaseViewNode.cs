/*
 * Abstract view node that takes a configuration manager and an access-control node from its node
 * data and hands commit, discard and configuration-transfer requests to that manager in Begin/End
 * asynchronous pairs. Each Begin call returns the manager's own IAsyncResult, and the matching End
 * call must be given that same object. Applying a device template by name is done in two steps.
 * The template lookup is finished before BeginGetDdTemplateByName returns, while applying the
 * template runs in the background. That operation completes its own AsyncResult<Status>, which
 * callers finish with EndInvokeStatus.
 */
using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public abstract class BaseViewNode : BaseNode, IConfigurationOperations, IViewNode, IConfigTransfer, ConfigureNodeBase
    {
        public IConfigurationManager ConfigurationManager { get; private set; }

        public IAccessControlNode AccessControlNode { get; private set; }

        protected BaseViewNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // Both keys are checked before the cast, so a missing entry raises an
            // ArgumentException naming nodeData rather than a KeyNotFoundException; an entry of
            // the wrong type still fails with InvalidCastException.
            if (!nodeData.Data.ContainsKey("ConfigurationManager"))
                throw new ArgumentException(
                    "Configuration Manager not found in Node Data",
                    nameof(nodeData));

            ConfigurationManager = (IConfigurationManager)nodeData.Data["ConfigurationManager"];

            if (!nodeData.Data.ContainsKey("AccessControlNode"))
                throw new ArgumentException("Access Control Node not found in Node Data", nameof(nodeData));

            AccessControlNode = (IAccessControlNode)nodeData.Data["AccessControlNode"];
        }

        public IAsyncResult BeginCommitChanges(CallContext context, AsyncCallback callback, object state)
        {
            var input = new CommitChangesSpecifier(context);
            return ConfigurationManager.BeginCommitChanges(input, callback, state);
        }

        public Configuration.Interfaces.Results.CommitChangesResult EndCommitChanges(IAsyncResult asyncResult)
        {
            return ConfigurationManager.EndCommitChanges(asyncResult);
        }

        public IAsyncResult BeginDiscardChanges(CallContext context, AsyncCallback callback, object state)
        {
            var input = new DiscardChangesSpecifier(context);
            return ConfigurationManager.BeginDiscardChanges(input, callback, state);
        }

        /// <summary>
        /// Only the Status is passed on; any other data in the manager's discard result is dropped.
        /// </summary>
        public Status EndDiscardChanges(IAsyncResult asyncResult)
        {
            return ConfigurationManager.EndDiscardChanges(asyncResult).Status;
        }

        public IAsyncResult BeginGetDdTemplateByName(string templateName, CallContext context, AsyncCallback callback, object state)
        {
            // This object is what the caller receives and waits on; it is completed either right
            // away when the lookup fails or later from the apply callback.
            var async = new AsyncResult<Status>(callback, state);

            var templateSpecifier = new GetDdTemplateByNameSpecifier(
                ConfigurationManager.Identifier,
                ConfigurationManager.GetWorkspaceHandle(WorkspaceId.Device),
                templateName,
                context);

            // End is called directly on the Begin result, so the lookup finishes on the calling
            // thread before anything else happens; that is why the lookup's callback is empty.
            var templateResult = ConfigurationManager.EndGetDdTemplateByName(
                ConfigurationManager.BeginGetDdTemplateByName(templateSpecifier, getResult => { }, null));
            if (!templateResult.Status.IsSuccessful)
            {
                // A failed lookup completes the result at once with the lookup's status, and no
                // template is applied; the last argument is true here but false in the apply
                // callback.
                async.SetAsCompleted(templateResult.Status, null, true);
                return async;
            }

            // The manager's own IAsyncResult from this call is discarded; completion reaches the
            // caller only through the callback, which stores the apply status in async.
            ConfigurationManager.BeginApplyDdTemplate(
                new ApplyDdTemplateSpecifier(templateResult.Template.Identifier, context),
                readResult =>
                {
                    var result = ConfigurationManager.EndApplyDdTemplate(readResult);
                    async.SetAsCompleted(result.Status, null, false);
                },
                async);

            return async;
        }

        /// <summary>
        /// The cast means this only accepts results produced by BeginGetDdTemplateByName; passing
        /// any other IAsyncResult throws InvalidCastException.
        /// </summary>
        public Status EndInvokeStatus(IAsyncResult asyncResult)
        {
            return ((AsyncResult<Status>)asyncResult).EndInvoke();
        }

        /// <summary>
        /// Explicit interface implementations: these two methods are reachable only through an
        /// IConfigTransfer reference, not through BaseViewNode itself.
        /// </summary>
        IAsyncResult IConfigTransfer.BeginTransferConfig(TransferConfigSpecifier input, AsyncCallback callback, object state)
        {
            return ConfigurationManager.BeginTransferConfig(input, callback, state);
        }

        Configuration.Interfaces.Results.TransferConfigResult IConfigTransfer.EndTransferConfig(IAsyncResult asyncResult)
        {
            return ConfigurationManager.EndTransferConfig(asyncResult);
        }
    }
}
