/*
 * Marks the start of a defaulting step for one identified value item. The record holds only its
 * reference identifier and never changes it, compares and hashes by that identifier, and renders
 * itself as one indented line.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Represents the start of a defaulting invocation
/// </summary>
public class DependencyStartDefaultingRecord : IDependencyRecord, IFormattable
{
    public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; }

    public DependencyStartDefaultingRecord(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        ReferenceIdentifier = referenceIdentifier;
    }

    public override bool Equals(object obj)
    {
        return 
            obj is DependencyStartDefaultingRecord other
            //need to cast to base class to invoke implicit object operator
            && ((ReferenceIdentifier)ReferenceIdentifier).Equals(other.ReferenceIdentifier);   
    }

    public override int GetHashCode()
    {
        return ReferenceIdentifier.GetHashCode();
    }

    /// <summary>
    /// Only the record line itself is indented; the identifier is formatted with an indentation
    /// count of zero, so it sits inline inside the brackets.
    /// </summary>
    public string Format(uint indentationCount, IFormatter formatter)
    {
        string indentation = formatter.GetIndentation(indentationCount);

        return $"{indentation}DependencyStartDefaulting [{formatter.Format(ReferenceIdentifier, 0)}]";
    }
}
