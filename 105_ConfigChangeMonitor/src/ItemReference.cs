/*
 * Holds an IdedNonValueItemReferenceIdentifier together with a ushort and a byte, all fixed at
 * construction and exposed as read-only properties.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;

public class ItemReference
{
    private readonly IdedNonValueItemReferenceIdentifier identifier;

    private readonly ushort sequence;

    private readonly byte kind;

    public IdedNonValueItemReferenceIdentifier Identifier
    {

        get
        {

            return identifier;
        }
    }

    public ushort Sequence
    {

        get
        {

            return sequence;
        }
    }

    public byte Kind
    {

        get
        {

            return kind;
        }
    }

    /// <summary>
    /// DataByteSize is stored as Sequence, and RecordIndex as Kind.
    /// </summary>
    public ItemReference(IdedNonValueItemReferenceIdentifier RootItemReference, ushort DataByteSize, byte RecordIndex)
    {
        identifier = RootItemReference;
        sequence = DataByteSize;
        kind = RecordIndex;
    }
}
