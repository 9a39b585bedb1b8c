using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Velledex.CCS.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Utility;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Fdi.Async.Configuration
{
    /// <summary>
    /// Uses a TaskBased sceduling algorithm to schedule polling operations.
    /// </summary>
    /// <seealso cref="Core.IDynamicVariableScheduler" />
    public class TaskBasedDynamicVariableScheduler : IDynamicVariableScheduler
    {
        // Manages current read/write context
        private ICallContextManager callContextManager;

        // The current workspace
        private IDeviceWorkspace deviceWorkspace;

        // The isFdiCompliant flag
        private bool isFdiCompliant;

        // Used to resolve the attributes of polled items
        private IAttributeResolverLocator attributeResolverLocator;

        // Signals the polling task to continue
        readonly AsyncAutoResetEvent controlEvent = new AsyncAutoResetEvent();

        // The configuration settings.
        private readonly IConfigurationSettings configurationSettings;

        // The logger.
        private readonly ILogger logger;

        // The system ID
        private readonly SystemId systemId;

        // The user context factory.
        private readonly IUserContextFactory userContextFactory;

        // The items to poll
        private readonly ConcurrentDictionary<IdedValueItemReferenceIdentifier, PollDataItem> pollItems = new ConcurrentDictionary<IdedValueItemReferenceIdentifier, PollDataItem>();

        // Used to stop polling
        private bool isStopped;

        // Guards the pause count
        private readonly object pauseTaskCountLock = new object();
        private int pauseTaskCount;
        private DefaultCallContext cachedCallContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskBasedDynamicVariableScheduler"/> class.
        /// </summary>
        /// <param name="configurationSettings">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="systemId">The system ID.</param>
        /// <param name="userContextFactory">The user context factory.</param>
        /// <exception cref="System.ArgumentNullException">logger or configurationSettings was null.</exception>
        public TaskBasedDynamicVariableScheduler(
            IConfigurationSettings configurationSettings,
            ILogger logger,
            SystemId systemId,
            IUserContextFactory userContextFactory)
        {
            if (configurationSettings == null)
            {
                throw new ArgumentNullException(nameof(configurationSettings));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            this.configurationSettings = configurationSettings;
            this.logger = logger;
            this.systemId = systemId;
            this.userContextFactory = userContextFactory;
            this.isStopped = false;
            this.pauseTaskCount = 0;
            // A single call context is created from the user context factory when the scheduler is
            // constructed.
            this.cachedCallContext= new DefaultCallContext(userContextFactory.CreateUserContext(), "task dynamic scheduler");

            // The loop starts here but first waits on controlEvent. No read happens until
            // ResumePolling brings the pause count to zero or EndPolling sets the event.
            this.GetNextPollItemAsync().FireAndForget();
        }

        /// <summary>
        /// Gets the next device variable that should be polled, if it is due.
        /// </summary>
        /// <param name="idedValueItemReferenceIdentifier">The reference identifier of the item to poll.</param>
        /// <returns>Device workspace data item, or null when nothing is due.</returns>
        private PollDataItem GetNextPollItem(
            out IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier)
        {
            PollDataItem pollDataItem = null;
            idedValueItemReferenceIdentifier = null;

            // Find the item and sort the list to the next poll item
            var pollDataItemPairs =
                pollItems.OrderBy(pair => pair.Value.DueDateTime).ToList();

            // Nothing to poll
            if (pollDataItemPairs.Any() == false)
            {
                // An empty list yields null, and the out identifier stays null.
                return pollDataItem;
            }

            // For logging
            var debugSortedString = new StringBuilder();
            debugSortedString.AppendLine("\n");
            foreach (var dataItemPair in pollDataItemPairs)
            {
                debugSortedString.AppendLine($"\t[{dataItemPair.Key}:{dataItemPair.Value.DueDateTime.ToString("MM/dd/yyyy hh:mm:ss.fff tt")}]");
            }

            this.logger.Log(new LogEntry(
                    $"Dynamic polling item sorted for [{systemId}] \n{debugSortedString}",
                    new List<string>
                    {
                        "General",
                        "DynamicVariableScheduler"
                    },
                    TraceEventType.Information));
            
            // Pull off the first item (should be the next one chronologically)
            var nextPollItemPair = pollDataItemPairs.First();

            // Only hand out the item when it is due.
            if (nextPollItemPair.Value.DueDateTime < DateTime.UtcNow)
            {
                // Get the data and moving forward
                pollDataItem = nextPollItemPair.Value;

                // MaxAge is clamped because the millisecond argument of TimeSpan is an int, and
                // Convert.ToInt32 throws OverflowException for any value above int.MaxValue.
                // Values above the limit become int.MaxValue, about 24.8 days. A MaxAge of 5000
                // makes the item due again 5 seconds from now.
                var maxAge = 0;
                if (pollDataItem.MaxAge > int.MaxValue)
                {
                    maxAge = int.MaxValue;
                }
                else
                {
                    maxAge = Convert.ToInt32(pollDataItem.MaxAge);
                }

                // The key is set only for a due item, so the caller gets a null identifier
                // together with a null item.
                idedValueItemReferenceIdentifier = nextPollItemPair.Key;

                // Moves to the next object in the queue (will be sorted at top of method before retrieved)
                pollDataItem.DueDateTime = DateTime.UtcNow.Add(new TimeSpan(0, 0, 0, 0, maxAge));
            }

            return pollDataItem;
        }

        /// <summary>
        /// Gets the next poll item.
        /// </summary>
        public async Task GetNextPollItemAsync()
        {
            while (isStopped == false)
            {
                // Wait for the control event
                await controlEvent.WaitAsync().ConfigureAwait(false);

                // Convert to work with poll function
                while (pauseTaskCount == 0 && isStopped == false)
                {
                    // Get next variable to poll
                    IdedValueItemReferenceIdentifier resultDeviceVariableReferenceIdentifier;
                    // Returns null both when the list is empty and when the earliest item is not
                    // yet due. When an item is returned, its due time has already been pushed
                    // forward by its maximum age.
                    var resultDeviceVariable = GetNextPollItem(out resultDeviceVariableReferenceIdentifier);

                    if (resultDeviceVariable != null)
                    {
                        // Kills two birds with one stone, poll delay gets us where we need to be in time
                        // Creates an Async Call.
                        callContextManager = new DefaultCallContextManagerFactory().CreateCallContextManager();
                        // A fresh call context manager and read context are created for every
                        // read, and this replaces the one passed to Create.
                        CallHandleContext callHandleContext = callContextManager.GetReadContext(deviceWorkspace, false, null);

                        try
                        {
                            // Validity is resolved before the read starts. An invalid item on an FDI
                            // compliant system passes true as the second argument of
                            // GetSourceValueAsync.
                            var isValid = this.IsValid(resultDeviceVariableReferenceIdentifier, callHandleContext);

                            // Async
                            var sourceValueResultTask = deviceWorkspace.GetSourceValueAsync(
                                resultDeviceVariableReferenceIdentifier,
                                !isValid && this.isFdiCompliant,
                                callHandleContext,
                                callContextManager.CallCancellationTokenSource);

                            // The read is awaited before the next item is chosen, so at most one
                            // read runs at a time for this system.
                            await sourceValueResultTask.ConfigureAwait(false);
                            
                            this.logger.Log(new LogEntry(
                                $"Read value of [{resultDeviceVariableReferenceIdentifier}] from [{systemId}]",
                                new List<string>
                                {
                                        "Read",
                                        "Mechanics"
                                },
                                TraceEventType.Verbose));
                        }
                        catch (HttpRequestException httpRequestException)
                        {
                            this.logger.Log(new LogEntry(
                                $"Unable to read value of [{resultDeviceVariableReferenceIdentifier}] from [{systemId}]",
                                new List<string>
                                {
                                        "Read",
                                        "Mechanics"
                                },
                                TraceEventType.Warning));

                            // A failed HTTP read is logged and the loop goes on to the next due
                            // item.
                            continue;
                        }
                        catch (Exception exception)
                        {
                            this.logger.Log(new LogEntry(
                                $"Unable to read value of [{resultDeviceVariableReferenceIdentifier}] from [{systemId}]: {exception.Message}",
                                new List<string>
                                {
                                        "Read",
                                        "Mechanics"
                                },
                                TraceEventType.Warning));
                        }
                        finally
                        {
                            // EndCall runs after both a successful read and a failed one, so each
                            // call context opened above is always closed.
                            callContextManager.EndCall();
                        }
                    }
                    else
                    {
                        // When nothing is due, this waits PollingDelayInMs before sorting the list
                        // again, which keeps the loop from spinning.
                        await Task.Delay(configurationSettings.PollingDelayInMs).ConfigureAwait(false);
                    }
                }
            }

            this.logger.Log(
                new LogEntry(
                    $"System [{systemId}] is shutting down the GetNextPollItemAsync task",
                    new List<string>
                    {
                            "Recurring",
                            "Mechanics"
                    },
                    TraceEventType.Verbose));
        }

        /// <summary>
        /// Adds a poll item to the list.
        /// </summary>
        /// <param name="referenceIdentifier">The reference identifier.</param>
        /// <param name="maxAge">The maximum age.</param>
        /// <param name="isDynamic">if set to <c>true</c> [is dynamic].</param>
        /// <param name="priority">The priority.</param>
        public void AddPollItem(IdedValueItemReferenceIdentifier referenceIdentifier, uint maxAge, bool isDynamic, uint priority)
        {
            var pollDataItem = default(PollDataItem);

            // Override to standard pollable value.
            if (referenceIdentifier.ValueAccessKeyEquals(Constants.HartDeviceStatusRefId))
            {
                maxAge = configurationSettings.DeviceStatusMaxAge;
            }
            // Response codes are not polled.
            else if (referenceIdentifier.ValueAccessKeyEquals(Constants.HartResponseCodeRefId))
            {
                // Response codes are never added, so their reference count is never raised.
                return;
            }

            // Anonymize the passed reference identifier (makes it the same as one added in the read that is part of someone's call graph, this ensures they don't overwrite each others age when operating on the same variable.
            var anonymizedReferenceIdentifier = new ReferenceIdentifierBuilder().MakeFullValueReferenceIdentifier(referenceIdentifier.ResolvedItemType, referenceIdentifier.ValueAccessKey, referenceIdentifier.ValueAccessKey);
            // See if it already exists
            if (pollItems.TryGetValue(anonymizedReferenceIdentifier, out pollDataItem) == true)
            {
                // An existing entry keeps its first maximum age and due time. Only the number of
                // interested callers grows, and each caller needs a matching
                // RemoveDynamicPollItem.
                pollDataItem.RefCount++;
                logger.Log(new LogEntry(
                    $"Dynamic Polling item ref count increased  for [{systemId}], [{referenceIdentifier}], [{pollDataItem.RefCount}]]",
                    new List<string>
                    {
                            "General",
                            "DynamicVariableScheduler"
                    },
                    TraceEventType.Information));
            }
            else
            {
                // Create it
                pollDataItem = new PollDataItem(maxAge, isDynamic, priority)
                {
                    // Set it so it gets read immediately
                    DueDateTime = DateTime.UtcNow
                };

                // A new entry starts with a reference count of one.
                pollDataItem.RefCount++;
                pollItems.TryAdd(anonymizedReferenceIdentifier, pollDataItem);
            }
        }

        /// <summary>
        /// Removes a poll item from the cache.
        /// </summary>
        /// <param name="referenceIdentifier">The reference identifier.</param>
        public void RemoveDynamicPollItem(IdedValueItemReferenceIdentifier referenceIdentifier)
        {
            var pollDataItem = default(PollDataItem);

            // Anonymize the passed reference identifier (makes it the same as one added in the read that is part of someone's call graph, this ensures they don't overwrite each others age when operating on the same variable.
            var anonymizedReferenceIdentifier =
                new ReferenceIdentifierBuilder().MakeFullValueReferenceIdentifier(
                    referenceIdentifier.ResolvedItemType,
                    referenceIdentifier.ValueAccessKey, referenceIdentifier.ValueAccessKey);

            // See if it already exists
            if (pollItems.TryGetValue(anonymizedReferenceIdentifier, out pollDataItem) == true)
            {
                // Only remove if dynamic
                if (pollDataItem.IsDynamic == false)
                {
                    // Non-dynamic items are never removed or decremented here. Only ClearPollList
                    // drops them.
                    return;
                }
                
                // Remove item if no-one else cares about it.
                if (pollDataItem.RefCount > 1)
                {
                    // With more than one interested caller, only the count drops. For example, a
                    // count of 3 goes to 2 and the item keeps polling.
                    pollDataItem.RefCount--;
                    
                    logger.Log(new LogEntry(
                        $"Dynamic Polling item ref count decreased for [{systemId}], [{referenceIdentifier}], [{pollDataItem.RefCount}]",
                        new List<string>
                        {
                            "General",
                            "DynamicVariableScheduler"
                        },
                        TraceEventType.Information));
                    return;
                }
                
                // The last caller removes the entry, so it no longer appears in PollItemList or in
                // the sort.
                if (pollItems.TryRemove(anonymizedReferenceIdentifier, out pollDataItem) == true)
                {
                    logger.Log(new LogEntry(
                        $"Dynamic Polling removed for [{systemId}], [{referenceIdentifier}]",
                        new List<string>
                        {
                            "General",
                            "DynamicVariableScheduler"
                        },
                        TraceEventType.Information));
                }
            }
        }

        /// <summary>
        /// Pauses the polling.
        /// </summary>
        public void PausePolling()
        {
            lock (pauseTaskCountLock)
            {
                // Pauses nest: every PausePolling needs a ResumePolling before reads continue. The
                // polling loop checks the count between reads, so a read already in progress still
                // finishes.
                pauseTaskCount++;
            }
        }

        /// <summary>
        /// Resumes the polling.
        /// </summary>
        public void ResumePolling()
        {
            lock (pauseTaskCountLock)
            {
                pauseTaskCount--;

                // Extra ResumePolling calls are clamped at zero, so they cannot build up credit
                // against later pauses.
                if (pauseTaskCount < 0)
                {
                    pauseTaskCount = 0;
                }

                if (pauseTaskCount == 0)
                {
                    // The loop is woken only when the last pause is released.
                    controlEvent.Set();
                }
            }
        }

        /// <summary>
        /// Ends the polling entirely.
        /// </summary>
        public void EndPolling()
        {
            // The stop flag is set before the event so that the woken loop sees it and exits
            // instead of polling again.
            isStopped = true;

            lock (pauseTaskCountLock)
            {
                // Outstanding pauses are discarded, so a stop works even while polling is paused.
                pauseTaskCount = 0;
            }

            // This wakes a loop blocked in WaitAsync so it can observe isStopped and log its
            // shutdown.
            controlEvent.Set();

            var debugMessage = new LogEntry(
                $"Dynamic Polling ended for [{systemId}]",
                new List<string>
                {
                        "General",
                        "DynamicVariableScheduler"
                },
                TraceEventType.Information);

            logger.Log(debugMessage);
        }

        /// <summary>
        /// Clears the poll list.
        /// </summary>
        public void ClearPollList()
        {
            var debugMessage = new LogEntry(
                $"Dynamic Polling list cleared for [{systemId}]",
                new List<string>
                {
                        "General",
                        "DynamicVariableScheduler"
                },
                TraceEventType.Information);

            logger.Log(debugMessage);

            // This drops every entry, including non-dynamic ones and their reference counts. Later
            // AddPollItem calls start again from a count of one.
            this.pollItems.Clear();
        }

        /// <summary>
        /// Creates the dynamic variable scheduler and attaches it to a device.
        /// </summary>
        /// <param name="deviceWorkspace">The device workspace.</param>
        /// <param name="callContextManager">The call context manager.</param>
        /// <param name="attributeResolverLocator">The attribute resolver locator.</param>
        /// <param name="isFdiCompliant">if set to <c>true</c> [is fdi compliant].</param>
        public void Create(
            IDeviceWorkspace deviceWorkspace,
            ICallContextManager callContextManager,
            IAttributeResolverLocator attributeResolverLocator,
            bool isFdiCompliant)
        {
            this.callContextManager = callContextManager;
            this.deviceWorkspace = deviceWorkspace;
            // Value notifications from the data source reset due times. The workspace must be set
            // here before reads start, because the polling loop reads from it.
            this.deviceWorkspace.DataSource.NotifyValueChanged += this.DataSource_NotifyValueChanged;
            this.attributeResolverLocator = attributeResolverLocator;
            this.isFdiCompliant = isFdiCompliant;
        }

        /// <summary>
        /// Called when device workspace value has changed.
        /// </summary>
        /// <param name="args">The changed values.</param>
        private void DataSource_NotifyValueChanged(ValueChangedEventArgs args)
        {
            var pollDataItem = default(PollDataItem);
            var maxAge = 0;

            foreach (var valueChange in args.ValueList)
            {
                // See if it already exists
                if (pollItems.TryGetValue(valueChange.ReferenceIdentifier, out pollDataItem) == true)
                {
                    // The same int clamp as in GetNextPollItem applies here, for the same TimeSpan
                    // limit.
                    if (pollDataItem.MaxAge > int.MaxValue)
                    {
                        maxAge = int.MaxValue;
                    }
                    else
                    {
                        maxAge = Convert.ToInt32(pollDataItem.MaxAge);
                    }

                    // Recalculate next read time
                    pollDataItem.DueDateTime = DateTime.UtcNow.Add(new TimeSpan(0, 0, 0, 0, maxAge));

                    var debugMessage = new LogEntry(
                        $"Dynamic Polling value read for [{systemId}], [{valueChange.ReferenceIdentifier}], [{pollDataItem.MaxAge}]]",
                        new List<string>
                        {
                            "General",
                            "DynamicVariableScheduler"
                        },
                        TraceEventType.Information);

                    logger.Log(debugMessage);
                }
            }
        }

        /// <summary>
        /// Gets the poll item list.
        /// </summary>
        /// <value>
        /// The poll item list.
        /// </value>
        public IEnumerable<IdedValueItemReferenceIdentifier> PollItemList => pollItems.Keys;

        /// <summary>
        /// Resolves the validity attribute of the item.
        /// </summary>
        /// <param name="idedValueItemReferenceIdentifier">The item we are validating</param>
        /// <param name="callHandleContext">The call handle context.</param>
        /// <returns>
        /// Returns the bool of valid value.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">idedValueItemReferenceIdentifier</exception>
        private bool IsValid(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext callHandleContext)
        {
            if (idedValueItemReferenceIdentifier == null)
            {
                throw new ArgumentNullException(nameof(idedValueItemReferenceIdentifier));
            }

            var items = new List<AttributeSpecifier>
            {
                new AttributeSpecifier(AttributeNameEnum.Validity)
            };

            var idedValueItemAttributesSpecifier =
                new EddAttributesSpecifier(
                    idedValueItemReferenceIdentifier,
                    items,
                    callHandleContext);

            var attributeResolverContainers =
                this.attributeResolverLocator.GetAttributeResolvers(idedValueItemAttributesSpecifier);

            var attributeResults = new List<AttributeResult>();
            // The container list is materialised once, so the resolver query is not enumerated
            // twice by the First calls below.
            var attributeResolverContainer = attributeResolverContainers as IList<AttributeResolverContainer> ??
                                             attributeResolverContainers.ToList();

            // Only the first resolver is asked. First throws InvalidOperationException when no
            // resolver is found.
            attributeResults.AddRange(
                attributeResolverContainer.First().AttributeResolver.GetAttributes(
                    attributeResolverContainer.First().EddAttributesSpecifier, callHandleContext));

            var result = attributeResults.FirstOrDefault(s => s.AttributeName == AttributeNameEnum.Validity);

            if (result == null)
            {
                // A missing validity attribute is raised as a StatusException rather than treated
                // as invalid.
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NullReturn),
                    "Unexpected null return.");
            }

            if (result.Status.IsSuccessful == false)
            {
                // A failed validity lookup is also raised as an exception, carrying the resolver's
                // own status.
                throw new StatusException(result.Status, $"Unable to get validity value for {idedValueItemReferenceIdentifier}");
            }

            // The attribute value is cast directly to bool, so it must be a boxed bool.
            return (bool) result.Value;
        }
    }
}
