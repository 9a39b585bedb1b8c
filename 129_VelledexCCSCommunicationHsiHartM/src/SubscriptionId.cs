namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces
{
    using System;

    /// <summary>
    /// A type-safe reference to subscription for callbacks.
    /// </summary>
    public class SubscriptionId : IEquatable<SubscriptionId>
    {
        private String subId;
        /// <summary>
        /// Constructor
        /// </summary>
        public SubscriptionId()
        {
            // A fresh GUID string makes each default-constructed id distinct from every other.
            this.SubId = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        public SubscriptionId(string id)
        {
            // The string is kept as given, so two ids built from the same text compare equal; a
            // null id makes GetHashCode throw.
            this.SubId = id;
        }

        /// <summary>
        /// Value of subscription ID
        /// </summary>
        private string SubId { get => subId; set => subId = value; }

        /// <summary>
        /// Checks if equal
        /// </summary>
        public bool Equals(SubscriptionId subId)
        {
            return this == subId;
        }

        /// <summary>
        /// basic override
        /// </summary>
        public override bool Equals(object other)
        {
            return this.Equals(other as SubscriptionId);
        }

        /// <summary>
        /// basic override
        /// </summary>
        public override int GetHashCode()
        {
            return this.SubId.GetHashCode();
        }

        /// <summary>
        /// equals operator
        /// </summary>
        public static bool operator ==(SubscriptionId subId1, SubscriptionId subId2)
        {
            // The object casts call reference equality rather than this operator, which would
            // otherwise recurse forever.
            if ((object)subId1 == (object)subId2)
            {
                return true;
            }

            if ((object)subId1 == null)
            {
                return false;
            }

            if ((object)subId2 == null)
            {
                return false;
            }

            // Ids are equal by string value, not by reference.
            return subId1.SubId == subId2.SubId;
        }

        /// <summary>
        /// not equals operator
        /// </summary>
        public static bool operator !=(SubscriptionId subId1, SubscriptionId subId2)
        {
            return !(subId1 == subId2);
        }

        /// <summary>
        /// To-string
        /// </summary>
        /// <returns>The sub ID.</returns>
        public override String ToString()
        {
            return this.SubId;
        }
    }
}
