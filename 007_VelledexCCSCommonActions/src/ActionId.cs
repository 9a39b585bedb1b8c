using System;

namespace Velledex.CCS.Common.Actions
{
    /// <summary>
    /// Class encoding an Action Id that can be used to uniquely identify a particular action.
    /// </summary>
    public class ActionId : IEquatable<ActionId>
    {
        /// <summary>
        /// Mutable through the public setter, so an ActionId used as a dictionary key or stored in
        /// a hash set must not have its string changed afterwards, or lookups will miss it.
        /// </summary>
        private string actionIdString;

        #region Construction
        /// <summary>
        /// Basic construction.
        /// </summary>
        public ActionId()
        {
            // The parameterless constructor gives each new id a fresh GUID string, so two
            // default-constructed ids never compare equal.
            ActionIdString = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Constructs an Action Id based on the supplied string
        /// </summary>
        /// <param name="actionId"></param>
        public ActionId(String actionId)
        {
            // The string is stored as given; a null here is accepted but makes GetHashCode throw.
            ActionIdString = actionId;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the Action Id String.
        /// </summary>
		public string ActionIdString
		{
			get
			{
				return actionIdString;
			}
			set
			{
				actionIdString = value;
			}
		}
        #endregion

        #region Operator overrides
        /// <summary>
        /// The equals operator override.
        /// </summary>
        /// <param name="other">Object to compare with this object.</param>
        /// <returns>True is both objects are actionIds and the strings are equal. False if not.</returns>
        public override bool Equals(object other)
        {
            // A non-ActionId argument becomes null, and the typed overload then returns false for
            // it.
            return Equals(other as ActionId);
        }

        /// <summary>
        /// The Action Id equals operator, where the other object is also an Action Id.
        /// </summary>
        /// <param name="actionId">Action Id to be compared with this Action Id.</param>
        /// <returns>Returns true is the strings are equal, or false if not.</returns>
        public bool Equals(ActionId actionId)
        {
            // Delegates to the operator so Equals, == and != share one comparison rule.
            return this == actionId;
        }

        /// <summary>
        /// Determine of two action Ids are not equal. Calls the == Operator..
        /// </summary>
        /// <param name="actionId1">Action Ia.</param>
        /// <param name="actionId2">Another Action Id.</param>
        /// <returns>True if Action Ids are not equal, False if equal.</returns>
        public static bool operator !=(ActionId actionId1, ActionId actionId2)
        {
            return !(actionId1 == actionId2);
        }

        /// <summary>
        /// Determine of two action Ids are equal.
        /// </summary>
        /// <param name="actionId1">Action Ia.</param>
        /// <param name="actionId2">Another Action Id.</param>
        /// <returns>True if Action Ids are equal, False if not.</returns>
        public static bool operator ==(ActionId actionId1, ActionId actionId2)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(actionId1, actionId2))
            {
                // Covers two nulls as well as one instance compared with itself.
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)actionId1 == null) || ((object)actionId2 == null))
            {
                // The object casts force reference comparison; using == on ActionId here would
                // call this operator again and recurse.
                return false;
            }

            // Return true if the strings match
            return (actionId1.ActionIdString == actionId2.ActionIdString);
        }

        /// <summary>
        /// Overide the HashCode.
        /// </summary>
        /// <returns>HashCode result based on Actionidstring.</returns>
        public override int GetHashCode()
        {
            // Hash follows the same string used for equality, so equal ids hash alike; throws
            // NullReferenceException when the string is null.
            return ActionIdString.GetHashCode();
        }
        #endregion
    }
}
