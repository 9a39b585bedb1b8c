/*
 * Starts a device scan, reads the ScanDeviceProgress attribute once, and subscribes to or
 * unsubscribes from changes of that attribute for a host callback. Each request builds a bookmark
 * path and a specifier, then calls a Begin method and passes its handle straight to the matching
 * End method, so every method returns with the final result; failures keep the underlying status
 * and add a ClientStatus code. A subscription wraps the host callback and state in a
 * PublishingHost. Publish and NotifySubscriptionGone unwrap that package to hand a mapped result
 * to the host, and pass any other PublishState to the base View. subscribedBrowsePath is written
 * by subscribing and is read only to add context to log entries.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System.Diagnostics;
using Velledex.CCS.Common.Data.ScanDeviceProgress;
using Velledex.CCS.Client.Interfaces.Models;

/// <summary>
/// Abstract, so it is used through a derived view. It overrides View's Publish and
/// NotifySubscriptionGone, but handles only notifications whose PublishState is a
/// PublishingHost&lt;PublishScanDeviceProgressResult&gt;; any other PublishState goes back to the
/// base implementation unchanged.
/// </summary>
public abstract class ScanDeviceView : View, IScannable
{
    /// <summary>
    /// Passes every dependency unchanged to View and sets up no state of its own.
    /// </summary>
    protected ScanDeviceView(string browsePath, IActivityManager activity,
     ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, IParameterFactory parameterFactory,
                IBlockFactory blockFactory, ILogger logger, ISubscriptionActivityManager subscriptionActivity, IModelContext context,
      IBaseTFactory baseTFactory, IUidResultConverter uidResultConverter, IImageFactory imageFactory, IActionFactory actionFactory,
                IDdTemplateFactory ddTemplateFactory, IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory, SystemId systemId)
      : base(browsePath,
              activity, topLevelFunctionalGroupFactory, parameterFactory, blockFactory,
              logger, subscriptionActivity, context, baseTFactory, uidResultConverter, imageFactory,
              actionFactory, ddTemplateFactory, unitRelationFactory, refreshRelationFactory, systemId)
    {

    }

    /// <summary>
    /// Null until the first subscribe call. Each later subscribe overwrites it, so with several
    /// subscriptions the log entries show only the most recent path. Unsubscribing does not clear
    /// it.
    /// </summary>
    private string subscribedBrowsePath;

    // COMMAND
    public SingleResult<string> ScanDevice()
    {
       SingleResult<string> result;

       var browsePath = this.CreateBookmarkPath();

       var specifier = new ScanDeviceSpecifier(this.activityManager.RootNodeId, browsePath, this.CreateCallContext(), this.Id);

       // The empty callback and null state are never used, because End is called on the handle at
       // once and its result is read directly.
       var scanDeviceResult = this.activityManager.EndScanDevice(
                 this.activityManager.BeginScanDevice(specifier, asyncResult => { }, null));

       // On success a fixed message is returned and nothing else from scanDeviceResult is passed
       // on. On failure the server status is kept and ScanDeviceFailed is added.
       if (scanDeviceResult.Status.IsSuccessful)
       {
          result = new SingleResult<string>("ScanDevice succeeded");
       }
       else
       {
          result = new SingleResult<string>(scanDeviceResult.Status, ClientStatus.ScanDeviceFailed);
       }

       return result;
    }

    // ATTRIBUTE       
    public SingleResult<ScanDeviceProgress> GetScanDeviceProgress()
    {
       var browsePath = this.CreateBookmarkPath();

       // Asks for exactly one attribute, named by nameof(ScanDeviceProgress).
       // SubscribeToScanDeviceProgress uses the same name, so the read and the subscription target
       // the same attribute on the same bookmark path.
       var specifier = new ReadSpecifier(this.activityManager.RootNodeId, browsePath, new List<string> { nameof(ScanDeviceProgress) }, this.CreateCallContext(), this.Id);

       var readResult = this.activityManager.EndRead(
                 this.activityManager.BeginRead(specifier, asyncResult => { }, null));

       // Base-class helper that turns the read result into a single attribute result with a Status
       // and Data.
       var returnResult = this.ToAttributeResult(readResult);

       // A failed read returns before Data is touched, so the cast below runs only on a successful
       // read.
       if (!returnResult.Status.IsSuccessful)
       {
          return new SingleResult<ScanDeviceProgress>(returnResult.Status, ClientStatus.GetScanDeviceProgressFailed);
       }

       // The explicit cast throws InvalidCastException to the caller if the value has another
       // type; that case does not become a failed SingleResult.
       return new SingleResult<ScanDeviceProgress>((ScanDeviceProgress)returnResult.Data.Value);
    }

    /// <summary>
    /// Registers the host callback and state in a PublishingHost. The server hands that package
    /// back with each publish, and Publish uses it to find the host. Returns the new subscription
    /// id, or the failure status with SubscribeFailed added.
    /// </summary>
    public SingleResult<SubscriptionId> SubscribeToScanDeviceProgress(IPublishing<PublishScanDeviceProgressResult, SubscribeToModelGoneResult> callback, object state)
    {
        SingleResult<SubscriptionId> result;

        // Checked before anything else, so a null callback registers nothing and leaves
        // subscribedBrowsePath unchanged.
        if (callback == null)
        {
            throw new ArgumentNullException("callback", "hostCallback cannot be null");
        }

        var subscriptionPackage = new PublishingHost<PublishScanDeviceProgressResult>(callback, state);

        var browsePath = this.CreateBookmarkPath();

        // Stored before the subscribe request, so it stays set even if the subscription then
        // fails.
        this.subscribedBrowsePath = browsePath;

        // Passes this view and subscriptionPackage. Publish and NotifySubscriptionGone later
        // recognize the package by its type when it comes back as PublishState.
        SubscribeSpecifier specifier =
                 new SubscribeSpecifier(this.activityManager.RootNodeId, browsePath, nameof(ScanDeviceProgress), 0, this.CreateCallContext(), this.Id, this, subscriptionPackage);


        var subscribeResult =
                 this.subscriptionActivityManager.EndSubscribe(
                           this.subscriptionActivityManager.BeginSubscribe(specifier, asyncResult => { }, null));


        // On success the caller receives the id it needs for UnsubscribeToScanDeviceProgress; the
        // PublishState on later notifications carries the same package.
        if (subscribeResult.Status.IsSuccessful)
        {
            result = new SingleResult<SubscriptionId>(subscribeResult.SubscriptionId);
        }
        else
        {
            result = new SingleResult<SubscriptionId>(subscribeResult.Status, ClientStatus
                .SubscribeFailed);
        }

        return result;
    }

    /// <summary>
    /// Needs only the id, not a browse path. It does not check that the id came from this view's
    /// own subscribe call.
    /// </summary>
    public SingleResult<string> UnsubscribeToScanDeviceProgress(SubscriptionId subscriptionId)
    {
        SingleResult<string> result;
        if (subscriptionId == null)
        {
            throw new ArgumentNullException("subscriptionId", "subscriptionId cannot be null");
        }

        var specifier =
          new UnsubscribeSpecifier(subscriptionId, this.CreateCallContext(), this.Id);

        // Same blocking Begin/End pair as the other requests; the lambda body is empty and never
        // needed.
        var unsubscribeResult = this.subscriptionActivityManager.EndUnsubscribe(
                  this.subscriptionActivityManager.BeginUnsubscribe(specifier, asyncResult =>
                  {
                  }, null));

        // On failure the server status is kept and UnsubscribeFailed is added; the caller can
        // still expect notifications for that id.
        if (unsubscribeResult.Status.IsSuccessful)
        {
            result = new SingleResult<string>("Unsubscribe completed successfully");
        }
        else
        {
            result = new SingleResult<string>(unsubscribeResult.Status,
                          ClientStatus.UnsubscribeFailed);
        }

        return result;
    }


    /// <summary>
    /// Runs in three stages: unwrap the package, map the server result into a
    /// PublishScanDeviceProgressResult, then call the host. Exceptions from the first and last
    /// stages are logged and rethrown. Exceptions from the mapping stage are logged and turned into
    /// an error status, so the host is still called.
    /// </summary>
    public override void Publish(PublishResult publishResult)
    {
        var hostPublishResult = new PublishScanDeviceProgressResult();
        IPublishing<PublishScanDeviceProgressResult, SubscribeToModelGoneResult> hostCallBack;
        object state;
        SubscriptionId subscriptionId;

        try
        {
            // The as-cast gives null when PublishState is null or of another type, instead of
            // throwing.
            var subscriptionPackage =
                       publishResult.PublishState as PublishingHost<PublishScanDeviceProgressResult>;


            if (subscriptionPackage == null)
            {
                // Notifications for subscriptions this class did not create go to the base View,
                // and nothing below runs.
                base.Publish(publishResult);
                return;
            }

            hostCallBack = subscriptionPackage.GetPublishing();
            state = subscriptionPackage.GetContext();
            // Callback, state and id are all read before mapping. If unwrapping throws, the method
            // rethrows below and never reaches code that would use these variables unset.
            subscriptionId = publishResult.SubscriptionId;
        }
        catch (StatusException exception)
        {
            // Logged and rethrown, so whoever called Publish sees the failure and the host
            // receives nothing.
            var logEntry = new LogEntry("StatusException caught, Unable to interpret the PublishState as a SubscriptionPackage"
                , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "StatusException", exception }, { "PublishResultStatus", publishResult.Status } }, severity: TraceEventType.Error);
            this.Logger.Log(logEntry);
            throw;
        }
        catch (Exception exception)
        {
            var logEntry = new LogEntry("Exception caught, Unable to interpret the PublishState as a SubscriptionPackage"
                , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "exception", exception }, { "PublishResultStatus", publishResult.Status } }, severity: TraceEventType.Error);
            this.Logger.Log(logEntry);
            throw;
        }

        //Map publish result (box car) into ClientHostScanDeviceProgress result
        try {
            // On success the attribute value is cast to ScanDeviceProgress. A value of another
            // type throws here and is handled by the catch blocks below.
            if (publishResult.Status.IsSuccessful)
            {
               hostPublishResult.ScanDeviceProgressResult =
                   new SingleResult<ScanDeviceProgress>((ScanDeviceProgress)publishResult.AttributeValue);

               // Success is set only when no status is present yet, so any status already on
               // hostPublishResult is kept.
               if (hostPublishResult.Status == null)
               {
                  hostPublishResult.Status = new Status(ClientStatus.Success, Velledex.CCS.Common.Status.StatusType.User, true);
               }
            }
            else
            {
               // A failed server publish carries no progress value. The host gets
               // AlternateErrorUserInterfaceValue with the server status nested inside it.
               hostPublishResult.Status = new Status(ClientStatus.AlternateErrorUserInterfaceValue, Velledex.CCS.Common.Status.StatusType.User, publishResult.Status, false);
            }
        }
        catch (StatusException ex)
        {
            // Mapping errors do not stop the publish. The host still gets a result, now with an
            // error status; a StatusException keeps its own status nested inside.
            var logEntry = new LogEntry("Status Exception caught while interpreting the value to publish to the Client Host App."
                , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "StatusException", ex }, { "PublishResultStatus", publishResult.Status } }, severity: TraceEventType.Error);
            this.Logger.Log(logEntry);
            hostPublishResult.Status = new Status(ClientStatus.AlternateErrorUserInterfaceValue, Velledex.CCS.Common.Status.StatusType.User, ex.Status, false);
        } catch (Exception ex)
        {
            var logEntry = new LogEntry("Exception caught while interpreting the value to publish to the Client Host App."
                                      , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "exception", ex }, { "PublishResultStatus", publishResult.Status } }, severity: TraceEventType.Error);
            this.Logger.Log(logEntry);
            // A generic exception has no status to nest, so the error status is built without an
            // inner one.
            hostPublishResult.Status = new Status(ClientStatus.AlternateErrorUserInterfaceValue, Velledex.CCS.Common.Status.StatusType.User,false);
        }

        // Copied whatever the mapping outcome, so the host can match every result, including
        // errors, to its subscription and its own state object.
        hostPublishResult.SubscriptionId = subscriptionId;
        hostPublishResult.PublishState = state;

        try
        {
            // Exceptions thrown by the host are logged with the status that was sent, then
            // rethrown to the caller of Publish.
            hostCallBack.Publish(hostPublishResult);
        }
        catch (StatusException exception)
        {
            var logEntry = new LogEntry("The host threw a status exception while the Client Sub System is trying to send a Publish."
                             , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "StatusException", exception }, { "hostPublishResultStatus", hostPublishResult.Status } }, severity: TraceEventType.Error);

            this.Logger.Log(logEntry);
            throw;
        }
        catch (Exception exception)
        {
            var logEntry = new LogEntry("The host threw an exception while the Client Sub System is trying to send a Publish."
                            , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "exception", exception }, { "hostPublishResultStatus", hostPublishResult.Status } }, severity: TraceEventType.Error);

            this.Logger.Log(logEntry);
            throw;
        }

    }


    /// <summary>
    /// Follows the same three stages as Publish, but never rethrows. Unwrap failures are logged and
    /// end the method without telling the host, and exceptions thrown by the host are logged and
    /// swallowed.
    /// </summary>
    public override void NotifySubscriptionGone(SubscriptionGoneResult subscriptionGoneResult)
    {
        var hostSubscriptionGoneResult = new SubscribeToModelGoneResult();
        IPublishing<PublishScanDeviceProgressResult, SubscribeToModelGoneResult> hostCallBack;

        try
        {
            var subscriptionPackage =
                       subscriptionGoneResult.PublishState as PublishingHost<PublishScanDeviceProgressResult>;

            // As in Publish, a PublishState that is not this class's package goes to the base
            // View.
            if (subscriptionPackage == null)
            {
                base.NotifySubscriptionGone(subscriptionGoneResult);
                return;
            }

            hostCallBack = subscriptionPackage.GetPublishing();

            // The host's own state object and the subscription id go back to the host, so it can
            // tell which subscription ended.
            hostSubscriptionGoneResult.PublishState = subscriptionPackage.GetContext();
            hostSubscriptionGoneResult.SubscriptionId = subscriptionGoneResult.SubscriptionId;
        }

        catch (StatusException exception)
        {
            var logEntry = new LogEntry("Status Exception caught, Unable to interpret the PublishState as a SubscriptionPackage"
                , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "StatusException", exception } }, severity: TraceEventType.Error);
            this.Logger.Log(logEntry);
            // Returns instead of rethrowing, so the host is never called when the package cannot
            // be read.
            return;
        }

        catch (Exception exception)
        {
            var logEntry = new LogEntry("Exception caught, Unable to interpret the PublishState as a SubscriptionPackage"
                , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "exception", exception } }, severity: TraceEventType.Error);
            this.Logger.Log(logEntry);
            return;
        }

        try
        {
            // A successful status is passed to the host unchanged. A failed one is nested inside
            // AlternateErrorUserInterfaceValue, the same way Publish handles a failed server
            // publish.
            if (subscriptionGoneResult.Status.IsSuccessful)
            {
                hostSubscriptionGoneResult.Status = subscriptionGoneResult.Status;
            }
            else
            {
                hostSubscriptionGoneResult.Status =
                                   new Status(ClientStatus.AlternateErrorUserInterfaceValue, Velledex.CCS.Common.Status.StatusType.User,
                                             subscriptionGoneResult.Status, false);
            }
        }
        catch (StatusException ex)
        {
            // If building the status throws, the host is still notified, with an error status that
            // nests the exception's own status where it has one.
            var logEntry = new LogEntry("Status Exception caught while interpreting a NotifySubscriptoinGone publish status."
                , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "StatusException", ex } }, severity: TraceEventType.Error);
            this.Logger.Log(logEntry);

            hostSubscriptionGoneResult.Status =
                                  new Status(ClientStatus.AlternateErrorUserInterfaceValue, Velledex.CCS.Common.Status.StatusType.User, ex.Status, false);
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("Exception caught while interpreting a NotifySubscriptoinGone publish status."
                                      , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "exception", ex } }, severity: TraceEventType.Error);
            this.Logger.Log(logEntry);

            hostSubscriptionGoneResult.Status =
                                  new Status(ClientStatus.AlternateErrorUserInterfaceValue, Velledex.CCS.Common.Status.StatusType.User, false);
        }

        try
        {
            // Unlike in Publish, exceptions thrown by the host here are only logged, so
            // NotifySubscriptionGone returns normally to its caller.
            hostCallBack.NotifySubscriptionGone(hostSubscriptionGoneResult);
        }
        catch (StatusException exception)
        {
            var logEntry = new LogEntry("The host threw a status exception while trying to send a NotifySubscriptionGone."
                             , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "StatusException", exception } }, severity: TraceEventType.Error);

            this.Logger.Log(logEntry);
        }
        catch (Exception exception)
        {
            var logEntry = new LogEntry("The host threw an exception while trying to send a NotifySubscriptionGone."
                             , categoriesToLog: new List<string> { "General", "Client" }, properties: new Dictionary<string, object> { { "BrowsePath", this.subscribedBrowsePath }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "exception", exception } }, severity: TraceEventType.Error);

            this.Logger.Log(logEntry);
        }

    }
}
