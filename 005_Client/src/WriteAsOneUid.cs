/*
 * Lays out a WriteAsOneT as an IUidWriteAsOne whose content is typed IUidWriteAsOneContent. It
 * adds a bookmark, read through the result converter, to what ContentUidLayout provides.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;

public class WriteAsOneUid : ContentUidLayout<IUidWriteAsOneContent>, IUidWriteAsOne
{
    private readonly object uidBookmark;

    public WriteAsOneUid(WriteAsOneT source,
        IActivityManager activityManager,
        ISubscriptionActivityManager subscriptionActivityManager,
        IModelContext context,
        IBaseTFactory uidFactory,
        ILogger logger,
        IUidResultConverter converter,
        IUidContentPublishMediatorProvider publishMediatorProvider,
        SystemId systemId
        )
        :
        base(source, activityManager, subscriptionActivityManager, context, uidFactory, logger, converter, publishMediatorProvider, systemId)
    {
        // This runs only after the base constructor has completed, so the bookmark object is
        // stored only if the base setup did not throw.
        uidBookmark = GetResultConverter().ConvertFromFunc(() => source.GetBookmarkObject(), context, systemId);
    }

    /// <summary>
    /// Replaces the base bookmark with the converter's string reading of GetBookmarkObject.
    /// </summary>
    public override SingleResult<string> GetBookmark()
    {
        return GetResultConverter().ConvertToSingleResult<string>(uidBookmark);
    }
}
