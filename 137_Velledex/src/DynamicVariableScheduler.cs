/*
 * Keeps a table of items to poll, each with a due time worked out from its max age, and runs a
 * background thread that reads the earliest overdue item from the device workspace over and over.
 * Create starts that thread and subscribes to the data source's value-change event, so values read
 * by any path push their items' due times back. AddPollItem and RemoveDynamicPollItem count
 * references per entry, and every change to the table happens under a lock on the dictionary
 * itself. PausePolling and ResumePolling nest through a counter and an auto-reset event that the
 * thread waits on. EndPolling sets the exit flag and releases that wait. The constructor must be
 * followed by Create before any polling takes place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public class DynamicVariableScheduler : IDynamicVariableScheduler
{
    /// <summary>
    /// Written by EndPolling without a lock and read by the poll thread; volatile makes the write
    /// visible to the running loop.
    /// </summary>
    private volatile bool mustExit;
    /// <summary>
    /// Keys are always the full value reference identifier, rebuilt from ResolvedItemType and
    /// ValueAccessKey, so different identifier forms for the same value share one entry.
    /// </summary>
    private readonly Dictionary<IdedValueItemReferenceIdentifier, PollDataItem> pollDataItemList = new Dictionary<IdedValueItemReferenceIdentifier, PollDataItem>();
    /// <summary>
    /// Signalled when the pause count returns to zero or on EndPolling; it releases the waiting
    /// poll thread and then resets itself.
    /// </summary>
    private readonly AutoResetEvent resumePollingEvent = new AutoResetEvent(false);
    private readonly SystemId systemId;
    private readonly IUserContextFactory userContextFactory;
    private IDeviceWorkspace workspace;
    private ICallContextManager callContextManager;
    private readonly IConfigurationSettings configurationSettings;
    private readonly ILogger logger;
    private readonly object pollingLockObject = new object();
    /// <summary>
    /// Guarded by pollingLockObject; nested pauses stack, and polling resumes only when the count
    /// is back at zero.
    /// </summary>
    private int pausePollingCounter;
    /// <summary>
    /// A single context shared by every poll; its max age is overwritten before each read.
    /// </summary>
    private DefaultCallContext callContext;
    private IAttributeResolverLocator attributeResolverLocator;
    /// <summary>
    /// When true and the data source is online, each item's validity attribute is checked before it
    /// is read.
    /// </summary>
    private bool isFdiCompliant;

    public DynamicVariableScheduler(IConfigurationSettings configurationSettings, ILogger logger, SystemId systemId, IUserContextFactory userContextFactory)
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

        this.mustExit = false;
        this.pausePollingCounter = 0;
        // The user context is created once here and reused by every poll for the scheduler's whole
        // lifetime.
        this.callContext = new DefaultCallContext(this.userContextFactory.CreateUserContext(), "dynamic scheduler");
        var logEntry = new LogEntry(string.Format("DynamicVariableScheduler created for [{0}]", this.systemId), new List<string> { "General", "LifetimeManagement" }, TraceEventType.Information);
        this.logger.Log(logEntry);
    }

    public void Create(IDeviceWorkspace deviceWorkspace, ICallContextManager callContextManager, IAttributeResolverLocator attributeResolverLocator, bool isFdiCompliant)
    {
        if (deviceWorkspace == null)
        {
            throw new ArgumentNullException(nameof(deviceWorkspace));
        }

        if (callContextManager == null)
        {
            throw new ArgumentNullException(nameof(callContextManager));
        }

        if (attributeResolverLocator == null)
        {
            throw new ArgumentNullException(nameof(attributeResolverLocator));
        }

        // A background thread does not keep the process alive; the loop stops only through
        // EndPolling, an ObjectDisposedException or an escaping exception.
        new Thread(this.PollAndNotifyVariables) { IsBackground = true }.Start();
        this.callContextManager = callContextManager;
        this.workspace = deviceWorkspace;
        // Every value reported by the data source, including the scheduler's own reads,
        // reschedules a matching entry through NotifyValueCallback.
        this.workspace.DataSource.NotifyValueChanged += this.NotifyValueCallback;
        this.attributeResolverLocator = attributeResolverLocator;
        this.isFdiCompliant = isFdiCompliant;
    }

    /// <summary>
    /// Get the poll dynamic variable
    /// </summary>
    /// <param name="idedValueItemReferenceIdentifier">This object is containing value's reference identifier.</param>
    /// <returns>Return poll data item if it is due otherwise returns the default.</returns>
    private PollDataItem GetPollDynamicVariable(out IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier)
    {
        // Starts at int.MaxValue and is replaced by the chosen item's max age in milliseconds.
        var maxAge = int.MaxValue;
        IOrderedEnumerable<KeyValuePair<IdedValueItemReferenceIdentifier, PollDataItem>> sortedValues = null;
        StringBuilder stringBuilder = null;

        PollDataItem pollDataItem = null;

        idedValueItemReferenceIdentifier = null;

        // The lock is held through sorting, logging and rescheduling, so no other thread can add,
        // remove or reschedule an entry while one is being chosen.
        lock (this.pollDataItemList)
        {
            if (this.pollDataItemList.Any())
            {
                // OrderBy is lazy and is enumerated twice, by the foreach and by First, both
                // inside the lock; ties on due time keep dictionary order.
                sortedValues = this.pollDataItemList.OrderBy(x => x.Value.DueDateTime);

                stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("\n");

                foreach (var priorityList in sortedValues)
                {
                    stringBuilder.AppendLine(string.Format("\t[{0}:{1}]", priorityList.Key, priorityList.Value.DueDateTime.ToString("MM/dd/yyyy hh:mm:ss.fff tt")));
                }
            }
            else
            {
                var logEntry1 = new LogEntry(string.Format("Dynamic polling item sorted for [{0}] with empty list", this.systemId), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
                this.logger.Log(logEntry1);
                return pollDataItem;
            }

            var logEntry2 = new LogEntry(string.Format("Dynamic polling item sorted for [{0}] \n{1}", this.systemId, stringBuilder), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
            this.logger.Log(logEntry2);

            // Only the earliest-due entry is considered, so one call returns at most one item and
            // the rest wait for later passes.
            var pollDataItemPair = sortedValues.First();
            // The due time must be strictly in the past; a freshly added item, due at UtcNow, is
            // picked up on the next pass.
            if (pollDataItemPair.Value.DueDateTime < DateTime.UtcNow)
            {
                idedValueItemReferenceIdentifier = pollDataItemPair.Key;
                pollDataItem = pollDataItemPair.Value;

                // The TimeSpan millisecond argument is an int, and Convert.ToInt32 throws
                // OverflowException above int.MaxValue, so larger max ages are clamped. For
                // example, 5000 gives a due time 5 s later, while 4294967295 becomes 2147483647
                // ms, about 24.8 days.
                if (pollDataItem.MaxAge > int.MaxValue)
                {
                    maxAge = int.MaxValue;
                }
                else
                {
                    maxAge = Convert.ToInt32(pollDataItem.MaxAge);
                }

                // The item is rescheduled before it is read, so a failed or skipped read still
                // waits a full max age before the next try.
                pollDataItem.DueDateTime = DateTime.UtcNow.Add(new TimeSpan(0, 0, 0, 0, maxAge));
            }
        }

        return pollDataItem;
    }

    /// <summary>
    /// Returns the dictionary's live key view, read without taking the lock.
    /// </summary>
    public IEnumerable<IdedValueItemReferenceIdentifier> PollItemList => this.pollDataItemList.Keys;

    /// <summary>
    /// For each changed value that exactly matches a key, moves its due time to now plus its max
    /// age. The event's identifier is used as given and not rebuilt into full form, so only
    /// identifiers already in that form match.
    /// </summary>
    private void NotifyValueCallback(ValueChangedEventArgs valueChangedEventArgs)
    {
        int maxAge;

        lock (this.pollDataItemList)
        {
            foreach (var valueChange in valueChangedEventArgs.ValueList)
            {
                // Values that are not being polled are ignored.
                if (!this.pollDataItemList.TryGetValue(valueChange.ReferenceIdentifier, out var pollDataItem))
                {
                    continue;
                }

                if (pollDataItem.MaxAge > int.MaxValue)
                {
                    maxAge = int.MaxValue;
                }
                else
                {
                    maxAge = Convert.ToInt32(pollDataItem.MaxAge);
                }

                pollDataItem.DueDateTime = DateTime.UtcNow.Add(new TimeSpan(0, 0, 0, 0, maxAge));

                var logEntry = new LogEntry(string.Format("Dynamic Polling value read for [{0}], [{1}], [{2}]]", this.systemId, valueChange.ReferenceIdentifier, pollDataItem.MaxAge), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
                this.logger.Log(logEntry);
            }
        }
    }

    /// <summary>
    /// Ignores the response-code identifier. An existing entry only gains a reference, and the
    /// maxAge, isDynamic and priority passed in are then dropped. A new entry is due at once. The
    /// device-status identifier uses the configured DeviceStatusMaxAge instead of the passed max
    /// age.
    /// </summary>
    public void AddPollItem(IdedValueItemReferenceIdentifier referenceIdentifier, uint maxAge, bool isDynamic, uint priority)
    {
        if (referenceIdentifier.ValueAccessKeyEquals(Velledex.CCS.Fdi.Core.Constants.HartResponseCodeRefId))
        {
            return;
        }

        lock (this.pollDataItemList)
        {
            // Normalises the key so that later adds, removes and lookups under other forms of the
            // same identifier reach this entry.
            var idedValueItemReferenceIdentifierToPoll = new ReferenceIdentifierBuilder().MakeFullValueReferenceIdentifier(referenceIdentifier.ResolvedItemType, referenceIdentifier.ValueAccessKey, referenceIdentifier.ValueAccessKey);
            if (this.pollDataItemList.TryGetValue(idedValueItemReferenceIdentifierToPoll, out var pollDataItem))
            {
                pollDataItem.RefCount++;
                var logEntryPlus = new LogEntry(string.Format("Dynamic Polling item ref count increased  for [{0}], [{1}], [{2}]]", this.systemId, referenceIdentifier, pollDataItem.RefCount), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
                this.logger.Log(logEntryPlus);
                return;
            }

            if (referenceIdentifier.ValueAccessKeyEquals(Velledex.CCS.Fdi.Core.Constants.HartDeviceStatusRefId))
            {
                maxAge = this.configurationSettings.DeviceStatusMaxAge;
            }

            // The first read happens on the next poll pass because the due time is set to now.
            var pollDataItemToAdd = new PollDataItem(maxAge, isDynamic, priority) { DueDateTime = DateTime.UtcNow };
            // Counts this first caller; RemoveDynamicPollItem removes the entry only when the
            // count has dropped to one.
            pollDataItemToAdd.RefCount++;
            this.pollDataItemList.Add(idedValueItemReferenceIdentifierToPoll, pollDataItemToAdd);

            var logEntry = new LogEntry(string.Format("Dynamic Polling added for [{0}], [{1}], [{2}]]", this.systemId, referenceIdentifier, maxAge), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Entries not marked dynamic are never removed here, and only ClearPollList drops them.
    /// Unknown identifiers are ignored. For example, two adds followed by two removes decrement
    /// once and then remove.
    /// </summary>
    public void RemoveDynamicPollItem(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        lock (this.pollDataItemList)
        {
            var idedValueItemReferenceIdentifierToDelete = new ReferenceIdentifierBuilder().MakeFullValueReferenceIdentifier(referenceIdentifier.ResolvedItemType, referenceIdentifier.ValueAccessKey, referenceIdentifier.ValueAccessKey);
            if (this.pollDataItemList.TryGetValue(idedValueItemReferenceIdentifierToDelete, out var pollDataItem))
            {
                // A non-dynamic entry keeps its reference count unchanged.
                if (pollDataItem.IsDynamic)
                {
                    if (pollDataItem.RefCount > 1)
                    {
                        pollDataItem.RefCount--;
                        var logEntryMinus = new LogEntry(string.Format("Dynamic Polling item ref count decreased for [{0}], [{1}], [{2}]", this.systemId, referenceIdentifier, pollDataItem.RefCount), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
                        this.logger.Log(logEntryMinus);
                    }
                    else
                    {
                        if (this.pollDataItemList.Remove(idedValueItemReferenceIdentifierToDelete))
                        {
                            var logEntry = new LogEntry(string.Format("Dynamic Polling removed for [{0}], [{1}]", this.systemId, referenceIdentifier), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
                            this.logger.Log(logEntry);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reset first, so the poll thread blocks on its next wait even if an earlier resume left the
    /// event signalled. Two pauses followed by one resume leave the count at 1, and polling stays
    /// paused.
    /// </summary>
    public void PausePolling()
    {
        lock (this.pollingLockObject)
        {
            this.resumePollingEvent.Reset();
            this.pausePollingCounter++;
            var logEntry = new LogEntry(string.Format("Dynamic Polling paused for [{0}], [{1}]", this.systemId, this.pausePollingCounter), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Each resume undoes one pause. Extra resumes are logged as errors and the count is clamped
    /// back to zero, so an unmatched resume cannot cancel a later pause.
    /// </summary>
    public void ResumePolling()
    {
        lock (this.pollingLockObject)
        {
            this.pausePollingCounter--;

            var traceEventType = TraceEventType.Information;
            if (this.pausePollingCounter < 0)
            {
                traceEventType = TraceEventType.Error;
            }

            var logEntry = new LogEntry(string.Format("Dynamic Polling resume called for [{0}], [{1}]", this.systemId, this.pausePollingCounter), new List<string> { "General", "DynamicVariableScheduler" }, traceEventType);
            this.logger.Log(logEntry);

            if (this.pausePollingCounter < 0)
            {
                this.pausePollingCounter = 0;
            }

            // The event is set only at zero, which releases the thread from WaitOne.
            if (this.pausePollingCounter == 0)
            {
                this.resumePollingEvent.Set();
                var logEntry1 = new LogEntry(string.Format("Dynamic Polling resumed for [{0}], [{1}]", this.systemId, this.pausePollingCounter), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
                this.logger.Log(logEntry1);
            }
        }
    }

    /// <summary>
    /// The flag is set before the event, so the thread sees it right after waking and breaks. A
    /// thread sleeping in PollInterval or the resume delay exits only after that sleep ends.
    /// </summary>
    public void EndPolling()
    {
        this.mustExit = true;
        lock (this.pollingLockObject)
        {
            // Zeroing the count stops the loop from deciding to wait again before it checks the
            // flag.
            this.pausePollingCounter = 0;
        }

        this.resumePollingEvent.Set();

        var logEntry = new LogEntry(string.Format("Dynamic Polling ended for [{0}]", this.systemId), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
        this.logger.Log(logEntry);
    }

    /// <summary>
    /// Drops every entry whatever its reference count or dynamic flag.
    /// </summary>
    public void ClearPollList()
    {
        var logEntry = new LogEntry(string.Format("Dynamic Polling list cleared for [{0}]", this.systemId), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
        this.logger.Log(logEntry);
        lock (this.pollDataItemList)
        {
            this.pollDataItemList.Clear();
        }
    }

    /// <summary>
    /// Each pass checks the pause count, sleeps PollingResumeDelayTimeout and checks again, so a
    /// pause that arrives during the delay is honoured. It waits if paused, exits if ending, reads
    /// at most one due item and then sleeps PollInterval. At most one item is read per pass of two
    /// sleeps plus the read.
    /// </summary>
    private void PollAndNotifyVariables()
    {
        try
        {
            while (!this.mustExit)
            {
                var pausePolling = false;

                IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier;

                lock (this.pollingLockObject)
                {
                    pausePolling = this.pausePollingCounter > 0;
                }

                if (!pausePolling)
                {
                    // The delay applies on every unpaused pass, not only after a resume.
                    Thread.Sleep(Convert.ToInt32(this.configurationSettings.PollingResumeDelayTimeout));
                    lock (this.pollingLockObject)
                    {
                        pausePolling = this.pausePollingCounter > 0;
                    }
                }

                if (pausePolling)
                {
                    // An auto-reset event signalled while no thread was waiting stays set, so
                    // WaitOne can return at once after an earlier resume.
                    this.resumePollingEvent.WaitOne();
                }

                if (this.mustExit)
                {
                    break;
                }

                var pollDataItem = this.GetPollDynamicVariable(out idedValueItemReferenceIdentifier);

                if (pollDataItem != null)
                {
                    var logEntry = new LogEntry(string.Format("Polling dynamic variable for [{0}], [{1}]", this.systemId, idedValueItemReferenceIdentifier), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Information);
                    this.logger.Log(logEntry);
                    // The item's max age is put on the shared context before the per-poll call
                    // context is created from it.
                    this.callContext.SetMaxAge(pollDataItem.MaxAge);

                    // A fresh call context for each poll; the finally block destroys it whether
                    // the read succeeds, fails, throws or breaks.
                    var statusContext = this.callContextManager.CreateCallContext(this.workspace, this.callContext, "dynamic scheduler");
                    try
                    {
                        var getSourceValueSpecifier = new GetSourceValueSpecifier(this.systemId, idedValueItemReferenceIdentifier, pollDataItem.Priority, statusContext, true);

                        try
                        {
                            // Defaults to true, so non-FDI schedulers and data sources that are
                            // not online read without a validity check.
                            bool deviceOnline = true;

                            if (this.isFdiCompliant)
                            {
                                if (this.workspace.DataSource is IOnlineDataSource)
                                {
                                    deviceOnline = this.EnsureDeviceOnline(idedValueItemReferenceIdentifier, statusContext);
                                }
                            }

                            if (deviceOnline)
                            {
                                // EndGetSourceValue is called straight after Begin, so the read
                                // runs synchronously on the poll thread; the callback does
                                // nothing.
                                var asyncResult = this.workspace.BeginGetSourceValue(getSourceValueSpecifier, statusContext, _ => { }, new Tuple<GetSourceValueSpecifier, IAsyncResult>(getSourceValueSpecifier, null));
                                var getSourceValueResult = this.workspace.EndGetSourceValue(asyncResult);

                                // A successful status with a null value or null data is logged as
                                // an error as well. Nothing is retried, and the item waits out its
                                // max age.
                                if (getSourceValueResult.Status.IsSuccessful)
                                {
                                    var sourceValue = getSourceValueResult.Value;
                                    if (sourceValue == null || sourceValue.Data == null)
                                    {
                                        var dataLogEntry = new LogEntry(string.Format("Polling dynamic variablefor [{0}], [{1}] failed.", this.systemId, idedValueItemReferenceIdentifier), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Error);
                                        this.logger.Log(dataLogEntry);
                                    }
                                }
                                else
                                {
                                    var statusLogEntry = new LogEntry(string.Format("Polling dynamic variable for [{0}], [{1}] failed.", this.systemId, idedValueItemReferenceIdentifier), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Error);
                                    statusLogEntry.ExtendedProperties.Add("Status", getSourceValueResult.Status);
                                    this.logger.Log(statusLogEntry);
                                }
                            }
                        }
                        catch (ObjectDisposedException)
                        {
                            // A disposed object stops the loop altogether; the finally block still
                            // destroys the call context first.
                            break;
                        }
                        catch (Exception exception)
                        {
                            // Any other failure, including those thrown by EnsureDeviceOnline, is
                            // logged for this item only, and polling goes on.
                            var exceptionLogEntry = new LogEntry(string.Format("Polling dynamic variable for [{0}], [{1}] failed.", this.systemId, idedValueItemReferenceIdentifier), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Error);
                            exceptionLogEntry.ExtendedProperties.Add("Exception", exception);
                            this.logger.Log(exceptionLogEntry);
                        }
                    }
                    finally
                    {
                        this.callContextManager.DestroyCallContext(statusContext.CallHandle, "dynamic scheduler finished");
                    }
                }

                // Runs even when no item was due, so an empty or not-yet-due table costs one full
                // pass of sleeps.
                Thread.Sleep((int)this.configurationSettings.PollInterval);
            }
        }
        catch (Exception exception)
        {
            // Anything escaping the loop ends the thread for good; nothing restarts polling.
            var logEntry = new LogEntry(string.Format("DynamicVariableScheduler is now exiting for [{0}] because an exception was caught.", this.systemId), new List<string> { "General", "DynamicVariableScheduler" }, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Asks the attribute resolvers for the item's Validity attribute and returns it as the online
    /// flag, so a false value skips the read. Missing or failed results throw StatusException,
    /// which the caller logs as a failed poll.
    /// </summary>
    private bool EnsureDeviceOnline(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext statusContext)
    {
        IEnumerable<AttributeResolverContainer> attributeResolversToCheckValidityWith;
        AttributeResult attributeResult;

        if (idedValueItemReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(idedValueItemReferenceIdentifier));
        }

        var attributeSpecifiers = new List<AttributeSpecifier>
                                  {
                                      new AttributeSpecifier(AttributeNameEnum.Validity)
                                  };
        var generalAttributesSpec = new EddAttributesSpecifier(idedValueItemReferenceIdentifier, attributeSpecifiers, statusContext);
        attributeResolversToCheckValidityWith = this.attributeResolverLocator.GetAttributeResolvers(generalAttributesSpec);

        List<AttributeResult> attributeResultList = new List<AttributeResult>();
        // Materialised once, so the two First calls below do not re-run the resolver lookup.
        IList<AttributeResolverContainer> attributeResolvers = attributeResolversToCheckValidityWith as IList<AttributeResolverContainer> ?? attributeResolversToCheckValidityWith.ToList();

        // Only the first resolver is queried; if none is returned, First throws
        // InvalidOperationException and the caller's handler logs it.
        attributeResultList.AddRange(attributeResolvers.First().AttributeResolver.GetAttributes(attributeResolvers.First().EddAttributesSpecifier, statusContext));
        attributeResult = attributeResultList.FirstOrDefault(r => r.AttributeName == AttributeNameEnum.Validity);

        if (attributeResult == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnexpectedNullValue), "Unexpected null return.");
        }

        if (!attributeResult.Status.IsSuccessful)
        {
            throw new StatusException(attributeResult.Status, string.Format("Unable to get validity value for {0}", idedValueItemReferenceIdentifier));
        }

        // The Validity value must be a boxed bool, or the cast throws InvalidCastException.
        return (bool)attributeResult.Value;
    }
}
