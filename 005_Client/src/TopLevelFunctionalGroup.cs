/*
 * Adds UID access to a functional group node. The two constructors mirror the base's node-based
 * and browse-path-based forms, and each rejects a null UID provider. The provider is stored for
 * GetUid, which is this type's only addition.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

public class TopLevelFunctionalGroup : FunctionalGroupNode, ITopLevelFunctionalGroup
{
    private readonly IUidProvider uidFactory;

    public TopLevelFunctionalGroup(Node node, IUidProvider uidFactory, IFunctionalGroupFactory functionalGroupFactory, IActivityManager activityManager,
        ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext modelContext, SystemId systemId)
        :
        base(node, functionalGroupFactory, activityManager, subscriptionActivityManager, logger, modelContext, systemId)
    {
        // The base constructor has already run by the time this check throws, so any work the base
        // does is not undone.
        if (uidFactory == null)
            throw new ArgumentNullException("uidFactory", "Must provide a valid Uid Factory");

        this.uidFactory = uidFactory;
    }

    public TopLevelFunctionalGroup(string browsePath, IUidProvider uidFactory, IFunctionalGroupFactory functionalGroupFactory, IActivityManager activityManager, 
        ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext modelContext, SystemId systemId)
        : base(browsePath, functionalGroupFactory, activityManager, subscriptionActivityManager, logger, modelContext, systemId)
    {
        if (uidFactory == null)
            throw new ArgumentNullException("uidFactory", "Must provide a valid Uid Factory");

        this.uidFactory = uidFactory;
    }

    /// <summary>
    /// Delegates to the inherited ReadNodeAs. It passes the provider's CreateUid method as the
    /// factory, this node's NodeId, and the name "UID", and returns that call's result without
    /// change.
    /// </summary>
    public SingleResult<IUid> GetUid()
    {
        return ReadNodeAs<IUid, UidType>(uidFactory.CreateUid, NodeId, "UID");
    }
}
