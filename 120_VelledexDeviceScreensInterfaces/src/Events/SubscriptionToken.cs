namespace Velledex.DeviceScreens.Interfaces.Events
{
	using System;

	/// <summary>
	/// Subscription token is an object that is held by subscribers in order to stop receiving events when they are finished processing the event
	/// </summary>
	public class SubscriptionToken : IEquatable<SubscriptionToken>
	{
		/// <summary>
		/// Holds a unique indentifier
		/// </summary>
		private readonly Guid _guid;

		/// <summary>
		/// Initializes a new instance of the <see cref="SubscriptionToken"/> class.
		/// </summary>
		public SubscriptionToken()
		{
			// Each instance gets its own Guid, so separately created tokens never compare equal.
			this._guid = Guid.NewGuid();
		}

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object. </param>
		/// <returns>True if the current object is equal to the other parameter; otherwise, false.</returns>
		public bool Equals(SubscriptionToken other)
		{
			if (other == null)
			{
				return false;
			}

			// The static object Equals boxes both Guids and compares their values.
			return Equals(this._guid, other._guid);
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <returns>
		/// true if the specified object  is equal to the current object; otherwise, false.
		/// </returns>
		/// <param name="obj">The object to compare with the current object. </param>
		public override bool Equals(object obj)
		{
			// No == overload exists, so this is a reference check used as a shortcut.
			if (this == obj)
			{
				return true;
			}

			return this.Equals(obj as SubscriptionToken);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. 
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Hashes the same Guid that Equals compares, keeping hashing consistent with equality.
			return this._guid.GetHashCode();
		}
	}
}
