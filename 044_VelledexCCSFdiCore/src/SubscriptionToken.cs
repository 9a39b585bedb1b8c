/*
 * Identifies one subscription and ends it when disposed. Each token gets a new Guid at
 * construction, and equality and hashing use only that Guid, so tokens work as dictionary keys.
 * Dispose passes the token to the stored callback once, then clears it, so later calls do nothing.
 */
using System;

namespace Velledex.CCS.Fdi.Core
{
    public class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        private readonly Guid id;

        private Action<SubscriptionToken> unsubscribeAction;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
        {
            this.unsubscribeAction = unsubscribeAction;
            this.id = Guid.NewGuid();
        }

        public bool Equals(SubscriptionToken other)
        {
            if (other == null)
            {
                return false;
            }

            return object.Equals(this.id, other.id);
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // When obj is not a SubscriptionToken, the cast gives null, and the typed Equals
            // returns false for null.
            return this.Equals(obj as SubscriptionToken);
        }

        public override int GetHashCode()
        {
            return this.id.GetHashCode();
        }

        public virtual void Dispose()
        {
            if (this.unsubscribeAction != null)
            {
                this.unsubscribeAction(this);
                this.unsubscribeAction = null;
            }

            GC.SuppressFinalize(this);
        }
    }
}
