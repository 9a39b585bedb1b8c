/*
 * Marks the start of an operation request on one identified value item, keeping the operation and
 * the identifier together. Equality, hashing and the formatted line all draw on both values.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Represents the start of an operation invocation
/// </summary>
public class DependencyStartRequestRecord : IDependencyRecord, IFormattable
{
    public RequestOperation Operation { get; }

    public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; }

    public DependencyStartRequestRecord(RequestOperation operationToUse, IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        Operation = operationToUse;
        ReferenceIdentifier = referenceIdentifier;
    }

    public override bool Equals(object obj)
    {
        return 
            obj is DependencyStartRequestRecord other
            && Operation.Equals(other.Operation)
            //need to cast to base class to invoke implicit object operator
            && ((ReferenceIdentifier)ReferenceIdentifier).Equals(other.ReferenceIdentifier);   
    }

    /// <summary>
    /// Combines the two field hashes with XOR; for example, hashes 6 and 3 give 5.
    /// </summary>
    public override int GetHashCode()
    {
        return Operation.GetHashCode() ^ ReferenceIdentifier.GetHashCode();
    }

    public string Format(uint indentationCount, IFormatter formatter)
    {
        string indentation = formatter.GetIndentation(indentationCount);

        // String interpolation writes the operation through its ToString, while the identifier
        // goes through the formatter with no indentation of its own.
        return $"{indentation}DependencyStartRequest [{Operation}, {formatter.Format(ReferenceIdentifier, 0)}]";
    }
}
