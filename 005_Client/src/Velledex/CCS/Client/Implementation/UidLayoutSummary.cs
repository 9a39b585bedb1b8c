using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Model of a layout summary
    /// </summary>
    public class UidLayoutSummary :
        ContentUidLayout<IUidLayoutContent>
        , IUidLayoutSummary
    {

        /// <summary>
        /// Each field holds the converter's wrapper around a delegate over the node. The wrappers
        /// are built once in the constructor, and the getters only unwrap them; they never read the
        /// node themselves.
        /// </summary>
        private readonly object UidDisplayName;
        private readonly object UidDescription;
        private readonly object UidReviewNeeded; // not dynamic
        private readonly object UidValidity;
        private readonly object UidBookmark;
        private readonly object UidVisibility;

        public UidLayoutSummary(
              LayoutT underlyingNode
            , IActivityManager activityManager
            , ISubscriptionActivityManager subscriptionActivityManager
            , IModelContext modelContext
            , IBaseTFactory baseTFactory
            , ILogger logger
            , IUidResultConverter uidResultConverter
            , IUidContentPublishMediatorProvider contentPublishMediatorProvider
            , SystemId systemId
            )
            : base(
                  underlyingNode
                , activityManager
                , subscriptionActivityManager
                , modelContext
                , baseTFactory
                , logger
                , uidResultConverter
                , contentPublishMediatorProvider
                , systemId)
        {
            // The converter, model context and system id used here stay in effect for the object's
            // lifetime, since these wrappers are never rebuilt.
            this.UidDisplayName = this.GetResultConverter().ConvertFromFunc(
                () => underlyingNode.DisplayName,
                modelContext,
                systemId);
            this.UidDescription = this.GetResultConverter().ConvertFromFunc(
                () => underlyingNode.Description,
                modelContext,
                systemId);
            this.UidReviewNeeded = this.GetResultConverter().ConvertFromFunc(
                () => underlyingNode.ReviewNeeded,
                modelContext,
                systemId);
            this.UidValidity = this.GetResultConverter().ConvertFromFunc(
                () => underlyingNode.Validity,
                modelContext,
                systemId);
            this.UidBookmark = this.GetResultConverter().ConvertFromFunc(
                () => underlyingNode.Bookmark,
                modelContext,
                systemId);
            this.UidVisibility = this.GetResultConverter().ConvertFromFunc(
                () => underlyingNode.Visibility,
                modelContext,
                systemId);
        }
        #region [ IUidLayoutSummary implementation ]

        /// <summary>
        ///     <para>
        ///         Access to the Label of a Ui.
        ///     </para>
        /// </summary>
        /// <returns>      
        ///     The Label of the Ui.
        /// </returns>
        public SingleResult<string> GetLabel()
        {
            // The type argument must match what the wrapped property yields. Label, help and
            // bookmark use string; review, validity and visibility use bool.
            return this.GetResultConverter().ConvertToSingleResult<string>(this.UidDisplayName);
        }

        /// <summary>
        ///     <para>
        ///         Access to the Description of a Ui.
        ///     </para>
        /// </summary>
        /// <returns>      
        ///     The Description of the Ui.
        /// </returns>
        public SingleResult<string> GetHelp()
        {
            return this.GetResultConverter().ConvertToSingleResult<string>(this.UidDescription);
        }

        /// <summary>
        ///     <para>
        ///         Access review needed of a Ui.
        ///     </para>
        /// </summary>
        /// <returns>      
        ///     true if review is needed, false otherwise.
        /// </returns>
        public SingleResult<bool> GetReview()
        {
            return this.GetResultConverter().ConvertToSingleResult<bool>(this.UidReviewNeeded);
        }

        /// <summary>
        ///     <para>
        ///         Access to the Validity of a Ui.
        ///     </para>
        /// </summary>
        /// <returns>      
        ///     true if the Ui is valid, false otherwise.
        /// </returns>
        public SingleResult<bool> GetValidity()
        {
            return this.GetResultConverter().ConvertToSingleResult<bool>(this.UidValidity);
        }

        /// <summary>
        ///     <para>
        ///         Access to the Bookmark of a Ui.
        ///     </para>
        /// </summary>
        /// <returns>      
        ///     The Bookmark of the Ui.
        /// </returns>
        public override SingleResult<string> GetBookmark()
        {
            // Overrides the base member, but the value comes from the stored wrapper like the
            // other values.
            return this.GetResultConverter().ConvertToSingleResult<string>(this.UidBookmark);
        }

        /// <summary>
        ///     <para>
        ///         Access visibility of a Ui.
        ///     </para>
        /// </summary>
        /// <returns>      
        ///     true if the layout is visible, false otherwise.
        /// </returns>
        public SingleResult<bool> GetVisibility()
        {
            return this.GetResultConverter().ConvertToSingleResult<bool>(this.UidVisibility);
        }

        /// <summary>
        ///     <para>
        ///         Helper method to get the NodeId associated with this layout
        ///     </para>
        /// </summary>
        /// <returns>      
        ///     NodeId instance if it exists, null otherwise.
        /// </returns>
        public NodeId GetNodeId()
        {
            // Returns null when there is no node, so callers must check the result before using
            // the id.
            var node = this.GetNode();
            if (node != null)
            {
                return node.NodeId;
            }

            return null;
        }
        #endregion
    }
}
