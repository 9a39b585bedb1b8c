using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Action node that also offers a bookmark, built from the action element given to the
    /// constructor: its node id names the node, its Bookmark child is the bookmark.
    /// </summary>
    public class BookmarkableUidAction : ActionNodeBase, IUidAction, IBookmarkable
    {
        /// <summary>
        /// Typed as object because it holds whatever ConvertFromFunc returns; GetBookmark hands it
        /// back to the same converter.
        /// </summary>
        private readonly object _childCollection;

        private readonly IUidResultConverter _uidResultConverter;

        /// <summary>
        /// Create a new Actions node with an action element, activity managers, model context, action request callback factory and result converter.
        /// </summary>
        /// <param name="actionT">Response for browsing an Action node that represents a model element in the object hierarchy</param>
        /// <param name="activityManager">An ActivityManager to support browse and other controls</param>
        /// <param name="subscriptionActivityManager">An ActivityManager to support subscriptionPush and event notifications</param>
        /// <param name="modelContext">Current model context</param>
        /// <param name="actionRequestCallbackFactory">Factory for the callbacks that handle asynchronous action requests.</param>
        /// <param name="uidResultConverter">Converter from internal results to client results</param>
        /// <param name="logger">Logger instance</param>
        /// <param name="systemId">The systemId for this instance of the entity model</param>
        public BookmarkableUidAction(ActionT actionT, IActivityManager activityManager,
            ISubscriptionActivityManager subscriptionActivityManager,
            IModelContext modelContext, IActionRequestCallbackFactory actionRequestCallbackFactory,
            IUidResultConverter uidResultConverter, ILogger logger, SystemId systemId) :
            base(new NodeId(((SubUidT)actionT).GetNodeIdString()), activityManager, subscriptionActivityManager,
                modelContext, actionRequestCallbackFactory, logger, systemId)
        {
            // This check runs only after the base constructor has completed.
            if (uidResultConverter == null)
            {
                throw new ArgumentNullException(nameof(uidResultConverter), "Must provide a valid uidResultConverter");
            }

            _uidResultConverter = uidResultConverter;
            // Needs _uidResultConverter assigned first. The element's bookmark is passed as a
            // delegate and converted once here; every GetBookmark call reuses this stored result.
            _childCollection = _uidResultConverter.ConvertFromFunc(new Func<object>(actionT.GetBookmark), modelContext, systemId);
        }

        /// <summary>Returns a bookmark identifying this action.</summary>
        public SingleResult<string> GetBookmark() => _uidResultConverter.ConvertToSingleResult<string>(_childCollection);
    }
}
