/*
 * Represents an image element as an ImageLinkNode located by the node id string the element
 * carries, and adds the element's inline flag and bookmark. Both are converted once in the
 * constructor and unpacked as typed results on each read.
 */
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
    /// An "Image" element of a UID: the image node it names, with the element's inline flag and
    /// bookmark.
    /// </summary>
    public class ImageUid : ImageLinkNode, IUidImage
    {
        private readonly IUidResultConverter converter;
        /// <summary>
        /// Held in converted form; GetInline unpacks it as a bool.
        /// </summary>
        private readonly object inline;
        private readonly object bookmark;

        public ImageUid(ImageT imageT, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
            IModelContext modelContext, IUidResultConverter uidResultConverter, IBaseTFactory baseTFactory, ILogger logger, SystemId systemId)
            : base(new NodeId((imageT ?? throw new ArgumentNullException(nameof(imageT))).GetNodeIdString()), activityManager, subscriptionActivityManager, logger, modelContext, uidResultConverter, baseTFactory, systemId)
        {
            converter = uidResultConverter;
            inline = converter.ConvertFromFunc(imageT.GetInline, modelContext, systemId);
            bookmark = converter.ConvertFromFunc(imageT.GetBookmark, modelContext, systemId);
        }

        /// <inheritdoc />
        public SingleResult<bool> GetInline() => converter.ConvertToSingleResult<bool>(inline);

        /// <inheritdoc />
        public SingleResult<string> GetBookmark() => converter.ConvertToSingleResult<string>(bookmark);
    }
}
