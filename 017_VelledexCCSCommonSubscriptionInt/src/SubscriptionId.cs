/*
 * Identifies a subscription by a string key paired with a system id. Equality, hashing and the ==
 * and != operators look only at the key, while ToString shows both parts.
 */
using System;

using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.Subscription.Interfaces
{
    public class SubscriptionId : IEquatable<SubscriptionId>
    {
        public SubscriptionId()
        {
        }

        /// <summary>
        /// Generates a fresh GUID string as the key, so keys made here are practically unique.
        /// </summary>
        public SubscriptionId(SystemId id)
        {
            SubId = Guid.NewGuid().ToString();
            Id = id;
        }

        public SubscriptionId(string id, SystemId systemId)
        {
            SubId = id;
            Id = systemId;
        }

        public SystemId Id { get; set; }

        public string SubId { get; set; }

        public bool Equals(SubscriptionId subId)
        {
            return (this == subId);
        }

        public override bool Equals(object other)
        {
            return Equals(other as SubscriptionId);
        }

        public override int GetHashCode()
        {
            return SubId.GetHashCode();
        }

        public static bool operator ==(SubscriptionId subId1, SubscriptionId subId2)
        {
            // Casting to object compares references directly, because using == on the operands
            // here would recurse into this operator.
            if (((object)subId1 == null) && ((object)subId2 == null))
            {
                return true;
            }

            if (((object)subId1 == null) || ((object)subId2 == null))
            {
                return false;
            }

            // Keys compare ordinally, so key "a" with system 1 equals key "a" with system 2.
            return (subId1.SubId == subId2.SubId);
        }

        public static bool operator !=(SubscriptionId subId1, SubscriptionId subId2)
        {
            return !(subId1 == subId2);
        }

        public override string ToString()
        {
            return $"{Id}:{SubId}";
        }
    }
}
