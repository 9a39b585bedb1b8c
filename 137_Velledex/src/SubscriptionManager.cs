    /*
     * Turns client subscription requests into registry entries and polling work, then recomputes
     * and republishes them when workspace values change. Value, attribute, children,
     * value-attribute and moniker requests go through CreateSubscription, which resolves an item's
     * dependencies, registers the subscription and schedules dynamic dependents for polling.
     * Modified-variable-list and scan-progress subscriptions skip the registry and sit in two
     * local dictionaries that are released when the matching workspace events fire. Workspace
     * value-change events reach OnValueChanged, which runs RefreshDependencies on one thread at a
     * time and queues changes that arrive meanwhile. AddWorkspace must be called for a workspace
     * before its changes reach this class, and ShutdownSubscription stops new requests and event
     * handling.
     */
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.CCS.Configuration.Common.Interfaces;
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
#pragma warning disable 1591
    using Velledex.CCS.Fdi.Core;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Status.StatusCodes;
    using Velledex.CCS.Configuration.Interfaces;
    using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

    // Separates the business logic from the workspace and subscription manipulation logic
    public class SubscriptionManager : ISubscriptionManager
    {
        /// <summary>
        /// Identity stamped on every dependent ItemIdentity built here and handed to SubscriptionId
        /// for subscriptions created through CreateSubscription.
        /// </summary>
        public SystemId SystemId
        { get; private set; }

        private readonly IWorkspaceDirector workspaceDirector;
        private readonly ISubscriptionRegistry subscriptionRegistry;
        /// <summary>
        /// Maps a relation kind (the ReferenceValue of an identity) to the action source whose
        /// Create call returns an item's dependencies.
        /// </summary>
        private readonly IActionSourceLocator dependencyResolver;
        private readonly ICallContextManager callContextManager;
        /// <summary>
        /// Receives add and remove calls for dynamic variables, so polling follows the current set
        /// of subscribed dependencies.
        /// </summary>
        private readonly IDynamicVariableScheduler dynamicVariableScheduler;
        private readonly IEddService eddService;
        private readonly ILogger logger;
        private readonly IConfigurationSettings configurationSettings;
        private readonly IUserContextFactory userContextFactory;

        /// <summary>
        /// Guards only isShutdown; isRefreshing and the pending queue are guarded by locking
        /// pendingChanges itself.
        /// </summary>
        private readonly object stateLock = new object();
        /// <summary>
        /// Changes that arrive while a refresh loop is running, kept without duplicates (by Equals)
        /// until that loop takes them as its next batch.
        /// </summary>
        private readonly List<ItemIdentity> pendingChanges = new List<ItemIdentity>();

        private bool isShutdown = false;
        /// <summary>
        /// True while one thread is inside the refresh loop of OnValueChanged; other threads seeing
        /// it set only queue their changes and return.
        /// </summary>
        private bool isRefreshing = false;

        /// <summary>
        /// Keyed by the id the client supplied, not by a registry id; each entry is released when
        /// the Edit workspace reports completion.
        /// </summary>
        private readonly ConcurrentDictionary<SubscriptionId, ISubscriptionHandle> modifiedVarListSubscriptions = new ConcurrentDictionary<SubscriptionId, ISubscriptionHandle>();
        /// <summary>
        /// Same pattern as modifiedVarListSubscriptions, released on the Device workspace's
        /// scan-progress event.
        /// </summary>
        private readonly ConcurrentDictionary<SubscriptionId, ISubscriptionHandle> scanDeviceProgressSubscriptions = new ConcurrentDictionary<SubscriptionId, ISubscriptionHandle>();
        /// <summary>
        /// Created once here and used as the parent for every per-item call context that
        /// RefreshDependencies creates and destroys.
        /// </summary>
        private readonly DefaultCallContext refreshCallContext; 

        public SubscriptionManager(SystemId systemIdIn, IWorkspaceDirector workspaceDirectorIn, ISubscriptionRegistry subscriptionDataProviderIn,
            IDynamicVariableScheduler dynamicVariableSchedulerIn, IActionSourceLocator valueSourceFactoryIn,
            ICallContextManager callContextManagerIn, IEddService eddServiceIn, ILogger loggerIn,
            IConfigurationSettings configurationSettingsIn, IUserContextFactory userContextFactoryIn)
        {
            // Plain field wiring; nothing is subscribed to any workspace until AddWorkspace is
            // called.
            SystemId = systemIdIn;
            workspaceDirector = workspaceDirectorIn;
            subscriptionRegistry = subscriptionDataProviderIn;
            dependencyResolver = valueSourceFactoryIn;
            
            callContextManager = callContextManagerIn;
            dynamicVariableScheduler = dynamicVariableSchedulerIn;
            eddService = eddServiceIn;
            logger = loggerIn;
            configurationSettings = configurationSettingsIn;
            userContextFactory = userContextFactoryIn;

            var s = new LogEntry("SubscriptionManager created", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            logger.Log(s);
            // Needs userContextFactory to be set first, so this stays after the assignments above.
            refreshCallContext = new DefaultCallContext(userContextFactory.CreateUserContext(), "refresh dep");
        }

        private void PublishModifiedVarListChanged()
        {
            // ToList takes a snapshot so subscriptions added or removed on other threads during
            // the loop do not change what is iterated.
            foreach (var subscription in modifiedVarListSubscriptions.Values.ToList())
            {
                try
                {
                    // Each Release sits in its own try so an exception from one subscriber is
                    // logged and the rest are still released.
                    subscription.Release();
                }
                catch (Exception ex)
                {
                    var s = new LogEntry("Unhandled exception occured while publishing modified list change to information model",
                        new List<string> { "General", "Configuration" }, null, TraceEventType.Error);
                    s.ExtendedProperties.Add("Subscription", subscription);
                    s.ExtendedProperties.Add("Exception", ex);
                    logger.Log(s);
                }
            }
        }

        private void PublishScanDeviceProgressChanged()
        {
            // Same snapshot-and-isolate pattern as PublishModifiedVarListChanged, applied to
            // scan-progress subscribers.
            foreach (var subscription in scanDeviceProgressSubscriptions.Values.ToList())
            {
                try
                {
                    subscription.Release();
                }
                catch (Exception ex)
                {
                    var s = new LogEntry("Unhandled exception occured while publishing modified list change to information model",
                        new List<string> { "General", "Configuration" }, null, TraceEventType.Error);
                    s.ExtendedProperties.Add("Subscription", subscription);
                    s.ExtendedProperties.Add("Exception", ex);
                    logger.Log(s);
                }
            }
        }

        // Shuts the class down so values stop being sent
        public void ShutdownSubscription()
        {
            // Only sets the flag; a refresh loop already running in OnValueChanged checks it just
            // on entry and finishes its work.
            lock (this.stateLock)
            {
                isShutdown = true;
            }
        }

        /// <summary>
        /// Reads the flag under stateLock so a shutdown set on another thread is seen by the next
        /// request.
        /// </summary>
        private bool IsShutdown()
        {
            bool state;

            lock (this.stateLock)
            {
                state = isShutdown;
            }

            return state;
        }

        // Create a value subscription
        public SubscribeResult CreateValueSubscription(SubscribeValueSpecifier spec, CallHandleContext context)
        {
            // After shutdown the request is answered with a Shutdown error status instead of an
            // exception, and nothing is registered.
            if (IsShutdown())
            {
                return new SubscribeResult { Status = new Status(ConfigurationStatusCode.Shutdown, StatusType.Error, false) };
            }

            if (spec == null)
            {
                throw new ArgumentNullException("spec");
            }

            // The same relation object goes into the identity and is passed on separately, because
            // CreateSubscription gives it to each dependent identity it builds.
            var relation = new StandardRelation();
            ItemIdentity notifyIdentifier = new ItemIdentity(
                spec.Id, spec.DdItemReferenceIdentifier, relation, spec.WorkspaceHandle);
            return CreateSubscription(notifyIdentifier, relation, spec.Interval, spec.PublishCallback, spec.PublishState, context);
        }

        // Create a value subscription
        public SubscribeResult CreateUnscaledValueSubscription(SubscribeValueSpecifier spec, CallHandleContext context)
        {
            if (spec == null)
            {
                throw new ArgumentNullException("spec");
            }

            // UnscaledValueDependency selects a different action source than StandardRelation when
            // dependencies are resolved for this identity.
            var relation = new UnscaledValueDependency();
            ItemIdentity notifyIdentifier = new ItemIdentity(
                spec.Id, spec.DdItemReferenceIdentifier, relation, spec.WorkspaceHandle);
            return CreateSubscription(notifyIdentifier, relation, spec.Interval, spec.PublishCallback, spec.PublishState, context);
        }
       
        // create an attribute subscription
        public SubscribeResult CreateAttributeSubscription(SubscribeAttributeSpecifier spec, CallHandleContext context)
        {
            if (IsShutdown())
            {
                return new SubscribeResult { Status = new Status(ConfigurationStatusCode.Shutdown, StatusType.Error, false) };
            }

            // The attribute name becomes the relation, so two subscriptions to one item with
            // different attributes are different identities in the registry.
            var relation = new AttributeNameItem(spec.Attribute);
            ItemIdentity notifyIdentifier = new ItemIdentity(
                spec.Id, (DdItemReferenceIdentifier)spec.ReferenceIdentifier, relation, spec.WorkspaceHandle);
            return CreateSubscription(notifyIdentifier, relation, spec.Interval, spec.PublishCallback, spec.PublishState, context);
        }

        // create a collection change subscription
        public SubscribeResult CreateChildrenSubscription(SubscribeCollectionChangeSpecifier spec, CallHandleContext context)
        {
            if (IsShutdown())
            {
                return new SubscribeResult { Status = new Status(ConfigurationStatusCode.Shutdown, StatusType.Error, false) };
            }

            if (spec == null)
            {
                throw new ArgumentNullException("spec");
            }

            // The attribute keyword becomes the relation, so the action source for AttributeKey
            // decides which items this collection depends on.
            var relation = new AttributeKey(spec.AttributeKeyword);
            ItemIdentity notifyIdentifier = new ItemIdentity(
                spec.Id, (DdItemReferenceIdentifier)spec.ReferenceIdentifier, relation, spec.WorkspaceHandle);
            return CreateSubscription(notifyIdentifier, relation, spec.Interval, spec.PublishCallback, spec.PublishState, context);
        }

        // create a value attribute subscription
        public SubscribeResult CreateValueAttributeSubscription(SubscribeValueAttributeSpecifier spec, CallHandleContext context)
        {
            if (IsShutdown())
            {
                return new SubscribeResult { Status = new Status(ConfigurationStatusCode.Shutdown, StatusType.Error, false) };
            }

            if (spec == null)
            {
                throw new ArgumentNullException("spec");
            }

            // ValueAttributeDependency is also the relation that ToDataItem gives to changes whose
            // dependent attribute is "IsModifiedValue".
            var relation = new ValueAttributeDependency();
            ItemIdentity notifyIdentifier = new ItemIdentity(
                spec.Id, (DdItemReferenceIdentifier)spec.ReferenceIdentifier, relation, spec.WorkspaceHandle);
            return CreateSubscription(notifyIdentifier, relation, spec.Interval, spec.PublishCallback, spec.PublishState, context);
        }

        public SubscribeResult CreateScanDeviceProgressSubscription(SubscribeScanDeviceProgressSpecifier spec,
            CallHandleContext context)
        {
            if (IsShutdown())
            {
                return new SubscribeResult { Status = new Status(ConfigurationStatusCode.Shutdown, StatusType.Error, false) };
            }

            if (spec == null)
            {
                throw new ArgumentNullException("spec");
            }

            // The id comes from the client's spec.Id, and this subscription is neither resolved
            // for dependencies nor stored in the registry.
            SubscriptionId subscriptionId = new SubscriptionId(spec.Id);
            var subscription = new SubscriptionPublisher(new SubscriptionContext(subscriptionId, spec.Interval, spec.PublishCallback, spec.PublishState));

            // TryAdd leaves an existing entry in place when the id is already present, and a
            // success result is returned in either case.
            scanDeviceProgressSubscriptions.TryAdd(subscriptionId, subscription);
            return new SubscribeResult { Status = new ConfigurationStatus(), SubscriptionId = subscriptionId };
        }

        /// <summary>
        /// Mirrors CreateScanDeviceProgressSubscription but stores into the dictionary released on
        /// Edit-workspace completion.
        /// </summary>
        public SubscribeResult CreateModifiedVarListSubscription(SubscribeModifiedVarListSpecifier spec,
            CallHandleContext context)
        {
            if (IsShutdown())
            {
                return new SubscribeResult { Status = new Status(ConfigurationStatusCode.Shutdown, StatusType.Error, false) };
            }

            if (spec == null)
            {
                throw new ArgumentNullException("spec");
            }

            // Built from spec.Id, so Unsubscribe finds it in modifiedVarListSubscriptions before
            // it looks in the registry.
            SubscriptionId subscriptionId = new SubscriptionId(spec.Id);
            var subscription = new SubscriptionPublisher(new SubscriptionContext(subscriptionId, spec.Interval, spec.PublishCallback, spec.PublishState));

            modifiedVarListSubscriptions.TryAdd(subscriptionId, subscription);
            return new SubscribeResult { Status = new ConfigurationStatus(), SubscriptionId = subscriptionId };
        }


        public SubscribeResult CreateTranslateMonikerSubscription(SubscribeTranslateMonikerSpecifier spec, CallHandleContext context)
        {
            if (IsShutdown())
            {
                return new SubscribeResult {Status = new Status(ConfigurationStatusCode.Shutdown, StatusType.Error, false)};
            }

            if (spec == null)
            {
                throw new ArgumentNullException("spec");
            }

            // The moniker is the relation, and the reference identifier is passed through without
            // the cast used by the attribute variants.
            var relation = new MonikerDependency(spec.Moniker);
            ItemIdentity notifyIdentifier = new ItemIdentity(
                spec.Id, spec.ReferenceIdentifier, relation, spec.WorkspaceHandle);

            return CreateSubscription(notifyIdentifier, relation, spec.Interval, spec.PublishCallback, spec.PublishState, 
                context);    
        }

        /// <summary>
        /// Looks up the id in three places in turn: modified-variable-list subscribers, then
        /// scan-progress subscribers, then the registry.
        /// </summary>
        public UnsubscribeResult Unsubscribe(UnsubscribeSpecifier unsubscribeSpecifier, CallHandleContext context)
        {
            if (IsShutdown())
            {
                return new UnsubscribeResult { Status = new Status(ConfigurationStatusCode.Shutdown, StatusType.Error, false) };
            }

            // Locking the dictionary keeps the ContainsKey check and the TryRemove together
            // against another Unsubscribe using the same lock.
            lock (modifiedVarListSubscriptions)
            {
                // A match here returns at once, so the registry is not consulted for an id that
                // was found in a local dictionary.
                if (modifiedVarListSubscriptions.ContainsKey(unsubscribeSpecifier.SubscriptionId))
                {
                    ISubscriptionHandle removed;
                    modifiedVarListSubscriptions.TryRemove(unsubscribeSpecifier.SubscriptionId, out removed);
                    return new UnsubscribeResult
                    {
                        Status = new ConfigurationStatus(),
                        SubscriptionId = unsubscribeSpecifier.SubscriptionId
                    };
                }
            }
            lock (scanDeviceProgressSubscriptions)
            {
                if (scanDeviceProgressSubscriptions.ContainsKey(unsubscribeSpecifier.SubscriptionId))
                {
                    ISubscriptionHandle removed;
                    scanDeviceProgressSubscriptions.TryRemove(unsubscribeSpecifier.SubscriptionId, out removed);
                    return new UnsubscribeResult
                    {
                        Status = new ConfigurationStatus(),
                        SubscriptionId = unsubscribeSpecifier.SubscriptionId
                    };
                }
            }

            // Only ids found in neither local dictionary reach the registry path.
            return UnsubscribeDependencies(unsubscribeSpecifier);      
        }
        
        /// <summary>
        /// Removes the subscription from the registry and stops polling the identities that
        /// Unregister reports false for.
        /// </summary>
        private UnsubscribeResult UnsubscribeDependencies(UnsubscribeSpecifier unsubscribeSpecifier)
        {
            if (unsubscribeSpecifier == null)
            {
                throw new ArgumentNullException("unsubscribeSpecifier");
            }

            var logEntry = new LogEntry(String.Format("Unsubscribe [{0}]", unsubscribeSpecifier.SubscriptionId));
            logger.Log(logEntry);
            SubscriptionId unsubDepsSubscriptionId = unsubscribeSpecifier.SubscriptionId;
            IEnumerable<ItemIdentity> unsubDepsDataIds;

            UnsubscribeResult unsubDepsResult;
            // A null return gives a NoOp status but does not end the method, since the out list is
            // checked separately below.
            if (subscriptionRegistry.TryGetSubscription(unsubDepsSubscriptionId, out unsubDepsDataIds) == null)
            {
                unsubDepsResult = new UnsubscribeResult { Status = new ConfigurationStatus(CommonStatus.NoOp), SubscriptionId = unsubDepsSubscriptionId };
            }
            else
            {
                unsubDepsResult = new UnsubscribeResult { Status = new ConfigurationStatus(), SubscriptionId = unsubDepsSubscriptionId };
            }

            // With no identity list there is nothing to unregister or stop polling, so the status
            // chosen above is returned.
            if (unsubDepsDataIds == null)
            {
                return unsubDepsResult;
            }

            // Where is lazy: Unregister runs for each identity only when the sequence is
            // enumerated, and the identities it returns false for are kept.
            var itemsToRemove = unsubDepsDataIds.Where(UnregisterDataItem);
            var str = new StringBuilder();
            // Where never yields an IList, so ToList runs here; this makes Unregister run once per
            // identity instead of again for each loop below.
            IList<ItemIdentity> depData = itemsToRemove as IList<ItemIdentity> ?? itemsToRemove.ToList();

            foreach (var depDatum in depData)
            {
                str.AppendLine(string.Format("\t[{0}], [{1}], [{2}]", FormatReferenceIdentifier(depDatum.Reference), depDatum.Value, depDatum.Workspace));
            }

            var logEntry1 = new LogEntry(String.Format("Unsubscribe list to remove{0}{1}", Environment.NewLine, str));
            logger.Log(logEntry1);
            // Runs after the whole list is materialized, so every Unregister call finishes before
            // any poll item is removed.
            RemoveDynamicPollItems(depData);

            return unsubDepsResult;
        }

        /// <summary>
        /// Attribute-access identifiers are logged by their access key string; any other identifier
        /// falls back to ToString.
        /// </summary>
        private string FormatReferenceIdentifier(ReferenceIdentifier referenceIdentifier)
        {
            var attributeAccessIdentifier = referenceIdentifier as IDdAttributeAccessIdentifier;
            if (attributeAccessIdentifier != null)
            {
                return attributeAccessIdentifier.GetAttributeAccessKeyAsString();
            }

            return referenceIdentifier.ToString();
        }

        // Process the value changed event
        private void OnValueChanged(ValueChangedEventArgs args)
        {
            // After shutdown, incoming changes are dropped without being queued.
            if (IsShutdown())
            {
                return;
            }

            try
            {
                // Changes without a workspace handle are dropped before conversion, because
                // ToDataItem copies the handle into the ItemIdentity that the registry is
                // queried with.
                IEnumerable<ItemIdentity> list = args.ValueList
                        .Where(vc => vc.WorkspaceHandle != null)
                        .ToList()
                        .Select(vc => ToDataItem(vc))
                        .ToList();

                // isRefreshing and pendingChanges are read and written under this one lock, so
                // only one thread at a time can move from queuing into refreshing.
                lock (pendingChanges)
                {
                    StringBuilder str;
                    if (isRefreshing)
                    {
                        // Another thread owns the refresh loop; it will take these queued changes
                        // as its next batch, so this thread just logs the queue and leaves.
                        AddPendingChanges(list);
                        str = new StringBuilder();
                        foreach (var pending in pendingChanges)
                        {
                            str.AppendLine(string.Format("\t[{0}], [{1}], [{2}]", FormatReferenceIdentifier(pending.Reference), pending.Value, pending.Workspace));
                        }

                        logger.Log(new LogEntry(string.Format("Refresh Occurring{0}{1}", Environment.NewLine, str)));
                        return;
                    }

                    str = new StringBuilder();
                    foreach (var pending in pendingChanges)
                    {
                        str.AppendLine(string.Format("\t[{0}], [{1}], [{2}]", FormatReferenceIdentifier(pending.Reference), pending.Value, pending.Workspace));
                    }

                    logger.Log(new LogEntry(string.Format("Clearing pending value change{0}{1}", Environment.NewLine, str)));
                    // Any queue left from a loop that ended through the outer catch is dropped
                    // here instead of being refreshed.
                    pendingChanges.Clear();
                    // Set while still holding the lock, so a thread arriving next sees it and
                    // queues instead of starting a second refresh.
                    isRefreshing = true;
                }

                // Copied into a new list because values is replaced with each drained batch of
                // pendingChanges.
                List<ItemIdentity> values = new List<ItemIdentity>(list);
                // Repeats until a check under the lock finds no queued changes; for example, if
                // two changes arrive during the first batch, they run as a second batch before the
                // loop ends.
                while (true)
                {
                    try
                    {
                        RefreshDependencies(values);
                    }
                    catch (Exception ex)
                    {
                        var s = new LogEntry("Unhandled exception durring RefreshDependencies",
                            new List<string> { "General", "Configuration" }, null, TraceEventType.Error);
                        s.ExtendedProperties.Add("Dependencies", values);
                        s.ExtendedProperties.Add("Exception", ex);
                        logger.Log(s);
                    }

                    lock (pendingChanges)
                    {
                        // The empty check and the clearing of isRefreshing share one lock hold, so
                        // a change cannot be queued after the check yet before the flag clears.
                        if (pendingChanges.Count <= 0)
                        {
                            logger.Log(new LogEntry("Refresh loop completed"));
                            isRefreshing = false;
                            return;
                        }

                        // Taking a copy and clearing the queue under the lock lets new changes be
                        // queued while this batch refreshes outside the lock.
                        values = new List<ItemIdentity>(pendingChanges);
                        pendingChanges.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                var s = new LogEntry("Unhandled exception occured while handling OnValueChanged",
                    new List<string> { "General", "Configuration" }, null, TraceEventType.Error);
                s.ExtendedProperties.Add("ValueChangedEventArgs", args);
                s.ExtendedProperties.Add("Exception", ex);
                logger.Log(s);
                // Clears isRefreshing after an unexpected failure; without it every later change
                // would be queued with no loop left to drain it.
                IList<ItemIdentity> pendingChangesLock = this.pendingChanges;
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(pendingChangesLock, ref lockTaken);
                    this.isRefreshing = false;
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(pendingChangesLock);
                    }
                }
            }
        }


        /// <summary>
        /// Casts to IdedValueItemReferenceIdentifier, which throws for any other identifier, and
        /// rebuilds a full value reference from the resolved item type and value access key.
        /// </summary>
        private IdedValueItemReferenceIdentifier MakeDependent(ReferenceIdentifier referenceIdentifier)
        {
            var ddItemReferenceIdentifier = (IdedValueItemReferenceIdentifier)referenceIdentifier;
            return new ReferenceIdentifierBuilder().MakeFullValueReferenceIdentifier(ddItemReferenceIdentifier.ResolvedItemType, ddItemReferenceIdentifier.ValueAccessKey, ddItemReferenceIdentifier.ValueAccessKey);
        }

        /// <summary>
        /// Called while OnValueChanged already holds the same monitor, which is reentrant, so the
        /// nested Enter succeeds on the same thread.
        /// </summary>
        private void AddPendingChanges(IEnumerable<ItemIdentity> changes)
        {
            var pendingChangesLock = this.pendingChanges;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(pendingChangesLock, ref lockTaken);

                foreach (var change in changes)
                {
                    // Linear scan using Equals, so a change already queued is not added twice;
                    // queuing n changes costs up to n times the queue length in comparisons.
                    if (pendingChanges.Any(ridThis => ridThis.Equals(change)))
                    {
                        continue;
                    }

                    pendingChanges.Add(change);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(pendingChangesLock);
                }
            }
        }

        /// <summary>
        /// Calling this twice for one workspace attaches each handler twice, and each event would
        /// then be handled twice.
        /// </summary>
        public void AddWorkspace(WorkspaceHandle workspaceHandle)
        {
            // The workspace must implement IDataNotification, otherwise this cast throws before
            // any handler is attached.
            var dataNotification = (IDataNotification)workspaceDirector.GetWorkspace(workspaceHandle);
            dataNotification.NotifyValueChanged += OnValueChanged;
            // The handler goes on the Edit workspace fetched by id, not necessarily on the
            // workspace passed in; the passed workspace only decides whether to attach.
            if (dataNotification is IWorkspaceCompletionNotifier)
            {
                ((IWorkspaceCompletionNotifier)workspaceDirector.GetWorkspace(workspaceDirector.GetWorkspaceHandle(WorkspaceId.Edit))).ValueChanged += PublishModifiedVarListChanged;
            }

            // Same pattern for scan progress: the Device workspace gets the handler when the
            // passed workspace is an IDeviceWorkspace.
            if (dataNotification is IDeviceWorkspace)
            {
                ((IDeviceWorkspace)workspaceDirector.GetWorkspace(workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device))).ScanDeviceProgressChangedNotifyEvent += PublishScanDeviceProgressChanged;
            }
        }

        /// <summary>
        /// Mirrors AddWorkspace; removing a handler that is not attached leaves a C# event
        /// unchanged.
        /// </summary>
        public void RemoveWorkspace(WorkspaceHandle workspaceHandle)
        {
            var dataNotification = (IDataNotification)workspaceDirector.GetWorkspace(workspaceHandle);
            dataNotification.NotifyValueChanged -= OnValueChanged;
            if (dataNotification is IWorkspaceCompletionNotifier)
            {
                ((IWorkspaceCompletionNotifier)workspaceDirector.GetWorkspace(workspaceDirector.GetWorkspaceHandle(WorkspaceId.Edit))).ValueChanged -= PublishModifiedVarListChanged;
            }

            if (dataNotification is IDeviceWorkspace)
            {
                ((IDeviceWorkspace)workspaceDirector.GetWorkspace(workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device))).ScanDeviceProgressChangedNotifyEvent -= PublishScanDeviceProgressChanged;
            }

            ((IDataNotification)workspaceDirector.GetWorkspace(workspaceHandle)).NotifyValueChanged -= OnValueChanged;
        }

        //Core function create subscription
        private SubscribeResult CreateSubscription(ItemIdentity notifyIdentifier, ReferenceValue relation, uint interval,
            IConfigurationPublishing publisher, object publishState, CallHandleContext context)
        {
            SubscribeResult subscribeResult;
            // The identity's own relation picks the action source, while relation is what
            // dependent identities are stamped with.
            ReferenceValue itemRelation = notifyIdentifier.Value;
            WorkspaceHandle ws = notifyIdentifier.Workspace;
            var logEntry = new LogEntry(String.Format("CreateSubscription [{0}], [{1}], [{2}]", FormatReferenceIdentifier(notifyIdentifier.Reference), notifyIdentifier.Value, notifyIdentifier.Workspace), new List<string> { "General", "SubscriptionManager" }, TraceEventType.Information);
            logger.Log(logEntry);

            // An identity already in the registry already has its dependencies and polling set up,
            // so only another subscription handle is registered for it.
            if (subscriptionRegistry.IsRegistered(notifyIdentifier))
            {
                var logEntry1 = new LogEntry(String.Format("Subscription [{0}], [{1}], [{2}] already exists", FormatReferenceIdentifier(notifyIdentifier.Reference), notifyIdentifier.Value, notifyIdentifier.Workspace), new List<string> { "General", "SubscriptionManager" }, TraceEventType.Information);
                logger.Log(logEntry1);
                // This path uses the identity's SystemIdentity for the new id, where the path
                // below uses this manager's SystemId.
                return RegisterSubscription(notifyIdentifier.SystemIdentity, notifyIdentifier, interval, publisher, publishState);
            }

            // FirstItems are the dependencies to watch; SecondItems are passed to
            // SchedulePollItems to exclude entries from polling.
            var dependencyResult = dependencyResolver.GetActionSource(itemRelation).Create(callContextManager, notifyIdentifier, context);
            var dependencies = dependencyResult.FirstItems.Select(dependency => MakeDependent(dependency)).ToList();

            // With no dependencies nothing is registered and the result carries an error status
            // and a null id.
            if (!dependencies.Any())
            {
                var logEntry2 = new LogEntry(String.Format("Subscription [{0}], [{1}], [{2}] not subscribable", FormatReferenceIdentifier(notifyIdentifier.Reference), notifyIdentifier.Value, notifyIdentifier.Workspace), new List<string> { "General", "SubscriptionManager" }, TraceEventType.Information);
                this.logger.Log(logEntry2);
                return new SubscribeResult { Status = new Status(CommonStatus.NotSubscribable, StatusType.Error, false), SubscriptionId = (SubscriptionId)null };
            }

            // Registration comes before SelectReferences, so the registry already holds the
            // subscribed identity when it is given as the second argument.
            subscribeResult = RegisterSubscription(SystemId, notifyIdentifier, interval, publisher, publishState);
            var dependentItems = new List<ItemIdentity>();
            // Each dependency becomes an identity with this manager's SystemId, the caller's
            // relation and the subscribed item's workspace.
            dependentItems.AddRange(dependencies.Select(dependency => new ItemIdentity(SystemId, dependency, relation, ws)));
            // The registry decides which of these dependents need polling; only those reach
            // SchedulePollItems.
            var pollItems = subscriptionRegistry.SelectReferences(dependentItems, notifyIdentifier);
            SchedulePollItems(context, dependencyResult, pollItems);

            var str = new StringBuilder();
            foreach (var dependency in dependencies)
            {
                str.AppendLine(string.Format("\t[{0}]", FormatReferenceIdentifier(dependency)));
            }

            var logEntry3 = new LogEntry(String.Format("Subscription [{0}], [{1}], [{2}] has dependents{5}{3}{5}for [{4}]", FormatReferenceIdentifier(notifyIdentifier.Reference), notifyIdentifier.Value, notifyIdentifier.Workspace, str, subscribeResult.SubscriptionId, Environment.NewLine), new List<string> { "General", "SubscriptionManager" }, TraceEventType.Information);
            logger.Log(logEntry3);

            return subscribeResult;
        }


        private SubscribeResult RegisterSubscription(SystemId systemId, ItemIdentity dataItem,
            uint interval, IConfigurationPublishing publisher, object publishState)
        {
            // A new SubscriptionPublisher wraps the callback, interval and state, and is stored
            // against the identity; the returned id is what the client later passes to
            // Unsubscribe.
            SubscriptionId subscriptionId = new SubscriptionId(systemId);
            var subscriptionData = new SubscriptionPublisher(new SubscriptionContext(subscriptionId, interval, publisher, publishState));

            subscriptionRegistry.Register(dataItem, subscriptionData);

            return new SubscribeResult { Status = new ConfigurationStatus(), SubscriptionId = subscriptionId };
        }

        /// <summary>
        /// Recomputes dependencies of every subscribed identity touched by the changes, adjusts
        /// polling to match, then publishes to those subscriptions.
        /// </summary>
        private void RefreshDependencies(IEnumerable<ItemIdentity> changes)
        {
            var str = new StringBuilder();
            // Materialized once, because the list is read for logging, by FilterItems and again
            // for each CollectItems call.
            IList<ItemIdentity> changeList = changes as IList<ItemIdentity> ?? changes.ToList();
            foreach (var change in changeList)
            {
                str.AppendLine(string.Format("\t[{0}], [{1}], [{2}]", FormatReferenceIdentifier(change.Reference), change.Value, change.Workspace));
            }

            var logEntry = new LogEntry(String.Format("RefreshDependencies {0}{1}{0}", Environment.NewLine, str),
                new List<string> { "General", "SubscriptionManager" }, TraceEventType.Information);
            logger.Log(logEntry);

            // Narrows the changes to the subscribed identities they affect; only these are
            // recomputed and published.
            var filtered = subscriptionRegistry.FilterItems(changeList);
            IList<ItemIdentity> subscribeDataIds = filtered as IList<ItemIdentity> ?? filtered.ToList();
            str = new StringBuilder();
            foreach (var subscribeDataId in subscribeDataIds)
            {
                str.AppendLine(string.Format("\t[{0}], [{1}], [{2}]", FormatReferenceIdentifier(subscribeDataId.Reference), subscribeDataId.Value, subscribeDataId.Workspace));
            }

            var logEntry2 = new LogEntry(String.Format("subscribeDataIds {0}{1}{0}", Environment.NewLine, str),
                new List<string> { "General", "SubscriptionManager" }, TraceEventType.Information);
            logger.Log(logEntry2);

            // Removal runs for every affected identity before any is re-resolved, so no removal in
            // this call runs after a poll item has been re-added.
            foreach (var strA in subscribeDataIds)
            {
                var strstrB = new LogEntry(String.Format("RefreshDependency - SubscriptionDataId [{0}], [{1}], [{2}]",
                    FormatReferenceIdentifier(strA.Reference), strA.Value, strA.Workspace), new List<string> { "General", "SubscriptionManager" }, TraceEventType.Information);
                logger.Log(strstrB);
                // The registry returns the dependencies it drops for this identity, and those are
                // removed from dynamic polling.
                var removedDependencies = subscriptionRegistry.CollectItems(changeList, strA);

                str = new StringBuilder();
                foreach (var strC in removedDependencies)
                {
                    str.AppendLine(string.Format("\t[{0}], [{1}], [{2}]", FormatReferenceIdentifier(strC.Reference), strC.Value, strC.Workspace));
                }
                strstrB = new LogEntry(
                    String.Format("RefreshDependency - removed dependencies{4}{0}{4}for [{1}], [{2}], [{3}]", str, FormatReferenceIdentifier(strA.Reference), strA.Value, strA.Workspace, Environment.NewLine),
                    new List<string> { "General", "SubscriptionManager" }, TraceEventType.Information);
                logger.Log(strstrB);

                RemoveDynamicPollItems(removedDependencies);                  
            }

            foreach (var dataItem in subscribeDataIds)
            {
                var resolver = dependencyResolver.GetActionSource(dataItem.Value);
                // Each identity gets its own call context for its workspace, derived from the
                // shared refreshCallContext, and destroyed in the finally below.
                var callContext = callContextManager.CreateCallContext(workspaceDirector.GetWorkspace(dataItem.Workspace), refreshCallContext, "refresh dependencies");
                try
                {
                    // An exception from Create or the steps after it leaves this method after the
                    // finally runs, and is caught by the batch loop in OnValueChanged.
                    var dependencyResult = resolver.Create(callContextManager, dataItem, callContext);
                    var dependencies = dependencyResult.FirstItems.Select(dependency => MakeDependent(dependency)).ToList();

                    ReferenceValue relation;
                    // Value-attribute dependencies keep their ValueAttributeDependency relation so
                    // later changes with "IsModifiedValue" map to the same identities through
                    // ToDataItem.
                    if (resolver is ValueAttributeResolver)
                    {
                        relation = new ValueAttributeDependency();
                    }
                    else
                    {
                        relation = new StandardRelation();
                    }

                    var newDependencies = new List<ItemIdentity>();
                    newDependencies.AddRange(dependencies.Select(dependency => new ItemIdentity(SystemId, dependency, relation, dataItem.Workspace)));

                    str = new StringBuilder();
                    foreach (var newDependency in newDependencies)
                    {
                        str.AppendLine(string.Format("\t[{0}], [{1}], [{2}]", FormatReferenceIdentifier(newDependency.Reference), newDependency.Value, newDependency.Workspace));
                    }

                    var logEntry3 = new LogEntry(
                        String.Format("RefreshDependency - new dependency{4}{0}{4}for [{1}], [{2}], [{3}]", str, FormatReferenceIdentifier(dataItem.Reference), dataItem.Value, dataItem.Workspace, Environment.NewLine),
                        new List<string> { "General", "SubscriptionManager" }, TraceEventType.Information);
                    logger.Log(logEntry3);

                    // As in CreateSubscription, only the dependents the registry selects for this
                    // identity are considered for polling.
                    var pollItems = subscriptionRegistry.SelectReferences(newDependencies, dataItem);
                    SchedulePollItems(callContext, dependencyResult, pollItems);
                }
                finally
                {
                    callContextManager.DestroyCallContext(callContext.CallHandle, "dependencies refreshed");
                }
            }

            // Publishing comes after all dependencies are rebuilt, so subscribers are notified
            // once per refresh with polling already in place.
            var subscriptions = subscriptionRegistry.GetHandles(subscribeDataIds);
            if (subscriptions == null)
            {
                // A null result means there are no subscription handles to publish to.
                return;
            }

            foreach (var subscription in subscriptions)
            {
                try
                {
                    var logEntry1 = new LogEntry(String.Format("Publish [{0}]", subscription.Callback().GetSubscriptionId()), 
                        new List<string> { "General", "SubscriptionManager" }, TraceEventType.Information);
                    logger.Log(logEntry1);
                    // Each Release is wrapped on its own, so one failing subscriber is logged and
                    // the rest are still published.
                    subscription.Release();
                }
                catch (Exception ex)
                {
                    var s = new LogEntry("Unhandled exception occured during Publish in OnValueChanged",
                        new List<string> { "General", "Configuration" }, null, TraceEventType.Error);
                    s.ExtendedProperties.Add("Subscription", subscription);
                    s.ExtendedProperties.Add("Exception", ex);
                    logger.Log(s);
                }
            }
        }

        /// <summary>
        /// Each identity's reference must be an IdedValueItemReferenceIdentifier; any other type
        /// throws InvalidCastException here.
        /// </summary>
        private void RemoveDynamicPollItems(IEnumerable<ItemIdentity> dataItems)
        {
            foreach (var dataItem in dataItems)
            {
                dynamicVariableScheduler.RemoveDynamicPollItem((IdedValueItemReferenceIdentifier)dataItem.Reference);
            }
        }

        private void SchedulePollItems(CallHandleContext context, ReferenceItemLists dependencyResult, IEnumerable<IdedValueItemReferenceIdentifier> items)
        {
            foreach (var item in items)
            {
                // Only items whose EDD class is Dynamic are polled; all other dependents are left
                // to normal value-change events.
                if (!IsDynamicVariable(item, context))
                {
                    continue;
                }

                if (dependencyResult.SecondItems.Select(excluded => ((DdItemReferenceIdentifier)item).ValueAccessKeyEquals((DdItemReferenceIdentifier)excluded)).FirstOrDefault())
                {
                    continue;
                }

                // Polled with the configured maximum age and re-read priority, so these settings
                // apply to every dynamic dependent scheduled here.
                dynamicVariableScheduler.AddPollItem(item, configurationSettings.DynamicVariableMaxAge, true, configurationSettings.DynamicParameterReReadCommPriority);
            }
        }

        private bool IsDynamicVariable(IdedValueItemReferenceIdentifier item, CallHandleContext context)
        {
            return eddService.IsThisClassDefined(item, context, ClassEnum.Dynamic);
        }

        /// <summary>
        /// Used as the Where predicate in UnsubscribeDependencies, so an identity is kept for poll
        /// removal exactly when Unregister returns false.
        /// </summary>
        private bool UnregisterDataItem(ItemIdentity dataItem)
        {
            return !subscriptionRegistry.Unregister(dataItem);
        }

        private ItemIdentity ToDataItem(ValueChange valueChange)
        {
            ReferenceValue relation;
            // "IsModifiedValue" changes map to ValueAttributeDependency and everything else to
            // StandardRelation, the same two relations RefreshDependencies stamps on dependents.
            if (valueChange.DependentAttribute == "IsModifiedValue")
            {
                relation = new ValueAttributeDependency();
            }
            else
            {
                relation = new StandardRelation();
            }

            // MakeDependent rewrites the changed reference the same way dependencies are
            // rewritten, so a change and a registered dependent of the same item can be matched.
            return new ItemIdentity(SystemId, MakeDependent((ReferenceIdentifier)valueChange.ReferenceIdentifier), relation, valueChange.WorkspaceHandle);
        }
    }
#pragma warning restore 1591
