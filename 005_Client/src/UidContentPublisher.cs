/*
 * Decides whether a UID XML payload should be published for a given subscription, holding back
 * repeats when the settings flag turns on string comparison. It remembers the last distinct XML
 * and the subscription IDs already cleared to publish it. A different XML replaces the stored one
 * and resets that list. RemoveSubscriptionId takes an ID off the list so the same XML can go to it
 * again. Both methods share one lock.
 */
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces.Models;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using System.Diagnostics;

public class UidContentPublisher : IUidContentPublishMediator
{
    /// <summary>
    /// Starts empty, so the first non-empty XML always takes the "different XML" branch.
    /// </summary>
    private string clientManagerPublishedUidXml = "";
    private readonly IClientSubsystemSettings clientSubsystemSettings;
    private readonly ILogger logger;
    private readonly object uidPublishSubscriptionIDsLock = new object();
    private List<string> uidPublishSubscriptionIDs = new List<string>();

    public UidContentPublisher(IClientSubsystemSettings clientSubsystemSettings, ILogger logger)
    {
        this.clientSubsystemSettings = clientSubsystemSettings;
        this.logger = logger;
    }

    public bool ShouldPublishContent(string uidXml, string subscriptionId)
    {
        bool shouldPublish = true;

        // When the flag is off, every call returns true and no state is read or changed.
        if (this.clientSubsystemSettings.MediateUidContentPublishBasedOnXmlStringCompare)
        {
            lock (this.uidPublishSubscriptionIDsLock)
            {
                // Null or empty XML is logged and still returns true, leaving the stored XML and
                // IDs as they were.
                if (string.IsNullOrEmpty(uidXml))
                {
                    this.logger.Log(new LogEntry("uidXml is null!", new List<string>() { "General", "SubscriptionManager" }, TraceEventType.Warning));
                }
                else if (this.clientManagerPublishedUidXml.CompareTo(uidXml) == 0)
                {
                    // Same XML as before: with IDs ["a"], a call for "a" returns false, while a
                    // call for "b" returns true and adds "b".
                    if (this.uidPublishSubscriptionIDs.Contains(subscriptionId))
                    {
                        shouldPublish = false;  // already will be published for this subscriptionId
                    }
                    else
                    {
                        this.uidPublishSubscriptionIDs.Add(subscriptionId);  // will be published for this subscriptionId
                    }
                }
                else
                {
                    // New XML: the old IDs no longer apply, so the list restarts with just this
                    // subscription.
                    this.clientManagerPublishedUidXml = uidXml;
                    this.uidPublishSubscriptionIDs.Clear();
                    this.uidPublishSubscriptionIDs.Add(subscriptionId); // will be published for this subscriptionId
                }
            }
        }

        return shouldPublish;
    }

    public void RemoveSubscriptionId(string subscriptionId)
    {
        lock (this.uidPublishSubscriptionIDsLock)
        {
            // The Contains check above keeps IDs unique, so stopping at the first match removes
            // the only entry.
            for (int i = 0; i < this.uidPublishSubscriptionIDs.Count; i++)
            {
                if (this.uidPublishSubscriptionIDs[i].CompareTo(subscriptionId) == 0)
                {
                    this.uidPublishSubscriptionIDs.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
