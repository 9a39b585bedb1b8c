/*
 * Maps variable action kinds to action types, builds references to device items and item
 * attributes through the EDD service and the reference builder locator, reads method definitions,
 * and manages the workspace and call context of each action. Workspaces are created and registered
 * with the workspace director before an action runs, and their handles are later read back from
 * the running action table. Completion calls LeaveAction before destroying the call context.
 * Dispose marks the handler disposed under the table lock, copies the running contexts, then
 * aborts and completes each one after releasing the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public partial class ActionHandler : IActionHandler, IDisposable
    {
        /// <summary>
        /// PRE_READ and PRE_WRITE both map to PreCommand, so the pre-action direction is lost.
        /// Limit checks, pre-user requests and any unlisted value have no counterpart and yield
        /// Unknown.
        /// </summary>
        public ActionTypeEnum ResolveVariableActionType(VariableActionType variableActionType)
        {
            switch (variableActionType)
            {
                case VariableActionType.POST_EDIT:
                    return ActionTypeEnum.PostEdit;
                case VariableActionType.POST_READ:
                    return ActionTypeEnum.Read;
                case VariableActionType.POST_WRITE:
                    return ActionTypeEnum.Write;
                case VariableActionType.PRE_EDIT:
                    return ActionTypeEnum.PreEdit;
                case VariableActionType.PRE_READ:
                case VariableActionType.PRE_WRITE:
                    return ActionTypeEnum.PreCommand;
                case VariableActionType.LIMITCHECK_VALUE:
                case VariableActionType.PRE_USER_REQUEST:
                    return ActionTypeEnum.Unknown;
                default:
                    return ActionTypeEnum.Unknown;
            }
        }

        /// <summary>
        /// Returns null when the EDD service finds no non-device item. Device items are built from
        /// the key alone, while other items are fetched and given a parent identifier taken from
        /// their key.
        /// </summary>
        private Reference CreateReference(IdedItemReferenceIdentifier idedItemReferenceIdentifier,
            CallHandleContext context)
        {
            Reference reference = null;
            // The identifier must really be a DdItemReferenceIdentifier; any other subtype makes
            // this cast throw InvalidCastException.
            if (((DdItemReferenceIdentifier) idedItemReferenceIdentifier).ResolvedItemType == ItemTypeEnum.Device)
            {
                EddServiceReferenceIdentifier eddServiceReferenceIdentifier = new EddServiceReferenceIdentifier(
                    ((DdItemReferenceIdentifier) idedItemReferenceIdentifier).ResolvedItemType,
                    new CompoundKey(idedItemReferenceIdentifier.AttributeAccessKey.KeyElements.ToList()));
                // The last key element carries the device item's own id, and its symbol name
                // becomes the only feature of the reference.
                string symbolName = _eddService.GetSymbolNameFromItemId(
                    new ItemId(idedItemReferenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemId), context);
                IDictionary<FeatureType, IFeature> features = new Dictionary<FeatureType, IFeature>();
                features.Add(FeatureType.SymbolName, new Feature(FeatureType.SymbolName, symbolName, true));
                EddServiceReference deviceEddServiceReference =
                    new EddServiceReference(eddServiceReferenceIdentifier, features);
                // Devices go through the DeviceInstance builder rather than the builder for their
                // resolved type, with an empty configuration identifier as parent.
                reference = _referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.DeviceInstance)
                    .Build(deviceEddServiceReference, new ConfigurationReferenceIdentifier());
            }
            else
            {
                EddServiceReference eddServiceReference =
                    _eddService.GetItemById((DdItemReferenceIdentifier) idedItemReferenceIdentifier, context);
                // A null lookup result skips building, so the method returns the initial null.
                if (eddServiceReference != null)
                {
                    // Get the referenceIdentifier associated with the owner of the attribute in purview.
                    ReferenceIdentifier attributeReferenceIdentifier;
                    ItemTypeEnum itemTypeEnum = ItemTypeEnum.Unknown;
                    var elements = new List<ReferenceIdentifierElement>();

                    int elementCount = idedItemReferenceIdentifier.AttributeAccessKey.KeyElements.Count();

                    // A key with zero or one element has no owner item, so the attribute belongs
                    // to the configuration root.
                    if (elementCount <= 1)
                    {
                        attributeReferenceIdentifier = new ConfigurationReferenceIdentifier();
                    }
                    else
                    {
                        // Copies every element but the last. For key [A, B, C] the parent key is
                        // [A, B] and its item type is B's type, because the loop leaves the type
                        // of the last copied element.
                        for (int index = 0; index < elementCount - 1; index++)
                        {
                            ReferenceIdentifierElement parentelement =
                                idedItemReferenceIdentifier.AttributeAccessKey.KeyElements
                                    .ElementAt(index);
                            elements.Add(new ReferenceIdentifierElement(parentelement.ItemType, parentelement.ItemId));
                            itemTypeEnum = parentelement.ItemType;
                        }

                        var compoundkey = new CompoundKey(elements);
                        attributeReferenceIdentifier = new IdedNonValueItemReferenceIdentifier(itemTypeEnum, compoundkey);
                    }

                    reference = _referenceBuilderLocator.GetReferenceBuilder(((DdItemReferenceIdentifier) idedItemReferenceIdentifier).ResolvedItemType)
                        .Build(eddServiceReference, attributeReferenceIdentifier);
                }
            }
            return reference;
        }

        /// <summary>
        /// Unlike CreateReference, this passes the identifier itself as the parent and does not
        /// check for a null lookup result before building.
        /// </summary>
        private Reference CreateMenuReference(IdedItemReferenceIdentifier idedItemReferenceIdentifier, CallHandleContext context)
        {
            EddServiceReference eddServiceReference = _eddService.GetItemById((DdItemReferenceIdentifier)idedItemReferenceIdentifier, context);
            return _referenceBuilderLocator.GetReferenceBuilder(((DdItemReferenceIdentifier)idedItemReferenceIdentifier).ResolvedItemType).Build(eddServiceReference,
                idedItemReferenceIdentifier);
        }

        /// <summary>
        /// Returns true with the definition value only for an Action item whose first attribute
        /// result succeeded. Any other item type is logged and yields false with an empty
        /// definition. Empty or failed results throw a StatusException that is not caught here.
        /// Only ObjectDisposedException becomes false, and methodReferenceIdentifier may already be
        /// set when that happens.
        /// </summary>
        private bool GetDefinition(DdItemReferenceIdentifier parentReferenceIdentifier, EddServiceReference eddMethodReference, CallHandleContext callContext, out object definition, out DdItemReferenceIdentifier methodReferenceIdentifier)
        {
            bool returnCode = false;
            definition = "";
            methodReferenceIdentifier = null;

            try
            {
                AttributeResult[] attributeResults;
                if (eddMethodReference.EddServiceReferenceIdentifier.ResolvedItemType == ItemTypeEnum.Action)
                {
                    ReferenceIdentifierBuilder referenceIdentifierBuilder = new ReferenceIdentifierBuilder();                   
                    // Appends the method's first key element id to the parent identifier, giving
                    // the method's identifier under that parent.
                    methodReferenceIdentifier = referenceIdentifierBuilder.CreateNonValueAppendedReferenceIdentifier(parentReferenceIdentifier,
                        eddMethodReference.EddServiceReferenceIdentifier.ResolvedItemType, eddMethodReference.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ElementAt(0).ItemId);

                    // Only the Definition attribute is requested, so the first result is the one
                    // read below.
                    IEnumerable<AttributeSpecifier> attributeSpecifiers = new[] { new AttributeSpecifier(AttributeNameEnum.Definition) };
                    EddAttributesSpecifier eddAttributesSpecifier =
                            new EddAttributesSpecifier(methodReferenceIdentifier, attributeSpecifiers, callContext);
                    attributeResults = _eddService.GetAttributes(eddAttributesSpecifier).ToArray();
                }
                else
                {
                    _logger.Log(new LogEntry($"GetDefinition cannot resolve {eddMethodReference.EddServiceReferenceIdentifier} "));
                    definition = "";
                    return (false);
                }
                if (attributeResults.Any() && attributeResults[0].Status.IsSuccessful)
                {
                    definition = attributeResults[0].Value;
                    returnCode = true;
                }
                else
                {
                    // This status exception propagates to the caller, unlike a disposal during the
                    // lookup.
                    throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.AttributeDependencyDataNotAvailable), "Getting defintion.");
                }
            }
            catch (ObjectDisposedException)
            {
                // Disposal during the lookup is reported as a plain failure rather than an
                // exception.
                returnCode = false;
            }
            return (returnCode);
        }

        /// <summary>
        /// LeaveAction runs first, while the call context still exists, and the context is
        /// destroyed afterwards.
        /// </summary>
        public void ActionComplete(CallHandleContext context)
        {
            LeaveAction(context);
            _callContextManager.DestroyCallContext(context.CallHandle, "Action complete");
        }

        /// <summary>
        /// The contexts are copied and _disposed is set under the same lock. The abort and
        /// completion loop then runs without holding the lock.
        /// </summary>
        public void Dispose()
        {
            List<CallHandleContext> callhandlesToDestroy = new List<CallHandleContext>();
            lock (_runningActionTable)
            {
                _disposed = true;
                foreach (ActionTableEntry actionTableEntry in _runningActionTable)
                {
                    callhandlesToDestroy.Add(actionTableEntry.Context);
                }
            }

            foreach (CallHandleContext callhandleToDestroy in callhandlesToDestroy)
            {
                // Each action is flagged as aborting before it is completed, so it ends as an
                // abort rather than a normal completion.
                SetAbortingFlag(callhandleToDestroy);
                ActionComplete(callhandleToDestroy);
            }

        }

        public WorkspaceHandle GetWorkspaceHandle(CallHandleContext context)
        {
            // The handle comes from the entry that FindActionTableEntry finds for this context.
            FindActionTableEntry(context, out ActionTableEntry actionTableEntry);
            return (actionTableEntry.WorkspaceHandle);
        }

        /// <summary>
        /// A value action of a parent method reuses the parent's workspace and handle. Any other
        /// action with a parent handle gets a new method workspace layered on the parent's, and
        /// then a new call context is created over whichever workspace was chosen.
        /// </summary>
        private void CreateNewWorkspaceAndContext(CallHandleContext context, bool isValueActionOfAParentMethod,
            WorkspaceHandle parentWorkspaceHandle, // Needed to copy the data source from the parent.
            out WorkspaceHandle newWorkspaceHandle, out CallHandleContext newcallContext)
        {
            IWorkspace workspace;
            IDataSource dataSource;
            // Every action with a parent workspace handle, except a value action of a parent method,
            // gets a method workspace of its own. It wraps the parent's workspace as its data source.
            if (!isValueActionOfAParentMethod && parentWorkspaceHandle != null)
            {
                // The parent workspace must also implement IDataSource, or this cast throws.
                dataSource = (IDataSource)_workspaceDirector.GetWorkspace(parentWorkspaceHandle);
                workspace = _workspaceFactory.CreateWorkspace<ICommitWorkspace>(dataSource, _view,
                    _defaultValueResolver, _attributeResolverLocator, _eddService);
                // The new workspace is registered under WorkspaceId.Method, and the handle the
                // director returns identifies it from then on.
                newWorkspaceHandle = _workspaceDirector.AddWorkspaces(
                    new Tuple<WorkspaceId, IWorkspace>(WorkspaceId.Method, workspace));
            }
            else
            {
                // All other actions get no datasource and will be given a main datasource in the Resolve Action method.
                workspace = _workspaceDirector.GetWorkspace(parentWorkspaceHandle);
                // A value action of a parent method shares the parent's workspace and handle, so
                // nothing new is added to the workspace director for it.
                newWorkspaceHandle = parentWorkspaceHandle;
            }
            // Common context handling
            newcallContext = _callContextManager.CreateCallContext(workspace, context.Context, "New Context for Action");
        }
    }
}
