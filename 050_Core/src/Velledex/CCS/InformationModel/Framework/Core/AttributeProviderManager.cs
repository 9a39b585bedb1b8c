/*
 * Routes attribute reads, writes, method invocations, subscriptions and unsubscriptions on a node
 * to a list of attribute providers, choosing providers by the attribute names each one declares.
 * Reads split the requested names among every provider that can read them and run them through a
 * ReadOperation aggregator. The results are then reordered to match the request, and names no
 * provider returned are filled in as not found. Writes, subscriptions and unsubscriptions pick the
 * first provider of the matching capability and wrap that single call in an aggregator. When no
 * provider matches, they complete synchronously with a failure status. The provider list must be
 * installed with AddAttributeProviders before any lookup can succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Framework.Core
{
    public class AttributeProviderManager : IAttributeProviderManager
    {
        private readonly ILogger logger;

        /// <summary>
        /// Used both to resolve the protocol for reads and to be handed into the NodeConfiguration
        /// rebuilt for subscriptions.
        /// </summary>
        private IDeviceInformationService deviceInformationService;

        /// <summary>
        /// Exposes the live list field, so callers see the set installed by the latest
        /// AddAttributeProviders call.
        /// </summary>
        public IEnumerable<IAttributeProvider> AttributeProviders
        {
            get
            {
                return attributeProviders;
            }
        }

        /// <summary>
        /// Starts empty, so until providers are added every read returns AttributeNotFound for each
        /// name and every lookup by name fails.
        /// </summary>
        private List<IAttributeProvider> attributeProviders = new List<IAttributeProvider>();

        public AttributeProviderManager(ILogger logger, IDeviceInformationService deviceInformationService)
        {
            this.logger = logger;
            this.deviceInformationService = deviceInformationService;
        }

        /// <summary>
        /// Replaces the whole provider set rather than appending to it; ToList takes a snapshot, so
        /// later changes to the passed sequence are not seen. List order becomes lookup order for
        /// FindProvider.
        /// </summary>
        public void AddAttributeProviders(IEnumerable<IAttributeProvider> providers)
        {
            attributeProviders = providers.ToList();
        }

        /// <summary>
        /// The protocol is resolved before any async work starts, so an unknown system makes
        /// GetProtocol throw StatusException straight to the caller instead of completing the async
        /// result.
        /// </summary>
        public IAsyncResult BeginReadAllAttributes(INode node, SystemId systemId, CallContext callContext, AsyncCallback callback, object state)
        {
            IProtocol protocol = GetProtocol(systemId);

            // The all-attributes list can hold the same name twice when two providers declare it,
            // and each occurrence yields its own entry in the result.
            return BeginReadInternal(node, GetAllReadableAttributes(), systemId, callContext, callback, state, protocol);
        }

        /// <summary>
        /// Both End methods for reads cast to the same result type, so either one can end either
        /// Begin call.
        /// </summary>
        public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult ar)
        {
            return ((AsyncResult<IEnumerable<AttributeReadResult>>)ar).EndInvoke();
        }

        /// <summary>
        /// Unlike the all-attributes variant, the caller's names are used as given, including names
        /// no provider declares, which come back as AttributeNotFound.
        /// </summary>
        public IAsyncResult BeginReadAttributes(INode node, IEnumerable<string> attributeNames, SystemId systemId, CallContext callContext, AsyncCallback callback, object state)
        {
            IProtocol protocol = GetProtocol(systemId);

            return BeginReadInternal(node, attributeNames, systemId, callContext, callback, state, protocol);
        }

        public IEnumerable<AttributeReadResult> EndReadAllAttributes(IAsyncResult ar)
        {
            return ((AsyncResult<IEnumerable<AttributeReadResult>>)ar).EndInvoke();
        }

        public IAsyncResult BeginWriteAttribute(INode node, string attributeName, object attributeValue, CallContext callContext, AsyncCallback callback, object state)
        {
            AsyncResult<AttributeWriteResult> asyncResult = new AsyncResult<AttributeWriteResult>(callback, state);

            // The write goes only to the first matching IAttributeWriter. On failure it
            // completes synchronously with the NoAttributeProvider status and does not invoke a
            // provider.
            Status status = FindProvider(attributeName, AttributeProviders, out IAttributeWriter provider);

            if (!status.IsSuccessful)
            {
                AttributeWriteResult attributeWriteResult = new AttributeWriteResult
                {
                    AttributeName = attributeName,
                    Status = status
                };

                asyncResult.SetAsCompleted(attributeWriteResult, null, true);
            }
            else
            {
                NodeRequest request = new NodeRequest(node, attributeName, attributeValue, callContext);

                ReadOperation<AttributeWriteResult> aggregator = new ReadOperation<AttributeWriteResult>(logger);
                // Only one source is added, so the aggregator is expected to yield a single
                // result, which First() takes.
                aggregator.AddSource(new WriteSubOperation(provider, request, logger));
                aggregator.BeginReadSources(callContext, delegate(IAsyncResult iar)
                {
                    List<AttributeWriteResult> list = new List<AttributeWriteResult>
                    {
                        aggregator.EndReadSources(iar).First()
                    };

                    // Passes through the inner operation's completed-synchronously flag, so
                    // callers see true only when the provider finished inline.
                    asyncResult.SetAsCompleted(list.First(), null, iar.CompletedSynchronously);
                }, state);
            }

            return asyncResult;
        }

        /// <summary>
        /// The cast requires an IAsyncResult produced by BeginWriteAttribute; a result from any
        /// other Begin method fails the cast.
        /// </summary>
        public AttributeWriteResult EndWriteAttribute(IAsyncResult ar)
        {
            return ((AsyncResult<AttributeWriteResult>)ar).EndInvoke();
        }

        public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeSpecifier, AsyncCallback callback, object state)
        {
            AsyncResult<StatusEntry> asyncResult = new AsyncResult<StatusEntry>(callback, state);

            // The provider is chosen by the name returned from subscribeSpecifier.GetNodeAttribute(). That value
            // is also passed as the second argument of the rebuilt NodeConfiguration.
            Status status = FindProvider(subscribeSpecifier.GetNodeAttribute(), AttributeProviders, out ISubscriptionProvider provider);

            if (!status.IsSuccessful)
            {
                StatusEntry subscribeResult = new StatusEntry();
                // The failure result carries both the status and an empty OperationState.
                subscribeResult.SetStatus(status);
                subscribeResult.SetState(new OperationState());

                asyncResult.SetAsCompleted(subscribeResult, null, true);
            }
            else
            {
                // The rebuilt configuration copies the caller's values and adds this manager's
                // device information service as the last argument.
                NodeConfiguration subscribeArgs = new NodeConfiguration(subscribeSpecifier.GetSystemId(), subscribeSpecifier.GetNodeAttribute(), subscribeSpecifier.GetIndex(), subscribeSpecifier.GetCallContext(), subscribeSpecifier.GetPublishing(), subscribeSpecifier.GetTag(), deviceInformationService);
                ReadOperation<StatusEntry> aggregator = new ReadOperation<StatusEntry>(logger);
                aggregator.AddSource(new SubscribeSubOperation(node, provider, subscribeArgs, logger));
                // The aggregated read runs in the context returned by GetCallContext(), which is the fourth
                // value passed to NodeConfiguration.
                aggregator.BeginReadSources(subscribeSpecifier.GetCallContext(), delegate(IAsyncResult iar)
                {
                    List<StatusEntry> list = new List<StatusEntry>
                    {
                        aggregator.EndReadSources(iar).First()
                    };

                    asyncResult.SetAsCompleted(list.First(), null, iar.CompletedSynchronously);
                }, state);
            }

            return asyncResult;
        }

        public StatusEntry EndSubscribe(IAsyncResult ar)
        {
            return ((AsyncResult<StatusEntry>)ar).EndInvoke();
        }

        /// <summary>
        /// The provider is found by attributeName alone; specifier is passed unchanged to the
        /// provider and is not used in the lookup.
        /// </summary>
        public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState specifier, CallContext callContext, AsyncCallback callback, object state)
        {
            AsyncResult<StatusHolder> asyncResult = new AsyncResult<StatusHolder>(callback, state);

            Status status = FindProvider(attributeName, AttributeProviders, out ISubscriptionProvider provider);

            if (!status.IsSuccessful)
            {
                // On failure the holder carries the NoSubscriptionProvider status from
                // FindProvider, and completion is marked synchronous.
                StatusHolder unsubscribeResult = new StatusHolder();
                unsubscribeResult.SetStatus(status);

                asyncResult.SetAsCompleted(unsubscribeResult, null, true);
            }
            else
            {
                ReadOperation<StatusHolder> aggregator = new ReadOperation<StatusHolder>(logger);
                aggregator.AddSource(new UnsubscribeSubOperation(node, provider, attributeName, specifier, logger, callContext));
                aggregator.BeginReadSources(callContext, delegate(IAsyncResult iar)
                {
                    List<StatusHolder> list = new List<StatusHolder>
                    {
                        aggregator.EndReadSources(iar).First()
                    };

                    asyncResult.SetAsCompleted(list.First(), null, iar.CompletedSynchronously);
                }, state);
            }

            return asyncResult;
        }

        public StatusHolder EndUnsubscribe(IAsyncResult ar)
        {
            return ((AsyncResult<StatusHolder>)ar).EndInvoke();
        }

        /// <summary>
        /// Unlike the other write path, this resolves no protocol and takes the system id directly,
        /// passing it to the invoker.
        /// </summary>
        public Status WriteAttributeSync(SystemId systemId, INode node, string attributeName, object attributeValue, CallContext callContext)
        {
            // This path is synchronous and uses IMethodInvoker, which is a different
            // capability from the IAttributeWriter used by BeginWriteAttribute. The returned
            // status reflects only whether a handler was found. The outcome of InvokeMethod is not reported.
            Status status = FindProvider(attributeName, AttributeProviders, out IMethodInvoker provider);

            if (status.IsSuccessful)
            {
                provider.InvokeMethod(systemId, node, attributeName, attributeValue, callContext);
            }

            return status;
        }

        /// <summary>
        /// Core of both read entry points. It groups distinct names by provider and starts one
        /// sub-operation per provider. On completion it reorders the results to match
        /// requestedNames.
        /// </summary>
        private IAsyncResult BeginReadInternal(INode node, IEnumerable<string> attributeNames, SystemId systemId, CallContext callContext, AsyncCallback callback, object state, IProtocol protocol)
        {
            AsyncResult<IEnumerable<AttributeReadResult>> asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

            // Materialises the names once so the sequence is not enumerated again in
            // GroupAttributesByProvider and later in OnReadCompleted.
            List<string> requestedNames = attributeNames as List<string> ?? attributeNames.ToList();

            // Distinct keeps a name from being sent twice to one provider, while requestedNames
            // keeps duplicates so the output mirrors the request. For example, [A, B, A] with P1
            // reading {A, C} and P2 reading {B} gives P1 [A] and P2 [B], and the results come back
            // as A, B, A.
            IDictionary<IAttributeProvider, IEnumerable<string>> providerAttributes = GroupAttributesByProvider(requestedNames.Distinct(), AttributeProviders);

            // No provider matches any name, including the case of an empty request. The call then
            // completes synchronously, with one not-found entry per requested name or an empty
            // sequence.
            if (!providerAttributes.Any())
            {
                // Select is lazy, so the not-found results are created each time the caller
                // enumerates them.
                IEnumerable<AttributeReadResult> notFoundResults = requestedNames.Select(name => CreateAttributeNotFoundResult(name));

                asyncResult.SetAsCompleted(notFoundResults, null, true);

                return asyncResult;
            }

            var aggregator = new ReadOperation<AttributeReadResult>(logger);

            foreach (var item in providerAttributes)
            {
                // Each provider receives only its own matching names, sharing the same node,
                // context, system id and protocol.
                var specifier = new InternalReadSpecifier(node, item.Value, callContext, systemId, protocol);

                aggregator.AddSource(new AttributeReadSubOperation(item.Key, specifier, logger));
            }

            // The completion lambda captures the aggregator and the requested names and bundles
            // them into ReadAllState for OnReadCompleted.
            aggregator.BeginReadSources(callContext, ar =>
            {
                ReadAllState readState = new ReadAllState();
                readState.SetAsyncResult(ar);
                readState.SetReader(aggregator);
                readState.SetAttributeNames(requestedNames);

                OnReadCompleted(readState, asyncResult);
            }, state);

            return asyncResult;
        }

        /// <summary>
        /// Ends the aggregated read and builds the output in request order. For each requested name
        /// it takes the first provider result with that name, or a not-found result. Provider
        /// results whose names were not requested are dropped.
        /// </summary>
        private void OnReadCompleted(ReadAllState readState, IAsyncResult ar)
        {
            List<AttributeReadResult> orderedResults = new System.Collections.Generic.List<AttributeReadResult>();

            List<AttributeReadResult> providerResults = readState.GetReader().EndReadSources(readState.GetAsyncResult()).ToList();
            AttributeReadResult attributeReadResult;

            foreach (string attributeName in readState.GetAttributeNames())
            {
                // When two providers both read a name, whichever result appears first in the
                // aggregated list is used and the other is ignored. The lookup is a linear scan
                // per name.
                attributeReadResult = providerResults.Find(delegate(AttributeReadResult r)
                {
                    return r.AttributeName == attributeName;
                });

                if (attributeReadResult == null)
                {
                    attributeReadResult = CreateAttributeNotFoundResult(attributeName);
                }

                orderedResults.Add(attributeReadResult);
            }

            ((AsyncResult<IEnumerable<AttributeReadResult>>)ar).SetAsCompleted(orderedResults, null, readState.GetAsyncResult().CompletedSynchronously);
        }

        /// <summary>
        /// Marks the missing attribute as unrecoverable with a null value, the same shape used for
        /// both the no-provider and the no-result cases.
        /// </summary>
        private AttributeReadResult CreateAttributeNotFoundResult(string attributeName)
        {
            return new AttributeReadResult
            {
                AttributeName = attributeName,
                AttributeValue = null,
                Status = new Status(StatusCodes.InformationModelStatus.AttributeNotFound, StatusType.UnRecoverable, false)
            };
        }

        /// <summary>
        /// A name readable by several providers is assigned to each of them, so it is read more
        /// than once. Providers that match no requested name are left out, which keeps the
        /// dictionary empty when nothing matches.
        /// </summary>
        private IDictionary<IAttributeProvider, IEnumerable<string>> GroupAttributesByProvider(IEnumerable<string> requestedNames, IEnumerable<IAttributeProvider> providers)
        {
            Dictionary<IAttributeProvider, IEnumerable<string>> dictionary = new Dictionary<IAttributeProvider, IEnumerable<string>>();

            List<IAttributeProvider> list = providers as List<IAttributeProvider> ?? providers.ToList();
            List<string> attributeNames = requestedNames as List<string> ?? requestedNames.ToList();

            foreach (IAttributeProvider attributeProvider in list)
            {
                // Intersect also removes duplicates and keeps the order of the requested names.
                List<string> matchingAttributes = attributeNames.Intersect(attributeProvider.GetReadableAttributes()).ToList();

                if (matchingAttributes.Any())
                {
                    dictionary.Add(attributeProvider, matchingAttributes);
                }
            }

            return dictionary;
        }

        private Status FindProvider(string attributeName, IEnumerable<IAttributeProvider> providers, out IAttributeWriter provider)
        {
            provider = null;

            // Starts as the failure status and is replaced only when a match is found, so an empty
            // provider list returns NoAttributeProvider with provider null.
            Status status = new Status(StatusCodes.InformationModelStatus.NoAttributeProvider, StatusType.UnRecoverable, false);

            foreach (IAttributeProvider attributeProvider in providers)
            {
                // The scan stops at the first provider that is an IAttributeWriter and lists
                // the name. Provider order therefore decides which writer handles a name claimed
                // by more than one provider.
                if (attributeProvider is IAttributeWriter
                    && ((IAttributeWriter)attributeProvider).GetWritableAttributes().Contains(attributeName))
                {
                    provider = (IAttributeWriter)attributeProvider;

                    // The success status has no code and only its success flag set.
                    status = new Status(null, StatusType.UnRecoverable, true);

                    break;
                }
            }
            return status;
        }

        /// <summary>
        /// Same first-match scan as the writer lookup, but over ISubscriptionProvider and its
        /// subscribable names. Failure yields NoSubscriptionProvider.
        /// </summary>
        private Status FindProvider(string attributeName, IEnumerable<IAttributeProvider> providers, out ISubscriptionProvider provider)
        {
            provider = null;

            Status status = new Status(StatusCodes.InformationModelStatus.NoSubscriptionProvider, StatusType.UnRecoverable, false);

            foreach (IAttributeProvider attributeProvider in providers)
            {
                if (attributeProvider is ISubscriptionProvider
                     && ((ISubscriptionProvider)attributeProvider).GetSubscribableAttributes().Contains(attributeName))
                {
                    provider = (ISubscriptionProvider)attributeProvider;

                    status = new Status(null, StatusType.UnRecoverable, true);

                    break;
                }
            }
            return status;
        }

        private Status FindProvider(string attributeName, IEnumerable<IAttributeProvider> providers, out IMethodInvoker provider)
        {
            provider = null;

            // When no IMethodInvoker lists the name, NoWriteHandler is returned and
            // provider stays null.
            Status status = new Status(StatusCodes.InformationModelStatus.NoWriteHandler, StatusType.UnRecoverable, false);

            foreach (IAttributeProvider attributeProvider in providers)
            {
                // Matches on GetMethodNames, so the attribute name here is treated as a method
                // name.
                if (attributeProvider is IMethodInvoker
                     && ((IMethodInvoker)attributeProvider).GetMethodNames().Contains(attributeName))
                {
                    provider = (IMethodInvoker)attributeProvider;

                    status = new Status(null, StatusType.UnRecoverable, true);

                    break;
                }
            }
            return status;
        }

        /// <summary>
        /// Concatenates the readable names of every provider in list order without removing
        /// duplicates.
        /// </summary>
        private IEnumerable<string> GetAllReadableAttributes()
        {
            List<string> readableNames = new List<string>();

            foreach (IAttributeProvider provider in AttributeProviders)
            {
                readableNames.AddRange(provider.GetReadableAttributes());
            }
            return readableNames;
        }

        private IProtocol GetProtocol(SystemId systemId)
        {
            // A failed lookup is reported as DeviceNotFound, whatever status the service returned.
            GetProtocolResult protocol = deviceInformationService.GetProtocol(systemId);

            if (!protocol.Status.IsSuccessful)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceNotFound), "invalid protocol");
            }
            return protocol.Protocol;
        }

        /// <summary>
        /// Carries the inner async result, the aggregator and the requested names from the
        /// completion lambda into OnReadCompleted. All three are set before use.
        /// </summary>
        private class ReadAllState
        {
            private IAsyncResult asyncResult;

            private IEnumerable<string> attributeNames;

            private IAsyncReadSourceHost<AttributeReadResult> reader;

            public IAsyncResult GetAsyncResult() { return asyncResult; }

            public void SetAsyncResult(IAsyncResult value) { asyncResult = value; }

            public IEnumerable<string> GetAttributeNames() { return attributeNames; }

            public void SetAttributeNames(IEnumerable<string> value) { attributeNames = value; }

            public IAsyncReadSourceHost<AttributeReadResult> GetReader() { return reader; }

            public void SetReader(IAsyncReadSourceHost<AttributeReadResult> value) { reader = value; }
        }
    }
}
