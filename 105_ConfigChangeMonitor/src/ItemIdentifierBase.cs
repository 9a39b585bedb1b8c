/*
 * Builds value-level reference identifiers from an item identifier. Each concrete class holds an
 * IdedItemReferenceIdentifier and a ushort through ItemIdentifierBase, and returns lists of
 * IdedValueItemReferenceIdentifier from GetValueItems and GetAllValueItems. ValueIdListItem and
 * RangeItem build one entry per element by copying the base AttributeAccessKey elements and
 * appending three more. SingleValueItem and WrappedValueItem return their own identifier as the
 * only entry. Several subclasses hide Identifier or Sequence with new members of other types, so
 * the stored value is reached through base.Identifier.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using System;
using System.Collections.Generic;
using System.Linq;

public abstract class ItemIdentifierBase : ValueItemProviderBase
{
    private IdedItemReferenceIdentifier identifier;

    private ushort sequence;

    /// <summary>
    /// The ReturnWidthBytes argument is stored as Sequence; both values are set once here, because
    /// the setters are private.
    /// </summary>
    protected ItemIdentifierBase(IdedItemReferenceIdentifier IdedItemReferenceIdentifier, ushort ReturnWidthBytes)
    {
        Identifier = IdedItemReferenceIdentifier;
        Sequence = ReturnWidthBytes;
    }

    public ushort Sequence
    {

        get
        {

            return sequence;
        }
        private set
        {

            sequence = value;
        }

    }

    public IdedItemReferenceIdentifier Identifier
    {

        get
        {

            return identifier;
        }
        private set
        {

            identifier = value;
        }

    }
}

public class ValueIdListItem : ItemIdentifierBase
{
    private readonly IEnumerable<uint> valueIds;

    /// <summary>
    /// This hides the base Identifier, so inside this class the name yields the value ids, and
    /// base.Identifier yields the stored reference.
    /// </summary>
    public new IEnumerable<uint> Identifier
    {

        get
        {

            return valueIds;
        }
    }

    public ValueIdListItem(IdedNonValueItemReferenceIdentifier IdedNonValueItemReferenceIdentifier, ushort ReturnWidthBytes, IEnumerable<uint> ValueIds)
        : base(IdedNonValueItemReferenceIdentifier, ReturnWidthBytes)
    {
        valueIds = ValueIds;
    }

    public override IEnumerable<IdedValueItemReferenceIdentifier> GetValueItems
    {

        get
        {

            var valueItems = new List<IdedValueItemReferenceIdentifier>();
            uint position = 1u;
            // Yields one entry per value id, in the order given. For ids {7, 9}, the entries end
            // in Member 0, Index 1, Attribute 7 and Member 0, Index 2, Attribute 9.
            foreach (var valueId in Identifier)
            {
                // A fresh copy is taken on each pass, so the appended elements never build up
                // across entries.
                var keyElements = base.Identifier.AttributeAccessKey.KeyElements.ToList();
                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Member, 0u));
                // Positions here start at 1.
                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Index, position));
                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Attribute, valueId));
                valueItems.Add(new IdedValueItemReferenceIdentifier(ItemTypeEnum.Attribute, new CompoundKey(keyElements), new CompoundKey(keyElements)));
                position++;
            }

            return valueItems;
        }

    }

    public override IEnumerable<IdedValueItemReferenceIdentifier> GetAllValueItems
    {

        get
        {

            return GetValueItems;
        }

    }
}

public class SingleValueItem : ItemIdentifierBase
{
    public SingleValueItem(IdedValueItemReferenceIdentifier IdedValueItemReferenceIdentifier, ushort ReturnWidthBytes)
        : base(IdedValueItemReferenceIdentifier, ReturnWidthBytes)
    {
    }

    public new byte Identifier
    {

        get
        {

            var valueIdentifier = (IdedValueItemReferenceIdentifier)base.Identifier;
            // Reads the element four from the end, which needs at least four key elements; with
            // fewer, ElementAt throws.
            var itemType = valueIdentifier.ValueAccessKey.KeyElements.ElementAt(valueIdentifier.ValueAccessKey.KeyElements.Count() - 4).ItemType;
            if (itemType == ItemTypeEnum.Name || itemType == ItemTypeEnum.List)
            {
                // For Name or List, the id is the second-to-last ItemId plus one. An ItemId of 3
                // gives 4, and any other type gives 3. Convert.ToByte throws OverflowException
                // when the result exceeds 255.
                return Convert.ToByte(valueIdentifier.ValueAccessKey.KeyElements.ElementAt(valueIdentifier.ValueAccessKey.KeyElements.Count() - 2).ItemId + 1);
            }
            else
            {
                return Convert.ToByte(valueIdentifier.ValueAccessKey.KeyElements.ElementAt(valueIdentifier.ValueAccessKey.KeyElements.Count() - 2).ItemId);

            }
        }

    }

    public override IEnumerable<IdedValueItemReferenceIdentifier> GetValueItems
    {

        get
        {

            return new List<IdedValueItemReferenceIdentifier>() { (IdedValueItemReferenceIdentifier)base.Identifier };
        }

    }

    public override IEnumerable<IdedValueItemReferenceIdentifier> GetAllValueItems
    {

        get
        {

            return new List<IdedValueItemReferenceIdentifier>() { (IdedValueItemReferenceIdentifier)base.Identifier };
        }

    }
}

public class RangeItem : ItemIdentifierBase
{
    private uint identifier;

    private uint sequence;

    /// <summary>
    /// Holds PrincipalEntriesCount, which sets how many entries GetValueItems makes.
    /// </summary>
    public new uint Sequence
    {

        get
        {

            return sequence;
        }
        private set
        {

            sequence = value;
        }

    }

    /// <summary>
    /// Holds AlternateEntriesCount, which is used as the Attribute id of every generated entry.
    /// </summary>
    public new uint Identifier
    {

        get
        {

            return identifier;
        }
        private set
        {

            identifier = value;
        }

    }

    public RangeItem(IdedNonValueItemReferenceIdentifier IdedNonValueItemReferenceIdentifier, ushort ReturnWidthBytes, uint PrincipalEntriesCount, uint AlternateEntriesCount)
        : base(IdedNonValueItemReferenceIdentifier, ReturnWidthBytes)
    {
        Sequence = PrincipalEntriesCount;
        Identifier = AlternateEntriesCount;
    }

    public override IEnumerable<IdedValueItemReferenceIdentifier> GetValueItems
    {

        get
        {

            var valueItems = new List<IdedValueItemReferenceIdentifier>();
            // Indexes here start at 0. With Sequence 3 and Identifier 5, this yields Index 0, 1
            // and 2, each with Element 0 and Attribute 5. A Sequence of 0 yields an empty list.
            for (uint KeyIdx = 0; KeyIdx < Sequence; KeyIdx++)
            {
                var keyElements = base.Identifier.AttributeAccessKey.KeyElements.ToList();
                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Element, 0u));
                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Index, KeyIdx));
                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Attribute, Identifier));
                valueItems.Add(new IdedValueItemReferenceIdentifier(ItemTypeEnum.Attribute, new CompoundKey(keyElements), new CompoundKey(keyElements)));
            }

            return valueItems;
        }

    }

    public override IEnumerable<IdedValueItemReferenceIdentifier> GetAllValueItems
    {

        get
        {

            return GetValueItems;
        }

    }
}

public class CollectionItem : ItemIdentifierBase
{
    private readonly int keysCount;

    private readonly IEnumerable<IdedValueItemReferenceIdentifier> keyReferences;

    /// <summary>
    /// Returns KeysCount as given, with no check against the number of key references.
    /// </summary>
    public new int Sequence
    {

        get
        {

            return keysCount;
        }
    }

    public new IEnumerable<IdedValueItemReferenceIdentifier> Identifier
    {

        get
        {

            return keyReferences;
        }
    }

    public CollectionItem(IdedNonValueItemReferenceIdentifier IdedNonValueItemReferenceIdentifier, ushort ReturnWidthBytes, int KeysCount, IEnumerable<IdedValueItemReferenceIdentifier> KeyReferences)
        : base(IdedNonValueItemReferenceIdentifier, ReturnWidthBytes)
    {
        keysCount = KeysCount;
        keyReferences = KeyReferences;
    }

    /// <summary>
    /// Always empty; only GetAllValueItems exposes the key references.
    /// </summary>
    public override IEnumerable<IdedValueItemReferenceIdentifier> GetValueItems
    {

        get
        {

            return new List<IdedValueItemReferenceIdentifier>();
        }

    }

    public override IEnumerable<IdedValueItemReferenceIdentifier> GetAllValueItems
    {

        get
        {

            // Returns the enumerable passed to the constructor as is, not a copy.
            return Identifier;
        }

    }
}

public class WrappedValueItem : ItemIdentifierBase
{
    public WrappedValueItem(IdedValueItemReferenceIdentifier IdedValueItemReferenceIdentifier, ushort ReturnWidthBytes)
        : base(IdedValueItemReferenceIdentifier, ReturnWidthBytes)
    {
    }

    public override IEnumerable<IdedValueItemReferenceIdentifier> GetValueItems
    {

        get
        {

            // Identifier is not hidden here, so the cast reads the stored base value. The
            // constructor only accepts an IdedValueItemReferenceIdentifier, so the cast matches
            // it.
            return new List<IdedValueItemReferenceIdentifier>() { (IdedValueItemReferenceIdentifier)Identifier };
        }

    }

    public override IEnumerable<IdedValueItemReferenceIdentifier> GetAllValueItems
    {

        get
        {

            return GetValueItems;
        }

    }
}
