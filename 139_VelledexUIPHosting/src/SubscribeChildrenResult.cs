/*
 * Mutable result holder for a subscribe-children operation: the data value, inner error details, a
 * status code and the outbound subscription ids. Every member keeps its default except the id
 * list, which the constructor creates empty.
 */
using Velledex.CCS.Common.Subscription.Interfaces;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using SubscriptionId = Velledex.CCS.Common.Subscription.Interfaces.SubscriptionId;
using System.Collections.Generic;

namespace Velledex.UIPHosting
{
    public class SubscribeChildrenResult
    {
        private DataValue value;

        public DataValue Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
            }
        }

        private InnerErrorInfo innerErrorInfo;

        public InnerErrorInfo InnerErrorInfo
        {
            get
            {
                return this.innerErrorInfo;
            }

            set
            {
                this.innerErrorInfo = value;
            }
        }

        private StatusCode statusCode;

        public StatusCode StatusCode
        {
            get
            {
                return this.statusCode;
            }

            set
            {
                this.statusCode = value;
            }
        }

        /// <summary>
        /// A public field, not a property; it is non-null after construction unless a caller
        /// replaces it.
        /// </summary>
        public List<SubscriptionId> OutboundSubscriptionIds;

        public SubscribeChildrenResult()
        {
            this.OutboundSubscriptionIds = new List<SubscriptionId>();
        }
    }
}
