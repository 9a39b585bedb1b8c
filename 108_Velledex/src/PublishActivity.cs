using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Tracks one read per language: a publish during a read sets a flag so exactly one more read
/// follows, instead of overlapping reads.
/// </summary>
public class PublishActivity : IPublishHandler
{
    private readonly ISubscriptionManager subscriptionProvider;
    private readonly ILogger logger;
    private readonly IAddressSpace addressSpace;
    private readonly CallContext context;
    private readonly ReadService fdiAccessService;
    private AttributeReadInfo cachedReadResults;

    /// <summary>
    /// Keyed by language; each entry is created on first publish and never removed.
    /// </summary>
    private readonly IDictionary<string, PublishState> requestedLanguages = new Dictionary<string, PublishState>();

    private readonly object locker = new object();

    public PublishActivity(ReadService fdiAccessService, ISubscriptionManager subscriptionProvider, ILogger logger, IAddressSpace addressSpace, CallContext context)
    {
        this.fdiAccessService = fdiAccessService;
        this.subscriptionProvider = subscriptionProvider;
        this.logger = logger;
        this.addressSpace = addressSpace;
        this.context = context;
    }

    /// <summary>
    /// Starts a read of the data item for each language that has no read in progress.
    /// For a language with a read in progress, another read is requested once that read completes.
    /// </summary>
    /// <param name="dataItem">Data item to read.</param>
    /// <param name="languagesSupported">Languages to read the data item in.</param>
    public void PublishItems(DataItem dataItem, IEnumerable<string> languagesSupported)
    {
        foreach (var language in languagesSupported)
        {
            bool readRequired = false;
            // Checking and setting InProgress under the lock ensures only one caller starts a read
            // for a language; the read itself starts outside the lock.
            lock (this.locker)
            {
                PublishState requestedLanguage = this.GetRequestedLanguage(language);
                if (!requestedLanguage.InProgress)
                {
                    requestedLanguage.InProgress = true;
                    readRequired = true;
                }
                else
                {
                    // Several publishes during one read merge into this single flag, so they cause
                    // only one extra read.
                    requestedLanguage.NeedsFurtherUpdates = true;
                }
            }
            if (readRequired)
                this.ReadData(dataItem, language);
        }
    }

    /// <summary>
    /// Gets the publish state of a language, creating it when it does not exist yet.
    /// </summary>
    /// <param name="language">Language of the publish state.</param>
    /// <returns>The publish state of the language.</returns>
    private PublishState GetRequestedLanguage(string language)
    {
        PublishState requestedLanguage;
        // Must be called with locker held, since the dictionary is shared with read callbacks.
        if (this.requestedLanguages.ContainsKey(language))
        {
            requestedLanguage = this.requestedLanguages[language];
        }
        else
        {
            requestedLanguage = new PublishState();
            this.requestedLanguages[language] = requestedLanguage;
        }
        return requestedLanguage;
    }

    /// <summary>
    /// Starts reading the attribute of the data item in the given language.
    /// </summary>
    /// <remarks>
    /// Invokes ReadCallback(IAsyncResult) once the read completes.
    /// </remarks>
    /// <param name="dataItem">Data item to read.</param>
    /// <param name="language">Language to read the data item in.</param>
    private void ReadData(DataItem dataItem, string language)
    {
        ReadSpecifier readSpecifier = new ReadSpecifier(dataItem.Node.NodeId, "/", new string[] { dataItem.AttributeName }, this.context, dataItem.Options);
        ReadContext readContext = new ReadContext(dataItem, language);
        ((IConfigurationReferenceOperations)dataItem.Node).ReadInfoChanged += this.OnReadInfoChanged;
        try
        {
            this.fdiAccessService.BeginRead<ReadSpecifier, ReadOptions, ReadResult>(readSpecifier.Id, readSpecifier.CallContext, readSpecifier, this.ReadCallback, readContext);
        }
        catch
        {
            lock (this.locker)
            {
                this.requestedLanguages[language].InProgress = false;
            }
            throw;
        }
    }

