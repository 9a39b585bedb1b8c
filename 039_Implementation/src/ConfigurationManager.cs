/*
 * Serves configuration requests (top-level menus, children, header information, attribute reads
 * and writes, block sets) as Begin/End asynchronous pairs, where each Begin hands
 * BeginExecuteWithHandle a specifier, a workspace handle, a factory for an error result, the core
 * delegate, an operation name and a description, and each End passes the IAsyncResult to
 * EndExecute. Menus, header information and block sets are pinned to the device workspace, while
 * children and attribute operations use the handle on the specifier. Attribute reads that the
 * resolver expands into several specifiers are queued to the private thread pool, run as two
 * sequential reads and merged into one result. Disposal stops dynamic variable polling, disposes
 * the owned services and logs the end of the manager's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Configuration.Common.ActionHandler;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Implementation;

/// <summary>
/// See <see cref="IConfigurationManager"/>.
/// </summary>
public partial class ConfigurationManager : IConfigurationManager, IDisposable
{
    private readonly Dictionary<ISpecifier, IAsyncResult> pendingResults = new Dictionary<ISpecifier, IAsyncResult>();
    private readonly CallbackCache callbackCache = new CallbackCache();

    private readonly IReferenceListBuilder referenceListBuilder;
    private readonly IActionHandler actionHandler;
    private readonly IDdTemplateApplier ddTemplateApplier;
    private readonly IAttributeResolverLocator attributeResolverLocator;
    private readonly IScaledWorkspaceDirector workspaceDirector;
    private readonly BitActionManager bitActionManager;
    private readonly ISubscriptionManager subscriptionManager;
    private readonly ILogger logger;
    private readonly IEddService eddService;
    private readonly IDynamicVariableScheduler dynamicVariableScheduler;
    private readonly IDeviceValueReader deviceValueReader;
    private readonly ICallContextManager callContextManager;

    private readonly IHeaderInformationProvider headerInformationProvider;
    private readonly IPrivateThreadPool2 threadPool;
    private readonly ITransferConfigOperatorFactory operatorFactory;
    /// <summary>
    /// Volatile so a check on one thread sees a disposal finished on another; it is only set inside
    /// the disposing branch, so Dispose(false) leaves it false and does no cleanup.
    /// </summary>
    private volatile bool isDisposed;

    /// <summary>
    /// Passed into the WorkItemContext when a split attribute read is queued to the thread pool.
    /// </summary>
    private readonly SystemId systemId;
    /// <summary>
    /// Built in the constructor from the workspace director, the partial-EDD flag and the protocol;
    /// it resolves GetChildren specifiers and expands and merges GetAttributes specifiers.
    /// </summary>
    private readonly AttributeSpecifierResolver specifierTranslator;

    /// <summary>
    /// Assigned once, during construction, through InitializeIdentifier and the private setter of
    /// Identifier.
    /// </summary>
    private ConfigurationReferenceIdentifier configurationReferenceId;

    /// <inheritdoc/>
    public ConfigurationReferenceIdentifier Identifier { get => configurationReferenceId; private set => configurationReferenceId = value; }

    /// <inheritdoc/>
    public void Dispose()
    {
        // Finalization is suppressed because the managed cleanup has already run.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Cleans up the configuration manager.
    /// </summary>
    /// <param name="disposing">Whether or not we're really disposing.</param>
    protected virtual void Dispose(bool disposing)
    {
        // Makes repeated Dispose calls no-ops once a disposing call has completed.
        if (isDisposed)
        {
            return;
        }
        
        if(disposing)
        {
            // Polling is stopped before the EDD service, workspace director, device value reader
            // and action handler are disposed, in that order.
            dynamicVariableScheduler.EndPolling();
            eddService.Dispose();
            workspaceDirector.Dispose();
            deviceValueReader.Dispose();
            actionHandler.Dispose();

            var logEntry = new LogEntry("ConfigurationManager deleted", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            logger.Log(logEntry);                    
            
            // Set only after every disposal call and the log have returned, so if one of them
            // throws, the flag stays false and a later Dispose runs the whole sequence again.
            isDisposed = true;
        }
    }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationManager"/> class.
    /// </summary>
    /// <param name="systemId">System that this configuration manager will work with.</param>
    /// <param name="referenceListBuilder">A helper to which we delegate builder ops.</param>
    /// <param name="actionHandler">Used to handle actions.</param>
    /// <param name="attributeResolverLocator">Object that locates the attribute resolver objects.</param>
    /// <param name="scaledWorkspaceDirector">The director object for the workspaces.</param>
    /// <param name="bitActionManager">The bit action manager.</param>
    /// <param name="subscriptionManager">For dealing with DV subscription.</param>
    /// <param name="callContextManager">Object for constructing the CallHandleContexts.</param>
    /// <param name="logger">For logging.</param>
    /// <param name="eddService">The eddService.</param>
    /// <param name="dynamicVariableScheduler">To poll and preprocess dynamic variables.</param>
    /// <param name="deviceValueReader">The device value reader.</param>
    /// <param name="ddTemplateApplier">The DD template applier.</param>
    /// <param name="headerInformationProvider">The header information provider.</param>
    /// <param name="threadPool">Thread pool used for queued work items.</param>
    /// <param name="transferConfigOperatorFactory">For getting xfer config operator.</param>
    /// <param name="allowPartialEdd">Set to true if EDD should be loaded in degraded mode</param>
    /// <param name="protocol">Protocol used for the communication</param>
    public ConfigurationManager(SystemId systemId, IReferenceListBuilder referenceListBuilder, IActionHandler actionHandler,
                                IAttributeResolverLocator attributeResolverLocator, IScaledWorkspaceDirector scaledWorkspaceDirector,
                                BitActionManager bitActionManager, ISubscriptionManager subscriptionManager, ICallContextManager callContextManager,
                                ILogger logger, IEddService eddService, IDynamicVariableScheduler dynamicVariableScheduler, IDeviceValueReader deviceValueReader,
                                IDdTemplateApplier ddTemplateApplier, IHeaderInformationProvider headerInformationProvider, IPrivateThreadPool2 threadPool, ITransferConfigOperatorFactory transferConfigOperatorFactory,
                                bool allowPartialEdd, IProtocol protocol)
    {
        // These five dependencies are stored before any null check and are never checked
        // themselves; logger is used at the end of the constructor to log creation.
        this.logger = logger;
        this.eddService = eddService;
        this.dynamicVariableScheduler = dynamicVariableScheduler;
        this.deviceValueReader = deviceValueReader;
        this.systemId = systemId;

        // Seven of the dependencies are checked here, each throwing ArgumentNullException with its
        // parameter name before any of them is stored.
        if (referenceListBuilder == null)
        {
            throw new ArgumentNullException(nameof(referenceListBuilder));
        }

        if (actionHandler == null)
        {
            throw new ArgumentNullException(nameof(actionHandler));
        }

        if (attributeResolverLocator == null)
        {
            throw new ArgumentNullException(nameof(attributeResolverLocator));
        }

        if (scaledWorkspaceDirector == null)
        {
            throw new ArgumentNullException(nameof(scaledWorkspaceDirector));
        }

        if (subscriptionManager == null)
        {
            throw new ArgumentNullException(nameof(subscriptionManager));
        }

        if(callContextManager == null)
        {
            throw new ArgumentNullException(nameof(callContextManager));
        }

        if (transferConfigOperatorFactory == null)
        {
            throw new ArgumentNullException(nameof(transferConfigOperatorFactory));
        }

        // The identifier does not depend on the injected services, so it can be created before
        // they are assigned.
        InitializeIdentifier();

        this.referenceListBuilder = referenceListBuilder;
        this.actionHandler = actionHandler;
        this.attributeResolverLocator = attributeResolverLocator;
        this.workspaceDirector = scaledWorkspaceDirector;
        this.bitActionManager = bitActionManager;
        this.subscriptionManager = subscriptionManager;
        this.callContextManager = callContextManager;

        this.ddTemplateApplier = ddTemplateApplier;
        this.headerInformationProvider = headerInformationProvider;
        this.threadPool = threadPool;
        this.operatorFactory = transferConfigOperatorFactory;

        // Must follow the assignment of workspaceDirector above, because the resolver is built
        // from that field rather than from the parameter.
        this.specifierTranslator = new AttributeSpecifierResolver(workspaceDirector, allowPartialEdd, protocol);

        // Paired with the "ConfigurationManager deleted" entry written during disposal, under the
        // same two categories.
        var logEntry = new LogEntry("ConfigurationManager created", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information);
        logger.Log(logEntry);
    }

    /// <inheritdoc/>
    public void ShutdownSubscription()
    {
        // Stops polling and subscriptions without disposing anything, so the EDD service,
        // workspaces and reader stay usable.
        dynamicVariableScheduler.EndPolling();
        subscriptionManager.ShutdownSubscription();
    }

    /// <inheritdoc/>
    public WorkspaceHandle GetWorkspaceHandle(WorkspaceId workspaceId)
    {
        // Pure pass-through to the workspace director; no resolution or checks are done here.
        return workspaceDirector.GetWorkspaceHandle(workspaceId);
    }

    /// <summary>
    /// Gives the manager a fresh ConfigurationReferenceIdentifier; called only from the
    /// constructor.
    /// </summary>
    private void InitializeIdentifier()
    {
        var identifierToSet = new ConfigurationReferenceIdentifier();

        this.Identifier = identifierToSet;
    }

    /// <inheritdoc/>
    public IAsyncResult BeginGetTopLevelMenus(GetTopLevelMenuSpecifier menuSpecifier, AsyncCallback callback, object state)
    {
        // Top-level menus, header information and block sets always run in the device workspace,
        // whatever workspace the caller holds.
        return BeginExecuteWithHandle<GetTopLevelMenuSpecifier, GetTopLevelMenusResult>(menuSpecifier, workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device), callback, state,
                                                                                    errorStatus => new GetTopLevelMenusResult(errorStatus, null),
                                                                                    GetTopLevelMenusCore, "GetTopLevelMenus", $"Parent [{menuSpecifier.ParentReferenceIdentifier.ToFullString()}]");
    }

    /// <inheritdoc/>
    public GetTopLevelMenusResult EndGetTopLevelMenus(IAsyncResult asyncResult)
    {
        // Each End method only names the expected result type; the work was bound to the
        // IAsyncResult by the matching Begin call.
        return EndExecute<GetTopLevelMenusResult>(asyncResult);
    }

    /// <inheritdoc/>
    public IAsyncResult BeginGetChildren(GetChildrenSpecifier childrenSpecifier, AsyncCallback callback, object state)
    {
        // The resolved specifier provides the workspace handle and is the one executed, while the
        // log description still shows the reference identifier of the caller's original specifier.
        var updatedChildrenSpecifier = specifierTranslator.ResolveGetChildrenSpecifier(childrenSpecifier);

        return BeginExecuteWithHandle<GetChildrenSpecifier, GetChildrenResult>(updatedChildrenSpecifier, updatedChildrenSpecifier.WorkspaceHandle, callback, state,
                                                                           errorStatus => new GetChildrenResult(errorStatus, null),
                                                                           GetChildrenCore, "GetChildren", $"Parent [{((ReferenceIdentifier)childrenSpecifier.DdItemReferenceIdentifier).ToFullString()}]");
    }

    /// <inheritdoc/>
    public GetChildrenResult EndGetChildren(IAsyncResult asyncResult)
    {
        return EndExecute<GetChildrenResult>(asyncResult);
    }

    /// <inheritdoc/>
    public IAsyncResult BeginGetHeaderInformation(GetHeaderInformationSpecifier spec, AsyncCallback callback, object state)
    {
        // Runs in the device workspace like the top-level menus; the operation has no parent to
        // describe, so the description is empty.
        return BeginExecuteWithHandle<GetHeaderInformationSpecifier, GetHeaderInformationResult>(spec, workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device), callback, state,
                                                                                             errorStatus => new GetHeaderInformationResult(errorStatus, null),
                                                                                             GetHeaderInformationCore, "GetHeaderInformation", string.Empty);
    }

    /// <inheritdoc/>
    public GetHeaderInformationResult EndGetHeaderInformation(IAsyncResult asyncResult)
    {
        return EndExecute<GetHeaderInformationResult>(asyncResult);
    }

    /// <inheritdoc/>
    public IAsyncResult BeginGetAttributes(GetAttributesSpecifier attributesSpecifier, AsyncCallback callback, object state)
    {
        // The resolver may turn one request into several specifiers that have to be read
        // separately and merged.
        var splitGetAttributesSpecifiers = specifierTranslator.ExpandGetAttributesSpecifier(attributesSpecifier);

        // With more than one specifier the request cannot go through a single
        // BeginExecuteWithHandle call, so the combined read runs on the private thread pool and
        // the caller waits on a result completed later.
        if (splitGetAttributesSpecifiers.Count > 1)
        {
            // Created here and returned at once; ExecuteSplitGetAttributes completes it on a pool
            // thread, which then invokes the caller's callback with the caller's state.
            var asyncResult = new AsyncResult<GetAttributesResult>(callback, state);

            // The tuple carries both the result to complete and the expanded specifiers, since the
            // work item receives only one state object; the call context of the original specifier
            // goes with it.
            var workItemContext = new WorkItemContext(systemId, attributesSpecifier.Context, ExecuteSplitGetAttributes,
                Tuple.Create<AsyncResult<GetAttributesResult>, List<GetAttributesSpecifier>>(asyncResult, splitGetAttributesSpecifiers), "BeginGetAttributes-Redirect");
            threadPool.QueueUserWorkItem(workItemContext);

            return asyncResult;
        }

        // With a single specifier the read proceeds directly, exactly as an unsplit request.
        return BeginGetAttributesCore(splitGetAttributesSpecifiers.FirstOrDefault(), callback, state);
    }

    /// <summary>
    /// Runs on a pool thread and expects the list from ExpandGetAttributesSpecifier to hold at
    /// least three entries: the first two are read and the third is passed to the merge.
    /// </summary>
    private void ExecuteSplitGetAttributes(object state)
    {
        Tuple<AsyncResult<GetAttributesResult>, List<GetAttributesSpecifier>> splitRead = (Tuple<AsyncResult<GetAttributesResult>, List<GetAttributesSpecifier>>)state;
        GetAttributesResult getAttributesResult = null;
        try
        {
            var specifiers = splitRead.Item2;
            // Each Begin is immediately followed by its End, so the two halves are read one after
            // the other on this thread, never in parallel.
            var leftAsyncResult = BeginGetAttributesCore(specifiers[0], GenericAsyncEndCallback, null);
            GetAttributesResult leftSpecifiersResponses = EndGetAttributes(leftAsyncResult);
            var rightAsyncResult = BeginGetAttributesCore(specifiers[1], GenericAsyncEndCallback, null);
            GetAttributesResult rightSpecifiersResponses = EndGetAttributes(rightAsyncResult);
            // For example, with specifiers [A, B, C], A and B are read in turn and their two
            // results are merged according to C into the single result the caller receives.
            getAttributesResult = specifierTranslator.MergeAttributeResults(specifiers[2], leftSpecifiersResponses, rightSpecifiersResponses);
        }
        catch (ObjectDisposedException)
        {
            // The return does not skip the finally block, so the caller's result is still
            // completed, with a null value.
            return;
        }
        catch(Exception ex)
        {
            // Any other failure is logged only if the logger accepts the entry, and the exception
            // is not passed on: getAttributesResult stays null.
            LogEntry entry = new LogEntry("Unhandled exception occurred.", new List<string> { "General", "ConfigurationManager" }
                , null, TraceEventType.Error);
            entry.ExtendedProperties.Add("Exception", ex);
            if (logger.ShouldLog(entry))
            {
                logger.Log(entry);
            }
        }
        finally
        {
            // Always runs, so a waiting caller is released in every case; on failure it is
            // completed with a null result and no stored exception, and it is never marked as
            // completed synchronously.
            splitRead.Item1.SetAsCompleted(getAttributesResult, (Exception)null, false);
        }
    }

    /// <summary>
    /// Each specifier runs in the workspace named by its own handle; the description joins the
    /// attribute names with commas, for example "Attributes [Label,Unit]" followed by the reference
    /// identifier.
    /// </summary>
    private IAsyncResult BeginGetAttributesCore(GetAttributesSpecifier attributesSpecifier, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle<GetAttributesSpecifier, GetAttributesResult>(attributesSpecifier, attributesSpecifier.WorkspaceHandle, callback, state,
                                                                               errorStatus => new GetAttributesResult(errorStatus, null),
                                                                               GetAttributes, "GetAttributes", $"Attributes [{string.Join(",", attributesSpecifier.Attributes.Select(a => a.AttributeName))}], RefId [{((ReferenceIdentifier)attributesSpecifier.DdItemReferenceIdentifier).ToFullString()}]");
    }
    
    /// <inheritdoc/>
    public GetAttributesResult EndGetAttributes(IAsyncResult asyncResult)
    {
        return EndExecute<GetAttributesResult>(asyncResult);
    }

    /// <inheritdoc/>
    public IAsyncResult BeginSetAttribute(SetAttributeSpecifier setAttributeSpecifier, AsyncCallback callback, object state)
    {
        // Setting an attribute takes one of two paths, chosen per call from the specifier inside
        // the core delegate rather than before queuing.
        return BeginExecuteWithHandle<SetAttributeSpecifier, SetAttributeResult>(setAttributeSpecifier, setAttributeSpecifier.WorkspaceHandle, callback, state,
                                                                             errorStatus => new SetAttributeResult(errorStatus),
                                                                             (specifier, context) =>
                                                                             {
                                                                                 // Transfer-config writes go through an operator
                                                                                 // created for this call instead of the
                                                                                 // SetAttributeCaller path.
                                                                                 if (specifier.IsTransferConfig)
                                                                                 {
                                                                                     // The operator is created for the workspace id of
                                                                                     // the specifier's handle, receives the director's
                                                                                     // View for both of its view arguments, and gets the
                                                                                     // specifier's context.
                                                                                     var transferConfigOperator = operatorFactory.Create(specifier.WorkspaceHandle.WorkspaceId, workspaceDirector.View, workspaceDirector.View, specifier.Context);
                                                                                     return GenericCallHandleTransferConfig(specifier, transferConfigOperator);
                                                                                 }
                                                                                 else
                                                                                 {
                                                                                     // A new SetAttributeCaller is built for every write,
                                                                                     // holding this manager as Owner and the specifier
                                                                                     // being written.
                                                                                     return new SetAttributeCaller { Owner = this, Specifier = specifier }.SetAttribute(specifier, context);
                                                                                 }
                                                                             }, "SetAttribute", $"Name [{setAttributeSpecifier.Attribute.AttributeName}], RefId [{((ReferenceIdentifier)setAttributeSpecifier.DdItemReferenceIdentifier).ToFullString()}], Value [{setAttributeSpecifier.Value}]");
    }

    /// <inheritdoc/>
    public SetAttributeResult EndSetAttribute(IAsyncResult asyncResult)
    {
        return EndExecute<SetAttributeResult>(asyncResult);
    }

    /// <inheritdoc/>
    public IAsyncResult BeginGetBlockSet(GetBlockSetSpecifier blockReferencesSpecifier, AsyncCallback callback, object state)
    {
        // Like menus and header information, block sets are always read in the device workspace,
        // whatever handle the caller holds.
        return BeginExecuteWithHandle<GetBlockSetSpecifier, GetBlockSetResult>(blockReferencesSpecifier, workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device), callback, state,
                                                                           errorStatus => new GetBlockSetResult(errorStatus, null),
                                                                           GetBlockSet, "GetBlockSet", $"Parent [{((ReferenceIdentifier)blockReferencesSpecifier.ParentReferenceIdentifier).ToFullString()}]");
    }

    /// <inheritdoc/>
    public GetBlockSetResult EndGetBlockSet(IAsyncResult asyncResult)
    {
        // Returns the GetBlockSetResult bound to the IAsyncResult by BeginGetBlockSet.
        return EndExecute<GetBlockSetResult>(asyncResult);
    }
}
