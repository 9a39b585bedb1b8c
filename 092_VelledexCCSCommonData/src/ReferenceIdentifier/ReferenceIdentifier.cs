using System;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
   /// <summary>
   /// Base class for reference identifiers which allow reference Device Description items (i.e. menu items, variables) and attributes from item access.
   /// Example identifier is an Id (DdItemIdentifier.ItemTypeEnum.Id) to identify menu items.
   /// Derived classes must override and apply Equals method if and only if derived class represent the same item type (ItemType), because comparision task relay on those members.
   /// </summary>
   public abstract class ReferenceIdentifier
   {
      /// <summary>Compare reference identifier with an other. Two reference identifier consider equal if and only if they identify the same attribute of ones and same Device Description item
      /// and hence the reference identifiers are equal if and only if its components also equal.</summary>
      /// <param name="identifier2">Reference identifier to be compare this.</param>
      /// <returns>True if input parameter equal this; false otherwise.</returns>
      public abstract bool Equals( ReferenceIdentifier identifier2 );

      /// <summary>
      /// Every instance returns the same hash, so hashed collections fall back to Equals for every
      /// lookup; derived classes combine this zero with their own fields, so it must stay constant
      /// for equal identifiers to hash alike.
      /// </summary>
      public override int GetHashCode()
      {
         // No appropriate default hash code.
         return 0;
      }

      /// <summary>Return all members of ReferenceIdentifier and its derived classe's contribution to the object's state.</summary>
      /// <returns>Full string representation of this ReferenceIdentifier</returns>
      public abstract String ToFullString();
   }
}
