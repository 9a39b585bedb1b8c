using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    /// <summary>
    /// Item returned by the Subscribe call.
    /// </summary>
    public class SubscribeResult : IResult
    {
        private SystemId id;
        private Status status;
        private Node node;
        private SubscriptionId subscriptionId;

        /// <summary>
        /// Leaves every field at its default, including a null SubscriptionId, the same as a failed
        /// subscription.
        /// </summary>
        public SubscribeResult()
        {
        }

        /// <summary>
        /// All four values are assigned as given. Nothing checks that subscriptionId is present
        /// when status is Ok.
        /// </summary>
        public SubscribeResult(SystemId id, Status status, Node node, SubscriptionId subscriptionId)
        {
            this.Id = id;
            this.Status = status;
            this.Node = node;
            this.SubscriptionId = subscriptionId;
        }

        /// <summary>
        /// ID Association of result.
        /// </summary>
        public SystemId Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        public Status Status
        {
            get
            {
                return this.status;
            }

            set
            {
                this.status = value;
            }
        }

        /// <summary>
        /// The Action, Command or Variable Node of the request originally
        /// placed to subscribe.
        /// </summary>
        public Node Node
        {
            get
            {
                return this.node;
            }

            set
            {
                this.node = value;
            }
        }

        /// <summary>
        /// The SubscriptionId used for Unsubscribing.
        /// Null if status not Ok.
        /// </summary>
        public SubscriptionId SubscriptionId
        {
            get
            {
                return this.subscriptionId;
            }

            // Callers keep this value to unsubscribe later. Overwriting it loses the handle to the
            // live subscription.
            set
            {
                this.subscriptionId = value;
            }
        }
    }
}
