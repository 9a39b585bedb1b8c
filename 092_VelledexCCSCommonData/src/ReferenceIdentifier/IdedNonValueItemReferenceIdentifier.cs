using System;
using System.Collections.Generic;
using System.Text;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
   /// <summary>Contains data and logic for ID-ed items, which are not value arrays.</summary>
   public class IdedNonValueItemReferenceIdentifier : IdedItemReferenceIdentifier
   {
      /// <summary>
      /// An empty key of unknown type; this path skips the type check in the other constructor, and
      /// its string forms are empty.
      /// </summary>
      public IdedNonValueItemReferenceIdentifier() : base( ItemTypeEnum.Unknown, new CompoundKey( new List<ReferenceIdentifierElement>() ) )
      {
      }

      /// <summary>Initializes a new instance of the <see cref="IdedNonValueItemReferenceIdentifier" /> class.</summary>
      /// <param name="resolvedItemType">Resolved item type for item being identified.</param>
      /// <param name="attributeAccessKey">Reference element to the corresponding reference of item being identified.</param>
      /// <exception cref="ArgumentException">When resolved item type is one for ID-ed value arrays.</exception>
      public IdedNonValueItemReferenceIdentifier( ItemTypeEnum resolvedItemType, CompoundKey attributeAccessKey ) : base( resolvedItemType, attributeAccessKey )
      {
         // Only non-value item types are allowed; any other resolved type throws after the base
         // constructor has already stored the key.
         switch ( resolvedItemType )
         {
            case ItemTypeEnum.Menu:
            case ItemTypeEnum.File:
            case ItemTypeEnum.Chart:
            case ItemTypeEnum.Graph:
            case ItemTypeEnum.Action:
            case ItemTypeEnum.Axis:
            case ItemTypeEnum.Record:
            case ItemTypeEnum.ValueArray:
            case ItemTypeEnum.Source:
            case ItemTypeEnum.WaveForm:
            case ItemTypeEnum.Grid:
            case ItemTypeEnum.Image:
            case ItemTypeEnum.List:
            case ItemTypeEnum.Link:
            case ItemTypeEnum.WriteAsOne:
            case ItemTypeEnum.Collection:
            case ItemTypeEnum.CollectionAsMenu:
            case ItemTypeEnum.ReferenceArray:
            case ItemTypeEnum.Elements:
            case ItemTypeEnum.Member:
            case ItemTypeEnum.Block:
            case ItemTypeEnum.BlockIndex:
            case ItemTypeEnum.Index:
            case ItemTypeEnum.EditDisplay:
            case ItemTypeEnum.Plugin:
            case ItemTypeEnum.UnitRelation:
            case ItemTypeEnum.RefreshRelation:
            case ItemTypeEnum.VariableList:
            case ItemTypeEnum.RecordAsMenu:
            case ItemTypeEnum.ValueArrayAsMenu:
            case ItemTypeEnum.ListAsMenu:
               // These are OK.
               break;
            default:
               throw new ArgumentException( "Wrong resolved item type" );
         }
      }

      /// <summary>Initializes a new instance of the <see cref="IdedNonValueItemReferenceIdentifier" /> class based on its item Id and ItemType.</summary>
      /// <param name="itemId">Item Id of the item.</param>
      /// <param name="itemType">Item type of item being identified.</param>
      public IdedNonValueItemReferenceIdentifier( uint itemId, ItemTypeEnum itemType ) : base( itemType, itemId )
      {
      }

      /// <summary>Determines whether the specified <see cref="object" /> is equal to this instance.</summary>
      /// <param name="obj">The object to compare with the current object.</param>
      /// <returns>
      ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
      public override bool Equals( object obj )
      {
         // Routes object equality through the typed comparison so Equals(object) and
         // Equals(ReferenceIdentifier) give the same answer for identifiers.
         ReferenceIdentifier identifier2 = obj as ReferenceIdentifier;
         if ( identifier2 != null )
         {
            return this.Equals( identifier2 );
         }
         // Anything that is not an identifier is left to the inherited object comparison.
         return base.Equals( obj );
      }

      /// <summary>Compare reference identifier with an other. Two reference identifier consider equal if and only if they identify the same ID-ed item (item type and ID) and same Device Description item
      /// and hence the reference identifiers are equal if and only if its component references are equal too.</summary>
      /// <param name="identifier2">Reference identifier to be compare this.</param>
      /// <returns>True if input parameter equal this; false otherwise.</returns>
      public override bool Equals( ReferenceIdentifier identifier2 )
      {
         if ( this == identifier2 )
         {
            return true;
         }

         // Other identifiers sharing the ID-ed base, such as value array identifiers, never equal
         // this type, even with the same key.
         if ( identifier2 is IdedNonValueItemReferenceIdentifier )
         {
            return base.Equals( identifier2 );
         }
         return false;
      }

      /// <summary>
      /// Equality adds nothing beyond the base comparison, so the base hash stays consistent with
      /// it.
      /// </summary>
      public override int GetHashCode()
        {
            return base.GetHashCode();
        }

      public override String ToFullString()
      {
         StringBuilder bld = new StringBuilder();
         foreach ( ReferenceIdentifierElement item in this.AttributeAccessKey.KeyElements )
         {
            // Bit elements are left out of the text, so two identifiers that differ only in a bit
            // element have the same full string while still comparing unequal.
            if ( item.ItemType != ItemTypeEnum.Bit )
            {
               bld.Append( "." );
               bld.Append( "(" );
               bld.Append( item.ItemId );
               bld.Append( ":" );
               bld.Append( item.ItemType );
               bld.Append( ")" );
            }
         }

         if ( bld.Length > 0 )
         {
            bld.Remove( 0, 1 );
         }
         return bld.ToString();
      }
   }
}
