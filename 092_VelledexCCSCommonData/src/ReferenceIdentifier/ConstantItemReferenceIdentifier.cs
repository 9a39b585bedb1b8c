using System;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
   /// <summary>Conforms ReferenceIdentifier for item Constant.
   /// Two identifiers identify the same constant if and only if its ItemType also equal.</summary>
   public class ConstantItemReferenceIdentifier : DdItemReferenceIdentifier
   {
      /// <summary>Initializes a new instance of the <see cref="ConstantItemReferenceIdentifier"/> class. The class conforms ReferenceIdentifier for item Constant.</summary>
      public ConstantItemReferenceIdentifier()
         : base( ItemTypeEnum.Constant )
      {
      }

      /// <summary>Compare reference identifier with an other. Two reference identifier consider equal if and only if they identify term (i.e. ItemTime of this and identifier2
      /// has the same value) and same Device Description item.</summary>
      /// <param name="identifier2">Reference identifier to be compare this.</param>
      /// <returns>True if input parameter equal this; false otherwise.</returns>
      public override bool Equals( ReferenceIdentifier identifier2 )
      {
         // Reference check first, so comparing an instance with itself never reaches the type test
         // or the base comparison.
         if ( this == identifier2 )
         {
            return true;
         }

         // Only another constant identifier can match; the exact-type test keeps a different
         // subclass with the same item type from comparing equal.
         if ( identifier2 is ConstantItemReferenceIdentifier )
         {
            // The base comparison decides the rest, so any field the base compares applies here
            // too.
            return base.Equals( identifier2 );
         }
         return false;
      }

      /// <summary>
      /// Kept in step with Equals, which adds no fields of its own, so equal constants hash alike.
      /// </summary>
      public override int GetHashCode()
      {
         return base.GetHashCode();
      }
   }
}