    /// <summary>
    /// Publishes the read result to the subscribers and applies it to the node.
    /// Starts another read when one was requested while this read was in progress.
    /// </summary>
    /// <param name="ar">AsyncResult returned from the read service.</param>
    private void ReadCallback(IAsyncResult ar)
    {
        try
        {
            ReadContext readContext = (ReadContext)ar.AsyncState;
            DataItem dataItem = readContext.DataItem;
            IConfigurationReferenceOperations referenceOperations = (IConfigurationReferenceOperations)dataItem.Node;
            // Starts as success so a failure of EndRead or publish alone does not reset the
            // languages; only a failed ApplyReadResult does.
            Velledex.CCS.Common.Status.Status status = new Velledex.CCS.Common.Status.Status(null, StatusType.Success, true);
            try
            {
                ReadResult readResult = this.fdiAccessService.EndRead<ReadResult>(ar);
                // This runs only when EndRead succeeds; if EndRead throws, the handler stays
                // attached.
                referenceOperations.ReadInfoChanged -= this.OnReadInfoChanged;
                this.subscriptionProvider.InboundPublish(dataItem, readContext.Language, readResult);
                AttributeReadInfo readInfo;
                // The cache is shared across all reads and languages, so this takes whatever value
                // was reported last.
                lock (this.locker)
                {
                    readInfo = this.cachedReadResults;
                }
                status = ((INode)referenceOperations).ApplyReadResult(readResult.Id, dataItem.AttributeName, readInfo, this.context);
            }
            catch (Exception exception)
            {
                LogEntry logEntry = new LogEntry(
                    string.Format("An External unhandled exception occurred while executing ReadCallback() in publish activity for dataId having node id {0} and attribute {1}", dataItem.Node.NodeId, dataItem.AttributeName),
                    new List<string>() { "General", "Information Model" },
                    null,
                    System.Diagnostics.TraceEventType.Error);

                logEntry.ExtendedProperties.Add("NodeId", dataItem.Node.NodeId);
                logEntry.ExtendedProperties.Add("AttributeName", dataItem.AttributeName);
                logEntry.ExtendedProperties.Add("Language", readContext.Language);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.logger.Log(logEntry);
            }

            lock (this.locker)
            {
                try
                {
                    // On success the language is either released or read again. The follow-up read
                    // starts while the lock is held, and InProgress stays true throughout.
                    if (status.IsSuccessful)
                    {
                        // The entry is sure to exist because the read was started through
                        // PublishItems for this language.
                        PublishState requestedLanguage = this.requestedLanguages[readContext.Language];
                        if (!requestedLanguage.NeedsFurtherUpdates)
                        {
                            requestedLanguage.InProgress = false;
                        }
                        else
                        {
                            requestedLanguage.NeedsFurtherUpdates = false;
                            this.ReadData(dataItem, readContext.Language);
                        }
                    }
                    else
                    {
                        // A failed apply releases every language, not only this one, and drops
                        // pending follow-up reads; the next publish starts fresh reads.
                        this.ResetRequestedLanguages();
                    }
                }
                catch (Exception exception)
                {
                    LogEntry logEntry = new LogEntry(
                        string.Format("Unhandled exception occurred while executing ReadCallback() in publish activity for dataId having node id {0} and attribute {1}", dataItem.Node.NodeId, dataItem.AttributeName),
                        new List<string>() { "General", "Information Model" },
                        null,
                        System.Diagnostics.TraceEventType.Error);

                    logEntry.ExtendedProperties.Add("NodeId", dataItem.Node.NodeId);
                    logEntry.ExtendedProperties.Add("AttributeName", dataItem.AttributeName);
                    logEntry.ExtendedProperties.Add("Exception", exception);
                    this.logger.Log(logEntry);
                }
            }
        }
        catch (Exception exception)
        {
            LogEntry logEntry = new LogEntry(
                string.Format("Unhandled exception occurred while executing ReadCallback() in publish activity"),
                new List<string>() { "General", "Information Model" },
                null,
                System.Diagnostics.TraceEventType.Error);

            logEntry.ExtendedProperties.Add("Exception", exception);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Marks every language as having no read in progress and no further reads requested.
    /// </summary>
    private void ResetRequestedLanguages()
    {
        foreach (PublishState requestedLanguage in this.requestedLanguages.Values)
        {
            requestedLanguage.InProgress = false;
            requestedLanguage.NeedsFurtherUpdates = false;
        }
    }

    /// <summary>
    /// Caches the attribute read information reported by the node.
    /// </summary>
    private void OnReadInfoChanged(object sender, ChangeEventArgs<AttributeReadInfo> e)
    {
        // Locked because node events and read callbacks can run on different threads.
        lock (this.locker)
        {
            this.cachedReadResults = e.Value;
        }
    }
}
