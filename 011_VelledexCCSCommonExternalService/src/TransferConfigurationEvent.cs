/*
 * Configuration-changed event for a transfer between two views: the destination view and call
 * context go to the base event, while this type keeps the source view and the status.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.Notification.Interfaces
{
    public class TransferConfigurationEvent : ConfigurationChangedEvent
    {
        public Status.Status Status { get; private set; }
        public IView SourceView { get; private set; }

        /// <summary>
        /// The destination view comes before the source view, so swapping these arguments inverts
        /// the transfer without any error.
        /// </summary>
        public TransferConfigurationEvent(Status.Status status, IView destinationView, IView sourceView, CallContext context)
            : base(destinationView, context)
        {
            Status = status;
            SourceView = sourceView;
        }       
    }
}
