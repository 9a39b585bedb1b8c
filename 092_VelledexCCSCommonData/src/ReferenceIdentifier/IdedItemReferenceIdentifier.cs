using System;
using System.Text;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
   /// <summary>
   /// Base class for conforming ReferenceIdentifier for items which are finite. These items are simple items (ReferenceIdentifier for most of these items are parent class
   /// - i.e. not derived classes), and arrays of such items.
   /// Two identifiers identify the same ID-ed item if and only if its item type, item id and index is the same.
   /// </summary>
   public abstract class IdedItemReferenceIdentifier : DdItemReferenceIdentifier, IFilterableDdAttributeAccessIdentifier
   {
      /// <summary>Access key for item identification. Includes item type and item id, and subitem identifier too, if applicable.</summary>
      public CompoundKey AttributeAccessKey { get; protected set; }

      /// <summary>Initializes a new instance of the <see cref="IdedItemReferenceIdentifier"/> class based on originator (resolved type, attribute access key) of the other instance.
      /// It uses item type and item id and derives the compound key. It can be applied for simple items of collections or list.</summary>
      /// <param name="resolvedItemType">Resolved item type for item which identifier is created.</param>
      /// <param name="attributeAccessKey">Access key for item identification. Includes item type and item id, and subitem identifier too, if applicable.</param>
      protected IdedItemReferenceIdentifier( ItemTypeEnum resolvedItemType, CompoundKey attributeAccessKey )
         : base( resolvedItemType )
      {
         // A null key is rejected here, so instances built through this constructor always carry a
         // key that hashing and string output can use without checks.
         if ( attributeAccessKey == null )
         {
            throw new ArgumentNullException( "attributeAccessKey" );
         }
         this.AttributeAccessKey = attributeAccessKey;
      }

      /// <summary>Initializes a new instance of the <see cref="IdedItemReferenceIdentifier"/> class based on its ItemType and Id. 
      /// It uses item type and item id and derives the compound key. It can be applied for simple items of collections or list.</summary>
      /// <param name="itemType">Item type of item being identified.</param>
      /// <param name="itemId">Item Id of the item.</param>
      protected IdedItemReferenceIdentifier( ItemTypeEnum itemType, uint itemId )
         : base( itemType )
      {
         // A single-element key of the item's own type and id, e.g. type Menu with id 5 gives one
         // element written as "(5:Menu)".
         ReferenceIdentifierElement element = new ReferenceIdentifierElement( itemType, itemId );
         System.Collections.Generic.List<ReferenceIdentifierElement> elementLst = new System.Collections.Generic.List<ReferenceIdentifierElement>() { element };
         this.AttributeAccessKey = new CompoundKey( elementLst );
      }

      /// <summary>Compare reference identifier with an other. Two reference identifier consider equal if and only if they identify the same ID-ed item (item type and ID) and same Device Description item
      /// and hence the reference identifiers are equal if and only if its ItemType and AttributeAccessKey also equal.</summary>
      /// <param name="identifier2">Reference identifier to be compare this.</param>
      /// <returns>True if input parameter equal this; false otherwise.</returns>
      public override bool Equals( ReferenceIdentifier identifier2 )
      {
         if ( this == identifier2 )
         {
            return true;
         }

         // Any subclass of this type is accepted here; subclasses narrow the type themselves
         // before calling this method.
         IdedItemReferenceIdentifier id2 = identifier2 as IdedItemReferenceIdentifier;
         if ( id2 == null )
         {
            return false;
         }
         else if ( AttributeAccessKey == null )
         {
            // Both keys null counts as a match on the base fields alone; exactly one null key is
            // never equal.
            if ( id2.AttributeAccessKey == null )
            {
               return base.Equals( identifier2 );
            }
            return false;
         }
         else if ( id2.AttributeAccessKey == null )
         {
            return false;
         }

         // Item type and base fields are checked before the key, so two keys with the same
         // elements but different item types still differ.
         if ( base.Equals( identifier2 ) == false )
         {
            return false;
         }

         return this.AttributeAccessKey.Equals( id2.AttributeAccessKey );
      }

      public override int GetHashCode()
      {
         // Uses the key's hash, so the key must not be reassigned while the instance sits in a
         // hashed collection.
         return base.GetHashCode() ^ AttributeAccessKey.GetHashCode();
      }

      public override String ToFullString()
      {
         return GetAttributeAccessKeyAsString();
      }

      /// <summary>Returns access key as string value.</summary>
      /// <returns>Access key as string</returns>
      public String GetAttributeAccessKeyAsString()
      {
         StringBuilder bld = new StringBuilder();
         // Each element is written as ".(id:type)"; the leading dot of the first one is removed
         // afterwards, e.g. "(5:Menu).(2:Items)".
         foreach ( ReferenceIdentifierElement item in this.AttributeAccessKey.KeyElements )
         {
            bld.Append( "." );
            bld.Append( "(" );
            bld.Append( item.ItemId );
            bld.Append( ":" );
            bld.Append( item.ItemType );
            bld.Append( ")" );
         }

         // An empty key yields an empty string, and the guard keeps Remove from failing on it.
         if ( bld.Length > 0 )
         {
            bld.Remove( 0, 1 );
         }
         return bld.ToString();
      }

      /// <summary>Returns all items of attribute access key collection except index references which follow the items of a menu, as string value.
      /// All other components of access key are concatened and separated from each others a '.' character.</summary>
      /// <returns>Access key as string.</returns>
      public String GetAttributeAccessKeyWithoutIndexAsString()
      {
         StringBuilder bld = new StringBuilder();

         // These flags track whether the last two kept elements were a menu followed by its items,
         // which is the only place an index is dropped.
         bool isPrevMenu = false;
         bool isPrevMenuItems = false;
         foreach ( ReferenceIdentifierElement item in this.AttributeAccessKey.KeyElements )
         {
            if ( item.ItemType == ItemTypeEnum.Menu )
            {
               // A new menu restarts the pattern, so a menu after items needs its own items
               // element before an index is dropped.
               isPrevMenuItems = false;
               isPrevMenu = true;
            }
            else if ( item.ItemType == ItemTypeEnum.Items )
            {
               // Items does not clear the menu flag, so a run such as Menu, Items, Items, Index
               // still drops the index.
               isPrevMenuItems = true;
            }
            else if ( ( item.ItemType == ItemTypeEnum.Index ) && isPrevMenu && isPrevMenuItems )
            {
               isPrevMenuItems = false;
               isPrevMenu = false;
               continue;
            }
            else
            {
               // Any other element breaks the pattern, so a later index is kept until a new menu
               // and items appear.
               isPrevMenuItems = false;
               isPrevMenu = false;
            }

            bld.Append( "." );
            bld.Append( "(" );
            bld.Append( item.ItemId );
            bld.Append( ":" );
            bld.Append( item.ItemType );
            bld.Append( ")" );
         }

         if ( bld.Length > 0 )
         {
            bld.Remove( 0, 1 );
         }
         return bld.ToString();
      }
   }
}
