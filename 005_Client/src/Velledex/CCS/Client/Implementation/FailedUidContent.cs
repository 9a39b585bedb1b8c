using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.Serializer;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// UID content that carries a Status and, when built from a StatusT, the model context.
    /// </summary>
    public class FailedUidContent : IUidContent, IUidBase
    {
        /// <summary>
        /// Set only by the constructors; it can be null through the Status-only constructor, which
        /// does no check.
        /// </summary>
        private Status _status;

        /// <summary>
        /// Captures a Status only.
        /// </summary>
        /// <param name="status">The status to capture</param>
        public FailedUidContent(Status status)
        {
            // ModelContext stays null for content built this way.
            _status = status;
        }

        /// <summary>
        /// Create a new UidAttr. Convert the statusT to a status and capture along with the model context.
        /// </summary>
        /// <param name="statusT">AttributeStatus element from the model element browse</param>
        /// <param name="statusSerializer">Instance of StatusSerializer</param>
        /// <param name="modelContext">Current model context</param>
        protected FailedUidContent(StatusT statusT, IStatusSerializer statusSerializer, IModelContext modelContext)
        {
            if (modelContext == null)
            {
                throw new ArgumentNullException(nameof(modelContext), "Must provide a valid IModelContext");
            }

            ModelContext = modelContext;

            if (statusT == null)
            {
                throw new ArgumentNullException(nameof(statusT), "Must provide a valid statusT");
            }

            // A StatusT without its status element raises a StatusException with a ClientStatus
            // code, not ArgumentNullException, so callers can tell it apart from a missing
            // argument.
            if (statusT.Status == null)
            {
                throw new StatusException(new Status(ClientStatus.InvalidUidXmlStatusInformation, StatusType.Error, false),
                    "The StatusT does not contain a XElement");
            }

            if (statusSerializer == null)
            {
                throw new ArgumentNullException(nameof(statusSerializer), "Must provide a valid statusSerializer");
            }

            _status = statusSerializer.Deserialize(statusT.Status);
            // A null result from the serializer is rejected, so instances built through this
            // constructor always carry a status.
            if (GetStatus() == null)
            {
                throw new StatusException(new Status(ClientStatus.StatusDeserializerFailed, StatusType.Error, false),
                    "The Status returned from the statusSerializer is not valid.");
            }
        }

        /// <summary>Status associated with the Read and other services.</summary>
        public Status GetStatus() => _status;

        /// <summary>Context for the browsed information.</summary>
        public IModelContext ModelContext { get; private set; }
    }
}
