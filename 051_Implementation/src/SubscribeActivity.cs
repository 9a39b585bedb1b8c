/*
 * Creates a subscription on an address space node in two steps. Invoke looks the node up and
 * starts the subscription, and SubscribeCallBack ends it and reports the outcome. The node is kept
 * in a field between the two steps, and the final result carries a snapshot of its identity
 * together with the subscription id. A failure before the asynchronous call completes at once with
 * a result that has no node, while a failure inside the callback still reports the node. The
 * activity's Name is the attribute name taken from the specifier.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using InformationModelStatus = Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus;
using Node = Velledex.CCS.InformationModel.Data.Node;

public class SubscribeActivity : NodeActivityBase, INamed
{
    private readonly ILogger _logger;
    private INode _node;
    private readonly ISubscriptionManager _subscriptionManager;
    private readonly IAddressSpace _addressSpace;
    /// <summary>
    /// Backing field for Name, written once from the specifier's AttributeName.
    /// </summary>
    private string _AttributeName;

    /// <summary>
    /// Typed view over the base specifier; the getter yields null when the stored specifier is not
    /// a SubscribeSpecifier.
    /// </summary>
    private new SubscribeSpecifier Specifier
    {
        get => base.Specifier as SubscribeSpecifier;
        set => SetNodeSpecifier(value);
    }

    public SubscribeActivity(IAddressSpace addressSpace, SubscribeSpecifier specifier, ISubscriptionManager subscriptionManager, IAsyncResult externalAsyncResult, ILogger logger) : base(externalAsyncResult, specifier.Id, specifier.CallContext)
    {
        Specifier = specifier;
        _logger = logger;
        _subscriptionManager = subscriptionManager;
        _addressSpace = addressSpace;
        Name = specifier.AttributeName;
    }

    public override void Invoke()
    {
        try
        {
            // No type check is made here: any node the lookup returns is passed on to the
            // subscription manager.
            _node = _addressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);

            var internalSpecifier = new InternalSubscribeSpecifier(Specifier);

            // No async state is passed, because SubscribeCallBack reads the node from _node, which
            // is assigned before this call.
            _subscriptionManager.BeginCreateSubscription(_node, internalSpecifier, new AsyncCallback(this.SubscribeCallBack), null);
        }
        catch (StatusException statusException)
        {
            // A StatusException keeps its own status, and any other exception becomes
            // GeneralFailure below; both paths complete without a node or a subscription id.
            Result = new SubscribeResult(Target, statusException.Status, null, null);
            _logger.Log(new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", statusException } } });
            this.RaiseCompleted();
        }
        catch (Exception ex)
        {
            Result = new SubscribeResult(Target, new Status(InformationModelStatus.GeneralFailure, StatusType.Bad, false), null, null);
            _logger.Log(new LogEntry("Unhandled exception occurred while executing RunAsync() for subscribe activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });
            this.RaiseCompleted();
        }
    }

    private void SubscribeCallBack(IAsyncResult ar)
    {
        Status result;
        // A default instance, so subscription.SubscriptionId can still be read below if
        // EndCreateSubscription throws.
        StatusSubscription subscription = new StatusSubscription();
        try
        {
            subscription = _subscriptionManager.EndCreateSubscription(ar);
            // The outcome status is read from the returned subscription rather than being assumed
            // good.
            result = subscription.GetStatus();
        }
        catch (StatusException statusException)
        {
            // Exceptions are logged but not rethrown, so the result below is still built and the
            // activity still completes.
            result = statusException.Status;
            _logger.Log(new LogEntry("SubscribeCallBack() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", statusException } } });
        }
        catch (Exception ex)
        {
            result = new Status(InformationModelStatus.GeneralFailure, StatusType.Bad, false);
            _logger.Log(new LogEntry("Unhandled exception occurred while executing SubscribeCallBack() for subscribe activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });
        }

        // This result is built on every path through the callback, so even a failed creation
        // reports the node snapshot and the id of whichever subscription instance is held.
        this.Result = new SubscribeResult(Target, result, new Node
        {
            NodeId = _node.NodeId,
            BrowseName = _node.BrowseName,
            BrowsePath = _node.BrowsePath,
            TypeDefinition = _node.TypeDefinition
        },
        subscription.GetSubscriptionId());

        this.RaiseCompleted();
    }

    /// <summary>
    /// Satisfies INamed; the private setter is used only by the constructor.
    /// </summary>
    public string Name
    { get => _AttributeName; private set => _AttributeName = value; }
}
