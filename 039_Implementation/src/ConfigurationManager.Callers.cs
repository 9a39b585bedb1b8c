/*
 * Nested helper classes of ConfigurationManager that each hold what a call needs, such as the
 * owner, a specifier or an operator, and expose one method with a call-style signature taking a
 * specifier and a CallHandleContext. Most callers forward their stored Specifier field, not the
 * specifier parameter, to a service on the owner. Those services are the subscription manager, the
 * action handler and the DD template applier. Transfer-config and invoke-action work is split into
 * Begin/End pairs, and End must follow the matching Begin. CallbackCache methods only wrap a
 * status in a result with an empty payload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Implementation;

public partial class ConfigurationManager : IConfigurationManager, IDisposable
{
    #region Callback Cache

    private sealed partial class CallbackCache
    {
        /// <summary>
        /// Wraps the given status in a result whose item reference is null, so the caller receives
        /// the status with no item.
        /// </summary>
        internal GetItemByNameResult GetItemByName(Status status)
        {
            return new GetItemByNameResult(status, (Reference)null);
        }

        internal GetItemByNameResult GetItemByNameOrDefault(Status status)
        {
            return new GetItemByNameResult(status, (Reference)null);
        }

        internal GetDeviceIconResult GetDeviceIcon(Status status)
        {
            return new GetDeviceIconResult(status, (Reference)null);
        }

        internal PausePollingResult PausePolling(Status status)
        {
            return new PausePollingResult(status);
        }

        internal ResumePollingResult ResumePolling(Status status)
        {
            return new ResumePollingResult(status);
        }

        /// <summary>
        /// Like the other cache methods, the result carries only the status passed in.
        /// </summary>
        internal InvalidateParameterCacheResult InvalidateParameterCache2(Status status)
        {
            return new InvalidateParameterCacheResult(status);
        }

        internal TranslateMonikerResult TranslateMoniker(Status status)
        {
            return new TranslateMonikerResult(status, (Reference)null);
        }

        /// <summary>
        /// The command transaction in the result is null; only the status is carried.
        /// </summary>
        internal GetCommandDefinitionByNumberAndTransactionResult GetCommandDefinitionByNumberAndTransaction(Status status)
        {
            return new GetCommandDefinitionByNumberAndTransactionResult(status, (ICommandTransaction)null);
        }
    }

    #endregion

    #region Subscriptions

    /// <summary>
    /// Owner and Specifier must both be set before Subscribe runs, because Subscribe reads the
    /// field Specifier and ignores its parameter.
    /// </summary>
    private sealed class SubscribeValueState
    {
        public ConfigurationManager Owner;
        public SubscribeValueSpecifier Specifier;

        internal SubscribeResult Subscribe(SubscribeValueSpecifier specifier, CallHandleContext context)
        {
            return Owner.subscriptionManager.CreateValueSubscription(Specifier, context);
        }
    }

    /// <summary>
    /// Same pattern as the value subscription holder, but asks the owner's subscription manager for
    /// an unscaled value subscription.
    /// </summary>
    private sealed class SubscribeUnscaledValueState
    {
        public ConfigurationManager Owner;
        public SubscribeValueSpecifier Specifier;

        internal SubscribeResult Subscribe(SubscribeValueSpecifier specifier, CallHandleContext context)
        {
            return Owner.subscriptionManager.CreateUnscaledValueSubscription(Specifier, context);
        }
    }

    /// <summary>
    /// Forwards the stored attribute specifier to the subscription manager; the specifier parameter
    /// is not read.
    /// </summary>
    private sealed class AttributeSubscriptionCaller
    {
        public ConfigurationManager Owner;
        public SubscribeAttributeSpecifier Specifier;

        internal SubscribeResult Subscribe(SubscribeAttributeSpecifier specifier, CallHandleContext context)
        {
            return Owner.subscriptionManager.CreateAttributeSubscription(Specifier, context);
        }
    }

    /// <summary>
    /// Creates a subscription to collection changes using the stored specifier.
    /// </summary>
    private sealed class ChildrenSubscriptionCaller
    {
        public ConfigurationManager Owner;
        public SubscribeCollectionChangeSpecifier Specifier;

        internal SubscribeResult Subscribe(SubscribeCollectionChangeSpecifier specifier, CallHandleContext context)
        {
            return Owner.subscriptionManager.CreateChildrenSubscription(Specifier, context);
        }
    }

    private sealed class SubscribeValueAttributeState
    {
        public ConfigurationManager Owner;
        public SubscribeValueAttributeSpecifier Specifier;

        internal SubscribeResult Subscribe(SubscribeValueAttributeSpecifier specifier, CallHandleContext context)
        {
            return Owner.subscriptionManager.CreateValueAttributeSubscription(Specifier, context);
        }
    }

    /// <summary>
    /// Creates a moniker translation subscription from the stored specifier and the given context.
    /// </summary>
    private sealed class SubscribeTranslateMonikerState
    {
        public ConfigurationManager Owner;
        public SubscribeTranslateMonikerSpecifier Specifier;

        internal SubscribeResult Subscribe(SubscribeTranslateMonikerSpecifier specifier, CallHandleContext context)
        {
            return Owner.subscriptionManager.CreateTranslateMonikerSubscription(Specifier, context);
        }
    }

    /// <summary>
    /// The unsubscribe request also takes its specifier from the field rather than the parameter.
    /// </summary>
    private sealed class UnsubscribeCaller
    {
        public ConfigurationManager Owner;
        public UnsubscribeSpecifier Specifier;

        internal UnsubscribeResult Unsubscribe(UnsubscribeSpecifier specifier, CallHandleContext context)
        {
            return Owner.subscriptionManager.Unsubscribe(Specifier, context);
        }
    }

    private sealed class ModifiedVarListSubscriptionCaller
    {
        public ConfigurationManager Owner;
        public SubscribeModifiedVarListSpecifier Specifier;

        internal SubscribeResult Subscribe(SubscribeModifiedVarListSpecifier specifier, CallHandleContext context)
        {
            return Owner.subscriptionManager.CreateModifiedVarListSubscription(Specifier, context);
        }
    }

    /// <summary>
    /// Creates a scan-device-progress subscription from the stored specifier.
    /// </summary>
    private sealed class ScanDeviceProgressSubscriptionCaller
    {
        public ConfigurationManager Owner;
        public SubscribeScanDeviceProgressSpecifier Specifier;

        internal SubscribeResult Subscribe(SubscribeScanDeviceProgressSpecifier specifier, CallHandleContext context)
        {
            return Owner.subscriptionManager.CreateScanDeviceProgressSubscription(Specifier, context);
        }
    }

    #endregion

    #region Transfer Config

    private sealed class TransferConfigCaller
    {
        /// <summary>
        /// Owned by this caller: EndTransferConfig2 disposes it, so one caller instance serves a
        /// single transfer.
        /// </summary>
        public ITransferConfigOperator Operator;

        /// <summary>
        /// Starts the transfer on the operator with the given specifier; completion is reported
        /// through the callback and collected with EndTransferConfig2.
        /// </summary>
        internal IAsyncResult BeginTransferConfig2(TransferConfigSpecifier specifier, CallHandleContext context, AsyncCallback callback, object state)
        {
            return Operator.BeginTransferConfig(specifier, context, callback, state);
        }

        /// <summary>
        /// Must be given the IAsyncResult returned by BeginTransferConfig2.
        /// </summary>
        internal TransferConfigResult EndTransferConfig2(IAsyncResult asyncResult)
        {
            TransferConfigResult result = Operator.EndTransferConfigResult(asyncResult);
            // The operator is disposed only after the result has been read. If
            // EndTransferConfigResult throws, this line is not reached and the operator stays
            // undisposed.
            Operator.Dispose();
            return result;
        }
    }

    #endregion

    #region Set Attribute

    private sealed class SetAttributeCaller
    {
        /// <summary>
        /// Supplies the attribute to look up and is the specifier passed to the resolver's write.
        /// </summary>
        public SetAttributeSpecifier Specifier;
        public ConfigurationManager Owner;

        /// <summary>
        /// Sets the attribute through the first resolver found for it, which must be writable
        /// </summary>
        /// <param name="specifier">The specifier identifying the item</param>
        /// <param name="context">the context for the call</param>
        /// <returns>The result of the call, or null if no resolver was found</returns>
        internal SetAttributeResult SetAttribute(SetAttributeSpecifier specifier, CallHandleContext context)
        {
            // The lookup asks about exactly one attribute, the one in the stored Specifier.
            var attributes = new List<AttributeSpecifier> { Specifier.Attribute };
            // The item identifier comes from the specifier parameter, while the attribute comes
            // from the stored field.
            var eddSpecifier = new EddAttributesSpecifier(specifier.DdItemReferenceIdentifier, attributes, context);
            IEnumerable<AttributeResolverContainer> resolvers = Owner.attributeResolverLocator.GetAttributeResolvers(eddSpecifier);
            SetAttributeResult result = null;
            // Only the first container found is used, and any others are ignored. With none found,
            // the method returns null instead of a status.
            AttributeResolverContainer container = resolvers.FirstOrDefault();
            if (container == null)
            {
                return result;
            }

            // A resolver that can only read fails the cast here.
            var writableResolver = container.AttributeResolver as IWritableAttributeResolver;
            if (writableResolver == null)
            {
                // A read-only attribute throws to the caller rather than coming back as an error
                // result, unlike failures during the write itself.
                throw new StatusException(new Status(ConfigurationStatusCode.AttributeNotWritable, StatusType.Error, false), "None writable attribute cannot be set");
            }

            // Exceptions raised by the write are turned into results. A StatusException keeps its
            // own status, and any other exception becomes UnknownError.
            try
            {
                result = writableResolver.SetAttribute(Specifier, context);
            }
            catch (StatusException ex)
            {
                var entry = new LogEntry("StatusException occurred.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", ex);
                // The entry is logged only when the logger accepts it, so a filtered entry still
                // yields the error result below.
                if (Owner.logger.ShouldLog(entry))
                {
                    Owner.logger.Log(entry);
                }
                // The result reports the status carried by the exception, so the caller sees the
                // resolver's own error code.
                result = new SetAttributeResult(ex.Status);
            }
            catch (Exception ex)
            {
                var entry = new LogEntry("Unhandled exception occurred.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", ex);
                if (Owner.logger.ShouldLog(entry))
                {
                    Owner.logger.Log(entry);
                }
                // Details of an unexpected exception reach only the log; the caller gets the
                // generic UnknownError code.
                result = new SetAttributeResult(new ConfigurationStatus(ConfigurationStatusCode.UnknownError));
            }

            return result;
        }
    }

    #endregion

    #region Invoke Action

    private sealed class InvokeActionCaller
    {
        public ConfigurationManager Owner;
        public InvokeActionSpecifier Specifier;

        /// <summary>
        /// Combines the specifier parameter with the workspace handle taken from the stored
        /// Specifier, so both must describe the same call.
        /// </summary>
        internal IAsyncResult BeginInvokeAction2(InvokeActionSpecifier specifier, CallHandleContext context, AsyncCallback callback, object state)
        {
            return Owner.actionHandler.BeginInvokeAction(specifier, Specifier.WorkspaceHandle, context, callback, state);
        }

        /// <summary>
        /// Must receive the IAsyncResult returned by BeginInvokeAction2; it simply forwards to the
        /// action handler.
        /// </summary>
        internal InvokeActionResult EndInvokeAction2(IAsyncResult asyncResult)
        {
            return Owner.actionHandler.EndInvokeAction(asyncResult);
        }
    }

    #endregion

    #region ApplyDDTemplate

    private sealed class ApplyDdTemplateCaller
    {
        public ConfigurationManager Owner;
        public ApplyDdTemplateSpecifier Specifier;

        /// <summary>
        /// Applies a DD Template dynamically
        /// </summary>
        /// <param name="specifier">The specifier to retrieve the  DD Template</param>
        /// <param name="context">the context for the call</param>
        /// <returns>The result containing the results of the call</returns>
        internal ApplyDdTemplateResult ApplyDdTemplate(ApplyDdTemplateSpecifier specifier, CallHandleContext context)
        {
            // Only the stored Specifier reaches the template applier. The context and the
            // specifier parameter are not passed on.
            return Owner.ddTemplateApplier.ApplyDdTemplate(Specifier);
        }
    }

    #endregion
}
