/*
 * Counts the upload, verify and download activities now in progress and admits a new one only when
 * no conflicting kind is running. Every count is read and changed under one lock. Each
 * CheckInActivity that succeeds must later be matched by a CheckOutActivity of the same kind.
 * Check-in reports a conflict as a returned status, while check-out throws when there is nothing
 * of that kind to release.
 */
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces;
#pragma warning disable 67

// Tracks running configuration activities and refuses an activity that conflicts with one in progress.
public class ConfigActivityManager : IConfigActivityManager
{
    /// <summary>
    /// Activities of each kind that are checked in and not yet checked out, changed only while
    /// syncRoot is held.
    /// </summary>
    ulong uploadCount;
    ulong downloadCount;
    ulong verifyCount;
    /// <summary>
    /// One lock covers all three counts, so checking the other counts and incrementing this one
    /// happen as a single step.
    /// </summary>
    readonly object syncRoot = new object();
    public ConfigActivityManager()
    {
        uploadCount = 0;
        downloadCount = 0;
        verifyCount = 0;
    }
    public Status CheckInActivity(ConfigActivity activity)
    {
        lock (syncRoot)
        {
            // A kind is refused while either of the other two kinds is running, but not by its own
            // kind, so uploads may overlap. For example, with uploadCount 2 a Download request
            // returns ConfigurationInProgress and nothing is counted.
            switch(activity)
            {
                case ConfigActivity.Upload:
                    if (downloadCount > 0) return new ConfigurationStatus(ConfigurationStatusCode.DownloadInProgress);
                    if (verifyCount > 0) return new ConfigurationStatus(ConfigurationStatusCode.VerifyInProgress);
                    uploadCount = uploadCount + 1;
                    break;
                case ConfigActivity.Verify:
                    if (uploadCount > 0) return new ConfigurationStatus(ConfigurationStatusCode.ConfigurationInProgress);
                    if (downloadCount > 0) return new ConfigurationStatus(ConfigurationStatusCode.DownloadInProgress);
                    verifyCount = verifyCount + 1;
                    break;
                case ConfigActivity.Download:
                    if (uploadCount > 0) return new ConfigurationStatus(ConfigurationStatusCode.ConfigurationInProgress);
                    if (verifyCount > 0) return new ConfigurationStatus(ConfigurationStatusCode.VerifyInProgress);
                    downloadCount = downloadCount + 1;
                    break;
                default:
                    throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InternalError), string.Format("Value {0} is not supported.", activity));
            }
            // The counter has already been raised, so the caller now owns a slot that it must
            // release through CheckOutActivity.
            return new ConfigurationStatus();
        }
    }

    public void CheckOutActivity(ConfigActivity activity)
    {
        lock (syncRoot)
        {
            switch(activity)
            {
                case ConfigActivity.Upload:
                    // A check-out with no matching check-in throws ConfigurationActivityMismatch
                    // before the unsigned decrement, so the count cannot wrap below zero.
                    if (uploadCount == 0) throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.ConfigurationActivityMismatch));
                    uploadCount--;
                    break;
                case ConfigActivity.Verify:
                    if (verifyCount == 0) throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.ConfigurationActivityMismatch));
                    verifyCount--;
                    break;
                case ConfigActivity.Download:
                    if (downloadCount == 0) throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.ConfigurationActivityMismatch));
                    downloadCount--;
                    break;
                default:
                    throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InternalError), string.Format("Value {0} is not supported.", activity));
            }
        }
    }
}
