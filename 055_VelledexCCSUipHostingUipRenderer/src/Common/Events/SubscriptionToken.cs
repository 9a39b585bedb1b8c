/*
 * Identifies a subscription by a Guid generated in the constructor. Equality and hash code both
 * come from that Guid, so tokens can serve as dictionary keys.
 */
using System;
namespace Velledex.CCS.UipHosting.UipRenderer.Common.Events
{
	public class SubscriptionToken : IEquatable<SubscriptionToken>
	{
		private readonly Guid _token;
		public SubscriptionToken()
		{
			_token = Guid.NewGuid();
		}
		public bool Equals(SubscriptionToken other)
		{
			if (other == null)
			{
				return false;
			}
			return _token.Equals(other._token);
		}
		public override bool Equals(object obj)
		{
			if (this == obj)
			{
				return true;
			}
			// A null or non-token obj becomes null through the as cast and compares false.
			return Equals(obj as SubscriptionToken);
		}
		public override int GetHashCode()
		{
			return _token.GetHashCode();
		}
	}
}
